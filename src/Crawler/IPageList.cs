using System.Collections.Generic;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    /// <summary>
    /// The pages waiting to be crawled, each with its search depth.
    /// </summary>
    public interface IPageList
    {
        void addPage(string url, int searchDepth);

        void addPages(List<string> urls, int searchDepth);

        void removePage(Page page);

        int getPageCount();

        /// <summary>
        /// Returns the pages of the given search depth.
        /// </summary>
        List<Page> getPages(int searchDepth);

        List<Page> getPages();
    }
}
