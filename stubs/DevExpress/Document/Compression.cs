// Stand-in for DevExpress Compression (DevExpress.Compression); not the real library: writes a ZIP file through System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using Zip = System.IO.Compression;

namespace DevExpress.Compression
{
    public enum EncryptionType { PkZip }

    /// <summary>A ZIP archive of files. Without a password nothing is encrypted, so the encryption type has no effect.</summary>
    public class ZipArchive : IDisposable
    {
        private readonly List<KeyValuePair<string, string>> files = new List<KeyValuePair<string, string>>();

        public EncryptionType EncryptionType { get; set; }

        /// <summary>Adds the files under the given folder of the archive ("/" is its root).</summary>
        public void AddFiles(IEnumerable<string> fileNames, string archivePath)
        {
            string folder = (archivePath ?? "").Replace('\\', '/').Trim('/');
            foreach (string file in fileNames)
            {
                string name = Path.GetFileName(file);
                files.Add(new KeyValuePair<string, string>(folder.Length == 0 ? name : folder + "/" + name, file));
            }
        }

        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            using (var zip = new Zip.ZipArchive(stream, Zip.ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> file in files)
                {
                    using (Stream entry = zip.CreateEntry(file.Key).Open())
                    using (FileStream source = File.OpenRead(file.Value))
                    {
                        source.CopyTo(entry);
                    }
                }
            }
        }

        public void Dispose() { }
    }
}
