using System.Collections.Generic;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// The store of the analyzed nodes and edges (QuickGraph implements it).
    /// </summary>
    public interface IDataStructure
    {
        /// <summary>
        /// Returns a structure with just the specified domains and their direct neighbours.
        /// </summary>
        IDataStructure getPartialDatastructure(List<string> mainDomains);

        /// <summary>
        /// As above; with ignoreZeroTraffic, neighbours without traffic are left out.
        /// </summary>
        IDataStructure getPartialDatastructure(List<string> mainDomains, bool ignoreZeroTraffic);

        /// <summary>
        /// Reads a data file into the analyzer's data and domain lists.
        /// </summary>
        IDataStructure import(string filePath, Analyzer analyzer);

        /// <summary>
        /// Writes the analyzer's domain lists and this structure into a data file.
        /// </summary>
        void export(string filePath, Analyzer analyzer);

        /// <summary>
        /// Adds a node; a node of a known IP is merged and the reference points at the stored one.
        /// </summary>
        bool add(ref GraphNode node);

        /// <summary>
        /// Adds an edge; a known source/target pair is merged.
        /// </summary>
        void add(ref GraphEdge edge);

        int getCount();

        GraphNode getDataByDomain(string mainDomain);

        GraphNode getDataById(int id);

        GraphNode getDataByIp(string ip);
    }
}
