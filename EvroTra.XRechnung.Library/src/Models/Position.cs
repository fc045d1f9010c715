/*
 * One invoice line item. Its tax category comes from a JSON rate mapping by the same steps as in
 * Charge, and its amounts form a chain of computed properties.
 */
using System.Collections.Generic;
using System.Linq;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Library.Models
{
    internal class Position
    {
        public Position(string json)
        {
            CategoryCodes = new TaxService().ConvertJson(json);
        }

        private readonly List<JsonField> CategoryCodes;

        /// <summary>
        /// Reverse charge gives AE; then the first mapping entry whose Value parses to TaxPercent;
        /// then 0% gives Z; otherwise S.
        /// </summary>
        public TaxCategoryCodes TaxCategoryCodes
        {
            get
            {
                if (IsReverseCharge)
                    return TaxCategoryCodes.AE;
                var item = CategoryCodes.FirstOrDefault(f => decimal.Parse(f.Value) == TaxPercent);
                if (item != null)
                    return TaxService.GetCategoryCode(item.Name);
                if (TaxPercent == 0)
                    return TaxCategoryCodes.Z;
                return TaxCategoryCodes.S;
            }
        }

        public bool IsReverseCharge { get; set; }

        public string Artikel_Nr { get; set; }
        public string Bezeichnung { get; set; }
        public string Detailbeschreibung { get; set; }
        public string Buchungsreferenz { get; set; }
        public decimal Menge { get; set; }
        public decimal Einzelpreis_NETTO { get; set; }
        /// <summary>
        /// Amounts build on each other. For example, Menge 3 at Einzelpreis 10 gives 30. Minus a
        /// Nachlassbetrag of 5, NETTO is 25. At 19%, TaxAmount is 4.75 and BRUTTO is 29.75.
        /// </summary>
        public decimal Gesamt_NETTO { get => Menge * Einzelpreis_NETTO; }
        public decimal TaxPercent { get; set; }
        public decimal Nachlassbetrag { get; set; }
        public string Nachlassgrund { get; set; }
        public decimal? Nachlassprozent { get; set; }
        /// <summary>
        /// Only the fixed Nachlassbetrag is subtracted here.
        /// </summary>
        public decimal NETTO { get => Gesamt_NETTO - Nachlassbetrag; }
        public decimal TaxAmount { get => NETTO / 100 * TaxPercent; }
        public decimal BRUTTO { get => TaxAmount + NETTO; }
    }
}
