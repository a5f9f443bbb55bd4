namespace TrackBack.Crawler
{
    /// <summary>
    /// Runs the crawl: takes pages from the crawl algorithm, loads them and hands them on.
    /// </summary>
    public interface ICrawlManager
    {
        void crawl();

        void stop();
    }
}
