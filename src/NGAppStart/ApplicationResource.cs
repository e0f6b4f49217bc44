/*
 * Loads AppConfig.xml from the startup folder into one shared instance, created on first use, and
 * answers XPath queries relative to the file's settings element. The setters change only the
 * in-memory document, and Save writes the whole document back to the same file. Lookups return an
 * empty string on any failure, and setters return false.
 */
using System;
using System.Xml;
using System.IO;
using System.Windows.Forms;

namespace NGAppStart
{
    public class ApplicationResource
    {
        XmlElement _Settings;
        XmlElement _ApplicationData;
        XmlElement _Paths;
        XmlElement _Root;

        static ApplicationResource _AppResource;
        /// <summary>
        /// Creates the instance on the first call and returns that same object afterwards, so the
        /// file is read only once per process.
        /// </summary>
        public static ApplicationResource GetManager()
        {
            if (_AppResource == null)
            {
                _AppResource = new ApplicationResource();
            }

            return _AppResource;
        }

        XmlDocument _AppConfig = new XmlDocument();
        private ApplicationResource()
        {
            // If the file is missing, the method returns early and every cached element stays
            // null. Each getter then catches the failure and returns an empty string, and each
            // setter returns false.
            if (!File.Exists(Application.StartupPath + @"\AppConfig.xml"))
            {
                return;
            }

            XmlReader reader = XmlReader.Create(Application.StartupPath + @"\AppConfig.xml");
            try
            {
                _AppConfig.Load(reader);
            }
            finally
            {
                reader.Close();
            }

            _Root = _AppConfig.DocumentElement;
            _Settings = _Root["settings"];
            _ApplicationData = _Root["application"];
            _Paths = _Root["paths"];
        }

        public string GetSettingNode(string XPath)
        {
            string sValue;
            try
            {
                // The XPath is evaluated under the settings element and the value of the node's
                // first child is read. A missing node, or a node with no children, throws and is
                // caught. A first child that is an element gives a null value, which becomes an
                // empty string.
                sValue = _Settings.SelectSingleNode(XPath).FirstChild.Value;
                if (sValue == null)
                {
                    sValue = "";
                }
            }
            catch
            {
                return "";
            }

            // The token is replaced by a path that still holds an unexpanded environment variable.
            // For example, "%DOCUMENTPATH%\Logs" becomes "%PUBLIC%\Documents\Logs" on major
            // version 6 or later.
            if (sValue.Contains("%DOCUMENTPATH%"))
            {
                sValue = sValue.Replace("%DOCUMENTPATH%",
                    ((Environment.OSVersion.Version.Major == 5) ?
                    @"%ALLUSERSPROFILE%\Documents" : @"%PUBLIC%\Documents"));

            }
        
            return sValue;
        }

        public string GetSettingAttribute(string XPath, string Attribute)
        {
            string sValue;
            try
            {
                sValue = _Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(Attribute).Value;
                if (sValue == null)
                {
                    sValue = "";
                }
            }
            catch
            {
                return "";
            }
            
            return sValue;
        }

        public bool SetSettingAttribute(string XPath, string TargetAttribute, string TargetValue)
        {
            if ((XPath == null) || (TargetAttribute == null) || (TargetValue == null))
            {
                return false;
            }
            try
            {
                // Only an attribute that already exists can be changed. A missing node or
                // attribute throws, which is caught and returned as false.
                _Settings.SelectSingleNode(XPath).Attributes.GetNamedItem(TargetAttribute).Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SetSettingNode(string XPath, string TargetValue)
        {
            if ((XPath == null) || (TargetValue == null))
            {
                return false;
            }
            try
            {
                _Settings.SelectSingleNode(XPath).FirstChild.Value = TargetValue;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //Save Application Config file details
        public bool Save()
        {
            try
            {
                // Overwrites AppConfig.xml with the whole in-memory document, indented and UTF-8
                // encoded. Any exception, such as a read-only file, yields false.
                XmlTextWriter writer = new XmlTextWriter(Application.StartupPath + @"\AppConfig.xml",
                    System.Text.Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                _AppConfig.WriteTo(writer);
                writer.Flush();
                writer.Close();

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
