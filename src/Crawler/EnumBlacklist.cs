namespace TrackBack.Crawler
{
    /// <summary>
    /// The blacklists; FilterBlacklist reads Blacklist/&lt;name in lower case&gt;.txt for each.
    /// </summary>
    public enum EnumBlacklist
    {
        ADS,
        ALCOHOL,
        ARTNUDES,
        CUSTOM
    }
}
