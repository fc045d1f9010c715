/*
 * Gives ViewTable a public parameterless constructor whose body does no initialization.
 */
namespace EvroTra.XRechnung.Common.Handler
{
    partial class ViewTable
    {
        public ViewTable()
        {
        }
    }
}
