using System.ComponentModel;
using System.Linq;

namespace EvroTra.XRechnung.WPF.Model.Tax
{
    /// <summary>
    /// One tax category with its rate. Invoice lines take the first category whose rate matches,
    /// so a rate given to two rows is an error: the later row would never be used.
    /// </summary>
    internal class TaxRow : INotifyPropertyChanged, IDataErrorInfo
    {
        private readonly ViewModelTaxSetting owner;

        public TaxRow(ViewModelTaxSetting owner)
        {
            this.owner = owner;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Display { get; set; }

        /// <summary>
        /// The stored category is not among the offered ones.
        /// </summary>
        public bool NotFound { get; set; }

        /// <summary>
        /// Name of the TaxCategoryCodes member.
        /// </summary>
        public string Steuerart { get; set; }

        public decimal Steuersatz
        {
            get => _steuersatz;
            set
            {
                _steuersatz = value;
                OnPropertyChanged("Steuersatz");
            }
        }
        private decimal _steuersatz;

        /// <summary>
        /// Asks the grid for the rate's error again, after another row has changed.
        /// </summary>
        public void RefreshSteuersatz()
        {
            OnPropertyChanged("Steuersatz");
        }

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                if (columnName == "Steuersatz")
                {
                    var first = owner.GridData.FirstOrDefault(f => f.Steuersatz == Steuersatz);
                    if (first != null && first != this)
                        return $"Der Steuersatz {Steuersatz} ist bereits der Steuerart \"{first.Display}\" zugeordnet.";
                }
                return null;
            }
        }
    }
}
