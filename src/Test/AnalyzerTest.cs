/*
 * Tests the analyzer's graph building, partial graphs and export and import against a local HTTP
 * server that serves images of fixed sizes, and tests the geolocation database updater against a
 * served zip. serve gives each loopback address its own server prefix, so several addresses act as
 * separate hosts. describe flattens a graph into a sorted string, so the assertions do not depend
 * on enumeration order. dbUpdaterTest changes the process-wide settings and restores them in its
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TrackBack.Analyzer;
using TrackBack.Buffer;

namespace TrackBack.Test
{
    [TestClass]
    public class AnalyzerTest
    {
        /// <summary>
        /// Serves files by path on a free port of the given loopback addresses; any other path gives 404.
        /// </summary>
        private static HttpListener serve(Dictionary<string, byte[]> files, out int port, params string[] hosts)
        {
            // Binding to port 0 makes the system choose a free port; the probe is stopped so that
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            HttpListener listener = new HttpListener();
            foreach (string host in hosts)
            {
                listener.Prefixes.Add("http://" + host + ":" + port + "/");
            }
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // GetContext throws once the listener is stopped, and the catch then ends
                        // this background thread.
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    byte[] body;
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    {
                        // The length is also set for HEAD requests, so a client can read the size
                        // without receiving the body.
                        context.Response.ContentLength64 = body.Length;
                        if (context.Request.HttpMethod != "HEAD")
                        {
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        /// <summary>
        /// Nodes (domain, ip, traffic, frequency, country, urls) and edges (traffic, frequency) in a fixed order.
        /// </summary>
        private static string describe(IDataStructure data)
        {
            // The cast works only when the analyzer's data is a QuickGraph. Each list is sorted,
            // so the same graph always gives the same string.
            QuickGraph graph = (QuickGraph)data;
            return string.Join(" ", graph.graph.Vertices.Select(v => v.mainDomain + "=" + v.ip + ":" + v.overallTraffic + "/" +
                    v.overallFrequency + "/" + v.country + "/" + v.urls.Count).OrderBy(s => s)) + " | " +
                string.Join(" ", graph.graph.Edges.Select(e => e.Source.ip + ">" + e.Target.ip + ":" + e.traffic + "/" + e.frequency).OrderBy(s => s));
        }

        [TestMethod]
        public void analyzeTest()
        {
            int port;
            // The image sizes of 100, 250 and 50 bytes are the traffic numbers that appear in the
            // expected graph below.
            HttpListener listener = serve(new Dictionary<string, byte[]> { { "/a.png", new byte[100] }, { "/b.png", new byte[250] }, { "/own.png", new byte[50] } },
                out port, "127.0.0.1", "127.0.0.2", "127.0.0.3");
            string file = Path.GetTempFileName();
            try
            {
                Func<int, string, string> url = (host, path) => "http://127.0.0." + host + ":" + port + "/" + path;
                Page start = new Page(url(1, "index.html"), 0, 1);
                // A repeated image, an image of the page's own domain, one that gives 404 and one of a host that cannot be resolved.
                start.imgSources.AddRange(new[] { url(2, "a.png"), url(2, "a.png"), url(1, "own.png"), url(3, "missing.png"), "http://nohost.invalid/x.png" });
                // An image of the page's own host without a scheme, whose size cannot be asked for.
                start.imgSources.Add("127.0.0.1:" + port + "/own.png");
                start.tpcUrls.AddRange(new[] { url(4, "page.html"), url(1, "other.html") });
                Page linked = new Page(url(4, "page.html"), 1, 2);
                linked.imgSources.Add(url(2, "b.png"));
                BlockingCollectionBuffer buffer = new BlockingCollectionBuffer();
                buffer.produce(start);
                buffer.produce(linked);
                buffer.completeAdding();

                // The buffer was closed for adding, and the assertions right after analyze()
                // expect both pages to be done by the time it returns.
                Analyzer.Analyzer analyzer = StaticAnalyzerFactory.createAnalyzer(buffer, null);
                int count = 0;
                bool finished = false;
                analyzer.countAnalyzedPagesChanged += (s, e) => count = e.countAnalyzedPages;
                analyzer.modelFinished += (s, e) => finished = true;
                analyzer.analyze();

                Assert.IsTrue(finished);
                Assert.AreEqual(2, count);
                Assert.AreEqual("127.0.0.1=127.0.0.1:50/1/Reserved/1 127.0.0.2=127.0.0.2:450/3/Reserved/3 127.0.0.3=127.0.0.3:0/1/Reserved/1 " +
                    "127.0.0.4=127.0.0.4:0/2/Reserved/2 | 127.0.0.1>127.0.0.2:200/2 127.0.0.1>127.0.0.3:0/1 127.0.0.1>127.0.0.4:0/1 " +
                    "127.0.0.4>127.0.0.2:250/1", describe(analyzer.data));
                // The host that served images is marked isTcp, and the host that only appears as a
                // link is not.
                Assert.IsTrue(analyzer.data.getDataByIp("127.0.0.2").isTcp && !analyzer.data.getDataByIp("127.0.0.4").isTcp);
                // The start page's domain is recorded as initially analyzed, and the linked page's
                // domain as analyzed later.
                CollectionAssert.AreEqual(new[] { "127.0.0.1" }, analyzer.initialAnalyzedDomains);
                CollectionAssert.AreEqual(new[] { "127.0.0.4" }, analyzer.analyzedDomains);

                // ignoreZeroTraffic keeps only the neighbour with traffic.
                List<string> domains = new List<string> { "127.0.0.1" };
                Assert.AreEqual(4, analyzer.getPartialDatastructure(domains).getCount());
                Assert.AreEqual("127.0.0.1=127.0.0.1:50/1/Reserved/1 127.0.0.2=127.0.0.2:450/3/Reserved/3 | 127.0.0.1>127.0.0.2:200/2",
                    describe(analyzer.getPartialDatastructure(domains, true)));

                // The categories are set after the analysis, so only export and import can carry
                // them into the second analyzer.
                analyzer.data.getDataByIp("127.0.0.2").category = new List<EnumCategory> { EnumCategory.ADVERTISEMENT, EnumCategory.TRACKER };
                analyzer.export(file);
                // This analyzer has no buffer and is used only to import the file.
                Analyzer.Analyzer imported = StaticAnalyzerFactory.createAnalyzer(null, null);
                imported.import(file);
                Assert.AreEqual(describe(analyzer.data), describe(imported.data));
                CollectionAssert.AreEqual(new[] { EnumCategory.ADVERTISEMENT, EnumCategory.TRACKER }, imported.data.getDataByIp("127.0.0.2").category);
                CollectionAssert.AreEqual(analyzer.initialAnalyzedDomains, imported.initialAnalyzedDomains);
                CollectionAssert.AreEqual(analyzer.analyzedDomains, imported.analyzedDomains);
            }
            finally
            {
                listener.Stop();
                File.Delete(file);
            }
        }

        /// <summary>
        /// A zip holding the CSV.
        /// </summary>
        private static byte[] zip(string csv)
        {
            // The random folder name keeps runs apart. The zip is created beside the folder, not
            // inside it, so it holds only GeoIP.csv.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "GeoIP.csv"), csv);
            ZipFile.CreateFromDirectory(folder, folder + ".zip");
            byte[] bytes = File.ReadAllBytes(folder + ".zip");
            Directory.Delete(folder, true);
            File.Delete(folder + ".zip");
            return bytes;
        }

        /// <summary>
        /// Runs the update and returns its reports once one says it is done.
        /// </summary>
        private static List<DbStatusEventArgs> update(DbUpdater updater)
        {
            List<DbStatusEventArgs> reports = new List<DbStatusEventArgs>();
            ManualResetEvent done = new ManualResetEvent(false);
            // The event that reports isDone releases the wait below.
            EventHandler<DbStatusEventArgs> handler = (s, e) => { reports.Add(e); if (e.isDone) done.Set(); };
            updater.dbStatusChanged += handler;
            updater.update();
            // The 30-second limit makes a stuck update fail the test instead of hanging it.
            Assert.IsTrue(done.WaitOne(30000));
            // Unsubscribing means the next call collects only the reports of its own update.
            updater.dbStatusChanged -= handler;
            return reports;
        }

        [TestMethod]
        public void dbUpdaterTest()
        {
            // The rows mix quoted and unquoted fields, and one country contains a comma inside
            // quotes. Columns four and five are latitude and longitude, so the first row becomes y
            // -27.5 and x 153.25.
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "/GeoIP.zip", zip("\"1.0.0.0\",\"1.0.0.255\",\"Australia\",-27.5,153.25\r\n8.8.8.0,8.8.8.255,\"Korea, Republic of\",37.5,127\r\n") }
            };
            int port;
            HttpListener listener = serve(files, out port, "127.0.0.1");
            // Settings.Default is shared by the whole process, so the old values are kept and put
            // back in the finally block.
            object oldUrl = Properties.Settings.Default["GeoDbUrl"], oldFile = Properties.Settings.Default["GeoDbFile"];
            string dbFile = Path.GetTempFileName();
            // GetTempFileName creates the file, and deleting it leaves a path where no database
            // exists yet.
            File.Delete(dbFile);
            try
            {
                Properties.Settings.Default["GeoDbFile"] = dbFile;
                FreeGeoIpLocalAdapter adapter = new FreeGeoIpLocalAdapter();
                // With no database, a public address has no country, while a private address still
                // gets "Reserved".
                Assert.AreEqual("", adapter.getCountry("1.0.0.7"));
                Assert.AreEqual("Reserved", adapter.getCountry("192.168.1.1"));

                // A failed download reports its message as done.
                Properties.Settings.Default["GeoDbUrl"] = "http://127.0.0.1:" + port + "/missing.zip";
                List<DbStatusEventArgs> reports = update(adapter.dbUpdater);
                Assert.AreEqual(2, reports.Count);

                Properties.Settings.Default["GeoDbUrl"] = "http://127.0.0.1:" + port + "/GeoIP.zip";
                reports = update(adapter.dbUpdater);
                // A successful update sends six reports, and only the last kind marks the update
                // as done.
                Assert.AreEqual(6, reports.Count);
                Assert.AreEqual(1, reports.Count(r => r.isDone));
                Point location = adapter.getLocation("1.0.0.7");
                Assert.AreEqual("153.25 -27.5 Australia", location.x + " " + location.y + " " + adapter.getCountry("1.0.0.7"));
                Assert.AreEqual("Korea, Republic of", adapter.getCountry("8.8.8.8"));
                location = adapter.getLocation("1.0.1.0");
                // An address outside every imported range gives location 0,0 and an empty country.
                Assert.AreEqual("0 0 ", location.x + " " + location.y + " " + adapter.getCountry("1.0.1.0"));

                // A second update replaces the rows.
                files["/GeoIP.zip"] = zip("1.0.1.0,1.0.1.255,China,35,105\r\n");
                update(adapter.dbUpdater);
                Assert.AreEqual("China", adapter.getCountry("1.0.1.0"));
                // The first zip's range is gone after the second update.
                Assert.AreEqual("", adapter.getCountry("1.0.0.7"));
            }
            finally
            {
                Properties.Settings.Default["GeoDbUrl"] = oldUrl;
                Properties.Settings.Default["GeoDbFile"] = oldFile;
                listener.Stop();
                File.Delete(dbFile);
            }
        }
    }
}
