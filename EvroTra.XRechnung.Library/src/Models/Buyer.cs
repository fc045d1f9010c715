/*
 * Plain data holder for a buyer's address, contact, tax, bank and routing details, with no logic
 * of its own; SettingModel uses this same type for both its Buyer and its Invoicee.
 */
#region

using s2industries.ZUGFeRD;

#endregion

namespace EvroTra.XRechnung.Library.Models
{
    public class Buyer
    {
        public string Name { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        /// <summary>
        /// Nullable, so null means no country was set; the values come from the ZUGFeRD library's
        /// CountryCodes enum.
        /// </summary>
        public CountryCodes? Country { get; set; }
        public string Contact { get; set; }
        public string OrganizationUnit { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public string OrderReferenceDocument { get; set; }
        public string Leitweg_ID { get; set; }
        public string UstIdNr { get; set; }
        public string Steuernummer { get; set; }
        public string MandateReference { get; set; }
        public string CreditorIdentifier  { get; set; }
        public string IBAN { get; set; }
        public bool XRechnung { get; set; }
        public string Handelsregisternummer { get; set; }
        public string Id { get; set; }
    }
}
