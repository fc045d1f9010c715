using System.Collections;
using System.Collections.Generic;
using EvroTra.XRechnung.Common.Model;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Serienrechnung: the format and the records chosen for it.
    /// </summary>
    internal class ViewModelCreate : WPFViewModel
    {
        public List<ComboBoxItem> FormatSource
        {
            get => _formatSource;
            set
            {
                _formatSource = value;
                OnPropertyChanged("FormatSource");
            }
        }
        private List<ComboBoxItem> _formatSource = new();

        /// <summary>
        /// ID of the chosen format.
        /// </summary>
        public string Format
        {
            get => _format;
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }
        private string _format;

        /// <summary>
        /// Records offered for the chosen format; null when the format gives none.
        /// </summary>
        public List<ComboBoxItem> DatensatzSource
        {
            get => _datensatzSource;
            set
            {
                _datensatzSource = value;
                OnPropertyChanged("DatensatzSource");
            }
        }
        private List<ComboBoxItem> _datensatzSource;

        /// <summary>
        /// The chosen records (ComboBoxItem, Value = record ID); null while none is chosen.
        /// </summary>
        public IEnumerable Datensatz
        {
            get => _datensatz;
            set
            {
                _datensatz = value;
                OnPropertyChanged("Datensatz");
            }
        }
        private IEnumerable _datensatz;
    }
}
