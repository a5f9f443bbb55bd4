using System;
using System.Collections.Generic;
using TrackBack.Buffer;
using TrackBack.Controller;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// Builds the graph of the crawled pages and their third-party content.
    /// </summary>
    public class Analyzer : IAnalyzer
    {
        private IBuffer buffer;
        private IController controller;
        private IGeoData geoData;
        private ITraffic traffic;
        private IDomainInformation domainInformation;
        private int countAnalyzedPages = 0;

        /// <summary>
        /// The analyzed data; import replaces it.
        /// </summary>
        public IDataStructure data { get; set; }

        /// <summary>
        /// Main domains of the pages of search depth 0.
        /// </summary>
        public List<string> initialAnalyzedDomains { get; set; }

        /// <summary>
        /// Main domains of the deeper pages, but the initial ones.
        /// </summary>
        public List<string> analyzedDomains { get; set; }

        /// <summary>
        /// Updates the geolocation database.
        /// </summary>
        public DbUpdater dbUpdater { get; private set; }

        /// <summary>
        /// Raised when the analysis has consumed all pages of the crawl.
        /// </summary>
        public event EventHandler modelFinished;

        /// <summary>
        /// Raised after each analyzed page.
        /// </summary>
        public event EventHandler<CountAnalyzedPagesEventArgs> countAnalyzedPagesChanged;

        public Analyzer(IBuffer buffer, IController controller, IDataStructure data, IGeoData geoData,
            ITraffic traffic, IDomainInformation domainInformation)
        {
            this.buffer = buffer;
            this.controller = controller;
            this.data = data;
            this.geoData = geoData;
            this.traffic = traffic;
            this.domainInformation = domainInformation;
            this.initialAnalyzedDomains = new List<string>();
            this.analyzedDomains = new List<string>();
            // The updater belongs to the database of the geolocation adapter.
            this.dbUpdater = geoData.dbUpdater;
        }

        /// <summary>
        /// Analyzes the buffer's pages until the crawl has completed adding and the buffer is
        /// empty, then raises modelFinished.
        /// </summary>
        public void analyze()
        {
            while (!(buffer.locked() && buffer.isEmpty()))
            {
                Page page;
                try
                {
                    page = buffer.consume();
                }
                catch (InvalidOperationException)
                {
                    // Adding was completed while waiting for a page.
                    break;
                }
                analyzePage(page);
                countAnalyzedPages++;
                if (countAnalyzedPagesChanged != null)
                {
                    countAnalyzedPagesChanged(this, new CountAnalyzedPagesEventArgs(countAnalyzedPages));
                }
            }
            if (modelFinished != null)
            {
                modelFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds the page's node, its third-party content and the edges to them.
        /// </summary>
        private void analyzePage(Page page)
        {
            GraphNode pageNode = createNode(page.url, page.id, page.searchDepth, false);
            if (pageNode == null)
            {
                return;
            }
            string pageDomain = pageNode.mainDomain;
            data.add(ref pageNode);
            if (!initialAnalyzedDomains.Contains(pageNode.mainDomain) && !analyzedDomains.Contains(pageNode.mainDomain))
            {
                (page.searchDepth == 0 ? initialAnalyzedDomains : analyzedDomains).Add(pageNode.mainDomain);
            }
            foreach (string url in page.tpcUrls)
            {
                addContent(pageNode, pageDomain, url, page.searchDepth, false);
            }
            foreach (string url in page.imgSources)
            {
                addContent(pageNode, pageDomain, url, page.searchDepth, true);
            }
        }

        /// <summary>
        /// Adds content of another main domain as third-party node with an edge from the page's
        /// node; an image of the page's own domain adds its traffic to the page's node.
        /// </summary>
        private void addContent(GraphNode pageNode, string pageDomain, string url, int searchDepth, bool isImage)
        {
            string mainDomain = getMainDomain(url);
            if (mainDomain == null || (mainDomain == pageDomain && !isImage))
            {
                return;
            }
            if (mainDomain == pageDomain)
            {
                pageNode.overallTraffic += traffic.calcTraffic(url);
                return;
            }
            GraphNode node = createNode(url, Controller.Controller.nextID(), searchDepth, true);
            if (node == null)
            {
                return;
            }
            long size = isImage ? traffic.calcTraffic(url) : 0;
            node.overallTraffic = size;
            data.add(ref node);
            GraphEdge edge = new GraphEdge(pageNode, node, size, 1);
            data.add(ref edge);
        }

        /// <summary>
        /// Creates the node of a URL: its main domain, IP, location and country. An unresolvable
        /// host is logged and gives null.
        /// </summary>
        private GraphNode createNode(string url, long id, int searchDepth, bool isTcp)
        {
            string mainDomain = getMainDomain(url);
            if (mainDomain == null)
            {
                return null;
            }
            string ip;
            try
            {
                ip = domainInformation.getIp(url);
            }
            catch (Exception ex)
            {
                Log.notifyError("Could not resolve " + url + ": " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Warning, this.GetType().Name);
                return null;
            }
            return new GraphNode(mainDomain, id, url, ip, geoData.getLocation(ip), geoData.getCountry(ip), searchDepth, isTcp);
        }

        /// <summary>
        /// The main domain of a URL; a malformed URL is logged and gives null.
        /// </summary>
        private string getMainDomain(string url)
        {
            try
            {
                return domainInformation.getMainDomain(url);
            }
            catch (Exception ex)
            {
                Log.notifyError("Could not read the domain of " + url + ": " + ex.Message,
                    System.Diagnostics.EventLogEntryType.Warning, this.GetType().Name);
                return null;
            }
        }

        public void export(string filePath)
        {
            data.export(filePath, this);
        }

        public void import(string filePath)
        {
            // The data structure replaces this analyzer's data and domain lists.
            data.import(filePath, this);
        }

        public IDataStructure getPartialDatastructure(List<string> mainDomains)
        {
            return data.getPartialDatastructure(mainDomains);
        }

        public IDataStructure getPartialDatastructure(List<string> mainDomains, bool ignoreZeroTraffic)
        {
            return data.getPartialDatastructure(mainDomains, ignoreZeroTraffic);
        }

        /// <summary>
        /// Updates the geolocation database in the background; dbUpdater reports its stages.
        /// </summary>
        public void updateDb()
        {
            dbUpdater.update();
        }
    }
}
