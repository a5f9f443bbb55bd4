using System.Collections.Generic;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// Analyzes the crawled pages into a data structure.
    /// </summary>
    public interface IAnalyzer
    {
        /// <summary>
        /// Consumes the buffer's pages until the crawl has ended.
        /// </summary>
        void analyze();

        void export(string filePath);

        void import(string filePath);

        IDataStructure getPartialDatastructure(List<string> mainDomains);

        IDataStructure getPartialDatastructure(List<string> mainDomains, bool ignoreZeroTraffic);
    }
}
