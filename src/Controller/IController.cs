using System.Collections.Generic;
using TrackBack.Analyzer;
using TrackBack.View;

namespace TrackBack.Controller
{
    /// <summary>
    /// The controller interface, used by the view and the analyzer.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Starts the analysing and crawling process.
        /// </summary>
        void start(Startparameter startParam);

        /// <summary>
        /// Stops the analysing and crawling process.
        /// </summary>
        void stop();

        /// <summary>
        /// Stops the analysing and crawling process and shuts down the application.
        /// </summary>
        void exit();

        /// <summary>
        /// Exports the current data to a file.
        /// </summary>
        void export(string filePath);

        /// <summary>
        /// Imports data from a file.
        /// </summary>
        void import(string filePath);

        /// <summary>
        /// Returns the given nodes and their direct neighbours.
        /// </summary>
        IDataStructure getDatastructure(List<string> urls);

        /// <summary>
        /// Returns the given nodes and their direct neighbours, optionally ignoring edges with 0 traffic.
        /// </summary>
        IDataStructure getDatastructure(List<string> urls, bool ignoreZeroTraffic);

        /// <summary>
        /// Returns the first generation mainDomains.
        /// </summary>
        List<string> getInitialAnalyzedDomains();

        /// <summary>
        /// Returns all analyzed mainDomains but the first generation ones.
        /// </summary>
        List<string> getFurtherAnalyzedDomains();

        /// <summary>
        /// Updates all data bases used.
        /// </summary>
        void updateDb();
    }
}
