using System;
using System.Runtime.InteropServices.ComTypes;
using SHDocVw;
using System.Windows.Forms;
using System.ComponentModel;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// Cancelable navigation data carrying the target URL, frame name, URL context and browser
    /// automation object.
    /// </summary>
    public class BrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        private Uri _Url;
        private string _Frame;
        private UrlContext navigationContext;
        private object _pDisp;

        public Uri Url
        {
            get { return _Url; }
        }
        public string Frame
        {
            get { return _Frame; }
        }
        public UrlContext NavigationContext
        {
            get { return navigationContext; }
        }

        /// <summary>
        /// Only this property is writable; the others are fixed when the event data is created.
        /// </summary>
        public object AutomationObject
        {
            get { return _pDisp; }
            set { _pDisp = value; }
        }

        public BrowserExtendedNavigatingEventArgs(object automation, Uri url, string frame, UrlContext navigationContext)
        {
            _Url = url;
            _Frame = frame;
            this.navigationContext = navigationContext;
            this._pDisp = automation;
        }
    }
}
