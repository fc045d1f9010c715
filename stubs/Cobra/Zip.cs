// Stand-in for the host program's postcode/country settings (Cobra CRM SDK: IZipViewController); not the real
// library: the country code mode of the setup (CobraHost.CountryMode).
using Cobra.Common.Zip.Classes;
using Cobra.Common.Zip.Interfaces;

namespace Cobra.Common.Zip.Classes
{
    public enum ZipCountryMode
    {
        Country2Letter,
        Country3Letter,
        CountryCode,
        CountryCodeVehicle
    }

    /// <summary>Public, as the add-on reads it through dynamic.</summary>
    public class ZipViewController : IZipViewController
    {
        public ZipController ZipController { get; } = new ZipController();
    }

    public class ZipController
    {
        public ZipConfiguration CurrentConfiguration { get; } = new ZipConfiguration();
    }

    public class ZipConfiguration
    {
        public ZipClientSettings ClientSettings { get; } = new ZipClientSettings();
    }

    public class ZipClientSettings
    {
        public ZipCountryMode CountryMode => CobraHost.CountryMode;
    }
}

namespace Cobra.Common.Zip.Interfaces
{
    public interface IZipViewController
    {
        ZipController ZipController { get; }
    }
}
