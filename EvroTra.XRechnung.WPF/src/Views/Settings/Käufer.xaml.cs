/*
 * User control for buyer settings whose two combo boxes get their lists from Helper when their
 * popups open. Each handler reads the current XRechnung_Setting from the DataContext and works
 * only when the sender is a ComboBoxEdit.
 */
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Editors;
using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaction logic for Käufer.xaml
    /// </summary>
    public partial class Käufer : UserControl
    {
        private SettingService service;

        public Käufer()
        {
            InitializeComponent();
        }

        private void ShowToolTip(object sender, RoutedEventArgs e) => Helper.ShowToolTip(sender);

        /// <summary>
        /// Fills the invoice list from the current settings just before the popup shows; other
        /// senders are ignored.
        /// </summary>
        private void Invoice_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            XRechnung_Setting settings = DataContext as XRechnung_Setting;

            if (sender is ComboBoxEdit control)
            {
                Helper.Invoice_PopupOpening(settings, control);
            }
        }

        /// <summary>
        /// Same pattern as the invoice list, but the items come from Helper's address lookup.
        /// </summary>
        private void Adresses_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            XRechnung_Setting settings = DataContext as XRechnung_Setting;

            if (sender is ComboBoxEdit control)
            {
                Helper.Adresses_PopupOpening(settings, control);
            }
        }
    }
}
