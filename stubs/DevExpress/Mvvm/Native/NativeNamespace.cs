// Stand-in for the namespace DevExpress.Mvvm.Native (DevExpress WPF); not the real library: the project imports it but calls nothing from it.
namespace DevExpress.Mvvm.Native
{
    internal static class NativeNamespace
    {
    }
}
