/*
 * Builds table row and cell markup and pulls data out of fetched HTML pages. The cell helpers
 * format their value through Convert.ToString, so decimals and dates get its default formats.
 * removeHtmlCode reduces markup to plain text, getHtmlLinks collects anchor targets, and
 * getHtmlContent re-decodes raw page bytes using the charset that the page declares in its head.
 */
using System;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Collections;
using System.Text;

namespace Landeria.CommonLib.Util
{
    public class HtmlHelper
    {
        public static string GetRowBeginTag(string cssClass)
        {
            if (string.IsNullOrEmpty(cssClass))
            {
                // Row tags end in CRLF so that generated rows sit on separate lines; cell tags add
                // no line break.
                return "<tr>\r\n";
            }
            else
            {
                return String.Format("<tr class=\"{0}\">\r\n", cssClass);
            }
        }

        public static string GetRowEndTag()
        {
            return "</tr>\r\n";
        }

        public static string GetItemBeginTag(string cssClass)
        {
            if (string.IsNullOrEmpty(cssClass))
            {
                return "<td>";
            }
            else
            {
                return String.Format("<td class=\"{0}\">", cssClass);
            }
        }

        public static string GetItemEndTag()
        {
            return "</td>";
        }

        public static string GetItemTag<T>(T itemValue)
        {
            return String.Format("{0}{1}{2}", GetItemBeginTag(""), Convert.ToString<T>(itemValue), GetItemEndTag());
        }

        public static string GetItemTagByCSS<T>(T itemValue, String cssClass)
        {
            return  String.Format("{0}{1}{2}", GetItemBeginTag(cssClass), Convert.ToString<T>(itemValue), GetItemEndTag()); 
        }

        //众多HTML露欠,Regex解决:除去HTML标记,
        public static string removeHtmlCode(string content)
        {
            // Without RegexOptions.Singleline, '.' stops at line breaks, so this pass removes only
            // script elements that start and end on the same line.
            content = System.Text.RegularExpressions.Regex.Replace(content, "<script[^>]*?>.*?</script>", "", RegexOptions.IgnoreCase);
            // Removes every remaining tag: a '<', at least one character, then anything up to the
            // next '>'.
            content = System.Text.RegularExpressions.Regex.Replace(content, "<(.[^>]*)>", "", RegexOptions.IgnoreCase);
            // Deletes a line break together with the whitespace after it, which joins indented
            // lines onto the line before.
            content = System.Text.RegularExpressions.Regex.Replace(content, "([\\r\\n])[\\s]+", "", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "-->", "", RegexOptions.IgnoreCase);
            // Any comment opener that survived tag removal is cut off together with the rest of
            // its line.
            content = System.Text.RegularExpressions.Regex.Replace(content, "<!--.*", "", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(quot|#34);", "\"", RegexOptions.IgnoreCase);
            // &amp; is decoded before &lt; and &gt;, so "&amp;lt;" becomes "&lt;" and then "<".
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(amp|#38);", "&", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(lt|#60);", "<", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(gt|#62);", ">", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(nbsp|#160);", " ", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(iexcl|#161);", "\xa1", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(cent|#162);", "\xa2", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(pound|#163);", "\xa3", RegexOptions.IgnoreCase);
            content = System.Text.RegularExpressions.Regex.Replace(content, "&(copy|#169);", "\xa9", RegexOptions.IgnoreCase);
            // Numeric entities not decoded above, such as &#8212;, are dropped.
            content = System.Text.RegularExpressions.Regex.Replace(content, "&#(\\d+);", "", RegexOptions.IgnoreCase);
            // Matches "&mdash" with or without its semicolon.
            content = System.Text.RegularExpressions.Regex.Replace(content, "&mdash;?", "\u2014");
            // Any angle brackets left over, including those just decoded from &lt; and &gt;, are
            // removed here.
            content = content.Replace("<", "");
            content = content.Replace(">", "");
            content = content.Replace("\r\n", "");
            return content;
        }

        //获取链接（link）和文字内容（text）
        public static Hashtable getHtmlLinks(string content)
        {
            Hashtable ht = new Hashtable();

            // (?is) makes matching case-insensitive and lets '.' cross lines. Group 1 captures an
            // optional opening quote that \1 must repeat, url stops at a quote, whitespace or '>',
            // and text takes everything up to </a> that is not another anchor tag.
            string pattern = @"(?is)<a(?:(?!href=).)*href=(['\""]?)(?<url>[^\""\s>]*)\1[^>]*>(?<text>(?:(?!</?a\b).)*)</a>";
            Regex reg = new Regex(pattern, RegexOptions.Compiled);

            for (Match m = reg.Match(content); m.Success; m = m.NextMatch())
            {
                string strText = m.Groups["text"].Value;
                string strLink = m.Groups["url"].Value;

                // Links containing '#' or "javascript" (case-sensitive) are skipped, and for a
                // repeated URL the first text wins, e.g. <a href='/x'>Home</a> adds "/x" mapped to
                // "Home". The Hashtable keeps no page order.
                if (!string.IsNullOrEmpty(strLink) && !strLink.Contains("#") && !strLink.Contains("javascript"))
                {
                    if (!ht.ContainsKey(strLink))
                    {
                        ht.Add(strLink, strText);
                    }
                }
            }

            return ht;
        }

        /// <summary>   
        /// 对HTML网页抓下来的数据 处理 乱码(关键是竟然它能智能知道byte 是什么转换的) ,需要判定页面的编码,那么首先要抓出来页面的编码
        /// </summary>  
        /// <param   name="data">HTML网页抓下来的数据是抓取下来的html的字节数</param>   
        /// <returns>有些网页用的是个 gb2312  或者 GBK 返回的格式</returns>    
        public static string getHtmlContent(byte[] data)
        {
            // This first decode with Encoding.Default is used only to find the charset declared in
            // the head.
            String strContent = System.Text.Encoding.Default.GetString(data);

            string strHead = StringHelper.getBlockContent(strContent, "<head>", "</head>");

            Match matHtmlEncode = Regex.Match(strHead, @"<meta([^<]*)charset=([^<]*)[""']", RegexOptions.Multiline | RegexOptions.IgnoreCase);
            // The greedy [^<]* runs to the last quote before the next '<', e.g. <meta
            // charset="utf-8"> captures "utf-8 with its leading quote, which the cleanup below
            // strips. With no match, utf-8 is assumed.
            string strCodeType = matHtmlEncode.Success && matHtmlEncode.Groups.Count > 2 ? matHtmlEncode.Groups[2].Value : "utf-8";

            string[] arrcodeType = strCodeType.Split(' ');
            // A capture holding several space-separated words is narrowed to the first word
            // mentioning gbk, gb2312 or utf-8; if none does, the whole capture is kept and only
            // cleaned.
            if (arrcodeType.Length > 1)
            {
                foreach (string value in arrcodeType)
                {
                    if (value.ToLower().Contains("gbk") || value.ToLower().Contains("gb2312") || value.ToLower().Contains("utf-8"))
                    {
                        strCodeType = value;
                        break;
                    }
                }
            }

            strCodeType = strCodeType.Replace("=", "");
            strCodeType = strCodeType.Replace("\r", "");
            strCodeType = strCodeType.Replace("\n", "");
            strCodeType = strCodeType.Replace("\"", "");
            strCodeType = strCodeType.Replace("'", "");
            strCodeType = strCodeType.Replace("/", "");
            // After cleanup the name is lowercase with no quotes, slashes, '=' or whitespace.
            // Encoding.GetEncoding throws for a name it does not know, and that exception reaches
            // the caller.
            strCodeType = strCodeType.Replace(" ", "").ToLower();

            
            return System.Text.Encoding.GetEncoding(strCodeType).GetString(data);
        }
    }
}
