/*
 * Turns values into display strings, picking the format from the compile-time type T: dates use a
 * format string, decimals use a digit count, and anything else is formatted plainly, with param as
 * the fallback for an empty result. The wrapper methods first convert an object to decimal or
 * DateTime, and the display variants blank out zero amounts.
 */
using System;

namespace Landeria.CommonLib.Util
{
    public class Convert
    {
        public static string ToString<T>(T value)
        {
            return ToString<T>(value,"");
        }

        public static string ToString<T>(T value, string param)
        {
            string strValue = "";
            // We get the param as string
            String strParam = string.IsNullOrEmpty(param) ? "" : param;
            // The switch uses typeof(T), so a DateTime passed as object takes the default branch.
            switch (Type.GetTypeCode(typeof(T)))
            {
                case TypeCode.DateTime:
                    var strDefaultDateTimeFormat = string.IsNullOrEmpty(strParam) ? "yyyy-MM-dd" : strParam;
                    DateTime datetimeValue = System.Convert.ToDateTime(value);
                    strValue = datetimeValue.ToString(strDefaultDateTimeFormat);
                    break;

                case TypeCode.Decimal:
                    // Here param is a digit count. int.Parse throws on non-numeric text, and zero
                    // or negative counts use the format below. Math.Round rounds halves to even,
                    // so 2.345 with "2" gives "2.34".
                    int iDecimalDisplayCount = string.IsNullOrEmpty(param) ? 0 : int.Parse(param);
                    decimal decimalValue = System.Convert.ToDecimal(value);
                    if (iDecimalDisplayCount > 0)
                    {
                        strValue = Math.Round(decimalValue, iDecimalDisplayCount).ToString();
                    }
                    else
                    {
                        // Gives up to 14 decimal places with trailing zeros dropped, e.g. 1.500
                        // gives "1.5" and 0 gives "0".
                        strValue = decimalValue.ToString("0.##############");     // we just get used REAL type in DB                    
                    }
                    break;
                default:
                    strValue = String.Format("{0}", value);
                    // A null value formats as "", so param is returned instead, e.g. a null string
                    // with "-" gives "-".
                    strValue = string.IsNullOrEmpty(strValue) ? (string.IsNullOrEmpty(param)?"":param) : strValue;
                    break;
            }

            return strValue;
        }
        public static string DecimalToString(object value, String param)
        {
            decimal decimalValue = System.Convert.ToDecimal(value);
            return ToString<decimal>(decimalValue, param);
        }

        public static string DecimalToString4Show(object value)
        {
            decimal decimalValue = System.Convert.ToDecimal(value);
            String str2Return = ToString<decimal>(decimalValue,"");
            return str2Return == "0" ? "" : str2Return;
        }

        //本方法用于显示,0时转化为""
        public static string DecimalToString4ShowMoney(object value)
        {
            decimal decimalValue = System.Convert.ToDecimal(value);
            String str2Return = ToString<decimal>(decimalValue, "2");
            // The blank test uses the rounded value, so 0.005 rounds to 0.00 and gives "", while
            // 0.006 gives "0.01".
            return Math.Round(decimalValue, 2) == 0 ? "" : str2Return;
        }        

        public static string DateTimeToString(object value, String param)
        {
            DateTime datetimeValue = System.Convert.ToDateTime(value);
            return ToString<DateTime>(datetimeValue, param);
        }

        public static int ToInt(object value,int defaultValue)
        {
            if (value == null)
                return defaultValue;

            int ivalue = 0;
            // Text with a decimal point, such as "12.5", fails int.TryParse and yields
            // defaultValue.
            return int.TryParse(value.ToString(), out ivalue) ? ivalue : defaultValue;
        }
    }
}
