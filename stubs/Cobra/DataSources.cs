// Stand-in for the host program's data sources and current record (Cobra CRM SDK: IDatabaseController,
// ICurrentViewData, ribbon context); not the real library: the records opened by the setup, the last one current.
using System.Collections.Generic;
using System.Linq;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Database;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.GridControls.Interfaces;
using DevExpress.Data.Filtering;

namespace Cobra.Common.Database.Interfaces
{
    public interface ICobraDataSource
    {
        int DataSourceId { get; }
        string TableName { get; }
        int? RecordId { get; }
    }

    public interface ICurrentViewData
    {
        int? CurrentId { get; }
        TableInfo DataSourceTable { get; }
        void Bind(int dataSourceId);
        void ReloadData();
        void RefreshTableView();
    }

    public interface IDatabaseController
    {
        IEnumerable<ICobraDataSource> DataSources { get; }
        IEnumerable<ReadOnlyDynamicClass> FindRecords(CobraDatabaseType databaseType, string table, CriteriaOperator criteria);
    }

    public interface IDatabaseViewModel
    {
        ICurrentViewData GetViewRecord(TableInfo table, bool createNew);
    }
}

namespace Cobra.Common.GridControls.Interfaces
{
    public interface IViewManagerBridge
    {
        void ReloadDatabase(bool askUser);
    }
}

namespace Cobra.Common.Commands.Interfaces
{
    public interface IRibbonContextController
    {
        RibbonContext Current { get; }
    }
}

namespace Cobra.Common.Commands.Classes
{
    /// <summary>What the ribbon shows: the commands of the current view and its data source.</summary>
    public class RibbonContext
    {
        public List<ICobraCommand> Commands { get; } = new List<ICobraCommand>();
        public DataSourceInfo DataSourceInfo { get; set; }
    }

    /// <summary>TableName carries a one-character view prefix before the table's logical name.</summary>
    public class DataSourceInfo
    {
        public int ID { get; set; }
        public string TableName { get; set; }
    }
}

namespace Cobra.Common
{
    internal class DataSource : ICobraDataSource
    {
        public int DataSourceId { get; set; }
        public string TableName { get; set; }
        public int? RecordId { get; set; }
    }

    internal class DataSourceController : IDatabaseController, IDatabaseViewModel, IRibbonContextController, IViewManagerBridge
    {
        private readonly List<DataSource> sources = new List<DataSource>();

        public IEnumerable<ICobraDataSource> DataSources => sources;
        public RibbonContext Current { get; private set; } = new RibbonContext();

        public void Open(TableInfo table, int id)
        {
            var source = new DataSource { DataSourceId = sources.Count + 1, TableName = table.LogicalName, RecordId = id };
            sources.Add(source);
            Current = new RibbonContext { DataSourceInfo = new DataSourceInfo { ID = source.DataSourceId, TableName = "_" + table.LogicalName } };
            Current.Commands.Add(new HostCommand("TableDesciptionCommand", table.DisplayName, true, null));
        }

        public IEnumerable<ReadOnlyDynamicClass> FindRecords(CobraDatabaseType databaseType, string table, CriteriaOperator criteria)
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            return uow.GetObjects(uow.GetClassInfo("", table), criteria, null, 0, false, false).Cast<ReadOnlyDynamicClass>();
        }

        public ICurrentViewData GetViewRecord(TableInfo table, bool createNew)
        {
            var view = new CurrentViewData();
            var source = sources.LastOrDefault(s => s.TableName == table.LogicalName);
            if (source != null) view.Bind(source.DataSourceId);
            return view;
        }

        public void ReloadDatabase(bool askUser) => CobraMain.Logger.Debug("Host | Datenbank neu geladen");
    }

    internal class CurrentViewData : ICurrentViewData
    {
        private ICobraDataSource source;

        public CurrentViewData(ICobraDataSource source = null) => this.source = source;

        public int? CurrentId => source?.RecordId;
        public TableInfo DataSourceTable => source == null ? null : CobraHost.Store.Schema.GetTableByLogicalName(source.TableName);

        public void Bind(int dataSourceId) => source = CobraHost.Store.DataSources.DataSources.FirstOrDefault(s => s.DataSourceId == dataSourceId);

        public void ReloadData() => CobraMain.Logger.Debug($"Host | {source?.TableName} neu geladen");

        public void RefreshTableView() => CobraMain.Logger.Debug($"Host | Tabellenansicht {source?.TableName} aktualisiert");
    }
}
