/*
 * Seeds a page list from a browser's history. The enum value names a class in the IBrowserHistory
 * namespace, which is created by reflection and asked for up to browserImportAmount urls. Those
 * urls are filtered and added at depth 0.
 */
using System;
using System.Collections.Generic;

namespace TrackBack.Crawler
{
    class FromBrowserHistoryPageList : AbstractPageList
    {
        List<string> urls;
        IBrowserHistory browserHistory;


        public FromBrowserHistoryPageList(EnumStartFrom browser, IFilter filter, int browserImportAmount) : 
            base(filter)
        {
            // Without an assembly name, Type.GetType searches only the calling assembly and the
            // core library; with false it returns null instead of throwing.
            Type browserType = Type.GetType(typeof(IBrowserHistory).Namespace + "." + browser.ToString(), false);

            if (browserType == null)
            {
                throw new InvalidOperationException(browser.ToString() + " is not a known StartFrom type");
            }

            if (!typeof(IBrowserHistory).IsAssignableFrom(browserType))
            {
                throw new InvalidOperationException(browserType.Name + " has nothing to do with IBrowserHistory");
            }

            browserHistory = (IBrowserHistory)Activator.CreateInstance(browserType);
            urls = browserHistory.getHistory(browserImportAmount);

            urls = filter.filter(urls);
            foreach(var url in urls)
            {
                addPage(url, 0);
            }           
        }

    }
}
