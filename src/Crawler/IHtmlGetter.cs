using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    /// <summary>
    /// Loads a page and fills in its links and image sources.
    /// </summary>
    public interface IHtmlGetter
    {
        Page fillPage(Page page);

        void stop();
    }
}
