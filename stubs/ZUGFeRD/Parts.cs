// Stand-in for the invoice parts of s2industries.ZUGFeRD (invoice library, not served by NuGet); not the real library: plain data classes of parties, taxes, allowances, documents and accounts.
using System;
using System.Collections.Generic;

namespace s2industries.ZUGFeRD
{
    public class GlobalID
    {
        public GlobalIDSchemeIdentifiers? SchemeID { get; set; }
        public string ID { get; set; }
    }

    public class LegalOrganization
    {
        public GlobalID ID { get; set; }
        public string TradingBusinessName { get; set; }
    }

    /// <summary>Seller, buyer, invoicee, payee or ship-to party; ID and GlobalID are never null.</summary>
    public class Party
    {
        public GlobalID ID { get; set; } = new GlobalID();
        public GlobalID GlobalID { get; set; } = new GlobalID();
        public string Name { get; set; }
        public string ContactName { get; set; }
        public string Street { get; set; }
        public string AddressLine3 { get; set; }
        public string Postcode { get; set; }
        public string City { get; set; }
        public CountryCodes? Country { get; set; }
        public LegalOrganization SpecifiedLegalOrganization { get; set; }
    }

    public class Contact
    {
        public string Name { get; set; }
        public string OrgUnit { get; set; }
        public string EmailAddress { get; set; }
        public string PhoneNo { get; set; }
        public string FaxNo { get; set; }
    }

    public class TaxRegistration
    {
        public string No { get; set; }
        public TaxRegistrationSchemeID SchemeID { get; set; }
    }

    public class Note
    {
        public string Content { get; set; }
        public SubjectCodes? SubjectCode { get; set; }
        public ContentCodes? ContentCode { get; set; }
    }

    /// <summary>VAT breakdown row, or the tax of an allowance, charge or service charge.</summary>
    public class Tax
    {
        public decimal BasisAmount { get; set; }
        public decimal Percent { get; set; }
        public decimal TaxAmount { get; set; }
        public TaxTypes? TypeCode { get; set; }
        public TaxCategoryCodes? CategoryCode { get; set; }
        public decimal? AllowanceChargeBasisAmount { get; set; }
    }

    public abstract class AbstractTradeAllowanceCharge
    {
        public bool ChargeIndicator { get; set; }
        public string Reason { get; set; }
        public decimal? BasisAmount { get; set; }
        public decimal? ChargePercentage { get; set; }
        public decimal ActualAmount { get; set; }
        public decimal Amount { get => ActualAmount; set => ActualAmount = value; }
        public Tax Tax { get; set; }
    }

    /// <summary>An allowance (ChargeIndicator false) or a charge (ChargeIndicator true).</summary>
    public class TradeAllowance : AbstractTradeAllowanceCharge
    {
    }

    public class ServiceCharge
    {
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public Tax Tax { get; set; }
    }

    public class PaymentTerms
    {
        public string Description { get; set; }
        public DateTime? DueDate { get; set; }
    }

    public class PaymentMeans
    {
        public PaymentMeansTypeCodes? TypeCode { get; set; }
        public string SEPACreditorIdentifier { get; set; }
        public string SEPAMandateReference { get; set; }
    }

    public class BankAccount
    {
        public string ID { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
        public string Bankleitzahl { get; set; }
        public string Name { get; set; }
    }

    /// <summary>A document referenced by number and date (order, contract, delivery note, despatch advice).</summary>
    public class ReferencedDocument
    {
        public string ID { get; set; }
        public DateTime? IssueDateTime { get; set; }
    }

    public class InvoiceReferencedDocument : ReferencedDocument
    {
    }

    public class AdditionalReferencedDocument : ReferencedDocument
    {
        public AdditionalReferencedDocumentTypeCode? TypeCode { get; set; }
        public byte[] AttachmentBinaryObject { get; set; }
        public string Filename { get; set; }
        public string MimeType { get; set; }
    }

    public class SpecifiedProcuringProject
    {
        public string ID { get; set; }
        public string Name { get; set; }
    }

    public class ApplicableProductCharacteristic
    {
        public string Description { get; set; }
        public string Value { get; set; }
    }

    public class ReceivableSpecifiedTradeAccountingAccount
    {
        public string TradeAccountID { get; set; }
        public string TradeAccountTypeCode { get; set; }
    }

    public class AssociatedDocument
    {
        public string LineID { get; set; }
        public List<Note> Notes { get; set; } = new List<Note>();
    }

    /// <summary>Options for Save, made by InvoiceOptionsBuilder.</summary>
    public class InvoiceFormatOptions
    {
        public bool AutomaticallyCleanInvalidCharacters { get; set; }
    }

    public class InvoiceOptionsBuilder
    {
        private readonly InvoiceFormatOptions options = new InvoiceFormatOptions();

        public static InvoiceOptionsBuilder Create() => new InvoiceOptionsBuilder();

        /// <summary>Characters not allowed in XML are left out of the written values.</summary>
        public InvoiceOptionsBuilder AutomaticallyCleanInvalidCharacters()
        {
            options.AutomaticallyCleanInvalidCharacters = true;
            return this;
        }

        public InvoiceFormatOptions Build() => options;
    }
}
