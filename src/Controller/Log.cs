using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace TrackBack.Controller
{
    /// <summary>
    /// This static class manages the log being editetd by Windows
    /// </summary>
    public static class Log
    {
        /// the name of currently executing file (the program's own assembly where there is no entry assembly, as in a test host)
        static string ASSEMBLY_NAME = (Assembly.GetEntryAssembly() ?? typeof(Log).Assembly).GetName().Name;

        /// The log name
        static string logName = ASSEMBLY_NAME + "Log";

        /// The event log
        private static EventLog log;

        /// the log event handler (updates the log)
        public delegate void LogChangedEventHandler();

        /// the log event to handle with
        public static event LogChangedEventHandler logChanged;

        /// <summary>
        /// Notify fatal errors in the system and create a log with the system time, specific error message and its system event type
        /// </summary>
        /// <param name="msg">Specific description string for the error</param>
        /// <param name="type">The type of the log entry which will be made</param>
        public static void notifyError(String msg, EventLogEntryType type)
        {
            writeError(msg, type);
            onLogChanged();
        }

        /// <summary>
        /// Notify fatal errors in the system and create a log with the system time, calling class, specific error message and its system event type
        /// </summary>
        /// <param name="msg">Specific description string for the error</param>
        /// <param name="type">The type of the log entry which will be made</param>
        /// <param name="className">
        /// The class calling this method
        /// </param>
        public static void notifyError(String msg, EventLogEntryType type, String className)
        {
            writeError(className + ": " + msg, type);
            onLogChanged();
        }

        /// <summary>
        /// Gives the currently existing log containing all error notifications.
        /// </summary>
        /// <returns>
        /// The current system log controlling all error notifications, null before initialize.
        /// </returns>
        public static EventLogEntryCollection getLog()
        {
            // Callers must handle a null log collection.
            return log == null ? null : log.Entries;
        }

        /// <summary>
        /// Clears System Log.
        /// </summary>
        /// <returns>True when the log was cleared, false when that failed.</returns>
        public static bool clearLog()
        {
            try
            {
                log.Clear();
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(Localization.Resource.Dictionary.LogClearError);
                return false;
            }
        }

        /// <summary>
        /// Initialize variables.
        /// </summary>
        public static void initialize()
        {
            try
            {
                if (!EventLog.SourceExists(ASSEMBLY_NAME))
                {
                    EventLog.CreateEventSource(ASSEMBLY_NAME, logName);
                }
                log = new EventLog(logName, ".", ASSEMBLY_NAME);
            }
            catch (Exception)
            {
                MessageBox.Show(Localization.Resource.Dictionary.LogInitError);
            }
        }

        /// <summary>
        /// Writes an error.
        /// </summary>
        /// <param name="completeMsg">
        /// The message.
        /// </param>
        /// <param name="type">
        /// The entry type.
        /// </param>
        private static void writeError(string completeMsg, EventLogEntryType type)
        {
            // Before initialize, or when it failed, there is no log to write to.
            if (log != null)
            {
                log.WriteEntry(completeMsg, type);
            }
        }

        /// <summary>
        /// To execute if the log has been changed.
        /// </summary>
        private static void onLogChanged()
        {
            LogChangedEventHandler handler = logChanged;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
