// Stand-in for DevExpress XPO (DevExpress.Xpo, .Metadata, .DB); not the real library: persistent-object base,
// sortable collections and class info over the records that the host stand-in (stubs/Cobra) loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Xpo.Metadata;

namespace DevExpress.Xpo
{
    /// <summary>A persistent object: values by member name; the session (host) loads and stores them.</summary>
    public abstract class XPBaseObject
    {
        public abstract XPClassInfo ClassInfo { get; }

        public abstract object GetMemberValue(string propertyName);

        public abstract void SetMemberValue(string propertyName, object newValue);

        /// <summary>Reads the stored values again; unsaved changes are dropped.</summary>
        public abstract void Reload();

        /// <summary>Marks the object for the next CommitChanges of its unit of work.</summary>
        public abstract void Save();
    }

    public enum SortingDirection
    {
        Ascending,
        Descending
    }

    public class SortProperty
    {
        public SortProperty(string propertyName, SortingDirection direction)
        {
            PropertyName = propertyName;
            Direction = direction;
        }

        public string PropertyName { get; }
        public SortingDirection Direction { get; }
    }

    public class SortingCollection : IEnumerable<SortProperty>
    {
        private readonly List<SortProperty> items;

        public SortingCollection(params SortProperty[] sortProperties)
        {
            items = sortProperties.ToList();
        }

        /// <summary>Ascending by one property, e.g. new SortingCollection("ID").</summary>
        public SortingCollection(string propertyName) : this(new SortProperty(propertyName, SortingDirection.Ascending))
        {
        }

        public IEnumerator<SortProperty> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

        /// <summary>Sorts objects by the properties in order; null comes first.</summary>
        public List<T> Apply<T>(IEnumerable<T> objects) where T : XPBaseObject
        {
            IOrderedEnumerable<T> sorted = null;
            foreach (var p in items.Where(p => !string.IsNullOrEmpty(p.PropertyName)))
            {
                Func<T, object> key = o => o.GetMemberValue(p.PropertyName);
                bool desc = p.Direction == SortingDirection.Descending;
                sorted = sorted == null
                    ? (desc ? objects.OrderByDescending(key, ValueComparer.Instance) : objects.OrderBy(key, ValueComparer.Instance))
                    : (desc ? sorted.ThenByDescending(key, ValueComparer.Instance) : sorted.ThenBy(key, ValueComparer.Instance));
            }
            return (sorted ?? objects).ToList();
        }

        private class ValueComparer : IComparer<object>
        {
            public static readonly ValueComparer Instance = new ValueComparer();

            public int Compare(object x, object y)
            {
                if (x == null || x is DBNull) return y == null || y is DBNull ? 0 : -1;
                if (y == null || y is DBNull) return 1;
                if (x is IConvertible && y is IConvertible && !(x is string) && !(y is string) && !(x is DateTime) && !(y is DateTime))
                {
                    return Convert.ToDecimal(x).CompareTo(Convert.ToDecimal(y));
                }
                return Comparer.Default.Compare(x, y);
            }
        }
    }

    public abstract class XPBaseCollection : IEnumerable
    {
        private SortingCollection sorting;

        /// <summary>Setting a sorting orders the loaded objects at once.</summary>
        public SortingCollection Sorting
        {
            get => sorting;
            set
            {
                sorting = value;
                ApplySorting();
            }
        }

        protected abstract void ApplySorting();

        public abstract IEnumerator GetEnumerator();
    }

    /// <summary>The objects that a loader yields (e.g. the child records of one record), sorted.</summary>
    public class XPCollection : XPBaseCollection
    {
        private readonly Func<IEnumerable<XPBaseObject>> loader;
        private List<XPBaseObject> objects;

        public XPCollection(Func<IEnumerable<XPBaseObject>> loader)
        {
            this.loader = loader;
            Reload();
        }

        public object this[int index] => objects[index];

        /// <summary>Loads the objects again and keeps the sorting.</summary>
        public void Reload()
        {
            objects = loader().ToList();
            ApplySorting();
        }

        protected override void ApplySorting()
        {
            if (Sorting != null && objects != null)
            {
                objects = Sorting.Apply(objects);
            }
        }

        public override IEnumerator GetEnumerator() => objects.GetEnumerator();
    }
}

namespace DevExpress.Xpo.Metadata
{
    /// <summary>Class info of a persistent class; FullName is the host table's logical name.</summary>
    public class XPClassInfo
    {
        public XPClassInfo(string fullName)
        {
            FullName = fullName;
        }

        public string FullName { get; }
    }
}

namespace DevExpress.Xpo.DB
{
    /// <summary>Positional query parameters, named @p0, @p1, ... in the SQL text.</summary>
    public class QueryParameterCollection : List<OperandValue>
    {
        public QueryParameterCollection(params OperandValue[] parameters) : base(parameters)
        {
        }
    }
}
