using System;
using System.Collections.Generic;
using System.Linq;
using UrlHistoryLibrary;

namespace TrackBack.Crawler
{
    class HistoryInternetExplorer : IBrowserHistory
    {     
        /// <summary>
        /// A field, so a second getHistory call on the same instance appends to the earlier
        /// results.
        /// </summary>
        List<String> browserHistory = new List<String>();

        public List<String> getHistory(int howMany)
        {
            int count = 0;
            UrlHistoryWrapperClass historyInternetExplorer = new UrlHistoryWrapperClass();
            UrlHistoryWrapperClass.STATURLEnumerator enumerator = historyInternetExplorer.GetEnumerator();            
                        
            // count rises only for kept urls, so skipped file urls don't use up the quota; a
            // howMany of 0 or less returns nothing new.
            while(enumerator.MoveNext() && count < howMany)
            {                
                String url = enumerator.Current.URL;
                if (!url.Contains("file:///"))
                {
                    url = url.Replace('\'', ' ');
                    count++;
                    browserHistory.Add(url);                    
                }                
            }
            return browserHistory;
        }
    }
}
