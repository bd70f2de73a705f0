/*
 * Fills a text template: key/value pairs collected by addReplaceWord are substituted into a file's
 * text by doReplace, which first resolves the path with setFilename and reads the whole file. save
 * writes the same pairs to _filename as a list of Item elements, and loadTemplate walks a file of
 * that form. All of these methods share the _hashWord table and the _filename field.
 */
using System;

using System.Collections;
using System.Xml;
using System.IO;
using System.Text;

using Landeria.CommonLib.Util;
using Landeria.CommonLib.App;

namespace Landeria.CommonLib.IO.Template
{
    public class XMLTemplate:Template
    {
        #region Member

        public XMLTemplate()
        {
        }
        #endregion

        #region private function

        protected string readEntireFileContent(string strFilename)
        {
            return Landeria.CommonLib.IO.File.readEntireFileContent(strFilename);
        }

        /// <summary>
        /// Each pair is applied as a plain, case-sensitive string Replace over the whole text, e.g.
        /// key "{name}" with value "Bob" turns "Hi {name}" into "Hi Bob". Hashtable order is
        /// unspecified, so when a value contains another key, that key may or may not be replaced
        /// in turn.
        /// </summary>
        protected string replaceTemplateInfo(string strTemplateContent)
        {
            foreach (DictionaryEntry de in _hashWord)
            {
                String strKey = "";
                String strValue = "";
                if (de.Key != null && de.Value != null)
                {
                    strKey = de.Key.ToString();
                    strValue = de.Value.ToString();
                    strTemplateContent = strTemplateContent.Replace(strKey,strValue);
                }
            }
            return strTemplateContent;
        }
        #endregion

        public bool loadTemplate(String strFilename)
        {
            try
            {
                XmlTextReader reader = new XmlTextReader(strFilename);
                // With no resolver, the reader does not fetch external DTDs or entities that the
                // file names.
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        if (reader.Name == "Item")
                        {
                            string strKey = reader.GetAttribute("Key");
                            string strValue = reader.GetAttribute("Value");
                        }
                    }
                }
                // True only means the whole file was read as well-formed XML; any parse or IO
                // error is caught, logged and returned as false.
                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
        }

        /// <summary>
        /// Writes each replace word as an Item with Key and Value, the form loadTemplate reads.
        /// </summary>
        public bool save()
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(_filename, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;

                writer.WriteStartElement("Template");
                foreach (DictionaryEntry de in _hashWord)
                {
                    writer.WriteStartElement("Item");
                    writer.WriteAttributeString("Key", de.Key.ToString());
                    writer.WriteAttributeString("Value", de.Value.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                return true;
            }
            catch (Exception ex)
            {
                Log.OutputException(ex);
                return false;
            }
            finally
            {
                // Closing in finally flushes the document and releases the file on both the
                // success path and the failure path.
                if (writer != null) writer.Close();
            }
        }

        public void addReplaceWord(String strKey, object oValue)
        {
            String strValue = "";
            if (oValue != null)
            {
                strValue = oValue.ToString();
            }
            // A null value is stored as an empty string; Hashtable.Add throws for a null key or
            // for a key that is already present.
            _hashWord.Add(strKey, strValue);
        }

        public string doReplace(string strRoot, string strFolder, string strName)
        {
            if (!setFilename(strRoot, strFolder, strName))
            {
                return "";
            }

            String strTemplateContent = "";
            strTemplateContent = readEntireFileContent(_filename);
            // An empty file gives the same empty result as a failed setFilename, so callers cannot
            // tell the two apart.
            if (strTemplateContent.Length == 0)
            {
                return "";
            }
            return replaceTemplateInfo(strTemplateContent);
        }
    }
}
