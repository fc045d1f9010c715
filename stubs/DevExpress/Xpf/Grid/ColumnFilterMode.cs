// Stand-in for DevExpress.Xpf.Grid.ColumnFilterMode (DevExpress WPF); not the real library: how a column's values are filtered.
namespace DevExpress.Xpf.Grid
{
    public enum ColumnFilterMode
    {
        DisplayText
    }
}
