/*
 * Seeds a page list with the given start urls, filtered, all at depth 0.
 */
using System.Collections.Generic;

namespace TrackBack.Crawler
{
    class FromUrlsPageList : AbstractPageList
    {
        public FromUrlsPageList(List<string> startUrls, IFilter filter) : 
            base(filter)
        {
            addPages(filter.filter(startUrls), 0);
        }
    }
}
