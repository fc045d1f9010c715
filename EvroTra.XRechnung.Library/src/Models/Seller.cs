/*
 * Extends Buyer with the seller's tax number and its type.
 */
namespace EvroTra.XRechnung.Library.Models
{
    public class Seller : Buyer
    {
        public string TaxNumber { get; set; }
        public string TaxNumberType { get; set; }
    }
}
