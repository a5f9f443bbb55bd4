/*
 * Loads one page at a time in an embedded browser and extracts its image sources and link targets.
 * fillPage starts navigation and a 30-second timer, then pumps messages until the page is judged
 * complete, the timer expires or an error flag is set; browser events and timer ticks set these
 * shared flags. After DocumentCompleted, a 100 ms scroll timer keeps scrolling to the bottom to
 * trigger lazy loading. Every ninth tick it samples page height, document length, image count and
 * link count, and the page counts as complete once a sample equals the previous one with no
 * downloads open. flush resets the per-page state and detaches per-page handlers; fillPage calls
 * it before reading the document and before throwing.
 */
using System;
using System.Collections.Generic;
using TrackBack.Buffer;
using TrackBack.Controller;
using WebBrowser = TrackBack.Crawler.ExtendedWebbrowser.ExtWebBrowser;
using System.Windows.Forms;
using System.Diagnostics;

namespace TrackBack.Crawler
{
    public class HtmlGetter : IHtmlGetter
    {
        /// <summary>
        /// 30 000 ms is the longest one page may load; after that, whatever has loaded is read.
        /// </summary>
        const int MAX_TIME_INTERVAL = 30 * 1000;
        const int MAX_SCROLL_INTERVAL = 100;
        /// <summary>
        /// Ticks with scrolls from 0 to 7 scroll (eight ticks, because the test is &lt;=), and the
        /// ninth tick samples, so samples are about 900 ms apart.
        /// </summary>
        const int MAX_SCROLLS = 7;
        /// <summary>
        /// With 1, a single sample equal to the previous one completes the document.
        /// </summary>
        const int MAX_AMOUNT_SAME_VALUES = 1;

        private Uri currentUrl;
        private String navigateErrorString = "";

        private WebBrowser webBrowser;
        private System.Windows.Forms.Timer maxTimeToCrawlTimer;
        /// <summary>
        /// These flags are set by timers and browser events and polled by the loop in fillPage.
        /// </summary>
        private bool timerExpired = false;
        /// <summary>
        /// Cleared at the start of fillPage, not by flush.
        /// </summary>
        private bool docCompleted = false;
        /// <summary>
        /// Makes sure scrolling starts only once per page even if DocumentCompleted fires
        /// repeatedly.
        /// </summary>
        private bool docCompletedFired = false;
        private bool navigateError = false;
        private System.Windows.Forms.Timer scrollTimer;

        private int amountSameValues = 0;
        /// <summary>
        /// -1 is a value no real sample has, so the first comparison after a reset always fails.
        /// </summary>
        private int oldScrollRectHeight = -1, oldImageCount = -1, oldLinkCount = -1;
        private long oldDocLength = -1;
        /// <summary>
        /// DownloadBegin count minus DownloadComplete count; a sample counts as stable only while
        /// this is 0 or less.
        /// </summary>
        private int openConnections = 0;
        private int scrolls = 0;

        public HtmlGetter(WebBrowser webBrowser)
        {
            this.webBrowser = webBrowser;

            maxTimeToCrawlTimer = new System.Windows.Forms.Timer();
            maxTimeToCrawlTimer.Interval = MAX_TIME_INTERVAL;
            maxTimeToCrawlTimer.Tick += new EventHandler(maxTimeToCrawlTimer_Tick);
            scrollTimer = new System.Windows.Forms.Timer();
            scrollTimer.Interval = MAX_SCROLL_INTERVAL;
            scrollTimer.Tick += new EventHandler(scrollTimer_Tick);

            // This subscription lasts for the instance's life; the copy added in fillPage is the
            // one flush removes.
            webBrowser.NavigateError += new EventHandler<ExtendedWebbrowser.WebBrowserNavigateErrorEventArgs>(webBrowser_NavigateError);            
            webBrowser.ShowMessage += new EventHandler<ExtendedWebbrowser.ShowMessageEventArgs>(webBrowser_ShowMessage);
            webBrowser.StartNewWindow += new EventHandler<ExtendedWebbrowser.BrowserExtendedNavigatingEventArgs>(webBrowser_StartNewWindow);
            webBrowser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
            webBrowser.ScriptErrorsSuppressed = true;
            webBrowser.ProgressChanged += new WebBrowserProgressChangedEventHandler(webBrowser_ProgressChanged);

            webBrowser.Enabled = false; //can't navigate to this browser 
        }

        public Page fillPage(Page page)
        {
            // Throws ArgumentException for a malformed url before any timer or flag is touched.
            setCurrentUrl(page);

            webBrowser.NavigateError += new EventHandler<ExtendedWebbrowser.WebBrowserNavigateErrorEventArgs>(webBrowser_NavigateError);
            maxTimeToCrawlTimer.Start();
            // Must be cleared before navigation, because flush leaves it set from the previous
            // page.
            docCompleted = false;
            navigateToCurrentUrl();

            try{
                // After a timeout, the loop exits and the page is still read as far as it loaded.
                while (!docCompleted && !timerExpired)
                {
                    // Set by a NavigateError for this url, a null body, or stop; the page is
                    // abandoned after flushing.
                    if (navigateError)
                    {
                        Log.notifyError(navigateErrorString, EventLogEntryType.Warning, this.GetType().Name);
                        flush();
                        throw new ArgumentException("Please take a look at the log files for more information.");
                    }
                    //Sleep could lead to too slow.
                    Application.DoEvents(); // needet for Browser -> Works fine and fast, so do not remove
                }
            }                       
            catch (System.Threading.ThreadAbortException){
                // The runtime re-raises ThreadAbortException at the end of this catch, so the
                // reading below is skipped on abort.
                Log.notifyError("Crawl aborted by user", EventLogEntryType.Warning, this.GetType().Name);
                stop();         
            }
		    // Stops loading and both timers, so the document no longer changes while links and
		    // images are collected.
		    flush();

            // Throws ArgumentNullException when the browser has no document.
            HtmlDocument htmldoc = getCurrentHtmlDoc();
		    page.imgSources = getImgs(htmldoc);
            page.tpcUrls  = getLinks(htmldoc); 
            return page;
        }

        /**
         * Use this method if you want to stop crawling at a page.
         */
        public void stop()
        {
            // flush clears navigateError, so the flag is set afterwards; a fillPage loop still
            // running then sees it and throws.
            flush();
            navigateError = true;
            navigateErrorString = "Abort by User";
        }


        /* WebBrowserEvent Methods */
        void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Handles only the top-level document. The event url must equal the browser url, the
            // browser must be idle and fully loaded, and the page must not already be completed,
            // failed or handled.
            if (!webBrowser.IsBusy && webBrowser.Url == e.Url && webBrowser.ReadyState == WebBrowserReadyState.Complete
                && !docCompleted && !navigateError && !docCompletedFired)
            {
                docCompletedFired = true;
                if (webBrowser.Document.Body == null)
                {
                    navigateErrorString = "Document Body is null: " + e.Url;
                    navigateError = true;
                }
                else
                {
                    // Attached only after the first full load, so openConnections counts only
                    // later downloads, such as content loaded by scrolling.
                    webBrowser.DownloadBegin += new EventHandler(webBrowser_DownloadBegin);
                    webBrowser.DownloadComplete += new EventHandler(webBrowser_DownloadComplete);
                                       
                    // Runs one tick at once, so the first scroll doesn't wait 100 ms.
                    scrollTimer_Tick(null, null);
                    scrollTimer.Start();                    
                }
            }
        }

        private void webBrowser_ProgressChanged(Object sender, WebBrowserProgressChangedEventArgs e)
        {
            // Runs on every progress event, so the overrides reach whichever document is currently
            // loaded.
            InjectAlertBlocker();
        }

        void webBrowser_DownloadBegin(object sender, EventArgs e)
        {
            // A new download pauses scrolling and restarts the cycle, so sampling waits until it
            // finishes.
            scrolls = 0;
            scrollTimer.Stop();
            openConnections++;
        }

        void webBrowser_DownloadComplete(object sender, EventArgs e)
        {
            openConnections--;
             // Resumes scrolling; openConnections returns to 0 only once every begun download has
             // completed.
             scrollTimer.Start();
        }

        void webBrowser_NavigateError(object sender, ExtendedWebbrowser.WebBrowserNavigateErrorEventArgs e)
        {
            if(currentUrl != null && e.Url.Equals(currentUrl.AbsoluteUri))
            {
                navigateErrorString = "Navigate Error: " + e.Url + " Statuscode: " + e.StatusCode;
                navigateError = true;
            }            
        }

        private void webBrowser_StartNewWindow(object sender, ExtendedWebbrowser.BrowserExtendedNavigatingEventArgs e)
        {
            // Pop-up windows are cancelled, so the page stays in this browser.
            e.Cancel = true;
        }

        private void webBrowser_ShowMessage(object sender, ExtendedWebbrowser.ShowMessageEventArgs e)
        {
            // Page message boxes are answered with 0 and marked handled, so no dialog blocks the
            // loop.
            e.Result = 0;
            e.Handled = true;
        }
        
        /**
         *  This Method Scrolls through the whole document to see if any lazy loading images or ads are loaded. 
         *  Should we also load ads?
         *  Sometimes loading ads could break the crawl (Out of memory exception), is there a way to focus and ignore them?
         * 
         *  will be called, when document is finished with loading and it also scrolls down repeatedly to load all lazy images
         */
        void scrollTimer_Tick(Object sender, EventArgs e)
        {
            if (webBrowser.Document.Body == null)
            {
                navigateErrorString = "Document Body is null: " + currentUrl.ToString();
                navigateError = true;
            }
            else
            {
                int scrollRectHeight = webBrowser.Document.Body.ScrollRectangle.Height;
                if (scrolls <= MAX_SCROLLS)
                {
                    // Scrolls to the current full height, which grows as lazy content loads.
                    webBrowser.Document.Window.ScrollTo(0, webBrowser.Document.Body.ScrollRectangle.Height); 
                    scrolls++;
                }
                else
                {
                    int currentScrollRectHeight = webBrowser.Document.Body.ScrollRectangle.Height;
                    long currentDocLength = webBrowser.DocumentStream.Length;
                    int currentImageCount = webBrowser.Document.Images.Count;
                    int currentLinkCount = webBrowser.Document.Links.Count;

                    // Compares the sample before storing it, so each sample is checked against the
                    // one taken about 900 ms earlier.
                    checkDocCompleted(currentDocLength, currentScrollRectHeight, currentImageCount, currentLinkCount);
                    saveOldValues(currentScrollRectHeight,currentDocLength,currentImageCount,currentLinkCount);
                    
                    scrolls = 0; //start again from top
                }
            }
        }

        private void checkDocCompleted(long currentDocLength, int currentScrollRectHeight, int currentImageCount, int currentLinkCount)
        {
            //Are there better ways to decide if the webpage is completely loaded?
            //Current Solution: Check if the Height of the whole document, the length of the document, the images in the document and the links in the documents have the same value.
            if (equalsOldValuesCurrentValues(currentDocLength, currentScrollRectHeight,currentImageCount, currentLinkCount))
            {
                amountSameValues++;
            }
            else
            {
                // Any change resets the run of equal samples.
                amountSameValues = 0;
            }

            if (amountSameValues >= MAX_AMOUNT_SAME_VALUES)
            {
                docCompleted = true;
            }
        }

        private void saveOldValues(int scrollRectangleHeight, long docLength, int imageCount, int linkCount)
        {
            oldScrollRectHeight = scrollRectangleHeight;
            oldDocLength = docLength;
            oldImageCount = imageCount;
            oldLinkCount = linkCount;
        }

        private bool equalsOldValuesCurrentValues(long currentDocLength, int currentScrollRectHeight, int currentImageCount, int currentLinkCount)
        {
            if (oldDocLength == currentDocLength && oldScrollRectHeight == currentScrollRectHeight //both the string length and the height have not changed
                && oldImageCount == currentImageCount && oldLinkCount == currentLinkCount  //the image count and the link count have not changed
                && openConnections <= 0 )  //the page is not loading something in right now 
            {
                return true;
            }
            return false;
        }

        /**
         * will be called, when one document needs more than MAX_TIME_INTERVAL to load
         */
        void maxTimeToCrawlTimer_Tick(Object sender, EventArgs e)
        {
            // Both timers stop, so no more sampling happens; fillPage sees timerExpired and reads
            // the partial page.
            maxTimeToCrawlTimer.Stop();
            scrollTimer.Stop();
            timerExpired = true;
        }


        /* Webbrowser Helper Methods */
        private void InjectAlertBlocker()
        {            
            // Replaces alert, print, open and the unload handlers with empty functions, so the
            // page can't raise dialogs or windows.
            string blockScript = @"window.alert = function () { }; 
                            window.print = function () { }; 
                            window.open = function () { }; 
                            window.onunload = function () { }; 
                            window.onbeforeunload = function () { };";

            if (webBrowser.Document != null)
            {
                // execScript runs the code in the page's global scope; it runs only when a
                // document exists.
                webBrowser.Document.InvokeScript("execScript", new Object[] { blockScript, "JavaScript" });
            }            
		}

        private void flush()
        {
            webBrowser.Stop();
            // Removing a delegate built from the same method removes one matching subscription,
            // which is the copy added by fillPage.
            webBrowser.NavigateError -= new EventHandler<ExtendedWebbrowser.WebBrowserNavigateErrorEventArgs>(webBrowser_NavigateError);

            maxTimeToCrawlTimer.Stop();
            scrollTimer.Stop();            

            // Resets every per-page field except docCompleted, which fillPage clears itself.
            timerExpired = false;
            docCompletedFired = false;
            oldDocLength = -1;
            oldScrollRectHeight = -1;
            oldImageCount = -1;
            oldLinkCount = -1;
            openConnections = 0;

            // Removing a handler that isn't attached does nothing, so flush also works before
            // DocumentCompleted has attached these.
            webBrowser.DownloadBegin -= new EventHandler(webBrowser_DownloadBegin);
            webBrowser.DownloadComplete -= new EventHandler(webBrowser_DownloadComplete);

            navigateError = false;
            navigateErrorString = "";

            scrolls = 0;

            // Clearing the URL means a late NavigateError matches no page and is ignored.
            currentUrl = null;
        }

        private void setCurrentUrl(Page page)
        {
            String url = page.url;

            try
            {
                // new Uri needs an absolute url; a relative one such as "/index.html" throws and
                // is turned into an ArgumentException.
                currentUrl = new Uri(url);
            }
            catch (UriFormatException)
            {
                Log.notifyError("Given url was not correct: " + url, EventLogEntryType.Warning, this.GetType().Name);
                throw new ArgumentException("Given url was not correct: " + url);
            }
        }

        private void navigateToCurrentUrl()
        {
            //this conversion is needed, because the webbrowser is from another thread
            webBrowser.Invoke(new Action(delegate()
            {
               webBrowser.Navigate(currentUrl);
            }));
        }

        private HtmlDocument getCurrentHtmlDoc()
        {
            HtmlDocument htmlDoc = null;
            webBrowser.Invoke(new Action(delegate() //Getting the HtmlDoc from another thread
            {
                htmlDoc = webBrowser.Document;
            }));

            // A null document ends the page with ArgumentNullException after flushing.
            if (htmlDoc == null)
            {
                Log.notifyError("Htmldoc from this url couldn't be loaded: " + currentUrl, EventLogEntryType.Error, this.GetType().Name);
                flush();
                throw new ArgumentNullException("Htmldoc is null: " + currentUrl);
            }

            return htmlDoc;
        }

        private List<String> getLinks(HtmlDocument htmlDoc)
        {
            
            List<string> links = new List<string>();
            foreach(HtmlElement e in htmlDoc.Links){
                // Elements without an href add an empty string to the list.
                links.Add(e.GetAttribute("href"));
            }

            return links;
        }

        private List<String> getImgs(HtmlDocument htmlDoc)
        {
            List<string> allImgSources = new List<string>();
            
            foreach(HtmlElement e in htmlDoc.Images){
                // Images without a src add an empty string to the list.
                allImgSources.Add(e.GetAttribute("src"));
            }
            
            return allImgSources;
        }
    }
}
