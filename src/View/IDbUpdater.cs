using TrackBack.Analyzer;

namespace TrackBack.View
{
    /// <summary>
    /// Observer of the data base update status.
    /// </summary>
    public interface IDbUpdater
    {
        void updateDbDisplay(object sender, DbStatusEventArgs e);
    }
}
