namespace TrackBack.Analyzer
{
    /// <summary>
    /// Geolocation of IP addresses.
    /// </summary>
    public interface IGeoData
    {
        /// <summary>
        /// Updates the database the locations are looked up in.
        /// </summary>
        DbUpdater dbUpdater { get; }

        /// <summary>
        /// Location of the address (x = longitude, y = latitude); Point(0, 0) if unknown.
        /// </summary>
        Point getLocation(string ip);

        /// <summary>
        /// Country of the address; empty if unknown, "Reserved" for a private or loopback address.
        /// </summary>
        string getCountry(string ip);
    }
}
