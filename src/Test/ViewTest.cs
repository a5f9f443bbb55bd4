/*
 * Tests the language switch, the JSON map data and the statistic export line. Each test saves the
 * thread cultures first and restores them afterwards, because UpdateLanguage and the export test
 * change them. The map test reads the data.json that buildMap writes into Map/src, three levels
 * above the working directory.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using QuikGraph;
using TrackBack.Analyzer;
using TrackBack.Controller;
using TrackBack.Localization;
using TrackBack.Localization.Resource;
using TrackBack.View;

namespace TrackBack.Test
{
    /// <summary>
    /// Tests of the view's parts that name no WPF type: the language switch, the map data and the
    /// statistics export.
    /// </summary>
    [TestClass]
    public class ViewTest
    {
        private CultureInfo uiCulture;
        private CultureInfo culture;

        [TestInitialize]
        public void saveCulture()
        {
            uiCulture = Thread.CurrentThread.CurrentUICulture;
            culture = Thread.CurrentThread.CurrentCulture;
        }

        [TestCleanup]
        public void restoreCulture()
        {
            // Restoring the cultures keeps one test's language from leaking into later tests on
            // the same thread.
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            Thread.CurrentThread.CurrentCulture = culture;
        }

        [TestMethod]
        public void updateLanguageSwitchesDictionary()
        {
            // After the switch, Dictionary's properties return the German strings, and switching
            // back returns the English ones.
            LocalizationClass.UpdateLanguage("de-DE");
            Assert.AreEqual("Beenden", Dictionary.Quit);
            Assert.AreEqual("Sprache ändern", Dictionary.ChangeLanguage);

            LocalizationClass.UpdateLanguage("en-US");
            Assert.AreEqual("Quit", Dictionary.Quit);
            Assert.AreEqual("Change language", Dictionary.ChangeLanguage);
        }

        [TestMethod]
        public void buildMapWritesNodesAndEdgeIndices()
        {
            // The file is deleted first, so the assertions can only read what this buildMap call
            // writes.
            string dataFile = Path.Combine("..", "..", "..", "Map", "src", "data.json");
            File.Delete(dataFile);
            var graph = new BidirectionalGraph<GraphNode, GraphEdge>();
            // Point takes longitude first: 13.4 is read back as locationX and 52.5 as locationY.
            var page = new GraphNode("example.de", 1, "http://example.de/", "10.0.0.1", new Point(13.4, 52.5), "Germany", 0, false);
            var ads = new GraphNode("ads.com", 2, "http://ads.com/a.gif", "10.0.0.2", new Point(-122.4, 37.8), "United States", 1, false);
            var cdn = new GraphNode("cdn.net", 3, "http://cdn.net/x.js", "10.0.0.3", new Point(0, 0), "Reserved", 1, false);
            graph.AddVertexRange(new[] { page, ads, cdn });
            graph.AddEdge(new GraphEdge(page, ads, 1500, 2));
            graph.AddEdge(new GraphEdge(ads, cdn, 10, 1));

            new JsonCreater().buildMap(graph);

            string text = File.ReadAllText(dataFile);
            StringAssert.StartsWith(text, "var data = ");
            // The file is a JavaScript assignment, so the "var data = " prefix is removed before
            // the remaining JSON is parsed.
            var map = (JsonData)new DataContractJsonSerializer(typeof(JsonData)).ReadObject(
                new MemoryStream(Encoding.UTF8.GetBytes(text.Substring("var data = ".Length))));
            CollectionAssert.AreEquivalent(new[] { "example.de", "ads.com", "cdn.net" }, map.nodeList.Select(n => n.domain).ToList());
            JsonNode first = map.nodeList.Single(n => n.domain == "example.de");
            Assert.AreEqual(13.4, first.locationX);
            Assert.AreEqual(52.5, first.locationY);
            Assert.AreEqual("Germany", first.country);
            // The country "Reserved" is written as "default".
            Assert.AreEqual("default", map.nodeList.Single(n => n.domain == "cdn.net").country);
            // Edges store their nodes as indices into nodeList, which are mapped back to domains
            // here.
            var pairs = map.edgeList.Select(e => map.nodeList[e.source].domain + ">" + map.nodeList[e.target].domain + " " + e.traffic);
            // Traffic is written with a unit: 1500 bytes show as 1KByte, and 10 stay 10Byte.
            CollectionAssert.AreEquivalent(new[] { "example.de>ads.com 1KByte", "ads.com>cdn.net 10Byte" }, pairs.ToList());

            // A timestamp that is no number forces a rebuild; with no Map folder the build writes
            // nothing, logs that and returns.
            File.WriteAllText(Path.Combine("..", "..", "..", "Map", "src", "timestamp.txt"), "none");
            File.Delete(dataFile);
            new JsonCreater().buildMap(graph);
            // Because the timestamp was not a number, buildMap wrote data.json again.
            Assert.IsTrue(File.Exists(dataFile));
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), workingDirectory = Directory.GetCurrentDirectory();
            // An empty temporary tree with bin/Debug makes the relative Map path point to a folder
            // that does not exist.
            Directory.CreateDirectory(Path.Combine(folder, "bin", "Debug"));
            int logged = 0;
            Log.LogChangedEventHandler handler = () => logged++;
            Log.logChanged += handler;
            try
            {
                Directory.SetCurrentDirectory(Path.Combine(folder, "bin", "Debug"));
                new JsonCreater().buildMap(graph);
                // The missing Map folder leads to exactly one log entry.
                Assert.AreEqual(1, logged);
            }
            finally
            {
                Log.logChanged -= handler;
                // The working directory is restored before the folder is deleted, because Windows
                // cannot delete a directory that is still the current one.
                Directory.SetCurrentDirectory(workingDirectory);
                Directory.Delete(folder, true);
            }
        }

        [TestMethod]
        public void prepareForExportGivesStatisticLine()
        {
            // With en-US, the labels in the export line are the English ones checked below.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            var node = new GraphNode("ads.com", 1, "http://ads.com/", "10.0.0.2", new Point(0, 0), "Germany", 0, false);
            node.overallTraffic = 1500000;
            Assert.AreEqual("Country: Germany || IP: 10.0.0.2 || Main domain: ads.com || Frequency: 1 || Traffic: 1MByte",
                new GraphNodeString(node).prepareForExport());

            // A null ip leaves the IP field empty, and a traffic of 999 stays in bytes.
            node.ip = null;
            node.overallTraffic = 999;
            StringAssert.Contains(new GraphNodeString(node).prepareForExport(), "IP:  || ");
            StringAssert.EndsWith(new GraphNodeString(node).prepareForExport(), "Traffic: 999Byte");
        }
    }
}
