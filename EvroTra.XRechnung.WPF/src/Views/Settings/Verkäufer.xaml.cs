/*
 * Code-behind for a settings view whose SetUser handler toggles the Ansprechpartner field between
 * the {CurUserName} placeholder and an empty string.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Verkäufer.xaml ermöglicht die Anzeige und Bearbeitung von XRechnung
    /// Einstellungen in der WPF-Anwendung.
    /// </summary>
    public partial class Verkäufer : UserControl
    {
        public Verkäufer()
        {
            InitializeComponent();
        }

        private void ShowToolTip(object sender, RoutedEventArgs e)
        {
            Helper.ShowToolTip(sender);
        }

        private void SetUser(object sender, RoutedEventArgs e)
        {
            // A null value turns into the placeholder, and a second click clears the field to
            // empty.
            if (Ansprechpartner.EditValue?.ToString() == "{CurUserName}") { Ansprechpartner.EditValue = ""; }
            else { Ansprechpartner.EditValue = "{CurUserName}"; }
        }
    }
}
