using TrackBack.Crawler;

namespace TrackBack.View
{
    /// <summary>
    /// Observer of the crawl manager's current url.
    /// </summary>
    public interface ICurrentUrlUpdater
    {
        void updateCurrentUrl(object sender, currentUrlEventArgs e);
    }
}
