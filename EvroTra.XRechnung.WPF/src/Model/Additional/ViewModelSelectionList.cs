/*
 * Carries the state of a selection list for binding. DatensatzSource holds the available records
 * and Datensatz the chosen one. DisplayMember, ValueMember and Type are plain strings passed
 * alongside. Every setter stores its value and raises a change notification under the property
 * name, even when the value is unchanged.
 */
using System.ComponentModel.DataAnnotations;

namespace EvroTra.XRechnung.WPF.Model.Additional
{
    [DevExpress.Mvvm.DataAnnotations.POCOViewModel]
    internal class ViewModelSelectionList : WPFViewModel
    {
        private object? _datensatzSource;
        private object? _datensatz;
        private string? _displayMember;
        private string? _valueMember;
        private string? _art;

        public object? DatensatzSource
        {
            get
            {
                return this._datensatzSource;
            }
            set
            {
                this._datensatzSource = value;
                OnPropertyChanged("DatensatzSource");
            }
        }

        /// <summary>
        /// The DataAnnotations Required attribute makes Datensatz fail validation while it is null,
        /// so a selection has to be made before validation passes.
        /// </summary>
        [Required]
        public object? Datensatz
        {
            get
            {
                return this._datensatz;
            }
            set
            {
                this._datensatz = value;
                OnPropertyChanged("Datensatz");
            }
        }


        public string? DisplayMember
        {
            get
            {
                return this._displayMember;
            }
            set
            {
                this._displayMember = value;
                OnPropertyChanged("DisplayMember");
            }
        }

        public string? ValueMember
        {
            get
            {
                return this._valueMember;
            }
            set
            {
                this._valueMember = value;
                OnPropertyChanged("ValueMember");
            }
        }

        /// <summary>
        /// Type is stored in _art but raises notifications as "Type", so bindings must use the
        /// property name and not the field's name.
        /// </summary>
        public string? Type
        {
            get
            {
                return this._art;
            }
            set
            {
                this._art = value;
                OnPropertyChanged("Type");
            }
        }
    }
}
