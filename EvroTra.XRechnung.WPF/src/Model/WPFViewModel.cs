using System.ComponentModel;
using DevExpress.Mvvm;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Base of the view models: change notification, the window caption (bound to the title) and
    /// the error text of each property from its data-annotation attributes, for bindings with
    /// ValidatesOnDataErrors.
    /// </summary>
    internal abstract class WPFViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                OnPropertyChanged("Caption");
            }
        }
        private string _caption;

        public void SetCaption(string caption)
        {
            Caption = caption;
        }

        /// <summary>
        /// Always null: only single properties have errors.
        /// </summary>
        public string Error => null;

        public virtual string this[string columnName] => IDataErrorInfoHelper.GetErrorText(this, columnName);
    }
}
