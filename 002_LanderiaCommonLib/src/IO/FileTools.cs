/*
 * Writes bytes to a file after making sure its folder exists; any exception is logged and reported
 * as false instead of being thrown.
 */
using System;
using System.IO;
using Landeria.CommonLib.Common;

namespace Landeria.CommonLib.IO
{
    /// <summary>
    /// 文件工具
    /// </summary>
    public class FileTools
    {
        /// <summary>
        /// 创建文件所在的文件夹
        /// </summary>
        public static bool createFolderByFilename(string strFilename)
        {
            try
            {
                string folder = System.IO.Path.GetDirectoryName(strFilename);
                // A bare file name has an empty folder part, so nothing is created and the call
                // still returns true.
                if (!string.IsNullOrEmpty(folder))
                {
                    Directory.CreateDirectory(folder);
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
        /// 把二进制数据写入文件
        /// </summary>
        public static bool writeBinaryData(string strFilename, byte[] data)
        {
            try
            {
                // Null data is refused, and a folder that could not be created also ends here with
                // false; that error was already logged.
                if (data == null || !createFolderByFilename(strFilename))
                {
                    return false;
                }
                // WriteAllBytes replaces any file already at that path.
                System.IO.File.WriteAllBytes(strFilename, data);
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }
    }
}
