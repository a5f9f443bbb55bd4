using System.Collections.Generic;

namespace TrackBack.Crawler
{
    /// <summary>
    /// A browser's history; FromBrowserHistoryPageList finds the implementing class by the name of
    /// an EnumStartFrom value.
    /// </summary>
    public interface IBrowserHistory
    {
        /// <summary>
        /// Returns up to howMany URLs of the history.
        /// </summary>
        List<string> getHistory(int howMany);
    }
}
