// Stand-in for DevExpress.Xpf.Core.FilteringUI's FilterBehavior and FilterField (DevExpress WPF); not the real library: a field list and a filter string shown with the field captions.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using DevExpress.Mvvm.UI.Interactivity;
using DevExpress.Xpf.Grid;

namespace DevExpress.Xpf.Core.FilteringUI
{
    /// <summary>One field offered by a filter editor.</summary>
    public class FilterField
    {
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public ColumnFilterMode FilterMode { get; set; }
        public bool ShowAllFilterValues { get; set; } = true;
        /// <summary>Caption of the group the field is listed under.</summary>
        public string GroupFields { get; set; }
        public string UnboundExpression { get; set; }
    }

    /// <summary>Holds the fields a filter may use and the filter as criteria text.</summary>
    public class FilterBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty FilterStringProperty =
            DependencyProperty.Register(nameof(FilterString), typeof(string), typeof(FilterBehavior), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public List<FilterField> Fields { get; } = new List<FilterField>();

        public string FilterString
        {
            get => (string)GetValue(FilterStringProperty);
            set => SetValue(FilterStringProperty, value);
        }

        /// <summary>
        /// The filter string with every [FieldName] the fields know replaced by [Caption], e.g.
        /// "[RECHNR] > 5" becomes "[Rechnungsnummer] > 5".
        /// </summary>
        public string FilterDisplayText
        {
            get
            {
                if (string.IsNullOrEmpty(FilterString))
                    return string.Empty;
                return Regex.Replace(FilterString, @"\[([^\]]+)\]", m =>
                {
                    var filterField = Fields.FirstOrDefault(f => f.FieldName == m.Groups[1].Value);
                    return filterField == null ? m.Value : "[" + filterField.Caption + "]";
                });
            }
        }
    }
}
