using System.IO;

namespace EvroTra.XRechnung.Common.Properties
{
    /// <summary>
    /// The default Word templates, embedded in the assembly from the Resources folder: main
    /// template and Position template (table 0 = line layout, table 1 = charge layout), each in
    /// the standard and the Welveria layout.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] Rechnung => GetFile("Rechnung.dotx");
        internal static byte[] Position => GetFile("Position.dotx");
        internal static byte[] Welveria_Rechnung => GetFile("Welveria_Rechnung.dotx");
        internal static byte[] Welveria_Position => GetFile("Welveria_Position.dotx");

        /// <summary>
        /// Reads the file anew on every call, so each caller gets its own copy of the bytes.
        /// </summary>
        private static byte[] GetFile(string name)
        {
            using Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("EvroTra.XRechnung.Common.Resources." + name);
            using MemoryStream memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }
    }
}
