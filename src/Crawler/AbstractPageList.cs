/*
 * Keeps crawl pages in a list in insertion order, checking each address and depth and giving every
 * new page an ID from Controller.Controller.nextID(). Addresses are not checked for duplicates, so
 * the same URL added twice becomes two pages with different IDs.
 */
using System;
using System.Collections.Generic;
using TrackBack.Buffer;
using TrackBack.Controller;

namespace TrackBack.Crawler
{
    class AbstractPageList : IPageList
    {
        protected List<Page> pageList = new List<Page>();

        public AbstractPageList(IFilter filter)
        {
        }

        public void addPage(string url, int searchDepth)
        {
            //Die Konvention ist, das searchDepthProperty der Seite zu setzen bevor die Seite zur pageList hinzugefuegt wird.
            if (url == null || url.Equals(""))
            {
                // An empty string is rejected with the same exception as null.
                throw new ArgumentNullException();
            }
            if (searchDepth < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            pageList.Add(new Page(url, searchDepth, Controller.Controller.nextID()));
        }

        public void addPages(List<string> urls, int searchDepth)
        {
            // If an address partway through is invalid, this throws after the earlier addresses
            // have already been added.
            foreach (string elem in urls)
            {
                this.addPage(elem, searchDepth);
            }
        }

        public void removePage(Page page)
        {
            if (page == null)
            {
                throw new ArgumentNullException();
            }
            // A page that is not in the list is ignored, since List.Remove only returns false.
            pageList.Remove(page);
        }

        public int getPageCount()
        {
            return pageList.Count;
        }

        public List<Page> getPages(Int32 searchDepth)
        {
            if (searchDepth < 0)
            {
                throw new ArgumentOutOfRangeException();
            }
            // FindAll returns a new list holding the same Page objects that pageList holds.
            return pageList.FindAll(page => page.searchDepth == searchDepth);
        }
        public List<Page> getPages()
        {
            // This is a shallow copy: callers may add or remove entries without touching pageList,
            // but they share the Page objects.
            return new List<Page>(pageList);
        }
    }
}
