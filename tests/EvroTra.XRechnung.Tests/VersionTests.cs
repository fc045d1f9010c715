/*
 * Tests write the system INI by hand to set a recorded version, call Helper.IsVersionSame, and
 * then check the INI, the database rows the conversions touch and the dialogs shown. The
 * conversion tests seed old rows through raw SQL before the call, so the guard meets data in the
 * older layout. The update test reads each user's own INI under UserPath to check the stored
 * answer. Messages collects the dialogs shown, and Answer sets the reply given to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Schema;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// The version guard against E-Rechnung.ini in SystemPath and the database conversions;
    /// the update preference in the user's INI.
    /// </summary>
    public class VersionTests : HostTest
    {
        /// <summary>
        /// The shared INI that IsVersionSame reads and writes; Record and the first test use this
        /// same path.
        /// </summary>
        private static string SystemIni => Path.Combine(CobraMain.SystemPath, INIHandler.file);

        private static void Record(string version)
        {
            // Overwrites the whole system INI, so each test sees only the version it recorded; the
            // user line is what the blocking message quotes back.
            File.WriteAllLines(SystemIni, new[] { "[Settings]", "Version=" + version, "User=Müller" });
        }

        [Fact]
        public void IsVersionSame_NoIni_RecordsVersionAndUser()
        {
            Assert.True(Helper.IsVersionSame());
            Assert.Equal(new[] { "[Settings]", "Version=1.1.3.86", "User=" + Helper.CurrentUser }, File.ReadAllLines(SystemIni));
            Assert.Empty(Messages);
        }

        // 1.1.3.0 lies above the threshold 1.1.2.0 of Version1110 only.
        [Theory]
        [InlineData("1.1.3.0", 928, 0)]
        [InlineData("1.1.0.0", 896, 1)]
        public void IsVersionSame_OlderVersion_RunsConversionsAboveIt(string recorded, int membershipExt, int messages)
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            CobraHost.AddTable("RECHNUNG", "Rechnungen");
            FieldInfo number = CobraHost.AddField("RECHNUNG", "NUMBER1", "Betrag", FieldType.Decimal);
            // Set through SQL because a conversion reads this column: 928 must come back as 896
            // only when the recorded version is below that conversion's threshold.
            uow.ExecuteNonQuery($"UPDATE [AP_FIELDINFOS] SET [MEMBERSHIPEXT] = 928 WHERE [ID] = {number.ID}");
            var service = new SqlService();
            service.SettingsTable();
            // Currency 978 is stored in the old form; both cases expect it back as EUR, so that
            // conversion runs for either recorded version.
            var setting = new XRechnung_Setting { Name = "Alt", InvoiceTable = "RECHNUNG", Currency = "978" };
            service.UpdateSetting(setting);
            // The contact's group value is expected to be cleared in both cases, like the
            // currency.
            int contact = CobraHost.AddRecord("CONTACTS", new Dictionary<string, object> { ["USERGROUP"] = "Öffentlich" });
            Record(recorded);

            Assert.True(Helper.IsVersionSame());
            Assert.Equal("EUR", service.GetSetting(setting.ID.ToString()).Currency);
            Assert.Null(Helper.GetRecord("CONTACTS", contact).GetMemberValue("USERGROUP"));
            Assert.Equal(membershipExt, uow.ExecuteScalar($"SELECT [MEMBERSHIPEXT] FROM [AP_FIELDINFOS] WHERE [ID] = {number.ID}"));
            // The older recording raises one dialog, the newer one none.
            Assert.Equal(messages, Messages.Count);
        }

        // A format as an older add-on stored it: the name row and the given child rows.
        private static int OldSetting(params (string Key, string Value)[] rows)
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            string insert = "INSERT INTO [XRechnung_Setting] ([MAINID], [KEY], [VALUE]) VALUES (@MAINID, @KEY, @VALUE)";
            var names = new[] { "@MAINID", "@KEY", "@VALUE" };
            // The name row has MAINID 0, and its identity, read through SCOPE_IDENTITY in the same
            // batch, becomes the MAINID of every child row and the id GetSetting takes.
            int id = Convert.ToInt32(uow.ExecuteScalar(insert + "; SELECT SCOPE_IDENTITY();", names, new object[] { 0, "Name", "Alt" }));
            foreach (var (key, value) in rows)
            {
                uow.ExecuteNonQuery(insert, names, new object[] { id, key, value });
            }
            return id;
        }

        [Fact]
        public void GetSetting_OldLayouts_ConvertedWithTheirValues()
        {
            var service = new SqlService();
            service.SettingsTable();
            // One layout has a Version key and the old key names for the tax id and the invoice
            // table; the other has no Version key and names its tables under XRechnung and
            // XPosition.
            int v1005 = OldSetting(("Version", "1.0.0.5"), ("Umsatzsteuer_ID", "DE123456789"), ("Rechnung", "RECHNUNG"));
            int none = OldSetting(("XRechnung", "RECHNUNG"), ("XPosition", "POSITIONEN"));

            // Read twice: the conversion saves what it read from the old keys.
            service.GetSetting(v1005.ToString());
            var setting = service.GetSetting(v1005.ToString());
            // Neither layout gives a payment means, so SEPACreditTransfer is the value the
            // conversion fills in.
            Assert.Equal(("DE123456789", "SEPACreditTransfer", "RECHNUNG"), (setting.UstIdNr, setting.PaymentMeans, setting.InvoiceTable));
            service.GetSetting(none.ToString());
            setting = service.GetSetting(none.ToString());
            Assert.Equal(("RECHNUNG", "POSITIONEN", "SEPACreditTransfer"), (setting.InvoiceTable, setting.LineTable, setting.PaymentMeans));
            // After conversion the setting carries the running version.
            Assert.Equal(new Version(1, 1, 3, 86), setting.Version);
        }

        [Fact]
        public void IsVersionSame_NewerVersion_BlocksWithMessage()
        {
            Record("1.2.0.0");

            Assert.False(Helper.IsVersionSame());
            // The message names the user from the recorded INI and the version found there.
            Assert.Contains("wie das von \"Müller\"", Messages[0].Text);
            Assert.EndsWith("Bitte aktualisieren Sie das Add-In auf die Version: 1.2.0.0", Messages[0].Text);
        }

        // A stored "Yes" would start the online check on the next call, so only "No" is asked for twice.
        [Fact]
        public void AskForUpdate_NeverAsked_AsksOnceAndStoresAnswer()
        {
            Answer = DialogResult.No;
            // The second call must not ask again, because an answer is already stored.
            UpdateHandler.AskForUpdate();
            UpdateHandler.AskForUpdate();
            var ini = new INIHandler(Path.Combine(CobraMain.UserPath, "ADMIN", INIHandler.file));
            // Only one dialog, with the caption Update, appears across both calls.
            Assert.Equal("Update", Assert.Single(Messages).Caption);
            Assert.Equal("No", ini.ReadValue("Update", "Search"));

            // Another user has no INI yet, so the question is asked again and the answer goes to
            // that user's own folder.
            CobraHost.SetUser("MEIER", "Meier");
            Answer = DialogResult.Yes;
            UpdateHandler.AskForUpdate();
            ini = new INIHandler(Path.Combine(CobraMain.UserPath, "MEIER", INIHandler.file));
            Assert.Equal(2, Messages.Count);
            Assert.Equal("Yes", ini.ReadValue("Update", "Search"));
            // A Yes also stores today's date in yyyy-MM-dd form.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), ini.ReadValue("Update", "Date"));
        }
    }
}
