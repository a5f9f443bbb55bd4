using System;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// A stage of the database update; isDone once it has finished or failed.
    /// </summary>
    public class DbStatusEventArgs : EventArgs
    {
        public string statusString { get; private set; }
        public bool isDone { get; private set; }

        public DbStatusEventArgs(string statusString, bool isDone)
        {
            this.statusString = statusString;
            this.isDone = isDone;
        }
    }
}
