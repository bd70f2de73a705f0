/*
 * Cuts a block from just after the first begin marker to the last end marker, e.g. ("a[b]c]d",
 * "[", "]") gives "b]c"; an end marker before the block start gives "".
 */
namespace Landeria.CommonLib.Util
{
    public static class StringHelper
    {
        /// <summary>
        /// 取开始标记与最后一个结束标记之间的内容，找不到时返回""
        /// </summary>
        public static string getBlockContent(this string strSource, string strBegin, string strEnd)
        {
            if (strSource == null) return "";
            int begin = strSource.IndexOf(strBegin);
            if (begin < 0) return "";
            begin += strBegin.Length;
            int end = strSource.LastIndexOf(strEnd);
            if (end < begin) return "";
            return strSource.Substring(begin, end - begin);
        }
    }
}
