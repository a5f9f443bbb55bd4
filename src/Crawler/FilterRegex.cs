/*
 * Decorates a previous filter. Of the urls it returns, only those the regex matches in full are
 * kept, and a url whose match times out is logged and dropped.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Diagnostics;
using TrackBack.Controller;

namespace TrackBack.Crawler
{
    public class FilterRegex : AbstractFilterDecorator
    {
        private Regex regex;

        //BSP: ^(http)s?:\/\/(\w+\.)+\w+$
        public FilterRegex(IFilter prevFilter, String regex) :
            base(prevFilter) 
        {
            // TimeSpan(0,0,0,1) is one second; a longer match throws RegexMatchTimeoutException.
            this.regex = new Regex(regex, RegexOptions.None,new TimeSpan(0,0,0,1)); //convert string to regex
        }

        public override List<String> filter(List<String> listToFilter)
        {
            bool filterIn;
            List<string> filteredList = prevFilter.filter(listToFilter);
            List<string> resultList =new List<string>();
            foreach ( String s in filteredList)
            {
                try
                {
                    // Match returns the leftmost match, and comparing its Value with s keeps a url
                    // only if that match covers all of it. With the regex "a", the url "ab"
                    // matches only "a" and is dropped.
                    filterIn = (regex.Match(s).Value == s);                
                }
                catch(RegexMatchTimeoutException)
                {
                    Log.notifyError("Regex Timeout, The url took to long to be checked: " + s, EventLogEntryType.Warning, this.GetType().Name);
                    filterIn = false;
                }
                if (filterIn)
                {
                    resultList.Add(s);
                }
            }
            return resultList;
        }
    }
}
