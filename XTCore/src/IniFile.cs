/*
 * Reads and writes string values in an INI file at path through the kernel32 private-profile
 * functions, so it needs a platform that provides kernel32.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace XTCore
{
        public class IniFile
        {
            public string path;

            [DllImport("kernel32")]
            static extern long WritePrivateProfileString(string section,
                string key, string val, string filePath);

            [DllImport("kernel32")]
            static extern int GetPrivateProfileString(string section,
                     string key, string def, StringBuilder retVal,
                int size, string filePath);

            public IniFile(string INIPath)
            {
                path = INIPath;
            }

            public void IniWriteValue(string Section, string Key, string Value)
            {
                // The native return value is discarded, so a failed write goes unreported.
                WritePrivateProfileString(Section, Key, Value, this.path);
            }

            public string IniReadValue(string Section, string Key)
            {
                // The 255-character buffer cuts longer values short. A missing key or section
                // yields the empty default.
                StringBuilder temp = new StringBuilder(255);
                GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
                return temp.ToString();
            }
        }
}
