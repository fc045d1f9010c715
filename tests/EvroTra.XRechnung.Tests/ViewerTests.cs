/*
 * Builds an invoice XML with the ZUGFeRD library, wraps it in a PDF or a mail file where needed,
 * and passes the result to Writer, which renders a PDF. The tests then read that PDF's words back
 * with PdfPig and look for the expected rows. Mail files first go through EmlHandler or
 * MsgHandler, whose GetAttachments returns the paths of the invoice files it finds. All inputs and
 * outputs are temporary files with unique names. The last test shows that Writer's constructor
 * already rejects inputs that hold no invoice.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Pdf;
using DevExpress.XtraPrinting;
using DevExpress.XtraRichEdit;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Viewer.Entities.Invoice;
using OpenMcdf;
using s2industries.ZUGFeRD;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// An XRechnung XML, a ZUGFeRD PDF or a mail carrying one becomes a readable PDF.
    /// </summary>
    public class ViewerTests
    {
        // The invoice is made through the ZUGFeRD stand-in's Save, as XRechnungsHandler makes it; change, when given, alters it before the save.
        private static string MakeInvoiceXml(Action<InvoiceDescriptor> change = null)
        {
            InvoiceDescriptor einvoice = InvoiceDescriptor.CreateInvoice("RE-4711", new DateTime(2025, 3, 14), CurrencyCodes.EUR, "");
            einvoice.SetSeller("Muster Software GmbH", "80331", "München", "Marktplatz 1", CountryCodes.DE);
            einvoice.AddSellerTaxRegistration("DE111222333", TaxRegistrationSchemeID.VA);
            einvoice.SetBuyer("Beispiel AG", "10115", "Berlin", "Hauptstraße 5", CountryCodes.DE, "K-100");
            einvoice.SetBuyerContact("Erika Beispiel", email: "erika@beispiel.example");
            einvoice.SetPaymentMeans(PaymentMeansTypeCodes.SEPACreditTransfer);
            einvoice.AddCreditorFinancialAccount(iban: "DE02100100109307118603", bic: "PBNKDEFFXXX", accountName: "Muster Software GmbH");
            einvoice.AddTradeLineItem(name: "Beratung", netUnitPrice: 100m, grossUnitPrice: 100m, unitCode: QuantityCodes.HUR, billedQuantity: 3m,
                taxType: TaxTypes.VAT, categoryCode: TaxCategoryCodes.S, lineTotalAmount: 300m, taxPercent: 19m, sellerAssignedID: "B-01");
            einvoice.AddTradeLineItem(name: "Lizenz", netUnitPrice: 50m, grossUnitPrice: 50m, unitCode: QuantityCodes.C62, billedQuantity: 2m,
                taxType: TaxTypes.VAT, categoryCode: TaxCategoryCodes.S, lineTotalAmount: 100m, taxPercent: 19m, sellerAssignedID: "L-02");
            einvoice.AddTradeAllowance(null, CurrencyCodes.EUR, 40m, reason: "Treuerabatt", taxType: TaxTypes.VAT, categoryCode: TaxCategoryCodes.S, taxPercent: 19m);
            // The allowance is passed as -40 here and shows up with that sign in the rendered tax
            // row.
            einvoice.AddApplicableTradeTax(360m, 19m, 68.40m, TaxTypes.VAT, TaxCategoryCodes.S, -40m);
            einvoice.SetTotals(400m, 0m, 40m, 360m, 68.40m, 428.40m, 0m, 428.40m);
            einvoice.AddTradePaymentTerms("Zahlbar innerhalb 14 Tagen", new DateTime(2025, 3, 28));
            // Runs after every default is set, so a test can remove or add parts of the finished
            // invoice.
            change?.Invoke(einvoice);

            string file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.xml");
            using (FileStream fs = new FileStream(file, FileMode.Create, FileAccess.Write))
            {
                einvoice.Save(fs, Helper.ZUGFeRDVersion, Helper.Profile, options: InvoiceOptionsBuilder.Create().AutomaticallyCleanInvalidCharacters().Build());
            }
            return file;
        }

        // The PDF's words in reading order, one space between them.
        private static string Render(string input)
        {
            // GetTempFileName creates an empty file, which Write then fills with the rendered PDF.
            string pdf = Path.GetTempFileName();
            new Writer(input).Write(pdf);
            using (var document = UglyToad.PdfPig.PdfDocument.Open(pdf))
            {
                // Words from all pages are joined by single spaces, so the assertions match across
                // the layout's line and column breaks.
                return string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
            }
        }

        // A ZUGFeRD PDF as DocumentService makes it: a rendered page with the XML attached.
        private static string MakeZugferdPdf(string xml)
        {
            string pdf = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.pdf");
            using (RichEditDocumentServer srv = new RichEditDocumentServer())
            {
                // This visible page text is not part of the rendered result; only the attachment
                // carries the invoice.
                srv.Document.AppendText("Rechnung RE-4711");
                using (FileStream stream = new FileStream(pdf, FileMode.Create))
                {
                    srv.ExportToPdf(stream, new PdfExportOptions());
                }
            }
            using (PdfDocumentProcessor processor = new PdfDocumentProcessor())
            {
                processor.LoadDocument(pdf);
                // The XML bytes are attached as a ZUGFeRD 2.1 EN16931 invoice and saved over the
                // same file.
                processor.Document.AttachZugferdInvoice(File.ReadAllBytes(xml), PdfZugferdVersion.Version2_1, PdfZugferdConformanceLevel.EN16931);
                processor.SaveDocument(pdf);
            }
            return pdf;
        }

        [Fact]
        public void XmlAndZugferdPdfRenderTheInvoice()
        {
            string xml = MakeInvoiceXml();
            string text = Render(xml);

            // Dates and amounts are formatted in the current culture, so the renderer must format
            // them the same way for the match.
            Assert.Contains($"Rechnung Nr. RE-4711 vom {new DateTime(2025, 3, 14):d}", text);
            Assert.Contains("Verkäufer Name Muster Software GmbH", text);
            Assert.Contains("Käufer Nummer K-100 Name Beispiel AG", text);
            // A row reads position, name, unit price, quantity, the unit code as a word (HUR as
            // Std., C62 as Stk.), tax rate and line total.
            Assert.Contains($"1 Beratung {100m:#,0.00} 3 Std. 19 % {300m:#,0.00}", text);
            Assert.Contains($"2 Lizenz {50m:#,0.00} 2 Stk. 19 % {100m:#,0.00}", text);
            Assert.Contains($"Abschlag Treuerabatt 19 % USt. (Normalsatz) {-40m:#,0.00}", text);
            // The tax row: 400 line sum, -40 allowance, 360 basis, 19 % rate, 68.40 tax.
            Assert.Contains($"USt. (Normalsatz) {400m:#,0.00} {-40m:#,0.00} {360m:#,0.00} 19 % {68.40m:#,0.00}", text);
            Assert.Contains($"Bruttosumme {428.40m:#,0.00}", text);
            Assert.Contains($"Zahlbetrag {428.40m:#,0.00}", text);

            // The PDF must render word for word like its XML, so its own page text adds nothing to
            // the output.
            Assert.Equal(text, Render(MakeZugferdPdf(xml)));
        }

        [Fact]
        public void InvoiceWithoutPaymentMeansAndWithTwoTaxNumbersRenders()
        {
            string text = Render(MakeInvoiceXml(einvoice =>
            {
                // Removing the payment means and the bank accounts checks that the payment block
                // is left out; the second VA registration must appear after the first.
                einvoice.PaymentMeans = null;
                einvoice.CreditorBankAccounts.Clear();
                einvoice.AddSellerTaxRegistration("DE444555666", TaxRegistrationSchemeID.VA);
            }));

            Assert.Contains("USt-IdNr. DE111222333 USt-IdNr. DE444555666", text);
            // Without a payment means, the payment-type label does not appear at all.
            Assert.DoesNotContain("Zahlungsart", text);
            Assert.Contains($"Zahlbetrag {428.40m:#,0.00}", text);
        }

        [Fact]
        public void MailAttachmentsGiveTheInvoice()
        {
            byte[] xml = File.ReadAllBytes(MakeInvoiceXml());

            string eml = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.eml");
            // A multipart mail with a text part and a base64 XML attachment; only the attachment
            // should come back.
            File.WriteAllText(eml, "From: rechnung@muster.example\r\nSubject: Rechnung RE-4711\r\nMIME-Version: 1.0\r\n" +
                "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Type: text/plain; charset=utf-8\r\n\r\nAnbei die Rechnung.\r\n" +
                "--b1\r\nContent-Type: application/xml; name=\"RE-4711.xml\"\r\nContent-Disposition: attachment; filename=\"RE-4711.xml\"\r\n" +
                "Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(xml, Base64FormattingOptions.InsertLineBreaks) + "\r\n--b1--\r\n");
            var fromEml = EmlHandler.GetAttachments(eml);
            Assert.Single(fromEml);
            // Writer reads the returned path directly.
            Assert.Contains("Rechnung Nr. RE-4711", Render(fromEml[0]));

            string msg = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.msg");
            // Written with OpenMcdf 3.3.0 itself: a subject stream and one attachment storage.
            using (RootStorage root = RootStorage.Create(msg))
            {
                // The subject stream is written as UTF-16 text.
                byte[] subject = Encoding.Unicode.GetBytes("Rechnung RE-4711");
                using (CfbStream stream = root.CreateStream("__substg1.0_0037001F"))
                {
                    stream.Write(subject, 0, subject.Length);
                }
                // One attachment storage holds the raw invoice bytes in a data stream.
                using (CfbStream stream = root.CreateStorage("__attach_version1.0_#00000000").CreateStream("__substg1.0_37010102"))
                {
                    stream.Write(xml, 0, xml.Length);
                }
            }
            var fromMsg = MsgHandler.GetAttachments(msg);
            Assert.Single(fromMsg);
            // The extracted file keeps the exact bytes.
            Assert.Equal(xml, File.ReadAllBytes(fromMsg[0]));
        }

        [Fact]
        public void MailAttachments_InvoiceWithByteOrderMarkOrInAnEmbeddedMessage_EachOnce()
        {
            byte[] xml = File.ReadAllBytes(MakeInvoiceXml());
            // The same invoice with the UTF-8 byte order mark in front.
            byte[] bomXml = Encoding.UTF8.GetPreamble().Concat(xml).ToArray();

            string eml = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.eml");
            // The part has no Content-Type, only a disposition with a file name, and must still be
            // found.
            File.WriteAllText(eml, "Content-Type: multipart/mixed; boundary=\"b1\"\r\n\r\n--b1\r\nContent-Disposition: attachment; filename=\"RE-4711.xml\"\r\n" +
                "Content-Transfer-Encoding: base64\r\n\r\n" + Convert.ToBase64String(bomXml) + "\r\n--b1--\r\n");
            // The byte order mark is kept in the extracted file.
            Assert.Equal(bomXml, File.ReadAllBytes(EmlHandler.GetAttachments(eml).Single()));

            // A forwarded mail: an attached message that holds the invoice; beside it the invoice with a byte order mark.
            string msg = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.msg");
            using (RootStorage root = RootStorage.Create(msg))
            {
                // Attachment 0 is itself a message storage whose own attachment holds the plain
                // invoice.
                Storage embedded = root.CreateStorage("__attach_version1.0_#00000000").CreateStorage("__substg1.0_3701000D");
                using (CfbStream stream = embedded.CreateStorage("__attach_version1.0_#00000000").CreateStream("__substg1.0_37010102"))
                {
                    stream.Write(xml, 0, xml.Length);
                }
                using (CfbStream stream = root.CreateStorage("__attach_version1.0_#00000001").CreateStream("__substg1.0_37010102"))
                {
                    stream.Write(bomXml, 0, bomXml.Length);
                }
            }
            // Expected in storage order, the nested invoice first and the top-level one second,
            // each only once; the embedded message yields no file of its own.
            Assert.Equal(new[] { xml, bomXml }, MsgHandler.GetAttachments(msg).Select(File.ReadAllBytes));
        }

        [Fact]
        public void NoInvoiceThrows()
        {
            string text = Path.GetTempFileName();
            File.WriteAllText(text, "Keine Rechnung");
            // Plain text already fails in the constructor, before any Write.
            Assert.ThrowsAny<Exception>(() => new Writer(text));

            string otherXml = Path.GetTempFileName();
            File.WriteAllText(otherXml, "<?xml version=\"1.0\"?><Bestellung><Nr>1</Nr></Bestellung>");
            // Well-formed XML that is not an invoice fails as well.
            Assert.ThrowsAny<Exception>(() => new Writer(otherXml));

            string plainPdf = Path.GetTempFileName();
            using (RichEditDocumentServer srv = new RichEditDocumentServer())
            using (FileStream stream = new FileStream(plainPdf, FileMode.Create))
            {
                srv.Document.AppendText("Ein Brief");
                srv.ExportToPdf(stream, new PdfExportOptions());
            }
            // A PDF with no attached invoice fails like the other inputs.
            Assert.ThrowsAny<Exception>(() => new Writer(plainPdf));
        }
    }
}
