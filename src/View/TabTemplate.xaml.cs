/*
 * Runs one analysis tab, in which two checkbox lists of domains (initial and further) keep a list
 * of selected domains. After each change, the selection goes to the controller, which returns a
 * filtered graph. Depending on the tab kind, that graph is shown as charts, a graph view or a map,
 * and its nodes fill a statistics table that sorts by column header. Group checkboxes set whole
 * lists at once and are recomputed from the items, becoming indeterminate when mixed. A search box
 * filters both lists by case-insensitive substring.
 */
using GraphSharp.Controls;
using QuikGraph;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.ComponentModel;
using TrackBack.Controller;

namespace TrackBack.View
{
    public partial class TabTemplate: UserControl
    {
        private Controller.Controller controller;
        /// <summary>
        /// The map is kept so the next rebuild can carry over its line and cluster options and
        /// dispose the old map first.
        /// </summary>
        private MapFactory mapFactory;
        private ChartFactory chartFactory;
       
        /// <summary>
        /// Chooses which view updateTab builds.
        /// </summary>
        private EnumTab content;
        /// <summary>
        /// Domains sent to the controller. Single checkboxes toggle names in and out, while group
        /// checkboxes add or remove whole lists and then deduplicate.
        /// </summary>
        List<string> selectedMainDomains;
        List<string> initialDomains;
        List<string> furtherDomains;
        private bool ignoreZeroTraffic;
        /// <summary>
        /// Remembered so that a second click on the same header reverses the order.
        /// </summary>
        private GridViewColumnHeader _lastHeaderClicked = null;
        private ListSortDirection _lastDirection = ListSortDirection.Ascending;
        public ObservableCollection<BoolDomain> initialList { get; set; }
        public ObservableCollection<BoolDomain> furtherList { get; set; }
        

        /// <summary>
        /// The lists and DataContext are built before InitializeComponent. The filter setup at the
        /// end reads the list boxes' item sources, so those must already be in place.
        /// </summary>
        public TabTemplate(List<string> initialUrls, List<string> analyzedUrls, EnumTab content, Controller.Controller controller, bool ignoreZeroTraffic)
        {
            this.content = content;
            this.controller = controller;
            this.ignoreZeroTraffic = ignoreZeroTraffic;
            
            CreateCheckBoxList(initialUrls, analyzedUrls);
            selectedMainDomains = new List<string>();
            
            InitializeComponent();

            initialDomains = initialUrls;
            furtherDomains= analyzedUrls;
            // With no further domains, the further group checkbox is hidden.
            if (furtherDomains.Count <= 0)
            {
                checkFurtherCheckBox.Visibility = System.Windows.Visibility.Hidden;
            }
            else
            {
                checkFurtherCheckBox.Visibility = System.Windows.Visibility.Visible;
            }

            // Both lists share UserFilter, and txtSearch_TextChanged refreshes both views so the
            // filter is applied again.
            CollectionView view = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(initialDomainsListBox.ItemsSource);
            view.Filter = UserFilter;

            view = (CollectionView)System.Windows.Data.CollectionViewSource.GetDefaultView(furtherDomainsListBox.ItemsSource);
            view.Filter = UserFilter;
        }

        /// <summary>
        /// The index keeps counting across both lists, so every value is distinct. With 3 initial
        /// and 2 further domains, the initial values are 0, 1, 2 and the further values are 3, 4.
        /// Every item starts unchecked.
        /// </summary>
        public void CreateCheckBoxList(List<string> initialDomains, List<string> furtherDomains)
        {
            initialList = new ObservableCollection<BoolDomain>();
            furtherList= new ObservableCollection<BoolDomain>();
            int index = 0;
            foreach (string s in initialDomains)
            {
                initialList.Add(new BoolDomain { mainDomain = s, value = index, checkBoxIsChecked = false });
                index++;
            }
            foreach (string s in furtherDomains)
            {
                furtherList.Add(new BoolDomain { mainDomain = s, value = index , checkBoxIsChecked = false });
                index++;
            }
            DataContext = this;
        }

        /// <summary>
        /// Creates a String containing all Statistics to export
        /// </summary>
        public string getStatistic()
        {
            string stats = "";
            // The table's items are read in their current displayed order, one CRLF-terminated
            // line per row. An empty table yields an empty string.
            foreach (GraphNodeString n in botListView.Items)
            {
                stats += n.prepareForExport() + "\r\n";
            }
            return stats;
        }

        /// <summary>
        /// Handle click on header to sort
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender,
                                                RoutedEventArgs e)
        {
            GridViewColumnHeader headerClicked =
                  e.OriginalSource as GridViewColumnHeader;
            
            // Padding is the filler header to the right of the last column, so clicks on it are
            // ignored.
            if (headerClicked != null &&
                headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                ListSortDirection direction = determinateDirection(headerClicked);
                string header = headerClicked.Column.Header as string;
                // The sort key is the column's binding path. The shown traffic text would sort
                // wrongly as a string: "2MByte" comes before "900KByte" although 2,000,000 is
                // larger than 900,000. For that reason the raw long property is used instead.
                string sortBy = ((System.Windows.Data.Binding)headerClicked.Column.DisplayMemberBinding).Path.Path;
                if (String.Equals(sortBy, "overallTraffic"))
                {
                    sortBy = "overallTrafficLong";
                }
                Sort(sortBy, direction);
                
                _lastHeaderClicked = headerClicked;
                _lastDirection = direction;
            }
        }

        /// <summary>
        /// A new header always starts ascending, and the same header flips the last direction.
        /// </summary>
        private ListSortDirection determinateDirection(GridViewColumnHeader headerClicked)
        {
            ListSortDirection direction;
            if (headerClicked != _lastHeaderClicked)
            {
                direction = ListSortDirection.Ascending;
            }
            else
            {
                if (_lastDirection == ListSortDirection.Ascending )
                {
                    direction = ListSortDirection.Descending;
                }
                else
                {
                    direction = ListSortDirection.Ascending;
                }
            }
            return direction;
        }

        private void Sort(string sortBy, ListSortDirection direction)
        {
            // Before the first updateTab the table has no source, so a header click does nothing.
            if (botListView.ItemsSource != null)
            {
                ICollectionView dataView =
                  System.Windows.Data.CollectionViewSource.GetDefaultView(botListView.ItemsSource);

                
                // Clearing first leaves exactly one sort key in effect.
                dataView.SortDescriptions.Clear();
                dataView.SortDescriptions.Add(new SortDescription(sortBy, direction));
                dataView.Refresh();

                
            }
        }

        /// <summary>
        /// Refreshes the domain lists when the search text changes
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            CollectionViewSource.GetDefaultView(initialDomainsListBox.ItemsSource).Refresh();
            CollectionViewSource.GetDefaultView(furtherDomainsListBox.ItemsSource).Refresh();
        }

        /// <summary>
        /// Filters the domains by the search text
        /// </summary>
        bool UserFilter(object item)
        {
            // An empty search shows every domain.
            if (String.IsNullOrEmpty(txtSearch.Text))
                return true;
            else
                return ((item as BoolDomain).mainDomain.IndexOf(txtSearch.Text, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// The order matters. The group checkboxes are synced first, then the graph is fetched for
        /// the current selection and zero-traffic flag, and finally the view and the table are
        /// rebuilt from it. The local content shadows the field, so the switch reads this.content.
        /// A kind outside the three cases leaves the bare placeholder object as the content.
        /// </summary>
        private void updateTab()
        {
            object content = new object();
            updateControlingCheckboxes();

            TrackBack.Analyzer.QuickGraph filteredGraph = (TrackBack.Analyzer.QuickGraph)controller.getDatastructure(selectedMainDomains, this.ignoreZeroTraffic);
            BidirectionalGraph<TrackBack.Analyzer.GraphNode, TrackBack.Analyzer.GraphEdge> currentGraph = filteredGraph.graph;

            switch (this.content)
            {
                case EnumTab.CHART:
                    // The chart factory is created once and reused, and only its domains are
                    // updated.
                    if (chartFactory == null)
                    {
                        chartFactory = new ChartFactory(controller);
                    }
                    chartFactory.setMainDomains(selectedMainDomains);
                    content = chartFactory;
                    break;
                case EnumTab.GRAPH:
                    // The graph view is rebuilt from scratch on every update.
                    content = new GraphSharpFactory(currentGraph);
                    break;
                case EnumTab.MAP:
                    bool lines = true;
                    bool clusters = true;
                    // The first map starts with lines and clusters on. Later maps copy the
                    // previous map's checkbox states, and the old map is disposed before it is
                    // replaced.
                    if (mapFactory != null)
                    {
                        lines = mapFactory.linesCheckBox.IsChecked.Value;
                        clusters = mapFactory.clustersCheckBox.IsChecked.Value;
                        mapFactory.dispose();
                    }

                    mapFactory = new MapFactory(currentGraph, lines, clusters);
                    content = mapFactory;
                    break;
            }

            container.Content = content;


            // The table gets a fresh collection each time. The last header and direction stay
            // remembered, so the next click on the same header still toggles from them.
            botListView.ItemsSource = listForSelectedNodes(currentGraph);
           
           
        }

        /// <summary>
        /// Each group becomes true when all of its items are checked, false when none are, and null
        /// when they are mixed. An empty initial list counts as true. An empty further list copies
        /// the initial result, so it never makes "all" mixed on its own.
        /// </summary>
        private void updateControlingCheckboxes()
        {
            bool? initialDomainsChecked = true;
            bool? furtherDomainsChecked = true;
            bool? allDomainsChecked = true;


            if (initialList.Count > 0)
            {
                initialDomainsChecked = initialList.First().checkBoxIsChecked;
                allDomainsChecked = initialList.First().checkBoxIsChecked;
            }

            // The scan stops as soon as a mismatch makes the state null.
            for (int i = 0; i < initialList.Count && initialDomainsChecked != null; i++)
            {
                bool curState = initialList.ElementAt(i).checkBoxIsChecked;
                if (initialDomainsChecked != curState)
                {
                    initialDomainsChecked = null;
                }
            }

            
            if (furtherList.Count > 0)
                furtherDomainsChecked = furtherList.First().checkBoxIsChecked;
            else
                furtherDomainsChecked = initialDomainsChecked;

            for (int i = 0; i < furtherList.Count && furtherDomainsChecked != null; i++)
            {
                bool curState = furtherList.ElementAt(i).checkBoxIsChecked;
                if (furtherDomainsChecked != curState)
                {
                    furtherDomainsChecked = null;
                }
            }
            // "All" is null when either group is mixed or when the two disagree. For example,
            // initial all true and further all false gives true, false and null.
            if ((initialDomainsChecked != null && furtherDomainsChecked != null && initialDomainsChecked != furtherDomainsChecked) || 
                initialDomainsChecked == null || furtherDomainsChecked == null)
            {
                allDomainsChecked = null;
            }

            checkInitialCheckBox.IsChecked = initialDomainsChecked;
            checkFurtherCheckBox.IsChecked = furtherDomainsChecked;
            checkAllCheckBox.IsChecked = allDomainsChecked;
        }
        private ObservableCollection<GraphNodeString> listForSelectedNodes(BidirectionalGraph<TrackBack.Analyzer.GraphNode, TrackBack.Analyzer.GraphEdge> currentGraph)
        {
            ObservableCollection<GraphNodeString> nodeList = new ObservableCollection<GraphNodeString>();
            // One table row is made per graph vertex.
            foreach (TrackBack.Analyzer.GraphNode node in currentGraph.Vertices)
            {
                nodeList.Add(new GraphNodeString(node));
            }

            return nodeList;
        }

        /// <summary>
        /// The flag is stored first because updateTab passes it to the controller.
        /// </summary>
        public void updateZeroTraffic(bool ignoreZeroTraffic)
        {
            this.ignoreZeroTraffic = ignoreZeroTraffic;
            this.updateTab();
        }

        private void CheckBoxZone_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked both toggle by the checkbox's text, so that text must equal
            // the domain string for membership to flip correctly.
            CheckBox currentItem = (CheckBox)sender;
            string value = currentItem.Content.ToString();
            
            checkBox_changed(value);
        }

        private void CheckBoxZone_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox currentItem = (CheckBox)sender;
            string value = currentItem.Content.ToString();
            checkBox_changed(value);
        }

        private void checkBox_changed(string selectedItem)
        {
            // Names enter only when absent, so a single Remove takes the domain out completely.
            if (selectedMainDomains.Contains(selectedItem))
            {
                selectedMainDomains.Remove(selectedItem);
            }
            else
            {
                selectedMainDomains.Add(selectedItem);
            }

            updateTab();
        }

        private void checkInitialCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            checkGroup(true, false, false);
        }

        private void checkInitialCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            checkGroup(true, false, true);
        }

        private void checkFurtherCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            checkGroup(false, true, false);
        }

        private void checkFurtherCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            checkGroup(false, true, true);
        }

        private void checkAllCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Both group boxes are set to match, then the change is applied to both lists in one
            // call.
            checkFurtherCheckBox.IsChecked = false;
            checkInitialCheckBox.IsChecked = false;
            checkGroup(true, true, false);
        }

        private void checkAllCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            checkFurtherCheckBox.IsChecked = true;
            checkInitialCheckBox.IsChecked = true;
            checkGroup(true, true, true);
        }

        /// <summary>
        /// The item flags are set directly. BoolDomain raises no change notifications, so the list
        /// boxes are refreshed by hand to show the new states.
        /// </summary>
        private void checkGroup(bool initial, bool further, bool newValue)
        {
            if (initial)
            {
                for (int i = 0; i < initialList.Count; i++)
                {
                    initialList.ElementAt(i).checkBoxIsChecked = newValue;
                }
            }
            if (further)
            {
                for (int i = 0; i < furtherList.Count; i++)
                {
                    furtherList.ElementAt(i).checkBoxIsChecked = newValue;
                }
            }
            initialDomainsListBox.Items.Refresh();
            furtherDomainsListBox.Items.Refresh();

            if (initial)
            {
                if (newValue)
                {
                    // AddRange can add domains that are already selected. The Distinct call below
                    // removes those duplicates.
                    selectedMainDomains.AddRange(initialDomains);
                }
                else
                {
                    // The selection holds each domain at most once, so one Remove per domain
                    // clears it.
                    for (int i = 0; i < initialDomains.Count; i++)
                    {
                        if (selectedMainDomains.Contains(initialDomains.ElementAt(i)))
                        {
                            selectedMainDomains.Remove(initialDomains.ElementAt(i));
                        }
                    }
                }
            }
            if (further)
            {
                if (newValue) 
                {
                    selectedMainDomains.AddRange(furtherDomains);
                }
                else
                {
                    for (int i = 0; i < furtherDomains.Count; i++)
                    {
                        if (selectedMainDomains.Contains(furtherDomains.ElementAt(i)))
                        {
                            selectedMainDomains.Remove(furtherDomains.ElementAt(i));
                        }
                    }
                }
            }

            // Suppose domain a was checked singly and then the initial group is checked. AddRange
            // adds a second a, and this leaves one.
            selectedMainDomains = selectedMainDomains.Distinct().ToList();
            
            updateTab();
        }

    }

    /// <summary>
    /// One checkbox row. It has plain properties, so changes only appear after an explicit
    /// Items.Refresh.
    /// </summary>
    public class BoolDomain
    {
        public string mainDomain { get; set; }

        public int value { get; set; }
        public bool checkBoxIsChecked { get; set; }
    }

    /// <summary>
    /// A display row for the statistics table, holding a graph node's values as shown plus the raw
    /// traffic value used for sorting; the frequency stays a number, so it sorts by value.
    /// </summary>
    public class GraphNodeString
    {
        public string mainDomain { get; set; }
        public string ip { get; set; }
        public string country { get; set; }
        public int overallFrequency { get; set; }
        public string overallTraffic { get; set; }
        public long overallTrafficLong { get; set; }

        public GraphNodeString(Analyzer.GraphNode node)
        {
            this.mainDomain = node.mainDomain;
            // A missing IP becomes empty text, so the table and export show a blank instead of
            // null.
            if (node.ip != null)
                this.ip = node.ip;
            else
                this.ip = "";
            this.country = node.country;
            this.overallFrequency = node.overallFrequency;

            // The raw byte count is kept so the traffic column sorts numerically.
            this.overallTrafficLong = node.overallTraffic;
            // Units are decimal and integer division truncates. For example, 1,500,000 becomes
            // "1MByte" and 999 becomes "999Byte".
            if (node.overallTraffic >= 1000000000)
            {
                this.overallTraffic = node.overallTraffic / 1000000000 + "GByte";
            }
            else if (node.overallTraffic >= 1000000)
            {
                this.overallTraffic = node.overallTraffic / 1000000 + "MByte";
            }
            else if (node.overallTraffic >= 1000)
            {
                this.overallTraffic = node.overallTraffic / 1000 + "KByte";
            }
            else
            {
                this.overallTraffic = node.overallTraffic + "Byte";
            }
        }

        public string prepareForExport()
        {
            // Each field is written as label, ": " and value, and fields are joined by " || ".
            // Every label except IP comes from the localized resources.
            string delimiter = " || ";
            string labelDelimiter = ": ";
            return Localization.Resource.Dictionary.StatisticCountry + labelDelimiter + country + delimiter +
                                     "IP" + labelDelimiter + ip + delimiter +
                                     Localization.Resource.Dictionary.StatisticMainDomain + labelDelimiter + mainDomain + delimiter +
                                     Localization.Resource.Dictionary.StatisticOverallFrequency + labelDelimiter + overallFrequency + delimiter +
                                     Localization.Resource.Dictionary.StatisticOverallTraffic + labelDelimiter + overallTraffic;

        }
    }
}
