/*
 * Keeps crawl results as a directed graph of GraphNode vertices and GraphEdge edges, and offers
 * merge-on-insert, lookups, partial views and a text-file round trip. Incoming nodes are matched
 * by IP and incoming edges by their endpoints. On a match, the counters are summed into the stored
 * object and the caller's reference is redirected to it. export writes marker-prefixed lines with
 * nodes before edges. import reads them back in that order, resolving edge endpoints by domain
 * among nodes already read, then hands the results to the analyzer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net.Sockets;
using QuikGraph;
using System.Runtime.Serialization;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// The QuickGraph class implements the IDataStructure interface and uses the
    /// QuickGraph library.
    /// </summary>
    public class QuickGraph : IDataStructure
    {
        /// <summary>
        /// graph.
        /// </summary>
        public BidirectionalGraph<GraphNode, GraphEdge> graph { get; private set; }

        /// <summary>
        /// Returns a graph, which contains just the specified domains and their direct neighbours.
        /// </summary>

        public BidirectionalGraph<GraphNode, GraphEdge> getPartialDatastructure(List<String> mainDomains)
        {
            // Passes ignoreZeroTraffic as false, so every out-neighbour of a matching vertex is
            // included.
            return this.getPartialDatastructure(mainDomains, false);
        }

        /// <summary>
        /// Builds a new graph that shares the same node and edge objects rather than copies. For
        /// each requested domain it takes every vertex with that mainDomain plus the targets of its
        /// outgoing edges. Incoming edges are not followed: with a.com -&gt; b.com and c.com -&gt;
        /// a.com, asking for a.com yields a.com, b.com and their edge, but not c.com.
        /// </summary>
        public BidirectionalGraph<GraphNode, GraphEdge> getPartialDatastructure(List<String> mainDomains,
           bool ignoreZeroTraffic)
        {
            var partialGraph = new BidirectionalGraph<GraphNode, GraphEdge>();
            IEnumerable<GraphEdge> outEdges;
            foreach (String domain in mainDomains)
            {
                // The whole vertex set is scanned once per requested domain, and a domain absent
                // from the graph adds nothing.
                foreach (var v in graph.Vertices)
                {
                    if (v.mainDomain == domain)
                    {
                        partialGraph.AddVertex(v);
                        if (v != null && graph.TryGetOutEdges(v, out outEdges))
                        {
                            foreach (var edge in outEdges)
                            {
                                // With ignoreZeroTraffic set, the test is the target node's
                                // overallTraffic, not the edge's traffic. The target is added as a
                                // vertex before AddEdge because QuikGraph needs both endpoints
                                // present.
                                if (!ignoreZeroTraffic ||
                                    (ignoreZeroTraffic && edge.Target.overallTraffic > 0))
                                {
                                    partialGraph.AddVertex(edge.Target);
                                    partialGraph.AddEdge(edge);
                                }
                            }
                        }
                    }
                }
            }
            return partialGraph;
        }

        /// <summary>
        /// Returns an IDataStructure object, which contains just the specified domains.
        /// </summary>
        IDataStructure IDataStructure.getPartialDatastructure(List<String> mainDomains)
        {
            // Wraps the partial graph in a new QuickGraph so that callers going through the
            // interface get the same operations on the subset.
            return new QuickGraph(
                this.getPartialDatastructure(mainDomains)
                );
        }

        /// <summary>
        /// Returns an IDataStructure object, which contains just the specified domains.
        /// </summary>
        IDataStructure IDataStructure.getPartialDatastructure(List<string> mainDomains,
            bool ignoreZeroTraffic)
        {
            return new QuickGraph(
                this.getPartialDatastructure(mainDomains, ignoreZeroTraffic)
                );
        }

        /// <summary>
        /// constructor.
        /// </summary>
        public QuickGraph(BidirectionalGraph<GraphNode, GraphEdge> g)
        {
            // A null argument becomes an empty graph, so graph is not null after construction. A
            // given graph is stored as is, so both holders see the same changes.
            if (g == null)
            {
                this.graph = new BidirectionalGraph<GraphNode, GraphEdge>();
            }
            else
            {
                this.graph = g;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public QuickGraph()
        {
            this.graph = new BidirectionalGraph<GraphNode, GraphEdge>();
        }

   



        /// <summary>
        /// Adds the specified node.
        /// </summary>
        /// <param name="node">The node to be added.</param>
        /// <returns>True elements where processed. False node is TCP-Node (just used to determine traffic between given nodes)</returns>
        public bool add(ref GraphNode node)
        {
            // The result is taken from the incoming node's isTcp before any merge, so a TCP node
            // reports false whether it was added or merged.
            bool rvalue = !node.isTcp;
            if (node != null)
            {
                // Nodes are matched by IP, not by Equals. When the IP is present, the node is
                // merged into the stored one, and through the ref the caller ends up holding the
                // stored instance.
                if (getDataByIp(node.ip) == null)
                {
                    graph.AddVertex(node);
                }
                else
                {
                    GraphNode nodeInGraph = getDataByIp(node.ip);
                    merge(ref node, ref nodeInGraph);
                }
            }
            return rvalue;
        }

        /// <summary>
        /// Adds the specified edge.
        /// </summary>
        /// <param name="edge">
        /// The edge to be added.
        /// </param>
        public void add(ref GraphEdge edge)
        {
            // An edge with a null endpoint is ignored. An edge already joining the same source and
            // target is summed into the stored edge. A new edge is added only when both endpoints
            // are already vertices; otherwise nothing changes.
            if (edge != null && graph != null && edge.Source != null && edge.Target != null)
            {
                GraphEdge edgeInGraph;
                if (graph.TryGetEdge(edge.Source, edge.Target, out edgeInGraph))
                {
                    merge(ref edge, ref edgeInGraph);
                }
                else
                {
                    if (graph.ContainsVertex(edge.Source) && graph.ContainsVertex(edge.Target))
                    {
                        graph.AddEdge(edge);
                    }
                }
            }
            return;
        }

        /// <summary>
        /// Returns the number of Vertices in the graph
        /// </summary>
        /// <returns>
        /// Integer holding the number of Vertices.
        /// </returns>
        public int getCount()
        {
            return graph.VertexCount;
        }

        /// <summary>
        /// Returns all nodes to the given mainDomain from graph.
        /// </summary>
        /// <param name="mainDomain">The main domain to search for.</param>
        /// <returns>A GraphNode object from graph to the given mainDomain.</returns>
        public GraphNode getDataByDomain(string mainDomain)
        {
            // Returns the first vertex whose mainDomain matches by case-sensitive string equality,
            // or null when there is no match or the argument is null.
            if (mainDomain != null)
            {
                foreach (var node in graph.Vertices)
                {
                    if (node.mainDomain == mainDomain)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns all data from graph corresponding to the given id.
        /// </summary>
        public GraphNode getDataById(int id)
        {
            foreach (GraphNode node in graph.Vertices)
            {
                if (node.id == id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns all nodes to the given ip from graph.
        /// </summary>
        /// <param name="ip">
        /// The IP address to search for.
        /// </param>
        /// <returns>
        /// A GraphNode object from graph to the given ip.
        /// </returns>
        public GraphNode getDataByIp(string ip)
        {
            // Because a null ip matches nothing here, add inserts such nodes as vertices instead
            // of merging them.
            if (ip != null)
            {
                foreach (var node in graph.Vertices)
                {
                    if (node.ip == ip)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Merges the given nodes into one single node.
        /// </summary>
        /// <param name="nodeToAdd">
        /// The node to be added/merge.
        /// </param>
        /// <param name="nodeToMerge">
        /// The node to be merged.
        /// </param>
        private void merge(ref GraphNode nodeToAdd, ref GraphNode nodeToMerge)
        {
            // Nothing is summed when either node, or the stored URL map, is null, but the ref is
            // redirected in every case. For example, a stored node with frequency 2 and traffic
            // 100, merged with one of frequency 1 and traffic 50, becomes 3 and 150.
            if (nodeToAdd != null && nodeToMerge != null && nodeToMerge.urls != null)
            {
                nodeToMerge.overallFrequency += nodeToAdd.overallFrequency;
                nodeToMerge.overallTraffic += nodeToAdd.overallTraffic;
                nodeToMerge.urls.Union(nodeToAdd.urls);

                // The latest added node's searchDepth replaces the stored value.
                nodeToMerge.searchDepth = nodeToAdd.searchDepth;

                // The maps are combined as key/value pairs. An identical pair is kept once, but
                // the same id with a different URL yields two pairs with one key, which makes
                // ToDictionary throw ArgumentException.
                nodeToMerge.urls = nodeToMerge.urls.Union(nodeToAdd.urls).
                   ToDictionary(key => key.Key, value => value.Value);

                // Only a non-TCP incoming node changes identity fields. At depth 0 its mainDomain
                // replaces the stored one, and the stored node is no longer marked TCP.
                if (!nodeToAdd.isTcp)
                {
                    if (nodeToAdd.searchDepth == 0)
                    {
                        nodeToMerge.mainDomain = nodeToAdd.mainDomain;
                    }
                    nodeToMerge.isTcp = false;
                }
            }
            nodeToAdd = nodeToMerge;
        }

        /// <summary>
        /// Merges the given edges into one single edge.
        /// </summary>
        /// <param name="edgeToAdd">
        /// The edge to be merged into the second edge.
        /// </param>
        /// <param name="edgeToMerge">
        /// The edge to be merged, where the first edge gets added.
        /// </param>
        private void merge(ref GraphEdge edgeToAdd, ref GraphEdge edgeToMerge)
        {
            if (edgeToAdd != null && edgeToMerge != null)
            {
                // For example, a stored edge with frequency 4 and traffic 300, merged with one of
                // frequency 1 and traffic 20, becomes 5 and 320.
                edgeToMerge.frequency += edgeToAdd.frequency;
                edgeToMerge.traffic += edgeToAdd.traffic;
            }
            edgeToAdd = edgeToMerge;
        }

        /// <summary>
        /// Export the data in a text file in the specified filePath
        /// </summary>
        public void export(String filePath, Analyzer analyzer)
        {
            // WriteAllText replaces any existing file with the header. Each later line is appended
            // by a separate call that reopens the file.
            File.WriteAllText(filePath,
                "#########################################################\r\n" +
                "#TRACKBACK Version 1.0 " + "\r\n" +
                "#Exported Data at " + DateTime.Now + "\r\n" +
                "##########################################################\r\n");

            // Writes initial domains (d), then further domains (a), then nodes (n), then edges
            // (e). Every edge line therefore follows the node lines that import must already have
            // read to resolve its endpoints.
            foreach (var domain in analyzer.initialAnalyzedDomains)
            {
                File.AppendAllText(filePath, "d" + domain + "\r\n");
            }
            foreach (var domain in analyzer.analyzedDomains)
            {
                File.AppendAllText(filePath, "a" + domain + "\r\n");
            }
            foreach (var vertex in graph.Vertices)
            {
                File.AppendAllText(filePath, "n" + vertex + "\r\n");
            }
            foreach (var edge in graph.Edges)
            {
                File.AppendAllText(filePath, "e" + edge + "\r\n");
            }

            File.AppendAllText(filePath, "#");
        }
        /// <summary>
        /// Imports the data from the given file.
        /// </summary>
        /// <param name="filePath">file path to read TrackBackFiles</param>
        public QuickGraph import(String filePath, Analyzer analyzer)
        {
            List<String> initialDomains = new List<string>();
            List<String> analyzedDomains = new List<string>();

            BidirectionalGraph<GraphNode, GraphEdge> importedGraph =
                new BidirectionalGraph<GraphNode, GraphEdge>();

            // A null or empty path yields empty lists and an empty graph, which still replace the
            // analyzer's state below.
            if (filePath != null && filePath != "")
            {
                foreach (string line in File.ReadLines(filePath))
                {
                    // Each line is dispatched by its first character, which Substring(1) drops.
                    // Lines starting with anything else, such as the # header lines, are skipped.
                    if (line.StartsWith("d"))
                    {
                        initialDomains.Add(line.Substring(1, line.Length - 1));
                    }
                    if (line.StartsWith("a"))
                    {
                        analyzedDomains.Add(line.Substring(1, line.Length - 1));
                    }
                    if (line.StartsWith("n"))
                    {
                        string mainDomain;
                        string ip;
                        string country;
                        Point location;
                        long id;
                        int overallFrequency;
                        int overallTraffic;
                        int searchDepth;
                        Dictionary<long, String> urls;
                        List<EnumCategory> categories;
                        readNode(line, out mainDomain, out ip, out country, out location,
                            out id, out overallFrequency, out overallTraffic, out searchDepth, out urls, out categories);

                        GraphNode node = new GraphNode(mainDomain, id, ip, location, country,
                           searchDepth, overallFrequency, overallTraffic, categories, urls);

                        // Nodes get their categories from the file.
                        importedGraph.AddVertex(node);
                    }
                    else if (line.StartsWith("e"))
                    {
                        int frequency;
                        long traffic;
                        GraphNode source, target;
                        // Endpoints are looked up among nodes read so far, so an edge whose
                        // domains match no earlier node line is not added.
                        readEdge(importedGraph, line, out frequency, out traffic, out source, out target);

                        if (source != null && target != null)
                        {
                            importedGraph.AddEdge(new GraphEdge(source, target, traffic, frequency));
                        }
                    }
                }
            }
            // The QuickGraph returned below wraps the same importedGraph object as analyzer.data,
            // so the two share later changes.
            analyzer.initialAnalyzedDomains = initialDomains;
            analyzer.analyzedDomains = analyzedDomains;
            analyzer.data = new QuickGraph(importedGraph);

            return new QuickGraph(importedGraph);
        }


        IDataStructure IDataStructure.import(string filePath, Analyzer analyzer)
        {
            return this.import(filePath, analyzer);
        }

        /// <summary>
        /// Expects exactly four quote-separated parts: the source domain after two leading
        /// characters, the frequency, the traffic, and the target domain with its last character
        /// dropped. For example, e[a.com"3"120"b.com] gives source a.com, frequency 3, traffic 120
        /// and target b.com.
        /// </summary>
        private static void readEdge(BidirectionalGraph<GraphNode, GraphEdge> importedGraph, string line,
            out int frequency, out long traffic, out GraphNode source, out GraphNode target)
        {
            if (line == null)
            {
                throw new SerializationException("line could not be read.");
            }
            string[] elems = line.Split('"');
            if (elems.Length != 4)
            {
                throw new SerializationException("miss at least on edge's attribute trying to read data file.");
            }
            string sourceDomain = elems[0].Substring(2);
            string targetDomain = elems[3].Substring(0, elems[3].Length - 1);
            frequency = Convert.ToInt32(elems[1]);
            traffic = Convert.ToInt64(elems[2]);
            source = null; target = null;
            // When several vertices share a domain, the last one in vertex order is used. A domain
            // with no vertex leaves that endpoint null.
            foreach (GraphNode gn in importedGraph.Vertices)
            {
                if (gn.mainDomain == sourceDomain)
                {
                    source = gn;
                }
                if (gn.mainDomain == targetDomain)
                {
                    target = gn;
                }
            }
        }

        private static void readNode(string line, out string mainDomain, out string ip, out string country,
            out Point location, out long id, out int overallFrequency, out int overallTraffic,
            out int searchDepth, out Dictionary<long, string> urls, out List<EnumCategory> categories)
        {
            if (line == null)
            {
                throw new SerializationException("line could not be read.");
            }
            string[] elems = line.Split('"');
            if (elems.Length != 10)
            {
                throw new SerializationException("miss at least on nodes's attribute trying to read data file.");
            }
            mainDomain = elems[0].Substring(2);
            ip = elems[1];
            country = elems[4];
            string[] categoryNames = elems[8].Split(',');
            string[] urlEntries = null;
            // The last field ends with the closing bracket. A lone ] means there are no URLs;
            // otherwise the trailing >] is cut and the rest is split on > into id<url entries.
            if (elems[9].Length > 1)
            {
                urlEntries = elems[9].Substring(0, elems[9].Length - 2).Split('>');
            }

            // Coordinates are stored as x<y. A field that does not split into exactly two parts
            // falls back to (0, 0).
            string[] locationPoints = elems[3].Split('<');
            if (locationPoints.Length != 2)
            {
                location = new Point(0, 0);
            }
            else
            {
                location = new Point(Convert.ToDouble(locationPoints[0]),
                    Convert.ToDouble(locationPoints[1]));
            }
            id = Convert.ToInt64(elems[2]);
            overallFrequency = Convert.ToInt32(elems[5]);
            overallTraffic = Convert.ToInt32(elems[6]);
            searchDepth = Convert.ToInt32(elems[7]);
            categories = new List<EnumCategory>();
            if (categoryNames != null)
            {
                // Empty pieces left by the trailing commas are skipped. Every other piece must be
                // an EnumCategory name, or Enum.Parse throws.
                foreach (string s in categoryNames)
                {
                    if (s != null && s != "")
                    {
                        categories.Add((EnumCategory)Enum.Parse(typeof(EnumCategory), s));
                    }

                }
            }
            urls = new Dictionary<long, string>();
            if (urlEntries != null)
            {
                foreach (string s in urlEntries)
                {
                    if (s != "")
                    {
                        // Each entry must split into exactly an id and a URL, and a repeated id
                        // makes Dictionary.Add throw.
                        string[] idAndUrl = s.Split('<');
                        if (idAndUrl.Length != 2)
                        {
                            throw new SerializationException("miss at least on nodes's attribute trying to read data file.");
                        }

                        urls.Add(Convert.ToInt64(idAndUrl[0]), idAndUrl[1]);
                    }
                }
            }
        }

    }
}
