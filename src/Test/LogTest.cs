/*
 * Checks the event-log wrapper: notifyError writes an entry with the given type and source text
 * and raises logChanged once, and clearLog empties the log. The GUID in the message lets Single
 * find this test's entry among any others in the log.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TrackBack.Controller;

namespace TrackBack.Test
{
    [TestClass]
    public class LogTest
    {
        [TestMethod]
        public void notifyErrorWritesEntryAndClearLogEmptiesIt()
        {
            Log.initialize();
            string msg = "log test " + Guid.NewGuid();
            int changes = 0;
            Log.LogChangedEventHandler handler = () => changes++;
            Log.logChanged += handler;
            Log.notifyError(msg, EventLogEntryType.Warning, "LogTest");
            // Unsubscribing keeps later log changes from altering the count checked below.
            Log.logChanged -= handler;

            EventLogEntry entry = Log.getLog().Cast<EventLogEntry>().Single(e => e.Message.Contains(msg));
            Assert.AreEqual(EventLogEntryType.Warning, entry.EntryType);
            StringAssert.Contains(entry.Message, "LogTest");
            Assert.AreEqual(1, changes);

            Assert.IsTrue(Log.clearLog());
            Assert.AreEqual(0, Log.getLog().Count);
        }
    }
}
