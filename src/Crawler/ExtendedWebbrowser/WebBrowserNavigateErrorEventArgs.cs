using System.ComponentModel;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// Cancelable data of a failed navigation: the URL, the frame it was meant for and the status
    /// code (an HTTP status or an Internet Explorer error code).
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs : CancelEventArgs
    {
        private string url;
        private string frame;
        private int statusCode;

        public string Url
        {
            get { return url; }
        }
        public string Frame
        {
            get { return frame; }
        }
        public int StatusCode
        {
            get { return statusCode; }
        }

        public WebBrowserNavigateErrorEventArgs(string url, string frame, int statusCode, bool cancel) : base(cancel)
        {
            this.url = url;
            this.frame = frame;
            this.statusCode = statusCode;
        }
    }
}
