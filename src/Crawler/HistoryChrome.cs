/*
 * Reads URLs from the current Windows user's Chrome History SQLite database in the Default
 * profile, taken from the second column of each row. It skips rows marked hidden, takes the newest
 * ids first and stops after howMany. Failures surface as SQLiteException.
 */
using System.Collections.Generic;
using System;
using System.Data.SQLite;

namespace TrackBack.Crawler
{
    class HistoryChrome : IBrowserHistory
    {
        /// <summary>
        /// Kept between calls, so a second getHistory call appends to the results of the first.
        /// </summary>
        List<String> browserHistory = new List<String>();

        public List<String> getHistory(int howMany)
        {
            int i = 0;
            SQLiteConnection conn = new SQLiteConnection(@"Data Source=C:\Users\" + Environment.UserName + 
                @"\AppData\Local\Google\Chrome\User Data\Default\History");
            conn.Open();
            SQLiteCommand command = new SQLiteCommand();
            command.Connection = conn;
            command.CommandText = "Select * From urls WHERE hidden=0 ORDER BY id desc";
            SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read() && i < howMany)
            {
                browserHistory.Add(reader[1].ToString());
                i++;
            }
            return browserHistory;
        }
    }
}
