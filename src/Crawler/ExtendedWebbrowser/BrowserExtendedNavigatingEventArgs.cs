/*
 * Holds the details of a browser navigation that is about to start: the target URL, the frame
 * name, the navigation context flags and the browser's automation object. It inherits the Cancel
 * flag from CancelEventArgs. Every value except AutomationObject is fixed when the object is
 * built.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using SHDocVw;
using System.Windows.Forms;
using System.ComponentModel;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    public class BrowserExtendedNavigatingEventArgs : CancelEventArgs
    {
        private Uri url;
        private string frame;
        private UrlContext navigationContext;
        private object automationObject;

        public Uri Url
        {
            get { return url; }
        }
        public string Frame
        {
            get { return frame; }
        }
        public UrlContext NavigationContext
        {
            get { return navigationContext; }
        }

        public object AutomationObject
        {
            get { return automationObject; }
            set { automationObject = value; }
        }

        public BrowserExtendedNavigatingEventArgs(object automation, Uri url, string frame, UrlContext navigationContext)
        {
            this.url = url;
            this.frame = frame;
            this.navigationContext = navigationContext;
            this.automationObject = automation;
        }
    }
}
