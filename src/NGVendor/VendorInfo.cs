/*
 * Reads vendor branding from the Vendor folder beside the program. A root element is loaded lazily
 * and supplies the OEM flag and keyed texts. Images are loaded by name from the same folder and
 * come back null when the file is absent.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace NGVendor
{
    // Vendor branding, read from Vendor\VendorInfo.xml and the images beside it (<name>.png)
    public class VendorInfo
    {
        static XElement _Vendor;

        static string VendorPath
        {
            get
            {
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Vendor");
            }
        }

        static XElement Vendor
        {
            get
            {
                // Loaded on first use and kept; while loading keeps failing, every access tries
                // again and throws.
                if (_Vendor == null)
                {
                    _Vendor = XDocument.Load(Path.Combine(VendorPath, "VendorInfo.xml")).Root;
                }
                return _Vendor;
            }
        }

        public static bool IsOEM
        {
            get
            {
                // Only an oem attribute spelled exactly "true" counts; a missing attribute or
                // "True" gives false.
                return (string)Vendor.Attribute("oem") == "true";
            }
        }

        public static string GetText(string key)
        {
            XElement text = Vendor.Elements("text").FirstOrDefault(e => (string)e.Attribute("key") == key);
            return (text == null) ? "" : text.Value;
        }

        public static Image GetImageLegacy(string name)
        {
            string imagePath = Path.Combine(VendorPath, name + ".png");
            return File.Exists(imagePath) ? Image.FromFile(imagePath) : null;
        }
    }
}
