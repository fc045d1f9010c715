using System;
using System.Collections.Generic;
using System.Linq;
using Cobra.Common;
using Cobra.Common.Database.Conditions;
using Cobra.Common.Database.Data;
using DevExpress.Data.Filtering;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// Serienrechnung behind the Create window: the records of the format, XRechnungsHandler for the chosen ids,
    /// then the SYSTEM filter "Letzte Serienrechnung". (Serienrechnung.Execute builds the WPF window in its own body,
    /// so Mono can't run it; its demo refusal is not tried here.)
    /// </summary>
    public class SeriesTests : HostTest
    {
        private static DynamicClass Record(int id) => Helper.GetRecord(InvoiceSetup.InvoiceTable, id);

        [Fact]
        public void Serienrechnung_RecordsWithoutDocument_CreatedAndKeptAsFilter()
        {
            // RE-1003 has a document already, RE-1004 is outside the format's filter.
            var setup = new InvoiceSetup();
            int second = setup.AddInvoice("RE-1002"), third = setup.AddInvoice("RE-1003");
            setup.AddInvoice("RE-1004");
            Record(third).SetMemberValue("DOKDATUM", DateTime.Today.AddDays(-1));
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            uow.CommitChanges();
            var sql = new SqlService();
            var setting = sql.GetSetting(setup.FormatId);
            setting.Filter = "[RECHNR] <> 'RE-1004'";
            sql.UpdateSetting(setting);
            setting = sql.GetSetting(setup.FormatId);

            var records = new CreateService().GetRecords(setting, CreateService.Type.Multiple);
            var ids = records.Select(r => int.Parse(r.Value)).ToList();
            Assert.Equal(new[] { setup.InvoiceId, second }, ids);

            var handler = new XRechnungsHandler();
            Assert.True(handler.CreateInvoices(setting, ids));
            SqlService.InsertFilter(handler.filter, setting.InvoiceTable, "Letzte Serienrechnung");

            Assert.Equal("Es wurden 2 von 2 E-Rechnungen erstellt.", Messages.Single().Text);
            Assert.All(ids, id => Assert.NotNull(Record(id).GetMemberValue("DOKUMENT")));
            var filter = uow.Query<Filter>().Single();
            Assert.Equal(("Letzte Serienrechnung", "SYSTEM", InvoiceSetup.InvoiceTable), (filter.Name, filter.Scope, filter.Table.LogicalName));
            Assert.Equal(ids, Filtered(filter));

            // The next run overwrites the filter of the same name and table.
            SqlService.InsertFilter(new List<int> { third }, setting.InvoiceTable, "Letzte Serienrechnung");
            Assert.Equal(new[] { third }, Filtered(uow.Query<Filter>().Single()));
        }

        // The ids of the invoice records that the stored filter selects.
        private static IEnumerable<int> Filtered(Filter filter)
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            return uow.GetObjects(uow.GetClassInfo("", InvoiceSetup.InvoiceTable), CriteriaOperator.Parse(filter.FilterCriteria), null, 0, false, false)
                .Cast<DynamicClass>().Select(r => r.CurrentId);
        }
    }
}
