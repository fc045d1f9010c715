using System.Collections.Generic;
using System.Linq;
using Cobra.Common.Database.Interfaces;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Einzelrechnung: the current record and the format chosen for it.
    /// </summary>
    internal class ViewModelCreateSingle : WPFViewModel
    {
        public readonly SqlService service = new SqlService();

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
        /// The chosen format item; its Value is the format ID.
        /// </summary>
        public ComboBoxItem Format
        {
            get => _format;
            set
            {
                _format = value;
                OnPropertyChanged("Format");
            }
        }
        private ComboBoxItem _format;

        public int DataSourceId { get; set; }

        /// <summary>
        /// Display text of the current record.
        /// </summary>
        public string Datensatz
        {
            get => _datensatz;
            set
            {
                _datensatz = value;
                OnPropertyChanged("Datensatz");
            }
        }
        private string _datensatz;

        /// <summary>
        /// Offers the formats of the data source's table and preselects the user's last format when
        /// it is among them.
        /// </summary>
        public void SetData(ICobraDataSource dataSource)
        {
            var createService = new CreateService();
            DataSourceId = createService.GetCurrentId(dataSource);
            Datensatz = createService.GetCurrentDisplay(dataSource);
            FormatSource = service.GetFormate(dataSource.TableName);
            var last = createService.GetLastUserFormat();
            Format = FormatSource.FirstOrDefault(f => f.Value == last);
        }
    }
}
