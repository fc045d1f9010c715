/*
 * Dialog for creating one invoice from a given data source. The view model comes from the XAML
 * DataContext and receives the caption and the source. OK runs the same checks as the multi-record
 * dialog, plus a filter check and a document check for the single record's id. Only if all of them
 * pass does the id go into Ids before the window closes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model;
using Cobra.Common.Database.Interfaces;
using DevExpress.Xpf.Core;

namespace EvroTra.XRechnung.WPF.Views {

    public partial class CreateSingle : ThemedWindow {
        /// <summary>
        /// Set on every OK click with a chosen format, even when a later check fails; only a
        /// non-empty Ids confirms the dialog.
        /// </summary>
        public XRechnung_Setting Setting { get; private set; }
        public List<int> Ids { get; private set; } = [];

        private readonly ViewModelCreateSingle vm;

        public CreateSingle(ICobraDataSource dataSource, string caption = "Einzelrechnung") {
            InitializeComponent();
            Helper.SetTheme(this);

            // After InitializeComponent the DataContext must already be a ViewModelCreateSingle;
            // otherwise vm is null and the next line throws.
            vm = DataContext as ViewModelCreateSingle;
            vm.SetCaption(caption + " (" + createService.GetCurrentTableCaption() + ")");
            vm.SetData(dataSource);
        }

        /// <summary>
        /// Field initializers run before the constructor body, so createService is already
        /// available for the caption in the constructor.
        /// </summary>
        readonly CreateService createService = new();
        private void Ok_Click(object sender, RoutedEventArgs e) {
            // Without a chosen format the dialog stays open with a warning, like after a failed check.
            if (vm.Format == null) {
                Common.Handler.MessageBoxHandler.Warning("Bitte wählen Sie ein Format aus.", "E-Rechnung");
                return;
            }
            Setting = vm.service.GetSetting(vm.Format.Value);
             if (createService.IsSettingValid(Setting)) {
                 if (createService.CheckAdditionalFields(Setting)) {
                    if (createService.TemplateExists(Setting)) {
                         if (createService.IsDmsActive(Setting)) {
                              if (createService.CheckIsoFormat()) {
                                  // CheckFilter and HaveDocument are extra to the multi-record
                                  // dialog and test the single record identified by DataSourceId.
                                  if (createService.CheckFilter(Setting, vm.DataSourceId)) {
                                    if (createService.HaveDocument(Setting, vm.DataSourceId)) {
                                        Ids.Add(vm.DataSourceId);
                                        createService.SetLastUserFormat(vm.Format.Value);
                                        Close();
                                    }
                                  }
                              }
                         }
                     }
                 }
             }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e){
            Close();
        }

        private void ThemedWindow_Closing(object sender, CancelEventArgs e) {
            Common.Handler.Helper.SaveUserWindowSize(this);
        }
    }
}
