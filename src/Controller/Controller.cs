using System;
using System.Collections.Generic;
using System.Threading;

using System.Windows.Forms;
using TrackBack.Analyzer;
using TrackBack.Buffer;
using TrackBack.Crawler;
using TrackBack.View;

namespace TrackBack.Controller
{
    /// <summary>
    /// This class holds part of the controller logic for this application.
    /// </summary>
    public class Controller : IController
    {
        /// <summary>
        /// mainWindow, held by the interface it is registered through, so that this class loads
        /// where WPF is absent (the tests under Mono).
        /// </summary>
        private IModelFinishedUpdater mainWindow;
        /// <summary>
        /// analyser
        /// </summary>
        private IAnalyzer analyzer;
        /// <summary>
        /// buffer
        /// </summary>
        private IBuffer buffer;
        /// <summary>
        /// crawlManager
        /// </summary>
        public ICrawlManager crawlManager { get; private set; }
        /// <summary>
        /// observer Controller
        /// </summary>
        public ObserverController observerController { get; private set; }
        /// <summary>
        /// crawlThread
        /// </summary>
        private Thread crawlThread;
        /// <summary>
        /// analyzeThread
        /// </summary>
        private Thread analyzeThread;

        /// <summary>
        /// Constructor for Controller, which implements the IController interface.
        /// </summary>
        /// <param name="mainWindow"> MainWindow object </param>
        public Controller(MainWindow mainWindow)
        {
            this.mainWindow = mainWindow;
            // The buffer is still null here. start() replaces this analyzer with one that uses a
            // real buffer.
            analyzer = StaticAnalyzerFactory.createAnalyzer(buffer, this);
            observerController = new ObserverController((Analyzer.Analyzer)analyzer);
            observerController.registerModelFinishedEvent(this.mainWindow);


            Log.initialize();
        }
        private static int idCount = 0;
        private static readonly object syncLock = new object();
        /// <summary>
        /// The ids are time-based: milliseconds since 1 January 2014 are multiplied by 10000, and a
        /// counter from 0 to 9999 fills the low digits. Ids stay unique while fewer than 10000 are
        /// made within the same millisecond.
        /// </summary>
        public static long nextID()
        {
            lock (syncLock)
            {
                DateTime idEpoch = new DateTime(2014, 1, 1);
                // Milliseconds, not ticks: ticks times 10000 would overflow a long after three years.
                long diffMilliseconds = (DateTime.Now.Ticks - idEpoch.Ticks) / TimeSpan.TicksPerMillisecond;
                // For example, 5 milliseconds with a counter of 3 gives 50003.
                long id = diffMilliseconds * 10000 + idCount;
                idCount = (idCount + 1) % 10000;
                return id;
            }
        }

        /// <summary>
        /// Generates a thread to be used in method start for analyzer.
        /// </summary>
        /// <returns>
        /// The new generated thread.
        /// </returns>
        private Thread generateAnalyzeThread()
        {
            Thread thread = new Thread(analyzer.analyze);
            thread.IsBackground = true;
            thread.Name = "analyzeThread";
            return thread;
        }

        /// <summary>
        /// Generates a thread to be used in method start for crawlManager.
        /// </summary>
        /// <returns>
        /// The new generated thread.
        /// </returns>
        private Thread generateCrawlThread()
        {
            Thread thread = new Thread(crawlManager.crawl);
            thread.IsBackground = true;
            thread.Name = "crawlThread";
            // The crawl thread runs in a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            return thread;
        }

        /// <summary>
        /// Starts the analysing and crawling process in threads.
        /// </summary>
        public void start(Startparameter startParam)
        {
            // Each start creates a fresh buffer and analyzer, so data from a previous run is no
            // longer used by this controller.
            buffer = new BlockingCollectionBuffer();
            analyzer = StaticAnalyzerFactory.createAnalyzer(buffer, this);
            observerController.analyzer = (Analyzer.Analyzer)analyzer;
            // A stop during an earlier start's wait must not keep this run's listeners away.
            observerController.stop = false;


            crawlManager = new CrawlManager(startParam, buffer);
            observerController.crawlManager = (CrawlManager)crawlManager;
            observerController.registerModelFinishedEvent(mainWindow);

            this.crawlThread = generateCrawlThread();
            this.analyzeThread = generateAnalyzeThread();

            // Keeps the UI message loop running until the crawl manager has a crawl algorithm,
            // before the threads start.
            while (this.crawlManager != null &&
                ((CrawlManager)this.crawlManager).crawlAlgorithm == null)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            // crawlManager can become null during the wait if stop() runs from the UI.
            if (crawlManager != null)
            {
                this.crawlThread.Start();
                this.analyzeThread.Start();
            }
            else
            {
                observerController.stop = true;
            }
        }

        /// <summary>
        /// Stops the analysing and crawling process.
        /// </summary>
        public void stop()
        {
            if (this.crawlThread != null && this.crawlThread.IsAlive)
            {
                // Abort ends the threads wherever they are. Afterwards the fields are cleared, so
                // start() must be called again to resume.
                this.crawlThread.Abort();
            }
            if (this.analyzeThread != null && this.analyzeThread.IsAlive)
            {
                this.analyzeThread.Abort();
            }
            this.crawlThread = null;
            this.analyzeThread = null;
            buffer = null;

            crawlManager = null;
        }

        /// <summary>
        /// Stops the analysing and crawling process and shuts down the application.
        /// </summary>
        public void exit()
        {
            stop();
            Log.notifyError("TrackBack shutdown", System.Diagnostics.EventLogEntryType.Information);
        }

        /// <summary>
        /// Export current data (calls method from analyzer).
        /// </summary>
        /// <param name="filePath">filePath to export.</param>
        public void export(string filePath)
        {
            analyzer.export(filePath);
        }

        /// <summary>
        /// Import data from a given file (calls method from analyzer).
        /// </summary>
        /// <param name="filePath">
        /// filePath to import date from.
        /// </param>
        public void import(string filePath)
        {
            analyzer.import(filePath);
        }

        /// <summary>
        /// Returns subset of current IDataStructur (given nodes and their direct neighbours).
        /// </summary>
        /// <param name="urls">List of mainDomains of nodes to get connections from.</param>
        public IDataStructure getDatastructure(List<string> urls)
        {
            // Calls the analyzer from the last start or construction; data loaded by import
            // belongs to that same analyzer.
            return analyzer.getPartialDatastructure(urls);
        }

        /// <summary>
        /// Returns subset of current IDataStructur (given nodes and their direct neighbours).
        /// </summary>
        /// <param name="urls">
        /// List of mainDomains of nodes to get connections from.
        /// </param>
        /// <param name="ignoreZeroTraffic">
        /// Edges to nodes with 0 traffic are ignored ! (default = false).
        /// </param>
        public IDataStructure getDatastructure(List<string> urls, bool ignoreZeroTraffic)
        {
            return analyzer.getPartialDatastructure(urls, ignoreZeroTraffic);
        }

        /// <summary>
        /// Returns current list of first generation mainDomains.
        /// </summary>
        public List<string> getInitialAnalyzedDomains()
        {
            return ((Analyzer.Analyzer)analyzer).initialAnalyzedDomains;
        }

        /// <summary>
        /// Returns current list of other generation mainDomains
        /// (all analyzed domains but the ones from initialAnalyzedDomains)
        /// </summary>
        public List<string> getFurtherAnalyzedDomains()
        {
            return ((Analyzer.Analyzer)analyzer).analyzedDomains;
        }

        /// <summary>
        /// Commands to update all data bases used
        /// </summary>
        public void updateDb()
        {
            ((Analyzer.Analyzer)analyzer).updateDb();
        }

    }
}
