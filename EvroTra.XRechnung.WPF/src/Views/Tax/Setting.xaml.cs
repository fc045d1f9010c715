/*
 * A dialog for editing a list of tax types and their rates, passed in and handed back as JSON. The
 * constructor keeps the incoming JSON. On load, TaxService supplies the selectable types, and each
 * JSON entry becomes a grid row. Add appends the type currently selected in the combo box, and
 * Delete removes the focused row. OK serializes the rows back into Json as name/value JSON fields
 * before closing, so callers read Json after the window closes.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model.Tax;
using System.Linq;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;

namespace EvroTra.XRechnung.WPF.Views.Tax
{
    public partial class Setting : ThemedWindow
    {
        /// <summary>
        /// Holds the input JSON until OK replaces it with the edited list; Cancel leaves the input
        /// string as it was.
        /// </summary>
        public string Json;
        private readonly ViewModelTaxSetting vm = new ViewModelTaxSetting();
        public Setting(string json)
        {
            this.Json = json;
            InitializeComponent();
            Helper.SetTheme(this);
            DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
            vm.SetCaption("Steuerarteinstellungen");
            DataContext = vm;
        }
        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            TaxService taxService = new TaxService();
            vm.ItemsSource = new ObservableCollection<ComboBoxItem>(taxService.GetSource());
            // The combo box starts on the first source item, or null if the source is empty.
            vm.SelectedItem = vm.ItemsSource.FirstOrDefault();
            foreach (var item in taxService.ConvertJson(Json))
            {
                // Entries are matched on Value, not Display; a name with no match still gets a
                // row, showing the raw name and marked NotFound.
                var taxType = vm.ItemsSource.FirstOrDefault(f => f.Value == item.Name);
                vm.GridData.Add(new TaxRow(vm)
                {
                    Display = taxType?.Display ?? item.Name,
                    NotFound = taxType == null,
                    Steuerart = item.Name,
                    Steuersatz = decimal.Parse(item.Value)
                });
            }
        }
        public void Add_Click(object sender, object e)
        {
            if (vm.SelectedItem is ComboBoxItem taxType)
            {
                vm.GridData.Add(new TaxRow(vm)
                {
                    Display= taxType.Display,
                    Steuerart = taxType.Value
                });
                // After each add, the selection resets to the first type and the new row gets
                // focus.
                vm.SelectedItem = vm.ItemsSource.FirstOrDefault();
                vm.FocusedRow = vm.GridData.LastOrDefault();
            }
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (vm.FocusedRow is TaxRow row)
            {
                vm.GridData.Remove(row);
            }
        }

        public void Ok_Click(object sender, object e)
        {
            var results = new List<JsonField>();
            foreach (var item in vm.GridData)
            {
                // ToString also uses the current culture, so the rate written here parses back
                // under the same culture on the next load.
                results.Add(new JsonField { Name = item.Steuerart, Value = item.Steuersatz.ToString() });
            }
            Json = JsonConvert.SerializeObject(results);
            Close();

        }
        public void Cancel_Click(object sender, object e)
        {
            Close();
        }
    }
}
