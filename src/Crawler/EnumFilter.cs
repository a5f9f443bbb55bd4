namespace TrackBack.Crawler
{
    /// <summary>
    /// The optional filters; StaticCrawlerFactory builds each value as the filter class of the
    /// same name. FilterLegalUrl and FilterContentSeen are always on.
    /// </summary>
    public enum EnumFilter
    {
        FilterRegex,
        FilterBlacklist,
        FilterRobotsTxt,
        FilterMainDomain
    }
}
