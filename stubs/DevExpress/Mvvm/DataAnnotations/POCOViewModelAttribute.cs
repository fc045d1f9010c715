// Stand-in for DevExpress.Mvvm.DataAnnotations.POCOViewModelAttribute (DevExpress WPF); not the real library: a marker, nothing reads it here.
using System;

namespace DevExpress.Mvvm.DataAnnotations
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class POCOViewModelAttribute : Attribute
    {
    }
}
