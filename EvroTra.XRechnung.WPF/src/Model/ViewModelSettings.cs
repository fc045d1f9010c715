using System.Collections.Generic;
using EvroTra.XRechnung.Common.Model;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Einstellungen: the list of formats, the ID of the chosen one and its setting, which every tab
    /// edits.
    /// </summary>
    internal class ViewModelSettings : WPFViewModel
    {
        public List<ComboBoxItem> Formate
        {
            get => _formate;
            set
            {
                _formate = value;
                OnPropertyChanged("Formate");
            }
        }
        private List<ComboBoxItem> _formate = new();

        public string EditValue
        {
            get => _editValue;
            set
            {
                _editValue = value;
                OnPropertyChanged("EditValue");
            }
        }
        private string _editValue;

        public XRechnung_Setting Setting
        {
            get => _setting;
            set
            {
                _setting = value;
                OnPropertyChanged("Setting");
            }
        }
        private XRechnung_Setting _setting;
    }
}
