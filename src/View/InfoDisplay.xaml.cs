/*
 * Shows crawl progress as two bars and a status line for the category analysis of the database,
 * binding the XAML to this control's own properties. Every property setter raises PropertyChanged,
 * so a value assigned from a crawler, analyzer or database callback is redrawn by its binding.
 * setCrawlStartParameter sets the maxima, bar visibility and percent mode, and the update
 * callbacks read these when they build their labels through getProgressBarString. When the
 * database status reports done, updateDbDisplay re-enables the main window's start button and menu
 * items and unsubscribes this control.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Threading;
using TrackBack.Analyzer;
using TrackBack.Crawler;

namespace TrackBack.View
{
    /// <summary>
    /// Interactionslogik für InfoDisplay.xaml.<br/>
    /// Displays the number of analysed pages while the analysis. Shows two progress bars and one status message, which shows the analysis of the database in categories.
    /// </summary>
    public partial class InfoDisplay : UserControl, INotifyPropertyChanged, IDbUpdater, ICurrentSearchDepthUpdater, IAnalyzedPageUpdater
    {

        /// <summary>
        /// Starts with the localized analysing text, so the status line has content before the
        /// first database event arrives.
        /// </summary>
        private String dbStatusText = Localization.Resource.Dictionary.AnalyseDataBase;

        private int maxAnalyzedPages;
        private int currentAnalyzedPages;
        private String currentAnalyzedPagesString;

        private int maxSearchDepth;
        private int currentSearchDepth;
        private String currentSearchDepthString;
        /// <summary>
        /// Set in setCrawlStartParameter and true only for breadth-first crawls, where depth grows
        /// level by level toward a known maximum.
        /// </summary>
        private bool showSearchDepthPercent;

        /// <summary>
        /// Reference to the main window, mostly to disable buttons during the analysis of the database in categories.
        /// </summary>
        public MainWindow mainWindow { get; set; }
        /// <summary>
        /// Each setter passes its own property name; a name that does not match the property leaves
        /// the bound element unrefreshed.
        /// </summary>
        public String DbStatusText { get { return dbStatusText; } set { dbStatusText = value; NotifyPropertyChanged("DbStatusText"); } }

        public int MaxAnalyzedPages { get { return maxAnalyzedPages; } set { maxAnalyzedPages = value; NotifyPropertyChanged("MaxAnalyzedPages"); } }
        public int CurrentAnalyzedPages { get { return currentAnalyzedPages; } set { currentAnalyzedPages = value; NotifyPropertyChanged("CurrentAnalyzedPages"); } }
        public String CurrentAnalyzedPagesString { get { return currentAnalyzedPagesString; } set { currentAnalyzedPagesString = value; NotifyPropertyChanged("CurrentAnalyzedPagesString"); } }

        public int MaxSearchDepth { get { return maxSearchDepth; } set { maxSearchDepth = value; NotifyPropertyChanged("MaxSearchDepth"); } }
        public int CurrentSearchDepth { get { return currentSearchDepth; } set { currentSearchDepth = value; NotifyPropertyChanged("CurrentSearchDepth"); } }
        public String CurrentSearchDepthString { get { return currentSearchDepthString; } set { currentSearchDepthString = value; NotifyPropertyChanged("CurrentSearchDepthString"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        public InfoDisplay()
        {
            this.InitializeComponent();
            this.NotifyPropertyChanged("AnalyzedPages");
            // Bindings inside infoDisp resolve against this instance, which makes the properties
            // above their source.
            this.infoDisp.DataContext = this;
        }

        /// <summary>
        /// method to fire the <see cref="PropertyChanged"/> event
        /// </summary>
        /// <param name="info">name of the changed variable</param>
        private void NotifyPropertyChanged(String info)
        {
            // No handler is attached until a binding subscribes, so the event can be null.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// updates the counter for analyzed pages during the analysis process.
        /// </summary>
        /// <param name="sender">instance of <see cref="Analyzer"/>, that contains the analysis process.</param>
        /// <param name="e">see <see cref="CountAnalyzedPagesEventArgs"/></param>
        public void updateDisplay(object sender, CountAnalyzedPagesEventArgs e)
        {
            CurrentAnalyzedPages = e.countAnalyzedPages;
            // The page counter always shows a percentage, because a bar is shown only when a
            // positive page limit exists.
            CurrentAnalyzedPagesString = getProgressBarString(e.countAnalyzedPages, MaxAnalyzedPages, true); 
        }

        /// <summary>
        /// updates the ProgressBar for the current search depth
        /// </summary>
        /// <param name="sender">instance of <see cref="Crawler"/></param>
        /// <param name="e">see class <see cref="CurrentSearchDepthChangedEventArgs"/></param>
        public void updateCurrentSearchDepth(object sender, CurrentSearchDepthChangedEventArgs e)
        {
            CurrentSearchDepth = e.currentSearchDepth;
            // Percent display here depends on the crawl algorithm chosen in
            // setCrawlStartParameter.
            CurrentSearchDepthString = getProgressBarString(CurrentSearchDepth, MaxSearchDepth, showSearchDepthPercent);
        }


        /// <summary>
        /// Builds a label of the form "  current / max (p%)". For example, current 30 and max 120
        /// give "  30 / 120 (25%)", while current 150 and max 120 give "  120 / 120 (100%)". A max
        /// of 0, a negative max or Int32.MaxValue counts as no limit and yields just "  30".
        /// </summary>
        private String getProgressBarString(int current, int max, bool showPercent)
        {
            String returnValue = "  ";

            // A current value above a positive max is shown as max, so the label never reads
            // beyond its limit.
            if (max <= 0 || current <= max)
            {
                returnValue += current;
            }
            else
            {
                returnValue += max;
            }
            // Int32.MaxValue is treated as unlimited, as is a max of zero or less, so no
            // denominator or percent is added.
            if (max > 0 && max < Int32.MaxValue)
            {
                returnValue += " / " + max;
                if (showPercent)
                {
                    // Integer division truncates, so 1 of 3 gives 33. The value is capped at 100
                    // to match the clamped count.
                    int percent = ((current * 100) / max);
                    if (percent > 100)
                    {
                        percent = 100;
                    }
                    returnValue += " (" + percent + "%)";
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Called with each database status event; the text is updated on every call, and the
        /// cleanup below runs only on the final call.
        /// </summary>
        public void updateDbDisplay(object sender, DbStatusEventArgs e)
        {

            this.DbStatusText = e.statusString;
            if (e.isDone)
            {
                // Dispatcher.Invoke runs each change on the thread that owns that element, because
                // this callback may come from another thread.
                this.mainWindow.toolbarDisplay.startButton.Dispatcher.Invoke(() => this.mainWindow.toolbarDisplay.startButton.IsEnabled = true);
                this.mainWindow.menuDisplay.Dispatcher.Invoke(() => this.mainWindow.menuDisplay.enableCriticalItems());
                // Unregistering stops further status events from reaching this control once the
                // analysis is done.
                this.mainWindow.controller.observerController.unregisterDbStatusChanged(this);
                this.dbStatusTextBlock.Dispatcher.Invoke(() => this.dbStatusTextBlock.Visibility = Visibility.Hidden);
            }
        }



        /// <summary>
        /// Must be called before a crawl's updates arrive. It resets both counters to 0 and sets
        /// which bars are visible.
        /// </summary>
        public void setCrawlStartParameter(Startparameter startparam)
        {
            this.MaxAnalyzedPages = startparam.maxAnalyzedSites;
            this.MaxSearchDepth = startparam.maxSearchDepth;

            this.CurrentAnalyzedPages = 0;
            this.CurrentSearchDepth = 0;

            // The depth bar appears only for breadth-first crawls with a finite positive depth
            // limit.
            if (startparam.crawlAlgorithm == EnumCrawlAlgorithm.BreadthFirstSearch && this.MaxSearchDepth > 0 && this.MaxSearchDepth < Int32.MaxValue)
            {
                this.SearchDepthProgress.Visibility = Visibility.Visible;
            }
            else
            {
                this.SearchDepthProgress.Visibility = Visibility.Hidden;
            }

            if (this.MaxAnalyzedPages > 0)
            {
                this.AnalyzedSitesProgress.Visibility = Visibility.Visible;
            }
            else
            {
                this.AnalyzedSitesProgress.Visibility = Visibility.Hidden;
            }

            showSearchDepthPercent = (startparam.crawlAlgorithm == EnumCrawlAlgorithm.BreadthFirstSearch);

            Console.WriteLine("maxSDepth = " + this.MaxSearchDepth);
            Console.WriteLine("maxPages  = " + this.MaxAnalyzedPages);

            // The initial labels use current 0, for example "  0 / 50 (0%)" for a 50-page limit.
            this.CurrentAnalyzedPagesString = getProgressBarString(0, MaxAnalyzedPages, true);
            this.CurrentSearchDepthString = getProgressBarString(0, MaxSearchDepth, showSearchDepthPercent);

        }

        /// <summary>
        /// updates the UI with new text snippets from the resource files
        /// </summary>
        public void updateUI()
        {
            // These two labels are assigned directly rather than bound, so they change only when
            // this method is called.
            AnalyzedSitesDisplay.Text = TrackBack.Localization.Resource.Dictionary.AnalyzedSitesDisplay;
            SearchDepthDisplay.Text = TrackBack.Localization.Resource.Dictionary.SearchDepthDisplay;
        }
    }
}
