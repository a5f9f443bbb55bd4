using TrackBack.Controller;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Forms;
using WebBrowser = System.Windows.Forms.WebBrowser;
using MessageBox = System.Windows.Forms.MessageBox;

namespace TrackBack.Crawler
{
    /// <summary>
    /// Page list that gets started with URLs from the global Alexa top sites, a country top sites, or a category top sites.<para/>
    /// Up to 500 URLs can be collected.
    /// </summary>
    class FromAlexaPageList : AbstractPageList
    {
        public FromAlexaPageList(IFilter filter) : this(50, filter) { }


        public FromAlexaPageList(int max, IFilter filter) : this(Properties.Settings.Default.TopSitesUrl + "global;",    "",      max, filter) { }


        public FromAlexaPageList(int max, IFilter filter, EnumAlexaCategory categoryEnum) : this(
            Properties.Settings.Default.TopSitesUrl + "category;",  "/Top/" + categoryEnum, max, filter) { }


        /// <summary>
        /// The suffix is the part of the enum name before its first underscore, so a value named
        /// A_B gives "/A".
        /// </summary>
        public FromAlexaPageList(int max, IFilter filter, EnumAlexaCountry countryEnum) : this(Properties.Settings.Default.TopSitesUrl + "countries;", "/" + countryEnum.ToString().Split('_').First(), max, filter) { }


        public FromAlexaPageList(string urlStart, string urlEnd, int max, IFilter filter) : base(filter)
        {
            try
            {
                // Counts below 1 fall back to 50, not to 1, and counts above 500 are capped at
                // 500.
                if (max < 1) max = 50;
                if (max > 500) max = 500;

                List<String> urlsFromAlexa = new List<string>();
                WebBrowser browser = new System.Windows.Forms.WebBrowser();
                System.Windows.Forms.HtmlDocument doc = null;
                List<HtmlElement> elements = new List<HtmlElement>();


                //alexa shows 25 on each page, have to loop until max is fullfilled.
                //max 500 (Pages 1-20) with each 25
                for (int pageNr = 0; pageNr <= (max - 1) / 25; pageNr++)
                {
                    string urlToExtract = urlStart + pageNr.ToString() + urlEnd;
                    browser.Navigate(urlToExtract);
                    // Pumping the message loop lets the browser finish loading on this thread;
                    // without DoEvents the ready state would never reach Complete.
                    while (browser.ReadyState != System.Windows.Forms.WebBrowserReadyState.Complete)
                         Application.DoEvents();
                    doc = browser.Document;
                    if (doc != null)
                    {
                        // If a page has fewer than the needed matches, elements[i] throws
                        // ArgumentOutOfRangeException and no URLs are added at all.
                        elements = getElementsByClass(doc, "desc-container");

                        //Each page 25 top sites. ( -1 until n << max)
                        for (int i = 0; i < 25 && pageNr * 25 + i < max; i++)
                        {
                            HtmlElement e = elements[i];

                            // The entry's first grandchild must hold the bare domain as its inner
                            // HTML.
                            String url = e.FirstChild.FirstChild.InnerHtml;
                            urlsFromAlexa.Add("http://www." + url);
                        }
                    }
                    //reset browser version after 25 requests to avoid conflicts
                    browser.Dispose();
                    browser = new System.Windows.Forms.WebBrowser();

                }
                browser.Dispose();

                urlsFromAlexa = filter.filter(urlsFromAlexa);
                addPages(urlsFromAlexa, 0);
            }
            catch(ArgumentOutOfRangeException){
                Log.notifyError("Could not get information from alexa.com", EventLogEntryType.Error, "FromAlexaPageList");
                MessageBox.Show("Could not get information from Alexa");
            }
        }

        /// <summary>
        /// Elements what have a specific class
        /// </summary>
        private List<HtmlElement> getElementsByClass(HtmlDocument doc, string className)
        { 
            // Walks every element of the document and keeps those whose class attribute equals
            // className exactly, so an element carrying several classes does not match.
            List<HtmlElement> elements = new List<HtmlElement>();

            foreach (HtmlElement element in doc.All)
            {
                if (element.GetAttribute("className") == className)
                {
                    elements.Add(element);
                }
            }
            return elements;
        }

    }
}
