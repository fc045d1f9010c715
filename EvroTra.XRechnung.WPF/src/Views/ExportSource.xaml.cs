/*
 * Dialog that asks for the reason, target and country of an export. Result always holds four
 * entries in a fixed order: type, reason, target, country. When the view model built from the
 * setting is already valid on load, the dialog confirms itself and closes without user input.
 */
using System.Collections.Generic;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Core;

namespace EvroTra.XRechnung.WPF.Views {
    public partial class ExportSource : ThemedWindow {
        public List<string> Result { get; private set; } = [];
        readonly ViewModelExportSource vm;

        public ExportSource(XRechnung_Setting setting,string caption = "Angaben zum Grund für Export und Weitergabe") {
            InitializeComponent();
            Helper.SetTheme(this);

            vm = DataContext as ViewModelExportSource;
            vm.SetCaption(caption);
            vm.SetViewModel(setting);
        }

        private void Ok_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Setting DialogResult requires the window to have been opened with ShowDialog;
            // otherwise WPF throws InvalidOperationException.
            DialogResult = true;
            Result.Add(vm.PbdType);
            Result.Add(vm.ReasonValue?.ToString());
            Result.Add(vm.TargetValue);
            Result.Add(vm.CountryValue);
            Close();
        }

        /// <summary>
        /// Cancel leaves Result empty and DialogResult unset.
        /// </summary>
        private void Cancel_Click(object sender,System.Windows.RoutedEventArgs e){
            Close();
        }

        private void ThemedWindow_Loaded(object sender, System.Windows.RoutedEventArgs e) {
            // An already complete model skips user input entirely and produces the same four
            // entries as OK.
            if (Common.Handler.Helper.IsModelValid(vm, out List<System.ComponentModel.DataAnnotations.ValidationResult> allErrors)) {
                DialogResult = true;
                Result.Add(vm.PbdType);
                Result.Add(vm.ReasonValue?.ToString());
                Result.Add(vm.TargetValue);
                Result.Add(vm.CountryValue);
                Close();
            }
        }
    }
}
