/*
 * Backs a tax settings grid. ItemsSource supplies combo box choices and GridData holds the TaxRow
 * entries. FocusedRow and SelectedItem track the grid's current and selected items as untyped
 * objects. Setters raise a change notification only when a different instance is assigned.
 */
using EvroTra.XRechnung.Common.Model;
using System.Collections.ObjectModel;

namespace EvroTra.XRechnung.WPF.Model.Tax
{
    [DevExpress.Mvvm.DataAnnotations.POCOViewModel]
    internal class ViewModelTaxSetting : WPFViewModel
    {
        public ObservableCollection<EvroTra.XRechnung.Common.Model.ComboBoxItem> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // The != test compares references, so assigning a new collection with the same
                // contents still notifies, while reassigning the current instance does nothing.
                if (_itemsSource != value)
                {
                    _itemsSource = value;
                    OnPropertyChanged("ItemsSource");
                }
            }
        }
        private ObservableCollection<EvroTra.XRechnung.Common.Model.ComboBoxItem> _itemsSource = new();

        
        public ObservableCollection<TaxRow> GridData
        {
            get => _gridData;
            set
            {
                if (_gridData != value)
                {
                    _gridData = value;
                    OnPropertyChanged("GridData");
                }
            }
        }
        private ObservableCollection<TaxRow> _gridData = new();

        
        public object? FocusedRow
        {
            get => _focusedRow;
            set
            {
                if (_focusedRow != value)
                {
                    _focusedRow = value;
                    OnPropertyChanged("FocusedRow");
                }
                // The loop sits outside the change check, so every assignment to FocusedRow calls
                // RefreshSteuersatz on each row, even when the focused row stays the same.
                foreach (TaxRow row in GridData)
                {
                    row.RefreshSteuersatz();
                }
            }
        }
        private object? _focusedRow;


        /// <summary>
        /// Unlike FocusedRow, assigning SelectedItem does not refresh any rows.
        /// </summary>
        public object? SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    OnPropertyChanged("SelectedItem");
                }
            }
        }
        private object? _selectedItem;
    }
}
