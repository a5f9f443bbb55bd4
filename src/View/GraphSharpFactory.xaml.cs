using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;

using QuikGraph;
using TrackBack.Analyzer;

namespace TrackBack.View
{
    /// <summary>
    /// Creates a WPF UserControl with GraphSharp and a BidirectionalGraph<TrackBack.Analyzer.GraphNode> as source.
    /// </summary>
    public partial class GraphSharpFactory : UserControl
    {
        private IBidirectionalGraph<object, IEdge<object>> graphToVisualize;
        public IBidirectionalGraph<object, IEdge<object>> GraphToVisualize
        {
            get { return graphToVisualize; }
        }

        /// <summary>
        /// Initializes the user control and the method which builds the graph.
        /// </summary>
        /// <param name="graph"></param>
        public GraphSharpFactory(BidirectionalGraph<GraphNode,GraphEdge> graph) 
        {
            // The graph is built before InitializeComponent, because the XAML binds to
            // GraphToVisualize, which raises no change notification. It must hold its value when
            // the binding is first read.
            this.buildGraph(graph);
            InitializeComponent();
        }


        /// <summary>
        /// Builds the graph to visualize from the graph of the crawler.
        /// </summary>
        /// <param name="currentGraph"></param>
        private void buildGraph(BidirectionalGraph<GraphNode, GraphEdge> currentGraph)
        {
            this.graphToVisualize = wrapGraph(ref currentGraph);
            
        }

        /// <summary>
        /// Wraps all GraphNodes into an object and builds a containing graph. Because of doing
        /// this, only the main domain of the singular GraphNodes is visible.
        /// </summary>
        /// <param name="importedGraph"></param>
        /// <returns></returns>
        private BidirectionalGraph<object,IEdge<object>> wrapGraph(ref BidirectionalGraph<GraphNode,GraphEdge> importedGraph)
        {
            BidirectionalGraph<object, IEdge<object>> resultGraph = new BidirectionalGraph<object, IEdge<object>>();
            // Vertices are the main-domain strings, so all GraphNodes of one main domain share a
            // single displayed vertex.
            foreach (GraphNode elem in importedGraph.Vertices)
            {
                resultGraph.AddVertex(elem.mainDomain);
            }
            // Edges are rewritten onto main domains. A link between two pages of the same main
            // domain becomes a self-loop on that domain.
            foreach (GraphEdge edge in importedGraph.Edges)
            {
                var source = edge.Source.mainDomain;
                var target = edge.Target.mainDomain;
                resultGraph.AddEdge(new Edge<object>(source, target));
            }
            return resultGraph;
        }
    }
}
