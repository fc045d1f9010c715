/*
 * Reads and writes key/value entries in an INI file through the Windows profile functions in
 * kernel32. Each instance is bound to the one file path passed to its constructor, and every read
 * or write goes straight to that file with no caching in between. The static file property holds a
 * default file name, which the instance methods themselves do not use.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace EvroTra.XRechnung.Common.Handler
{
    public class INIHandler
    {
        #region Publics

        public static string file { get; private set; } = @"E-Rechnung.ini";
        public string path { get; private set; }

        #endregion Publics

        #region Imports

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WritePrivateProfileString(string section, 
            string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        #endregion Imports

        #region Construction

        public INIHandler(string path)
        {
            this.path = path;
        }

        #endregion Construction

        #region Methods

        public void WriteValue(string section, string key, string value)
        {
            // The API's return value is discarded, so a failed write raises no exception here.
            WritePrivateProfileString(section, key, value, path);
        }

        public string ReadValue(string section, string key)
        {
            StringBuilder builder = new StringBuilder(255);
            // A missing section or key yields the empty default string, and a value longer than
            // the 255-character buffer comes back cut short.
            GetPrivateProfileString(section, key, "", builder, builder.Capacity, path);
            return builder.ToString();
        }

        #endregion Methods
    }
}
