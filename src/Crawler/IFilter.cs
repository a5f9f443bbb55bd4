using System.Collections.Generic;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    /// <summary>
    /// A filter for URLs; filters are chained, each one running its previous filter first.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Returns the URLs of the given list that pass this filter.
        /// </summary>
        List<string> filter(List<string> urlsToFilter);

        /// <summary>
        /// Filters the links and the image sources of the given page.
        /// </summary>
        Page filter(Page page);
    }
}
