/*
 * Holds one invoice-level surcharge or discount and derives its VAT category and tax amount. The
 * constructor turns a JSON string into rate fields through TaxService, and the category lookup
 * matches those fields against TaxPercent.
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
        private readonly List<JsonField> CategoryCodes;
        public Charge(string json)
        {
            TaxService service = new TaxService();
            CategoryCodes = service.ConvertJson(json);
        }
        /// <summary>
        /// Reverse charge wins before any rate is checked. Otherwise the first field whose Value,
        /// parsed with decimal.Parse, equals TaxPercent gives the category. An unmatched 0 rate
        /// falls back to Z, and any other rate falls back to S.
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
        public bool IsDiscount { get; set; }
        public string Reason { get; set; }
        public decimal? BasisAmount { get; set; }
        public decimal? Percentage { get; set; }
        public decimal TaxPercent { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Example: an Amount of 200 at TaxPercent 19 gives 200 / 100 * 19 = 38.
        /// </summary>
        public decimal TaxAmount => (Amount / 100) * TaxPercent;
    }
}
