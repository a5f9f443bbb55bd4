using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TrackBack.Crawler;
using TrackBack.Crawler.ExtendedWebbrowser;

namespace TrackBack.View
{
    /// <summary>
    /// The main window: menu, toolbar, the tabs and the progress display. It hands the user's
    /// commands to the controller and shows what the crawl and the analysis report back.
    /// </summary>
    public partial class MainWindow : Window, IModelFinishedUpdater, ICurrentUrlUpdater
    {
        public Controller.Controller controller;

        /// <summary>
        /// The one browser the crawler loads pages in. A WinForms control can have only one host,
        /// so it lives in one tab, which is added again when it was closed.
        /// </summary>
        private ExtWebBrowser webBrowser;
        private CloseableTab webBrowserTab;

        private ProtocolWindow protocolWindow;

        /// <summary>
        /// Toggled by the menu's Ignore zero traffic item, handed to every result tab.
        /// </summary>
        private bool ignoreZeroTraffic;

        public MainWindow()
        {
            InitializeComponent();
            // The controller initializes the log, which the protocol window reads.
            controller = new Controller.Controller(this);
            infoDisplay.mainWindow = this;
            // The database status line is shown only while the database is updated.
            infoDisplay.dbStatusTextBlock.Visibility = Visibility.Hidden;
            protocolWindow = new ProtocolWindow();
            protocolWindow.updateUI();
            webBrowser = new ExtWebBrowser();
            webBrowserTab = StaticTabFactory.generateWebbrowserTab(webBrowser);
            tabControl.Items.Add(StaticTabFactory.generateWelcomeTab());

            toolbarDisplay.StartButtonClick += toolbarDisplay_StartButtonClick;
            toolbarDisplay.StopButtonClick += toolbarDisplay_StopButtonClick;
            toolbarDisplay.ChartButtonClick += (sender, e) => openTab(EnumTab.CHART);
            toolbarDisplay.GraphButtonClick += (sender, e) => openTab(EnumTab.GRAPH);
            toolbarDisplay.MapButtonClick += (sender, e) => openTab(EnumTab.MAP);

            menuDisplay.ImportButtonClick += menuDisplay_ImportButtonClick;
            menuDisplay.ExportDatastructureClick += menuDisplay_ExportDatastructureClick;
            menuDisplay.ExportStatisticClick += menuDisplay_ExportStatisticClick;
            menuDisplay.QuitButtonClick += menuDisplay_QuitButtonClick;
            menuDisplay.UpdateUI += menuDisplay_UpdateUI;
            menuDisplay.ShowLogButtonClick += menuDisplay_ShowLogButtonClick;
            menuDisplay.UpdateDBClick += menuDisplay_UpdateDBClick;
            menuDisplay.IgnoreZeroTrafficClick += menuDisplay_IgnoreZeroTrafficClick;
        }

        /// <summary>
        /// Opens the start configuration; the crawl starts when it raises StartCrawl.
        /// </summary>
        private void toolbarDisplay_StartButtonClick(object sender, EventArgs e)
        {
            StartConfigWindow startConfigWindow = new StartConfigWindow();
            startConfigWindow.Owner = this;
            startConfigWindow.StartCrawl += startConfigWindow_StartCrawl;
            startConfigWindow.ShowDialog();
        }

        /// <summary>
        /// Starts the crawl in the browser tab and registers the displays for its progress.
        /// </summary>
        private void startConfigWindow_StartCrawl(object sender, StartCrawlEventArgs e)
        {
            Startparameter startparameter = e.Startparameter;
            startparameter.webBrowser = webBrowser;
            // The browser needs its window before the crawl thread hands it pages, so its tab is
            // shown and laid out first.
            if (!tabControl.Items.Contains(webBrowserTab))
            {
                tabControl.Items.Add(webBrowserTab);
            }
            webBrowserTab.IsSelected = true;
            tabControl.UpdateLayout();

            infoDisplay.setCrawlStartParameter(startparameter);
            toolbarDisplay.startButton.IsEnabled = false;
            menuDisplay.disableCriticalItems();

            controller.start(startparameter);
            controller.observerController.registerCountAnalyzedPagesEvent(infoDisplay);
            controller.observerController.registerCurrentSearchDepthChanged(infoDisplay);
            controller.observerController.registerCurrentUrlChanged(this);
        }

        private void toolbarDisplay_StopButtonClick(object sender, EventArgs e)
        {
            controller.stop();
            toolbarDisplay.startButton.IsEnabled = true;
            menuDisplay.enableCriticalItems();
            // Stop aborts the analyzer, so modelFinished never comes: what was gathered opens from here.
            toolbarDisplay.enableResultButtons(true);
        }

        /// <summary>
        /// Raised on the analyzer's thread once the model is complete.
        /// </summary>
        public void updateModelFinished(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                toolbarDisplay.startButton.IsEnabled = true;
                menuDisplay.enableCriticalItems();
                toolbarDisplay.enableResultButtons(true);
                MessageBox.Show(this, Localization.Resource.Dictionary.ExitConditionsReached);
            }));
        }

        /// <summary>
        /// Raised on the crawl thread for every page it loads.
        /// </summary>
        public void updateCurrentUrl(object sender, currentUrlEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new Action(() => currentUrlTextBlock.Text = e.url));
        }

        /// <summary>
        /// Adds a result tab of the given kind and selects it.
        /// </summary>
        private void openTab(EnumTab category)
        {
            CloseableTab tab = StaticTabFactory.generateTab(category, controller, ignoreZeroTraffic);
            tabControl.Items.Add(tab);
            tab.IsSelected = true;
        }

        private void menuDisplay_ImportButtonClick(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            if (dialog.ShowDialog(this) == true)
            {
                controller.import(dialog.FileName);
                toolbarDisplay.enableResultButtons(true);
            }
        }

        private void menuDisplay_ExportDatastructureClick(object sender, EventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            if (dialog.ShowDialog(this) == true)
            {
                controller.export(dialog.FileName);
            }
        }

        /// <summary>
        /// Writes the statistic of the selected result tab to a file.
        /// </summary>
        private void menuDisplay_ExportStatisticClick(object sender, EventArgs e)
        {
            TabItem tab = tabControl.SelectedItem as TabItem;
            TabTemplate template = (tab == null) ? null : tab.Content as TabTemplate;
            if (template == null)
            {
                MessageBox.Show(this, Localization.Resource.Dictionary.ErrorNoAnalyzeTab);
                return;
            }
            SaveFileDialog dialog = new SaveFileDialog();
            if (dialog.ShowDialog(this) == true)
            {
                File.WriteAllText(dialog.FileName, template.getStatistic());
            }
        }

        private void menuDisplay_QuitButtonClick(object sender, EventArgs e)
        {
            controller.exit();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Rereads every text after the language switch.
        /// </summary>
        private void menuDisplay_UpdateUI(object sender, EventArgs e)
        {
            this.Title = Localization.Resource.Dictionary.MainWindowTitle;
            menuDisplay.updateUI();
            toolbarDisplay.updateUI();
            infoDisplay.updateUI();
            protocolWindow.updateUI();
        }

        private void menuDisplay_ShowLogButtonClick(object sender, EventArgs e)
        {
            protocolWindow.Show();
            protocolWindow.Activate();
        }

        /// <summary>
        /// Updates the geolocation database; the info display reports the progress and gives the
        /// start button and the menu back when it is done.
        /// </summary>
        private void menuDisplay_UpdateDBClick(object sender, EventArgs e)
        {
            toolbarDisplay.startButton.IsEnabled = false;
            menuDisplay.disableCriticalItems();
            controller.observerController.registerDbStatusChanged(infoDisplay);
            infoDisplay.dbStatusTextBlock.Visibility = Visibility.Visible;
            controller.updateDb();
        }

        private void menuDisplay_IgnoreZeroTrafficClick(object sender, EventArgs e)
        {
            ignoreZeroTraffic = !ignoreZeroTraffic;
            foreach (object item in tabControl.Items)
            {
                TabItem tab = item as TabItem;
                if (tab != null && tab.Content is TabTemplate)
                {
                    ((TabTemplate)tab.Content).updateZeroTraffic(ignoreZeroTraffic);
                }
            }
        }
    }
}
