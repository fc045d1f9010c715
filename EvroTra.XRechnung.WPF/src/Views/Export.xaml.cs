/*
 * ZIP export dialog. The constructor restores the user's last format and period. OK loads that
 * format's setting into one ExportService instance and sets the date criteria for the chosen
 * period. It then asks for a target file, exports, and remembers the choices only when the export
 * succeeds. A cancelled file dialog or a failed export keeps the window open.
 */
using System;
using System.Windows;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Core;
using System.Windows.Forms;

namespace EvroTra.XRechnung.WPF.Views {


    public partial class Export : ThemedWindow {
        private readonly ViewModelExport vm;

        public Export(string caption = "ZIP-Export") {
            InitializeComponent();
            Helper.SetTheme(this);
            vm = DataContext as ViewModelExport;
            vm.SetCaption(caption);
            var svc = new ExportService();
            // Empty saved values leave the view model's own defaults in place.
            var format = svc.GetLastUserFormat(ExportService.Type.Format);
            if (!string.IsNullOrEmpty(format))
                vm.Format = format;
            var period = svc.GetLastUserFormat(ExportService.Type.Period);
            if (!string.IsNullOrEmpty(period))
                vm.Period = period;
        }

        private void Ok_Click(object sender, RoutedEventArgs e) {
            // Without a chosen format the dialog stays open with a warning, as in CreateSingle.
            if (string.IsNullOrEmpty(vm.Format)) {
                MessageBoxHandler.Warning("Bitte wählen Sie ein Format aus.", "E-Rechnung");
                return;
            }
            var service = new ExportService();
            // The result is not used; IsSettingValid and the later calls take no setting, so the
            // same service instance must carry the loaded setting through to Export.
            service.GetSetting(vm.Format);
            if (service.IsSettingValid()) {
                // Any period other than the four named ones, including null, exports everything.
                switch (vm.Period) {
                    case "Monat":
                        service.CriteriaMonth(vm.Month, vm.Year);
                        break;
                    case "Quartal":
                        service.CriteriaQuartal(vm.Quartal, vm.Year);
                        break;
                    case "Jahr":
                        service.CriteriaYear(vm.Year);
                        break;
                    case "Datum":
                        service.CriteriaStartEnd(vm.Start, vm.End);
                        break;
                    default: // Alle
                        service.CriteriaAll();
                        break;
                }
                // AddExtension makes the dialog add ".zip" when the entered name has no extension.
                var dlg = new SaveFileDialog {
                    Title = "ZIP-Datei speichern",
                    Filter = "ZIP-Dateien (*.zip)|*.zip",
                    DefaultExt = "zip",
                    AddExtension = true
                };
                if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    if (service.Export(dlg.FileName)) {
                        service.SetLastUserFormat(vm.Format, vm.Period);
                        Close();
                    }
                }
            }
            // Runs on every path after the format check, whether the export succeeded, failed or
            // was cancelled.
            MessageBoxHandler.CloseSplashScreen();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e){
            Close();
        }
    }
}
