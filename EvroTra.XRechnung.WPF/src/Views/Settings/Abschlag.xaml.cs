/*
 * Code-behind for a settings view bound to an XRechnung_Setting model. Each handler casts
 * DataContext to that model, then either passes its CategoryCodes to a modal Tax.Setting dialog
 * and stores the dialog's Json back, or hands the model and the sending ComboBoxEdit to Helper
 * when a popup opens.
 */
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Abschlag.xaml ermöglicht die Anzeige und Bearbeitung von XRechnung
    /// Einstellungen in der WPF-Anwendung.
    /// </summary>
    public partial class Abschlag : UserControl
    {
        public Abschlag()
        {
            InitializeComponent();
        }

        private void ShowToolTip(object sender, RoutedEventArgs e)
        {
            Helper.ShowToolTip(sender);
        }

        private void TaxSetting_Click(object sender, RoutedEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            Tax.Setting dialog = new Tax.Setting(vm.CategoryCodes);
            // ShowDialog blocks until the dialog closes, so the next line reads the Json the
            // dialog holds at that moment.
            dialog.ShowDialog();
            vm.CategoryCodes = dialog.Json;
        }

        private void Table_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            ComboBoxEdit cbe = sender as ComboBoxEdit;
            // The popup is only prepared when the sender is a ComboBoxEdit; any other sender is
            // ignored.
            if (cbe != null) { Helper.Table_PopupOpening(vm, cbe); }
        }

        private void Charge_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            Common.Model.XRechnung_Setting vm = DataContext as Common.Model.XRechnung_Setting;
            ComboBoxEdit cbe = sender as ComboBoxEdit;
            if (cbe != null) { Helper.Charge_PopupOpening(vm, cbe); }
        }
    }
}
