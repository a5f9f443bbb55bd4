/*
 * Collects URLs from Firefox history by opening places.sqlite in each profile folder under the
 * roaming application data directory. For each profile it loads all of moz_places and
 * moz_historyvisits into DataTables and keeps a place's URL only if some visit row has that
 * place's id. The list and counter are fields that are never reset, so repeated calls on one
 * instance append to the same list and keep counting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using System.IO;

namespace TrackBack.Crawler
{
    class HistoryFirefox : IBrowserHistory
    {
        private List<string> browserHistory;
        /// <summary>
        /// Counts URLs added across all profiles and all calls.
        /// </summary>
        private int counter;

        public HistoryFirefox()
        {
            browserHistory = new List<string>();
            counter = 0;
        }

        /// <summary>
        /// Searches the browser history for a specific number of websites and returns an URL list
        /// </summary>
        /// <param name="howMany">how many URLs should be returned</param>
        /// <returns>the browsing history</returns>
        public List<string> getHistory(int howMany)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            path += "\\Mozilla\\Firefox\\Profiles\\";

            if (Directory.Exists(path))
            {
                foreach (string folder in Directory.GetDirectories(path))
                {
                    // The limit is checked once per profile, not per row, so with howMany = 10 a
                    // first profile with 40 visited places adds all 40.
                    if (counter < howMany)
                    {
                        DataTable tablesDataTable = ExtractFromTable("moz_places", folder);
                        DataTable datesDataTable = ExtractFromTable("moz_historyvisits", folder);
                        foreach (DataRow row in tablesDataTable.Rows)
                        {
                            // Scans every visit row for each place, so the work grows with places
                            // times visits.
                            DataRow datesRow = datesDataTable.AsEnumerable().Where(dates => dates["place_id"].ToString() == row["id"].ToString()).LastOrDefault();
                            if (datesRow != null)
                            {
                                browserHistory.Add(row["Url"].ToString());
                                counter++;
                            }
                        }
                    }
                }
            }
            return browserHistory;
        }

        /// <summary>
        /// Deletes all rows of a selected table
        /// </summary>
        /// <param name="table">table name input</param>
        /// <param name="folder">folder path input</param>
        private void DeleteFromTable(string table, string folder)
        {
            SQLiteConnection dataBaseConnection;
            SQLiteCommand sqliteCommand;
            // The connection string uses New=False, and a profile without places.sqlite is
            // skipped, so no database file is created there.
            string dataBasePath = folder + "\\places.sqlite";
            if (File.Exists(dataBasePath))
            {
                // Connect to the dataBase
                dataBaseConnection = new SQLiteConnection("Data Source=" + dataBasePath + ";Version=3;New=False;Compress=True;");
                dataBaseConnection.Open();
                string deleteTable = "delete from " + table;
                sqliteCommand = new SQLiteCommand(deleteTable, dataBaseConnection);
                sqliteCommand.ExecuteNonQuery();
                dataBaseConnection.Close();
            }
        }

        /// <summary>
        /// Extracts a table from a selected folder path
        /// </summary>
        /// <param name="table">name of the table</param>
        /// <param name="folder">the folder path</param>
        /// <returns>the contents of the table</returns>
        private DataTable ExtractFromTable(string table, string folder)
        {
            SQLiteConnection dataBaseConnection;
            SQLiteDataAdapter sqliteData;
            string dataBasePath = folder + "\\places.sqlite";
            DataTable dataResult = new DataTable();
            // Without places.sqlite the table stays empty, so getHistory finds no rows for that
            // profile.
            if (File.Exists(dataBasePath))
            {
                dataBaseConnection = new SQLiteConnection("Data Source=" + dataBasePath + ";Version=3;New=False;Compress=True;");
                dataBaseConnection.Open();
                dataBaseConnection.CreateCommand();
                string query = "select * from " + table;
                sqliteData = new SQLiteDataAdapter(query, dataBaseConnection);
                sqliteData.Fill(dataResult);
                dataBaseConnection.Close();
            }
            return dataResult;
        }
    }
}
