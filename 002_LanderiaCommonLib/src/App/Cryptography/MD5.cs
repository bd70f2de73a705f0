/*
 * Hashes a string's UTF-8 bytes with the platform MD5 and returns them as lowercase hex; Encrypt16
 * takes a slice of that 32-character result.
 */
using System.Text;

namespace Landeria.CommonLib.App.Cryptography
{
    public class MD5
    {
        /// <summary>
        /// 32位小写十六进制MD5（UTF-8）
        /// </summary>
        public static string Encrypt(string strSource)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                // A null input hashes the same as the empty string.
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(strSource ?? ""));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// 16位MD5：32位结果的中间16位
        /// </summary>
        public static string Encrypt16(string strSource)
        {
            // Characters 8 to 23 of the 32-character hex string, which are hash bytes 4 to 11.
            return Encrypt(strSource).Substring(8, 16);
        }
    }
}
