namespace TrackBack.Buffer
{
    /// <summary>
    /// The buffer between the crawler, which produces pages, and the analyzer, which consumes them.
    /// </summary>
    public interface IBuffer
    {
        /// <summary>
        /// Takes the next page from the buffer.
        /// </summary>
        Page consume();

        /// <summary>
        /// Puts a page into the buffer.
        /// </summary>
        void produce(Page page);

        /// <summary>
        /// True when the buffer holds no page.
        /// </summary>
        bool isEmpty();

        /// <summary>
        /// True when no more pages will be added.
        /// </summary>
        bool locked();
    }
}
