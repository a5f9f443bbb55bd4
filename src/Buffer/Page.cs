using System;
using System.Collections.Generic;
using System.Linq;

namespace TrackBack.Buffer
{
    /// <summary>
    /// Contains data like url, search depth, id, the urls linked from this page and its image sources.
    /// </summary>
    public class Page
    {
        /// <summary>
        /// Both link lists start empty, not null, so filters can run on a new page.
        /// </summary>
        public Page(String specificUrl, int searchDepth, long id)
        {
            url = specificUrl;
            this.searchDepth = searchDepth;
            this.id = id;            
            tpcUrls = new List<string>();
            imgSources = new List<string>();
        }
            
        /// <summary>
        /// Holds the link targets (href); image sources are kept separately.
        /// </summary>
        public List<String> tpcUrls{get;set;}       
        
        public List<String> imgSources { get; set; }

        /// <summary>
        /// The id is fixed at construction; depth and url can still be changed.
        /// </summary>
        public long id { get; private set; }

        public int searchDepth { get; set; }

        public string url { get; set; }
    }
}
