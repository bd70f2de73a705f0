/*
 * Holds a site template: a flat table of string settings plus a list of URL drill rules, stored in
 * an XML file whose path is built from the template folder, MaterialNumber and the template
 * extension. Most properties read and write the settings table through getValue and setValue,
 * while RegCode is kept in the License object. The static factories load the XML, attach the
 * license file unless isAdmin is set, load the plug-in through PlugInManager and set Save2File as
 * the process. hasLicense, GetExpireDate and IsNeedUpdate check the registration code with the RSA
 * helpers.
 */
namespace Obremex.Download.Template
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.IO;
    using System.Collections;
    using System.Xml;

    using Landeria.CommonLib.App;
    using Landeria.CommonLib.App.Cryptography;
    using Obremex.Download.PlugIn;
    using Obremex.Download.Process;
    using Obremex.Download.Drill;
    using Obremex.Download.BLL;
    using Obremex.Download.Gather;

    public class TemplateObject
    {
        /// <summary>
        /// Rules loaded from UrlDrillRule elements and written back by save in list order.
        /// </summary>
        public List<UrlDrillRule> UrlDrillRules = new List<UrlDrillRule>();
        ///<summary>
        /// 模板配置
        ///</summary>
        private Hashtable htConfig = new Hashtable();

        /// <summary>
        /// 有无License
        /// </summary>
        private bool? _hasLicense = null;

        /// <summary>
        /// 根据物料编号得到模板文件完整路径
        /// </summary>
        /// <param name="materialNumber"></param>
        /// <returns></returns>
        public static string getTempalteFilename(string materialNumber)
        {
            // Folder, material number and extension are joined with no separator added between
            // them.
            return String.Format(@"{0}{1}{2}", TemplateManager.getTempalteFolder(), materialNumber, TemplateManager.getTempalteFileExtName());
        }

        /// <summary>
        /// 得到模板文件完整路径
        /// </summary>
        /// <returns></returns>
        public string getTempalteFilename()
        {
            return getTempalteFilename(this.MaterialNumber);
        }

        #region 构造函数
        public TemplateObject()
        {
            // These defaults let PlugInEntity and RegCode be used before loading; the factories
            // replace them when a plug-in or license file loads.
            this.PlugInEntity = new PlugInObject();
            this.mLicense = new License();
        }

        #endregion

        #region 子类

        #region getValue|setValue
        /// <summary>
        /// 得到变量值，如果不存在就返回""
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        protected string getValue(string key)
        {
            // A missing key reads as an empty string, which is what makes RequestSleep fall back
            // to 0.
            if (!htConfig.ContainsKey(key))
            {
                return "";
            }

            return htConfig[key].ToString();
        }

        /// <summary>
        /// 设置变量值
        /// </summary>
        /// <param name="strKey"></param>
        /// <param name="strValue"></param>
        /// <param name="isAutoSave">立即自动存储</param>
        /// <returns></returns>
        protected bool setValue(string strKey, string strValue, bool isAutoSave = false)
        {
            if (htConfig.ContainsKey(strKey))
            {
                htConfig[strKey] = strValue;
            }
            else
            {
                htConfig.Add(strKey, strValue);
            }

            // Without isAutoSave the change stays in memory. The property setters never pass it,
            // so their changes persist only through an explicit save.
            if (!isAutoSave) return true;

            return save();
        }
        #endregion
        #region 基础配置
        /// <summary>
        /// 模板名称
        /// </summary>
        public string Name
        {
            set{this.setValue("Name", value);}
            get{return this.getValue("Name");}
        }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNumber
        {
            set { this.setValue("MaterialNumber", value); }
            get { return this.getValue("MaterialNumber"); }
        }

        /// <summary>
        /// 插件名称
        /// </summary>
        public string PlugInName
        {
            set{this.setValue("PlugInName", value);}
            get{return this.getValue("PlugInName");}
        }

        /// <summary>
        /// 命名空间
        /// </summary>
        public string NamespaceName
        {
            set{this.setValue("NamespaceName", value);}
            get{return this.getValue("NamespaceName");}
        }

        /// <summary>
        /// 类
        /// </summary>
        public string ClassName
        {
            set{this.setValue("ClassName", value);}
            get{return this.getValue("ClassName");}
        }

        /// <summary>
        /// 资源保存类型
        /// </summary>
        public string ResourceSaveType
        {
            set{this.setValue("ResourceSaveType", value);}
            get{return this.getValue("ResourceSaveType");}
        }

        /// <summary>
        /// 资源重命名方式
        /// </summary>
        public string ResourceRenameType
        {
            set { this.setValue("ResourceRenameType", value); }
            get { return this.getValue("ResourceRenameType"); }
        }

        /// <summary>
        /// Read-only here; its value comes only from the template file.
        /// </summary>
        public string CallPreLoadForm
        {
             get{return this.getValue("CallPreLoadForm");}
        }

        public string Version
        {
            set{this.setValue("Version", value);}
            get{return this.getValue("Version");}
        }

        /// <summary>
        /// 插件能够接受的起始URL格式
        /// </summary>
        public string StartURLFormat
        {
            get{return this.getValue("StartURLFormat");}
            set{this.setValue("StartURLFormat", value);}
        }

        /// <summary>
        /// 生成目录方式
        /// </summary>
        public string ResourceDetachType
        {
            set{this.setValue("ResourceDetachType", value);}
            get{return this.getValue("ResourceDetachType");}
        }

        /// <summary>
        /// 睡眠时间，用来解决IP封锁的问题
        /// </summary>
        public int RequestSleep
        {
            // Seconds between requests; DrillManager multiplies the value by 1000. A missing value
            // gives 0, and a non-numeric one makes int.Parse throw.
            get
            {
                string strSleep =  this.getValue("RequestSleep");
                if (String.IsNullOrEmpty(strSleep))
                    return 0;
                    
                return int.Parse(strSleep);
            }

            set
            {
                this.setValue("RequestSleep", value.ToString());
            }
        }

        /// <summary>
        /// 网址正则解析模式
        /// </summary>
        public UrlDrillMode URLDrillMode
        {
            get
            {
                return UrlDrillRule.ConvertToDrillMode(this.getValue("URLDrillMode"));
            }

            set
            {
                this.setValue("URLDrillMode", UrlDrillRule.ConvertFromDrillMode(value));
            }
        }

        /// <summary>
        /// Stored in the License object rather than the settings table, so save does not write it
        /// to the template file.
        /// </summary>
        public string RegCode
        {
            get{return this.mLicense.getValue("RegCode");}
            set{this.mLicense.setValue("RegCode", value);}
        }
        #endregion

        #region 加载&存储
        public bool loadFromXml(string filename)
        {
            XmlTextReader xtr = null;
            try
            {

                xtr = new XmlTextReader(filename);

                // Every element is visited at any depth; only Item and UrlDrillRule elements are
                // read, and all others are skipped.
                while (xtr.Read())
                {
                    if (xtr.NodeType == XmlNodeType.Element)
                    {
                        if (xtr.Name == "Item")
                        {
                            string strKey = xtr.GetAttribute("Key");
                            string strValue = xtr.GetAttribute("Value");

                            // Hashtable.Add throws on a repeated key, which ends the load with
                            // false, but settings read before that stay in the table. Loading
                            // twice into the same instance fails the same way.
                            htConfig.Add(strKey, strValue);
                        }
                        else if (xtr.Name == "UrlDrillRule")
                        {
                            // ReadRule parses a rule from the reader's current element; a null
                            // result is skipped.
                            UrlDrillRule rule = UrlDrillRule.ReadRule(xtr);
                            if (rule != null)
                            {
                                UrlDrillRules.Add(rule);
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Parse and IO errors are logged and reported as false rather than thrown.
                Log.OutputException(ex);
            }
            finally
            {
                // Closed on success and on an exception alike.
                if (xtr != null) xtr.Close();
            }

            return false;
        }

        public bool loadFromMaterialNumber(string materialNumber)
        {
            return loadFromXml(getTempalteFilename(materialNumber));
        }

        public bool save(bool isForce = false)
        {
            string filename = getTempalteFilename(this.MaterialNumber);
            XmlTextWriter xtr = null;
            try
            {
                // Creates or overwrites the file for the current MaterialNumber.
                xtr = new XmlTextWriter(filename, Encoding.UTF8);
                xtr.Formatting = Formatting.Indented;

         
                xtr.WriteStartElement("Configuration");
                // Hashtable order is unspecified, so the Item order in the file can differ from
                // the order in which items were loaded.
                foreach (DictionaryEntry de in htConfig)
                {
                    string key = de.Key.ToString();
                    string value = de.Value.ToString();

                    xtr.WriteStartElement("Item");
                    xtr.WriteAttributeString("Key", key);
                    xtr.WriteAttributeString("Value", value);
                    xtr.WriteEndElement();

                }

                foreach (UrlDrillRule rule in UrlDrillRules)
                {
                    xtr.WriteStartElement("UrlDrillRule");
                    UrlDrillRule.WriteRule(rule, xtr);
                    xtr.WriteEndElement();
                }



                // Closes the Configuration root element; the finally block then flushes and closes
                // the file.
                xtr.WriteEndElement();


                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
            }
            finally
            {
                // Closed on success and on an exception alike, so the file is not left locked.
                if (xtr != null) xtr.Close();
            }

            return false;
        }
        #endregion

        #endregion

        #region 对象
        #region 插件
        /// <summary>
        /// 插件对象
        /// </summary>
        public PlugInObject PlugInEntity { set; get; }
        public PlugInObject getPlugIn()
        {
            return this.PlugInEntity;
        }
        #endregion

        #region 信息处理
        public ProcessObject ProcessEndity { set; get; }

        protected License mLicense { set; get; }
        public License getLicense()
        {
            return this.mLicense;
        }
        #endregion

        #endregion

        #region 接口方法
        #region license
        public bool hasLicense()
        {
            // _hasLicense caches only the IsRegister result. The decrypt path below returns true
            // when the product code, module code and expiry all fit, and returns false when
            // RegCode does not decrypt; neither result is cached, so each call repeats the
            // decrypt.
            if (!_hasLicense.HasValue)
            {
                RSAData data = RSA.Decrypt(this.RegCode);
                if (data == null) return false;

                if (data.ProductCode == ProductInfo.ProductCode &&
                    data.ModuleCode == this.MaterialNumber && 
                    data.ExpireDate >= DateTime.Now)
                    return true;

                // Otherwise the code is checked against MachineCode.GetHDID() and the material
                // number, and the result is kept for later calls.
                _hasLicense = RSA.IsRegister(ProductInfo.ProductCode, MachineCode.GetHDID(), this.MaterialNumber, this.RegCode);
            }
            return _hasLicense.Value;

        }
        #endregion
        #endregion
        #region 创建静态对象
        /// <summary>
        /// 根据物料创建模板实例
        /// </summary>
        /// <param name="materailNumber"></param>
        /// <returns></returns>
        public static TemplateObject createInstanceByMaterailName(string materailNumber,bool isAdmin = false)
        {
            // Builds the same path as getTempalteFilename.
            string filename = String.Format(@"{0}{1}{2}", TemplateManager.getTempalteFolder(), materailNumber, TemplateManager.getTempalteFileExtName());
            return createInstanceFromFile(filename,isAdmin);
        }

        /// <summary>
        /// 从模板文件创建模板实例
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static TemplateObject createInstanceFromFile(string filename,bool isAdmin=false)
        {
            TemplateObject instance = new TemplateObject();
            // Returns null only when the XML cannot be loaded; a missing license or plug-in keeps
            // the defaults from the constructor.
            if (instance.loadFromXml(filename) == false) return null;
            // With isAdmin set, the license file is not read and the blank License from the
            // constructor is kept.
            if (!isAdmin)
            {
                License lic = new License();
                lic.setFilename(License.getLicenseFilename(instance.MaterialNumber));
                if (lic.loadConfig() == true)
                {
                    instance.mLicense = lic;
                }
            }
            PlugInObject plugin = PlugInManager.loadPlugIn(instance);
            if (plugin != null)
            {
                instance.PlugInEntity = plugin;
            }

            instance.ProcessEndity = new Process.Save2File();

            return instance;
        }

        /// <summary>
        /// 创建新的模板实例
        /// </summary>
        /// <param name="materialName"></param>
        /// <returns></returns>
        public static TemplateObject createNewTemplate(string materialName)
        {
            TemplateObject instance = new TemplateObject();

            instance.MaterialNumber = materialName;

            // Writes the file at once with only MaterialNumber set, overwriting any template with
            // the same number; returns null if the write fails.
            if (instance.save(true) == false) return null;

            return instance;
        }
        #endregion
        public DateTime GetExpireDate()
        {
            RSAData data = RSA.Decrypt(this.RegCode);
            if (data != null)
            {
                return data.ExpireDate;
            }
            // DateTime.MinValue marks a RegCode that does not decrypt.
            return DateTime.MinValue;
        }

        public bool IsNeedUpdate()
        {
            // Only templates whose RegCode decrypts are checked; all others return false.
            RSAData data = RSA.Decrypt(this.RegCode);
            if (data != null)
            {
                bool result = false;
                // Reloads the same material number from disk, license included. An update is
                // flagged if the file cannot be loaded, its Version differs from this instance's,
                // the license file is gone, or the reloaded copy has no license.
                TemplateObject t = createInstanceByMaterailName(MaterialNumber);

                if (t == null)
                {
                    result = true;
                }
                else
                {
                    if (Version !=t.Version)
                        result = true;
                        
                    if(!File.Exists(License.getLicenseFilename(MaterialNumber)))
                        result=true;

                    if (!t.hasLicense())
                        result = true;
                }
                return result;
            }
            return false;
        }

        public SpiderDrillRule getSpiderMatch(int index)
        {
            // foreach casts each UrlDrillRule to SpiderDrillRule, so every rule in the list must
            // be one or the loop throws InvalidCastException. Returns the first rule with the
            // given Index, or null if none matches.
            foreach (SpiderDrillRule rule in this.UrlDrillRules)
            {
                if (rule.Index == index)
                {
                    return rule;
                }
            }

            return null;
        }
    }
}
