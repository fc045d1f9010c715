// Stand-in for DevExpress.Xpf.Core.FilteringUI's FilterEditorControl and its events (DevExpress WPF); not the real library: holds the edited filter and raises FilterChanged when it changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Editors.Settings;

namespace DevExpress.Xpf.Core.FilteringUI
{
    public enum FilterEditorOperatorType
    {
        Equals,
        NotEquals,
        Greater,
        GreaterOrEqual,
        Less,
        LessOrEqual,
        Between,
        NotBetween,
        Contains,
        DoesNotContain,
        BeginsWith,
        EndsWith,
        Like,
        NotLike,
        IsNull,
        IsNotNull,
        ThisWeek,
        LastWeek,
        ThisMonth
    }

    /// <summary>One operator offered for a field, with the editors of its operands.</summary>
    public class FilterEditorOperatorItem
    {
        public FilterEditorOperatorItem(FilterEditorOperatorType operatorType, params BaseEditSettings[] operandSettings)
        {
        }
    }

    public class FilterEditorQueryOperatorsEventArgs : EventArgs
    {
        public string FieldName { get; }

        public List<FilterEditorOperatorItem> Operators { get; } = new List<FilterEditorOperatorItem>();
    }

    /// <summary>A field, or a group of fields, in the editor's field list.</summary>
    public class FieldItem
    {
        public object Caption { get; set; }

        public string FieldName { get; set; }

        public List<FieldItem> Children { get; } = new List<FieldItem>();
    }

    public class FieldItemCollection : List<FieldItem>
    {
        /// <summary>The field item of a field name; null when there is none.</summary>
        public FieldItem this[string fieldName] => this.FirstOrDefault(f => f.FieldName == fieldName);
    }

    public class QueryFieldsEventArgs : EventArgs
    {
        public bool ShowSearchPanel { get; set; } = true;

        public FieldItemCollection Fields { get; } = new FieldItemCollection();
    }

    public class FilterChangedEventArgs : EventArgs
    {
    }

    public delegate void FilterEditorQueryOperatorsEventHandler(object sender, FilterEditorQueryOperatorsEventArgs e);

    public delegate void QueryFieldsEventHandler(object sender, QueryFieldsEventArgs e);

    public delegate void FilterChangedEventHandler(object sender, FilterChangedEventArgs e);

    public class FilterEditorControl : Control
    {
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register(nameof(Filter), typeof(CriteriaOperator), typeof(FilterEditorControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((FilterEditorControl)d).FilterChanged?.Invoke(d, new FilterChangedEventArgs())));

        /// <summary>The edited filter; null when there is none.</summary>
        public CriteriaOperator Filter
        {
            get => (CriteriaOperator)GetValue(FilterProperty);
            set => SetValue(FilterProperty, value);
        }

        public event FilterEditorQueryOperatorsEventHandler QueryOperators;

        public event QueryFieldsEventHandler QueryFields;

        public event FilterChangedEventHandler FilterChanged;
    }
}
