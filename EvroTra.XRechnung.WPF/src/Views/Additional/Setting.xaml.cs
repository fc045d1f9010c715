using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model.Additional;
using DevExpress.Xpf.Core;
using Newtonsoft.Json;

namespace EvroTra.XRechnung.WPF.Views.Additional
{
    /// <summary>
    /// Interaktionslogik für Setting.xaml: die weiteren Felder, die in den Kontakteintrag
    /// geschrieben werden (Feld des Kontakts und Text mit Platzhaltern).
    /// </summary>
    public partial class Setting : ThemedWindow
    {
        /// <summary>
        /// JSON of the fields (a list of JsonField). Holds the given JSON until OK, so a cancelled
        /// dialog hands it back unchanged.
        /// </summary>
        public string result;
        private readonly string table;
        private readonly ViewModelAdditionalSetting vm = new();

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Setting"/>-Klasse. The placeholders
        /// offered come from the invoice table.
        /// </summary>
        public Setting(string json, string table)
        {
            InitializeComponent();

            Helper.SetTheme(this);

            result = json;
            this.table = table;
            var service = new AdditionalFieldsService();
            vm.SetCaption("Weitere Felder");
            vm.ItemsSource = new ObservableCollection<ComboBoxItem>(service.GetAdditionalFields("CONTACTS"));
            foreach (var field in service.ConvertJson(json))
            {
                vm.GridData.Add(new TableRow { Name = field.Name, Value = field.Value });
            }
            DataContext = vm;
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            var row = new TableRow();
            vm.GridData.Add(row);
            Grid.CurrentItem = row;
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            if (Grid.CurrentItem is TableRow row)
            {
                vm.GridData.Remove(row);
            }
        }

        /// <summary>
        /// Appends the placeholder chosen in the tree to the value of the current row.
        /// </summary>
        private void Placeholder_Click(object sender, RoutedEventArgs e)
        {
            if (Grid.CurrentItem is TableRow row)
            {
                var list = new SelectionList((object)new SettingService().ContactsEntrySource(table), "Name", "Value", SelectionList.DisplayMode.Tree);
                list.ContentChanged += value => row.Value += value;
                list.ShowDialog();
            }
        }

        /// <summary>
        /// Methode, um die Felder zu übernehmen: rows are saved in grid order as name and text
        /// pairs.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            result = JsonConvert.SerializeObject(vm.GridData.Select(s => new JsonField { Name = s.Name, Value = s.Value }).ToList());
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
