using System;
using System.Collections.Generic;

namespace TrackBack.Crawler
{
    /// <summary>
    /// This class provides the AbstractFilterDecorator.
    /// </summary>
    public abstract class AbstractFilterDecorator : IFilter
    {
        /// <summary>
        /// The prev filter.
        /// </summary>
        protected IFilter prevFilter;

        /// <summary>
        /// Filters a list of given URLs. This method has to be implemented by a specific filter.
        /// </summary>
        /// <param name="urlsToFilter">
        /// The list of URLs to be filtered.
        /// </param>
        /// <returns>
        /// The List of filtered URLS.
        /// </returns>
        public abstract List<string> filter(List<string> urlsToFilter);

        /// <summary>
        /// Initializes a new instance of the AbstractFilterDecorator class.
        /// </summary>
        /// <param name="prevFilter">
        /// The prev filter.
        /// </param>
        public AbstractFilterDecorator(IFilter prevFilter)
        {
            this.prevFilter = prevFilter;
        }

        /// <summary>
        /// Filters a given Page.
        /// </summary>
        /// <param name="page">
        /// The Page to be filtered.
        /// </param>
        /// <returns>
        /// The filtered Page.
        /// </returns>
        public TrackBack.Buffer.Page filter(TrackBack.Buffer.Page page)
        {
            // The same filter runs on links and on image sources. A stateful filter, such as one
            // that remembers domains, shares its state across both lists.
            page.tpcUrls = filter(page.tpcUrls);
            page.imgSources = filter(page.imgSources);
            return page;
        }
    }
}
