using System;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// The number of pages analyzed so far.
    /// </summary>
    public class CountAnalyzedPagesEventArgs : EventArgs
    {
        public int countAnalyzedPages { get; private set; }

        public CountAnalyzedPagesEventArgs(int countAnalyzedPages)
        {
            this.countAnalyzedPages = countAnalyzedPages;
        }
    }
}
