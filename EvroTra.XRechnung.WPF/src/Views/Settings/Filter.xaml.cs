/*
 * Code-behind for a settings view that adapts the FilterRechnung filter editor to its declared
 * fields and writes the resulting filter back to the bound settings object. OnQueryOperators
 * chooses the operators and value editors for a field by comparing the field's UnboundExpression
 * to database-style type names. QueryFields nests fields that share a GroupFields value under one
 * caption node and then sorts the top level by caption. FilterChanged copies the editor's filter
 * text into the XRechnung_Setting DataContext each time the filter changes.
 */
using System.Linq;
using DevExpress.Xpf.Core.FilteringUI;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Settings;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaction logic for Filter.xaml
    /// </summary>
    public partial class Filter
    {
        public Filter()
        {
            // This creates the named elements, FilterRechnung among them, which every handler
            // below reads, so it must run before any of them.
            InitializeComponent();
        }

        private void OnQueryOperators(object sender, FilterEditorQueryOperatorsEventArgs e)
        {
            // Clearing first means only the operators added below are offered, so a field whose
            // type string matches no branch gets an empty operator list.
            e.Operators.Clear();

            // FirstOrDefault returns null when no field has this name; the null-conditional read
            // then gives a null type, and no branch matches.
            var field = this.FilterRechnung.Fields.FirstOrDefault(w => w.FieldName == e.FieldName);
            // UnboundExpression is read as a type name and compared with exact, case-sensitive
            // equality, so "INT" would match no branch.
            var fieldType = field?.UnboundExpression;
            if (fieldType == "int")
            {
                // The "D" mask keeps input to whole numbers. One settings instance serves every
                // operator in this branch.
                var editSettings = new TextEditSettings { MaskType = MaskType.Numeric, Mask = "D", MaskUseAsDisplayFormat = true, NullText = "<Wert eingeben>" };
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Equals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotEquals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Greater, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.GreaterOrEqual, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Less, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.LessOrEqual, editSettings));
                // Between and NotBetween take one settings object per bound, so the same numeric
                // editor is passed twice.
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Between, editSettings, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotBetween, editSettings, editSettings));
                // Null checks take no operand, so they get no edit settings.
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNull));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNotNull));
            }
            else if (fieldType == "bit")
            {
                // With null input disabled the checkbox has only two states for Equals and
                // NotEquals, and null is tested through IsNull and IsNotNull.
                var editSettings = new CheckEditSettings() { AllowNullInput = false };
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Equals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotEquals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNull));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNotNull));
            }
            else if (fieldType == "float" || fieldType == "money")
            {
                // This matches the int settings except that the "D" mask is left out.
                var editSettings = new TextEditSettings { MaskType = MaskType.Numeric, MaskUseAsDisplayFormat = true, NullText = "<Wert eingeben>" };
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Equals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotEquals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Greater, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.GreaterOrEqual, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Less, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.LessOrEqual, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Between, editSettings, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotBetween, editSettings, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNull));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNotNull));
            }
            else if (fieldType == "datetime")
            {
                // Dates get the same comparison set as numbers, plus three relative-period
                // operators at the end.
                var editSettings = new DateEditSettings { MaskType = MaskType.DateTime, MaskUseAsDisplayFormat = true, NullText = "<Wert eingeben>" };
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Equals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotEquals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Greater, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.GreaterOrEqual, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Less, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.LessOrEqual, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Between, editSettings, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotBetween, editSettings, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNull));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNotNull));
                // The relative-period operators take no operand, so no edit settings are passed.
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.ThisWeek));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.LastWeek));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.ThisMonth));
            }
            else if (fieldType == "nvarchar" || fieldType == "uniqueidentifier" || fieldType == "varchar")
            {
                // Text columns, including uniqueidentifier, get the string-matching operators in
                // place of ordering comparisons.
                var editSettings = new TextEditSettings { MaskUseAsDisplayFormat = true, NullText = "<Wert eingeben>" };
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Equals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotEquals, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Contains, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.DoesNotContain, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.BeginsWith, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.EndsWith, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.Like, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.NotLike, editSettings));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNull));
                e.Operators.Add(new FilterEditorOperatorItem(FilterEditorOperatorType.IsNotNull));
            }
        }

        private void QueryFields(object sender, QueryFieldsEventArgs e)
        {
            // Hides the search box above the field list.
            e.ShowSearchPanel = false;

            // Only fields with a non-null GroupFields value are regrouped, and the rest stay at
            // the top level unchanged.
            var list = this.FilterRechnung.Fields.Where(w => w.GroupFields != null).ToList();
            // This keeps one representative per distinct GroupFields value, in order of first
            // appearance. For example, fields A(g1), B(g2) and C(g1) give representatives A and B.
            var groups = list
                .GroupBy(g => g.GroupFields)
                .Select(s => s.First())
                .ToList();

            foreach (var group in groups)
            {
                var parent = new FieldItem { Caption = group.GroupFields };
                // This collects every field of the current group, for example A and C for g1.
                var fields = list.Where(w => w.GroupFields == group.GroupFields).ToList();
                foreach (var field in fields)
                {
                    // Each item is found by FieldName and removed from the top level before it
                    // becomes a child, so it appears only once in the tree.
                    var item = e.Fields[field.FieldName];
                    e.Fields.Remove(item);
                    parent.Children.Add(item);
                }
                e.Fields.Add(parent);
            }

            // The sort key is the caption's string form, and null captions give null keys, which
            // sort first. ToList materializes the ordered items before the Clear, because OrderBy
            // is lazy and would otherwise read the emptied collection.
            var ordered = e.Fields.OrderBy(o => o.Caption?.ToString()).ToList();
            e.Fields.Clear();
            e.Fields.AddRange(ordered);
        }

        private void FilterChanged(object sender, FilterChangedEventArgs e)
        {
            // The filter is written back only when the DataContext is an XRechnung_Setting. Any
            // other context leaves the change unsaved.
            if (this.DataContext is Common.Model.XRechnung_Setting setting)
            {
                var control = (FilterEditorControl)sender;
                // A null filter stores null. Otherwise the setting receives the filter criteria's
                // string form.
                setting.Filter = control.Filter?.ToString();
            }
        }
    }
}
