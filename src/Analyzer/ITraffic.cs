namespace TrackBack.Analyzer
{
    /// <summary>
    /// Determines the traffic of a piece of content.
    /// </summary>
    public interface ITraffic
    {
        /// <summary>
        /// Size in bytes of the content at url; 0 if it cannot be determined.
        /// </summary>
        long calcTraffic(string url);
    }
}
