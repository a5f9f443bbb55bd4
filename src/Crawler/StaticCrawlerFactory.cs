/*
 * Builds the crawler's parts from user choices. createFilter chains filter decorators in the order
 * given, starting from FilterLegalUrl and always wrapping the result in FilterContentSeen; each
 * enum name must match a class in the IFilter namespace. createPageList picks the start list by
 * source, and createCrawlAlgorithm picks the traversal, with random walk as the default.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TrackBack.Crawler
{
    static class StaticCrawlerFactory
    {        
        public static IFilter createFilter(List<EnumFilter> filters, String regex, List<EnumBlacklist> blacklists)
        {
            IFilter filter = new FilterLegalUrl();

            // With no filter list, only the legal-url check and the content-seen filter apply.
            if(filters == null){
                return new FilterContentSeen(filter);
            }

            Type type;        
            // Each new filter wraps the previous one, so [FilterRegex, FilterMainDomain] gives
            // ContentSeen(MainDomain(Regex(LegalUrl))). Because a decorator calls its predecessor
            // first, LegalUrl runs first.
            foreach(EnumFilter filterEnum in filters)
            {
                type = Type.GetType(typeof(IFilter).Namespace + "." + filterEnum.ToString(), false);

                if (type == null)
                {
                    throw new InvalidOperationException(filterEnum.ToString() + " is not a known Filter type");
                }

                if (!typeof(IFilter).IsAssignableFrom(type))
                {                   
                    throw new InvalidOperationException(type.Name + " has nothing to do with IFilter");
                }

                // The enum value picks the constructor arguments: the regex text for FilterRegex,
                // the blacklists for FilterBlacklist, and only the previous filter otherwise.
                // CreateInstance throws if no constructor matches.
                switch (filterEnum)
                {
                    case EnumFilter.FilterRegex:
                        filter = (IFilter)Activator.CreateInstance(type, new object[]{filter,regex});
                        break;

                    case EnumFilter.FilterBlacklist:
                        filter = (IFilter)Activator.CreateInstance(type, new object[] { filter, blacklists });                        
                        break;

                    case EnumFilter.FilterMainDomain:
                        filter = (IFilter)Activator.CreateInstance(type, new object[] { filter });
                        break;

                    default:
                        filter = (IFilter)Activator.CreateInstance(type, new object[] { filter });
                        break;
                }                
            }
            return new FilterContentSeen(filter);
        }
        
        public static IPageList createPageList(EnumStartFrom listEnum, EnumAlexaCountry alexaCountryEnum, EnumAlexaCategory alexaCategoryEnum, IFilter filter, List<String> urls, int urlAmount)
        {
            switch (listEnum)
            {
                case EnumStartFrom.Urls:
                    return new FromUrlsPageList(urls,filter);
                case EnumStartFrom.Alexa:
                    // A specific country takes precedence over a category; the unrestricted list
                    // is used only with Global and All.
                    if (alexaCountryEnum != EnumAlexaCountry.Global)
                    {
                        return new FromAlexaPageList(urlAmount, filter, alexaCountryEnum);
                    }
                    else if (alexaCategoryEnum != EnumAlexaCategory.All)
                    {
                        return new FromAlexaPageList(urlAmount, filter, alexaCategoryEnum);
                    }
                    else
                    {
                        return new FromAlexaPageList(urlAmount, filter);
                    }
                default:
                    // Any other source is treated as a browser name and resolved by reflection in
                    // FromBrowserHistoryPageList.
                    return new FromBrowserHistoryPageList(listEnum, filter, urlAmount);
            }            
        }

        public static ICrawlAlgorithm createCrawlAlgorithm(EnumCrawlAlgorithm algorithm, IPageList pageList, int maxSearchDepth)
        {
            ICrawlAlgorithm crawl;
            switch (algorithm)
            {
                case EnumCrawlAlgorithm.BreadthFirstSearch:
                    crawl = new AlgorithmBreadthFirstSearch(pageList, maxSearchDepth);
                    break;
                case EnumCrawlAlgorithm.DepthFirstSearch:
                    crawl = new AlgorithmDepthFirstSearch(pageList, maxSearchDepth);
                    break;
                // Any other value gets AlgorithmRandomWalk, which takes no maximum depth.
                default:
                    crawl = new AlgorithmRandomWalk(pageList);
                    break;
            }
            return crawl;
        }
    }
}
