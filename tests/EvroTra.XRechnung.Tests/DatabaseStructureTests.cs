/*
 * Tests the first-time setup: DatabaseStructureHandler builds the invoice, line and charge tables,
 * SqlService saves formats, ViewHandler extends the host's view file, and Helper writes the
 * default templates. Create returns a setting whose properties name the tables and fields it made.
 * Techlify turns that setting into a second format, and UpdateSetting saves both after
 * SettingsTable has prepared the settings store. The tests check every mapped name against the
 * host's IDatabaseSchema by logical name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>First-time setup (SettingsTab after "Datenbankstruktur erstellen?" and the Artikel window).</summary>
    public class DatabaseStructureTests : HostTest
    {
        /// <summary>
        /// Resolved on each use, so every check sees the schema after the preceding Create or
        /// AddField calls.
        /// </summary>
        private static IDatabaseSchema Schema => CobraMain.Container.ResolveType<IDatabaseSchema>();

        [Fact]
        public void Create_WithoutArticle_LinkedTablesAndTwoValidFormats()
        {
            var sql = new SqlService();
            sql.SettingsTable();
            // An empty dictionary gives Create no article table; the next test passes the Artikel
            // window's choices instead.
            var diss = DatabaseStructureHandler.Create(new Dictionary<string, string>());
            Assert.Equal(DialogResult.OK, sql.UpdateSetting(diss));
            // The later assertions show that the second format is listed as Welveria and has its
            // own Template1.
            var diss2 = DatabaseStructureHandler.Techlify(diss);
            Assert.Equal(DialogResult.OK, sql.UpdateSetting(diss2));

            // Invoices hang off the address, lines and charges off the invoice; every mapped field exists.
            Assert.Equal("ADDRESSES", Schema.GetFieldByLogicalName(diss.InvoiceTable, diss.Buyer).ParentField.Table.LogicalName);
            Assert.Equal(diss.InvoiceTable, Schema.GetFieldByLogicalName(diss.LineTable, diss.LineFK).ParentField.Table.LogicalName);
            Assert.Equal(diss.InvoiceTable, Schema.GetFieldByLogicalName(diss.ChargeTable, diss.ChargeFK).ParentField.Table.LogicalName);
            // Each pair is a table and the field names Create stored for it; Assert.NotNull below
            // fails for any name the schema does not resolve.
            var fields = new[]
            {
                (diss.InvoiceTable, new[] { diss.Invoicee, diss.InvoiceNo, diss.InvoiceDate, diss.DueDate, diss.DeliveryDate, diss.Start, diss.End, diss.DocDate,
                    diss.E_Mail, diss.SpecifiedProcuringProject, diss.ContractReferencedDocument, diss.OrderNo, diss.PaymentReference, diss.PaymentTerms,
                    diss.Note, diss.PrepaidAmount, diss.DocRef }),
                (diss.LineTable, new[] { diss.LineQuantity, diss.LineUnitPrice, diss.LineTaxPercent, diss.LineChargePercentage, diss.LineChargeAmount,
                    diss.LineChargeReason, diss.LineRC, diss.LineItemNo, diss.LineName, diss.LineComment, diss.LineBuchungsreferenz }),
                (diss.ChargeTable, new[] { diss.ChargeIsDiscount, diss.ChargeAmount, diss.ChargeTaxPercent, diss.ChargePercentage, diss.ChargeBasisAmount,
                    diss.ChargeReason, diss.ChargeRC })
            };
            foreach (var (table, names) in fields)
            {
                Assert.All(names, name => Assert.NotNull(Schema.GetFieldByLogicalName(table, name)));
            }

            // What the user still enters in the settings window: seller, bank and the buyer's address fields.
            foreach (var (field, name) in new[] { ("COMPANY", "Firma"), ("STREET", "Straße"), ("ZIP", "PLZ"), ("TOWN", "Ort"), ("COUNTRY", "Land"), ("EMAIL", "E-Mail"), ("VATID", "USt-IdNr") })
            {
                // The buyer address fields named in Name2 to UstIdNr2 below are added here, so
                // that they resolve on ADDRESSES when IsSettingValid runs.
                CobraHost.AddField("ADDRESSES", field, name, FieldType.String, 100);
            }
            foreach (var format in new[] { diss, diss2 })
            {
                // Reads each format back by its ID string, so the checks see what UpdateSetting
                // stored, not the objects in memory.
                var back = sql.GetSetting(format.ID.ToString());
                (back.Name1, back.Straße1, back.PLZ1, back.Ort1, back.E_Mail1, back.Telefonnummer1, back.UstIdNr) =
                    ("Muster GmbH", "Hauptstraße 1", "10115", "Berlin", "rechnung@muster.de", "030 123456", "DE123456789");
                (back.AccountHolder, back.IBAN, back.BIC) = ("Muster GmbH", "DE02120300000000202051", "BYLADEM1001");
                (back.Name2, back.Straße2, back.PLZ2, back.Ort2, back.Land2, back.E_Mail2, back.UstIdNr2) = ("COMPANY", "STREET", "ZIP", "TOWN", "COUNTRY", "EMAIL", "VATID");
                // On failure the assertion message joins the text of every recorded message box,
                // which shows why IsSettingValid rejected the format.
                Assert.True(new CreateService().IsSettingValid(back), string.Join(Environment.NewLine, Messages.Select(m => m.Text)));
                Assert.True(File.Exists(back.Template1) && File.Exists(back.Template2));
            }
            // GetFormate lists the formats in this order: Standard from Create, then Welveria from
            // Techlify.
            Assert.Equal(new[] { "Standard", "Welveria" }, sql.GetFormate().Select(s => s.Display));
            Assert.NotEqual(diss.Template1, diss2.Template1);
        }

        [Fact]
        public void Create_WithArticleTable_LinesReadTheArticle()
        {
            // ARTIKEL and its three fields must exist before GetFreeList, GetFieldList and Create,
            // which read the tables and fields the host has.
            CobraHost.AddTable("ARTIKEL", "Artikel", TableType.OtherIndependentTable);
            CobraHost.AddField("ARTIKEL", "TEXT1", "Artikelnummer", FieldType.String);
            CobraHost.AddField("ARTIKEL", "TEXT2", "Bezeichnung", FieldType.String);
            CobraHost.AddField("ARTIKEL", "NUMBER1", "Preis", FieldType.Decimal);
            // What the Artikel window offers and hands back (rows without a field are left out).
            Assert.Equal(new[] { "", "ARTIKEL" }, DatabaseStructureHandler.GetFreeList().Select(Value));
            // With the argument 3 the list holds an empty entry and NUMBER1, and any ID entry is
            // removed before the comparison; the string fields TEXT1 and TEXT2 are not offered.
            Assert.Equal(new[] { "", "NUMBER1" }, DatabaseStructureHandler.GetFieldList("ARTIKEL", 3).Where(w => Value(w) != "ID").Select(Value));
            // The keys are the Artikel window's captions, and the values are the ARTIKEL fields
            // picked for them.
            var dict = new Dictionary<string, string> { { "Table", "ARTIKEL" }, { "Artikel-Nr", "TEXT1" }, { "Bezeichnung", "TEXT2" }, { "Einzelpreis", "NUMBER1" } };

            var diss = DatabaseStructureHandler.Create(dict);

            // With an article table, the line table gets ADDITIONAL01 as a connection field; the
            // assertion at the end reads the line's number, name and price through it.
            Assert.Equal(FieldType.Connection, Schema.GetFieldByLogicalName(diss.LineTable, "ADDITIONAL01").Type);
            int article = CobraHost.AddRecord("ARTIKEL", new Dictionary<string, object> { { "TEXT1", "A-100" }, { "TEXT2", "Schraube" }, { "NUMBER1", 0.25m } });
            int address = CobraHost.AddRecord("ADDRESSES", new Dictionary<string, object>());
            // SUPERID links each record to its parent: the invoice to the address, the line to the
            // invoice.
            int invoice = CobraHost.AddRecord(diss.InvoiceTable, new Dictionary<string, object> { { "SUPERID", address } });
            CobraHost.AddRecord(diss.LineTable, new Dictionary<string, object> { { "SUPERID", invoice }, { "ADDITIONAL01", article }, { "NOTES0", "verzinkt" } });
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            // Loads every line record; Single holds because exactly one line was added.
            var line = (DynamicClass)uow.GetObjects(uow.GetClassInfo("", diss.LineTable), null, null, 0, false, false).Cast<object>().Single();
            // Item number, name and price come from the linked article (A-100, Schraube, 0.25),
            // and the comment comes from the line's own NOTES0 field.
            Assert.Equal(new object[] { "A-100", "Schraube", 0.25m, "verzinkt" },
                new[] { diss.LineItemNo, diss.LineName, diss.LineUnitPrice, diss.LineComment }.Select(s => Helper.GetCobraValue(line, s)));
        }

        [Fact]
        public void CreateCobraView_AddsTheThreeGridsAndKeepsABackup()
        {
            // CreateCobraView extends Standard.fma under the system path; its text is kept to
            // compare with the backup.
            var view = Path.Combine(CobraMain.SystemPath, "Standard.fma");
            var before = File.ReadAllText(view);
            var diss = DatabaseStructureHandler.Create(new Dictionary<string, string>());

            ViewHandler.CreateCobraView(diss);

            // The backup's name is the current day, month and four-digit year with no separators,
            // followed by the view's file name, and the backup must hold the view as it was
            // before.
            Assert.Equal(before, File.ReadAllText(Path.Combine(CobraMain.SystemPath, DateTime.Now.ToString("ddMMyyyy") + "-Standard.fma")));
            var doc = new XmlDocument();
            doc.Load(view);
            // The new tab must come directly after the Kontakte tab item.
            var tab = (XmlElement)doc.SelectSingleNode("//Component[@Type='TabItem'][@Caption='Kontakte']/following-sibling::Component");
            Assert.Equal("Rechnungen", tab.GetAttribute("Caption"));
            var grids = tab.SelectNodes(".//Component[@Type='Table']").Cast<XmlElement>().ToList();
            Assert.Equal(new[] { "INVOICES", "POSITIONS", "CHARGES" }, grids.Select(g => g.GetAttribute("TableName")));
            // Lines and charges follow the invoice grid; the invoices follow the address grid.
            var invoiceGrid = grids[0].SelectSingleNode("ParameterEx/GridOptions/@GridName").Value;
            Assert.All(grids.Skip(1), g => Assert.Equal(invoiceGrid, g.SelectSingleNode("ParameterEx/ParentGrid/@MasterTableControl").Value));
            // Data sources are keyed by their TableName attribute, which in this view begins with
            // a comma.
            var sources = doc.SelectNodes("//Root/DataSources/DataSource").Cast<XmlElement>().ToDictionary(d => d.GetAttribute("TableName"), d => d.GetAttribute("MasterTableControl"));
            Assert.Equal(sources[",CONTACTS"], sources[",INVOICES"]);
            Assert.Equal(invoiceGrid, sources[",POSITIONS"]);
            Assert.Equal(invoiceGrid, sources[",CHARGES"]);
            // No message box means the view was extended without a warning.
            Assert.Empty(Messages);
        }

        [Fact]
        public void CreateCobraView_FileNameInOtherCase_Extended_NoFile_Message()
        {
            var view = Path.Combine(CobraMain.SystemPath, "Standard.fma");
            var diss = DatabaseStructureHandler.Create(new Dictionary<string, string>());

            // The view name has a System: prefix, and its case may differ from the file name:
            // STANDARD still finds Standard.fma.
            CobraMain.CobraStatusInfo.CurrentViewName = "System:STANDARD";
            ViewHandler.CreateCobraView(diss);
            Assert.Contains("Caption=\"Rechnungen\"", File.ReadAllText(view));

            // If no file matches the view name, the call gives exactly this one message.
            CobraMain.CobraStatusInfo.CurrentViewName = "System:Umbenannt";
            ViewHandler.CreateCobraView(diss);
            Assert.Equal("View konnte nicht erweitert werden, da die View-Datei nicht gefunden wurde!", Messages.Single().Text);
        }

        [Fact]
        public void ExportDefaultTemplate_KeepsAnEditedTemplate()
        {
            // Writes the two default templates and returns their paths.
            var (template1, template2) = Helper.ExportDefaultTemplate();
            var original = File.ReadAllBytes(template2);
            // Edits one template and deletes the other, so the second export must keep the edit
            // and write back only the missing file.
            File.WriteAllText(template1, "bearbeitet");
            File.Delete(template2);

            Assert.Equal((template1, template2), Helper.ExportDefaultTemplate());
            Assert.Equal("bearbeitet", File.ReadAllText(template1));
            Assert.Equal(original, File.ReadAllBytes(template2));
        }

        /// <summary>The value of an entry of the Artikel window's lists.</summary>
        private static string Value(object item) => (string)item.GetType().GetProperty("Value").GetValue(item);
    }
}
