using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace TrackBack.Crawler
{
    class FilterLegalUrl : AbstractFilterDecorator
    {
        public FilterLegalUrl()
            : base()
        {
        }

        /// <summary>
        /// Keeps only strings that parse as absolute URIs, replaced by their normalized form;
        /// relative links are dropped.
        /// </summary>
        public override List<string> filter(List<string> listToFilter)
        {
            List<string> allLegalUrls = new List<string>();

            foreach (string url in listToFilter)
            {
                Uri legalUrl;
                if (Uri.TryCreate(url, UriKind.Absolute, out legalUrl))
                {
                    allLegalUrls.Add(legalUrl.ToString());
                }
                else
                {
                    Debug.WriteLine(url.ToString() + " ist keine gültige Url");
                }
            }
            return allLegalUrls;
        }
    }
}
