/*
 * Picks the next page to crawl. Any depth-0 page comes first; otherwise a uniformly random page is
 * taken from the whole list. The chosen page is removed from the list and its depth is reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    public class AlgorithmRandomWalk : AbstractCrawlAlgorithm
    {        
        public AlgorithmRandomWalk(IPageList pageList) :
            base(pageList)
        {
        }

        public override Page next()
        {
            Page page = null;
            List<Page> list = pagelist.getPages(0);

            //nimm eine Seite der tiefe 0
            if (list.Count > 0)
            {
                page = list.ElementAt(0);
            }
            else //Es gibt keine mehr, nimm eine zufällige aus der PageList
            {
                list = pagelist.getPages();
                if (list.Count <= 0)
                {
                    // Neither depth 0 nor the whole list has a page, so there is nothing left to
                    // crawl.
                    throw new EmptyCollectionException();
                }

                // Next(0, Count) returns an index from 0 to Count-1, for example 0 to 4 for five
                // pages.
                Random random = new Random();
                
                page = list.ElementAt(random.Next(0,list.Count));
               
            }
            pagelist.removePage(page);

            currentSearchDepth = page.searchDepth;

            onCurrentSearchDepthChanged(currentSearchDepth);

            return page; 
        }
    }
}
