/*
 * Decorates another filter so that a URL passes only the first time it is seen, across all calls
 * for the life of this object. A URL repeated within one list passes once.
 */
using System.Collections.Generic;

namespace TrackBack.Crawler
{
    public class FilterContentSeen : AbstractFilterDecorator
    {
        private List<string> seenLinks;

        public FilterContentSeen(IFilter prevFilter)
            : base(prevFilter)
        {
            seenLinks = new List<string>();
        }

        public override List<string> filter(List<string> listToFilter)
        {
            List<string> updatedListToFilter = prevFilter.filter(listToFilter);
            List<string> filteredUrls = new List<string>();

            foreach (string url in updatedListToFilter)
            {
                // The lookup scans the whole seen list, so its cost grows with every URL ever
                // passed.
                if (seenLinks.Contains(url) != true)
                {
                    seenLinks.Add(url);
                    filteredUrls.Add(url);
                }
            }
            return filteredUrls;
        }
    }
}
