/*
 * Downloads a zipped CSV of IPv4 ranges, extracts it to a temporary folder and replaces every row
 * of the GeoIp table in the given SQLite file with the CSV's lines. update runs this on a
 * background thread, so dbStatusChanged handlers run on that thread. A failure is logged and
 * reported as the last event with isDone set, and the temporary zip and folder are removed either
 * way.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading;
using TrackBack.Controller;
using TrackBack.Localization.Resource;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// Replaces the geolocation database's ranges by those of the zipped CSV at the setting
    /// GeoDbUrl, one IPv4 range a line: first IP, last IP, country, latitude, longitude.
    /// </summary>
    public class DbUpdater
    {
        /// <summary>
        /// The table of the IPv4 ranges, the addresses stored as numbers.
        /// </summary>
        internal const string tableName = "GeoIp";

        private string dbFile;

        /// <summary>
        /// Raised at each stage of the update; isDone once it has finished or failed.
        /// </summary>
        public event EventHandler<DbStatusEventArgs> dbStatusChanged;

        public DbUpdater(string dbFile)
        {
            this.dbFile = dbFile;
        }

        /// <summary>
        /// Starts the update on a background thread.
        /// </summary>
        public void update()
        {
            Thread thread = new Thread(updateDb);
            // A background thread does not keep the process alive, so closing the application ends
            // an update in progress.
            thread.IsBackground = true;
            thread.Name = "dbUpdateThread";
            thread.Start();
        }

        private void updateDb()
        {
            // GetTempFileName creates an empty file that DownloadFile then overwrites; the folder
            // only comes into existence when the archive is extracted into it.
            string zipFile = Path.GetTempFileName();
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                onDbStatusChanged(Dictionary.DBDownloading, false);
                using (WebClient client = new WebClient())
                {
                    client.DownloadFile(Properties.Settings.Default.GeoDbUrl, zipFile);
                }
                onDbStatusChanged(Dictionary.DBExtracting, false);
                ZipFile.ExtractToDirectory(zipFile, folder);
                // Only the first CSV found at any depth is read; First throws if the archive holds
                // none, which ends in the catch below.
                string csvFile = Directory.GetFiles(folder, "*.csv", SearchOption.AllDirectories).First();
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + dbFile))
                {
                    connection.Open();
                    onDbStatusChanged(Dictionary.DBCreatingTable, false);
                    // In SQLite an INTEGER PRIMARY KEY column is the row id, so range starts are
                    // indexed for the adapter's MAX(ipFrom) lookup, and a duplicate start fails
                    // its insert.
                    new SQLiteCommand("CREATE TABLE IF NOT EXISTS " + tableName + " (ipFrom INTEGER PRIMARY KEY, ipTo INTEGER NOT NULL, " +
                        "country TEXT NOT NULL, latitude REAL NOT NULL, longitude REAL NOT NULL)", connection).ExecuteNonQuery();
                    onDbStatusChanged(Dictionary.DBUpdatingTable, false);
                    // The delete and all inserts share one transaction: if any line fails, the
                    // transaction is disposed without commit and the old rows stay in place.
                    using (SQLiteTransaction transaction = connection.BeginTransaction())
                    {
                        new SQLiteCommand("DELETE FROM " + tableName, connection, transaction).ExecuteNonQuery();
                        SQLiteCommand insert = new SQLiteCommand("INSERT INTO " + tableName +
                            " VALUES (@ipFrom, @ipTo, @country, @latitude, @longitude)", connection, transaction);
                        // Blank lines are skipped; any other line with fewer than four
                        // comma-separated fields throws and aborts the whole update.
                        foreach (string line in File.ReadLines(csvFile).Where(l => l.Trim() != ""))
                        {
                            // A quoted country may hold commas: it is all between the IPs and the coordinates.
                            string[] f = line.Split(',');
                            insert.Parameters.Clear();
                            insert.Parameters.AddWithValue("@ipFrom", FreeGeoIpLocalAdapter.ipToNumber(f[0].Trim(' ', '"')));
                            insert.Parameters.AddWithValue("@ipTo", FreeGeoIpLocalAdapter.ipToNumber(f[1].Trim(' ', '"')));
                            // Joins fields 2 to Length-3 back together, e.g. a,b,"X, Y",1.5,2.5
                            // splits into six fields and gives the country X, Y once the quotes
                            // are trimmed.
                            insert.Parameters.AddWithValue("@country", string.Join(",", f, 2, f.Length - 4).Trim(' ', '"'));
                            // Invariant culture makes the dot the decimal separator whatever the
                            // system's locale.
                            insert.Parameters.AddWithValue("@latitude", double.Parse(f[f.Length - 2], CultureInfo.InvariantCulture));
                            insert.Parameters.AddWithValue("@longitude", double.Parse(f[f.Length - 1], CultureInfo.InvariantCulture));
                            insert.ExecuteNonQuery();
                        }
                        transaction.Commit();
                    }
                }
                onDbStatusChanged(Dictionary.DBDatabaseUpdated, false);
                onDbStatusChanged(Dictionary.DBUpdatingDone, true);
            }
            catch (Exception ex)
            {
                Log.notifyError("Geolocation database update failed: " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Error, this.GetType().Name);
                // The exception message becomes the final status, with isDone true as on success.
                onDbStatusChanged(ex.Message, true);
            }
            finally
            {
                // Runs after success and failure alike; Directory.Exists covers the case where
                // extraction never started.
                File.Delete(zipFile);
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        private void onDbStatusChanged(string statusString, bool isDone)
        {
            if (dbStatusChanged != null)
            {
                dbStatusChanged(this, new DbStatusEventArgs(statusString, isDone));
            }
        }
    }
}
