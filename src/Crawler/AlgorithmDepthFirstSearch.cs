/*
 * Chooses the next page depth-first but goes back to the start pages first. While depth 0 has
 * pages, it takes the first one and resets the depth. Otherwise it tries one level deeper than
 * last time, then walks back up until some level has pages, and picks one of them at random. The
 * chosen page is removed from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrackBack.Buffer;
using TrackBack.Controller;

namespace TrackBack.Crawler
{
    class AlgorithmDepthFirstSearch : AbstractCrawlAlgorithm
    {
        public AlgorithmDepthFirstSearch(IPageList pagelist, int maxSearchDepth): base(pagelist, maxSearchDepth)
        {
        }

        public override Page next()
        {
            Page nextPage;
            List<Page> pages;

            Random rnd = new Random();

            pages = pagelist.getPages(0);
            if (pages.Count > 0)
            {
                currentSearchDepth = 0;
                nextPage = pages.ElementAt(0);
            }
            else
            {
                currentSearchDepth++;
                pages = pagelist.getPages(currentSearchDepth);
                // Example: the last depth was 2 and levels 3, 2 and 1 are empty, so the walk
                // reaches 0. Depth 0 was already found empty, so the exception is thrown there.
                while (pages.Count <= 0)
                {
                    if (currentSearchDepth <= 0)
                    {
                        throw new EmptyCollectionException();
                    }
                    currentSearchDepth--;
                    pages = pagelist.getPages(currentSearchDepth);
                }
                nextPage = pages.ElementAt(rnd.Next(0, pages.Count));
            }

            onCurrentSearchDepthChanged(currentSearchDepth);
            pagelist.removePage(nextPage);

            return nextPage;
        }
    }
}
