/*
 * Loads, checks and stores the licence file for the add-in. The licence is a text file named by
 * name inside CobraMain.SystemPath. LoadStream reads it, and both CheckStream and IsLicenseValid
 * decode its text with Crypto. ShowDialog hands the current text to the activation wizard and
 * writes the wizard's result back only when it passes CheckStream. IsLicenseValid is the stricter
 * check: it also tests product, release date, expiry and system path, and reports the first
 * failure to the user in a German message box.
 */
using Cobra.Common;
using EvroTra.XRechnung.Common.Handler;
using LicenceActivation;
using LicenceBL;
using System;
using System.IO;
using System.Text;

namespace EvroTra.XRechnung.Library.Handler
{
    internal class LicenseHandler
    {
        /// <summary>
        /// Passed to the activation wizard and compared with the decoded Product in IsLicenseValid,
        /// so a licence issued for another product fails there.
        /// </summary>
        public readonly string appCode = "XRechnung";
        private readonly string name = "XRechnung.lic";
        private readonly string fullName;
        /// <summary>
        /// Taken once when the instance is created and used both to build fullName and for the
        /// system-path check in IsLicenseValid.
        /// </summary>
        private readonly string SystemPath = CobraMain.SystemPath;

        public LicenseHandler()
        {
            fullName = Path.Combine(SystemPath, name);
        }

        public void ShowDialog()
        {
            LicenceActivationInterop licenceActivation = new LicenceActivationInterop();
            // The wizard gets the existing licence text, or null when no file exists. If its
            // result fails CheckStream, nothing is saved and no message is shown.
            string stream = licenceActivation.ShowActivationWizard(appCode, LoadStream());
            if (CheckStream(stream))
            {
                ActivationManager.SaveLicenceStream(fullName, stream);
                LoggerHandler.Debug("Save valid license.");
                MessageBoxHandler.Info($"{appCode} wurde erfolgreich lizenziert.", "E-Rechnung");
            }
        }

        private string LoadStream()
        {
            string stream = null;
            if (File.Exists(fullName))
            {
                // FileShare.Read lets other readers open the file while it is read. The text is
                // decoded as UTF-16 (Encoding.Unicode) unless a byte order mark says otherwise.
                using (FileStream file = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    using (StreamReader reader = new StreamReader(file, Encoding.Unicode))
                        stream = reader.ReadToEnd();
                }
            }
            // Null when the file does not exist. Both callers treat null and empty text the same
            // way.
            return stream;
        }

        /// <summary>
        /// Only checks that the text is non-empty and that Crypto accepts the decoded data. It does
        /// not check product, dates or system, and it shows no message box, which is why ShowDialog
        /// uses it to screen the wizard result.
        /// </summary>
        public bool CheckStream(string stream)
        {
            if (!string.IsNullOrEmpty(stream))
            {
                var data = Crypto.DecodeLicenceData(stream);
                LoggerHandler.Debug("Is the license valid?");
                if (Crypto.IsValidLicence(data))
                {
                    LoggerHandler.Debug("License is valid.");
                    return true;
                }
                else
                    LoggerHandler.Debug("No valid license.");
            }
            else
                LoggerHandler.Debug("No license Steam.");
            return false;
        }

        /// <summary>
        /// Runs the checks in a fixed order: decode, Crypto validity, product, release date,
        /// expiry, system path. Each check is reached only if the previous one passed. The first
        /// failure shows an error box, logs, and returns false.
        /// </summary>
        internal bool IsLicenseValid()
        {
            string stream = LoadStream();
            if (!string.IsNullOrEmpty(stream))
            {
                var data = Crypto.DecodeLicenceData(stream);
                LoggerHandler.Debug("Is the license valid?");
                if (Crypto.IsValidLicence(data))
                {
                    LoggerHandler.Debug($"Is {data.Product} = {appCode}?");
                    if (data.Product == appCode)
                    {
                        LoggerHandler.Debug("Is license date in the past?");
                        // The release date must be now or earlier. For example, a release date of
                        // tomorrow shows the "erst ab" message with that date.
                        if (data.ProductReleaseDate <= DateTime.Now)
                        {
                            LoggerHandler.Debug("Has the license expired?");
                            // A missing expiry date becomes DateTime.MaxValue, so such a licence
                            // never expires. An expiry exactly equal to now still passes.
                            if ((data.LicenceExpireDate ?? DateTime.MaxValue) >= DateTime.Now)
                            {
                                LoggerHandler.Debug("Is license valid for this system?");
                                // Passes the licensed directory and the current SystemPath to
                                // VerifySystemPath. A false result is reported as a licence for
                                // another system.
                                if (LicenceActivationInterop.VerifySystemPath(data.SystemDirectory, SystemPath))
                                {
                                    LoggerHandler.Debug("License is valid.");
                                    return true;
                                }
                                else
                                {
                                    MessageBoxHandler.Error($"{appCode} wurde für ein anderes System lizenziert.", "E-Rechnung");
                                    LoggerHandler.Debug("License is not valid for this system?");
                                }
                            }
                            else
                            {
                                MessageBoxHandler.Error($"Diese Lizenz ist am {data.LicenceExpireDate:dd.MM.yyyy} abgelaufen.", "E-Rechnung");
                                LoggerHandler.Debug($"License is expired. {data.LicenceExpireDate:dd.MM.yyyy}");
                            }
                        }
                        else
                        {
                            MessageBoxHandler.Error($"Diese Lizenz ist erst ab {data.ProductReleaseDate:dd.MM.yyyy} gültig.", "E-Rechnung");
                            LoggerHandler.Debug($"License date is not in the past. {data.ProductReleaseDate:dd.MM.yyyy}");
                        }
                    }
                    else
                    {
                        MessageBoxHandler.Error("Diese Lizenz ist Ungültige.", "E-Rechnung");
                        LoggerHandler.Debug("License is not " + appCode);
                    }
                }
                else
                {
                    // A file that exists but fails Crypto validation gets the same "no licence"
                    // message as a missing file.
                    MessageBoxHandler.Error("Es ist keine Lizenz vorhanden.", "E-Rechnung");
                    LoggerHandler.Debug("No valid license.");
                }
            }
            else
            {
                MessageBoxHandler.Error("Es ist keine Lizenz vorhanden.", "E-Rechnung");
                LoggerHandler.Debug("No license Steam.");
            }
            return false;
        }
    }
}
