/*
 * Tests SqlService storage of formats and two SettingService list methods. The constructor creates
 * the settings table before each test. Formats are saved with UpdateSetting and read back with
 * GetSetting and GetFormate. The queries in Rows show storage as a head row keyed by ID plus value
 * rows keyed by MAINID and KEY. The tests check round-trip fidelity, single copies after repeated
 * saves, alphabetical listing, the concurrent-edit question, deletion with dependent rows, and a
 * contact type created once.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    public class SettingsTests : HostTest
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own service and a fresh
        /// SettingsTable call.
        /// </summary>
        private readonly SqlService sql = new SqlService();

        public SettingsTests()
        {
            sql.SettingsTable();
        }

        /// <summary>
        /// Fills only name, invoice table and invoice-number field, which is enough for a format to
        /// be saved and listed.
        /// </summary>
        private static XRechnung_Setting Format(string name, string invoiceTable) =>
            new XRechnung_Setting { Name = name, InvoiceTable = invoiceTable, InvoiceNo = "RECHNR" };

        private static int Rows(string where, object id) => (int)CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.ExecuteScalar(
            "SELECT COUNT(*) FROM [XRechnung_Setting] WHERE " + where, new[] { "@ID" }, new[] { id });

        [Fact]
        public void Format_SavedAndReadBack_KeepsEveryValue_OneCopy()
        {
            var setting = Format("Standard", "RECHNUNG");
            // The value mixes an ampersand, umlauts and single quotes, plus a line break, JSON
            // strings and a filter with quotes and a date literal. This checks that no character
            // is lost or mangled in storage.
            setting.Name1 = "Müller & Söhne 'Nord' GmbH";
            setting.Note = "Zeile 1" + Environment.NewLine + "Zeile 2";
            setting.BillingPeriod = true;
            setting.ContactEntry = false;
            setting.Start = "VON";
            setting.FormattedIssueDateTime = "DATUM";
            setting.CategoryCodes = "[{\"Name\":\"S\",\"Value\":\"19\"},{\"Name\":\"AE\",\"Value\":\"0\"}]";
            setting.ContactFields = "[{\"Name\":\"NOTES0\",\"Value\":\"{Rechnungen.Nummer}\"}]";
            setting.Filter = "[BETRAG] > 100.0m And [DATUM] >= #2024-01-01# And [ART] In ('A', 'B')";

            Assert.Equal(DialogResult.OK, sql.UpdateSetting(setting));
            // A second SettingsTable call must not duplicate or clear stored formats; the list
            // still holds exactly one.
            sql.SettingsTable();
            var list = sql.GetFormate();
            Assert.Equal(("Standard", setting.ID.ToString()), (list.Single().Display, list.Single().Value));

            var read = sql.GetSetting(setting.ID.ToString());
            Assert.Equal(setting.Name, read.Name);
            // Every non-indexed property of the read copy must equal the saved one; the property
            // name is the failure message so a mismatch names its field.
            foreach (var property in typeof(XRechnung_Setting).GetProperties().Where(p => p.GetIndexParameters().Length == 0))
            {
                Assert.True(Equals(property.GetValue(setting), property.GetValue(read)), property.Name);
            }
            Assert.Equal(new Version(1, 1, 3, 86), read.Version);

            read.Note = "geändert";
            Assert.Equal(DialogResult.OK, sql.UpdateSetting(read));
            // Saving a changed Note replaces its value row instead of adding one, so there is one
            // row per MAINID and KEY.
            Assert.Equal(1, Rows("[MAINID] = @ID AND [KEY] = 'Note'", setting.ID));
            Assert.Equal("geändert", sql.GetSetting(setting.ID.ToString()).Note);
            // The lock field reads 1 after the second save of the same format.
            Assert.Equal(1, sql.GetSetting(setting.ID.ToString()).OptimisticLockField);
            Assert.Single(sql.GetFormate());
            Assert.Empty(Messages);
        }

        [Fact]
        public void Lists_InvoiceTablesTheirFieldsAndFormats()
        {
            CobraHost.AddTable("RECHNUNG", "Rechnungen");
            CobraHost.AddField("RECHNUNG", "RECHNR", "Nummer", FieldType.String);
            CobraHost.AddField("RECHNUNG", "DATUM", "Datum", FieldType.DataTime);
            CobraHost.AddField("RECHNUNG", "SUPERID", "Adresse", FieldType.Lookup, 0, "ADDRESSES");
            CobraHost.AddTable("GUTSCHRIFT", "Gutschriften", TableType.OtherIndependentTable);
            CobraHost.AddTable("POSITIONEN", "Positionen", TableType.DependentTable);
            CobraHost.AddField("POSITIONEN", "SUPERID", "Rechnung", FieldType.Lookup, 0, "RECHNUNG");
            var service = new SettingService();
            // The blank first entry stands for no choice; POSITIONEN is left out because it is a
            // dependent table. The rest follow sorted by name.
            Assert.Equal(new[] { "", "ADDRESSES", "GUTSCHRIFT", "RECHNUNG" }, service.GetTableItemSource(SettingService.Table.Rechnung, null).Select(t => t.Value));
            // For the position list, only tables that depend on the chosen invoice table are
            // offered.
            Assert.Equal(new[] { "", "POSITIONEN" }, service.GetTableItemSource(SettingService.Table.Position, "RECHNUNG").Select(t => t.Value));
            // The filter source lists each field with its SQL type; the lookup SUPERID also adds
            // the ID of the table it points to.
            Assert.Equal(new[] { "ID int", "RECHNR nvarchar", "DATUM datetime", "SUPERID int", "ADDRESSES.ID int" },
                SettingService.GetFilterSource("RECHNUNG").Select(f => f.FieldName + " " + f.UnboundExpression));

            // Formats are saved out of order to show that the lists come back sorted by name, and
            // that a table argument keeps only that table's formats.
            sql.UpdateSetting(Format("Rechnung B", "RECHNUNG"));
            sql.UpdateSetting(Format("Gutschrift", "GUTSCHRIFT"));
            sql.UpdateSetting(Format("Rechnung A", "RECHNUNG"));

            Assert.Equal(new[] { "Rechnung A", "Rechnung B" }, sql.GetFormate("RECHNUNG").Select(f => f.Display));
            Assert.Equal(new[] { "Gutschrift", "Rechnung A", "Rechnung B" }, sql.GetFormate().Select(f => f.Display));
        }

        [Fact]
        public void UpdateSetting_ChangedMeanwhile_AsksToDiscard()
        {
            var setting = Format("Standard", "RECHNUNG");
            sql.UpdateSetting(setting);
            var mine = sql.GetSetting(setting.ID.ToString());
            // Two copies read at the same lock state stand for two users editing the same format
            // at once.
            var theirs = sql.GetSetting(setting.ID.ToString());
            CobraHost.SetUser("MUSTER", "Max Muster");
            theirs.Note = "von Muster";
            Assert.Equal(DialogResult.OK, sql.UpdateSetting(theirs));

            CobraHost.SetUser("ADMIN", "Administrator");
            mine.Note = "von Admin";
            Answer = DialogResult.No;
            // The later save from a stale copy triggers a question naming the user who changed the
            // record; answering No returns No and keeps the other user's value.
            Assert.Equal(DialogResult.No, sql.UpdateSetting(mine));

            Assert.StartsWith("Dieser Datensatz wurde seit Beginn der Bearbeitung von 'MUSTER' geändert", Messages.Single().Text);
            Assert.Equal("von Muster", sql.GetSetting(setting.ID.ToString()).Note);
        }

        [Fact]
        public void DeleteSetting_RemovesFormatAndItsRows()
        {
            var keep = Format("Bleibt", "RECHNUNG");
            var delete = Format("Weg", "RECHNUNG");
            sql.UpdateSetting(keep);
            sql.UpdateSetting(delete);

            sql.DeleteSetting(delete);

            Assert.Equal("Bleibt", sql.GetFormate().Single().Display);
            // Neither the head row nor any value row of the deleted format remains, while the
            // other format still reads back fully.
            Assert.Equal(0, Rows("[ID] = @ID OR [MAINID] = @ID", delete.ID));
            Assert.Equal("RECHNR", sql.GetSetting(keep.ID.ToString()).InvoiceNo);
        }

        [Fact]
        public void CreateContactType_RegistersERechnungOnce()
        {
            // Calling this twice must still leave one E-Rechnung contact type with an icon, and no
            // other rows.
            sql.CreateContactType();
            sql.CreateContactType();

            var uow = CobraMain.UnitOfWorkProvider.UnitOfWorkUserDB;
            Assert.Equal(1, uow.ExecuteScalar("SELECT COUNT(*) FROM [ContactTypes] WHERE [DisplayName] = 'E-Rechnung' AND [ShortName] = 'ER' AND [IconImage] IS NOT NULL"));
            Assert.Equal(1, uow.ExecuteScalar("SELECT COUNT(*) FROM [ContactTypes]"));
        }
    }
}
