/*
 * Reformats a date string by parsing it with Convert.ToDateTime under the current culture and
 * writing it back with the given format; on any parse or format error the exception is logged and
 * the input is returned unchanged.
 */
using System;

namespace Landeria.CommonLib.Common
{
    /// <summary>
    /// 对DateTime的一些处理封装
    /// </summary>
    public sealed class DateTimeTools
    {
        public DateTimeTools()
        {
        }

        public static string Convert(string strBuffer, string strFormat)
        {
            string strResult;
            try
            {
                DateTime dtm = System.Convert.ToDateTime(strBuffer);
                strResult = dtm.ToString(strFormat);
            }
            catch (Exception e)
            {
                Log.OutputException(e);
                strResult = strBuffer;
            }

            return strResult;
        }
    }
}
