namespace Landeria.CommonLib.Architecture.DAL
{
    public enum LikeMode { 
        /// <summary>
        /// 左模糊
        /// </summary>
        Left,
        /// <summary>
        /// 右模糊
        /// </summary>
        Right,
        /// <summary>
        /// 全模糊
        /// </summary>
        All
    }
}
