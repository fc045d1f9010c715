/*
 * Holds the two bindable collections for an additional-settings view: ItemsSource for combo box
 * choices and GridData for table rows. Both start as empty collections, so bindings never see null
 * until a caller assigns one.
 */
using EvroTra.XRechnung.Common.Model;
using System.Collections.ObjectModel;

namespace EvroTra.XRechnung.WPF.Model.Additional
{
    [DevExpress.Mvvm.DataAnnotations.POCOViewModel]
    internal class ViewModelAdditionalSetting : WPFViewModel
    {
        public ObservableCollection<EvroTra.XRechnung.Common.Model.ComboBoxItem> ItemsSource
        {
            get => _itemsSource;
            set
            {
                // The notification is raised even when the same instance is assigned again,
                // because no equality check is made.
                _itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }
        private ObservableCollection<EvroTra.XRechnung.Common.Model.ComboBoxItem> _itemsSource = new();

        public ObservableCollection<TableRow> GridData
        {
            get => _gridData;
            set
            {
                _gridData = value;
                OnPropertyChanged("GridData");
            }
        }
        private ObservableCollection<TableRow> _gridData = new();

    }
}
