namespace TrackBack.Analyzer
{
    /// <summary>
    /// Base of the analyzer's data objects: each gets a unique id.
    /// </summary>
    public abstract class AbstractData
    {
        public long id { get; set; }

        /// <summary>
        /// Takes the next id of the program.
        /// </summary>
        public AbstractData()
        {
            this.id = Controller.Controller.nextID();
        }
    }
}
