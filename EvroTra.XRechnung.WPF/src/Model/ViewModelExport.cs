/*
 * Holds the choices of the ZIP export dialog. It has fixed lists for period type, month, quarter
 * and year, and a format list read from the database when the model is created. Each selected
 * value raises a change notification. All the selections are kept side by side, and nothing here
 * ties them to Period or checks Start against End.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// ZIP-Export: the format and the period whose invoices are exported. Month, quarter and year
    /// start at today's.
    /// </summary>
    internal class ViewModelExport : WPFViewModel
    {
        /// <summary>
        /// Read once when the model is built, with an empty table name: the same call
        /// ViewModelButtonCommandSetting makes when no table is set.
        /// </summary>
        public List<ComboBoxItem> FormatSource { get; } = new SqlService().GetFormate("");

        /// <summary>
        /// Period starts at "Alle", the first entry here.
        /// </summary>
        public List<string> PeriodSource { get; } = new List<string> { "Alle", "Monat", "Quartal", "Jahr", "Datum" };

        public List<string> MonthSource { get; } = Enumerable.Range(1, 12).Select(s => s.ToString()).ToList();

        public List<string> QuartalSource { get; } = Enumerable.Range(1, 4).Select(s => s.ToString()).ToList();

        /// <summary>
        /// The current year and the nine before it.
        /// </summary>
        public List<string> YearSource { get; } = Enumerable.Range(0, 10).Select(s => (DateTime.Today.Year - s).ToString()).ToList();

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

        public string Period
        {
            get => _period;
            set
            {
                _period = value;
                OnPropertyChanged("Period");
            }
        }
        private string _period = "Alle";

        public string Month
        {
            get => _month;
            set
            {
                _month = value;
                OnPropertyChanged("Month");
            }
        }
        /// <summary>
        /// A string without a leading zero, so the default matches an entry of MonthSource (for
        /// example "8", not "08").
        /// </summary>
        private string _month = DateTime.Today.Month.ToString();

        public string Quartal
        {
            get => _quartal;
            set
            {
                _quartal = value;
                OnPropertyChanged("Quartal");
            }
        }
        /// <summary>
        /// Integer division maps the month to its quarter: month 8 gives (8 - 1) / 3 + 1 = 3, month
        /// 1 gives 1 and month 12 gives 4.
        /// </summary>
        private string _quartal = ((DateTime.Today.Month - 1) / 3 + 1).ToString();

        public string Year
        {
            get => _year;
            set
            {
                _year = value;
                OnPropertyChanged("Year");
            }
        }
        /// <summary>
        /// Matches the first entry of YearSource.
        /// </summary>
        private string _year = DateTime.Today.Year.ToString();

        public DateTime Start
        {
            get => _start;
            set
            {
                _start = value;
                OnPropertyChanged("Start");
            }
        }
        /// <summary>
        /// Together with End this presets the date range to the current month so far: on the 15th
        /// it runs from the 1st to the 15th.
        /// </summary>
        private DateTime _start = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        public DateTime End
        {
            get => _end;
            set
            {
                _end = value;
                OnPropertyChanged("End");
            }
        }
        private DateTime _end = DateTime.Today;
    }
}
