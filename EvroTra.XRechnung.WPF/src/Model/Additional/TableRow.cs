using System.ComponentModel;

namespace EvroTra.XRechnung.WPF.Model.Additional
{
    /// <summary>
    /// One additional field of the contact entry: the CONTACTS field and the text written into it
    /// (placeholders allowed).
    /// </summary>
    internal class TableRow : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Logical name of the CONTACTS field.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                _name = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name"));
            }
        }
        private string _name;

        public string Value
        {
            get => _value;
            set
            {
                _value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }
        private string _value;
    }
}
