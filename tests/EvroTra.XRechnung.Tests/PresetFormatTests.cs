/*
 * Covers the paths that start invoice creation with an already chosen format. One is
 * ButtonCommandService.Einzelrechnung on the current record; the other is the XRechnungTask
 * campaign step. Execute sets the demo flag, which controls the licence check, puts the format id
 * into the task data and runs the step for one table and record. The tests then check which record
 * got a DOKUMENT value, and in the refusal cases the messages in order and that no DMS folder was
 * created.
 */
using System.IO;
using System.Linq;
using Cobra.Common;
using Cobra.Common.Campaign;
using Cobra.Common.Database.Interfaces;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Campaign;
using EvroTra.XRechnung.Library.Handler;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// Invoice with a preset format: ButtonCommandService on the current record, and the campaign step XRechnungTask.
    /// </summary>
    public class PresetFormatTests : HostTest
    {
        private static object Document(int id) => Helper.GetRecord(InvoiceSetup.InvoiceTable, id).GetMemberValue("DOKUMENT");

        private static bool Execute(string table, int id, string format, bool demo = true)
        {
            // The step stands behind the licence gate: only the demo version, set by the test, passes it.
            CobraHost.SystemInfo.DemoVersion = demo;
            var data = new TaskDataItem();
            data.SetString("XRECHNUNG_FORMAT", format);
            // The activity names the table and record id the step works on; the format comes only
            // from the task data.
            return new XRechnungTask().Execute(new AdressActivity(table, id), data);
        }

        [Fact]
        public void Einzelrechnung_CurrentRecord_SettingAndIds_ThenTheInvoice()
        {
            var setup = new InvoiceSetup();
            // Einzelrechnung reads its record from the current view, so the host must first select
            // the invoice record and bind the view to its data source.
            CobraHost.SetCurrentRecord(InvoiceSetup.InvoiceTable, setup.InvoiceId);
            var view = CobraMain.Container.ResolveType<ICurrentViewData>();
            view.Bind(Helper.GetDataSourceInfo().DataSourceId);

            var service = new ButtonCommandService();
            service.Einzelrechnung(view, setup.FormatId);

            // The service only collects the setting and the ids; the handler call below is what
            // creates the document.
            Assert.Equal(setup.FormatId, service.Setting.ID.ToString());
            Assert.Equal(new[] { setup.InvoiceId }, service.Ids);
            Assert.True(new XRechnungsHandler().CreateInvoices(service.Setting, service.Ids));
            Assert.NotNull(Document(setup.InvoiceId));
        }

        [Fact]
        public void XRechnungTask_StoredFormat_DocumentForTheActivitysRecord()
        {
            var setup = new InvoiceSetup();
            // A second invoice shows that the step uses the activity's record id and leaves the
            // other invoice without a document.
            int second = setup.AddInvoice("RE-1002");

            Assert.True(Execute(InvoiceSetup.InvoiceTable, second, setup.FormatId));

            Assert.Equal("E-Rechnung wurde erstellt.", Messages.Single().Text);
            Assert.NotNull(Document(second));
            Assert.Null(Document(setup.InvoiceId));
        }

        [Fact]
        public void XRechnungTask_NoLicenceOtherTableOrUnknownFormat_MessageAndNothingCreated()
        {
            var setup = new InvoiceSetup();

            // Each call fails for a different reason: no licence (demo off), a table that does not
            // match the format, and an unknown format id. Each adds one message, in the order
            // checked below.
            Assert.False(Execute(InvoiceSetup.InvoiceTable, setup.InvoiceId, setup.FormatId, demo: false));
            Assert.False(Execute("ADDRESSES", setup.AddressId, setup.FormatId));
            Assert.False(Execute(InvoiceSetup.InvoiceTable, setup.InvoiceId, "999"));

            Assert.Equal(new[] { "Es wurde keine Lizenzdatei gefunden.", "Die Tabelle 'Adressen' passt nicht zu diesem Format 'E-Rechnung'.", "Das gewünschte Format konnte nicht gefunden werden." },
                Messages.Select(m => m.Text));
            Assert.Null(Document(setup.InvoiceId));
            // The DMS folder does not exist afterwards, so none of the failures got far enough to
            // write a file.
            Assert.False(Directory.Exists(Path.Combine(CobraMain.SystemPath, "DMS")));
        }
    }
}
