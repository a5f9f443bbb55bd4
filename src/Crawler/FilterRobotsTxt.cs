using RobotsTxt;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace TrackBack.Crawler
{
    class FilterRobotsTxt : AbstractFilterDecorator
    {
        /// <summary>
        /// Replaced on every filter call and filled by all parallel workers of that call.
        /// </summary>
        private ConcurrentQueue<string> filteredUrlsQueue;
        /// <summary>
        /// Keyed by Uri.Authority, so example.com and example.com:8080 are cached separately.
        /// </summary>
        private ConcurrentDictionary<string, Robots> robotsDictionary = new ConcurrentDictionary<string, Robots>();

        public FilterRobotsTxt(IFilter filter)
            : base(filter)
        {        
        }

        public override List<string> filter(List<string> urlsToFilter)
        {
            List<string> filteredList = prevFilter.filter(urlsToFilter);

            filteredUrlsQueue = new ConcurrentQueue<string>();

            // Each url is checked independently; only allowed urls reach the queue.
            Parallel.ForEach(filteredList, (url) =>
            {
                filterSingleUrl(url);
            });

            return filteredUrlsQueue.ToList();
        }

        private void filterSingleUrl(string url)
        {
            Robots robot;
            // A url that is not absolute makes new Uri throw, and Parallel.ForEach passes that on
            // wrapped in an AggregateException.
            Uri uri = new Uri(url);
            if (robotsDictionary.ContainsKey(uri.Authority))
            {
                 robot = robotsDictionary[uri.Authority];
            }
            else
            {
                 robot = getRobots(uri.Authority,true);
                 // Two threads can both miss and fetch the same host; TryAdd keeps the first
                 // result and ignores the second.
                 robotsDictionary.TryAdd(uri.Authority, robot);
            }

            if (robot.IsPathAllowed("Trackback", url))
            {
                filteredUrlsQueue.Enqueue(url);
            }
            else
            {
                Controller.Log.notifyError(@"http://" + uri.Authority + @"/robots.txt does not allow crawling of the url: " + url, System.Diagnostics.EventLogEntryType.Information, this.GetType().Name);
            }
        }

        private Robots getRobots(string mainUrl, bool firstTry)
        {
            string robotsUrl = redirect(@"http://" + mainUrl + @"/" + @"robots.txt");

            var request = WebRequest.CreateHttp(robotsUrl);
            // Redirects were already followed by redirect; error status codes such as 404 make
            // GetResponse throw WebException.
            request.AllowAutoRedirect = false;

            // This default is returned when reading fails and no retry applies.
            Robots robots = new Robots("");

            try
            {
                String robotsContent = "";
                using (var response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.ASCII))
                {
                    //Read the Robots.txt Content
                    String line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line != "")
                        {
                            // Blank lines are skipped and each kept line is prefixed with a
                            // newline, so "a", "", "b" become NewLine+"a"+NewLine+"b".
                            robotsContent += Environment.NewLine + line;
                        }
                    }
                }

                robots = Robots.Load(robotsContent);

                if (firstTry && (!mainUrl.StartsWith("www.")))
                {
                    if (!robots.IsAnyPathDisallowed || robotsContent=="")
                    {
                        return getRobots("www." + mainUrl,false);
                    }
                }
            }
            catch (WebException)
            {
                Controller.Log.notifyError(@"WebException when trying to get content from the url: " + robotsUrl, System.Diagnostics.EventLogEntryType.Information, this.GetType().Name);
                // A failed download from the bare host gets the same single www retry.
                if (firstTry && (!mainUrl.StartsWith("www.")))
                {
                   return getRobots("www." + mainUrl,false);                    
                }
            }
            catch (IOException)
            {
                // Read errors are only logged, and the default Robots is returned without a retry.
                Controller.Log.notifyError(@"IOException when trying to read the url: " + robotsUrl, System.Diagnostics.EventLogEntryType.Information, this.GetType().Name);
            }
            return robots;
        }

        /// <summary>
        /// Follows Location headers one request at a time and returns the last robots.txt address
        /// reached.
        /// </summary>
        private string redirect(string robotsUrl)
        {
            string newRobotsUrl = "";

            // Non-empty, so the loop runs at least once.
            var currentHeaderResponse = "redirect";

            // Ends when the last response had no Location, or when no new address was adopted in
            // the last pass. After an exception, robotsUrl is unchanged, so that check ends the
            // loop as well.
            while (!string.IsNullOrWhiteSpace(currentHeaderResponse) && (newRobotsUrl != robotsUrl))
            {
                newRobotsUrl = robotsUrl;

                try
                {
                    var request = WebRequest.CreateHttp(robotsUrl);
                    request.AllowAutoRedirect = false;

                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        currentHeaderResponse = response.GetResponseHeader("Location");
                        // Lowercased for the suffix test, so an adopted address is lowercased too,
                        // path included.
                        currentHeaderResponse = currentHeaderResponse.Trim().ToLower();

                        // Only targets ending in robots.txt are adopted; any other target leaves
                        // robotsUrl unchanged and ends the loop.
                        if (currentHeaderResponse.EndsWith("robots.txt"))
                        {
                            if (Uri.IsWellFormedUriString(currentHeaderResponse, System.UriKind.Absolute))
                            {
                                robotsUrl = currentHeaderResponse;
                            }
                            else
                            {
                                Uri uri = new Uri(robotsUrl);
                                currentHeaderResponse = uri.Authority + currentHeaderResponse;
                                if (!currentHeaderResponse.StartsWith("http://"))
                                {
                                    currentHeaderResponse = "http://" + currentHeaderResponse;
                                }
                                if (Uri.IsWellFormedUriString(currentHeaderResponse, System.UriKind.Absolute))
                                {
                                    robotsUrl = currentHeaderResponse;
                                }
                            }
                        }
                    }
                }
                catch (UriFormatException)
                {
                    Controller.Log.notifyError(@"UriFormatException with the url: " + robotsUrl, System.Diagnostics.EventLogEntryType.Information, this.GetType().Name);
                }
                catch (WebException)
                {
                    Controller.Log.notifyError(@"WebException when trying to get redirect from: " + robotsUrl, System.Diagnostics.EventLogEntryType.Information, this.GetType().Name);
                }

            }
            return robotsUrl;
        }
    }
}
