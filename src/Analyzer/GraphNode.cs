/*
 * Represents one domain as a graph vertex, holding its IP, location, country, visit and traffic
 * counters, categories, search depth, TCP flag, and URLs keyed by id. The first constructor starts
 * a newly seen node with frequency 1, traffic 0 and its single URL. The second restores every
 * saved field when QuickGraph.import reads a file. Equality compares mainDomain, while the hash
 * uses the inherited id. ToString produces the quote-separated record that QuickGraph writes on
 * export and parses back field by field.
 */
using QuikGraph;
using System.Collections.Generic;
using System.Linq;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// The GraphNode class.
    /// The graph consists of node and edge objects.
    /// </summary>
    public class GraphNode : AbstractData
    {
        public string country { get; set; }
        public string ip { get; set; }
        public Point location { get; set; }
        public string mainDomain { get; set; }
        public int overallFrequency { get; set; }
        public long overallTraffic { get; set; }
        public List<EnumCategory> category { get; set; }
        public Dictionary<long, string> urls { get; set; }
        public int searchDepth { get; set; }
        public bool isTcp { get; set; }

       /// <summary>
       /// Parameter constructor for general use.
       /// </summary>
        public GraphNode(string mainDomain, long id, string url, string ip, Point location, string country, int searchDepth, bool isTcp)
            : base()
        {
            // The map is created before the Add below. category is not set here and stays null,
            // which ToString tolerates.
            this.urls = new Dictionary<long, string>();
            this.mainDomain = mainDomain;
            this.ip = ip;
            this.location = location;
            this.country = country;

            this.searchDepth = searchDepth;
            // A new node counts as seen once. QuickGraph's merge sums frequency and traffic, so
            // these are the starting values.
            this.overallFrequency = 1;
            this.overallTraffic = 0;
            // In this constructor's body, the id parameter is used only as the key of this first
            // URL.
            this.urls.Add(id, url);
            this.isTcp = isTcp;
        }
        /// <summary>
        /// Parameter constructor for import from a data file.
        /// </summary>
        public GraphNode(string mainDomain, long id, string ip, Point location, string country, int searchDepth, int overallFrequency, int overallTraffic,
                             List<EnumCategory> categories, Dictionary<long, string> urls)
        {
            this.mainDomain = mainDomain;
            this.id = id;
            this.ip = ip;
            this.location = location;
            this.country = country;
            this.searchDepth = searchDepth;
            this.overallFrequency = overallFrequency;
            this.overallTraffic = overallTraffic;
            this.category = categories;
            this.urls = urls;
            this.isTcp = false;
        }

        /// <summary>
        /// equals method for GraphNode defined via mainDomain attribut.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            GraphNode node = obj as GraphNode;
            if (node == null)
            {
                return false;
            }
            else
            {
                // Two nodes with the same mainDomain are equal even if their IPs or ids differ. A
                // null or non-GraphNode argument is never equal.
                return (this.mainDomain == node.mainDomain);
            }
        }

        /// <summary>
        /// For data file creation.
        /// </summary>
        public override string ToString()
        {
            string categoryText = "";
            if (this.category != null && this.category.Count > 0)
            {

                foreach (var item in this.category)
                {
                    // Every category, including the last, is followed by a comma, and readNode
                    // skips the empty piece this leaves.
                    categoryText += item.ToString() + ",";
                }

            }
            string urlText = "";
            if (this.urls != null && this.urls.Count > 0)
            {
                foreach (var item in this.urls)
                {
                    urlText += item.Key + "<" + item.Value + ">";
                }
            }

            // Fields appear in a fixed order inside brackets, separated by nine double quotes:
            // domain, ip, id, x<y, country, frequency, traffic, depth, categories, urls. readNode
            // depends on this order and rejects any other field count.
            return
                "[" +
                this.mainDomain + "\"" +
                this.ip + "\"" +
                this.id + "\"" +
                this.location.x + "<" + this.location.y + "\"" +
                this.country + "\"" +
                this.overallFrequency + "\"" +
                this.overallTraffic + "\"" +
                this.searchDepth + "\"" +
                categoryText +
                 "\"" +
                urlText +
                "]";
        }
        public override int GetHashCode()
        {
            return base.id.GetHashCode();
        }
    }
}
