using System;
using System.IO;
using System.Net;
using System.Text;

namespace Landeria.CommonLib.Net
{
    /// <summary>
    /// HTTP downloads through HttpWebRequest/WebClient (the default proxy settings apply).
    /// The instance members share the cookie container mCC.
    /// </summary>
    public class Download
    {
        protected static Download _Instance = new Download();
        public static Download Instance
        {
            get { return _Instance; }
        }

        public CookieContainer mCC { get; set; }

        public Download()
        {
            mCC = new CookieContainer();
        }

        protected HttpWebRequest createRequest(string url, string referer, int timeoutMs)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = mCC;
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 6.1)";
            if (!String.IsNullOrEmpty(referer))
            {
                request.Referer = referer;
            }
            if (timeoutMs > 0)
            {
                request.Timeout = timeoutMs;
                request.ReadWriteTimeout = timeoutMs;
            }
            return request;
        }

        protected static string readResponse(HttpWebRequest request, Encoding encoding)
        {
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding ?? Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Downloads url to filename with the cookies in mCC; false on any error.
        /// </summary>
        public bool Download2File4Cookie(string url, string filename)
        {
            try
            {
                HttpWebRequest request = createRequest(url, "", 0);
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (FileStream file = new FileStream(filename, FileMode.Create))
                {
                    stream.CopyTo(file);
                }
                return true;
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return false;
            }
        }

        /// <summary>
        /// Downloads url to filename without cookies; false on any error. The file is written only
        /// once the whole reply is in, so a failed download leaves an existing file as it was.
        /// </summary>
        public static bool Download2File(string url, string filename)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    byte[] data = client.DownloadData(url);
                    System.IO.File.WriteAllBytes(filename, data);
                }
                return true;
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return false;
            }
        }

        /// <summary>
        /// GET with the cookies in mCC; "" on any error.
        /// </summary>
        public string getStringDataFromUrl(string url, string referer, Encoding encoding, int timeoutMs)
        {
            try
            {
                return readResponse(createRequest(url, referer, timeoutMs), encoding);
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return "";
            }
        }

        /// <summary>
        /// POST postData (encoded with encoding) with the cookies in mCC; an empty contentType
        /// means a form post. "" on any error.
        /// </summary>
        public string postToUrl(string url, string postData, string referer, string contentType, Encoding encoding, int timeoutMs)
        {
            try
            {
                HttpWebRequest request = createRequest(url, referer, timeoutMs);
                request.Method = "POST";
                request.ContentType = String.IsNullOrEmpty(contentType) ? "application/x-www-form-urlencoded" : contentType;
                byte[] data = (encoding ?? Encoding.UTF8).GetBytes(postData ?? "");
                request.ContentLength = data.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                return readResponse(request, encoding);
            }
            catch (Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return "";
            }
        }
    }
}
