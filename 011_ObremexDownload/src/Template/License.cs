/*
 * Maps a material number to a .lic file in the License folder under the startup folder. RegCode
 * and MD5 are read and written as entries of the inherited Config store.
 */
namespace Obremex.Download.Template
{
    using System;
    using Landeria.CommonLib.App;
    using Landeria.CommonLib.App.Cryptography;
    using System.Windows.Forms;

    public class License : Config
    {
        public static string getLicenseFolder()
        {
            return String.Format(@"{0}\License\", System.Windows.Forms.Application.StartupPath);
        }

        public static string getLicenseFilename(string materialNumber)
        {
            return String.Format(@"{0}{1}.lic", License.getLicenseFolder(), materialNumber);
        }

        /// <summary>
        /// Only sets the file name; the caller loads the file, as TemplateObject does with
        /// loadConfig, before reading values from it.
        /// </summary>
        public static License createInstance(string materialNumber)
        {
            string filename = License.getLicenseFilename(materialNumber);
            License license = new License();
            license.setFilename(filename);

            return license;
        }

        public string RegCode
        {
            get { return this.getValue("RegCode"); }
            set { this.setValue("RegCode", value); }
        }

        public string MD5
        {
            get{return this.getValue("MD5");}
            set { this.setValue("MD5",value); }
        }
    }
}
