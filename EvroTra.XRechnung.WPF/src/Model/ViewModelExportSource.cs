/*
 * Collects the kind of passing-on of personal data for an export, with its reason, recipient and
 * country. The selection lists come from PbdService when the model is built. Errors come from the
 * data-annotation attributes through WPFViewModel: kind and reason are always required, the
 * recipient through TargetRequired, and the country when the kind is Drittland. SetViewModel
 * copies a format's stored values in.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using EvroTra.XRechnung.Common.DataAnnotations;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Reason for passing on personal data with an invoice. "Dritte" also needs the recipient,
    /// "Drittland" the recipient and the country (as PbdService.InsertDSG records them). The fixed
    /// values of the format are preset.
    /// </summary>
    internal class ViewModelExportSource : WPFViewModel
    {
        /// <summary>
        /// Value is the key that TargetRequired and the RequiredIf on CountryValue compare against;
        /// Display is only shown. Changing a Value breaks those comparisons.
        /// </summary>
        public List<ComboBoxItem> PbdTypeSource { get; } = new List<ComboBoxItem>
        {
            new ComboBoxItem { Display = "Export", Value = "Export" },
            new ComboBoxItem { Display = "Weitergabe an Dritte", Value = "Dritte" },
            new ComboBoxItem { Display = "Weitergabe an Dritte im Drittland", Value = "Drittland" }
        };

        public List<string> ReasonSource { get; }
        public List<string> TargetSource { get; }
        public List<string> CountrySource { get; }

        /// <summary>
        /// The lists are read once per instance, so changes to them show only in a new instance.
        /// </summary>
        public ViewModelExportSource()
        {
            var service = new PbdService();
            ReasonSource = service.PbdExportReasonSelectionList();
            TargetSource = service.PbdExportTargetSelectionList();
            CountrySource = service.PbdCountryList();
        }

        [Required]
        [Display(Name = "Art")]
        public string PbdType
        {
            get => _pbdType;
            set
            {
                _pbdType = value;
                OnPropertyChanged("PbdType");
                // TargetRequired, TargetValue and CountryValue depend on the type, so editors
                // bound with ValidatesOnDataErrors re-read their error texts here. Without this,
                // an old "required" error stays shown after the type is switched.
                OnPropertyChanged("TargetRequired");
                OnPropertyChanged("TargetValue");
                OnPropertyChanged("CountryValue");
            }
        }
        private string _pbdType;

        [Required]
        [Display(Name = "Grund")]
        public object ReasonValue
        {
            get => _reasonValue;
            set
            {
                _reasonValue = value;
                OnPropertyChanged("ReasonValue");
            }
        }
        private object _reasonValue;

        /// <summary>
        /// True for "Dritte" and "Drittland", the types that record a recipient.
        /// </summary>
        public bool TargetRequired => PbdType == "Dritte" || PbdType == "Drittland";

        [RequiredIf("TargetRequired", true)]
        [Display(Name = "Empfänger")]
        public string TargetValue
        {
            get => _targetValue;
            set
            {
                _targetValue = value;
                OnPropertyChanged("TargetValue");
            }
        }
        private string _targetValue;

        [RequiredIf("PbdType", "Drittland")]
        [Display(Name = "Land")]
        public string CountryValue
        {
            get => _countryValue;
            set
            {
                _countryValue = value;
                OnPropertyChanged("CountryValue");
            }
        }
        private string _countryValue;

        /// <summary>
        /// Each value goes through its property and raises its notifications. A null stored type
        /// leaves TargetRequired false, so then only kind and reason report errors.
        /// </summary>
        public void SetViewModel(XRechnung_Setting setting)
        {
            PbdType = setting.PbdType;
            ReasonValue = setting.PbdExportReason;
            TargetValue = setting.PbdExportTarget;
            CountryValue = setting.PbdCountry;
        }
    }
}
