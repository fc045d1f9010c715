using System.Collections.Generic;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;

namespace EvroTra.XRechnung.WPF.Model.ButtonCommand
{
    /// <summary>
    /// Format preset for the campaign step: the formats of the invoice table (all formats when no
    /// table is given) and the chosen format's ID.
    /// </summary>
    internal class ViewModelButtonCommandSetting : WPFViewModel
    {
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
        /// Setting the table loads its formats.
        /// </summary>
        public string BillTable
        {
            get => _billTable;
            set
            {
                _billTable = value;
                OnPropertyChanged("BillTable");
                Formats = new SqlService().GetFormate(value ?? "");
            }
        }
        private string _billTable;

        public List<ComboBoxItem> Formats
        {
            get => _formats;
            set
            {
                _formats = value;
                OnPropertyChanged("Formats");
            }
        }
        private List<ComboBoxItem> _formats = new();
    }
}
