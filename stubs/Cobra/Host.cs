// Stand-in for the host program's main entry (Cobra CRM SDK: CobraMain, container, status); not the real library:
// folders, current user, edition and services of a host kept in memory, plus the setup class CobraHost.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.Common.DocumentManagement.Interfaces;
using Cobra.Common.GridControls.Interfaces;
using Cobra.Common.Logging;
using Cobra.Common.PersonalData.Interfaces;
using Cobra.Common.SelectionListManager.Interfaces;
using Cobra.Common.SystemInfo;
using Cobra.Common.UnitOfWorkManagement;
using Cobra.Common.UserManagement;
using Cobra.Common.Utilities.Interfaces;
using Cobra.Common.Zip.Classes;
using Cobra.Common.Zip.Interfaces;

namespace Cobra.Common
{
    public static class CobraMain
    {
        public static string SystemPath { get; set; }
        public static string UserPath { get; set; }
        public static string GroupPath { get; set; }
        public static string ApplicationExeFullPath { get; set; } = "cobra.exe";

        public static CobraContainer Container { get; } = new CobraContainer();
        public static UnitOfWorkProvider UnitOfWorkProvider { get; } = new UnitOfWorkProvider();
        public static ICobraLogger Logger { get; } = new ConsoleLogger();
        public static ICobraSystemInfo CobraSystemInfo => CobraHost.SystemInfo;
        public static CobraStatusInfo CobraStatusInfo { get; } = new CobraStatusInfo();

        static CobraMain()
        {
            CobraHost.Reset();
        }
    }

    /// <summary>Hands out the host services by interface.</summary>
    public class CobraContainer
    {
        private readonly Dictionary<Type, Func<object>> services = new Dictionary<Type, Func<object>>();

        public T ResolveType<T>()
        {
            return services.TryGetValue(typeof(T), out var create) ? (T)create() : default;
        }

        internal void Register<T>(Func<object> create) => services[typeof(T)] = create;
    }

    public class CobraStatusInfo
    {
        public bool PbdActive { get; set; }

        /// <summary>"System:Name", "USER:Name" or "GROUP:Name" of the open view (.fma file).</summary>
        public string CurrentViewName { get; set; }
    }

    /// <summary>
    /// Setup of the stand-in host for the example host and the tests: folders, user, edition, tables, fields and
    /// records, the current record, host commands, selection lists. Defaults: version 26, edition CrmPro, no demo.
    /// </summary>
    public static partial class CobraHost
    {
        public static HostSystemInfo SystemInfo { get; private set; }
        internal static HostStore Store { get; private set; }

        /// <summary>Document management switches and the DMS root shown in the provider settings.</summary>
        public static bool DmsActive { get; set; }
        public static bool CobraDmsActive { get; set; }
        public static string DmsRootPath { get; set; }

        public static ZipCountryMode CountryMode { get; set; }

        /// <summary>Personal-data entries the host recorded (AuditPersonalDataEntrys).</summary>
        public static List<string> AuditEntries { get; } = new List<string>();

        /// <summary>
        /// A fresh host: an empty database with the host tables (ADDRESSES, CONTACTS, ...), folders System/, User/,
        /// Group/ under root (default: the temp folder "CobraHost", emptied first), user ADMIN, the view "System:Standard".
        /// </summary>
        public static void Reset(string root = null)
        {
            if (root == null)
            {
                // The default folder starts empty, as the database does.
                root = Path.Combine(Path.GetTempPath(), "CobraHost");
                if (Directory.Exists(root)) Directory.Delete(root, true);
            }
            CobraMain.SystemPath = Path.Combine(root, "System") + Path.DirectorySeparatorChar;
            CobraMain.UserPath = Path.Combine(root, "User") + Path.DirectorySeparatorChar;
            CobraMain.GroupPath = Path.Combine(root, "Group") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(CobraMain.SystemPath);
            Directory.CreateDirectory(CobraMain.GroupPath);
            SystemInfo = new HostSystemInfo();
            DmsActive = true;
            CobraDmsActive = false;
            DmsRootPath = Path.Combine(root, "Dokumente");
            CountryMode = ZipCountryMode.Country2Letter;
            AuditEntries.Clear();
            CobraMain.CobraStatusInfo.PbdActive = false;
            CobraMain.CobraStatusInfo.CurrentViewName = null;
            Store?.Dispose();
            Store = new HostStore();
            SetUser("ADMIN", "Administrator");
            OpenView("System", "Standard");
            RegisterServices();
        }

        public static void SetUser(string shortName, string longName)
        {
            Store.CurrentUser = new CobraUser(shortName, longName);
            Directory.CreateDirectory(Path.Combine(CobraMain.UserPath, shortName));
        }

        public static TableInfo AddTable(string logicalName, string displayName, TableType type = TableType.BusinessObject)
            => Store.Schema.AddTable(logicalName, displayName, type);

        /// <summary>A Lookup field (SUPERID) or Connection field (foreign key) needs the parent table.</summary>
        public static FieldInfo AddField(string table, string logicalName, string displayName, FieldType type, int size = 255, string parentTable = null)
            => Store.Schema.AddField(table, logicalName, displayName, type, size, parentTable);

        /// <summary>Stores a record and returns its ID.</summary>
        public static int AddRecord(string table, IDictionary<string, object> values)
        {
            var uow = CobraMain.UnitOfWorkProvider.DefaultUnitOfWork;
            var record = new Cobra.Common.Database.Data.DynamicClass(uow, Store.Schema.GetTableByLogicalName(table));
            foreach (var value in values)
            {
                record.SetMemberValue(value.Key, value.Value);
            }
            uow.CommitChanges();
            return record.CurrentId;
        }

        /// <summary>Opens a data source on the record and makes it the current one of the ribbon.</summary>
        public static void SetCurrentRecord(string table, int id) => Store.SetCurrentRecord(table, id);

        /// <summary>A host command that ICommandViewModel.FindCommand finds, e.g. "DatabaseStructureCommand".</summary>
        public static void AddCommand(string name, string caption, bool visible, Action execute = null)
            => Store.Commands.Add(new HostCommand(name, caption, visible, execute));

        /// <summary>
        /// Composes an add-on's MEF parts, as the host does when it loads the add-on. Mono has no WPF, so the types
        /// that hold WPF members don't load here; the parts are taken from the exported types that do.
        /// </summary>
        public static CompositionContainer LoadAddOn(System.Reflection.Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return new CompositionContainer(new TypeCatalog(types.Where(t => t.IsDefined(typeof(ExportAttribute), false))));
        }

        /// <summary>A user attribute (table UserAttrib), defined once, and the current user's value of it.</summary>
        public static void AddUserAttribute(string caption, string value)
        {
            Store.Sql.ExecuteNonQuery("INSERT INTO [UserAttrib] ([Userlevel]) SELECT @L WHERE NOT EXISTS (SELECT 1 FROM [UserAttrib] WHERE [Userlevel] = @L)",
                new[] { "@L" }, new object[] { caption });
            Store.UserValues[(Store.CurrentUser.Shortname, caption)] = value;
        }

        private static void RegisterServices()
        {
            var c = CobraMain.Container;
            c.Register<IDatabaseSchema>(() => Store.Schema);
            c.Register<ICobraSystemInfo>(() => SystemInfo);
            c.Register<IDatabaseController>(() => Store.DataSources);
            c.Register<ICurrentViewData>(() => new CurrentViewData());
            c.Register<IDatabaseViewModel>(() => Store.DataSources);
            c.Register<IRibbonContextController>(() => Store.DataSources);
            c.Register<ICommandViewModel>(() => Store);
            c.Register<IDmsController>(() => Store.Dms);
            c.Register<IColumnFormatter>(() => new ColumnFormatter());
            c.Register<IUserManagement>(() => Store);
            c.Register<ISelectionListManager>(() => Store);
            c.Register<IPersonalDataController>(() => new PersonalDataController());
            c.Register<IViewManagerBridge>(() => Store.DataSources);
            c.Register<IZipViewController>(() => new ZipViewController());
        }
    }

    /// <summary>Everything the host keeps: database (schema, records, SQL), data sources, DMS, commands, lists.</summary>
    internal partial class HostStore : IDisposable
    {
        public HostStore()
        {
            Sql = new SqlDatabase();
            Schema = new DatabaseSchema(Sql);
            DataSources = new DataSourceController();
            Dms = new DmsController();
        }

        public SqlDatabase Sql { get; }
        public DatabaseSchema Schema { get; }
        public DataSourceController DataSources { get; }
        public DmsController Dms { get; }
        public CobraUser CurrentUser { get; set; }
        public List<HostCommand> Commands { get; } = new List<HostCommand>();
        public Dictionary<string, List<string>> SelectionLists { get; } = new Dictionary<string, List<string>>();
        public List<UserGroup> Groups { get; } = new List<UserGroup>();
        public List<Cobra.Common.Database.Conditions.Filter> Filters { get; } = new List<Cobra.Common.Database.Conditions.Filter>();

        public void SetCurrentRecord(string table, int id) => DataSources.Open(Schema.GetTableByLogicalName(table), id);

        public void Dispose() => Sql.Dispose();
    }
}

namespace Cobra.Common.Logging
{
    public interface ICobraLogger
    {
        void Debug(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    internal class ConsoleLogger : ICobraLogger
    {
        public void Debug(string message) => Console.WriteLine("DEBUG " + message);
        public void Warn(string message) => Console.WriteLine("WARN  " + message);
        public void Error(string message) => Console.WriteLine("ERROR " + message);
        public void Error(string message, Exception exception) => Console.WriteLine("ERROR " + message + Environment.NewLine + exception);
    }
}

namespace Cobra.Common.SystemInfo
{
    public enum AppType
    {
        AdressPlus,
        CrmPro,
        TEST
    }

    public interface ICobraSystemInfo
    {
        AppType AppType { get; }
        bool DemoVersion { get; }
        int VersionMajor { get; }
    }

    /// <summary>Edition, demo flag and major version of the host; settable for the setup.</summary>
    public class HostSystemInfo : ICobraSystemInfo
    {
        public AppType AppType { get; set; } = AppType.CrmPro;
        public bool DemoVersion { get; set; }
        public int VersionMajor { get; set; } = 26;
    }
}
