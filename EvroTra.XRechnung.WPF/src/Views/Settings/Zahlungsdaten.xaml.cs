/*
 * Forwards tooltip display and DevExpress combo box popup openings to shared Helper methods,
 * passing along the XRechnung_Setting taken from the DataContext.
 */
using EvroTra.XRechnung.Common.Model;

using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
  /// <summary>
  /// Interaktionslogik für Zahlungsdaten.xaml
  /// </summary>
  public partial class Zahlungsdaten : UserControl
  {
    public Zahlungsdaten()
    {
      InitializeComponent();
    }

    private void ShowToolTip(object sender, RoutedEventArgs e)
    {
      Helper.ShowToolTip(sender);
    }

    private void Invoice_PopupOpening(object sender, DevExpress.Xpf.Editors.OpenPopupEventArgs e)
    {
      // If the DataContext is not an XRechnung_Setting, setting is null and is still passed on to
      // Helper.
      var setting = DataContext as XRechnung_Setting;
      var cmb = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
      // Does nothing unless the sender is a ComboBoxEdit.
      if (cmb != null) Helper.Invoice_PopupOpening(setting, cmb);
    }

    private void Adresses_PopupOpening(object sender, DevExpress.Xpf.Editors.OpenPopupEventArgs e)
    {
      var setting = DataContext as XRechnung_Setting;
      var cmb = sender as DevExpress.Xpf.Editors.ComboBoxEdit;
      if (cmb != null) Helper.Adresses_PopupOpening(setting, cmb);
    }
  }
}
