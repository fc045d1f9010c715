// Stand-in for the host program's records (Cobra CRM SDK: DynamicClass, Address, Contact); not the real library:
// a record holds the field values of one row of its table; links resolve to the linked record, child tables to collections.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using Cobra.Common.Database.BusinessObjects.Schema;
using Cobra.Common.Database.Schema;
using Cobra.Common.UnitOfWorkManagement;
using DevExpress.Xpo;
using DevExpress.Xpo.Metadata;

namespace Cobra.Common.Database.Data
{
    public class ReadOnlyDynamicClass : XPBaseObject
    {
        internal readonly CobraUnitOfWork Session;
        internal readonly TableInfo Table;
        internal Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<string> Changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A new record (ID 0) is stored by the next CommitChanges of the unit of work.</summary>
        public ReadOnlyDynamicClass(CobraUnitOfWork session, TableInfo table)
        {
            Session = session;
            Table = table ?? throw new ArgumentNullException(nameof(table));
            Session.Track(this);
        }

        public int CurrentId { get; internal set; }

        public override XPClassInfo ClassInfo => new XPClassInfo(Table.LogicalName);

        public TableInfo GetTableDefintion(object unused) => Table;

        /// <summary>The first filled text field, else table name and ID.</summary>
        public string GetDisplayNameForScope(DisplayFormatScope scope = DisplayFormatScope.Document)
        {
            var text = Table.FieldCollection.Where(f => f.Type == FieldType.String)
                .Select(f => Values.TryGetValue(f.LogicalName, out var v) ? v?.ToString() : null)
                .FirstOrDefault(v => !string.IsNullOrEmpty(v));
            return text ?? $"{Table.DisplayName} {CurrentId}";
        }

        /// <summary>
        /// A field's value; a Connection field gives the linked record, the parent table's name the record SUPERID
        /// points to, a child table's name ("POSITIONS", or "POSITIONS_FKFIELD" for a foreign key) its records.
        /// </summary>
        public override object GetMemberValue(string propertyName)
        {
            if (string.Equals(propertyName, "ID", StringComparison.OrdinalIgnoreCase)) return CurrentId;

            var field = Field(propertyName);
            if (field != null)
            {
                Values.TryGetValue(field.LogicalName, out var value);
                return field.Type == FieldType.Connection ? Linked(field, value) : value;
            }

            var superField = Table.FieldCollection.FirstOrDefault(f => f.Type == FieldType.Lookup &&
                string.Equals(f.ParentField.Table.LogicalName, propertyName, StringComparison.OrdinalIgnoreCase));
            if (superField != null)
            {
                Values.TryGetValue(superField.LogicalName, out var value);
                return Linked(superField, value);
            }

            foreach (var child in Session.Schema.GetAllChildTables(Table))
            {
                foreach (var link in child.FieldCollection.Where(f => f.ParentField?.Table == Table))
                {
                    var name = link.Type == FieldType.Lookup ? child.LogicalName : child.LogicalName + "_" + link.LogicalName;
                    if (string.Equals(name, propertyName, StringComparison.OrdinalIgnoreCase))
                    {
                        return new XPCollection(() => Session.Load(child, link.LogicalName, CurrentId));
                    }
                }
            }

            throw new ArgumentException($"Das Feld '{propertyName}' gibt es in der Tabelle '{Table.LogicalName}' nicht.");
        }

        /// <summary>A record given for a link field is stored as its ID.</summary>
        public override void SetMemberValue(string propertyName, object newValue)
        {
            var field = Field(propertyName) ?? throw new ArgumentException($"Das Feld '{propertyName}' gibt es in der Tabelle '{Table.LogicalName}' nicht.");
            if (newValue is ReadOnlyDynamicClass record) newValue = record.CurrentId;
            Values[field.LogicalName] = newValue;
            Changed.Add(field.LogicalName);
            Session.Track(this);
        }

        public override void Reload()
        {
            if (CurrentId > 0)
            {
                Values = Session.Load(Table, "ID", CurrentId).Cast<ReadOnlyDynamicClass>().Single().Values;
            }
            Changed.Clear();
        }

        public override void Save() => Session.Track(this);

        /// <summary>The record's picture (table IMAGES: TABLE_NAME, RECORD_ID, IMAGEDATA), or null.</summary>
        public ImageItem GetImage(object unused)
        {
            var data = Session.ExecuteScalar("SELECT [IMAGEDATA] FROM [IMAGES] WHERE [TABLE_NAME] = @T AND [RECORD_ID] = @ID",
                new[] { "@T", "@ID" }, new object[] { Table.LogicalName, CurrentId }) as byte[];
            return data == null ? null : new ImageItem { IMAGEDATA = new Bitmap(new MemoryStream(data)) };
        }

        /// <summary>Value of a dotted path such as "ADDRESSES.NAME", as the criteria evaluator asks for it.</summary>
        internal object GetPathValue(string path)
        {
            object current = this;
            foreach (var part in path.Split('.'))
            {
                if (!(current is ReadOnlyDynamicClass record)) return null;
                current = record.GetMemberValue(part);
            }
            return current;
        }

        private FieldInfo Field(string name) =>
            Table.FieldCollection.FirstOrDefault(f => f.LogicalName != "ID" && string.Equals(f.LogicalName, name, StringComparison.OrdinalIgnoreCase));

        private DynamicClass Linked(FieldInfo field, object id) =>
            id == null ? null : Session.Load(field.ParentField.Table, "ID", Convert.ToInt32(id)).FirstOrDefault() as DynamicClass;

        /// <summary>A stored value as the field's .NET type.</summary>
        internal static object FromDb(FieldInfo field, object value)
        {
            if (value == null || value is DBNull) return null;
            switch (field.Type)
            {
                case FieldType.Integer:
                case FieldType.Lookup:
                case FieldType.Connection:
                    return Convert.ToInt32(value, CultureInfo.InvariantCulture);
                case FieldType.Decimal:
                    return Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                case FieldType.Double:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case FieldType.Boolean:
                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case FieldType.Date:
                case FieldType.DataTime:
                    return value is DateTime d ? d : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }
    }

    public class ImageItem
    {
        public Image IMAGEDATA { get; set; }
    }

    public class DynamicClass : ReadOnlyDynamicClass
    {
        public DynamicClass(CobraUnitOfWork session, TableInfo table) : base(session, table)
        {
        }
    }

    public class Address : DynamicClass
    {
        public Address(CobraUnitOfWork session) : base(session, session.Schema.GetTableByLogicalName("ADDRESSES"))
        {
        }
    }

    public class Contact : DynamicClass
    {
        public Contact(CobraUnitOfWork session) : base(session, session.Schema.GetTableByLogicalName("CONTACTS"))
        {
        }

        public int ID => CurrentId;
    }
}
