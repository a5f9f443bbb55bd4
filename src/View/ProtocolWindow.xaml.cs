/*
 * Log viewer window that mirrors the application log into an observable list of display strings,
 * bound through its own DataContext. On construction it loads every existing entry and then
 * follows Log.logChanged, marshaling each newest entry onto the thread that built the window. An
 * entry is preceded by a date header whenever the day changes, and an identical string is added
 * only once. Closing a visible window only hides it, so the collected lines and the log
 * subscription survive.
 */
using System;
using TrackBack.Controller;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace TrackBack.View
{
    /// <summary>
    /// Code behind the View/ProtocolWindow.xaml.
    /// For an explanation why this class implements the INotifyPropertyChanged see ProcessProperties class.
    /// </summary>
    public partial class ProtocolWindow : Window, INotifyPropertyChanged
    {
        private ObservableCollection<string> logEntries;

        /// <summary>
        /// Date of the last header written. It starts empty, so the first entry always gets a
        /// header.
        /// </summary>
        private string currentDate;
        private const string newLineSeparator = "------------------------------";

        public event PropertyChangedEventHandler PropertyChanged;

        public ProtocolWindow()
        {
            InitializeComponent();
            logEntries = new ObservableCollection<string>();
            this.DataContext = this;
            // Captured here, so it is the thread that creates the window. The log handler posts to
            // it because the bound collection must change on the UI thread.
            this.DispatcherObject = Dispatcher.CurrentDispatcher;
            currentDate = "";
            newLogEntry();
        }

        protected void propertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public ObservableCollection<string> LogEntries
        {
            get
            {
                return logEntries;
            }
        }

        public virtual Dispatcher DispatcherObject { get; protected set; }

        public void newLogEntry()
        {
            EventLogEntryCollection entries = Log.getLog();
            if (entries != null)
            {
                foreach (EventLogEntry entry in entries)
                {
                    addEntry(entry);
                }
            }
            // The log changes on any thread: the newest entry is added on the window's thread.
            Log.logChanged += delegate
            {
                EventLogEntryCollection log = Log.getLog();
                if (log != null && log.Count > 0)
                {
                    // The last entry is read when the event is handled, and BeginInvoke queues the
                    // add without waiting for it.
                    EventLogEntry entry = log[log.Count - 1];
                    DispatcherObject.BeginInvoke(new Action(() => addEntry(entry)));
                }
            };
        }

        /// <summary>
        /// Adds a log entry as deleteLog_Click's entries show it, preceded by its date when the day changes.
        /// </summary>
        private void addEntry(EventLogEntry entry)
        {
            string date = entry.TimeGenerated.ToShortDateString();
            if (date != currentDate)
            {
                currentDate = date;
                // For the first entry, currentDate is empty, so a header of two separator lines
                // plus the date comes first. A later entry on the same day goes straight to its
                // own line.
                newEntryViaThread(newLineSeparator + "\r\n" + newLineSeparator + "\r\n" + date);
            }
            newEntryViaThread(entry.TimeGenerated.ToLongTimeString() + " " + entry.Message + "\r\n" + newLineSeparator);
        }

        private void newEntryViaThread(string logString)
        {

            // Contains compares whole strings, so an identical line, or a date header already
            // present, is not added a second time.
            if (!logEntries.Contains(logString)) logEntries.Add(logString);
        }

        private void deleteLog_Click(object sender, RoutedEventArgs e)
        {
            // The list is reset only when the log itself was cleared.
            if (Log.clearLog())
            {
                logEntries.Clear();
                // Uses the same header format as addEntry. currentDate is left as it is, so a
                // header that addEntry later builds for today matches this one and is dropped by
                // the duplicate check.
                logEntries.Add(newLineSeparator + "\r\n"
                    + newLineSeparator + "\r\n" + DateTime.Now.ToShortDateString());
                logEntries.Add(DateTime.Now.ToLongTimeString() + " " + Localization.Resource.Dictionary.LogCleared + "\r\n" + newLineSeparator);
                propertyChanged("logEntries");
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // A visible window is hidden and the close is cancelled. Only a window that is already
            // hidden actually closes.
            if (this.IsVisible)
            {
                e.Cancel = true;
                this.Hide();
            }
            else
            {
                e.Cancel = false;
            }
        }

        public void updateUI()
        {
            this.ProtocolWindowTitle.Title = Localization.Resource.Dictionary.ProtocolWindowTitle;
            this.close.Content = Localization.Resource.Dictionary.CloseButton;
            this.deleteLog.Content = Localization.Resource.Dictionary.DeleteLog;
        }
    }
}
