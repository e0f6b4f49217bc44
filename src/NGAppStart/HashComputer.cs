/*
 * Produces MD5 digests as 32-character lowercase hexadecimal strings, either of a text or of a
 * file's contents.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Windows.Forms;

namespace NGAppStart
{
    public class HashComputer
    {
        public static string GetHash(string text)
        {
            // md5 Algorithm source
            MD5 md5 = MD5.Create();
            
            // Encoding.Default is the system ANSI code page, so text with non-ASCII characters can
            // hash differently on machines with different code pages.
            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(text));
            StringBuilder builder = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                builder.Append(hash[i].ToString("x2"));
            }
            return builder.ToString();
        }

        public static string GetFileMD5HashHEX(FileInfo file)
        {
            // The whole file is streamed through MD5; a file that does not exist throws here.
            FileStream stream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
            MD5 md5 = MD5.Create();
            byte[] hash = md5.ComputeHash(stream);
            String str = string.Empty;
            for (int i = 0; i < hash.Length; i++)
            {
                str += hash[i].ToString("x2");
            }
            stream.Close();
            return str;
        }
    }
}
