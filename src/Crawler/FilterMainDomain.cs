using System;
using System.Collections.Generic;
using System.Linq;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    /// <summary>
    /// This class provides the filter mechanism based on Main domains.
    /// </summary>
    /// <seealso cref="TrackBack.Crawler.AbstractFilterDecorator" />
    class FilterMainDomain : AbstractFilterDecorator
    {
        /// <summary>
        /// List of allready seen MainDomains.
        /// </summary>
        private List<String> seenMainDomains;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilterMainDomain" /> class.
        /// </summary>
        /// <param name="prevFilter">
        /// Previous filter.
        /// </param>
        public FilterMainDomain(IFilter prevFilter)
            : base(prevFilter)
        {
            // The list of seen domains lives as long as this filter instance, so a domain is
            // passed on at most once across all pages.
            this.seenMainDomains = new List<String>();
        }

        /// <summary>
        /// Filters the specified list to filter.
        /// </summary>
        /// <param name="listToFilter">
        /// List of urls to filter.
        /// </param>
        /// <returns>
        /// Filtered list of urls.
        /// </returns>
        public override List<string> filter(List<string> listToFilter)
        {
            // The previous filter runs first; this filter only reduces its result.
            List<string> toCrawl = prevFilter.filter(listToFilter);
            List<string> filteredUrls = new List<string>();


            foreach (string url in toCrawl)
            {
                string mainDomainUrl = trimToCrawlableMainDomain(url);
                // List.Contains is a linear search, so each page costs time in proportion to the
                // number of domains already seen.
                if (!seenMainDomains.Contains(mainDomainUrl))
                {
                    seenMainDomains.Add(mainDomainUrl);
                    filteredUrls.Add(mainDomainUrl);
                }
            }
            return filteredUrls;
        }

        /// <summary>
        /// Trims to crawlable main domain.
        /// </summary>
        /// <param name="url">
        /// URL to trim.
        /// </param>
        /// <returns>
        /// Trimmed URL.
        /// </returns>
        private string trimToCrawlableMainDomain(String url)
        {
            // A relative or malformed URL makes the Uri constructor throw, which aborts filtering
            // the whole list.
            String mainDomainUrl = new Uri(url, UriKind.Absolute).Host;
            // Host never contains a scheme, so the prefix is always added.
            if (!mainDomainUrl.StartsWith("http://"))
            {
                mainDomainUrl = "http://" + mainDomainUrl;
            }
            return mainDomainUrl;
        }
    }
}
