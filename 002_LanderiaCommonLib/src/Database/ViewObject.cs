namespace Landeria.CommonLib.Database
{
    /// <summary>
    /// 数据视图对象类
    /// </summary>
    abstract public class ViewObject : DALObject
    {
    }
}
