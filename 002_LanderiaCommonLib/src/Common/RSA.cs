/*
 * Wraps RSACryptoServiceProvider for a registration-code scheme. A generated key pair is kept as
 * XML in PublicKey and PrivateKey and written under rootPath\Temp. EncryptData turns short text
 * into a hyphen-separated hex string with the public key, and DecryptData reverses it with the
 * private key; both return an empty string on failure. verify compares a username with the
 * decrypted code, and the form methods open WinForms registration windows.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.IO;
using Landeria.CommonLib.Windows;
using System.Text;
using Landeria.CommonLib.IO;

namespace Landeria.CommonLib.Common
{
    public class RSA
    {
        public RSA()
        {
            rootPath = "";
        }

        public string rootPath { get; set; }

        public string PublicKey { set; get; }
        public string PrivateKey { set; get; }

        public bool ExportKeyXml()
        {
            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
            PublicKey = rsa.ToXmlString(false);
            PrivateKey = rsa.ToXmlString(true);

            // && short-circuits, so when the private key cannot be written the public key file is
            // not attempted.
            return savePrivateKey() && savePublicKey() ;
        }

        public string EncryptData(string encryptData)
        {
            try
            {
                //加密明文只能小于128 - 8- 3 = 117
                if (encryptData.Length > 117)
                {
                    // The limit counts characters rather than encoded bytes; longer input yields
                    // an empty string instead of an exception.
                    return "";
                }

                // 创建Rsa对象
                RSACryptoServiceProvider RsaObj = new RSACryptoServiceProvider();
                // 初始化
                RsaObj.FromXmlString(PublicKey);
                // 用公钥加密、
                byte[] cipherbytes = RsaObj.Encrypt(Encoding.Default.GetBytes(encryptData), false);
                // Encrypt with false uses PKCS#1 v1.5 padding. BitConverter.ToString renders the
                // ciphertext as uppercase hex pairs joined by hyphens, e.g. bytes 0x0A,0xFF become
                // "0A-FF", which is the format DecryptData parses.
                return BitConverter.ToString(cipherbytes);
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return "";
            }
        }

        public string DecryptData(string decryptData)
        {
            try
            {
                // 创建Rsa对象
                RSACryptoServiceProvider RsaObj = new RSACryptoServiceProvider();
                // 初始化
                RsaObj.FromXmlString(PrivateKey);

                // 分解字符串到字节数组
                string[] data = decryptData.Split('-');
                // Each hyphen-separated pair is parsed as base 16 into this fixed 128-byte buffer
                // from index 0; more pairs than that throw IndexOutOfRangeException and end in the
                // catch.
                byte[] cipherbytes = new byte[128];
                for (int i = 0; i < data.Length; i++)
                {
                    cipherbytes[i] = Convert.ToByte(data[i], 16);
                }

                // 用私钥解密
                byte[] originalbytes = RsaObj.Decrypt(cipherbytes, false);
                // Decoded with Encoding.Default, the same encoding EncryptData used, so both sides
                // need the same system code page for the text to round-trip.
                string strOriginalData = Encoding.Default.GetString(originalbytes);
                return strOriginalData;
            }
            catch (Exception ex)
            {
                Log.OutputError("RSA解密明文时出错。");
                Log.OutputException(ex);
                return "";
            }
        }

        public void loadPrivateKey()
        {
            // Reads rootPath\PrivateKey.xml, not the Temp subfolder savePrivateKey writes to. Each
            // line is appended to the current PrivateKey without line breaks, so the property
            // should be empty beforehand.
            StreamReader reader = new StreamReader(rootPath + @"\PrivateKey.xml");

            string strLine = "";
            while ((strLine = reader.ReadLine()) != null)
            {
                this.PrivateKey += strLine;
            }
        }

        public string loadPublicKey()
        {
            // Unlike loadPrivateKey, this returns the joined text of rootPath\PublicKey.xml and
            // leaves PublicKey unchanged.
            string strXmlData = "";
            StreamReader reader = new StreamReader(rootPath + @"\PublicKey.xml");
            string strLine = "";
            while ((strLine = reader.ReadLine()) != null)
            {
                strXmlData += strLine;
            }
            return strXmlData;
        }

        public bool savePublicKey()
        {
            try
            {
                string strFileName = string.Format("{0}\\Temp\\PublicKey.xml", rootPath);
                // The key is written only when FileTools.createFolderByFilename returns true; true
                // is returned either way unless an exception occurs.
                if (FileTools.createFolderByFilename(strFileName))
                {
                    StreamWriter sw = new StreamWriter(strFileName);
                    sw.Write(this.PublicKey);
                    sw.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }

        public bool savePrivateKey()
        {
            try
            {
                string strFileName = string.Format("{0}\\Temp\\PrivateKey.xml", rootPath);
                if (FileTools.createFolderByFilename(strFileName))
                {
                    StreamWriter sw = new StreamWriter(strFileName);
                    sw.Write(this.PrivateKey);
                    sw.Close();
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }


        /// <summary>
        /// 验证注册码
        /// </summary>
        public bool verify(string strUsername, string strRegCode)
        {
            try
            {
                // DecryptData catches its own errors and returns an empty string, so this is a
                // plain string comparison.
                return (strUsername == DecryptData(strRegCode));
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }

        public void registerForm(string param1, string param2)
        {          
            RegProductForm formReg = new RegProductForm();
            // The form is prefilled with the two arguments and shown modeless, so the method
            // returns immediately.
            formReg.textBoxUsername.Text = param1;
            formReg.textBoxRegCode.Text = param2;
            formReg.Show();
        }

        public void regAdminForm(string param1, string param2)
        {
            RegAdminForm formReg = new RegAdminForm();
            formReg.Show();
        }
    }
}
