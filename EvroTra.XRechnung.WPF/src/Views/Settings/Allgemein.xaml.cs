/*
 * Code-behind for another settings view bound to an XRechnung_Setting model. The CopyRule button
 * passes the model's CopyRule to a modal Additional.CopyRule dialog, together with a fixed label
 * string, and stores the dialog's Result back. The popup handlers hand the model and the sending
 * ComboBoxEdit to Helper for the table and invoice lists.
 */
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Allgemein.xaml ermöglicht die Anzeige und Bearbeitung von XRechnung
    /// Einstellungen in der WPF-Anwendung.
    /// </summary>
    public partial class Allgemein : UserControl
    {
        public Allgemein()
        {
            InitializeComponent();
        }

        private void ShowToolTip(object sender, RoutedEventArgs e)
        {
            Helper.ShowToolTip(sender);
        }

        private void CopyRule_Click(object sender, RoutedEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            Additional.CopyRule dialog = new Additional.CopyRule("E-Mail für Versand Einstellungen", vm.CopyRule);
            // ShowDialog blocks, so Result is read only after the dialog has closed.
            dialog.ShowDialog();
            vm.CopyRule = dialog.Result;
        }

        private void Table_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            ComboBoxEdit cbe = sender as ComboBoxEdit;
            if (cbe != null) { Helper.Table_PopupOpening(vm, cbe); }
        }

        private void Invoice_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            ComboBoxEdit cbe = sender as ComboBoxEdit;
            // The invoice popup is filled only when the sender is a ComboBoxEdit, as in the table
            // handler.
            if (cbe != null) { Helper.Invoice_PopupOpening(vm, cbe); }
        }

    }
}
