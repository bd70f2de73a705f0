/*
 * Pulls anchor links out of HTML text into a Hashtable keyed by each link's href, keeping the
 * anchor's inner text as its name.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using Obremex.Download.Model.Spider;


namespace Obremex.Download.BLL {
    public class HtmlTools {

        /// <summary>
        /// 获得文章的外部链接列表
        /// </summary>
        /// <param name="content"></param>
        /// <returns></returns>
        public static Hashtable getHtmlLinks(string content) {
            Hashtable linkHt = new Hashtable( );
           
            // Case-insensitive and single-line. Only anchors with an href match. The url group
            // stops at a double quote, whitespace or '>'. The text group is the inner content up
            // to </a>, provided no other <a or </a> starts inside it.
            string sPattern_A ="(?is)<a(?:(?!href=).)*href=(['\"]?)(?<url>[^\"\\s>]*)\\1[^>]*>(?<text>(?:(?!</?a\\b).)*)</a>";
            Regex re_a = new Regex(sPattern_A, RegexOptions.Compiled);
            for (Match m = re_a.Match(content); m.Success; m = m.NextMatch( )) {
                HtmlLink hLink = new HtmlLink( );
                hLink.Name = m.Groups["text"].Value;
                hLink.URL = m.Groups["url"].Value;
                if (!string.IsNullOrEmpty(hLink.URL)) {
                    // Contains is case-sensitive and matches anywhere, so "page.html#top" or any
                    // href with "javascript" in it is dropped.
                    if (!hLink.URL.Contains("#") 
                        &&!hLink.URL.Contains("javascript") ) {
                         // When the same href appears twice, the first anchor's text is kept.
                         if (!linkHt.ContainsKey(hLink.URL)) {
                            linkHt.Add(hLink.URL, hLink);
                        }
                    }
                }

            }
            return linkHt;
            
        }
    }

}
