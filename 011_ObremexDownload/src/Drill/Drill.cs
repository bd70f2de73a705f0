using Obremex.Download.Drill;


namespace Obremex.Download.Drill {
    /// <summary>
    /// URL 挖掘模式
    /// </summary>
    public enum UrlDrillMode {
        /// <summary>
        /// 爬虫
        /// </summary>
        Spider,
        /// <summary>
        /// 在Json数据包当中挖掘，有ID对应着挖掘相对应的URL方式。
        /// 根据Json数据中的ID得到详细内容URL
        /// </summary>
        JsonData,
        /// <summary>
        /// ID自动生成，而应包含商品详细的URL直接出现在网页源代码当中。通过正则表达式进行挖掘。
        /// 没有建立ID与URL的直接对应关系，而是通过程序逻辑，生成URL。
        /// </summary>
        IDGenerate,


    }
}
namespace Obremex.Download.Drill
{
    /// <summary>
    /// 挖掘状态
    /// </summary>
    public enum DrillStatus {
        /// <summary>
        /// 等待抓取
        /// </summary>
        Wait,
        /// <summary>
        /// 抓取中
        /// </summary>
        Downloading,
        /// <summary>
        /// 抓取分析完成
        /// </summary>
        Detaching,
        /// <summary>
        /// 抓取分析成功结束
        /// </summary>
        Over ,
        /// <summary>
        /// 抓取分析失败
        /// </summary>
        Fail
    }
}
