/*
 * Forwards Internet Explorer's COM browser events to the owning ExtWebBrowser's On... methods,
 * wrapping the raw ref and object arguments in event-args objects. For the cancelable events it
 * writes the handler's choices back into the ref parameters so that Internet Explorer sees them.
 */
using System;
using System.Runtime.InteropServices;
using SHDocVw;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// Receives Internet Explorer's DWebBrowserEvents2 and raises them on the ExtWebBrowser.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class ExtWebBrowserEventSink : StandardOleMarshalObject, DWebBrowserEvents2
    {
        private ExtWebBrowser browser;

        public ExtWebBrowserEventSink(ExtWebBrowser browser)
        {
            this.browser = browser;
        }

        public void DownloadBegin()
        {
            browser.OnDownloadBegin();
        }

        public void DownloadComplete()
        {
            browser.OnDownloadComplete();
        }

        public void NavigateError(object pDisp, ref object URL, ref object Frame, ref object StatusCode, ref bool Cancel)
        {
            WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs(
                URL as string, Frame as string, Convert.ToInt32(StatusCode), Cancel);
            browser.OnNavigateError(e);
            // Copying e.Cancel back through the ref parameter is how a handler's decision reaches
            // the browser; without it, setting Cancel in a handler would change nothing.
            Cancel = e.Cancel;
        }

        public void NewWindow3(ref object ppDisp, ref bool Cancel, uint dwFlags, string bstrUrlContext, string bstrUrl)
        {
            Uri url;
            // TryCreate leaves url null when bstrUrl cannot be parsed, so handlers can receive a
            // null Uri.
            Uri.TryCreate(bstrUrl, UriKind.RelativeOrAbsolute, out url);
            BrowserExtendedNavigatingEventArgs e = new BrowserExtendedNavigatingEventArgs(ppDisp, url, null, (UrlContext)dwFlags);
            browser.OnStartNewWindow(e);
            Cancel = e.Cancel;
            // A handler may supply its own automation object, and returning it through ppDisp lets
            // Internet Explorer open the new window in it.
            ppDisp = e.AutomationObject;
        }
    }
}
