namespace EvroTra.XRechnung.WPF.Model.Database
{
    /// <summary>
    /// Article table link: the tables offered and the chosen table's logical name.
    /// </summary>
    internal class ViewModelArtikel : WPFViewModel
    {
        public object ItemsSource
        {
            get => _itemsSource;
            set
            {
                _itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }
        private object _itemsSource;

        public string Table
        {
            get => _table;
            set
            {
                _table = value;
                OnPropertyChanged("Table");
            }
        }
        private string _table;
    }
}
