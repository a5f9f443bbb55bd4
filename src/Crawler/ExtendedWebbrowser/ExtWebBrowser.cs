using System;
using System.Windows.Forms;
using SHDocVw;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// A WebBrowser that also reports Internet Explorer's navigation errors, downloads, new windows and
    /// message boxes, which the WinForms control does not pass on.
    /// </summary>
    public class ExtWebBrowser : System.Windows.Forms.WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;
        private ExtWebBrowserEventSink sink;

        public event EventHandler<WebBrowserNavigateErrorEventArgs> NavigateError;
        public event EventHandler<BrowserExtendedNavigatingEventArgs> StartNewWindow;
        public event EventHandler<ShowMessageEventArgs> ShowMessage;
        public event EventHandler DownloadBegin;
        public event EventHandler DownloadComplete;

        /// <summary>
        /// Hides WebBrowserBase.Enabled, whose setter throws. Control's own Enabled enables or disables
        /// the control's window, so false keeps the user's mouse and keyboard input away from the page
        /// while Navigate calls still load pages.
        /// </summary>
        public new bool Enabled
        {
            get { return ((Control)this).Enabled; }
            set { ((Control)this).Enabled = value; }
        }

        /// <summary>
        /// Connects the sink to Internet Explorer's DWebBrowserEvents2 beside the control's own one.
        /// </summary>
        protected override void CreateSink()
        {
            base.CreateSink();
            sink = new ExtWebBrowserEventSink(this);
            cookie = new AxHost.ConnectionPointCookie(this.ActiveXInstance, sink, typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
            }
            base.DetachSink();
        }

        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            return new ExtWebBrowserSite(this);
        }

        internal void OnDownloadBegin()
        {
            if (DownloadBegin != null) DownloadBegin(this, EventArgs.Empty);
        }

        internal void OnDownloadComplete()
        {
            if (DownloadComplete != null) DownloadComplete(this, EventArgs.Empty);
        }

        internal void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            if (NavigateError != null) NavigateError(this, e);
        }

        internal void OnStartNewWindow(BrowserExtendedNavigatingEventArgs e)
        {
            if (StartNewWindow != null) StartNewWindow(this, e);
        }

        internal void OnShowMessage(ShowMessageEventArgs e)
        {
            if (ShowMessage != null) ShowMessage(this, e);
        }

        /// <summary>
        /// The browser's site; Internet Explorer asks it through IDocHostShowUI before it shows a
        /// message box.
        /// </summary>
        protected class ExtWebBrowserSite : WebBrowserSite, IDocHostShowUI
        {
            private const int S_OK = 0;
            private const int S_FALSE = 1;
            private ExtWebBrowser browser;

            public ExtWebBrowserSite(ExtWebBrowser browser) : base(browser)
            {
                this.browser = browser;
            }

            int IDocHostShowUI.ShowMessage(IntPtr hwnd, string lpstrText, string lpstrCaption, uint dwType,
                string lpstrHelpFile, uint dwHelpContext, out int lpResult)
            {
                ShowMessageEventArgs e = new ShowMessageEventArgs();
                browser.OnShowMessage(e);
                lpResult = e.Result;
                return e.Handled ? S_OK : S_FALSE;
            }

            int IDocHostShowUI.ShowHelp(IntPtr hwnd, string pszHelpFile, uint uCommand, uint dwData,
                POINT ptMouse, object pDispatchObjectHit)
            {
                return S_FALSE;
            }
        }
    }
}
