using System;

namespace TrackBack.View
{
    /// <summary>
    /// Observer of the analyzer's modelFinished event.
    /// </summary>
    public interface IModelFinishedUpdater
    {
        void updateModelFinished(object sender, EventArgs e);
    }
}
