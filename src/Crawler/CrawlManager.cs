/*
 * Drives one crawl. The constructor builds the filter chain and a browser-backed HTML getter, then
 * starts an STA thread that creates the page list and the crawl algorithm. crawl then loops: it
 * takes a page from the algorithm, loads its HTML, cleans its links, hands it to the buffer and
 * feeds the new links back to the algorithm. stop can be called from the loop or from outside. It
 * ends the getter, closes the buffer for adding and sets the flag the loop checks.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using TrackBack.Buffer;
using TrackBack.Controller;
using TrackBack.Crawler.ExtendedWebbrowser;
using TrackBack.Localization.Resource;
using TrackBack.View;

namespace TrackBack.Crawler
{
    public class CrawlManager : ICrawlManager
    {
        private IBuffer buffer;
        private Page currentPage;
        private IFilter mainFilter;
        private IHtmlGetter htmlGetter;
        /// <summary>
        /// Counts only pages that were loaded and produced to the buffer, so failed loads do not
        /// count toward maxAnalyzedSites.
        /// </summary>
        private int countSubmittedPages;
        private bool isStopped;
        private int maxSearchDepth, maxAnalyzedSites;
        private FilterLegalUrl legalFilter;
        private ExtWebBrowser webBrowser;

        // Events
        public event currentUrlChangedHandler currentUrlChanged;
        public delegate void currentUrlChangedHandler(object sender, currentUrlEventArgs e);

        public Thread startThread { get; private set; }

        /// <summary>
        /// Set only when startThread finishes crawlManagerStart, so crawl must not run before then.
        /// </summary>
        public ICrawlAlgorithm crawlAlgorithm { get; private set; }

        public CrawlManager(Startparameter startParam, IBuffer buffer)
        {
            countSubmittedPages = 0;
            isStopped = false;
            this.buffer = buffer;
            maxSearchDepth = startParam.maxSearchDepth;
            maxAnalyzedSites = startParam.maxAnalyzedSites;
            mainFilter = StaticCrawlerFactory.createFilter(
                startParam.filters, startParam.filterRegex, startParam.blacklists);
            webBrowser = startParam.webBrowser;
            htmlGetter = new HtmlGetter(startParam.webBrowser);
            legalFilter = new FilterLegalUrl();
            // The page list is built on this separate STA thread, and the constructor returns
            // without waiting for it.
            startThread = new Thread(() => crawlManagerStart(startParam));
            startThread.SetApartmentState(ApartmentState.STA);
            startThread.Name = "CrawlManagerStartThread";
            startThread.Start();
        }
        


        private void crawlManagerStart(Startparameter startParam)
        {
            IPageList sourcePageList = null;
            try
            {
                sourcePageList = StaticCrawlerFactory.createPageList(
                    startParam.startFrom, startParam.alexaCountry, startParam.alexaCategory,
                    mainFilter, startParam.startUrls, startParam.urlAmount);
            }
            catch (SQLiteException)
            {
                // stop sets isStopped, so crawl's loop never runs. The algorithm below is still
                // created, with a null page list.
                Log.notifyError("Chrome was open, couldn't load history", EventLogEntryType.Error);
                stop();
            }

            crawlAlgorithm = StaticCrawlerFactory.createCrawlAlgorithm(startParam.crawlAlgorithm, sourcePageList, maxSearchDepth);
        }

        /// <summary>
        /// Uses several functions to crawl websites.
        /// </summary>
        public void crawl()
        {
            try
            {
                bool getHtmlSuccessful = true;
                while (isStopped != true)
                {
                    try
                    {
                        // Throws EmptyCollectionException when no page is left; the handler below
                        // ends the crawl.
                        currentPage = crawlAlgorithm.next();

                        try
                        {
                            onCurrentUrlChanged(currentPage.url);
                            currentPage = htmlGetter.fillPage(currentPage);
                            getHtmlSuccessful = true;

                        }
                        catch (ArgumentException)
                        {
                            // An ArgumentException only skips this page, and the getter is kept.
                            getHtmlSuccessful = false;
                        }
                        catch (Exception)
                        {
                            // Any other failure replaces the getter with a fresh one on the same
                            // browser before continuing; after stop the getter is already gone.
                            if (htmlGetter != null)
                            {
                                htmlGetter.stop();
                            }
                            htmlGetter = new HtmlGetter(webBrowser);
                            Log.notifyError("Due to an Problem with the url the content couldn't be loaded: " + currentPage.url, EventLogEntryType.Error);
                            getHtmlSuccessful = false;
                        }

                        // On success, links and image sources are cut to legal absolute URLs
                        // before the page goes to the buffer. The links then pass the main filter
                        // and become new crawl candidates.
                        if (getHtmlSuccessful)
                        {
                            currentPage.tpcUrls = legalFilter.filter(currentPage.tpcUrls);
                            currentPage.imgSources = legalFilter.filter(currentPage.imgSources);
                            buffer.produce(currentPage);
                            countSubmittedPages++;
                            submitNewUrls(currentPage.tpcUrls);

                            // The check is for equality. With maxAnalyzedSites 3, the loop stops
                            // after the third produced page. A value of 0 or less never matches,
                            // so the crawl runs until the page list is empty.
                            if (countSubmittedPages == maxAnalyzedSites)
                            {
                                stop();
                            }
                        }
                    }
                    catch (EmptyCollectionException)
                    {
                        Log.notifyError("Page List is empty", EventLogEntryType.Information);
                        stop();
                    }
                }
            }
            catch (OutOfMemoryException)
            {
                MessageBox.Show(Localization.Resource.Dictionary.OutOfMemoryException, "OutOfMemoryException", MessageBoxButton.OK,
               MessageBoxImage.Warning);
                stop();
            }
            catch (ThreadAbortException)
            {
                // The runtime rethrows ThreadAbortException after this handler, so stop runs but
                // the thread still ends.
                stop();
            }
        }

        /// <summary>
        /// stops the crawling process
        /// </summary>
        public void stop()
        {
            // The buffer must be a BlockingCollectionBuffer, or the cast below throws
            // InvalidCastException.
            if (htmlGetter != null)
            {
                htmlGetter.stop();
            }
            htmlGetter = null;
            ((BlockingCollectionBuffer)buffer).completeAdding();

            // Checked only at the top of each crawl iteration.
            isStopped = true;
        }

        private void submitNewUrls(List<string> urls)
        {
            // Links pass the whole filter chain built from the start parameters before they reach
            // the algorithm.
            crawlAlgorithm.addNewLinks(mainFilter.filter(urls));
        }
        
        /// <summary>
        /// raises event
        /// </summary>
        /// <param name="url"></param>
        private void onCurrentUrlChanged(string url)
        {
            // Raised on the crawl thread just before each page is loaded, so handlers run on that
            // thread.
            if (currentUrlChanged != null)
            {
                currentUrlChanged(this, new currentUrlEventArgs(url));
            }
        }
    }

    /// <summary>
    /// Carries the URL of the page about to be loaded.
    /// </summary>
    public class currentUrlEventArgs : EventArgs
    {
        public string url { get; private set; }

        public currentUrlEventArgs(string url)
        {
            this.url = url;
        }
    }
}
