/*
 * Decides whether the program may run. A demo installation passes at once. Otherwise a licence
 * file in the system folder is read as text, decoded and validated, then checked for expiry. Each
 * failure shows one German error box and returns false. LoadStream returns null when the file is
 * absent, and CheckLic reports that case as a missing licence file.
 */
using System;
using System.IO;
using System.Text;
using Cobra.Common;
using Contracts.Data;
using LicenceBL;

namespace EvroTra.XRechnung.Common.Handler
{
    public class AgvHandler
    {
        /// <summary>
        /// Returns true for a demo version, for a valid licence with no expiry date, or for one
        /// whose expiry lies after the current moment; otherwise it shows exactly one error message
        /// and returns false.
        /// </summary>
        public static bool CheckLic()
        {
            if (CobraMain.Container.ResolveType<Cobra.Common.SystemInfo.ICobraSystemInfo>().DemoVersion)
            {
                LoggerHandler.Debug("Demo-Version");
                return true;
            }
            string xml = LoadStream();
            if (!string.IsNullOrEmpty(xml))
            {
                LicenceData licence = LicenceBL.Crypto.DecodeLicenceData(xml);
                if (LicenceBL.Crypto.IsValidLicence(licence))
                {
                    // A licence without an expiry date never expires.
                    if (!licence.LicenceExpireDate.HasValue)
                    {
                        LoggerHandler.Debug("License is valid.");
                        return true;
                    }
                    // The comparison uses the current local date and time, not just today's date.
                    if (licence.LicenceExpireDate > DateTime.Now)
                    {
                        LoggerHandler.Debug("License is valid.");
                        return true;
                    }
                    string message = string.Format("Diese Lizenz ist am {0:dd.MM.yyyy} abgelaufen.", licence.LicenceExpireDate);
                    MessageBoxHandler.Error(message, "E-Rechnung");
                }
                else
                {
                    MessageBoxHandler.Error("Es ist keine Lizenz vorhanden.", "E-Rechnung");
                }
                return false;
            }
            else
            {
                MessageBoxHandler.Error("Es wurde keine Lizenzdatei gefunden.", "E-Rechnung");
            }
            return false;
        }

        /// <summary>
        /// Returns the whole file text, or null when the file does not exist; an empty file yields
        /// an empty string, which CheckLic treats like a missing file.
        /// </summary>
        private static string LoadStream()
        {
            string path = Path.Combine(CobraMain.SystemPath, "Winplus.lic");
            string xml = null;
            if (File.Exists(path))
            {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Encoding.Unicode means UTF-16 little endian, unless the reader detects a
                    // different byte order mark at the start of the file.
                    using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                    {
                        xml = sr.ReadToEnd();
                    }
                }
            }
            return xml;
        }
    }
}
