/*
 * User control for document settings with a Word template picker and an invoice selection list
 * bound to an XRechnung_Setting data context. The picker opens in the folder above the service's
 * system path and stores the chosen file relative to that folder when it lies inside it. The
 * list's items are filled by Helper each time its popup opens.
 */
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using DevExpress.Xpf.Editors;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DialogResult = System.Windows.Forms.DialogResult;
using XtraOpenFileDialog = DevExpress.XtraEditors.XtraOpenFileDialog;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaction logic for Dokument.xaml
    /// </summary>
    public partial class Dokument : UserControl
    {
        private readonly SettingService settingService;
        public Dokument()
        {
            InitializeComponent();
            settingService = new SettingService();
        }

        private void ShowToolTip(object sender, RoutedEventArgs e) => Helper.ShowToolTip(sender);

        private void Template_DefaultButtonClick(object sender, RoutedEventArgs e)
        {
            // The dialog starts in the parent of SystemPath, not in SystemPath itself.
            DirectoryInfo directoryInfo = new DirectoryInfo(settingService.SystemPath);

            string defaultDir = directoryInfo.Parent.FullName;

            XtraOpenFileDialog openFileDialog = new XtraOpenFileDialog
            {
                InitialDirectory = defaultDir,
                Filter = "Word Templates|*.dotx"
            };

            if (openFileDialog.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(openFileDialog.FileName))
            {
                string template = openFileDialog.FileName;

                // Adding the separator keeps a sibling folder from matching; with defaultDir
                // "C:\App", "C:\App2\x.dotx" stays absolute, while "C:\App\T\a.dotx" becomes
                // "\T\a.dotx", keeping its leading separator.
                if (template.StartsWith(defaultDir + Path.DirectorySeparatorChar))
                {
                    template = template.Replace(defaultDir, string.Empty);
                }

                // Assumes the handler is attached to a ButtonEdit; the value is written straight
                // to the editor that raised the click.
                ButtonEdit buttonEdit = (ButtonEdit)sender;
                buttonEdit.EditValue = template;
            }
        }

        private void Invoice_PopupOpening(object sender, OpenPopupEventArgs e)
        {
            // A DataContext of another type yields null here, which is passed on to Helper
            // unchanged.
            XRechnung_Setting settings = DataContext as XRechnung_Setting;

            if (sender is ComboBoxEdit control)
            {
                Helper.Invoice_PopupOpening(settings, control);
            }
        }
    }
}
