namespace TrackBack.Crawler
{
    /// <summary>
    /// Where the start pages come from. The history values are the names of the IBrowserHistory
    /// classes, which FromBrowserHistoryPageList finds by name.
    /// </summary>
    public enum EnumStartFrom
    {
        Urls,
        Alexa,
        HistoryChrome,
        HistoryFirefox,
        HistoryInternetExplorer
    }
}
