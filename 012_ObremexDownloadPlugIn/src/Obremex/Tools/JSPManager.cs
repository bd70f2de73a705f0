/*
 * Holds one shared script control that runs JavaScript; the first read of Instance creates it and
 * loads QQTools.js from the JS folder beside the executable.
 */
using System.Windows.Forms;

using MSScriptControl;

namespace Obremex.Download.PlugIn.Obremex.Tools
{
    public class JSPManager
    {
        private static JSPManager _Instance;
        public static JSPManager Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new JSPManager();
                    _Instance.Init();
                }
                return JSPManager._Instance;
            }
        }
        public JSPManager()
        {
            MSScriptControl = new ScriptControlClass();
        }

        public void Init()
        {
            // The language is set before AddCode because the control needs a language before it
            // accepts code; an instance built with the public constructor has no code until Init
            // runs.
            this.MSScriptControl.Language = "JavaScript";
            this.MSScriptControl.AddCode( Landeria.CommonLib.IO.File.readEntireFileContent( Application.StartupPath + "\\JS\\QQTools.js" ) );
        }

        public ScriptControl MSScriptControl { get;set; }
    }
}
