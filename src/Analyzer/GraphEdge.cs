using QuikGraph;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// A connection from a page's node to the node of its third-party content.
    /// </summary>
    public class GraphEdge : Edge<GraphNode>
    {
        public int frequency { get; set; }
        public long traffic { get; set; }

        public GraphEdge(GraphNode source, GraphNode target, long traffic, int frequency)
            : base(source, target)
        {
            this.traffic = traffic;
            this.frequency = frequency;
        }

        /// <summary>
        /// For data file creation: [source"frequency"traffic"target], as QuickGraph.readEdge reads it.
        /// </summary>
        public override string ToString()
        {
            return "[" + this.Source.mainDomain + "\"" + this.frequency + "\"" + this.traffic + "\"" + this.Target.mainDomain + "]";
        }
    }
}
