/*
 * Contract for calling a method by name with an argument array and returning its result.
 */
namespace Landeria.ExcelReport.BLL.DynamicCompile
{
    public interface IRemoteInterface
    {
        object Invoke(string lcMethod, object[] Parameters);
    }
}
