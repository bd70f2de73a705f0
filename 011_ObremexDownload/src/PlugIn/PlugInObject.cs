/*
 * Base plug-in type with virtual hooks for checking user input, producing start URLs and loading.
 * The defaults accept any input and return no URLs, and JsonMode overrides URL production.
 */
using System;
using System.Collections.Generic;
using Obremex.Download.Template;
using System.Windows.Forms;
using Landeria.CommonLib.Net;

namespace Obremex.Download.PlugIn
{
    public class PlugInObject
    {
        public TemplateObject CurrentTemplate;
        public string Name { get; set; }
        public string Number { get; set; }

        public List<string> UserArgs { get; set; }
        public string UserInputTip { get; set; }
        public bool IsForceSingleThread { get; set; }
        public bool DownloadUseCookie { get; set; }

        public PlugInObject()
        {
            UserArgs = new List<string>();
        }
        public virtual bool CheckUserInput(string args)
        {
            return true;
        }

        public virtual List<string> getStartURL(string args)
        {
            return new List<string>();
        }

        public virtual void load() { }
    }

    public class JsonMode : PlugInObject
    {
        public JsonMode()
        {
        }
        /// <summary>
        /// Returns the argument as the single start URL, so the default gives a one-item list
        /// holding "". That default applies only when the call is made through a JsonMode
        /// reference.
        /// </summary>
        public override List<string> getStartURL(string args = "")
        {
            List<string> list = new List<string>();
            list.Add(args);
            return list;
        }

        public virtual void DrillData(string[] args)
        {
        }

        public virtual void callSetting()
        {
            throw new System.Exception("callSetting应被子类重载。");
        }
    }
}
