// Stand-in for the host program's document management (Cobra CRM SDK: IDmsController); not the real library: a file
// added for a record is copied into a folder under SystemPath and its reference written into the record's document field.
using System.IO;
using System.Xml.Linq;
using Cobra.Common.Database.Schema;
using Cobra.Common.DocumentManagement;
using Cobra.Common.DocumentManagement.Interfaces;

namespace Cobra.Common.DocumentManagement.Interfaces
{
    public enum ExternalDocumentOption
    {
        Link,
        Copy
    }

    public interface IDmsController
    {
        bool IsDmsActive { get; }

        /// <summary>The extended DMS (keywords, root directory).</summary>
        bool IsCobraDmsActive { get; }

        bool SuppressUserInterface { get; set; }

        /// <summary>Stores the file for the record's document field and returns the document reference.</summary>
        string AddFile(string folder, string fileName, FieldInfo documentField, ExternalDocumentOption option, int recordId, string description);

        DmsSettings GetSettings();

        /// <summary>Full path of the stored file.</summary>
        string GetDocumentFileName(string documentReference);

        Stream GetDocumentStream(string documentReference);
    }
}

namespace Cobra.Common.DocumentManagement
{
    public class DmsSettings
    {
        /// <summary>XML with the provider's settings, e.g. &lt;Settings&gt;&lt;RootPath&gt;...&lt;/RootPath&gt;&lt;/Settings&gt;.</summary>
        public string ProviderSettings { get; set; }
    }
}

namespace Cobra.Common
{
    internal class DmsController : IDmsController
    {
        public bool IsDmsActive => CobraHost.DmsActive;
        public bool IsCobraDmsActive => CobraHost.CobraDmsActive;
        public bool SuppressUserInterface { get; set; }

        public string AddFile(string folder, string fileName, FieldInfo documentField, ExternalDocumentOption option, int recordId, string description)
        {
            var table = documentField.Table.LogicalName;
            var relative = Path.Combine("DMS", table, recordId.ToString(), folder ?? "");
            Directory.CreateDirectory(Path.Combine(CobraMain.SystemPath, relative));
            var name = Path.GetFileName(fileName);
            for (int i = 2; File.Exists(Path.Combine(CobraMain.SystemPath, relative, name)); i++)
            {
                name = $"{Path.GetFileNameWithoutExtension(fileName)} ({i}){Path.GetExtension(fileName)}";
            }
            var reference = Path.Combine(relative, name);
            File.Copy(fileName, Path.Combine(CobraMain.SystemPath, reference));
            CobraHost.Store.Sql.ExecuteNonQuery($"UPDATE [{table}] SET [{documentField.LogicalName}] = @R WHERE [ID] = @ID",
                new[] { "@R", "@ID" }, new object[] { reference, recordId });
            CobraMain.Logger.Debug($"Host | DMS {reference} ({description})");
            return reference;
        }

        public DmsSettings GetSettings() =>
            new DmsSettings { ProviderSettings = new XElement("Settings", new XElement("RootPath", CobraHost.DmsRootPath ?? "")).ToString() };

        public string GetDocumentFileName(string documentReference) => Path.Combine(CobraMain.SystemPath, documentReference);

        public Stream GetDocumentStream(string documentReference) => File.OpenRead(GetDocumentFileName(documentReference));
    }
}
