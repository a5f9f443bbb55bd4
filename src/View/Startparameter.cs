/*
 * Plain container of crawl settings: the constructor copies each argument into the property of the
 * same name and does no checking.
 */
using System;
using System.Collections.Generic;
using TrackBack.Crawler;

namespace TrackBack.View
{
    public class Startparameter
    {
        public EnumCrawlAlgorithm crawlAlgorithm { get; set; }
        public List<EnumFilter> filters { get; set; }
        public String filterRegex { get; set; }
        public Int32 maxAnalyzedSites { get; set; }
        public Int32 maxSearchDepth { get; set; }
        public EnumStartFrom startFrom { get; set; }
        public List<String> startUrls { get; set; }
        public EnumAlexaCategory alexaCategory { get; set; }
        public EnumAlexaCountry alexaCountry { get; set; }
        public List<EnumBlacklist> blacklists { get; set; }
        public Int32 urlAmount { get; set; }
        /// <summary>
        /// Not set by the constructor, so it stays null until it is assigned afterwards.
        /// </summary>
        public Crawler.ExtendedWebbrowser.ExtWebBrowser webBrowser { get; set; }

        /// <summary>
        /// The argument order differs from the property order, because urlAmount comes right after
        /// startUrls here.
        /// </summary>
        public Startparameter(EnumCrawlAlgorithm crawlAlgorithm, List<EnumFilter> filters, String filterRegex, Int32 maxAnalyzedSites
            , Int32 maxSearchDepth, EnumStartFrom startFrom, List<String> startUrls, Int32 urlAmount, EnumAlexaCategory alexaCategory
            , EnumAlexaCountry alexaCountry, List<EnumBlacklist> blacklists)
        {
            this.crawlAlgorithm = crawlAlgorithm;
            // The lists are stored by reference, so later changes to the caller's lists show
            // through these properties.
            this.filters = filters;
            this.filterRegex = filterRegex;
            this.maxAnalyzedSites = maxAnalyzedSites;
            this.maxSearchDepth = maxSearchDepth;
            this.startFrom = startFrom;
            this.startUrls = startUrls;
            this.urlAmount = urlAmount;
            this.alexaCategory = alexaCategory;
            this.alexaCountry = alexaCountry;
            this.blacklists = blacklists;
        }
    }
}
