/*
 * Start-parameter panel that fills its selection controls when constructed: start sources, crawl
 * algorithms, one check box per blacklist file and one check box per filter. Selecting a start
 * source shows or hides the URL, depth, world and category inputs and enables or disables the
 * algorithm choice. The algorithm choice in turn shows or hides the max traffic inputs. The start
 * button only raises StartButtonClick with null arguments, and reading the inputs is left to
 * subscribers. The combo box indexes that the handlers switch on are fixed by the order in which
 * items are added here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using TrackBack.Crawler;

namespace TrackBack.View
{
    /// <summary>
    /// Interaction logic for StartParameterView.xaml
    /// </summary>
    public partial class StartParameterView : UserControl
    {
        public event OnCompleteHandler StartButtonClick;

        public StartParameterView()
        {
            InitializeComponent();
            setStartupComboBox();
            setCrawlAlgorithmComboBox();
            setBlacklistBoxes();
            setFilterComboBox();
        }

        /// <summary>
        /// Sets up the GUI elements for filter input
        /// </summary>
        private void setFilterComboBox()
        {
            // Enum.GetValues returns values in ascending order, so the check boxes follow the
            // enum. Every filter except NONE starts checked.
            foreach (var filter in Enum.GetValues(typeof(EnumFilter)))
            {
                CheckBox checkBox = new CheckBox { Content = getFilterName((EnumFilter)filter) };
                switch ((EnumFilter)filter)
                {
                    case EnumFilter.NONE: break;
                    default:
                        checkBox.IsChecked = true;
                        break;
                }
                FilterComboBox.Items.Add(checkBox);
            }
        }

        private String getFilterName(EnumFilter enumFilter)
        {
            switch (enumFilter)
            {
                case EnumFilter.CRAWLOMAT:
                    return Localization.Resource.Dictionary.FilterCrawlomat;
                case EnumFilter.BLEKKO:
                    return Localization.Resource.Dictionary.FilterBlekko;
                case EnumFilter.COMMON_CRAWL:
                    return Localization.Resource.Dictionary.FilterCommonCrawl;
                case EnumFilter.SOCIAL:
                    return Localization.Resource.Dictionary.FilterSocial;
                case EnumFilter.REGEX:
                    return Localization.Resource.Dictionary.FilterRegex;
                case EnumFilter.ROBOTS:
                    return Localization.Resource.Dictionary.FilterRobots;
                case EnumFilter.NONE:
                    return Localization.Resource.Dictionary.FilterNone;
            }
            // Any value without a case gets an empty label.
            return "";
        }

        /// <summary>
        /// Sets up the GUI elements for blacklist input
        /// </summary>
        private void setBlacklistBoxes()
        {
            // Starts at 1 because each name is paired with the enum value of the same position.
            // This holds only when the non-CUSTOM blacklist values run 1, 2, 3 and so on in that
            // order. CUSTOM gets no box because its name is left out of the list.
            int i = 1;
            foreach (var file in getBlacklistFileNames())
            {
                var temp = new BlacklistCheckBox((EnumBlacklist)i);
                temp.Content = file;
                BlacklistComboBox.Items.Add(temp);
                i++;
            }
        }

        /// <summary>
        /// Returns the file names of all blacklist text files, enumerated in "EnumBlacklist".
        /// </summary>
        /// <returns></returns>
        private List<String> getBlacklistFileNames()
        {
            var retStrings = new List<String>();
            var filenames = "";
            // Only the first line is read; it holds all the names separated by semicolons. For an
            // empty file ReadLine returns null, and appending null leaves filenames empty.
            using (var reader = new StreamReader(@"..\..\Blacklist\blacklist_names"))
            {
                filenames += reader.ReadLine();
            }
            var en = Enum.GetValues(typeof(EnumBlacklist));
            String[] names = filenames.Split(';');
            foreach (var bl in en)
                if (bl.ToString() != "CUSTOM") retStrings.Add(names[(int)bl - 1]);
            return retStrings;
        }

        /// <summary>
        /// Let's the user choose which file will be used for the initial start
        /// </summary>
        private void setStartupComboBox()
        {
            // This order fixes the indexes that StartComboBox_Checked switches on: FromFile is 0,
            // AlexaList 1, AlexaPerLanguage 2 and AlexaPerCategory 3.
            StartComboBox.Items.Add(Localization.Resource.Dictionary.FromFile);
            StartComboBox.Items.Add(Localization.Resource.Dictionary.AlexaList);
            StartComboBox.Items.Add(Localization.Resource.Dictionary.AlexaPerLanguage);
            StartComboBox.Items.Add(Localization.Resource.Dictionary.AlexaPerCategory);   
        }

        /// <summary>
        /// Sets up the GUI elements for crawl algorithm input
        /// </summary>
        private void setCrawlAlgorithmComboBox()
        {
            // Starts disabled; only start indexes 2 and 3 enable it. BFS becomes index 0 and PFS
            // index 1, which are the cases in CrawlAlgorithmComboBox_Checked.
            CrawlAlgorithmComboBox.IsEnabled = false;
            CrawlAlgorithmComboBox.Items.Add(Localization.Resource.Dictionary.BFS);
            CrawlAlgorithmComboBox.Items.Add(Localization.Resource.Dictionary.PFS);
        }

        /// <summary>
        /// Invokes the StartButtonClickHandler.
        /// </summary>
        private void onStartButtonClick()
        {
            if (StartButtonClick != null)
            {
                StartButtonClick(this, null);
            }
        }

        /// <summary>
        /// Called when the Start button is pressed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            onStartButtonClick();     
        }

        /// <summary>
        /// Leaves the filter, blacklist and algorithm boxes as they are.
        /// </summary>
        public void disableStartParameter()
        {
            StartComboBox.IsEnabled = false;
            StartUrlBox.IsEnabled = false;
            SearchDepth.IsEnabled = false;
            MaxSearchTraffic.IsEnabled = false;
        }

        public void enableStartParameter()
        {
            StartComboBox.IsEnabled = true;
            StartUrlBox.IsEnabled = true;
            SearchDepth.IsEnabled = true;
            MaxSearchTraffic.IsEnabled = true;
        }

        // --------------------------------------------------------------------------------
        // begin event subscribe methods
        // --------------------------------------------------------------------------------

        private void StartComboBox_Checked(object sender, RoutedEventArgs e)
        {
            // The sender is cast to ComboBox, so this handler fits only combo boxes. A
            // SelectedIndex with no case, such as -1 when nothing is selected, changes nothing.
            ComboBox combo = (ComboBox)sender;
            switch (combo.SelectedIndex)
            {
                case 0:
                    StartUrlBox.Visibility = Visibility.Visible;
                    StartUrlTxt.Visibility = Visibility.Visible;
                    WorldVisibility.Visibility = Visibility.Hidden;
                    AlexaCategoryVisibility.Visibility = Visibility.Hidden;
                    // Going back to index 0 or 1 disables the algorithm box but leaves the max
                    // traffic inputs in whatever visibility the last algorithm choice set.
                    CrawlAlgorithmComboBox.IsEnabled = false;
                    SearchDepth.Visibility = Visibility.Visible;
                    SearchDepthTxt.Visibility = Visibility.Visible;
                    break;
                case 1:
                    StartUrlBox.Visibility = Visibility.Hidden;
                    StartUrlTxt.Visibility = Visibility.Hidden;
                    WorldVisibility.Visibility = Visibility.Hidden;
                    AlexaCategoryVisibility.Visibility = Visibility.Hidden;
                    CrawlAlgorithmComboBox.IsEnabled = false;
                    SearchDepth.Visibility = Visibility.Visible;
                    SearchDepthTxt.Visibility = Visibility.Visible;
                    break;
                case 2:
                    StartUrlBox.Visibility = Visibility.Hidden;
                    StartUrlTxt.Visibility = Visibility.Hidden;
                    // Index 2 shows the world panel and hides the search depth, which these starts
                    // do not use.
                    WorldVisibility.Visibility = Visibility.Visible;
                    AlexaCategoryVisibility.Visibility = Visibility.Hidden;
                    CrawlAlgorithmComboBox.IsEnabled = true;
                    SearchDepth.Visibility = Visibility.Hidden;
                    SearchDepthTxt.Visibility = Visibility.Hidden;
                    break;
                case 3:
                    StartUrlBox.Visibility = Visibility.Hidden;
                    StartUrlTxt.Visibility = Visibility.Hidden;
                    WorldVisibility.Visibility = Visibility.Visible;
                    // Index 3 sets the same state as index 2 and also shows the category panel.
                    AlexaCategoryVisibility.Visibility = Visibility.Visible;
                    CrawlAlgorithmComboBox.IsEnabled = true;
                    SearchDepth.Visibility = Visibility.Hidden;
                    SearchDepthTxt.Visibility = Visibility.Hidden;
                    break;
            }
        }

        private void CrawlAlgorithmComboBox_Checked(object sender, RoutedEventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            switch (combo.SelectedIndex)
            {
                // Index 0 shows the max traffic field again, which index 1 hides.
                case 0:
                    MaxSearchTraffic.Visibility = Visibility.Visible;
                    MaxSearchTrafficTxt.Visibility = Visibility.Visible;
                    break;
                case 1:
                    MaxSearchTraffic.Visibility = Visibility.Hidden;
                    MaxSearchTrafficTxt.Visibility = Visibility.Hidden;
                    break;
            }
        }
    }
}
