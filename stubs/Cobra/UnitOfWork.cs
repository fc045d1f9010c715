// Stand-in for the host program's unit of work (Cobra CRM SDK: CobraUnitOfWork, UnitOfWorkProvider, Filter); not the
// real library: loads records from the host's SQLite tables, filters them with the criteria evaluator, stores changes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Cobra.Common.Database.Conditions;
using Cobra.Common.Database.Data;
using Cobra.Common.Database.Schema;
using Cobra.Common.UserManagement;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;

namespace Cobra.Common.UnitOfWorkManagement
{
    public class UnitOfWorkProvider
    {
        public CobraUnitOfWork DefaultUnitOfWork { get; } = new CobraUnitOfWork();
        public CobraUnitOfWork UnitOfWorkUserDB { get; } = new CobraUnitOfWork();
        public CobraUnitOfWork UnitOfWorkSystemDB { get; } = new CobraUnitOfWork();
    }

    /// <summary>Records, filters and SQL of the one host database; changes wait for CommitChanges.</summary>
    public class CobraUnitOfWork
    {
        private readonly List<XPBaseObject> pending = new List<XPBaseObject>();

        private static HostStore Store => CobraHost.Store;
        internal DatabaseSchema Schema => Store.Schema;

        public string UserShortName => Store.CurrentUser.Shortname;
        public IPrincipal CurrentUser => Store.CurrentUser;

        internal void Track(XPBaseObject obj)
        {
            if (!pending.Contains(obj)) pending.Add(obj);
        }

        /// <summary>The records of a table, all or those whose field has the value.</summary>
        internal IEnumerable<XPBaseObject> Load(TableInfo table, string field = null, object value = null)
        {
            var sql = $"SELECT * FROM [{table.LogicalName}]" + (field == null ? "" : $" WHERE [{field}] = @V");
            using var reader = field == null ? Store.Sql.ExecuteReader(sql) : Store.Sql.ExecuteReader(sql, new[] { "@V" }, new[] { value });
            var records = new List<XPBaseObject>();
            while (reader.Read())
            {
                ReadOnlyDynamicClass record = table.LogicalName switch
                {
                    "ADDRESSES" => new Address(this),
                    "CONTACTS" => new Contact(this),
                    _ => new DynamicClass(this, table)
                };
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    var info = table.FieldCollection.FirstOrDefault(f => f.LogicalName == reader.GetName(i));
                    if (info == null) continue;
                    if (info.LogicalName == "ID") record.CurrentId = Convert.ToInt32(reader.GetValue(i));
                    else record.Values[info.LogicalName] = ReadOnlyDynamicClass.FromDb(info, reader.GetValue(i));
                }
                records.Add(record);
            }
            return records;
        }

        public XPClassInfo GetClassInfo(string assemblyName, string className) =>
            Schema.GetTableByLogicalName(className) == null ? null : new XPClassInfo(className);

        /// <summary>
        /// alwaysGetFromDb is ignored here: each call reads the row again and builds a new record
        /// object. In DevExpress XPO, the flag decides whether an object already loaded in the
        /// session is reused or refreshed from the database.
        /// </summary>
        public object GetObjectByKey(XPClassInfo classInfo, object id, bool alwaysGetFromDb) =>
            Load(Schema.GetTableByLogicalName(classInfo.FullName), "ID", id).FirstOrDefault();

        public T GetObjectByKey<T>(object id, bool alwaysGetFromDb) where T : DynamicClass
        {
            var table = typeof(T) == typeof(Address) ? "ADDRESSES" : typeof(T) == typeof(Contact) ? "CONTACTS" : typeof(T).Name;
            return Load(Schema.GetTableByLogicalName(table), "ID", id).FirstOrDefault() as T;
        }

        /// <summary>The records matching the criteria (null: all), sorted, at most top of them.</summary>
        public ICollection GetObjects(XPClassInfo classInfo, CriteriaOperator criteria, SortingCollection sorting, int topReturnedObjects, bool selectDeleted, bool force)
        {
            // selectDeleted and force are ignored here, and the criteria and sorting are applied
            // in memory to every row of the table. In DevExpress XPO, selectDeleted also returns
            // objects marked as deleted, and force reloads objects the session already holds.
            var records = Load(Schema.GetTableByLogicalName(classInfo.FullName)).Cast<ReadOnlyDynamicClass>()
                .Where(r => ReferenceEquals(criteria, null) || criteria.Fit(r.GetPathValue));
            if (sorting != null) records = sorting.Apply(records);
            return records.Take(topReturnedObjects > 0 ? topReturnedObjects : int.MaxValue).ToList();
        }

        /// <summary>Tables of the schema and stored filters, as the persistent classes TableInfo and Filter.</summary>
        public IQueryable<T> Query<T>()
        {
            if (typeof(T) == typeof(TableInfo)) return Schema.GetTables().Cast<T>().AsQueryable();
            if (typeof(T) == typeof(Filter)) return Store.Filters.Cast<T>().AsQueryable();
            throw new NotSupportedException(typeof(T).Name);
        }

        /// <summary>Inserts new records, updates changed fields, stores saved filters.</summary>
        public void CommitChanges()
        {
            foreach (var obj in pending.ToList())
            {
                if (obj is Filter filter)
                {
                    if (!Store.Filters.Contains(filter)) Store.Filters.Add(filter);
                }
                else if (obj is ReadOnlyDynamicClass record)
                {
                    var names = record.CurrentId == 0 ? record.Values.Keys.ToList() : record.Changed.ToList();
                    var parameters = names.Select((n, i) => "@P" + i).ToArray();
                    var values = names.Select(n => record.Values[n]).ToArray();
                    var table = record.Table.LogicalName;
                    if (record.CurrentId == 0)
                    {
                        var sql = names.Count == 0 ? $"INSERT INTO [{table}] DEFAULT VALUES"
                            : $"INSERT INTO [{table}] ({string.Join(", ", names.Select(n => $"[{n}]"))}) VALUES ({string.Join(", ", parameters)})";
                        Store.Sql.ExecuteNonQuery(sql, parameters, values);
                        record.CurrentId = (int)Store.Sql.ExecuteScalar("SELECT last_insert_rowid()");
                    }
                    else if (names.Count > 0)
                    {
                        var sets = string.Join(", ", names.Select((n, i) => $"[{n}] = {parameters[i]}"));
                        Store.Sql.ExecuteNonQuery($"UPDATE [{table}] SET {sets} WHERE [ID] = @ID",
                            parameters.Concat(new[] { "@ID" }).ToArray(), values.Concat(new object[] { record.CurrentId }).ToArray());
                    }
                    record.Changed.Clear();
                }
            }
            pending.Clear();
        }

        public object ExecuteScalar(string sql) => Store.Sql.ExecuteScalar(sql);

        public object ExecuteScalar(string sql, string[] parameterNames, object[] parameterValues) =>
            Store.Sql.ExecuteScalar(sql, parameterNames, parameterValues);

        public int ExecuteNonQuery(string sql) => Store.Sql.ExecuteNonQuery(sql);

        public int ExecuteNonQuery(string sql, string[] parameterNames, object[] parameterValues) =>
            Store.Sql.ExecuteNonQuery(sql, parameterNames, parameterValues);

        /// <summary>Parameters named @p0, @p1, ... in order.</summary>
        public int ExecuteNonQuery(string sql, QueryParameterCollection parameters) =>
            Store.Sql.ExecuteNonQuery(sql, parameters.Select((p, i) => "@p" + i).ToArray(), parameters.Select(p => p.Value).ToArray());

        /// <summary>The real host returns a SqlDataReader; this one reads the same rows and columns.</summary>
        public DbDataReader ExecuteReader(string sql) => Store.Sql.ExecuteReader(sql);
    }
}

namespace Cobra.Common.Database.Conditions
{
    using Cobra.Common.UnitOfWorkManagement;

    /// <summary>A stored filter of a table (Scope "SYSTEM", "USER", ...), kept by the host after CommitChanges.</summary>
    public class Filter : XPBaseObject
    {
        private readonly CobraUnitOfWork session;

        public Filter(CobraUnitOfWork session)
        {
            this.session = session;
        }

        public string Name { get; set; }
        public TableInfo Table { get; set; }
        public string Scope { get; set; }
        public string FilterCriteria { get; set; }

        public override XPClassInfo ClassInfo => new XPClassInfo(nameof(Filter));
        public override object GetMemberValue(string propertyName) => GetType().GetProperty(propertyName).GetValue(this);
        public override void SetMemberValue(string propertyName, object newValue) => GetType().GetProperty(propertyName).SetValue(this, newValue);
        /// <summary>
        /// Reload does nothing in this stub, so a Filter keeps whatever values were set on it. In
        /// DevExpress XPO, Reload on a persistent object reads its property values again from the
        /// database.
        /// </summary>
        public override void Reload() { }
        public override void Save() => session.Track(this);
    }
}

namespace Cobra.Common.Database
{
    public enum CobraDatabaseType
    {
        CurrentConnection
    }
}
