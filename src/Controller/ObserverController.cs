/*
 * Connects view observers to progress events raised by the analyzer, its database updater, the
 * crawl manager and the running crawl algorithm. The analyzer is fixed at construction, but
 * crawlManager is assigned later through its setter and must be set before any URL or search-depth
 * registration. Each register method adds the observer's handler with += and each unregister
 * method removes it with -=. Registering one observer twice makes it be called twice until it is
 * unregistered twice.
 */
using TrackBack.Crawler;
using TrackBack.View;

namespace TrackBack.Controller
{
    public class ObserverController
    {
        public Analyzer.Analyzer analyzer { private get; set; }

        public CrawlManager crawlManager { private get; set; }

        /// <summary>
        /// Setting this to true makes a pending registerCurrentSearchDepthChanged stop waiting and
        /// skip the subscription.
        /// </summary>
        public bool stop { get; set; }

        public ObserverController(Analyzer.Analyzer analyzer)
        {
            stop = false;
            this.analyzer = analyzer;
        }

        public void registerModelFinishedEvent(IModelFinishedUpdater observer)
        {
            analyzer.modelFinished += observer.updateModelFinished;
        }

        public void unregisterModelFinishedEvent(IModelFinishedUpdater observer)
        {
            analyzer.modelFinished -= observer.updateModelFinished;
        }

        public void registerCountAnalyzedPagesEvent(IAnalyzedPageUpdater observer)
        {
            analyzer.countAnalyzedPagesChanged += observer.updateDisplay;
        }

        public void unregisterCountAnalyzedPagesEvent(IAnalyzedPageUpdater observer)
        {
            analyzer.countAnalyzedPagesChanged -= observer.updateDisplay;
        }

        public void registerCurrentUrlChanged(ICurrentUrlUpdater observer)
        {
            crawlManager.currentUrlChanged += observer.updateCurrentUrl;
        }

        public void unregisterCurrentUrlChanged(ICurrentUrlUpdater observer)
        {
            crawlManager.currentUrlChanged -= observer.updateCurrentUrl;
        }

        public void registerDbStatusChanged(IDbUpdater observer)
        {
            analyzer.dbUpdater.dbStatusChanged += observer.updateDbDisplay;
        }

        public void unregisterDbStatusChanged(IDbUpdater observer)
        {
            analyzer.dbUpdater.dbStatusChanged -= observer.updateDbDisplay;
        }

        public void registerCurrentSearchDepthChanged(ICurrentSearchDepthUpdater observer)
        {
            // crawlAlgorithm may still be null when this is called, so the loop waits for it while
            // pumping the Windows Forms message queue to keep the UI responsive. It ends early if
            // the manager is cleared or stop is set.
            while (crawlManager != null && !stop && crawlManager.crawlAlgorithm == null)
            {
                System.Windows.Forms.Application.DoEvents();
            }
            if (crawlManager != null && !stop)
            {
                // The depth event lives on AbstractCrawlAlgorithm, so the cast throws
                // InvalidCastException for any other ICrawlAlgorithm.
                AbstractCrawlAlgorithm algorithm = (AbstractCrawlAlgorithm)crawlManager.crawlAlgorithm;
                algorithm.currentSearchDepthChanged += observer.updateCurrentSearchDepth;
            }
        }

        public void unregisterCurrentSearchDepthChanged(ICurrentSearchDepthUpdater observer)
        {
            // Requires crawlManager and its algorithm to be set already; unlike registration, this
            // does not wait for them.
            AbstractCrawlAlgorithm algorithm = (AbstractCrawlAlgorithm)crawlManager.crawlAlgorithm;
            algorithm.currentSearchDepthChanged -= observer.updateCurrentSearchDepth;
        }
    }
}
