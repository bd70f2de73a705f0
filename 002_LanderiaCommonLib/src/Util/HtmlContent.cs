/*
 * Builds HTML table markup as strings: row start and end tags, and cells whose value is converted
 * with Convert.ToString and wrapped between item tags. A null or empty CSS class leaves out the
 * class attribute.
 */
using System;
using System.Web;

namespace Landeria.CommonLib.Util
{
    public class HtmlContent
    {
        /// <summary>
        /// Get row begin tag 
        /// 
        /// @param cssClass
        /// @return
        /// </summary>
        public static String GetRowBeginTag(String cssClass)
        {
            if (String.IsNullOrEmpty(cssClass))
            {
                // Row tags end with CRLF so that each row starts on its own line, while cell tags
                // add no line break.
                return "<tr>\r\n";
            }
            else
            {
                return String.Format("<tr class=\"{0}\">\r\n", cssClass);
            }
        }

        public static String GetRowEndTag()
        {
            return "</tr>\r\n";
        }

        public static String GetItemBeginTag(String cssClass)
        {
            if (String.IsNullOrEmpty(cssClass))
            {
                return "<td>";
            }
            else
            {
                return String.Format("<td class=\"{0}\">", cssClass);
            }
        }

        public static String GetItemEndTag()
        {
            return "</td>";
        }

        /// <summary>
        /// Get item tag (no css)
        /// 
        /// @param itemValue
        /// @return
        /// </summary>
        public static String GetItemTag<T>(T itemValue)
        {
            // An empty class passed to GetItemBeginTag gives a bare cell, so GetItemTag(5) yields
            // <td>5</td>.
            return String.Format("{0}{1}{2}", GetItemBeginTag(""), Convert.ToString(itemValue), GetItemEndTag());
        }

        /// <summary>
        /// Get item tag by css
        /// 
        /// @param itemValue
        /// @param cssClass
        /// @return
        /// </summary>
        public static String GetItemTagByCSS<T>(T itemValue, String cssClass)
        {
            // For example, GetItemTagByCSS("x", "num") yields <td class="num">x</td>.
            return String.Format("{0}{1}{2}", GetItemBeginTag(cssClass), Convert.ToString(itemValue), GetItemEndTag());
        }
    }
}
