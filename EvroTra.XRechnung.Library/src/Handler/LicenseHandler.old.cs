/*
 * Builds the path of a license file in the system directory, reads it as UTF-16 text and checks
 * the decoded license data. ShowDialog hands the current file content to an activation wizard and
 * saves the returned text only when it passes CheckStream. IsLicenseValid rereads the file and
 * applies stricter checks in a fixed order: decoded validity, product code, release date, expiry
 * and system path. It shows an error box at the first failure. Both methods depend on fullName,
 * which the constructor sets from SystemPath.
 */
using System;
using System.IO;
using System.Text;
using Cobra.Common;
using EvroTra.XRechnung.Common.Handler;
using Path = System.IO.Path;


namespace EvroTra.XRechnung.Library.Handler
{
    internal class LicenseHandler
    {


        private readonly string fullName;

        public readonly string appCode = "XRechnung";

        private readonly string name = "XRechnung.lic";

        /// <summary>
        /// Field initializers run before the constructor body, so this value is already set when
        /// the constructor combines it with the file name into fullName.
        /// </summary>
        private readonly string SystemPath = CobraMain.SystemPath;

        public LicenseHandler()
        {
            fullName = Path.Combine(SystemPath, name);
        }

        public void ShowDialog()
        {
            LicenceActivation.LicenceActivationInterop licenceActivation = new LicenceActivation.LicenceActivationInterop();
            // The wizard receives the existing license text, or null when no file exists, and
            // returns the text to check and possibly save.
            string stream = licenceActivation.ShowActivationWizard(appCode, LoadStream());
            // When the returned text fails the check, nothing is saved and no message is shown, so
            // any existing file stays unchanged.
            if (CheckStream(stream))
            {
                LicenceBL.ActivationManager.SaveLicenceStream(fullName, stream);
                LoggerHandler.Debug("Save valid license.");
                MessageBoxHandler.Info($"{appCode} wurde erfolgreich lizenziert.", "E-Rechnung");
            }
        }

        /// <summary>
        /// Returns null when the file is missing. An existing empty file yields an empty string,
        /// and both callers treat that the same as a missing file.
        /// </summary>
        private string LoadStream()
        {
            string stream = null;

            if (File.Exists(fullName))
            {
                using (FileStream fs = new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Encoding.Unicode reads the bytes as UTF-16 little-endian, so a license file
                    // written in another encoding would decode to different text.
                    using (StreamReader sr = new StreamReader(fs, Encoding.Unicode))
                    {
                        stream = sr.ReadToEnd();
                    }
                }
            }

            return stream;
        }

        /// <summary>
        /// Only checks that the text decodes to data the crypto call accepts. Unlike
        /// IsLicenseValid, it ignores product, dates and system path and shows no error box.
        /// </summary>
        public bool CheckStream(string stream)
        {
            if (!string.IsNullOrEmpty(stream))
            {
                var licenceData = LicenceBL.Crypto.DecodeLicenceData(stream);

                LoggerHandler.Debug("Is the license valid?");
                if (LicenceBL.Crypto.IsValidLicence(licenceData))
                {
                    LoggerHandler.Debug("License is valid.");
                    return true;
                }

                LoggerHandler.Debug("No valid license.");
            }
            else
            {
                LoggerHandler.Debug("No license Steam.");
            }

            return false;
        }


        /// <summary>
        /// Each failed step logs, shows exactly one error box and falls through to return false.
        /// Only a license that passes every nested check returns true.
        /// </summary>
        internal bool IsLicenseValid()
        {
            string stream = LoadStream();

            if (!string.IsNullOrEmpty(stream))
            {
                var licenceData = LicenceBL.Crypto.DecodeLicenceData(stream);

                LoggerHandler.Debug("Is the license valid?");
                if (LicenceBL.Crypto.IsValidLicence(licenceData))
                {
                    LoggerHandler.Debug("Is " + licenceData.Product + " = " + appCode + "?");
                    if (licenceData.Product == appCode)
                    {
                        LoggerHandler.Debug("Is license date in the past?");
                        // A release date in the future is refused. For example, a release date of
                        // 01.07 checked on 15.06 leads to the "erst ab" error.
                        if (licenceData.ProductReleaseDate <= DateTime.Now)
                        {
                            LoggerHandler.Debug("Has the license expired?");

                            // A null expiry date becomes DateTime.MaxValue, so such a license
                            // never expires. The >= comparison still accepts a license at its
                            // exact expiry moment.
                            if ((licenceData.LicenceExpireDate ?? DateTime.MaxValue) >= DateTime.Now)
                            {
                                LoggerHandler.Debug("Is license valid for this system?");
                                // Compares the directory stored in the license with this
                                // instance's SystemPath, so a license copied to another system
                                // fails here.
                                if (LicenceActivation.LicenceActivationInterop.VerifySystemPath(licenceData.SystemDirectory, SystemPath))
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
                                MessageBoxHandler.Error($"Diese Lizenz ist am {licenceData.LicenceExpireDate:dd.MM.yyyy} abgelaufen.", "E-Rechnung");
                                LoggerHandler.Debug($"License is expired. {licenceData.LicenceExpireDate:dd.MM.yyyy}");
                            }
                        }
                        else
                        {
                            MessageBoxHandler.Error($"Diese Lizenz ist erst ab {licenceData.ProductReleaseDate:dd.MM.yyyy} gültig.", "E-Rechnung");
                            LoggerHandler.Debug($"License date is not in the past. {licenceData.ProductReleaseDate:dd.MM.yyyy}");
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
