using TrackBack.Buffer;
using TrackBack.Controller;

namespace TrackBack.Analyzer
{
    public static class StaticAnalyzerFactory
    {
        /// <summary>
        /// Creates a new TrackBack.Analyzer this methode is useful to create a testEnvironment for the testclass.
        /// </summary>
        /// <param name="buffer">the buffer to enqueue the info; is likely to be null but used while UnitTest is used (standard - null).</param>
        /// <param name="controller">the controller to operate on (default - null).</param>
        /// <returns>new TrackBack.Analyzer with some default parameters (where set).</returns>
        public static Analyzer createAnalyzer(IBuffer buffer, IController controller)
        {
            // Wires the analyzer with its standard collaborators: an empty graph, local
            // geolocation, image-size traffic via HEAD requests, and DNS lookup.
            return new Analyzer(
                buffer,
                controller,
                new QuickGraph(),
                new FreeGeoIpLocalAdapter(),
                new ImgTraffic(),
                new Dns()
                );
        }
    }
}
