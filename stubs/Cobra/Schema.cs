// Stand-in for the host program's database schema (Cobra CRM SDK: TableInfo, FieldInfo, IDatabaseSchema); not the
// real library: tables and fields kept in memory, each table also a SQLite table and a row in AP_TABLES/AP_FIELDINFOS.
using System;
using System.Collections.Generic;
using System.Linq;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Interfaces;
using Cobra.Common.Database.Schema;
using Cobra.DataAccessLayer.Schema.Fields;

namespace Cobra.Common.Database.BusinessObjects.Schema
{
    /// <summary>Lookup: SUPERID link to the parent table; Connection: a foreign key field to another table.</summary>
    public enum FieldType
    {
        Integer,
        String,
        Memo,
        Decimal,
        Double,
        Boolean,
        Date,
        DataTime,
        DocumentReference,
        BankAccountIdentifier,
        Lookup,
        Connection
    }

    public enum DbType
    {
        Int32,
        UnicodeString,
        Decimal,
        Float,
        Boolean,
        DateTime
    }

    public enum TableType
    {
        BusinessObject,
        OtherIndependentTable,
        DependentTable,
        LogicalTable
    }

    public enum DisplayFormatScope
    {
        Document,
        Form
    }
}

namespace Cobra.DataAccessLayer.Schema.Fields
{
    public class FieldDefinition
    {
        public FieldType FieldType { get; private set; }
        public DbType SqlType { get; private set; }

        public static FieldDefinition GetFieldDefinitionFromType(FieldType fieldType)
        {
            var sqlType = fieldType switch
            {
                FieldType.Integer or FieldType.Lookup or FieldType.Connection => DbType.Int32,
                FieldType.Decimal => DbType.Decimal,
                FieldType.Double => DbType.Float,
                FieldType.Boolean => DbType.Boolean,
                FieldType.Date or FieldType.DataTime => DbType.DateTime,
                _ => DbType.UnicodeString
            };
            return new FieldDefinition { FieldType = fieldType, SqlType = sqlType };
        }
    }
}

namespace Cobra.Common.Database.Schema
{
    public class TableInfo
    {
        public int ID { get; internal set; }
        public string LogicalName { get; internal set; }
        public string DisplayName { get; internal set; }
        public TableType GetTableType { get; internal set; }
        public List<FieldInfo> FieldCollection { get; } = new List<FieldInfo>();
        public List<FieldInfo> AllFieldsCollection => FieldCollection;
    }

    public class FieldInfo
    {
        public int ID { get; internal set; }
        public string LogicalName { get; internal set; }
        public string DisplayName { get; internal set; }
        public FieldType Type { get; internal set; }
        public int Size { get; internal set; }
        public TableInfo Table { get; internal set; }

        /// <summary>For Lookup and Connection fields: the ID field of the linked table.</summary>
        public FieldInfo ParentField { get; internal set; }

        public string FormatMask { get; set; }
        public string SelectionList { get; set; }
        public FieldDefinition Definition => FieldDefinition.GetFieldDefinitionFromType(Type);
    }
}

namespace Cobra.Common.Database.Interfaces
{
    public interface IDatabaseSchema
    {
        TableInfo GetTableByLogicalName(string logicalName);

        /// <summary>By logical name, else by display name (as placeholders name tables).</summary>
        TableInfo GetTableByName(string name);

        FieldInfo GetFieldByLogicalName(TableInfo table, string logicalName);
        FieldInfo GetFieldByLogicalName(string table, string logicalName);
        IEnumerable<TableInfo> GetTables();

        /// <summary>Tables with a Lookup or Connection field to the parent.</summary>
        IEnumerable<TableInfo> GetAllChildTables(TableInfo parent);

        /// <summary>Creates a table with its ID field.</summary>
        TableInfo AddTable(string logicalName, string displayName, TableType type);

        /// <summary>Creates a field; a Lookup (SUPERID) or Connection field is the relation to the parent table.</summary>
        FieldInfo AddField(string table, string logicalName, string displayName, FieldType type, int size, string parentTable);
    }
}

namespace Cobra.Common
{
    internal class DatabaseSchema : IDatabaseSchema
    {
        private readonly SqlDatabase sql;
        private readonly List<TableInfo> tables = new List<TableInfo>();
        private int nextFieldId = 1;

        public DatabaseSchema(SqlDatabase sql)
        {
            this.sql = sql;
            AddTable("ADDRESSES", "Adressen", TableType.BusinessObject);
            AddTable("CONTACTS", "Kontakte", TableType.DependentTable);
            AddField("CONTACTS", "SUPERID", "Adresse", FieldType.Lookup, 0, "ADDRESSES");
            AddField("CONTACTS", "ART", "Art", FieldType.String, 50, null);
            AddField("CONTACTS", "USERGROUP", "Benutzergruppe", FieldType.String, 50, null);
            AddField("CONTACTS", "NOTES0", "Bemerkung", FieldType.Memo, 0, null);
            AddField("CONTACTS", "DOCUMENTREF1", "Dokument", FieldType.DocumentReference, 255, null);
            AddField("CONTACTS", "DATECREATE", "Angelegt am", FieldType.DataTime, 0, null);
            AddField("CONTACTS", "CREATEDBY", "Angelegt von", FieldType.String, 50, null);
        }

        public TableInfo AddTable(string logicalName, string displayName, TableType type)
        {
            var table = new TableInfo { ID = tables.Count + 1, LogicalName = logicalName, DisplayName = displayName, GetTableType = type };
            tables.Add(table);
            sql.ExecuteNonQuery($"CREATE TABLE [{logicalName}] ([ID] INTEGER PRIMARY KEY AUTOINCREMENT)");
            sql.ExecuteNonQuery("INSERT INTO [AP_TABLES] ([ID], [LOGICAL_NAME], [DISPLAY_NAME]) VALUES (@ID, @L, @D)",
                new[] { "@ID", "@L", "@D" }, new object[] { table.ID, logicalName, displayName });
            AddFieldInfo(table, "ID", "ID", FieldType.Integer, 0, null);
            return table;
        }

        public FieldInfo AddField(string tableName, string logicalName, string displayName, FieldType type, int size, string parentTable)
        {
            var table = GetTableByLogicalName(tableName) ?? throw new ArgumentException("Tabelle nicht gefunden: " + tableName);
            var parent = parentTable == null ? null : GetTableByLogicalName(parentTable) ?? throw new ArgumentException("Tabelle nicht gefunden: " + parentTable);
            var field = AddFieldInfo(table, logicalName, displayName, type, size, parent);
            sql.ExecuteNonQuery($"ALTER TABLE [{table.LogicalName}] ADD COLUMN [{logicalName}] {ColumnType(field)}");
            return field;
        }

        private FieldInfo AddFieldInfo(TableInfo table, string logicalName, string displayName, FieldType type, int size, TableInfo parent)
        {
            var field = new FieldInfo
            {
                ID = nextFieldId++, LogicalName = logicalName, DisplayName = displayName, Type = type, Size = size, Table = table,
                ParentField = parent?.FieldCollection.First(f => f.LogicalName == "ID")
            };
            table.FieldCollection.Add(field);
            sql.ExecuteNonQuery("INSERT INTO [AP_FIELDINFOS] ([ID], [TABLE_ID], [LOGICAL_NAME], [DISPLAY_NAME]) VALUES (@ID, @T, @L, @D)",
                new[] { "@ID", "@T", "@L", "@D" }, new object[] { field.ID, table.ID, logicalName, displayName });
            return field;
        }

        /// <summary>SQL Server type names, so INFORMATION_SCHEMA gives the names SQL Server would.</summary>
        private static string ColumnType(FieldInfo field) => field.Type switch
        {
            FieldType.Integer or FieldType.Lookup or FieldType.Connection => "int",
            FieldType.Memo => "ntext",
            FieldType.Decimal => "decimal(18,4)",
            FieldType.Double => "float",
            FieldType.Boolean => "bit",
            FieldType.Date => "date",
            FieldType.DataTime => "datetime",
            _ => $"nvarchar({(field.Size > 0 ? field.Size : 255)})"
        };

        public TableInfo GetTableByLogicalName(string logicalName) => tables.FirstOrDefault(t => t.LogicalName == logicalName);

        public TableInfo GetTableByName(string name) => GetTableByLogicalName(name) ?? tables.FirstOrDefault(t => t.DisplayName == name);

        public FieldInfo GetFieldByLogicalName(TableInfo table, string logicalName) => table?.FieldCollection.FirstOrDefault(f => f.LogicalName == logicalName);

        public FieldInfo GetFieldByLogicalName(string table, string logicalName) => GetFieldByLogicalName(GetTableByLogicalName(table), logicalName);

        public IEnumerable<TableInfo> GetTables() => tables;

        public IEnumerable<TableInfo> GetAllChildTables(TableInfo parent)
        {
            if (parent == null) throw new ArgumentNullException(nameof(parent));
            return tables.Where(t => t.FieldCollection.Any(f => f.ParentField?.Table == parent));
        }
    }
}
