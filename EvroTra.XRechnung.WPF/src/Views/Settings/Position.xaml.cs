/*
 * Code-behind for a settings control: each handler takes the XRechnung_Setting from DataContext
 * and hands it, with the sending control, to Helper or to a modal tax dialog.
 */
using System.Windows.Controls;
using EvroTra.XRechnung.Common;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Xpf.Editors;

namespace EvroTra.XRechnung.WPF.Views.Settings {
  public partial class Position: UserControl {

    public Position() {
      InitializeComponent();
    }

    private void ShowToolTip(object sender, System.Windows.RoutedEventArgs e)
      => Helper.ShowToolTip(sender);

    private void TaxSetting_Click(object sender, System.Windows.RoutedEventArgs e) {
      var setting = DataContext as XRechnung_Setting;
      var dialog = new Tax.Setting(setting.CategoryCodes);
      // ShowDialog blocks until the dialog closes, so Json is read only afterwards and replaces
      // CategoryCodes however the dialog was closed.
      dialog.ShowDialog();
      setting.CategoryCodes = dialog.Json;
    }

    private void Table_PopupOpening(object sender, OpenPopupEventArgs e) {
      var setting = DataContext as XRechnung_Setting;
      // Senders other than ComboBoxEdit are ignored.
      if (sender is ComboBoxEdit comboBoxEdit) {
        Helper.Table_PopupOpening(setting, comboBoxEdit);
      }
    }
    private void Line_PopupOpening(object sender, OpenPopupEventArgs e) {
      var setting = DataContext as XRechnung_Setting;
      if (sender is ComboBoxEdit comboBoxEdit) {
        Helper.Line_PopupOpening(setting, comboBoxEdit);
      }
    }
  }
}
