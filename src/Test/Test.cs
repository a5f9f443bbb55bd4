/*
 * MSTest checks for the URL filters, the Alexa-based and URL-based page lists, the three crawl
 * algorithms and the analyzer. Each algorithm test runs the shared script algorithmTest and then,
 * for depth-first and breadth-first search, a scenario with a maximum depth of 3 that traces the
 * depth each next() call must return. Every algorithm test ends by calling next() on an emptied
 * list, so it passes only if that call throws EmptyCollectionException. The analyzer tests build
 * it with null collaborators and expect a NullReferenceException. Tests tagged Windows open
 * windows or build Alexa page lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TrackBack.Buffer;
using TrackBack.Crawler;
using TrackBack.View;

namespace TrackBack.Test
{
    [TestClass]
    public class Test
    {
        [TestMethod]
        [TestCategory("Windows")]
        public void mainWindowWithControllerTest()
        {
            MainWindow view = new MainWindow();

            view.Show();

            // The controller is given the window, which must already exist, as its view.
            Controller.Controller controller = new Controller.Controller(view);
            List<EnumFilter> filter = new List<EnumFilter>();
            filter.Add(EnumFilter.FilterRobotsTxt);
        }

        [TestMethod]
        [TestCategory("Windows")]
        public void filterTest()
        {
            // Filters chain by wrapping. The blacklist wraps robots.txt, which wraps the legal-URL
            // filter, so each list below uses a looser chain than the one before it.
            FilterLegalUrl filterLegalUrl = new FilterLegalUrl();
            FilterRobotsTxt filterRobots = new FilterRobotsTxt(filterLegalUrl);
            List<EnumBlacklist> list = new List<EnumBlacklist>();
            list.Add(EnumBlacklist.ADS);
            list.Add(EnumBlacklist.ALCOHOL);
            list.Add(EnumBlacklist.ARTNUDES);
			FilterBlacklist filterBlack = new FilterBlacklist(filterRobots, list);

            FromAlexaPageList alexaBlackRobots = new FromAlexaPageList(100, filterBlack);
            FromAlexaPageList alexaRobots = new FromAlexaPageList(100, filterRobots);
            FromAlexaPageList alexa = new FromAlexaPageList(100, filterLegalUrl);
            // A stricter chain may drop pages but never add them, so it must not yield more pages
            // than a looser one.
            Assert.IsFalse(alexaBlackRobots.getPageCount() > alexaRobots.getPageCount(), "alexaBlackRobots.getPageCount() > alexaRobots.getPageCount()");
            Assert.IsFalse(alexaBlackRobots.getPageCount() > alexa.getPageCount());
            Assert.IsFalse(alexaRobots.getPageCount() > alexa.getPageCount());
        }

        [TestMethod]
        [TestCategory("Windows")]
        public void alexaTest()
        {
            FromAlexaPageList alexa;
            //zufaelliges pagecount-Test
            Random rnd = new Random();
            int pageCount = 0;
            FilterLegalUrl filterLegalUrl = new FilterLegalUrl();

            for (int i = 0; i < 2; ++i)
            {
                // The upper bound of Next is exclusive, so this gives -32768 to 0. Any count up to
                // 0 must fall back to the default of 50.
                pageCount = rnd.Next(Int16.MinValue, 1);
                alexa = new FromAlexaPageList(pageCount, filterLegalUrl);
                Assert.AreEqual(50, alexa.getPageCount());
            }

            for (int i = 0; i < 4; ++i)
            {
                // Counts from 1 to 500 must be kept exactly; for example, a request for 137 gives
                // 137 pages.
                pageCount = rnd.Next(1, 501);
                alexa = new FromAlexaPageList(pageCount, filterLegalUrl);
                Assert.AreEqual(pageCount, alexa.getPageCount());
            }

            for (int i = 0; i < 2; ++i)
            {
                // This gives 500 to 32766, and any count above 500 must be capped at 500.
                pageCount = rnd.Next(500, Int16.MaxValue);
                alexa = new FromAlexaPageList(pageCount, filterLegalUrl);
                Assert.AreEqual(500, alexa.getPageCount());
            }

            // Without a count, the list uses the same default of 50 as for counts that are not
            // positive.
            alexa = new FromAlexaPageList(filterLegalUrl);
            Assert.AreEqual(50, alexa.getPageCount());

            alexa = new FromAlexaPageList(50, filterLegalUrl, EnumAlexaCategory.Computers);
            Assert.AreEqual(50, alexa.getPageCount());

            alexa = new FromAlexaPageList(50, filterLegalUrl, EnumAlexaCountry.DE_Germany);
            Assert.AreEqual(50, alexa.getPageCount());
        }

        [TestMethod]
        [TestCategory("Windows")]
        public void robotsTest()
        {
            FilterLegalUrl filterLegalUrl = new FilterLegalUrl();
            FilterRobotsTxt filterRobotsTxt = new FilterRobotsTxt(filterLegalUrl);

            FromAlexaPageList alexa = new FromAlexaPageList(500, filterRobotsTxt);

            List<string> urls = new List<string>();
            urls.Add("http://projektwerk.com");

            filterRobotsTxt.filter(urls);

            // robots.txt filtering may drop pages, so only the range 1 to 500 is checked.
            Assert.IsFalse(alexa.getPageCount() > 500);
            Assert.IsFalse(alexa.getPageCount() <= 0);
        }

        [TestMethod]
        public void legalUrlTest()
        {
            List<string> urls = new List<string>();
            // A javascript: pseudo-URL is not a legal crawl target, so the filter must return an
            // empty list.
            urls.Add("javascript:void(false)");

            FilterLegalUrl filter = new FilterLegalUrl();
            List<string> urlsWithLegal = filter.filter(urls);

            Assert.IsFalse(urlsWithLegal.Count != 0);
        }

        [TestMethod]
        public void pagelistTest()
        {
            IFilter filter = new FilterLegalUrl();
            List<string> urls = new List<string>();

            urls.Add("http://www.golem.de");
            IPageList pageList = new FromUrlsPageList(urls, filter);

            // The constructor puts the single given URL into the list.
            Assert.AreEqual(1, pageList.getPageCount());

            bool thrownException1 = false;
            bool thrownException2 = false;
            try
            {
                // The empty address throws at once, so the null address and the null removal below
                // do not run in this block.
                pageList.addPage("", 5);
                pageList.addPage(null, 5);
                pageList.removePage(null);
            }
            catch (ArgumentNullException)
            {
                thrownException1 = true;
            }
            try
            {
                // Any non-empty string is accepted as an address, so only the negative depth
                // throws here.
                pageList.addPage("Gurke", -1);
            }
            catch (ArgumentOutOfRangeException)
            {
                thrownException2 = true;
            }
            Assert.IsTrue(thrownException1 && thrownException2);

            urls.Clear();
            urls.Add("Mango");
            urls.Add("Traube");
            pageList.addPages(urls, 7);

            // The total is the 1 page from the constructor plus the 2 pages added at depth 7.
            Assert.AreEqual(3, pageList.getPageCount());

            foreach (Page elem in pageList.getPages())
            {
                Assert.IsTrue("http://www.golem.de".Equals(elem.url) || "Mango".Equals(elem.url) || "Traube".Equals(elem.url));
            }

            Predicate<Page> myPredicate = (Page page) => page.url.Equals("http://www.golem.de");
            // Unlike the other addresses, golem was added at depth 0 by the list's constructor, so
            // it is looked up in that bucket.
            Page golem = pageList.getPages(0).Find(myPredicate);
            Assert.IsNotNull(golem);
            pageList.removePage(golem);
            // Removing golem leaves 3 - 1 = 2 pages, and the depth-7 bucket then holds only Mango
            // and Traube.
            Assert.AreEqual(2, pageList.getPageCount());

            foreach (Page elem in pageList.getPages(7))
            {
                Assert.IsTrue("Mango".Equals(elem.url) || "Traube".Equals(elem.url));
            }
        }

        [TestMethod()]
        [ExpectedException(typeof(EmptyCollectionException))]
        public void algorithmRandomWalkTest()
        {
            // The list starts empty, so algorithmTest controls every page the algorithm sees.
            IFilter filter = new FilterContentSeen(new FilterLegalUrl());
            IPageList pageList = new FromUrlsPageList(new List<string>(), filter);
            AlgorithmRandomWalk algorithm = new AlgorithmRandomWalk(pageList);
            // algorithmTest ends with next() on an empty list, which raises the exception this
            // test expects.
            algorithmTest(algorithm, pageList);
        }

        [TestMethod()]
        [ExpectedException(typeof(EmptyCollectionException))]
        public void algorithmDepthFirstSearchTest()
        {
            IFilter filter = new FilterContentSeen(new FilterLegalUrl());

            //Negatives maxSearchDepth sollte Integer.MAX_VALUE wechseln
            IPageList pageList = new FromUrlsPageList(new List<string>(), filter);
            // The AbstractCrawlAlgorithm constructor turns a negative maximum into Int32.MaxValue,
            // so the shared script runs with no depth limit.
            ICrawlAlgorithm algorithm = new AlgorithmDepthFirstSearch(pageList, -1);
            try
            {
                // The final EmptyCollectionException of the shared script is caught here so the
                // depth-limited scenario can run; only the last next() of this method decides the
                // result.
                algorithmTest(algorithm, pageList);
            }
            catch (EmptyCollectionException)
            {
            }

            pageList = new FromUrlsPageList(new List<string>(), filter);
            algorithm = new AlgorithmDepthFirstSearch(pageList, 3);
            List<string> urls = new List<string>();

            pageList.addPage("Apfel", 0);
            urls.Clear();
            urls.Add("Orange");
            urls.Add("Banane");
            // Before any next() the current depth is 0, so Orange and Banane are added at depth 1.
            algorithm.addNewLinks(urls);
            
            Page currPage = algorithm.next();
            Assert.AreEqual(0, currPage.searchDepth);
            Assert.AreEqual("Apfel", currPage.url);

            currPage = algorithm.next();
            Assert.AreEqual(1, currPage.searchDepth);
            urls.Clear();
            urls.Add("Kiwi");
            urls.Add("Ananas");
            urls.Add("Mango");
            // These three links come from a depth-1 page, so they go in at depth 2, and the test
            // expects both of the next two pages to come from them.
            algorithm.addNewLinks(urls);

            Assert.AreEqual(2, algorithm.next().searchDepth);
            Assert.AreEqual(2, algorithm.next().searchDepth);

            urls.Clear();
            urls.Add("Traube");
            algorithm.addNewLinks(urls);

            currPage = algorithm.next();
            Assert.AreEqual(3, currPage.searchDepth);
            // Traube was added at depth 3 and must come out before the one remaining depth-2 page.
            Assert.AreEqual("Traube", currPage.url);

            urls.Clear();
            urls.Add("Melone");
            // The current depth now equals the maximum of 3, so the check 3 < 3 in addNewLinks
            // drops Melone, and the next page is the remaining depth-2 one.
            algorithm.addNewLinks(urls);
            Assert.AreEqual(2, algorithm.next().searchDepth);

            urls.Clear();
            urls.Add("Nuss");
            algorithm.addNewLinks(urls);
            Assert.AreEqual(3, algorithm.next().searchDepth);
            // Nuss comes out at depth 3. Last comes the leftover depth-1 page, which empties the
            // list of all eight pages, so the final next() throws.
            Assert.AreEqual(1, algorithm.next().searchDepth);

            algorithm.next();
        }

        [TestMethod()]
        [ExpectedException(typeof(EmptyCollectionException))]
        public void algorithmBreadthFirstSearchTest()
        {
            IFilter filter = new FilterContentSeen(new FilterLegalUrl());

            IPageList pageList = new FromUrlsPageList(new List<string>(), filter);
            // Int32.MaxValue passes the constructor's range check unchanged.
            ICrawlAlgorithm algorithm = new AlgorithmBreadthFirstSearch(pageList, Int32.MaxValue);
            try
            {
                algorithmTest(algorithm, pageList);
            }
            catch (EmptyCollectionException)
            {
            }

            //Vollstaendige Breitensuche auf einem Spinnennetzaehnlichen Graphen

            pageList = new FromUrlsPageList(new List<string>(), filter);
            algorithm = new AlgorithmBreadthFirstSearch(pageList, 3);
            List<string> urls = new List<string>();

            pageList.addPage("Apfel", 0);
            Page currPage = algorithm.next();
            Assert.AreEqual(0, currPage.searchDepth);
            Assert.AreEqual("Apfel", currPage.url);

            urls.Clear();
            urls.Add("Orange");
            urls.Add("Mango");
            urls.Add("Banane");
            algorithm.addNewLinks(urls);
            currPage = algorithm.next();
            Assert.AreEqual(1, currPage.searchDepth);

            // These pages are added straight to the list, skipping addNewLinks, and the test
            // expects them to wait until the remaining depth-1 pages have been taken.
            pageList.addPage("Kiwi", 2);
            pageList.addPage("Ananas", 2);
            pageList.addPage("Traube", 3);

            // Two of Orange, Mango and Banane are still at depth 1.
            Assert.AreEqual(1, algorithm.next().searchDepth);
            Assert.AreEqual(1, algorithm.next().searchDepth);

            currPage = algorithm.next();
            Assert.AreEqual(2, currPage.searchDepth);
            // The two depth-2 pages may come in either order, so the XOR checks that exactly one
            // of the names matches.
            Assert.IsTrue("Kiwi".Equals(currPage.url) ^ "Ananas".Equals(currPage.url));

            currPage = algorithm.next();
            Assert.AreEqual(2, currPage.searchDepth);
            Assert.IsTrue("Kiwi".Equals(currPage.url) ^ "Ananas".Equals(currPage.url));

            urls.Clear();
            urls.Add("Nuss");
            // Nuss comes from a depth-2 page, so it is added at depth 3 next to Traube.
            algorithm.addNewLinks(urls);

            Assert.AreEqual(3, algorithm.next().searchDepth);
            Assert.AreEqual(3, algorithm.next().searchDepth);

            urls.Clear();
            urls.Add("Melone");
            // After a depth-3 page the current depth has reached the maximum of 3, so Melone is
            // not added and next() finds the list empty.
            algorithm.addNewLinks(urls);

            algorithm.next();
        }

        [TestMethod()]
        [ExpectedException(typeof(EmptyCollectionException))]

        private void algorithmTest(ICrawlAlgorithm algorithm, IPageList pagelist)
        {
            List<string> urls = new List<string>();
            // An empty list of links must add nothing and must not throw.
            algorithm.addNewLinks(urls);

            bool thrownException = false;
            try
            {
                algorithm.addNewLinks(null);
            }
            catch (ArgumentNullException)
            {
                thrownException = true;
            }
            Assert.IsTrue(thrownException);

            // Both start pages are at depth 0, and the test expects them in the order they were
            // added.
            pagelist.addPage("stackoverflow.com", 0);
            pagelist.addPage("apple.com", 0);
            Page page = algorithm.next();
            Assert.AreEqual(0, page.searchDepth);
            Assert.AreEqual("stackoverflow.com", page.url);


            urls.Add("golem.de");
            urls.Add("heise.de");
            // These links are added while the current depth is 0, so they go in at depth 1.
            algorithm.addNewLinks(urls);
            page = algorithm.next();
            // The test expects the remaining depth-0 page before either depth-1 link.
            Assert.AreEqual("apple.com", page.url);
            page = algorithm.next();
            Assert.AreEqual(1, page.searchDepth);
            // Either depth-1 link may come first, so the XOR requires exactly one name to match.
            Assert.IsTrue("golem.de".Equals(page.url) ^ "heise.de".Equals(page.url));
            Assert.AreEqual(1, algorithm.next().searchDepth);
            urls.Clear();
            urls.Add("4players.de");
            // This link is added after a depth-1 page, so 4players.de goes in at depth 2.
            algorithm.addNewLinks(urls);
            page = algorithm.next();
            Assert.AreEqual(2, page.searchDepth);
            urls.Clear();
            urls.Add(null);
            // addNewLinks skips null and empty entries, so neither of these two calls adds a page.
            algorithm.addNewLinks(urls);
            urls.Clear();
            urls.Add("");
            algorithm.addNewLinks(urls);

            // All five added pages have been taken, so this call must throw
            // EmptyCollectionException for the test that called it.
            algorithm.next();
        }

        [TestMethod()]
        [ExpectedException(typeof(NullReferenceException))]
        public void analyzerExportTest()
        {
            // Every collaborator is null. The first export call that throws NullReferenceException
            // ends the test, so later paths run only if the earlier ones return normally.
            Analyzer.Analyzer analyzer = new Analyzer.Analyzer(null, null, null, null, null, null);

            List<string> gexfPaths = new List<string>();
            gexfPaths.Add(null);
            gexfPaths.Add(@"C");
            gexfPaths.Add(@"123123");
            gexfPaths.Add(@"A:\");
            gexfPaths.Add(@"");
            gexfPaths.Add(@"%%&&&!!!``   __");

            foreach (string gexfPath in gexfPaths)
            {
                analyzer.export(gexfPath);
            }
        }

        [TestMethod()]
        [ExpectedException(typeof(NullReferenceException))]
        public void getPartialDataStructureTest()
        {
            Analyzer.QuickGraph graph = new Analyzer.QuickGraph();
            // Only the graph is real here. The test expects a NullReferenceException from one of
            // the calls, whether made before or after google.de is in the graph.
            Analyzer.Analyzer analyzer = new Analyzer.Analyzer(null, null, graph, null, null, null);

            List<string> urls = new List<string>();
            urls.Add(null);
            urls.Add(@"");
            urls.Add(@"google.de");

            analyzer.getPartialDatastructure(urls);
            analyzer.getPartialDatastructure(urls, false);
            analyzer.getPartialDatastructure(urls, true);

            Analyzer.GraphNode googleDottedeNode = new Analyzer.GraphNode("google.de", 7, "www.google.de", "127.0.0.1", new Point(0, 0), "ger", 0, true);
            // Adding a node for google.de lets the second round of calls find one of the requested
            // URLs in the graph.
            graph.add(ref googleDottedeNode);

            analyzer.getPartialDatastructure(urls);
            analyzer.getPartialDatastructure(urls, false);
            analyzer.getPartialDatastructure(urls, true);
        }

        [TestMethod()]
        [TestCategory("Windows")]
        public void analyzeTest()
        {
            Analyzer.QuickGraph graph = new Analyzer.QuickGraph();

            Buffer.IBuffer buffer = new Buffer.BlockingCollectionBuffer();
            // A controller built on a new main window serves as the analyzer's monitor.
            Controller.Controller monitor = new Controller.Controller(new View.MainWindow());

            Analyzer.IGeoData geoData = new Analyzer.FreeGeoIpLocalAdapter();
            Analyzer.ITraffic traffic = new Analyzer.ImgTraffic();
            Analyzer.IDomainInformation domainInformation = new Analyzer.Dns();

            Analyzer.Analyzer analyzer = new Analyzer.Analyzer(buffer, monitor, graph, geoData, traffic, domainInformation);

            // One depth-0 page with ID 1 is queued so that analyze() has an item to consume.
            buffer.produce(new Buffer.Page("google.de", 0, 1));
            analyzer.analyze();
        }
    }
}
