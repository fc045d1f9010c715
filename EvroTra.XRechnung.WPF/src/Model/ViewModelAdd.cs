using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// New format: its name and whether the current format is copied.
    /// </summary>
    internal class ViewModelAdd : WPFViewModel
    {
        [Required]
        [Display(Name = "Name")]
        public string ButtonEdit
        {
            get => _buttonEdit;
            set
            {
                _buttonEdit = value;
                OnPropertyChanged("ButtonEdit");
            }
        }
        private string _buttonEdit;

        public bool CheckEdit
        {
            get => _checkEdit;
            set
            {
                _checkEdit = value;
                OnPropertyChanged("CheckEdit");
            }
        }
        private bool _checkEdit;

        /// <summary>
        /// Collapsed when there is no current format to copy.
        /// </summary>
        public Visibility CheckEditVisibility
        {
            get => _checkEditVisibility;
            set
            {
                _checkEditVisibility = value;
                OnPropertyChanged("CheckEditVisibility");
            }
        }
        private Visibility _checkEditVisibility;
    }
}
