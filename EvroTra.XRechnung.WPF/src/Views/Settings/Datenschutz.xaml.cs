using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;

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
            // The first button empties the field: an empty field means "ask before each run".
            foreach (ComboBoxEdit edit in new[] { Art, Reason, Target, Country })
            {
                edit.Buttons[0].Click += (sender, e) => edit.EditValue = null;
            }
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
