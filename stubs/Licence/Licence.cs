// Stand-in for the licensing libraries (LicenceBL, LicenceActivation, Contracts.Data); not the real ones:
// it always refuses. No licence decodes, none is valid, activation hands back nothing. No key is made.
using System;
using System.IO;
using System.Text;

namespace Contracts.Data
{
    public class LicenceData
    {
        public string Product { get; set; }
        public DateTime ProductReleaseDate { get; set; }
        public DateTime? LicenceExpireDate { get; set; }
        public string SystemDirectory { get; set; }
    }
}

namespace LicenceBL
{
    using Contracts.Data;

    public static class Crypto
    {
        public static LicenceData DecodeLicenceData(string licence) => null;

        public static bool IsValidLicence(LicenceData licence) => false;
    }
}

namespace LicenceActivation
{
    public class LicenceActivationInterop
    {
        public string ShowActivationWizard(string appCode, string licence) => null;

        public static bool VerifySystemPath(string licenceDirectory, string systemPath) => false;
    }

    public static class ActivationManager
    {
        public static void SaveLicenceStream(string fileName, string licence) => File.WriteAllText(fileName, licence, Encoding.Unicode);
    }
}
