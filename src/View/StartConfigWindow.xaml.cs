/*
 * Collects crawl settings from the dialog's controls, turns them into a Startparameter when OK is
 * clicked, hands it to StartCrawl subscribers and then closes. Choosing a start source in
 * ComboBoxSource shows only the matching input panel and clears validation errors on the hidden
 * ones, so stale errors don't stay on inputs the user can no longer see. The blacklist check boxes
 * toggle enum values in the blacklists field, which fillStartparameter later passes on.
 * okButton_Click must build the Startparameter before raising StartCrawl, because OnStartCrawl
 * reads the startparameter field rather than taking an argument.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using TrackBack.Crawler;
using System.Collections.ObjectModel;

namespace TrackBack.View
{
    /// <summary>
    /// Interaction logic for StartConfigWindow.xaml
    /// </summary>
    public partial class StartConfigWindow : Window, INotifyPropertyChanged
    {
        /*
         * Properties
         */
        #region Properties
        public string analyzedSites
        {
            get;
            set;
        }

        public string searchDepth
        {
            get;
            set;
        }

        public string urlList
        {
            get;
            set;
        }

        public string filterRegex
        {
            get;
            set;
        }

        /// <summary>
        /// The constructor sets this to 50; fillStartparameter copies it into the Startparameter.
        /// The setter raises no PropertyChanged, so code that changes it must call
        /// OnPropertyChanged itself.
        /// </summary>
        public int urlAmount
        {
            get;
            set;
        }

        /// <summary>
        /// The blacklists currently selected in BlacklistBox, kept in step by
        /// blacklistSelectionChanged. It is passed to Startparameter even when the blacklist filter
        /// is off.
        /// </summary>
        List<EnumBlacklist> blacklists;

        /// <summary>
        /// Written by okButton_Click and read by OnStartCrawl; it stays null until OK is clicked.
        /// </summary>
        private Startparameter startparameter;

        /// <summary>
        /// Property for the PropertyChanged-Event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Property to start the crawl-process.
        /// </summary>
        public event StartCrawlHandler StartCrawl;

        /// <summary>
        /// One entry per EnumBlacklist value, shown as check boxes through
        /// BlacklistBox.ItemsSource.
        /// </summary>
        public ObservableCollection<BoolBlacklist> checkBoxBlacklists;
        #endregion Properties

        public StartConfigWindow()
        {
            InitializeComponent();

            // The auto-property raises no change notification, so the explicit OnPropertyChanged
            // call is what lets bindings created by InitializeComponent pick up the default of 50.
            urlAmount = 50;
            OnPropertyChanged("urlAmount");

            // Both collections must exist before fillCheckBoxBlacklists runs; it adds straight
            // into checkBoxBlacklists.
            checkBoxBlacklists = new ObservableCollection<BoolBlacklist>();
            blacklists = new List<EnumBlacklist>();

            fillCheckBoxBlacklists();

            BlacklistBox.ItemsSource = checkBoxBlacklists;


            // The items are the enum values themselves, so fillStartparameter can cast
            // SelectedItem straight back to the enum type.
            CrawlAlgoComboBox.ItemsSource = Enum.GetValues(typeof(EnumCrawlAlgorithm));
            
            ComboBoxSource.ItemsSource = Enum.GetValues(typeof(EnumStartFrom));

            ComboBoxAlexaCategory.ItemsSource = Enum.GetValues(typeof(EnumAlexaCategory));
            ComboBoxAlexaCountry.ItemsSource = Enum.GetValues(typeof(EnumAlexaCountry));

            // Preselected so that the casts of SelectedValue in fillStartparameter have a value
            // whenever the category or country button is checked.
            ComboBoxAlexaCategory.SelectedValue = EnumAlexaCategory.All;
            ComboBoxAlexaCountry.SelectedValue = EnumAlexaCountry.Global;
        }

        // fills the checkBoxList with all Blacklists
        private void fillCheckBoxBlacklists()
        {
            // This local shadows the blacklists field; the field is not touched here.
            IEnumerable<EnumBlacklist> blacklists = Enum.GetValues(typeof(EnumBlacklist)).Cast<EnumBlacklist>();

            foreach(EnumBlacklist e in blacklists){
                // Every entry starts unchecked, which matches the empty blacklists list built in
                // the constructor.
                checkBoxBlacklists.Add(new BoolBlacklist { blacklist = convertBlacklistEnums(e.ToString()), isSelected = false });
            }
        }

        private string convertBlacklistEnums(string s)
        {
            // Upper-cases the first letter and lower-cases the rest, e.g. "someName" becomes
            // "Somename". blacklistSelectionChanged undoes this with ToUpper, so the round trip
            // through Enum.Parse only matches enum names written all in capitals.
            return char.ToUpper(s[0]) + s.Substring(1).ToLower();
        }

        /// <summary>
        /// Raises the StartCrawl event with the filled in Startparameter.
        /// </summary>
        private void OnStartCrawl()
        {
            // With no subscriber the event is not raised, and the built Startparameter is dropped
            // when the window closes.
            if (StartCrawl != null)
            {
                StartCrawl(this, new StartCrawlEventArgs(startparameter));
            }
        }

        /// <summary>
        /// Returns a StartParameter-Instance with the filled in values.
        /// </summary>
        /// <returns></returns>
        private Startparameter fillStartparameter()
        {
            //Mandatory fields
            EnumCrawlAlgorithm crawlalgorithm;
            List<EnumFilter> filter = new List<EnumFilter>();
            int abortSites = 0;
            int abortHops = 0;
            // This assigns the property, not a local; resetting it to null means a regex survives
            // only when RegexCheckBox is checked below.
            filterRegex = null;
            EnumStartFrom source;
            List<string> urlList = new List<string>();
            int urlAmount;
            EnumAlexaCategory category = EnumAlexaCategory.All;
            EnumAlexaCountry country = EnumAlexaCountry.Global;

            //ComboBoxCrawlAlgoEnum:
            crawlalgorithm = (EnumCrawlAlgorithm)(CrawlAlgoComboBox.SelectedItem);

            //Optional fields
            //Filter function:
            if(BlacklistCheckBox.IsChecked == true && blacklists.Count>0)
            {
                // Added only when the filter box is checked and at least one blacklist is
                // selected, so checking the box with nothing selected gives no blacklist filter.
                filter.Add(EnumFilter.FilterBlacklist);
            }
            if(RobotsCheckBox.IsChecked == true)
            {
                filter.Add(EnumFilter.FilterRobotsTxt);
            }
            if (RegexCheckBox.IsChecked == true)
            {
                filter.Add(EnumFilter.FilterRegex);
                // The regex text is taken as typed; any checking happens in the binding validation
                // on textBoxRegex.
                filterRegex = textBoxRegex.Text;
            }
            if (MainDomainCheckBox.IsChecked == true)
            {
                filter.Add(EnumFilter.FilterMainDomain);
            }

            //TextBoxAbortSites:
            if(CheckBoxSites.IsChecked == true)
            {
                // Convert.ToInt32 throws FormatException on non-numeric text; that exception
                // leaves okButton_Click before DialogResult is set, so the dialog stays open.
                abortSites = Convert.ToInt32(AbortSitesTextBox.Text);
            }
            else
            {
                // A disabled site limit is sent as -1, while a disabled hop limit below is sent as
                // Int32.MaxValue, so the receiver must treat the two sentinels differently.
                abortSites = -1;
            }

            //TextBoxAbortHops:
            if(CheckBoxHops.IsChecked == true)
            {
                abortHops = Convert.ToInt32(AbortHopsTextBox.Text);
            }
            else
            {
                // Int32.MaxValue stands in for an unchecked hop limit.
                abortHops = Int32.MaxValue;
            }

            // Copies the property into the local of the same name; the "this." qualifier is what
            // picks the property.
            urlAmount = this.urlAmount;

            // If nothing is selected, unboxing null into the enum throws NullReferenceException.
            source = (EnumStartFrom)ComboBoxSource.SelectedItem;

            if (alexaCategoryButton.IsChecked == true)
            {
                // Without the button checked, category stays EnumAlexaCategory.All whatever the
                // combo box shows; country below works the same way with Global.
                category = (EnumAlexaCategory)ComboBoxAlexaCategory.SelectedValue;
            }

            if (alexaCountryButton.IsChecked == true)
            {
                country = (EnumAlexaCountry)ComboBoxAlexaCountry.SelectedValue;
            }

            // The URL box is read whatever source is selected. TextBox.LineCount is -1 when no
            // layout is available, in which case the loop does not run and the list stays empty.
            for (int i = 0; i < textBlockSource.LineCount; i++)
            {
                string line = textBlockSource.GetLineText(i);                
                // GetLineText keeps the line break, so Trim removes it along with spaces; lines
                // that are blank after trimming are skipped.
                if (line.Trim() != "")
                {
                    line = line.Trim();
                    urlList.Add(line);
                }
            }
         
            // The argument order must match the Startparameter constructor.
            return new Startparameter(crawlalgorithm, filter, filterRegex, abortSites,
                                     abortHops, source, urlList, urlAmount, category, country, blacklists);
        }

        /// <summary>
        /// Method to trigger the PropertyChanged-Event.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Delegate for the ComboBoxSource_SelectionChanged event.
        /// </summary>
        private void ComboBoxSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each of these bindings belongs to one source panel; the branches below validate the
            // visible one and clear errors on the hidden ones.
            BindingExpression urlListBinding = textBlockSource.GetBindingExpression(TextBox.TextProperty);
            BindingExpression urlFilterFilePathBinding = HistoryTextBox.GetBindingExpression(TextBox.TextProperty);
            BindingExpression urlAmountBinding = TextBoxUrlAmount.GetBindingExpression(TextBox.TextProperty);

            //Hiding the unused Panels
            if (ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.Urls.ToString()))
            {
                // Urls branch: hides the browser history and Alexa panels and shows the URL list
                // with its normalize button.
                gridBrowser.Visibility = Visibility.Hidden;
                alexaSearchPanel.Visibility = Visibility.Hidden;

                // Errors on hidden inputs are cleared so the window doesn't keep flagging fields
                // the user cannot reach.
                Validation.ClearInvalid(urlFilterFilePathBinding);

                Validation.ClearInvalid(urlAmountBinding);

                textBlockSource.Visibility = Visibility.Visible;
                makeUrisButton.Visibility = Visibility.Visible;
                textBlockSource.Focus();
                // Pushing the text through the binding runs its validation rules right away, so an
                // empty URL box is marked as soon as it appears.
                urlListBinding.UpdateSource();
            }
            else if (ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.HistoryChrome.ToString()) ||
                     ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.HistoryFirefox.ToString()) ||
                     ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.HistoryInternetExplorer.ToString()))
            {
                if (ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.HistoryChrome.ToString()))
                {
                    // The warning appears only for Chrome, before the history panel is shown.
                    MessageBox.Show(Localization.Resource.Dictionary.CloseChrome);
                }

                alexaSearchPanel.Visibility = Visibility.Hidden;
                textBlockSource.Visibility = Visibility.Hidden;
                makeUrisButton.Visibility = Visibility.Hidden;

                Validation.ClearInvalid(urlListBinding);

                Validation.ClearInvalid(urlAmountBinding);

                gridBrowser.Visibility = Visibility.Visible;
                HistoryTextBox.Focus();

                // Runs the validation on the history path input as soon as that panel appears.
                urlFilterFilePathBinding.UpdateSource();
            }
            else if (ComboBoxSource.SelectedItem.ToString().Equals(EnumStartFrom.Alexa.ToString()))
            {
                textBlockSource.Visibility = Visibility.Hidden;
                makeUrisButton.Visibility = Visibility.Hidden;

                gridBrowser.Visibility = Visibility.Hidden;
                Validation.ClearInvalid(urlListBinding);
                Validation.ClearInvalid(urlFilterFilePathBinding);



                alexaSearchPanel.Visibility = Visibility.Visible;
                // Validates the URL amount at once, in the same way as the other branches validate
                // their own input.
                urlAmountBinding.UpdateSource();
            }
            else
            {
                // Any other source: no input panel is shown, so every panel is hidden and all
                // three bindings are cleared of errors.
                Keyboard.ClearFocus();

                alexaSearchPanel.Visibility = Visibility.Hidden;
                textBlockSource.Visibility = Visibility.Hidden;
                makeUrisButton.Visibility = Visibility.Hidden;
                gridBrowser.Visibility = Visibility.Hidden;
                Validation.ClearInvalid(urlListBinding);
                Validation.ClearInvalid(urlFilterFilePathBinding);
                Validation.ClearInvalid(urlAmountBinding);
            }
        }

        /// <summary>
        /// Delegate for the makeUrisButton_Click event.
        /// </summary>    
        private void makeUrisButton_Click(object sender, RoutedEventArgs e)
        {
            // Replaces the box text with the normalized list; because the Text changes, the
            // binding validation on it also runs again.
            textBlockSource.Text = correctUrls(textBlockSource.Text);
        }

        /// <summary>
        /// Teste die UrlEingabe der TextBox auf bestimmte URL-kritierien und gebe eine korrigierte
        /// Url zurück
        /// </summary>
        /// <param name="urls"></param>
        private string correctUrls(string urls)
        {
            // RemoveEmptyEntries drops blank lines, so the rebuilt text has none between URLs.
            string[] urlStrings = urls.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

            if (urlStrings.Length == 0)
            {
                // Text that is empty or holds only line breaks is returned unchanged.
                return urls;
            }

            //Adding http:// to each line that not includes it 
            for (int i = 0; i < urlStrings.Length; i++)
            {
                if (!urlStrings[i].Equals("") && !urlStrings[i].StartsWith("http://") && !urlStrings[i].StartsWith("https://"))
                {
                    urlStrings[i] = "http://" + urlStrings[i];
                }

                //Adding / at the end of each url if not included
                if (!urlStrings[i].EndsWith("/"))
                {
                    // Any line not ending in "/" gets one appended, whatever it ends with,
                    // including a path or query string.
                    urlStrings[i] = urlStrings[i] + "/";
                }
            }
            // urlStrings has at least one element here because of the length check above.
            string resultingUrls = urlStrings[0];

            //Transfer the url strings back to the string, adding an enter at the end of each line
            for (int i = 1; i < urlStrings.Length; i++)
            {
                // Rejoins with Environment.NewLine, the same separator used for the split and by
                // CheckUriRule.
                resultingUrls = resultingUrls + Environment.NewLine + urlStrings[i];
            }

            return resultingUrls;
        }

        // Removes the focus from CrawlAlgoComboBox to hide the tooltip.
        // Sets the checkboxes to false and hides additional settings.
        private void CrawlAlgoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing focus hides the combo box tooltip; unchecking the boxes runs their
            // Unchecked handlers, which clear validation errors on the limit text boxes.
            Keyboard.ClearFocus();
            CheckBoxSites.IsChecked = false;
            CheckBoxHops.IsChecked = false;
            // Index 0 is the first value of EnumCrawlAlgorithm as listed by Enum.GetValues; only
            // that algorithm hides the hop limit.
            if (CrawlAlgoComboBox.SelectedIndex == 0)
            {
                CheckBoxHops.Visibility = Visibility.Hidden;
                AbortHopsTextBox.Visibility = Visibility.Hidden;
            }
            else
            {
                CheckBoxHops.Visibility = Visibility.Visible;
                AbortHopsTextBox.Visibility = Visibility.Visible;
            }
        }

        #region AdditionalSettingsButtons

        // Validates the input for AbortSites
        private void CheckBoxSites_Checked(object sender, RoutedEventArgs e)
        {
            
            BindingExpression abortSitesBinding = AbortSitesTextBox.GetBindingExpression(TextBox.TextProperty);
            // Pushing the current text through the binding runs its validation as soon as the
            // limit is turned on.
            abortSitesBinding.UpdateSource();
        }
        // Clears the validation errors of AbortSites
        private void CheckBoxSites_Unchecked(object sender, RoutedEventArgs e)
        {
            
            BindingExpression abortSitesBinding = AbortSitesTextBox.GetBindingExpression(TextBox.TextProperty);
            // With the limit off its text is ignored by fillStartparameter, so its error marker is
            // removed.
            Validation.ClearInvalid(abortSitesBinding);
        }
        // Validates the input for AbortHops
        private void CheckBoxHops_Checked(object sender, RoutedEventArgs e)
        {
            
            BindingExpression abortHopsBinding = AbortHopsTextBox.GetBindingExpression(TextBox.TextProperty);
            
            // Runs the hop limit validation immediately after the box is checked.
            abortHopsBinding.UpdateSource();
        }
        // Clears the validation errors of AbortHops
        private void CheckBoxHops_Unchecked(object sender, RoutedEventArgs e)
        {
           
            BindingExpression abortHopsBinding = AbortHopsTextBox.GetBindingExpression(TextBox.TextProperty);
            // The hop text is ignored when unchecked, so its error is dropped.
            Validation.ClearInvalid(abortHopsBinding);
        }
        #endregion AdditionalSettingsButtons

        #region FilterButtons

        // Display Regex-Filter
        private void RegexCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            textBoxRegex.Visibility = Visibility.Visible;
            BindingExpression regexFilterBinding = textBoxRegex.GetBindingExpression(TextBox.TextProperty);
            // Validates whatever regex text is already present once the field becomes visible.
            regexFilterBinding.UpdateSource(); 
            
        }
        // Hides Regex-Filter
        private void RegexCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            textBoxRegex.Visibility = Visibility.Hidden;
            BindingExpression regexFilterBinding = textBoxRegex.GetBindingExpression(TextBox.TextProperty);
            // The hidden regex is not used by fillStartparameter, so its validation error is
            // cleared.
            Validation.ClearInvalid(regexFilterBinding);
        }
        // Display Blacklist-Filter
        private void BlacklistCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Only visibility changes; the selections in blacklists are kept and count again once
            // the filter is checked.
            BlacklistBox.Visibility = Visibility.Visible;
            BlacklistLabel.Visibility = Visibility.Visible;
        }
        // Hides Blacklist-Filter
        private void BlacklistCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            // Hiding does not clear blacklists; fillStartparameter ignores it through the
            // BlacklistCheckBox test.
            BlacklistBox.Visibility = Visibility.Hidden;
            BlacklistLabel.Visibility = Visibility.Hidden;
        }
        // Updates the selected Blacklists when an option is checked
        private void Blacklist_Checked(object sender, RoutedEventArgs e)
        {
            // The check box is generated for one checkBoxBlacklists item, so its DataContext is
            // that BoolBlacklist.
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                BoolBlacklist bl = checkbox.DataContext as BoolBlacklist;
                blacklistSelectionChanged(bl);
            }         
        }
        // Updates the selected Blacklists when an option is unchecked
        private void Blacklist_Unchecked(object sender, RoutedEventArgs e)
        {
            CheckBox checkbox = sender as CheckBox;
            if (checkbox != null)
            {
                BoolBlacklist bl = checkbox.DataContext as BoolBlacklist;
                // Checked and Unchecked both toggle, so the list stays in step with the boxes as
                // long as each check and uncheck arrives once and in turn.
                blacklistSelectionChanged(bl);
            }
        }
        // To update the underlying source
        private void blacklistSelectionChanged(BoolBlacklist changedBlacklist)
        {
            // Reverses convertBlacklistEnums: "Somename" becomes "SOMENAME", which Enum.Parse
            // matches case-sensitively.
            EnumBlacklist blacklist = (EnumBlacklist)Enum.Parse(typeof(EnumBlacklist), changedBlacklist.blacklist.ToUpper());
            
            // Toggle: present values are removed and absent ones added, so the list never holds
            // duplicates.
            if (blacklists.Contains(blacklist))
            {
                blacklists.Remove(blacklist);
            }
            else
            {
                blacklists.Add(blacklist);
            }
        }
        /// <summary>
        /// Continues with the crawl process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // The Startparameter must be built before OnStartCrawl reads it. WPF allows
            // DialogResult only on a window opened with ShowDialog and throws
            // InvalidOperationException otherwise.
            startparameter = fillStartparameter();
            this.DialogResult = true;
            okButton.IsEnabled = false;
            // Disabling the window blocks further input while StartCrawl handlers run
            // synchronously before Close.
            this.IsEnabled = false;
            OnStartCrawl();
            this.Close();
        }
        #endregion FilterButtons
    }
    /// <summary>
    /// Carries the Startparameter from okButton_Click to StartCrawl handlers, exposed read-only.
    /// </summary>
    public class StartCrawlEventArgs : EventArgs
    {
        private Startparameter startparameter;

        public StartCrawlEventArgs(Startparameter startparameter)
        {
            this.startparameter = startparameter;
        }

        public Startparameter Startparameter
        {
            get { return startparameter; }
        }
    }

    // Class helper which contains Blacklist names as string and
    // a boolean value which indicates if the Blacklist is selected (and therefore used while crawling)
    public class BoolBlacklist
    {
        /// <summary>
        /// Display name made by convertBlacklistEnums and parsed back in blacklistSelectionChanged.
        /// </summary>
        public string blacklist { get; set; }
        /// <summary>
        /// Starts false for every entry.
        /// </summary>
        public bool isSelected { get; set; }
    }
}
