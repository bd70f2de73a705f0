namespace Landeria.CommonLib.IO.Template
{
    /// <summary>
    /// HTML 模板：与 XMLTemplate 相同的替换，文件扩展名为 .htm
    /// </summary>
    public class HTMLTemplate : XMLTemplate
    {
        public HTMLTemplate()
        {
            _extName = ".htm";
        }

        /// <summary>
        /// 读取指定的模板文件并替换，文件不存在时返回""
        /// </summary>
        public string doReplace(string filename)
        {
            _filename = filename;
            return replaceTemplateInfo(readEntireFileContent(_filename));
        }
    }
}
