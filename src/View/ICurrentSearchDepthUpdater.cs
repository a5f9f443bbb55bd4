using TrackBack.Crawler;

namespace TrackBack.View
{
    /// <summary>
    /// Observer of the crawl algorithm's current search depth.
    /// </summary>
    public interface ICurrentSearchDepthUpdater
    {
        void updateCurrentSearchDepth(object sender, CurrentSearchDepthChangedEventArgs e);
    }
}
