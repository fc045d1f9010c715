// Stand-in for DevExpress RichEdit's document server (DevExpress.XtraRichEdit); not the real library: holds a plain document, loads Word files and writes a simple PDF.
using System;
using System.IO;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
    public enum DocumentFormat { OpenXml }

    public class RichEditDocumentServer : IDisposable
    {
        public Document Document { get; } = new Document();

        public void LoadDocument(string fileName) => Document.LoadDocument(fileName);

        /// <summary>Writes the document's text as PDF pages, with the options' attachments embedded.</summary>
        public void ExportToPdf(Stream stream, PdfExportOptions options) => PdfWriter.Write(Document, stream, options);

        public void Dispose() { }
    }
}
