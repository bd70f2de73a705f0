using System;

namespace Landeria.CommonLib.App.Cryptography
{
    /// <summary>
    /// Registration codes: Common.RSA text ("product|machine|module|yyyy-MM-dd") decrypted with the
    /// key file PrivateKey.xml beside the program. Without the key file no code is valid.
    /// </summary>
    public class RSA
    {
        protected static string decryptText(string regCode)
        {
            string root = Global.getAppPath(AppType.WinForm);
            if (String.IsNullOrEmpty(regCode) || !System.IO.File.Exists(root + @"\PrivateKey.xml"))
            {
                return "";
            }
            Landeria.CommonLib.Common.RSA rsa = new Landeria.CommonLib.Common.RSA();
            rsa.rootPath = root;
            rsa.loadPrivateKey();
            return rsa.DecryptData(regCode);
        }

        /// <summary>
        /// The product, module and expiry date in the code, or null when it cannot be read.
        /// </summary>
        public static RSAData Decrypt(string regCode)
        {
            string[] parts = decryptText(regCode).Split('|');
            DateTime expire;
            if (parts.Length != 4 || !DateTime.TryParse(parts[3], out expire))
            {
                return null;
            }
            return new RSAData { ProductCode = parts[0], ModuleCode = parts[2], ExpireDate = expire };
        }

        /// <summary>
        /// True when the code was issued for this product, machine and module.
        /// </summary>
        public static bool IsRegister(string productCode, string machineCode, string moduleCode, string regCode)
        {
            string[] parts = decryptText(regCode).Split('|');
            return parts.Length == 4 && parts[0] == productCode && parts[1] == machineCode && parts[2] == moduleCode;
        }
    }
}
