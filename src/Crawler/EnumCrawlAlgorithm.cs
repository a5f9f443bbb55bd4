namespace TrackBack.Crawler
{
    /// <summary>
    /// The crawl algorithms. The random walk comes first: it has no depth limit, and the start
    /// view hides the hop limit for index 0.
    /// </summary>
    public enum EnumCrawlAlgorithm
    {
        RandomWalk,
        BreadthFirstSearch,
        DepthFirstSearch
    }
}
