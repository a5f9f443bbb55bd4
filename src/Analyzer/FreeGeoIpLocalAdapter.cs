/*
 * Answers country and location queries for an IPv4 address from the SQLite range table that its
 * own DbUpdater fills. Private and loopback addresses are answered without the database, while a
 * missing file, an address outside every range or a SQLite error give an empty country and
 * Point(0, 0). getLocation and getCountry each run their own lookup.
 */
using System.Data.SQLite;
using System.IO;
using System.Net;
using TrackBack.Controller;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// Looks IPv4 addresses up in the local SQLite database of address ranges (setting GeoDbFile),
    /// which its DbUpdater fills.
    /// </summary>
    public class FreeGeoIpLocalAdapter : IGeoData
    {
        private string dbFile;
        /// <summary>
        /// Limits the missing-database warning to one per adapter; the file check itself repeats on
        /// every call, so lookups start working once an update has created the file.
        /// </summary>
        private bool missingDbLogged = false;

        public DbUpdater dbUpdater { get; private set; }

        public FreeGeoIpLocalAdapter()
        {
            this.dbFile = Properties.Settings.Default.GeoDbFile;
            this.dbUpdater = new DbUpdater(dbFile);
        }

        public Point getLocation(string ip)
        {
            Point location;
            lookup(ip, out location);
            return location;
        }

        public string getCountry(string ip)
        {
            Point location;
            return lookup(ip, out location);
        }

        /// <summary>
        /// The country of the range holding ip and its location; "Reserved" for a private or
        /// loopback address, "" and Point(0, 0) for an address in no range or without database.
        /// </summary>
        private string lookup(string ip, out Point location)
        {
            location = new Point(0, 0);
            byte[] b = IPAddress.Parse(ip).GetAddressBytes();
            if (b[0] == 10 || b[0] == 127 || (b[0] == 172 && b[1] >= 16 && b[1] <= 31) || (b[0] == 192 && b[1] == 168))
            {
                return "Reserved";
            }
            if (!File.Exists(dbFile))
            {
                if (!missingDbLogged)
                {
                    missingDbLogged = true;
                    Log.notifyError("No geolocation database " + dbFile + " yet: update it from the menu.",
                        System.Diagnostics.EventLogEntryType.Warning, this.GetType().Name);
                }
                return "";
            }
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbFile))
                using (SQLiteCommand command = new SQLiteCommand("SELECT country, latitude, longitude FROM " + DbUpdater.tableName +
                    " WHERE ipFrom = (SELECT MAX(ipFrom) FROM " + DbUpdater.tableName + " WHERE ipFrom <= @ip) AND ipTo >= @ip", connection))
                {
                    connection.Open();
                    command.Parameters.AddWithValue("@ip", ipToNumber(ip));
                    using (SQLiteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            // Point takes longitude as x and latitude as y, hence columns 2 then
                            // 1.
                            location = new Point(reader.GetDouble(2), reader.GetDouble(1));
                            return reader.GetString(0);
                        }
                    }
                }
            }
            catch (SQLiteException ex)
            {
                Log.notifyError("Geolocation lookup of " + ip + " failed: " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Warning, this.GetType().Name);
            }
            return "";
        }

        /// <summary>
        /// An IPv4 address as number, e.g. 1.0.0.1 gives 16777217.
        /// </summary>
        internal static long ipToNumber(string ip)
        {
            byte[] b = IPAddress.Parse(ip).GetAddressBytes();
            return ((long)b[0] << 24) | ((long)b[1] << 16) | ((long)b[2] << 8) | b[3];
        }
    }
}
