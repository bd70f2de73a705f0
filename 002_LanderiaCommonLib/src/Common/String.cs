/*
 * Static string helpers: an empty check, a numeric pattern match, doubling single quotes, blanking
 * input that contains listed SQL words or symbols, cutting text with an ellipsis, stripping HTML
 * down to text, swapping "<br>" with line breaks, and turning values into text. Most helpers are
 * static. HtmlEncode, HtmlDecode, DBDecode and InputCheckForSQL are instance methods, reached
 * through the single lazily created Instance. No helper keeps state between calls, so they can be
 * called in any order.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace Landeria.CommonLib.Common
{
    public sealed class String
    {
        /// <summary>
        /// Holds the single instance; the explicit static constructor keeps the runtime from
        /// running the field initializer early, so the String object is created on the first read
        /// of Instance.
        /// </summary>
        private class Nested
        {
            static Nested() { }
            internal static readonly String instance = new String();
        }

        /// <summary>
        /// With a private constructor, Instance is the only way to get an object for the instance
        /// methods.
        /// </summary>
        private String() { }

        public static String Instance
        {
            get
            {
                return Nested.instance;
            }
        }

        /// <summary>
        /// 判断字符串是否为空或NULL
        /// </summary>
        public static bool isEmpty(string strInput)
        {
            // Only null and the zero-length string count as empty; "  " returns false.
            if (strInput == null)
                return true;
            if (strInput == "")
                return true;

            return false;
        }

        /// <summary>
        /// 判断字符串是否数字为Unicode字符.
        /// </summary>
        public static bool IsNumeric(string value)
        {
            // At least one digit, before or after the point: "", "+", "." and "-." do not match; a
            // null value throws.
            return Regex.IsMatch(value, @"^[+-]?(\d+[.]?\d*|[.]\d+)$");
        }

        /// <summary>
        /// 编码html字符串。
        /// 用以样式美观等。
        /// </summary>
        /// <param name="strBuffer"></param>
        public string HtmlEncode(string strBuffer)
        {
            // Each literal lowercase "<br>" becomes the platform line break, since Replace is
            // case-sensitive: "<BR>" and "<br/>" stay as they are. A null buffer throws.
            strBuffer = strBuffer.Replace("<br>", Environment.NewLine);

            return strBuffer;
        }

        /// <summary>
        /// 解码html字符串。
        /// 用以样式美观等。
        /// </summary>
        /// <param name="strBuffer"></param>
        public string HtmlDecode(string strBuffer)
        {
            // Each Environment.NewLine sequence becomes "<br>"; on Windows "a\r\nb" gives
            // "a<br>b", while a lone "\n" is kept.
            strBuffer = strBuffer.Replace(Environment.NewLine, "<br>");

            return strBuffer;
        }

        /// <summary>
        /// 编码数据库字符串。
        /// 用以入库等。
        /// </summary>
        /// <param name="strBuffer"></param>
        public static string DBEncode(string strBuffer)
        {
            // Doubles every single quote, the way a quote is written inside an SQL string literal:
            // "O'Neil" becomes "O''Neil".
            strBuffer = strBuffer.Replace("'", "''");

            return strBuffer;
        }

        /// <summary>
        /// 解码数据库字符串
        /// 用以编辑等。
        /// </summary>
        /// <param name="strBuffer"></param>
        public string DBDecode(string strBuffer)
        {
            return strBuffer;
        }

        public string InputCheckForSQL(string strBuffer)
        {
            // Quotes are doubled first, but the doubled text still contains "'", the first entry
            // of the list below, so any input that had a quote is blanked: "it's" returns "".
            strBuffer = strBuffer.Replace("'", "''");
            // Entries are separated by '|' and none of them is empty, so each split part is either
            // a word or a symbol.
            string strForbidden = "'|;|and|exec|insert|select|delete|update|count|*|%|chr|mid|master|truncate|char|declare";
            string[] forbidden;
            forbidden = strForbidden.Split('|');
            int i, index;
            for (i = 0; i <= forbidden.GetUpperBound(0); i++)
            {
                // Keywords match as whole words in any case, so "SELECT" is blanked while "Sandra"
                // is let through; the symbols match anywhere.
                index = char.IsLetter(forbidden[i][0]) ? (Regex.IsMatch(strBuffer, @"\b" + forbidden[i] + @"\b", RegexOptions.IgnoreCase) ? 0 : -1) : strBuffer.IndexOf(forbidden[i]);
                // The first match replaces the whole input with the empty string, not only the
                // matched part: "pick 1; go" gives "" because of ';'.
                if (index >= 0)
                {
                    strBuffer = "";
                    break;
                }
            }
            return strBuffer;
        }

        /// <summary>
        /// 截取特定长度的字符，并添加上省略号。
        /// 10个英文字符或者中文字符长度为10
        /// </summary>
        /// <param name="strInput"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static string cutString(string strInput, int length)
        {
            // Length counts UTF-16 chars, so Latin and Chinese letters weigh the same. A cut
            // result is three characters longer than length: ("abcdef", 4) gives "abcd...". Text
            // at or under length is returned untouched.
            if (strInput.Length > length)
            {
                return strInput.Substring(0, length) + "...";
            }
            return strInput;
        }

        /// <summary>
        /// 取得字符串中的默认值。如果字符为空。则被赋以默认值。
        /// </summary>
        /// <param name="strBuffer"></param>
        /// <param name="strDefault"></param>
        public static string defaultValue(string strBuffer, string strDefault)
        {
            // Only a zero-length string falls back to strDefault; whitespace is returned as it is,
            // and a null strBuffer throws on Length.
            if (strBuffer.Length > 0)
            {
                return strBuffer;
            }
            return strDefault;
        }

        /// <summary>
        /// 从html中抽取文字部分
        /// </summary>
        /// <param name="strBuffer"></param>
        /// <returns></returns>
        public static string removeHtmlCode(string strBuffer)
        {
            // Style and script blocks go first so their contents leave with their tags; the
            // generic tag pattern after them would strip only the tags and keep the CSS or script
            // text.
            strBuffer = Regex.Replace(strBuffer, @"<style(.)*>(.|\n)+?</style>", string.Empty, RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"<script[^>]*?>.*?</script>", "", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, "<(.[^>]*)>", "", RegexOptions.IgnoreCase);
            // Drops a line break together with the whitespace that follows it, which removes
            // indentation between lines.
            strBuffer = Regex.Replace(strBuffer, "([\r\n])[\\s]+", "", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, "-->", "", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, "<!--.*", "", RegexOptions.IgnoreCase);

            // Named and numeric forms of a few entities are decoded here; any other numeric entity
            // is then removed by the last pattern of this group.
            strBuffer = Regex.Replace(strBuffer, @"&(quot|#34);", "\"", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(amp|#38);", "&", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(lt|#60);", "<", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(gt|#62);", ">", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(nbsp|#160);", " ", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(iexcl|#161);", "\xa1", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(cent|#162);", "\xa2", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(pound|#163);", "\xa3", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&(copy|#169);", "\xa9", RegexOptions.IgnoreCase);
            strBuffer = Regex.Replace(strBuffer, @"&#(\d+);", "", RegexOptions.IgnoreCase);

            // Decoding runs before these replacements, so an escaped bracket is removed as well:
            // "&lt;b&gt;" becomes "<b>" and then "b".
            strBuffer = strBuffer.Replace("<", "");
            strBuffer = strBuffer.Replace(">", "");
            strBuffer = strBuffer.Replace("\r\n", "");

            return strBuffer;
        }

        /// <summary>
        /// 根据给出的对象类型转换成字符串。
        /// </summary>
        /// <param name="objData">要进行类型转换的Object</param>
        /// <returns></returns>
        public static string convertFrom(Object objData)
        {
            string strData = "";
            // The branch follows the type code. A byte array has code Object and is decoded with
            // Encoding.Default, so any other object with that code fails the cast. A DateTime is
            // written as yyyy-MM-dd with the time dropped, and every other value uses ToString. A
            // null objData throws at GetType.
            switch (Type.GetTypeCode(objData.GetType()))
            {
                case TypeCode.Object:
                    {
                        strData = System.Text.Encoding.Default.GetString((Byte[])objData);
                    }
                    break;
                case TypeCode.DateTime:
                    {
                        DateTime dtm = (DateTime)objData;
                        strData = dtm.ToString("yyyy-MM-dd");
                    }
                    break;
                default:
                    {
                        strData = objData.ToString();
                    }
                    break;
            }

            return strData;
        }
    }
}
