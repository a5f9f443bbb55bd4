// Replacement for the top-sites web pages that TrackBack's FromAlexaPageList reads: that site no
// longer serves them. Serves /topsites/global;N, /topsites/countries;N/CC and
// /topsites/category;N/Top/Name on 127.0.0.1, 25 sites a page, from domains.txt beside the program.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace Alexa
{
    /// <summary>
    /// A small HTTP server for the top-sites pages. Usage: mono alexa.exe [port] (default 8095).
    /// </summary>
    class Program
    {
        const int SITES_PER_PAGE = 25;

        /// <summary>
        /// The 0-based page number and, for a country or a category, its name.
        /// </summary>
        static readonly Regex pagePattern = new Regex(@"^/topsites/(global;(?<page>\d{1,4})"
            + @"|countries;(?<page>\d{1,4})/(?<name>[^/]+)|category;(?<page>\d{1,4})/Top/(?<name>[^/]+))$");

        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8095;
            string[] domains = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "domains.txt"))
                .Select(line => line.Trim()).Where(line => line.Length > 0).ToArray();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/topsites/");
            listener.Start();
            Console.WriteLine("Serving top sites on http://127.0.0.1:" + port + "/topsites/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string page = getPage(Uri.UnescapeDataString(context.Request.Url.AbsolutePath), domains);
                context.Response.StatusCode = page == null ? 404 : 200;
                context.Response.ContentType = "text/html; charset=utf-8";
                byte[] body = Encoding.UTF8.GetBytes(page ?? "<html><body>Not found</body></html>");
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        /// <summary>
        /// The page's 25 sites, taken in file order from page * 25 on, cycling through the list.
        /// A country or category starts at its own offset, derived from its name.
        /// </summary>
        static string getPage(string path, string[] domains)
        {
            Match match = pagePattern.Match(path);
            if (!match.Success)
            {
                return null;
            }
            int offset = match.Groups["name"].Value.ToUpperInvariant().Sum(c => (int)c);
            int first = offset + int.Parse(match.Groups["page"].Value) * SITES_PER_PAGE;

            StringBuilder html = new StringBuilder("<html><head><title>Top sites</title></head><body>\n");
            for (int i = 0; i < SITES_PER_PAGE; i++)
            {
                string domain = WebUtility.HtmlEncode(domains[(first + i) % domains.Length]);
                html.Append("<div class=\"desc-container\"><p><a href=\"http://www.").Append(domain).Append("\">")
                    .Append(domain).Append("</a></p></div>\n");
            }
            return html.Append("</body></html>").ToString();
        }
    }
}
