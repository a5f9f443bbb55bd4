using System;

namespace TrackBack.Crawler.ExtendedWebbrowser
{
    /// <summary>
    /// A message box the browser is about to show. A handler that sets Handled suppresses it, and
    /// Result is then the button the page sees as pressed.
    /// </summary>
    public class ShowMessageEventArgs : EventArgs
    {
        public int Result { get; set; }
        public bool Handled { get; set; }
    }
}
