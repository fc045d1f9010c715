using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.WPF.Model.Database;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid;

namespace EvroTra.XRechnung.WPF.Views.Database
{
    /// <summary>
    /// Interaktionslogik für Artikel.xaml.
    /// </summary>
    public partial class Artikel : ThemedWindow
    {
        /// <summary>
        /// Stays false unless the user confirms with OK, so callers must check it before reading
        /// result.
        /// </summary>
        public bool ok;
        /// <summary>
        /// Filled only by Ok_Click: the key "Table" plus one entry per row that has a field
        /// assigned, keyed by the row's Position text. The Position texts are distinct, so Add
        /// never meets a duplicate key.
        /// </summary>
        public Dictionary<string, string> result = new();

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Artikel"/>-Klasse.
        /// </summary>
        public Artikel()
        {
            InitializeComponent();

            Helper.SetTheme(this);

            var tables = DatabaseStructureHandler.GetFreeList();

            // fixes Problem mit feststehender Größe bei einer großen Tabellenanzahl
            DataControlBase.AllowInfiniteGridSize = true;
            // The combo box binds its list to ItemsSource and writes the chosen table into Table,
            // which the selection handler reads.
            DataContext = new ViewModelArtikel { ItemsSource = tables };
        }

        /// <summary>
        /// Methode, die bei einer wechselneden Auswahl aufgerufen wird.
        /// </summary>
        /// <param name="sender">der Auslöser</param>
        /// <param name="e">das Ereignis</param>
        private void ComboBoxEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (DataContext is ViewModelArtikel vm)
            {
                // Clearing the table selection also empties the field grid.
                if (!string.IsNullOrEmpty(vm.Table))
                {
                    var dataSourceArtikelNr = DatabaseStructureHandler.GetFieldList(vm.Table,1);
                    var dataSourceArtikelText = DatabaseStructureHandler.GetFieldList(vm.Table,2);
                    var dataSourceArtikelPreis = DatabaseStructureHandler.GetFieldList(vm.Table, 3);

                    // Bezeichnung and Detailbeschreibung share one field list, and Einzelpreis and
                    // USt share another, so one column may be assigned to two positions.
                    var rows = new ObservableCollection<FieldRow>
                    {
                        new() {Position = "Artikel-Nr", ComboList = dataSourceArtikelNr},
                        new() {Position = "Bezeichnung", ComboList = dataSourceArtikelText},
                        new() {Position = "Detailbeschreibung", ComboList = dataSourceArtikelText},
                        new() {Position = "Einzelpreis", ComboList = dataSourceArtikelPreis},
                        new() {Position = "USt", ComboList = dataSourceArtikelPreis}
                    };
                    // Replacing the source on every table change drops any field choices made for
                    // the previous table.
                    Feldliste.ItemsSource = rows;
                }
                else
                {
                    Feldliste.ItemsSource = null;
                }
            }
        }

        /// <summary>
        /// Methode, um den Dialog mit 'OK' zu beenden.
        /// Es wird ein Dictionary mit den Daten gefüllt und diese danach zurückgegeben.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            var vm = DataContext as ViewModelArtikel;

            // The table entry is always added, so result holds at least one key even when no row
            // has a field assigned.
            result.Add("Table", vm.Table);

            ok = true;
            // Rows are read by visible index. Rows left without a field are skipped, so callers
            // must not expect every Position key to be present.
            int count = Feldliste.VisibleRowCount;
            for (var index = 0; index < count; index++)
            {
                if (Feldliste.GetRow(index) is FieldRow row)
                {
                    if (!string.IsNullOrEmpty(row.Artikel))
                    {
                        result.Add(row.Position, row.Artikel);
                    }
                }
            }

            Close();
        }

        /// <summary>
        /// Methode, um den Dialog mit 'abbrechen' zu beenden.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #region Datengrid

        /// <summary>
        /// Hilfsklasse für das Datengrid
        /// </summary>
        public class FieldRow
        {
            /// <summary>
            /// Position
            /// </summary>
            public string Position { get; set; }

            /// <summary>
            /// zugewiesene Feldbezeichnung
            /// </summary>
            public string Artikel { get; set; }

            /// <summary>
            /// Feldbezeichnung
            /// </summary>
            public object ComboList { get; set; }
        }

        #endregion
    }
}
