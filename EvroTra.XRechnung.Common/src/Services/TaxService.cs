using System;
using System.Collections.Generic;
using System.Linq;
using EvroTra.XRechnung.Common.Model;
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Common.Services
{
    /// <summary>
    /// Tax categories that a tax rate can be mapped to. The mapping is stored as JSON in
    /// XRechnung_Setting.CategoryCodes: Name is the category code, Value the rate.
    /// </summary>
    public class TaxService
    {
        /// <summary>
        /// The VAT categories of EN 16931 (UNTDID 5305), in the order they are offered.
        /// </summary>
        private static readonly (string Code, string Bezeichnung)[] Kategorien =
        {
            ("S", "Umsatzsteuer zum Normalsatz"),
            ("Z", "Nullsatz"),
            ("E", "Steuerbefreit"),
            ("AE", "Umkehrung der Steuerschuldnerschaft (Reverse Charge)"),
            ("K", "Innergemeinschaftliche Lieferung"),
            ("G", "Ausfuhr außerhalb der EU"),
            ("O", "Nicht steuerbar"),
            ("L", "Kanarische Inseln (IGIC)"),
            ("M", "Ceuta und Melilla (IPSI)")
        };

        /// <summary>
        /// Same format as the additional contact fields, so the same reader is used.
        /// </summary>
        public List<JsonField> ConvertJson(string json)
        {
            return new AdditionalFieldsService().ConvertJson(json);
        }

        /// <summary>
        /// Value holds the code, the name of the TaxCategoryCodes member.
        /// </summary>
        public List<ComboBoxItem> GetSource()
        {
            return Kategorien.Select(s => new ComboBoxItem { Display = s.Bezeichnung + " [" + s.Code + "]", Value = s.Code }).ToList();
        }

        /// <summary>
        /// An unknown name throws, as Enum.Parse does.
        /// </summary>
        public static TaxCategoryCodes GetCategoryCode(string name)
        {
            return (TaxCategoryCodes)Enum.Parse(typeof(TaxCategoryCodes), name);
        }
    }
}
