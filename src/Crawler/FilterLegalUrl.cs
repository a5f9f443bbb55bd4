/*
 * Reduces link lists to absolute web URLs. Each entry has its anchor cut and must then start with
 * a known scheme, match the URL regex in full, not look like a file, and parse as an absolute URI
 * with a non-empty authority. Whether a path ends in a file is judged against a whitelist of
 * extensions that the constructor reads from a text file. If that file is missing, construction
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;
using TrackBack.Controller;
using TrackBack.Buffer;

namespace TrackBack.Crawler
{
    public class FilterLegalUrl : IFilter
    {
        private const String LEGAL_URL_REGEX = @"((http|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+]*[\w\-\@?^=%&amp;/~\+#])?)";
        private const String FILE_TYPE_PATH = @"..\..\Blacklist\FileTypeWhitelist.txt";
        
        private Regex regex;
        List<String> legalExtensions = new List<String>();
        
        public FilterLegalUrl()
        {
            // A match may take at most one second. A longer one throws RegexMatchTimeoutException,
            // which isCorrectUrl turns into a rejection.
            regex = new Regex(LEGAL_URL_REGEX,RegexOptions.None,new TimeSpan(0,0,0,1));
            parseExtFilesList(FILE_TYPE_PATH);
        }

        /// <summary>
        /// Replaces both lists on the given page and returns the same object. A null list throws
        /// ArgumentNullException.
        /// </summary>
        public Page filter(Page page)
        {
            page.tpcUrls = filter(page.tpcUrls);
            page.imgSources = filter(page.imgSources);
            return page;
        }
        
        /// <summary>
        /// Keeps only absolute http and https URLs, with their anchors cut, that match the whole
        /// regex and are no files; relative links are dropped.
        /// </summary>
        public List<String> filter(List<String> listToFilter)
        {
            if (listToFilter == null)
            {
                throw new ArgumentNullException("given list of urls is null");
            }

            List<String> legalUrls = new List<String>();            

            foreach (String url in listToFilter)
            {            
                string urlWithoutAnchor = cutAnchor(url);

                if (urlWithoutAnchor == null || url.Length == 0)
                {
                    continue;
                }

                if (isCorrectUrl(urlWithoutAnchor))
                {
                    Uri uri ;
                    if(Uri.TryCreate(urlWithoutAnchor,UriKind.Absolute,out uri) && uri.Authority != "")
                    {
                        legalUrls.Add(urlWithoutAnchor);
                    }
                    else
                    {
                        Debug.WriteLine(url + " ist keine gültige Url");
                    }
                }
            }
            return legalUrls;
        }

        /**
         * protocol://[user:password@]hostname[:port]][/]
         * must end with extension (e.g cz,ca,it,de,dk ...)
         * 
         * @return True iff url is legal, otherwise false
         */
        private bool isCorrectUrl(String url) 
        {
            if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("ftp://"))
            {
                return false;
            }
            try
            {
                if (regex.Match(url).Value == url)
                {
                    if (!isFile(url))
                    {
                        return true;
                    }
                }
            }
            catch (RegexMatchTimeoutException)
            {
                Log.notifyError("Regex Timeout, The url took to long to be checked: " + url, EventLogEntryType.Information, this.GetType().Name);
            }
            return false;
        }


        private bool isFile(string url)
        {
            bool isFile = true;

            if ((url.LastIndexOf("/") > 7) && url.LastIndexOf("/") != (url.Length - 1)) //Is there a better way to find out if it is a file?
            {
                int urlLength = url.Length;
                string endOfUrl = url.Substring(urlLength - 6); //should find out if there is a point before the ending of the url

                if (endOfUrl.Contains("."))
                {
                    foreach (string fileExtension in legalExtensions)
                    {
                        // Extensions match as substrings, so an entry "htm" also accepts the
                        // ending "e.html".
                        if (endOfUrl.Contains(fileExtension))
                        {
                            isFile = false;
                            break;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return isFile;
        }
       
        /**
         * cut anchors from url
         */
        private String cutAnchor(String url)
        {
            if (url.Contains("#"))
            {
                url = url.Substring(0, url.IndexOf("#"));
            }
            return url;
        }

        private string addScheme(string url)
        {          
            if (!url.StartsWith("http://") && !url.StartsWith("https://") && !url.StartsWith("ftp://"))
            {
                url = "http://" + url;
            }
            return url;
        }

        /*
         * reads the file type whitelist and adds its entries to legalExtensions
         */
        private void parseExtFilesList(String filePath)
        {           
            if (!File.Exists(filePath))
            {
                Log.notifyError("File does not exist: "+filePath,EventLogEntryType.Error,this.GetType().Name);
                throw new NotSupportedException("txt.-File for filetypewhitelist does not exist");
            }
            FileStream fileStream = new FileStream(filePath, FileMode.Open);
            StreamReader reader = new StreamReader(fileStream);
            while (reader.Peek() != -1)
            {
                String line = reader.ReadLine();

                line = line.Trim(new char[] { ' ', '\n' });
                String[] filetypes = line.Split(new char[] { '\n' });
                foreach (String filetype in filetypes)
                {
                    String extension = filetype.Trim(new char[] { ' ', '\n' });
                    // A blank line would match every ending with a dot, so it is skipped.
                    if (extension != "")
                    {
                        legalExtensions.Add(extension);
                    }
                }
            }
            reader.Close();
        }
    }
}
