// Stand-in for DevExpress PDF Document API (DevExpress.Pdf); not the real library: opens a PDF through PDFsharp and attaches, lists and reads back embedded files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using SharpDocument = PdfSharp.Pdf.PdfDocument;

namespace DevExpress.Pdf
{
    public enum PdfZugferdVersion { Version2_1 }

    public enum PdfZugferdConformanceLevel { EN16931 }

    /// <summary>A file embedded in a PDF.</summary>
    public class PdfFileAttachment
    {
        public string FileName { get; set; }

        public string Description { get; set; }

        public byte[] Data { get; set; }

        /// <summary>
        /// MimeType is internal in this stub, unlike DevExpress, where it is public. Callers
        /// therefore cannot set it, and attachments they add through AttachFile are written with no
        /// /Subtype entry. Only AttachZugferdInvoice, or a /Subtype read back from the loaded file,
        /// supplies one.
        /// </summary>
        internal string MimeType { get; set; }

        // The PDF/A-3 relation of the file to the document (Alternative for the invoice XML).
        internal string Relationship { get; set; } = "Unspecified";
    }

    public class PdfDocument
    {
        internal PdfDocument(List<PdfFileAttachment> files)
        {
            FileAttachments = files;
        }

        /// <summary>The embedded files: those read from the file, then those attached since.</summary>
        public IList<PdfFileAttachment> FileAttachments { get; }

        /// <summary>Embeds the invoice XML as "factur-x.xml", the file name ZUGFeRD 2.1 gives it.</summary>
        public void AttachZugferdInvoice(byte[] data, PdfZugferdVersion version, PdfZugferdConformanceLevel conformanceLevel)
        {
            FileAttachments.Add(new PdfFileAttachment
            {
                FileName = "factur-x.xml",
                Description = $"ZUGFeRD {version} {conformanceLevel}",
                Data = data,
                MimeType = "text/xml",
                Relationship = "Alternative"
            });
        }
    }

    public class PdfDocumentProcessor : IDisposable
    {
        private SharpDocument pdf;

        public PdfDocument Document { get; private set; }

        public void LoadDocument(string path)
        {
            // Read into memory first, so the same file can be saved over.
            pdf = PdfReader.Open(new MemoryStream(File.ReadAllBytes(path)), PdfDocumentOpenMode.Modify);
            Document = new PdfDocument(EmbeddedFiles.Read(pdf));
        }

        public void AttachFile(PdfFileAttachment attachment) => Document.FileAttachments.Add(attachment);

        public void SaveDocument(string path)
        {
            EmbeddedFiles.Write(pdf, Document.FileAttachments);
            using (FileStream stream = File.Create(path))
            {
                pdf.Save(stream, false);
            }
        }

        public void Dispose() => pdf?.Dispose();
    }

    /// <summary>The catalog's EmbeddedFiles name tree and its AF array (PDF/A-3), read and written with PDFsharp's objects.</summary>
    internal static class EmbeddedFiles
    {
        internal static List<PdfFileAttachment> Read(SharpDocument pdf)
        {
            var files = new List<PdfFileAttachment>();
            Read(pdf.Internals.Catalog.Elements.GetDictionary("/Names")?.Elements.GetDictionary("/EmbeddedFiles"), files);
            return files;
        }

        private static void Read(PdfDictionary node, List<PdfFileAttachment> files)
        {
            if (node == null) return;
            PdfArray names = node.Elements.GetArray("/Names");
            for (int i = 0; names != null && i + 1 < names.Elements.Count; i += 2)
            {
                PdfDictionary spec = names.Elements.GetDictionary(i + 1);
                PdfDictionary streams = spec?.Elements.GetDictionary("/EF");
                PdfDictionary file = streams?.Elements.GetDictionary("/UF") ?? streams?.Elements.GetDictionary("/F");
                if (file?.Stream == null) continue;
                string name = spec.Elements.GetString("/UF");
                string subtype = file.Elements.GetName("/Subtype");
                files.Add(new PdfFileAttachment
                {
                    FileName = name.Length > 0 ? name : spec.Elements.GetString("/F"),
                    Description = spec.Elements.GetString("/Desc"),
                    Data = file.Stream.UnfilteredValue,
                    MimeType = subtype.Length > 1 ? subtype.Substring(1).Replace("#2F", "/").Replace("#2f", "/") : null,
                    Relationship = spec.Elements.GetName("/AFRelationship").TrimStart('/')
                });
            }
            PdfArray kids = node.Elements.GetArray("/Kids");
            for (int i = 0; kids != null && i < kids.Elements.Count; i++) Read(kids.Elements.GetDictionary(i), files);
        }

        /// <summary>Replaces the document's embedded files with the given ones.</summary>
        internal static void Write(SharpDocument pdf, IEnumerable<PdfFileAttachment> attachments)
        {
            PdfDictionary catalog = pdf.Internals.Catalog;
            PdfDictionary names = catalog.Elements.GetDictionary("/Names");
            if (!attachments.Any())
            {
                names?.Elements.Remove("/EmbeddedFiles");
                catalog.Elements.Remove("/AF");
                return;
            }
            if (names == null)
            {
                names = new PdfDictionary(pdf);
                catalog.Elements["/Names"] = names;
            }
            var list = new PdfArray(pdf);
            var related = new PdfArray(pdf);
            // Names in a name tree are sorted.
            foreach (PdfFileAttachment attachment in attachments.OrderBy(a => a.FileName, StringComparer.Ordinal))
            {
                var file = new PdfDictionary(pdf);
                file.Elements.SetName("/Type", "/EmbeddedFile");
                if (!string.IsNullOrEmpty(attachment.MimeType)) file.Elements.SetName("/Subtype", "/" + attachment.MimeType.Replace("/", "#2F"));
                var parameters = new PdfDictionary(pdf);
                parameters.Elements.SetInteger("/Size", attachment.Data.Length);
                file.Elements["/Params"] = parameters;
                file.CreateStream(attachment.Data);
                pdf.Internals.AddObject(file);
                var streams = new PdfDictionary(pdf);
                streams.Elements["/F"] = file.Reference;
                streams.Elements["/UF"] = file.Reference;
                var spec = new PdfDictionary(pdf);
                spec.Elements.SetName("/Type", "/Filespec");
                spec.Elements["/F"] = Text(attachment.FileName);
                spec.Elements["/UF"] = Text(attachment.FileName);
                if (attachment.Description != null) spec.Elements["/Desc"] = Text(attachment.Description);
                spec.Elements.SetName("/AFRelationship", "/" + attachment.Relationship);
                spec.Elements["/EF"] = streams;
                pdf.Internals.AddObject(spec);
                list.Elements.Add(Text(attachment.FileName));
                list.Elements.Add(spec.Reference);
                related.Elements.Add(spec.Reference);
            }
            var tree = new PdfDictionary(pdf);
            tree.Elements["/Names"] = list;
            names.Elements["/EmbeddedFiles"] = tree;
            catalog.Elements["/AF"] = related;
        }

        private static PdfString Text(string value) =>
            value.Any(c => c > 127) ? new PdfString(value, PdfStringEncoding.Unicode) : new PdfString(value);
    }
}
