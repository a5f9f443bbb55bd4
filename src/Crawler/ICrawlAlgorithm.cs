using System;
using System.Collections.Generic;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    /// <summary>
    /// Chooses the next page to crawl from a page list and takes the links found on it.
    /// </summary>
    public interface ICrawlAlgorithm
    {
        /// <summary>
        /// Takes the next page out of the page list; throws EmptyCollectionException when none
        /// is left.
        /// </summary>
        Page next();

        void addNewLinks(List<string> urls);
    }

    public abstract class AbstractCrawlAlgorithm : ICrawlAlgorithm
    {
        public abstract Page next();

        protected IPageList pagelist;

        protected int currentSearchDepth;
        private int maxSearchDepth; // definiert die maximale Suchtiefe, wenn ein Bereich nicht mehr gesucht werden soll

        public event currentSearchDepthChangedEventHandler currentSearchDepthChanged;
        public delegate void currentSearchDepthChangedEventHandler(Object sender, CurrentSearchDepthChangedEventArgs e);

        public AbstractCrawlAlgorithm(IPageList pagelist, int maxSearchDepth)
        {
            this.pagelist = pagelist;
            currentSearchDepth = 0;
            // A negative limit means no limit and becomes Int32.MaxValue; the upper check always
            // holds for an int.
            this.maxSearchDepth = (0 <= maxSearchDepth && maxSearchDepth <= Int32.MaxValue) ? maxSearchDepth : Int32.MaxValue;
        }

        public AbstractCrawlAlgorithm(IPageList pagelist) : this(pagelist, Int32.MaxValue)
        {
        }

        public void addNewLinks(List<string> urls)
        {
            if (urls == null)
            {
                throw new ArgumentNullException("newly added urls are null");
            }
            foreach (string elem in urls)
            {
                // At the maximum depth new links are dropped silently, as are null or empty
                // entries; each kept link is placed one level below the current page.
                if (elem != null && !elem.Equals(@"") && this.currentSearchDepth < this.maxSearchDepth)
                {
                    pagelist.addPage(elem, currentSearchDepth + 1);
                }
            }
        }

        protected void onCurrentSearchDepthChanged(int searchDepth)
        {
            // Copying the handler first keeps it from turning null between the check and the call
            // if the last subscriber leaves.
            currentSearchDepthChangedEventHandler handler = this.currentSearchDepthChanged;
            if (handler != null)
            {
                handler(this, new CurrentSearchDepthChangedEventArgs(searchDepth));
            }
        }

    }

    public class CurrentSearchDepthChangedEventArgs
    {
        public int currentSearchDepth { get; set; }

        public CurrentSearchDepthChangedEventArgs(Int32 currentSearchDepth)
        {
            this.currentSearchDepth = currentSearchDepth;
        }
    }
}
