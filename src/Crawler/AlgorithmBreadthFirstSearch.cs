/*
 * Chooses the next page to crawl level by level from the shared page list, staying at the current
 * search depth until that depth has no pages left. Pages at depth 0 come out in list order and
 * deeper ones at random. Each chosen page is removed, so it is never handed out twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TrackBack.Buffer;
using TrackBack.Controller;

namespace TrackBack.Crawler
{
    class AlgorithmBreadthFirstSearch : AbstractCrawlAlgorithm
    {
        public AlgorithmBreadthFirstSearch(IPageList pageList, int maxSearchDepth): base(pageList, maxSearchDepth)
        {
        }

        public override Page next()
        {
            Page nextPage;
            List<Page> pages;

            pages = pagelist.getPages(currentSearchDepth);
            Random rnd = new Random();

            if (pages.Count <= 0)
            {
                currentSearchDepth++;
                onCurrentSearchDepthChanged(currentSearchDepth);
                pages = pagelist.getPages(currentSearchDepth);
            }

            // Only one further level is tried. If it is empty too, the crawl ends here, and the
            // depth stays raised.
            if (pages.Count <= 0)
            {
                throw new EmptyCollectionException();
            }

            if (currentSearchDepth == 0)
            {
                nextPage = pages.ElementAt(0);
            }
            else
            {
                nextPage = pages.ElementAt(rnd.Next(0, pages.Count));
            }
            pagelist.removePage(nextPage);

            return nextPage;
        }
    }
}
