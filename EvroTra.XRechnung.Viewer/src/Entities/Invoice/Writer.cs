using System;
using System.IO;
using System.Linq;
using DevExpress.Pdf;

namespace EvroTra.XRechnung.Viewer.Entities.Invoice
{
    /// <summary>
    /// Renders an XRechnung XML or a ZUGFeRD PDF as a readable PDF. A PDF is not read itself: its
    /// embedded invoice XML is written to a temp file first, and InvoiceWriter renders that file.
    /// </summary>
    public class Writer
    {
        private readonly InvoiceWriter invoiceWriter;

        /// <summary>
        /// Throws when the file is neither an invoice XML nor a PDF carrying one; the viewer shows
        /// the message.
        /// </summary>
        public Writer(string fileName)
        {
            invoiceWriter = new InvoiceWriter(IsPdf(fileName) ? GetInvoiceXml(fileName) : fileName);
        }

        public void Write(string outputFileName)
        {
            invoiceWriter.Write(outputFileName);
        }

        /// <summary>
        /// Decided by the content, because stored documents and mail attachments may come as temp
        /// files without their extension.
        /// </summary>
        private static bool IsPdf(string fileName)
        {
            byte[] head = new byte[4];
            using (FileStream stream = File.OpenRead(fileName))
            {
                return stream.Read(head, 0, 4) == 4 && head[0] == '%' && head[1] == 'P' && head[2] == 'D' && head[3] == 'F';
            }
        }

        private static string GetInvoiceXml(string pdfFile)
        {
            using (PdfDocumentProcessor processor = new PdfDocumentProcessor())
            {
                processor.LoadDocument(pdfFile);
                PdfFileAttachment xml = processor.Document.FileAttachments
                    .FirstOrDefault(f => (f.FileName ?? "").EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                if (xml == null)
                {
                    throw new InvalidDataException("Die PDF-Datei enthält keine E-Rechnung (XML-Anhang fehlt).");
                }
                string tempFile = Path.GetTempFileName();
                File.WriteAllBytes(tempFile, xml.Data);
                return tempFile;
            }
        }
    }
}
