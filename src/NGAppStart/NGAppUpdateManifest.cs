/*
 * Reads and writes the update manifest XML: a root element with a version attribute and one File
 * element per file, mapped to a list of ApplicationUpdate objects. LoadManifest fills the list and
 * then drops entries meant for the other processor architecture. SaveManifest writes the same
 * layout back, so LoadManifest can read it, and then hands the file to Validator.AddSelfHash. The
 * writer field is shared between SaveManifest and fileTagWrite, so fileTagWrite works only during
 * a save.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using System.Windows.Forms;

namespace NGAppStart
{
    public class NGAppUpdateManifest
    {
        List<ApplicationUpdate> _FileUpdates = new List<ApplicationUpdate>();
        public string Version { get; set; }
        public List<ApplicationUpdate> FileUpdates
        {
            set
            {
                 _FileUpdates = value;
            }
            get
            {
                return _FileUpdates;
            }
        }

        public NGAppUpdateManifest()
        {
        }

        XmlTextWriter writer;
        public bool LoadManifest(string filePath)
        {
            // The list is cleared first. A failure partway through still leaves the entries parsed
            // so far, and Version if it was set, in place while false is returned.
            FileUpdates.Clear();
            
            try
            {
                XDocument xmlManifest = XDocument.Load(filePath);
                XElement root = xmlManifest.Root;
                Version = root.Attribute("version").Value;
                foreach (XElement file in root.Elements("File"))
                {
                    ApplicationUpdate fileUpdate = new ApplicationUpdate();

                    // The name, version and type attributes are required, as are the SourceURI,
                    // TargetURI, FileSize, FileAttributes and CheckSum elements and the prefix
                    // attributes on the two URI elements. A missing one throws a
                    // NullReferenceException that is caught below; only fileType is optional.
                    fileUpdate.Name = file.Attribute("name").Value;
                    fileUpdate.Version = file.Attribute("version").Value;
                    fileUpdate.Type = file.Attribute("type").Value;
                    fileUpdate.FileType = (file.Attribute("fileType") != null) ?
                        file.Attribute("fileType").Value: "Common";

                    var sourceElement = file.Element("SourceURI");
                    var targetElement = file.Element("TargetURI");
                    var sizeElement = file.Element("FileSize");
                    var attributesElement = file.Element("FileAttributes");
                    var checkSumElement = file.Element("CheckSum");
                    
                    fileUpdate.SourceURI = sourceElement.Value;
                    fileUpdate.SourceURIPrefix = sourceElement.Attribute("prefix").Value;

                    fileUpdate.TargetURI = targetElement.Value;
                    fileUpdate.TargetURIPrefix = targetElement.Attribute("prefix").Value;
                    
                    // The size is parsed with en-US rules, independent of the user's culture. Text
                    // that is not a whole number fails the whole load.
                    fileUpdate.SizeInBytes = long.Parse(sizeElement.Value, new System.Globalization.CultureInfo("en-us", false));
                    
                    fileUpdate.FileAttributes = attributesElement.Value;
                    fileUpdate.CheckSum = checkSumElement.Value;

                    FileUpdates.Add(fileUpdate);
                }
                // Filtering runs only after every entry has parsed successfully.
                filterFilesForOS();
            }
            catch { return false; }
            return true;
        }

        private void filterFilesForOS()
        {
            string osType = NGUtility.Util.Is64BitOperatingSystem() ? "x64" : "x86";
            // Keeps entries whose FileType contains "Common" or the architecture tag, using a
            // case-sensitive substring match, so "x86,x64" survives on either system. FindAll
            // builds a new list, so any reference to the old list still holds the unfiltered
            // entries.
            FileUpdates = FileUpdates.FindAll(s => s.FileType.Contains("Common") || s.FileType.Contains(osType));
        }

        public bool SaveManifest(string filePath)
        {
            // Nothing is caught in this method, so it either returns true or throws.
            writer = new XmlTextWriter(filePath, System.Text.Encoding.UTF8);
            writer.WriteStartDocument();
            writer.Formatting = Formatting.Indented;
            writer.WriteStartElement("NGUpdateMeta");
            writer.WriteAttributeString("version", Version);

            fileTagWrite(FileUpdates);

            writer.WriteEndElement();

            writer.Close();

            // The writer is closed before this call, so the complete file is on disk when
            // Validator.AddSelfHash receives its path.
            Validator.AddSelfHash(filePath);
            return true;
        }

        void fileTagWrite(List<ApplicationUpdate> fileUpdates)
        {
            foreach(ApplicationUpdate updateFile in fileUpdates)
            {
                writer.WriteStartElement("File");
                writer.WriteAttributeString("name", updateFile.Name);
                writer.WriteAttributeString("version", updateFile.Version);
                writer.WriteAttributeString("type", updateFile.Type);
                // fileType is always written, so a reloaded manifest keeps the value that
                // filtering depends on.
                writer.WriteAttributeString("fileType", updateFile.FileType);

                writer.WriteStartElement("SourceURI");
                writer.WriteAttributeString("prefix", updateFile.SourceURIPrefix);
                writer.WriteString(updateFile.SourceURI);
                writer.WriteEndElement();

                writer.WriteStartElement("TargetURI");
                writer.WriteAttributeString("prefix", updateFile.TargetURIPrefix);
                writer.WriteString(updateFile.TargetURI);
                writer.WriteEndElement();

                writer.WriteElementString("FileSize", updateFile.SizeInBytes.ToString());
                writer.WriteElementString("FileAttributes", updateFile.FileAttributes);
                writer.WriteElementString("CheckSum", updateFile.CheckSum);
                writer.WriteEndElement();
            }
        }
    }
}
