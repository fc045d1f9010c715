/*
 * Tests ExportService, which packs the documents stored with invoices into a ZIP file. The
 * constructor builds a RECHNUNG table with five invoices and attaches an XML document to four of
 * them through the host's document store. It then saves a format whose filter keeps only ART =
 * 'Rechnung' and loads it into the service with GetSetting. Each test picks a period with a
 * Criteria method before calling GetCount or Export, and both use that period.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Schema;
using Cobra.Common.DocumentManagement.Interfaces;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// ZIP-Export behind the Export window: format, period, count, ZIP of the records' DMS files, last choice.
    /// </summary>
    public class ExportTests : HostTest
    {
        private readonly ExportService service = new ExportService();
        private readonly string format;
        /// <summary>
        /// The constructor creates the Export folder, so Export can write the ZIP there.
        /// </summary>
        private string zip => Path.Combine(CobraMain.SystemPath, "Export", "Rechnungen.zip");

        // Invoices of 2025 with documents in January, February and April (last day, afternoon), one in January
        // without a document and a credit note in January that the format's filter leaves out.
        public ExportTests()
        {
            CobraHost.AddTable("RECHNUNG", "Rechnungen");
            CobraHost.AddField("RECHNUNG", "NR", "Nummer", FieldType.String, 20);
            CobraHost.AddField("RECHNUNG", "ART", "Art", FieldType.String, 20);
            CobraHost.AddField("RECHNUNG", "DATUM", "Rechnungsdatum", FieldType.DataTime);
            var docField = CobraHost.AddField("RECHNUNG", "DOKUMENT", "E-Rechnung", FieldType.DocumentReference);
            Invoice("R-1", "Rechnung", new DateTime(2025, 1, 15), docField);
            Invoice("R-2", "Rechnung", new DateTime(2025, 2, 20), docField);
            Invoice("R-3", "Rechnung", new DateTime(2025, 4, 30, 15, 30, 0), docField);
            Invoice("R-4", "Rechnung", new DateTime(2025, 1, 20), null);
            Invoice("G-1", "Gutschrift", new DateTime(2025, 1, 10), docField);
            Directory.CreateDirectory(Path.GetDirectoryName(zip));

            var sql = new SqlService();
            sql.SettingsTable();
            var setting = new XRechnung_Setting
            {
                Name = "Export", InvoiceTable = "RECHNUNG", InvoiceDate = "DATUM", DocRef = "DOKUMENT", Filter = "[ART] = 'Rechnung'"
            };
            sql.UpdateSetting(setting);
            // The service loads the format by the ID string of the saved setting, before any test
            // sets a period.
            format = setting.ID.ToString();
            service.GetSetting(format);
        }

        private static void Invoice(string nr, string art, DateTime date, FieldInfo docField)
        {
            int id = CobraHost.AddRecord("RECHNUNG", new Dictionary<string, object> { ["NR"] = nr, ["ART"] = art, ["DATUM"] = date });
            // An invoice without a document is left out of every count: January counts 1, though
            // R-1 and R-4 both fall in it.
            if (docField == null) return;
            var file = Path.Combine(CobraMain.SystemPath, nr + ".xml");
            File.WriteAllText(file, "<Invoice>" + nr + "</Invoice>");
            // Copies the file into the document store and links it to the record through DOKUMENT;
            // the ZIP entry keeps the file name, here R-1.xml.
            CobraMain.Container.ResolveType<IDmsController>().AddFile("", file, docField, ExternalDocumentOption.Copy, id, nr);
        }

        [Fact]
        public void Month_CountsAndZipsOnlyItsDocument()
        {
            service.CriteriaMonth("1", "2025");
            // GetCount returns text: a space and the number in parentheses.
            Assert.Equal(" (1)", service.GetCount());

            // Mono finds no file manager for the folder: the Explorer step (Process.Start) throws after ZIP and message.
            var error = Record.Exception(() => service.Export(zip));
            Assert.True(error == null || error is Win32Exception, error?.ToString());

            using (var archive = ZipFile.OpenRead(zip))
            {
                Assert.Equal(new[] { "R-1.xml" }, archive.Entries.Select(e => e.FullName));
                Assert.Equal("<Invoice>R-1</Invoice>", new StreamReader(archive.Entries[0].Open()).ReadToEnd());
            }
            Assert.Equal("Es wurden 1 von 1 Exportiert", Messages.Single().Text);
        }

        [Fact]
        public void Periods_CountTheirInvoices()
        {
            service.CriteriaQuartal("1", "2025");
            Assert.Equal(" (2)", service.GetCount());
            // Both ends of the range count: R-2 on the first day and R-3 in the afternoon of the
            // last day give 2.
            service.CriteriaStartEnd(new DateTime(2025, 2, 20), new DateTime(2025, 4, 30));
            Assert.Equal(" (2)", service.GetCount());
            service.CriteriaYear("2024");
            Assert.Equal(" (0)", service.GetCount());
            service.CriteriaAll();
            // All periods give R-1, R-2 and R-3; the credit note fails the filter and R-4 has no
            // document.
            Assert.Equal(" (3)", service.GetCount());
        }

        [Fact]
        public void EmptyPeriod_MessageAndNoZip()
        {
            service.CriteriaMonth("3", "2025");

            // With nothing to export, Export returns false, still shows the 0-of-0 message and
            // writes no ZIP.
            Assert.False(service.Export(zip));

            Assert.Equal("Es wurden 0 von 0 Exportiert", Messages.Single().Text);
            Assert.False(File.Exists(zip));
        }

        [Fact]
        public void LastFormatAndPeriod_ReadBackAsSet()
        {
            // Gives null while no choice has been saved.
            Assert.Null(service.GetLastUserFormat(ExportService.Type.Format));

            service.SetLastUserFormat(format, "Quartal");

            // A new service reads what the first one stored, so the last choice is kept outside
            // the instance.
            var read = new ExportService();
            Assert.Equal(format, read.GetLastUserFormat(ExportService.Type.Format));
            Assert.Equal("Quartal", read.GetLastUserFormat(ExportService.Type.Period));
        }
    }
}
