/*
 * Decorates another filter with a domain blacklist. The earlier filter runs first, then any URL
 * that contains a listed domain is dropped. The list is read once in the constructor, from one
 * text file per chosen category, and kept in memory for the life of the filter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TrackBack.Controller;

namespace TrackBack.Crawler
{
    public class FilterBlacklist : AbstractFilterDecorator
    {
        private const string BLACKLIST_DIRECTORY_PATH = @"..\..\Blacklist\";

        private List<string> blacklistCategories;
        private List<string> forbiddenDomains = new List<string>();

        public FilterBlacklist(IFilter prevFilter, List<EnumBlacklist> blacklists) : base(prevFilter)
        {
            blacklistCategories = new List<string>();


            foreach (EnumBlacklist e in blacklists)
            {
                // Enum names become lower-case file names. A value named Abc is read from
                // ..\..\Blacklist\abc.txt, resolved against the working directory.
                blacklistCategories.Add(e.ToString().ToLower());
            }

            prepareFilter();
        }

        /// <summary>
        /// filters given content by blacklist criteria
        /// </summary>
        /// <param name="listToFilter"> Domain-Urls to filter</param>
        /// <returns>filtered List of Urls</returns>
        public override List<string> filter(List<string> listToFilter)
        {
            List<string> filteredUrls = prevFilter.filter(listToFilter);

            List<string> filteredUrlByFilter = new List<string>();

            bool acceptUrl;

            foreach (string url in filteredUrls)
            {
                acceptUrl = true;
                foreach (string domain in forbiddenDomains)
                {
                    if (url.Contains(domain) == true)
                    {
                        acceptUrl = false;
                        break;
                    }
                }
                if (acceptUrl)
                {
                    filteredUrlByFilter.Add(url);
                }
            }
            return filteredUrlByFilter;
        }

        /// <summary>
        /// Preprared Filter-Datastructure to speed up filtering
        /// </summary>
        private void prepareFilter()
        {
            string blacklistPath;

            foreach (string category in blacklistCategories)
            {
                blacklistPath = BLACKLIST_DIRECTORY_PATH + category + ".txt";

                parseBlacklist(blacklistPath);
            }
        }

        /// <summary>
        /// parse a blacklist from given file and save into
        /// data structure
        /// </summary>
        /// <param name="filePath">path to blacklist</param>
        private void parseBlacklist(string filePath)
        {
            // A missing file for any chosen category is logged and then aborts construction with
            // NotSupportedException.
            if (File.Exists(filePath) == false)
            {
                Log.notifyError("File does not exist: " + filePath, System.Diagnostics.EventLogEntryType.Error, GetType().Name);
                throw new NotSupportedException
                    ("txt.-File for blacklist does not exist.");
            }

            FileStream file = new FileStream(filePath, FileMode.Open);
            StreamReader streamReader = new StreamReader(file);
            while (streamReader.Peek() != -1)
            {
                String allDomainsInLine = streamReader.ReadLine();
                // ReadLine has already removed the line ending, so each line gives at most one
                // entry. Spaces are trimmed, blank lines are skipped, and entries repeated across
                // files are kept twice.
                allDomainsInLine = allDomainsInLine.Trim(new Char[] {' ', '\n'});
                string[] domains = allDomainsInLine.Split('\n');

                foreach (string domain in domains)
                {
                    string trimmedDomain = domain.Trim(new Char[] { ' ', '\n' });
                    if (trimmedDomain.Length > 0)
                    {
                        forbiddenDomains.Add(trimmedDomain);
                    }
                }
            }
            streamReader.Close();
        }
    }
}
