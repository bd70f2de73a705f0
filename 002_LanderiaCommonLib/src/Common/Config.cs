/*
 * Keeps string key/value settings in a Hashtable and persists them to an XML file of Item
 * elements, with Key and Value attributes, under a Configuration root. The file path defaults to
 * config.xml beside the WinForms executable; the appType setter switches it and setFilename
 * replaces it. loadConfig must run before getValue returns stored values. The two-argument
 * setValue writes the whole file at once, while the three-argument one can defer writing by
 * setting _changed, which save(false) checks.
 */
using System;
using System.Text;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using System.Web;

namespace Landeria.CommonLib.App
{
    public class Config
    {
        private AppType _appType;
        /// <summary>
        /// 应用类型
        /// </summary>
        public AppType appType
        {
            get
            {
                return _appType;
            }
            // Setting the type also resets the file path. WebForm reads HttpContext.Current, so it
            // only works during a web request; any other value leaves the path unchanged.
            set
            {
                _appType = value;
                if (appType == AppType.WinForm)
                {
                    _filename = Application.StartupPath + @"\config.xml";
                }
                else if (appType == AppType.WebForm)
                {
                    _filename = HttpContext.Current.Request.PhysicalApplicationPath + "config.xml";
                }
            }
        }

        public Config()
        {
            
        }

        /// <summary>
        /// In-memory settings keyed by name; Hashtable enumeration order is unspecified, so the
        /// order of saved Item elements may vary between saves.
        /// </summary>
        private Hashtable ht = new Hashtable();

        /// <summary>
        /// 有未保存的修改
        /// </summary>
        private bool _changed = false;

        private string _filename = Application.StartupPath + @"\config.xml";

        /// <summary>
        /// 设置配置文件
        /// </summary>
        public void setFilename(string filename)
        {
            _filename = filename;
        }

        /// <summary>
        /// 启动时加载数据
        /// </summary>
        public bool loadConfig()
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(_filename);
                // With no resolver, the reader does not fetch external DTDs or entities referenced
                // by the file.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    // Only Item elements are read; other elements, including the Configuration
                    // root, are skipped.
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Item")
                    {
                        string strKey = reader.GetAttribute("Key");
                        string strValue = reader.GetAttribute("Value");
                        // Add throws on a repeated key. A file with duplicate keys, or a second
                        // loadConfig on the same instance, therefore ends in the catch and returns
                        // false, keeping the entries read so far.
                        ht.Add(strKey, strValue);
                    }
                }
                // Closed here so the file can be saved again while the program runs.
                reader.Close();
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        public bool save()
        {
            try
            {
                // The file is rewritten from scratch with all current entries, not merged with
                // what is on disk.
                XmlTextWriter writer = new XmlTextWriter(_filename, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartElement("Configuration");
                IDictionaryEnumerator enumerator = ht.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    string strKey = enumerator.Key.ToString();
                    string strValue = enumerator.Value.ToString();
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Key", strKey);
                    writer.WriteAttributeString("Value", strValue);
                    writer.WriteEndElement();

                }
                writer.WriteEndElement();
                writer.Close();
                _changed = false;
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }

        /// <summary>
        /// 保存数据：isForce为false时只在有修改时保存
        /// </summary>
        public bool save(bool isForce)
        {
            // With isForce false and no pending change from the three-argument setValue, nothing
            // is written and success is reported.
            if (!isForce && !_changed) return true;
            return save();
        }

        /// <summary>
        /// 读取指定配置
        /// </summary>
        public string getValue(string strKey)
        {
            if (ht.ContainsKey(strKey))
            {
                return ht[strKey].ToString();
            }
            // Missing keys give an empty string, so callers cannot tell an absent key from one
            // stored as empty.
            return "";
        }

        /// <summary>
        /// 保存指定配置
        /// </summary>
        public bool setValue(string strKey, string strValue)
        {
            if (ht.ContainsKey(strKey))
            {
                ht[strKey] = strValue;
            }
            else
            {
                ht.Add(strKey, strValue);
            }
            return save();
        }

        /// <summary>
        /// 保存指定配置，isAutoSave为true时立即存储
        /// </summary>
        public bool setValue(string strKey, string strValue, bool isAutoSave)
        {
            // The Hashtable indexer adds or replaces, so no ContainsKey check is needed here.
            ht[strKey] = strValue;
            _changed = true;
            if (!isAutoSave) return true;
            return save();
        }
    }
}
