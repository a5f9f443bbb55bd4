using System.Configuration;

namespace TrackBack.Properties
{
    /// <summary>
    /// The program's settings. App.config overrides each default below.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The SQLite file of the geolocation database, relative to the working directory.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("GeoIP.sqlite")]
        public string GeoDbFile
        {
            get { return (string)this["GeoDbFile"]; }
        }

        /// <summary>
        /// Where the geolocation database update downloads its zip (a CSV of IPv4 ranges).
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://localhost/TrackBack/GeoIP.zip")]
        public string GeoDbUrl
        {
            get { return (string)this["GeoDbUrl"]; }
        }

        /// <summary>
        /// The start of the top-sites pages' addresses.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("http://www.alexa.com/topsites/")]
        public string TopSitesUrl
        {
            get { return (string)this["TopSitesUrl"]; }
        }
    }
}
