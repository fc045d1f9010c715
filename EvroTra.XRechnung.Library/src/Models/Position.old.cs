/*
 * Models one invoice line: quantity times net unit price, minus a discount amount, gives the net
 * value, and tax and gross are derived from it. The VAT category comes from JSON-supplied rate
 * fields, looked up the same way as for charges.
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
        private readonly List<JsonField> CategoryCodes;
        public Position(string json)
        {
            TaxService service = new TaxService();
            CategoryCodes = service.ConvertJson(json);
        }
        /// <summary>
        /// Reverse charge returns AE first. Otherwise the first JSON field whose parsed Value
        /// equals TaxPercent decides, then Z for a 0 rate, else S.
        /// </summary>
        public TaxCategoryCodes TaxCategoryCodes
        {
            get
            {
                if (IsReverseCharge)
                    return TaxCategoryCodes.AE;

                var category = CategoryCodes.FirstOrDefault(f => decimal.Parse(f.Value) == this.TaxPercent);
                if (category != null)
                    return TaxService.GetCategoryCode(category.Name);

                if (TaxPercent == 0)
                    return TaxCategoryCodes.Z;

                return TaxCategoryCodes.S;
            }
        }

        public bool IsReverseCharge { get; set; }
        public string Artikel_Nr { get; set; }
        public string Bezeichnung { get; set; }
        public string Detailbeschreibung { get; set; }
        public decimal Menge { get; set; }
        public decimal Einzelpreis_NETTO { get; set; }
        public decimal Gesamt_NETTO => Menge * Einzelpreis_NETTO;
        public decimal TaxPercent { get; set; }

        public decimal Nachlassbetrag { get; set; }
        public string Nachlassgrund { get; set; }
        /// <summary>
        /// NETTO subtracts only Nachlassbetrag; this percentage is carried as data and enters no
        /// calculation here.
        /// </summary>
        public decimal? Nachlassprozent { get; set; }

        /// <summary>
        /// Example: Menge 3 at 10 gives Gesamt_NETTO 30. A Nachlassbetrag of 5 leaves NETTO 25,
        /// TaxAmount at 19 is 4.75 and BRUTTO is 29.75.
        /// </summary>
        public decimal NETTO => Gesamt_NETTO - Nachlassbetrag;
        public decimal TaxAmount => (NETTO / 100) * TaxPercent;
        public decimal BRUTTO => TaxAmount + NETTO;
    }
}
