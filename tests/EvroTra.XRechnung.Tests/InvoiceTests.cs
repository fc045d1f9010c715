/*
 * Tests single-invoice creation from end to end against a test host. Create runs the window's
 * checks in a fixed order and calls XRechnungsHandler.CreateInvoices for the one record only when
 * every check passes. Each test builds an InvoiceSetup and may change the format, add records or
 * edit a template first. It then checks the result: the DMS file linked through the record's
 * DOKUMENT field, the XML or PDF inside it, the contact entry and the host messages. The refusal
 * test shows that a declined or failed run writes no DMS file, no contact and no document date.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Data;
using Cobra.Common.DocumentManagement.Interfaces;
using DevExpress.XtraRichEdit;
using DevExpress.XtraRichEdit.API.Native;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using s2industries.ZUGFeRD;
using UglyToad.PdfPig;
using Xunit;
using ZXing;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// Einzelrechnung: the checks of the CreateSingle window, then XRechnungsHandler, for one invoice record.
    /// </summary>
    public class InvoiceTests : HostTest
    {
        // What CreateSingle checks on OK, then what RibbonService.ActionSingle runs after the window.
        private static bool Create(InvoiceSetup setup)
        {
            // The format is read fresh from the database, so any changes a test saved with
            // UpdateSetting before calling Create are included.
            var setting = new SqlService().GetSetting(setup.FormatId);
            var checks = new CreateService();
            // The && chain stops at the first check that fails, so later checks and the handler
            // never run; a refusal shows up as false plus whatever message that check produced.
            if (!(checks.IsSettingValid(setting) && checks.CheckAdditionalFields(setting) && checks.TemplateExists(setting) &&
                  checks.IsDmsActive(setting) && checks.CheckIsoFormat() && checks.CheckFilter(setting, setup.InvoiceId) &&
                  checks.HaveDocument(setting, setup.InvoiceId)))
            {
                return false;
            }
            // Only the one invoice id from the setup is passed, so exactly one record is
            // processed.
            return new XRechnungsHandler().CreateInvoices(setting, new List<int> { setup.InvoiceId });
        }

        private static DynamicClass Record(string table, int id) => Helper.GetRecord(table, id);

        /// <summary>
        /// DOKUMENT holds the document reference on the invoice record; the DMS controller resolves
        /// it to a file path on disk.
        /// </summary>
        private static string DmsFile(DynamicClass invoice) =>
            CobraMain.Container.ResolveType<IDmsController>().GetDocumentFileName((string)invoice.GetMemberValue("DOKUMENT"));

        private static string[] DmsFiles()
        {
            string dms = Path.Combine(CobraMain.SystemPath, "DMS");
            // Returns an empty array when no DMS folder exists yet, so tests can assert that
            // nothing was written without the folder having to exist.
            return Directory.Exists(dms) ? Directory.GetFiles(dms, "*", SearchOption.AllDirectories) : new string[0];
        }

        private static List<DynamicClass> Contacts()
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            // No criteria and no sorting, so this returns every contact row; the tests expect
            // either one row or none.
            return uow.GetObjects(uow.GetClassInfo("", "CONTACTS"), null, null, 0, false, false).Cast<DynamicClass>().ToList();
        }

        [Fact]
        public void XRechnung_OneXmlInTheDms_LinkedToTheRecord()
        {
            var setup = new InvoiceSetup(xRechnung: true);
            // Sets the user attribute that the {$Durchwahl} placeholder in the notes below reads.
            CobraHost.AddUserAttribute("Durchwahl", "-42");
            var sql = new SqlService();
            var format = sql.GetSetting(setup.FormatId);
            // The notes template mixes field placeholders from two tables with a user-attribute
            // placeholder; the expected contact note further down shows all three filled in.
            format.Notes = "{Rechnungen.Nummer} für {Adressen.Firma}, Durchwahl {$Durchwahl}";
            sql.UpdateSetting(format);
            // A line whose VAT falls between cents: 19 % of 12.35 is 2.3465.
            CobraHost.AddRecord("POSITIONEN", new Dictionary<string, object>
            {
                ["SUPERID"] = setup.InvoiceId, ["ARTNR"] = "M-03", ["BEZEICHNUNG"] = "Material", ["MENGE"] = 1m, ["PREIS"] = 12.35m, ["UST"] = 19m
            });

            // This extra line adds 12.35 to the two lines that InvoiceSetup already creates, which
            // brings the net line total to 412.35.
            Assert.True(Create(setup));

            Assert.Equal("E-Rechnung wurde erstellt.", Messages.Single().Text);
            var invoice = Record(InvoiceSetup.InvoiceTable, setup.InvoiceId);
            // A successful run stamps the record with today's document date and fills its EMAIL
            // field.
            Assert.Equal(DateTime.Today, ((DateTime)invoice.GetMemberValue("DOKDATUM")).Date);
            Assert.Equal("rechnung@beispiel.example", invoice.GetMemberValue("EMAIL"));
            string file = DmsFile(invoice);
            // Exactly one file exists under the DMS folder, and it is the same file the record
            // links to.
            Assert.Equal(Path.GetFullPath(file), Path.GetFullPath(DmsFiles().Single()));

            InvoiceDescriptor xml = InvoiceDescriptor.Load(file);
            Assert.Equal(("RE-1001", DateTime.Today), (xml.InvoiceNo, xml.InvoiceDate.Value));
            Assert.Equal(("Beispiel AG", "Hauptstraße 5", "10115", "Berlin", CountryCodes.DE), (xml.Buyer.Name, xml.Buyer.Street, xml.Buyer.Postcode, xml.Buyer.City, xml.Buyer.Country.Value));
            // Lines appear in insertion order; each tuple is name, quantity, net unit price, line
            // total and VAT rate.
            Assert.Equal(new[] { ("Beratung", 3m, 100m, 300m, 19m), ("Lizenz", 2m, 50m, 100m, 7m), ("Material", 1m, 12.35m, 12.35m, 19m) },
                xml.TradeLineItems.Select(l => (l.Name, l.BilledQuantity, l.NetUnitPrice.Value, l.LineTotalAmount.Value, l.TaxPercent)));
            // ChargeIndicator false marks the single entry as an allowance rather than a charge.
            Assert.Equal(("Treuerabatt", 40m, false), xml.GetTradeAllowances().Select(a => (a.Reason, a.ActualAmount, a.ChargeIndicator)).Single());
            // The amounts as written: two decimals, the VAT rounded away from zero (51.7465 → 51.75).
            string text = File.ReadAllText(file);
            // The raw text is searched because the loaded descriptor would hide formatting. 19 %
            // basis: 300 + 12.35 − 40 = 272.35, and 0.19 × 272.35 = 51.7465, written as 51.75. 7 %
            // of 100 gives 7.00. Tax total: 51.75 + 7.00 = 58.75. Net after the allowance: 412.35
            // − 40 = 372.35. Grand total: 372.35 + 58.75 = 431.10.
            foreach (string amount in new[] { "<ram:CalculatedAmount>51.75<", "<ram:BasisAmount>272.35<", "<ram:CalculatedAmount>7.00<",
                "<ram:LineTotalAmount>412.35<", "<ram:TaxBasisTotalAmount>372.35<", "<ram:TaxTotalAmount currencyID=\"EUR\">58.75<",
                "<ram:GrandTotalAmount>431.10<", "<ram:DuePayableAmount>431.10<" })
            {
                Assert.Contains(amount, text);
            }

            // The format asks for a contact entry (default): at the buyer, with the document and the notes filled.
            var contact = Contacts().Single();
            // The contact belongs to the buyer address, uses type ER and points to the same
            // document as the invoice.
            Assert.Equal((setup.AddressId, "ER", invoice.GetMemberValue("DOKUMENT")), (contact.GetMemberValue("SUPERID"), contact.GetMemberValue("ART"), contact.GetMemberValue("DOCUMENTREF1")));
            Assert.Equal("RE-1001 für Beispiel AG, Durchwahl -42", contact.GetMemberValue("NOTES0"));
        }

        [Fact]
        public void Zugferd_PdfFromTheTemplates_WithTheInvoiceXmlAttached()
        {
            // With xRechnung false the format produces a PDF from the Word templates instead of a
            // bare XML file.
            var setup = new InvoiceSetup(xRechnung: false);

            Assert.True(Create(setup));

            Assert.Equal("E-Rechnung wurde erstellt.", Messages.Single().Text);
            string file = DmsFile(Record(InvoiceSetup.InvoiceTable, setup.InvoiceId));
            Assert.Equal(".pdf", Path.GetExtension(file));
            using (PdfDocument pdf = PdfDocument.Open(file))
            {
                // Words are joined with single spaces, so a table row reads as one space-separated
                // run of its cells.
                string text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                Assert.Contains("Muster Software GmbH · Marktplatz 1 · 80331 München", text);
                // Each row reads position, quantity, unit code, article number, name, unit price,
                // VAT rate, total. Amounts use :N2 in the current culture so the decimal separator
                // matches what the template printed.
                Assert.Contains($"1 3 C62 B-01 Beratung {100m:N2} 19 % {300m:N2}", text);
                Assert.Contains($"2 2 C62 L-02 Lizenz {50m:N2} 7 % {100m:N2}", text);
                Assert.Contains($"Treuerabatt 19 % {-40m:N2}", text);
                // 19 % basis: 300 − 40 = 260, tax 49.40. With 7 % of 100 = 7, the gross is 360 +
                // 56.40 = 416.40.
                Assert.Contains($"19 % {260m:N2} {49.40m:N2}", text);
                Assert.Contains($"7 % {100m:N2} {7m:N2}", text);
                Assert.Contains($"Brutto (EUR) {416.40m:N2}", text);
                // No opening brace may remain, so every template placeholder has been replaced.
                Assert.DoesNotContain("{", text);

                // The payment QR code (EPC): one field a line.
                Assert.True(pdf.GetPages().SelectMany(p => p.GetImages()).Single().TryGetPng(out byte[] png));
                string qr = new BarcodeReader().Decode(new Bitmap(new MemoryStream(png))).Text;
                // Only the first eight lines are compared; the last of them carries currency and
                // gross amount, matching the 416.40 printed on the page.
                Assert.Equal(new[] { "BCD", "002", "1", "SCT", "PBNKDEFFXXX", "Muster Software GmbH", "DE02100100109307118603", "EUR416.40" },
                    qr.Split('\n').Take(8));

                // The invoice XML is embedded as a file attachment in the PDF rather than placed
                // in a separate DMS file.
                Assert.True(pdf.Advanced.TryGetEmbeddedFiles(out var files));
                Assert.Equal("factur-x.xml", files.Single().Name);
                InvoiceDescriptor xml = InvoiceDescriptor.Load(new MemoryStream(files.Single().Bytes.ToArray()));
                // The embedded XML shows the same invoice number and gross total as the printed
                // page.
                Assert.Equal(("RE-1001", 416.40m), (xml.InvoiceNo, xml.GrandTotalAmount.Value));
            }
        }

        [Fact]
        public void TemplateExists_ChargeTableGoneAndNotInTheTemplate_Passes()
        {
            var setup = new InvoiceSetup();
            var setting = new SqlService().GetSetting(setup.FormatId);
            using (var server = new RichEditDocumentServer())
            {
                server.LoadDocument(setting.Template1);
                // Removes the placeholder for the charge table, so the saved copy no longer refers
                // to that table.
                server.Document.ReplaceAll("{Zu- und Abschläge}", "", SearchOptions.None);
                setting.Template1 = Path.Combine(CobraMain.SystemPath, "OhneZuschläge.dotx");
                server.Document.SaveDocument(setting.Template1, DocumentFormat.OpenXml);
            }
            // Names a table that does not exist; the check should pass anyway because the template
            // no longer uses it.
            setting.ChargeTable = "ENTFERNT";

            // Passing with no messages shows that TemplateExists checks only the tables the
            // template actually references.
            Assert.True(new CreateService().TemplateExists(setting));
            Assert.Empty(Messages);
        }

        [Fact]
        public void Charges_AtARateNoLineHas_OneTaxEntry()
        {
            var setup = new InvoiceSetup();
            // Two charges at 16 %, a rate no invoice line uses, must merge into one tax entry:
            // basis 5 + 10 = 15, tax 0.16 × 15 = 2.40.
            foreach ((string reason, decimal amount) in new[] { ("Verpackung", 5m), ("Versand", 10m) })
            {
                CobraHost.AddRecord("ZUABSCHLAEGE", new Dictionary<string, object>
                {
                    ["SUPERID"] = setup.InvoiceId, ["GRUND"] = reason, ["BETRAG"] = amount, ["UST"] = 16m, ["ABSCHLAG"] = false
                });
            }

            Assert.True(Create(setup));

            InvoiceDescriptor xml = InvoiceDescriptor.Load(DmsFile(Record(InvoiceSetup.InvoiceTable, setup.InvoiceId)));
            Assert.Equal((15m, 2.40m), xml.GetApplicableTradeTaxes().Where(t => t.Percent == 16m).Select(t => (t.BasisAmount, t.TaxAmount)).Single());
        }

        [Fact]
        public void PercentDiscounts_StoredInCents_Accepted()
        {
            var setup = new InvoiceSetup();
            // These fields exist only in this test; the format is mapped to them below so
            // percentage and basis values are read.
            CobraHost.AddField("POSITIONEN", "RABATTPROZENT", "Rabatt %", FieldType.Decimal);
            CobraHost.AddField("POSITIONEN", "RABATT", "Rabatt", FieldType.Decimal);
            CobraHost.AddField("ZUABSCHLAEGE", "PROZENT", "Prozent", FieldType.Decimal);
            CobraHost.AddField("ZUABSCHLAEGE", "BASIS", "Basis", FieldType.Decimal);
            var sql = new SqlService();
            var format = sql.GetSetting(setup.FormatId);
            (format.LineChargePercentage, format.LineChargeAmount, format.ChargePercentage, format.ChargeBasisAmount) = ("RABATTPROZENT", "RABATT", "PROZENT", "BASIS");
            // The mapping takes effect once it is saved, because Create reads the format again.
            sql.UpdateSetting(format);
            // 15 % of 12.35 is 1.8525 and 3 % of 12.35 is 0.3705: both are stored in cents.
            CobraHost.AddRecord("POSITIONEN", new Dictionary<string, object>
            {
                ["SUPERID"] = setup.InvoiceId, ["ARTNR"] = "M-03", ["BEZEICHNUNG"] = "Material", ["MENGE"] = 1m, ["PREIS"] = 12.35m, ["UST"] = 19m,
                ["RABATTPROZENT"] = 15m, ["RABATT"] = 1.85m
            });
            CobraHost.AddRecord("ZUABSCHLAEGE", new Dictionary<string, object>
            {
                ["SUPERID"] = setup.InvoiceId, ["GRUND"] = "Skonto", ["BETRAG"] = 0.37m, ["UST"] = 19m, ["ABSCHLAG"] = true,
                ["PROZENT"] = 3m, ["BASIS"] = 12.35m
            });

            // Success means amounts already rounded to cents (1.85 and 0.37) are accepted against
            // the exact products 1.8525 and 0.3705.
            Assert.True(Create(setup));
            Assert.Equal("E-Rechnung wurde erstellt.", Messages.Single().Text);
        }

        [Fact]
        public void Zugferd_LineTemplateWithoutChargeTable_PdfWithTheLines()
        {
            var setup = new InvoiceSetup(xRechnung: false);
            var sql = new SqlService();
            var format = sql.GetSetting(setup.FormatId);
            // The second template with its first table only (the line layout), no charge layout.
            string template = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.docx");
            using (var srv = new RichEditDocumentServer())
            {
                srv.LoadDocument(format.Template2);
                // Tables is zero-based, so this deletes the second table and keeps the first one,
                // the line layout.
                srv.Document.Delete(srv.Document.Tables[1].Range);
                srv.Document.SaveDocument(template, DocumentFormat.OpenXml);
            }
            // The edited copy sits under a fresh GUID name in the temp folder, so the shared
            // template file is left unchanged.
            format.Template2 = template;
            sql.UpdateSetting(format);

            Assert.True(Create(setup));

            using (PdfDocument pdf = PdfDocument.Open(DmsFile(Record(InvoiceSetup.InvoiceTable, setup.InvoiceId))))
            {
                string text = string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
                Assert.Contains($"1 3 C62 B-01 Beratung {100m:N2} 19 % {300m:N2}", text);
                Assert.Contains($"Brutto (EUR) {416.40m:N2}", text);
            }
        }

        [Fact]
        public void Refused_MessageAndNothingWritten()
        {
            // A record that already has a document: the user is asked and says no.
            var setup = new InvoiceSetup();
            // Setting a document date makes the record look as if it had already been created,
            // which triggers the overwrite question.
            var invoice = Record(InvoiceSetup.InvoiceTable, setup.InvoiceId);
            invoice.SetMemberValue("DOKDATUM", DateTime.Today.AddDays(-1));
            CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CommitChanges();
            // Answer is the reply the host gives to the question; No makes Create return false
            // before any file is written.
            Answer = DialogResult.No;
            Assert.False(Create(setup));
            Assert.Equal("Für diesen Datensatz wurde bereits eine E-Rechnung generiert." + Environment.NewLine +
                "Möchten Sie eine neue E-Rechnung generieren?", Messages.Single().Text);

            // A buyer without a city: the run names the field.
            invoice.SetMemberValue("DOKDATUM", null);
            var address = Record("ADDRESSES", setup.AddressId);
            address.SetMemberValue("ORT", null);
            CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CommitChanges();
            // The commit above saves both the cleared document date and the cleared city. This run
            // therefore gets past the question and fails in the handler, which lists the missing
            // buyer field per record.
            Assert.False(Create(setup));
            Assert.Equal("Es wurden 0 von 1 E-Rechnungen erstellt." + Environment.NewLine + Environment.NewLine +
                "Die folgenden Datensätze sind unvollständig oder fehlerhaft:" + Environment.NewLine + Environment.NewLine +
                $"ID:{setup.InvoiceId}, Käufer Ort", Messages.Last().Text);

            // An invoice without an address: the run names the buyer's fields.
            invoice.SetMemberValue("SUPERID", null);
            // With no address linked at all, the buyer's company and address are both reported
            // missing.
            CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CommitChanges();
            Assert.False(Create(setup));
            Assert.Contains($"ID:{setup.InvoiceId}, Käufer Unternehmen, Käufer Adresse", Messages.Last().Text);

            // After all three refused or failed runs there is no DMS file, no contact and no
            // document date on the record.
            Assert.Empty(DmsFiles());
            Assert.Empty(Contacts());
            Assert.Null(Record(InvoiceSetup.InvoiceTable, setup.InvoiceId).GetMemberValue("DOKDATUM"));
        }
    }
}
