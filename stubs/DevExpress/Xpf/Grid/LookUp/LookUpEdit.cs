// Stand-in for DevExpress.Xpf.Grid.LookUp.LookUpEdit (DevExpress WPF); not the real library: a list editor whose popup would show the items as a grid.
using System.Windows;
using DevExpress.Xpf.Editors;

namespace DevExpress.Xpf.Grid.LookUp
{
    public class LookUpEdit : LookUpEditBase
    {
        public static readonly DependencyProperty AutoPopulateColumnsProperty = DependencyProperty.Register(nameof(AutoPopulateColumns), typeof(bool), typeof(LookUpEdit), new PropertyMetadata(true));

        /// <summary>One popup column per public property of the items.</summary>
        public bool AutoPopulateColumns
        {
            get => (bool)GetValue(AutoPopulateColumnsProperty);
            set => SetValue(AutoPopulateColumnsProperty, value);
        }
    }
}
