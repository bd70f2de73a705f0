/*
 * Fetches a page as text with a plain WebClient, sending no cookies and at most a Referer header.
 * The bytes are decoded with the given encoding, or by HtmlHelper.getHtmlContent when none is
 * given.
 */
using System.Text;
using Landeria.CommonLib.Util;

namespace Obremex.CommonLib.Net
{
    public class WebRequestHelper
    {
        /// <summary>
        /// Shorthand with no referer, leaving the encoding to HtmlHelper.
        /// </summary>
        public static string getStringDataFromUrl(string url)
        {
            return getStringDataFromUrl(url, "", null);
        }

        /// <summary>
        /// GET without cookies; a null encoding is taken from the page (HtmlHelper.getHtmlContent).
        /// "" on any error.
        /// </summary>
        public static string getStringDataFromUrl(string url, string referer, Encoding encoding)
        {
            try
            {
                using (System.Net.WebClient client = new System.Net.WebClient())
                {
                    if (!string.IsNullOrEmpty(referer))
                    {
                        client.Headers[System.Net.HttpRequestHeader.Referer] = referer;
                    }
                    // The body is read as raw bytes so that the decoding choice is made here and
                    // not by WebClient.
                    byte[] data = client.DownloadData(url);
                    return encoding == null ? HtmlHelper.getHtmlContent(data) : encoding.GetString(data);
                }
            }
            catch (System.Exception ex)
            {
                Landeria.CommonLib.Common.Log.OutputException(ex);
                return "";
            }
        }
    }
}
