using TrackBack.Analyzer;

namespace TrackBack.View
{
    /// <summary>
    /// Observer of the analyzer's count of analyzed pages.
    /// </summary>
    public interface IAnalyzedPageUpdater
    {
        void updateDisplay(object sender, CountAnalyzedPagesEventArgs e);
    }
}
