using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TrackBack.Crawler;
using TrackBack.Crawler.ExtendedWebbrowser;

namespace TrackBack.Test
{
    /// <summary>
    /// The crawler's jobs as StaticCrawlerFactory joins them: the filter chain, the start page list
    /// and the crawl algorithms.
    /// </summary>
    [TestClass]
    public class CrawlerTest
    {
        private static List<string> filter(EnumFilter kind, string regex, List<EnumBlacklist> blacklists, params string[] urls)
        {
            return StaticCrawlerFactory.createFilter(new List<EnumFilter> { kind }, regex, blacklists).filter(new List<string>(urls));
        }

        [TestMethod]
        public void regexFilterKeepsFullMatchesOnly()
        {
            CollectionAssert.AreEqual(new List<string> { "http://www.golem.de" },
                filter(EnumFilter.FilterRegex, @"http://(\w+\.)+\w+", null, "http://www.golem.de", "http://www.golem.de/news"));
        }

        [TestMethod]
        public void blacklistFilterDropsTheChosenListsDomains()
        {
            List<EnumBlacklist> lists = new List<EnumBlacklist> { EnumBlacklist.ADS, EnumBlacklist.ALCOHOL };
            CollectionAssert.AreEqual(new List<string> { "http://www.golem.de/", "http://www.artnudes.com/" },
                filter(EnumFilter.FilterBlacklist, null, lists, "http://ad.doubleclick.net/", "http://www.golem.de/",
                    "http://www.heineken.com/", "http://www.artnudes.com/"));
        }

        [TestMethod]
        public void mainDomainFilterPassesEachHostOnce()
        {
            CollectionAssert.AreEqual(new List<string> { "http://www.golem.de", "http://www.heise.de" },
                filter(EnumFilter.FilterMainDomain, null, null, "http://www.golem.de/news", "http://www.golem.de/ticker", "https://www.heise.de/newsticker"));
        }

        [STATestMethod]
        [TestCategory("Windows")]
        [Timeout(10000)]
        public void htmlGetterKeepsUserInputAwayFromTheBrowser()
        {
            // CrawlManager makes an HtmlGetter over the window's browser for every crawl.
            ExtWebBrowser browser = new ExtWebBrowser();
            HtmlGetter getter = new HtmlGetter(browser);
            Assert.IsFalse(browser.Enabled);

            // A stop while fillPage waits for a page that never answers ends the wait with the abort.
            TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            new System.Windows.Forms.Form().Controls.Add(browser);
            browser.CreateControl();
            System.Windows.Forms.Timer stopTimer = new System.Windows.Forms.Timer { Interval = 200 };
            stopTimer.Tick += (s, e) => { stopTimer.Stop(); getter.stop(); };
            stopTimer.Start();
            try
            {
                Assert.ThrowsException<ArgumentException>(() => getter.fillPage(new Buffer.Page("http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/", 0, 1)));
            }
            finally
            {
                silent.Stop();
            }
        }

        [TestMethod]
        public void legalUrlFilterKeepsImageSourcesAndDropsOtherFiles()
        {
            // CrawlManager runs each page's image sources through this filter before they reach the analysis.
            List<string> images = new List<string>();
            foreach (string type in new[] { "gif", "jpg", "jpeg", "png", "bmp", "ico", "svg", "webp" })
            {
                images.Add("http://www.golem.de/img/a." + type);
            }
            CollectionAssert.AreEqual(images, new FilterLegalUrl().filter(new List<string>(images) { "http://www.golem.de/a.pdf", "http://www.golem.de/b.zip" }));

            // A whitelist as a user edits it, with a blank line and a padded entry, read from the same
            // place relative to the working directory.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()), workingDirectory = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(folder, "Blacklist"));
            Directory.CreateDirectory(Path.Combine(folder, "bin", "Debug"));
            File.WriteAllText(Path.Combine(folder, "Blacklist", "FileTypeWhitelist.txt"), "html\n\n zip \n");
            try
            {
                Environment.CurrentDirectory = Path.Combine(folder, "bin", "Debug");
                CollectionAssert.AreEqual(new List<string> { "http://www.golem.de/b.zip" },
                    new FilterLegalUrl().filter(new List<string> { "http://www.golem.de/a.pdf", "http://www.golem.de/b.zip" }));
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
                Directory.Delete(folder, true);
            }
        }

        [TestMethod]
        [Timeout(10000)]
        public void robotsTxtFilterFollowsTheHostsRobotsTxt()
        {
            // Two ports are two hosts to the filter: the first serves a robots.txt, the second none.
            int withRobots = freePort(), withoutRobots = freePort();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + withRobots + "/");
            listener.Prefixes.Add("http://127.0.0.1:" + withoutRobots + "/");
            listener.Start();
            Thread server = new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = listener.GetContext();
                        bool served = context.Request.Url.Port == withRobots && context.Request.Url.AbsolutePath == "/robots.txt";
                        byte[] body = Encoding.ASCII.GetBytes(served ? "User-agent: *\nDisallow: /private\nAllow: /private/open\n" : "");
                        context.Response.StatusCode = served ? 200 : 404;
                        // With a length, not chunked, as a web server sends a file: a connection that is
                        // read to its end but never closed then stays taken.
                        context.Response.ContentLength64 = body.Length;
                        context.Response.OutputStream.Write(body, 0, body.Length);
                        context.Response.Close();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
            server.IsBackground = true;
            server.Start();
            try
            {
                string first = "http://127.0.0.1:" + withRobots, second = "http://127.0.0.1:" + withoutRobots;
                CollectionAssert.AreEquivalent(new List<string> { first + "/public", first + "/private/open/b", second + "/private/a" },
                    filter(EnumFilter.FilterRobotsTxt, null, null, first + "/private/a", first + "/public", first + "/private/open/b", second + "/private/a"));
                // Each filter fetches robots.txt anew, and .NET keeps two connections per host: a
                // response left open would make the third fetch wait, fail and then allow every path.
                for (int i = 0; i < 3; i++)
                {
                    CollectionAssert.AreEquivalent(new List<string> { first + "/public" },
                        filter(EnumFilter.FilterRobotsTxt, null, null, first + "/private/a", first + "/public"));
                }
            }
            finally
            {
                listener.Stop();
            }
        }

        [TestMethod]
        public void urlsPageListSeedsTheLegalUnseenUrlsAtDepthZero()
        {
            IPageList pageList = StaticCrawlerFactory.createPageList(EnumStartFrom.Urls, EnumAlexaCountry.Global, EnumAlexaCategory.All,
                StaticCrawlerFactory.createFilter(null, null, null),
                new List<string> { "http://www.golem.de", "javascript:void(0)", "http://www.golem.de", "http://www.heise.de/#top" }, 0);
            Assert.AreEqual(2, pageList.getPages(0).Count);
            Assert.AreEqual("http://www.heise.de/", pageList.getPages(0)[1].url);
        }

        [TestMethod]
        public void crawlAlgorithmsAreBuiltWithTheirDepthLimit()
        {
            foreach (EnumCrawlAlgorithm value in Enum.GetValues(typeof(EnumCrawlAlgorithm)))
            {
                IPageList pageList = StaticCrawlerFactory.createPageList(EnumStartFrom.Urls, EnumAlexaCountry.Global, EnumAlexaCategory.All,
                    StaticCrawlerFactory.createFilter(null, null, null), new List<string> { "http://www.golem.de" }, 0);
                ICrawlAlgorithm algorithm = StaticCrawlerFactory.createCrawlAlgorithm(value, pageList, 0);
                Assert.AreEqual("Algorithm" + value, algorithm.GetType().Name);
                Assert.AreEqual("http://www.golem.de", algorithm.next().url);
                // With a depth limit of 0 new links are dropped, except by the random walk, which has no limit.
                algorithm.addNewLinks(new List<string> { "http://www.heise.de" });
                Assert.AreEqual(value == EnumCrawlAlgorithm.RandomWalk ? 1 : 0, pageList.getPageCount(), value.ToString());
            }
        }

        private static int freePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
