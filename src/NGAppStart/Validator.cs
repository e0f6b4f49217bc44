using System;
using System.IO;
using System.Xml.Linq;

namespace NGAppStart
{
    public class Validator
    {
        // Stores the hash of the file's own text as an attribute of its root element
        public static void AddSelfHash(string filePath)
        {
            string hash = HashComputer.GetHash(File.ReadAllText(filePath));
            XDocument document = XDocument.Load(filePath);
            document.Root.SetAttributeValue("hash", hash);
            document.Save(filePath);
        }
    }
}
