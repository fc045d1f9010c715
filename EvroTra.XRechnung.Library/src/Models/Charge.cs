/*
 * Holds one invoice-level charge or discount with its tax rate, and derives its ZUGFeRD tax
 * category. The constructor turns a JSON mapping of category names to rates into CategoryCodes.
 * TaxCategoryCodes and TaxAmount are recomputed on every read from the current property values.
 */
using System.Collections.Generic;
using System.Linq;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Library.Models
{
    internal class Charge
    {
        public Charge(string json)
        {
            CategoryCodes = new TaxService().ConvertJson(json);
        }

        private readonly List<JsonField> CategoryCodes;

        /// <summary>
        /// Tried in order: reverse charge gives AE; then the first mapping entry whose Value parses
        /// to TaxPercent gives its category; then 0% gives Z; anything else gives S.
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
        public bool IsDiscount { get; set; }
        public string Reason { get; set; }
        public decimal? BasisAmount { get; set; }
        public decimal? Percentage { get; set; }
        public decimal TaxPercent { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// For example, Amount 100 and TaxPercent 19 give 100 / 100 * 19 = 19.
        /// </summary>
        public decimal TaxAmount { get => Amount / 100 * TaxPercent; }
    }
}
