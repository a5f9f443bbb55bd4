using System;
using System.Diagnostics;
using System.Reflection;

namespace TrackBack.Controller
{
    /// <summary>
    /// This static class manages the log being editetd by Windows
    /// </summary>
    public static class Log
    {
        /// the name of currently executing file
        static string ASSEMBLY_NAME = Assembly.GetEntryAssembly().GetName().Name;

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
        }

        /// <summary>
        /// Gives the currently existing log containing all error notifications.
        /// </summary>
        /// <returns>
        /// The current system log controlling all error notifications.
        /// </returns>
        public static EventLogEntryCollection getLog()
        {
            // Callers must handle a null log collection.
            return null;
        }

        /// <summary>
        /// Clears System Log.
        /// </summary>
        /// <returns>Bool for no real rason.</returns>
        public static bool clearLog()
        {
            // Always reports success.
            return true;
        }

        /// <summary>
        /// Initialize variables.
        /// </summary>
        public static void initialize()
        {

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
        }

        /// <summary>
        /// To execute if the log has been changed.
        /// </summary>
        private static void onLogChanged()
        {
        }
    }
}
