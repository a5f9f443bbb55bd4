// Stand-in for GraphSharp's GraphLayout control (GraphSharp is not served by any registry): a
// plain Control that holds the graph and the layout algorithm's name, and renders nothing.
using System.Windows;
using System.Windows.Controls;

namespace GraphSharp.Controls
{
    public class GraphLayout : Control
    {
        public static readonly DependencyProperty GraphProperty =
            DependencyProperty.Register("Graph", typeof(object), typeof(GraphLayout));

        public static readonly DependencyProperty LayoutAlgorithmTypeProperty =
            DependencyProperty.Register("LayoutAlgorithmType", typeof(string), typeof(GraphLayout));

        public object Graph
        {
            get { return GetValue(GraphProperty); }
            set { SetValue(GraphProperty, value); }
        }

        public string LayoutAlgorithmType
        {
            get { return (string)GetValue(LayoutAlgorithmTypeProperty); }
            set { SetValue(LayoutAlgorithmTypeProperty, value); }
        }
    }
}
