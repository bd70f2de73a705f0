/*
 * Classifies formula text by a plain, case-sensitive substring test: Parse returns false when the
 * text contains the =\"Group( marker anywhere and true for any other text, including an empty
 * string.
 */
using System;

namespace Landeria.ExcelReport.BLL.CustomFormula
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public class CommonFunction
    {
        /// <summary>
        /// 获取函数名称
        /// </summary>
        public string getFunctionName(string strBuffer)
        {
            return "";
        }

        /// <summary>
        /// 解析是否是公共函数
        /// </summary>
        public bool Parse(string strBuffer)
        {
            string strFunctionName = this.getFunctionName(strBuffer);
            if (strBuffer.Contains("=\"Group("))
            {
                return false;
            }
            return true;
        }
    }
}
