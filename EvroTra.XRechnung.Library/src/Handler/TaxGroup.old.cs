/*
 * Holds one tax rate's percentage, basis amount, tax amount and category code together.
 */
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Library.Handler
{

    public class TaxGroup
    {
        public decimal Percent { get; set; }
        public decimal BasisAmount { get; set; }
        public decimal TaxAmount { get; set; }
        public TaxCategoryCodes CategoryCodes { get; set; }
    }
}
