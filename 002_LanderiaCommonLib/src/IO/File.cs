/*
 * Reads a whole text file into one string, or gives an empty string when no file exists at that
 * path.
 */
using System;
using System.IO;

namespace Landeria.CommonLib.IO
{
    public class File
    {
        public static string readEntireFileContent(string strFilename)
        {
            String strContent = "";
            if (System.IO.File.Exists(strFilename))
            {
                // StreamReader reads UTF-8 unless a byte-order mark names another encoding.
                StreamReader fs = new StreamReader(strFilename);
                strContent = fs.ReadToEnd();
                fs.Close();
            }
            return strContent;
        }
    }
}
