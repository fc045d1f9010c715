// Stand-in for DevExpress.Xpf.Core.ThemedWindow (DevExpress WPF); not the real library: a plain WPF Window.
using System.Windows;

namespace DevExpress.Xpf.Core
{
    public class ThemedWindow : Window
    {
        /// <summary>Draw the system frame instead of the themed one (static, for every window).</summary>
        public static bool UseNativeWindow { get; set; }

        public static bool RoundCorners { get; set; } = true;
    }
}
