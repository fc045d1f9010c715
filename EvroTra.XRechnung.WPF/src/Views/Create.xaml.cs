/*
 * Dialog for creating invoices from several records. The constructor loads the available formats
 * and preselects the user's last format. Choosing a format reloads the list of selectable records.
 * OK runs a chain of checks and only fills Setting and Ids when every check passes, so a caller
 * that finds Setting null and Ids empty after the window closes knows nothing was confirmed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;

namespace EvroTra.XRechnung.WPF.Views {

    public partial class Create : ThemedWindow {

        private readonly SqlService sqlService;
        private readonly CreateService createService;

        public XRechnung_Setting Setting = null;
        public List<int> Ids = [];

        public Create() {
            InitializeComponent();
            Title = "  " + Title?.Trim();
            Helper.SetTheme(this);
            sqlService = new SqlService();
            createService = new CreateService();
            var items = sqlService.GetFormate("");
            var format = createService.GetLastUserFormat();
            // Format becomes null when the remembered format is no longer in the list, leaving the
            // choice to the user.
            DataContext = new ViewModelCreate() {
                FormatSource = items,
                Format = items.FirstOrDefault(f => f.Value == format)?.Value,
                Datensatz = null
            };
        }

        private void Ok_Click(object sender, RoutedEventArgs e) {
            var vm = DataContext as ViewModelCreate;
            var datensatzItems = vm.Datensatz;
            // With no records selected, OK does nothing and the dialog stays open.
            if (datensatzItems != null) {
                if (!string.IsNullOrEmpty(vm.Format)) {
                    var setting = sqlService.GetSetting(vm.Format);
                    // Any check returning false stops the chain and keeps the dialog open; the
                    // last-used format is stored only after all checks pass.
                    if (createService.IsSettingValid(setting)) {
                        if (createService.CheckAdditionalFields(setting)) {
                            if (createService.TemplateExists(setting)) {
                                if (createService.IsDmsActive(setting)) {
                                    if (createService.CheckIsoFormat()) {
                                        Setting = setting;
                                        // Each selected entry must be a ComboBoxItem whose Value
                                        // converts to an int, or the cast or Convert.ToInt32
                                        // throws.
                                        Ids = datensatzItems.Cast<ComboBoxItem>()
                                            .ToList()
                                            .Select(s => System.Convert.ToInt32(s.Value)).ToList();
                                        createService.SetLastUserFormat(vm.Format);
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

        private void ComboBoxEdit_EditValueChanged(object sender, EditValueChangedEventArgs e) {
            var vm = DataContext as ViewModelCreate;
            // A cleared format passes null to GetViewFormat; Multiple asks for the list form used
            // for multi-selection.
            vm.DatensatzSource = createService.GetViewFormat(e.NewValue?.ToString(), CreateService.Type.Multiple);

        }

        private void ThemedWindow_Closing(object sender, CancelEventArgs e) {
            Common.Handler.Helper.SaveUserWindowSize(this);
        }
    }
}
