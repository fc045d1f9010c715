using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Datenschutz.xaml ermöglicht die Anzeige und Bearbeitung von XRechnung
    /// Einstellungen in der WPF-Anwendung.
    /// </summary>
    public partial class Datenschutz : UserControl
    {
        public Datenschutz()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender is handed on as is, so one handler serves every control that shows a tooltip.
        /// </summary>
        private void ShowToolTip(object sender, RoutedEventArgs e)
        {
            Helper.ShowToolTip(sender);
        }
    }
}
