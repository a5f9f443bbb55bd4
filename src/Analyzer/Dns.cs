using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace TrackBack.Analyzer
{
    /// <summary>
    /// Domain information from a URL's host and the name service.
    /// </summary>
    public class Dns : IDomainInformation
    {
        /// <summary>
        /// The host's last two labels (www.google.de gives google.de); an IP address stays whole.
        /// </summary>
        public string getMainDomain(string url)
        {
            string host = getHost(url);
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                return host;
            }
            string[] labels = host.Split('.');
            if (labels.Length <= 2)
            {
                return host;
            }
            return labels[labels.Length - 2] + "." + labels[labels.Length - 1];
        }

        /// <summary>
        /// The first IPv4 address of the URL's host; throws if there is none.
        /// </summary>
        public string getIp(string url)
        {
            IPAddress[] addresses = System.Net.Dns.GetHostAddresses(getHost(url));
            IPAddress ipv4 = addresses.FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork);
            if (ipv4 == null)
            {
                throw new SocketException((int)SocketError.HostNotFound);
            }
            return ipv4.ToString();
        }

        /// <summary>
        /// The host of a URL, which may come without scheme (google.de).
        /// </summary>
        private string getHost(string url)
        {
            if (!url.Contains("://"))
            {
                url = "http://" + url;
            }
            return new Uri(url).Host.ToLowerInvariant();
        }
    }
}
