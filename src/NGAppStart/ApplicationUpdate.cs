/*
 * Holds the description of one file in an update manifest and turns its source and target entries
 * into usable locations. Each location is stored as a relative path plus a prefix.
 * AbsoluteSourcePath and AbsoluteTargetPath pass that pair to getAbsolutePath, which picks a base
 * from the prefix and joins the path onto it. All string properties start out non-null, so an
 * unset pair reaches the resolver as empty strings.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Linq;
using System.Security.Cryptography;

namespace NGAppStart
{
    public class ApplicationUpdate
    {
        /// <summary>
        /// These are the prefix tokens that getAbsolutePath recognises; it compares against them
        /// ignoring case and surrounding spaces.
        /// </summary>
        public const string URL_PREFIX_APP_ROOT = "%AppRoot%";
        public const string URL_PREFIX_APP_DATA = "%AppData%";
        public const string URL_PREFIX_DRIVER_ROOT = "%DrvRoot%";

        string _Name = "";
        public string Name
        {
            set
            {
                _Name = value;
            }
            get
            {
                return _Name;
            }
        }
        
        string _Version = "";
        public string Version
        {
            set
            {
                _Version = value;
            }
            get
            {
                return _Version;
            }
        }
        
        string _Type = "";
        public string Type
        {
            set
            {
                _Type = value;
            }
            get
            {
                return _Type;
            }
        }

        /// <summary>
        /// Defaults to "Common", a value the manifest's operating-system filter always keeps.
        /// </summary>
        string _FileType = "Common";
        public string FileType
        {
            set
            {
               _FileType = value;
            }
            get
            {
                return _FileType;
            }
        }

        public string AbsoluteSourcePath
        {
            get
            {
                return getAbsolutePath(this.SourceURIPrefix, this.SourceURI);
            }
        }

        string _SourceURI = "";
        public string SourceURI
        {
            set
            {
                _SourceURI = value;
            }
            get
            {
                return _SourceURI;
            }
        }

        string _SourceURIPrefix = "";
        public string SourceURIPrefix
        {
            set
            {
                _SourceURIPrefix = value;
            }
            get
            {
                return _SourceURIPrefix;
            }
        }

        public string AbsoluteTargetPath
        {
            get
            {
                return getAbsolutePath(this.TargetURIPrefix, this.TargetURI);
            }
        }

        string _TargetURI = "";
        public string TargetURI
        {
            set
            {
                _TargetURI = value;
            }
            get
            {
                return _TargetURI;
            }
        }

        string _TargetURIPrefix = "";
        public string TargetURIPrefix
        {
            set
            {
                _TargetURIPrefix = value;
            }
            get
            {
                return _TargetURIPrefix;
            }
        }

        long _SizeInBytes;
        public long SizeInBytes
        {
            set
            {
                _SizeInBytes = value;
            }
            get
            {
                return _SizeInBytes;
            }
        }

        string _FileAttributes = "R-W-X";
        public string FileAttributes
        {
            set
            {
                _FileAttributes = value;
            }
            get
            {
                return _FileAttributes;
            }
        }

        string _CheckSum = "";
        public string CheckSum
        {
            set
            {
                _CheckSum = value;
            }
            get
            {
                return _CheckSum;
            }
        }

        bool _RebootRequired;
        public bool RebootRequired
        {
            set
            {
                _RebootRequired = value;
            }
            get
            {
                return _RebootRequired;
            }
        }

        private string getAbsolutePath(string uriPrefix, string relativePath)
        {
            // Leading backslashes and then leading slashes are removed. This makes the path join
            // below the base instead of replacing the base's path from the root.
            string strippedPath = relativePath.Trim().TrimStart(new char[]{'\\'});
            Uri uriBase;
            string localizedPath = strippedPath.TrimStart(new char[] { '/' });

            // Each base ends with a directory separator so that Uri combination keeps its last
            // folder. For example, prefix "%AppRoot%", path "\bin\a.dll" and startup folder C:\App
            // give C:\App\bin\a.dll.
            if (uriPrefix.ToLower().Trim() == URL_PREFIX_APP_ROOT.ToLower())
            {
                uriBase = new Uri(new Uri(Application.StartupPath + Path.DirectorySeparatorChar),
                    localizedPath);
            }
            else if (uriPrefix.ToLower().Trim() == URL_PREFIX_APP_DATA.ToLower())
            {
                // The base is the shared application-data folder with the product name as a
                // subfolder.
                uriBase = new Uri(new Uri(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + Path.DirectorySeparatorChar + Application.ProductName + Path.DirectorySeparatorChar),
                    localizedPath);
            }
            else if (uriPrefix.ToLower().Trim() == URL_PREFIX_DRIVER_ROOT.ToLower())
            {
                // The base is the Program Files folder plus a fixed vendor subfolder ending in
                // Common.
                uriBase = new Uri(new Uri(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                    + Path.DirectorySeparatorChar + "Pritatro Scanner\\Common" + Path.DirectorySeparatorChar),
                    localizedPath);
            }
            else if (uriPrefix.Trim() != string.Empty)
            {
                // Any other non-empty prefix is used as the base. Trailing backslashes are cut and
                // one separator is added, so "D:\Updates\\" and "D:\Updates" give the same base.
                uriBase = new Uri(new Uri(uriPrefix.Trim().TrimEnd(new char[] { '\\' }) + Path.DirectorySeparatorChar), localizedPath);
            }
            else
            {
                // With an empty prefix, the path must itself be an absolute URI, or the Uri
                // constructor throws UriFormatException.
                uriBase = new Uri(localizedPath);
            }
            // File URIs come back as local Windows paths; anything else, such as an http location,
            // comes back as an absolute URI string.
            if (uriBase.IsFile)
                return uriBase.LocalPath;
            return uriBase.AbsoluteUri;
        }
    }
}
