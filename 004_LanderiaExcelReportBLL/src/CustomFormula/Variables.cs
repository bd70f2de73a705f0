/*
 * Declares an internal class that holds only an empty public constructor.
 */
namespace Landeria.ExcelReport.BLL.CustomFormula
{
    /// <summary>
    /// 变量对象
    /// </summary>
    internal class Variables
    {
        public Variables()
        {
        }
    }
}
