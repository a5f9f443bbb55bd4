using System;
using System.Net;
using TrackBack.Controller;

namespace TrackBack.Analyzer
{
    public class ImgTraffic : ITraffic
    {
        /// <summary>
        /// Calculate image's size in bytes.
        /// </summary>
        /// <param name="url">
        /// url of image to calculate size.
        /// </param>
        /// <returns>
        /// size of image in bytes.
        /// 0 if size could not be determined.
        /// </returns>
        public long calcTraffic(string url)
        {
            long contentLength = 0;
            try
            {
                WebRequest req = WebRequest.Create(url);
                // A HEAD request asks only for the headers, so the size is read from Content-Length
                // without downloading the image.
                req.Method = "HEAD";
                using (WebResponse resp = req.GetResponse())
                {
                    contentLength = resp.ContentLength;
                }
            }
            catch (Exception ex)
            {
                // Network failures and addresses that cannot be asked for are logged and the size
                // stays 0, so a failing URL counts as zero traffic rather than stopping the analysis.
                Log.notifyError("Error during network access in order to determine img traffic of" + url + ": "+ ex.Message,
                    System.Diagnostics.EventLogEntryType.Warning,
                    this.GetType().Name);
            }
            // ContentLength is -1 when the server sends no length; that is clamped to 0.
            if (contentLength < 0)
            {
                contentLength = 0;
            }
            return contentLength;
        }
    }
}
