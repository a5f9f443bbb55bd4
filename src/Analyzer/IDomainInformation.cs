namespace TrackBack.Analyzer
{
    /// <summary>
    /// Domain and address information of a URL.
    /// </summary>
    public interface IDomainInformation
    {
        /// <summary>
        /// The main domain of the URL's host (www.google.de gives google.de; an IP address stays whole).
        /// </summary>
        string getMainDomain(string url);

        /// <summary>
        /// The IPv4 address of the URL's host.
        /// </summary>
        string getIp(string url);
    }
}
