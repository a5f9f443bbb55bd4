using QuikGraph;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Windows.Controls;
using TrackBack.Analyzer;
using TrackBack.Controller;

namespace TrackBack.View
{
	/// <summary>
	/// Class represents Objects of the Nodes that will be serialized
	/// </summary>
	[DataContract(Name = "Node", Namespace = "Trackback.View")]
	class JsonNode
	{
		[DataMember(Name = "id")]
		public long id { set; get; }
		[DataMember(Name = "ip")]
		public string ip { set; get; }
		[DataMember(Name = "domain")]
		public string domain { set; get; }
		[DataMember(Name = "locationX")]
		public double locationX { set; get; }
		[DataMember(Name = "locationY")]
		public double locationY { set; get; }
		[DataMember(Name = "country")]
		public string country { set; get; }
		[DataMember(Name = "frequency")]
		public int frequency { set; get; }
		[DataMember(Name = "traffic")]
		public string traffic { set; get; }
		[DataMember(Name = "searchDepth")]
		public int searchDepth { set; get; }
		[DataMember(Name = "category")]
		public string category { set; get; }
		[DataMember(Name = "urls")]
		public string[] urls { set; get; }
		public JsonNode() { }
	}

	/// <summary>
	/// Class represents Objects of the Edges that will be serialized
	/// </summary>
	[DataContract(Name = "Edge", Namespace = "Trackback.View")]
	class JsonEdge
	{
		[DataMember(Name = "frequency")]
		public int frequency { set; get; }
		[DataMember(Name = "traffic")]
		public string traffic { set; get; }
		[DataMember(Name = "sourceIp")]
		public string sourceIp { set; get; }
		[DataMember(Name = "targetIp")]
		public string targetIp { set; get; }
		[DataMember(Name = "source")]
		public int source { set; get; }
		[DataMember(Name = "target")]
		public int target { set; get; }
		public JsonEdge() { }
	}

	/// <summary>
	/// Class is a composition of nodes and edges
	/// </summary>
	[DataContract(Name = "Data", Namespace = "Trackback.View")]
	class JsonData
	{
		[DataMember(Name = "nodeList")]
		public List<JsonNode> nodeList { set; get; }
		[DataMember(Name = "edgeList")]
		public List<JsonEdge> edgeList { set; get; }
		public JsonData() { }
	}

	/// <summary>
	/// Factory class to create the JSON-Strings of nodes and edges
	/// </summary>
	class JsonCreater
	{
		Thread mapThread;
		BidirectionalGraph<GraphNode, GraphEdge> data;
		long myId;
        
		public JsonCreater()
		{
			mapThread = new Thread(buildMap);
		}
        
        /// <summary>
        /// Rewrites the map data only when timestamp.txt holds an id other than the one this
        /// instance last wrote, so a file unchanged since its last write is not regenerated. A
        /// missing or unreadable file gives -1, which always forces a rebuild.
        /// </summary>
        public void buildMap(BidirectionalGraph<GraphNode, GraphEdge> data)
        {

            long id;
            try
            {
                System.IO.StreamReader file = new System.IO.StreamReader("..\\\\..\\\\..\\\\Map\\\\src\\\\timestamp.txt");
                String timestamp = file.ReadLine();
                file.Close();
                id = Convert.ToInt64(timestamp);
            }
            catch (System.IO.IOException)
            {
                id = -1;
            }
            catch (FormatException)
            {
                id = -1;
            }
            catch (OverflowException)
            {
                id = -1;
            }
            Console.WriteLine("id   = " + id);
            Console.WriteLine("myId = " + myId);
            if (id != myId)
            {
                this.data = data;
                try
                {
                    // A Thread can only be started once; after the first run Start throws
                    // ThreadStateException, so a fresh thread is created for each later build.
                    mapThread.Start();
                }
                catch (ThreadStateException)
                {
                    mapThread = new Thread(buildMap);
                    mapThread.Start();
                }

                // Join makes the call synchronous, so the callers read data.json only after it has
                // been written.
                mapThread.Join();
            }
        }

		/// <summary>
		/// Builds a JSON-Object and saves it in a .json-file
		/// </summary>
		private void buildMap()
		{
			DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(JsonData));
			Array nodeArray = data.Vertices.ToArray();
			Array edgeArray = data.Edges.ToArray();
			JsonNode jsonNode;
			JsonEdge jsonEdge;
			List<JsonNode> nodeList = new List<JsonNode>();
			List<JsonEdge> edgeList = new List<JsonEdge>();
			foreach (GraphNode node in nodeArray)
			{
				jsonNode = new JsonNode();
				jsonNode.id = node.id;
				jsonNode.ip = node.ip;
				jsonNode.domain = node.mainDomain;
				jsonNode.locationX = node.location.x;
				jsonNode.locationY = node.location.y;
				if (node.country != null && node.country != "" && node.country.ToLower() != "reserved")
				{
					jsonNode.country = node.country;
				}
				else
				{
					jsonNode.country = "default";
				}
				jsonNode.frequency = node.overallFrequency;
				jsonNode.traffic = getTrafficString(node.overallTraffic);
				jsonNode.searchDepth = node.searchDepth;
				jsonNode.urls = new string[node.urls.Values.Count];
				node.urls.Values.CopyTo(jsonNode.urls, 0);
				nodeList.Add(jsonNode);
			}

			foreach (GraphEdge edge in edgeArray)
			{
				jsonEdge = new JsonEdge();
				jsonEdge.frequency = edge.frequency;
				jsonEdge.traffic = getTrafficString(edge.traffic);
				jsonEdge.sourceIp = edge.Source.ip;
				jsonEdge.targetIp = edge.Target.ip;
				// Edges refer to nodes by their index in nodeArray, which is also the order of
				// nodeList. A vertex missing from the array gives -1.
				jsonEdge.source = Array.IndexOf(nodeArray, edge.Source);
				jsonEdge.target = Array.IndexOf(nodeArray, edge.Target);
				edgeList.Add(jsonEdge);
			}

			JsonData map = new JsonData();
            myId = Controller.Controller.nextID();
			map.nodeList = nodeList;
			map.edgeList = edgeList;
			try
			{
                // write the new data
				using (MemoryStream json = new MemoryStream())
				{
					serializer.WriteObject(json, map);
					json.Flush();
					// Only the written bytes are taken, as the UTF-8 the serializer writes.
					string mapJSON = "var data = " + Encoding.UTF8.GetString(json.GetBuffer(), 0, (int)json.Length);
					using (StreamWriter writer = new StreamWriter("..\\\\..\\\\..\\\\Map\\\\src\\\\data.json"))
					{
						writer.Write(mapJSON);
						writer.Flush();
						writer.Dispose();
						writer.Close();
					}
					json.Flush();
					json.Dispose();
					json.Close();
				}
                // write the timestamp in a file, after data.json, so a failed write is tried again
                using (StreamWriter timeWriter = new StreamWriter("..\\\\..\\\\..\\\\Map\\\\src\\\\timestamp.txt"))
                {
                    timeWriter.WriteLine(myId.ToString());
                }
			}
			catch (IOException)
			{
				Log.notifyError("Could not write to data.json", System.Diagnostics.EventLogEntryType.Error, GetType().Name);
			}
		}

		/// <summary>
		/// Converts the traffic value in the right format to display on map
		/// </summary>
		/// <param name="traffic">serialized to "...Byte", "...KByte", "...MByte", "...GByte"</param>
		/// <returns>a string in the right format depending on traffic byte value</returns>
		private string getTrafficString(long traffic)
		{
			// Decimal units with integer division, e.g. 1,500,000 gives "1MByte" and 999 gives
			// "999Byte".
			if (traffic >= 1000000000)
			{
				return traffic / 1000000000 + "GByte";
			}
			{
				if (traffic >= 1000000)
				{
					return traffic / 1000000 + "MByte";
				}
				if (traffic >= 1000)
				{
					return traffic / 1000 + "KByte";
				}
				return traffic + "Byte";
			}
		}
		public void join()
		{
			if (mapThread.IsAlive)
			{
				mapThread.Join();
			}
		}
	}

	/// <summary>
	/// Logic for "MapFactory.xaml"
	/// </summary>
	public partial class MapFactory : UserControl
	{
		Uri mapAbsUri;
		WebBrowser mapBrowser;
		BidirectionalGraph<GraphNode, GraphEdge> data;
		JsonCreater jsonCreator;

		/// <summary>
		/// Constructor of MapFactory (is a UserControl)
		/// </summary>
		/// <param name="graph">BidirectionalGraph that contains nodes and edges</param>
		/// <param name="lines">true, if lines on map</param>
		/// <param name="clusters">true, if clusters on map</param>
		public MapFactory(BidirectionalGraph<GraphNode, GraphEdge> graph, bool lines, bool clusters)
		{
			// The field is always null in a constructor, so every MapFactory gets its own
			// JsonCreater and the timestamp check starts with myId 0.
			if (jsonCreator == null)
			{
				jsonCreator = new JsonCreater();
			}
            data = graph;
            // The JSON is written before the browser navigates, so the page loads the current
            // data.
            buildMap(data);
			InitializeComponent();
			linesCheckBox.IsChecked = lines;
			clustersCheckBox.IsChecked = clusters;
			mapAbsUri = getUri();
			mapBrowserGrid.Children.Clear();
			mapBrowser = new WebBrowser();
			mapBrowser.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
			mapBrowser.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
			mapBrowserGrid.Children.Add(mapBrowser);
			mapBrowser.Navigate(mapAbsUri);
            extBrowserButton.Content = this.FindResource("ExtBrowser");
		}

		private void buildMap(BidirectionalGraph<GraphNode, GraphEdge> graph)
		{
			jsonCreator.buildMap(graph);
		}
        
		/// <summary>
		/// Disposes WebBrowser and waits for the running map Thread
		/// </summary>
		internal void dispose()
		{
			if (mapBrowser != null)
			{
				mapBrowser.Dispose();
			}
			if (jsonCreator != null)
			{
				jsonCreator.join();
			}
		}

        private void extBrowserButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            jsonCreator.buildMap(data);
            mapAbsUri = getUri();
            System.Diagnostics.Process.Start(mapAbsUri.ToString());
        }

		/// <summary>
		/// Event fires if MapCheckbox changed -> rebuild the map
		/// </summary>
		private void mapCheckBox_Changed(System.Object sender, System.Windows.RoutedEventArgs e)
		{
			jsonCreator.buildMap(data);
			mapAbsUri = getUri();
			try
			{
				mapBrowser.Navigate(mapAbsUri);
			}
			catch (NullReferenceException)
			{
			}
		}

		/// <summary>
		/// Gets the Uri of the map page that matches the checkbox states, relative to the current directory
		/// </summary>
		/// <returns>Uri to mapBrowser</returns>
		private Uri getUri()
		{
			// The map pages are resolved relative to the working directory, not the executable, so
			// starting from another directory breaks the paths.
			Uri currentDirectoryUri = new Uri(System.IO.Directory.GetCurrentDirectory());
			Uri relativeUri = new Uri("..\\..\\Map\\maps.html", UriKind.Relative);
			try
			{
				// Both boxes checked keep the default maps.html; clusters only gives maps1, lines
				// only gives maps2, neither gives maps3.
				if (clustersCheckBox.IsChecked == true)
				{
					if (linesCheckBox.IsChecked == false)
					{
						relativeUri = new Uri("..\\..\\Map\\maps1.html", UriKind.Relative);
					}
				}
				else if (linesCheckBox.IsChecked == true)
				{
					relativeUri = new Uri("..\\..\\Map\\maps2.html", UriKind.Relative);
				}
				else
				{
					relativeUri = new Uri("..\\..\\Map\\maps3.html", UriKind.Relative);
				}
			}
			catch (NullReferenceException)
            {}
			return new Uri(currentDirectoryUri, relativeUri);
		}
	}
}
