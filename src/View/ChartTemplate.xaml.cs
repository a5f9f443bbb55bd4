/*
 * Builds a chart for a set of selected main domains, showing either request counts or traffic in
 * kilobytes, optionally extended with third-party edges from the analysis graph. The host calls
 * setParentAndController first, which fills the topic list and keeps the controller, then
 * setMainDomainsAndShowChart, which stores the domains and builds the data. The chart buttons
 * later rebuild the data and swap the selection panel for the diagram panel. Every build replaces
 * the collection bound as DataContext, and the relative-scale toggle binds a percentage copy
 * instead, keeping the axis maximum and titles in step through setLabelAndMax.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TrackBack.View
{
    /// <summary>
    /// Interaction logic for ChartTemplate.xaml
    /// </summary>
    public partial class ChartTemplate : UserControl
    {
        /// <summary>
        /// Source of the per-domain analysis structures. It is null until setParentAndController
        /// runs, so buildChart must not run before that call.
        /// </summary>
        private Controller.Controller controller;
        /// <summary>
        /// Raw values of the latest build as label/value pairs. Each build makes a new instance, so
        /// anything still bound to an older one stops seeing updates.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>> _chartData;
        /// <summary>
        /// Domains charted, in order. buildChart iterates this list, so it must be set through
        /// setMainDomainsAndShowChart before any chart button triggers a build.
        /// </summary>
        private List<string> selectedMainDomains;
        public System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>> chartData
        {
            get
            {
                return _chartData;
            }
        }

        /// <summary>
        /// Receives splitGrid when the new-chart button is clicked.
        /// </summary>
        private ChartFactory parent;

        public ChartTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adds the two topics and selects the first, so buildChart always finds a selected item.
        /// Calling this again adds both topics a second time.
        /// </summary>
        public void setParentAndController(ChartFactory parent, Controller.Controller controller)
        {
            this.parent = parent;
            this.controller = controller;
            selectedTopic.Items.Add("Häufigkeit");
            selectedTopic.Items.Add("Datenvolumen");
            selectedTopic.SelectedItem = selectedTopic.Items[0];
        }

        public void setMainDomainsAndShowChart(List<string> selectedMainDomains)
        {
            this.selectedMainDomains = selectedMainDomains;
            buildChart();
        }

        private void newChartButton_Click(object sender, RoutedEventArgs e)
        {
            parent.splitGrid();
        }

        private void switchToDiagram(object sender, RoutedEventArgs e)
        {
            buildChart();
            selectPanel.Visibility = Visibility.Hidden;
            diagramPanel.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Reads the topic on every call, so changing the topic and pressing a chart button
        /// rebuilds with the new measure. A domain is skipped when the controller returns no
        /// structure or the structure has no entry for it. A topic other than the two listed leaves
        /// the collection empty and the axes untouched.
        /// </summary>
        private void buildChart()
        {
            string topic = selectedTopic.SelectedItem.ToString();
            this._chartData = new System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>>();

            if (topic.Equals("Datenvolumen"))
            {
                foreach (string mainDomain in this.selectedMainDomains)
                {
                    List<string> selectedDomain = new List<string>();
                    selectedDomain.Add(mainDomain);
                    // Each domain is requested with its own one-element list, so each structure is
                    // built for that domain alone.
                    TrackBack.Analyzer.IDataStructure analyzedStructure = controller.getDatastructure(selectedDomain);
                    if (analyzedStructure != null && analyzedStructure.getDataByDomain(mainDomain) != null)
                    {
                        float traffic_kb = analyzedStructure.getDataByDomain(mainDomain).overallTraffic / 1024;
                        // Convert.ToInt32 on a float rounds to the nearest integer with ties to
                        // even, so 1.5 becomes 2 and 2.5 also becomes 2.
                        int traffic = System.Convert.ToInt32(traffic_kb);
                        this._chartData.Add(new System.Collections.Generic.KeyValuePair<string, int>(mainDomain, traffic));

                        if (analyzeTPC.IsChecked == true)
                        {
                            // The cast requires the structure to be a QuickGraph; any other
                            // IDataStructure makes it throw. Third-party rows are appended
                            // directly after their main domain's row.
                            getTPCData(mainDomain, (TrackBack.Analyzer.QuickGraph)analyzedStructure, EnumChartTopic.TRAFFIC);
                        }
                    }
                }
                // With firstInstantiation true, the axis titles are set and the max argument is
                // ignored: the axes go back to their automatic maximum.
                setLabelAndMax(int.MaxValue, "kiloByte", true);
            }

            else if (topic.Equals("Häufigkeit"))
            {
                foreach (string mainDomain in this.selectedMainDomains)
                {
                    List<string> selectedDomain = new List<string>();
                    selectedDomain.Add(mainDomain);
                    TrackBack.Analyzer.IDataStructure analyzedStructure = controller.getDatastructure(selectedDomain);
                    if (analyzedStructure != null && analyzedStructure.getDataByDomain(mainDomain) != null)
                    {
                        int frequency = analyzedStructure.getDataByDomain(mainDomain).overallFrequency;
                        this._chartData.Add(new System.Collections.Generic.KeyValuePair<string, int>(mainDomain, frequency));

                        if (analyzeTPC.IsChecked == true)
                        {
                            getTPCData(mainDomain, (TrackBack.Analyzer.QuickGraph)analyzedStructure, EnumChartTopic.FREQUENCY);
                        }
                    }
                }
                setLabelAndMax(int.MaxValue, "Anzahl", true);
            }
            // chartData returns _chartData, so the charts bind to the raw values unless the
            // relative scale replaces them below.
            this.DataContext = chartData;
            // A checked relative scale shows the new data in percent too.
            if (relativeScale.IsChecked == true)
            {
                relativeScale_Checked(relativeScale, null);
            }
        }


        /// <summary>
        /// Adds one row per outgoing edge of the domain's vertex, labelled with the target followed
        /// by the source in brackets; for example, an edge from a to b gives "b[a]". Self-loop
        /// edges are skipped so the domain is not counted a second time. Traffic is scaled to
        /// kilobytes and rounded as in buildChart.
        /// </summary>
        private void getTPCData(string mainDomain, TrackBack.Analyzer.QuickGraph graph, EnumChartTopic dataCategory)
        {
            System.Collections.Generic.IEnumerable<TrackBack.Analyzer.GraphEdge> tps_connections = graph.graph.OutEdges(graph.getDataByDomain(mainDomain));
            foreach (TrackBack.Analyzer.GraphEdge tps_conn in tps_connections)
            {
                if (tps_conn.Source != tps_conn.Target)
                {
                    string legendDomain =
                    tps_conn.Target.mainDomain + "[" + tps_conn.Source.mainDomain + "]";
                    switch (dataCategory)
                    {
                        case EnumChartTopic.FREQUENCY:
                            this._chartData.Add(new System.Collections.Generic.KeyValuePair<string, int>(legendDomain, tps_conn.frequency));
                            break;
                        case EnumChartTopic.TRAFFIC:
                            float traffic_kb = tps_conn.traffic / 1024;
                            int traffic = System.Convert.ToInt32(traffic_kb);
                            this._chartData.Add(new System.Collections.Generic.KeyValuePair<string, int>(legendDomain, traffic));
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles both the checked and the unchecked state by reading IsChecked rather than the
        /// event. When checked, each value becomes its rounded share of the sum: 1, 1, 1 sum to 3
        /// and give 33 each, so the shares need not total 100. A zero sum leaves the raw binding
        /// and the axes unchanged.
        /// </summary>
        private void relativeScale_Checked(object sender, RoutedEventArgs e)
        {
            if (relativeScale.IsChecked == true)
            {
                System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>> relativeDataCollection = new System.Collections.ObjectModel.ObservableCollection<System.Collections.Generic.KeyValuePair<string, int>>();
                float dataSum = 0;
                foreach (System.Collections.Generic.KeyValuePair<string, int> keyValPair in _chartData)
                {
                    dataSum += keyValPair.Value;
                }
                if (dataSum != 0)
                {
                    foreach (System.Collections.Generic.KeyValuePair<string, int> keyValPair in _chartData)
                    {
                        float percentage = (float)keyValPair.Value / dataSum * 100f;
                        relativeDataCollection.Add(new System.Collections.Generic.KeyValuePair<string, int>(keyValPair.Key, System.Convert.ToInt32(percentage)));
                    }
                    this.DataContext = relativeDataCollection;
                    setLabelAndMax(100, "%", false);
                }
            }
            else
            {
                // When unchecked, the axis maximum is set to the largest raw value, or 0 for an
                // empty collection, instead of returning to automatic.
                int maxY = 0;
                foreach (System.Collections.Generic.KeyValuePair<string, int> keyValPair in _chartData)
                {
                    if(keyValPair.Value > maxY)
                    {
                        maxY = keyValPair.Value;
                    }
                    
                }
                setLabelAndMax(maxY, "", false);
                this.DataContext = chartData;
            }
        }

        /// <summary>
        /// With firstInstantiation true, this sets the titles and clears the maxima. Otherwise it
        /// fixes the maximum and adjusts the titles: "%" appends " (%)", and "" strips that
        /// four-character suffix only when all three titles end with it, so "Anzahl (%)" returns to
        /// "Anzahl". Because buildChart resets the titles first, a rebuild starts from a title
        /// without the suffix.
        /// </summary>
        private void setLabelAndMax(int max, string title, bool firstInstantiation)
        {
            if (firstInstantiation)
            {
                LAxesMaxValue.Title = title;
                AAxesMaxValue.Title = title;
                BAxesMaxValue.Title = title;
                LAxesMaxValue.Maximum = null;
                AAxesMaxValue.Maximum = null;
                BAxesMaxValue.Maximum = null;
            }
            else
            {
                LAxesMaxValue.Maximum = max;
                AAxesMaxValue.Maximum = max;
                BAxesMaxValue.Maximum = max;

                if (title != null && LAxesMaxValue.Title != null && AAxesMaxValue.Title != null && BAxesMaxValue.Title != null)
                {
                    if (title.Equals("%"))
                    {
                        LAxesMaxValue.Title = LAxesMaxValue.Title + " (" + title + ")";
                        AAxesMaxValue.Title = AAxesMaxValue.Title + " (" + title + ")";
                        BAxesMaxValue.Title = BAxesMaxValue.Title + " (" + title + ")";
                    }
                    if (title.Equals("") && LAxesMaxValue.Title.ToString().EndsWith(" (%)") && AAxesMaxValue.Title.ToString().EndsWith(" (%)") && BAxesMaxValue.Title.ToString().EndsWith(" (%)"))
                    {
                        LAxesMaxValue.Title = LAxesMaxValue.Title.ToString().Substring(0, LAxesMaxValue.Title.ToString().Length - 4);
                        AAxesMaxValue.Title = AAxesMaxValue.Title.ToString().Substring(0, AAxesMaxValue.Title.ToString().Length - 4);
                        BAxesMaxValue.Title = BAxesMaxValue.Title.ToString().Substring(0, BAxesMaxValue.Title.ToString().Length - 4);
                    }
                }
            }

        }

        /// <summary>
        /// The clicked button's Name selects which chart is shown and titled with the topic, plus a
        /// note when third-party analysis is on. The other charts keep their current visibility.
        /// Choosing the pie also hides the relative-scale box, but a checked state still applies in
        /// buildChart. switchToDiagram then rebuilds the data.
        /// </summary>
        private void showSeries(object sender, RoutedEventArgs e)
        {
            // Casting IsChecked to bool requires it to be non-null.
            string tpc_addition = (bool)analyzeTPC.IsChecked ? ", analysiere Third- Party- Content" : "";
            Button source = (Button)sender;
            switch (source.Name)
            {
                case "PIESERIES_Button":
                    PIESERIES_Chart.Visibility = Visibility.Visible;
                    PIESERIES_Chart.Title = selectedTopic.SelectedItem.ToString() + tpc_addition;
                    relativeScale.Visibility = Visibility.Hidden;
                    break;
                case "AREASERIES_Button":
                    AREASERIES_Chart.Visibility = Visibility.Visible;
                    AREASERIES_Chart.Title = selectedTopic.SelectedItem.ToString() + tpc_addition;
                    break;
                case "COLUMNSERIES_Button":
                    COLUMNSERIES_Chart.Visibility = Visibility.Visible;
                    COLUMNSERIES_Chart.Title = selectedTopic.SelectedItem.ToString() + tpc_addition;
                    break;
                case "BARSERIES_Button":
                    BARSERIES_Chart.Visibility = Visibility.Visible;
                    BARSERIES_Chart.Title = selectedTopic.SelectedItem.ToString() + tpc_addition;
                    break;
            }
            switchToDiagram(sender, e);
        }
    }
}
