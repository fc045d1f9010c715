/*
 * Plain data holder for one tax rate: percent, net basis, tax amount and ZUGFeRD category code.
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
