// Stand-in for s2industries.ZUGFeRD's XML writer (invoice library, not served by NuGet); not the real library: writes an InvoiceDescriptor as UN/CEFACT CII XML (EN 16931 element names), leaving out what was not set.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace s2industries.ZUGFeRD
{
    internal static class CiiWriter
    {
        internal static readonly XNamespace Rsm = "urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100";
        internal static readonly XNamespace Ram = "urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100";
        internal static readonly XNamespace Udt = "urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100";
        internal static readonly XNamespace Qdt = "urn:un:unece:uncefact:data:standard:QualifiedDataType:100";

        [ThreadStatic] private static bool clean;

        internal static void Write(InvoiceDescriptor d, Stream stream, Profile profile, InvoiceFormatOptions options)
        {
            clean = options.AutomaticallyCleanInvalidCharacters;
            string currency = d.Currency.ToString();
            // The document type code is fixed at "380" in this stub, because the descriptor has no
            // invoice type to take it from; the real library writes the type set on the invoice,
            // with 380 only as its default.
            var root = new XElement(Rsm + "CrossIndustryInvoice",
                new XAttribute(XNamespace.Xmlns + "rsm", Rsm), new XAttribute(XNamespace.Xmlns + "ram", Ram),
                new XAttribute(XNamespace.Xmlns + "udt", Udt), new XAttribute(XNamespace.Xmlns + "qdt", Qdt),
                new XElement(Rsm + "ExchangedDocumentContext", R("GuidelineSpecifiedDocumentContextParameter", R("ID", Guideline(profile)))),
                new XElement(Rsm + "ExchangedDocument", R("ID", d.InvoiceNo), R("TypeCode", "380"), R("IssueDateTime", Date(d.InvoiceDate)), d.Notes.Select(NoteX)),
                new XElement(Rsm + "SupplyChainTradeTransaction",
                    d.TradeLineItems.Select(LineX),
                    new XElement(Ram + "ApplicableHeaderTradeAgreement",
                        R("BuyerReference", d.ReferenceOrderNo),
                        PartyX("SellerTradeParty", d.Seller, d.SellerContact, d.SellerTaxRegistration),
                        PartyX("BuyerTradeParty", d.Buyer, d.BuyerContact, d.BuyerTaxRegistration),
                        R("BuyerOrderReferencedDocument", R("IssuerAssignedID", d.OrderNo)),
                        DocX("ContractReferencedDocument", d.ContractReferencedDocument),
                        d.AdditionalReferencedDocuments.Select(AttachmentX),
                        d.SpecifiedProcuringProject == null ? null : R("SpecifiedProcuringProject", R("ID", d.SpecifiedProcuringProject.ID), R("Name", d.SpecifiedProcuringProject.Name))),
                    new XElement(Ram + "ApplicableHeaderTradeDelivery",
                        PartyX("ShipToTradeParty", d.ShipTo, null, null),
                        R("ActualDeliverySupplyChainEvent", R("OccurrenceDateTime", Date(d.ActualDeliveryDate))),
                        DocX("DespatchAdviceReferencedDocument", d.DespatchAdviceReferencedDocument)),
                    new XElement(Ram + "ApplicableHeaderTradeSettlement",
                        R("CreditorReferenceID", d.PaymentMeans?.SEPACreditorIdentifier),
                        R("PaymentReference", d.PaymentReference),
                        R("InvoiceCurrencyCode", currency),
                        PartyX("InvoiceeTradeParty", d.Invoicee, null, null),
                        PartyX("PayeeTradeParty", d.Payee, null, null),
                        PaymentMeansX(d),
                        d.Taxes.Select(t => R("ApplicableTradeTax", R("CalculatedAmount", Amount(t.TaxAmount)), R("TypeCode", t.TypeCode?.ToString()),
                            R("BasisAmount", Amount(t.BasisAmount)), R("AllowanceChargeBasisAmount", Amount(t.AllowanceChargeBasisAmount)),
                            R("CategoryCode", t.CategoryCode?.ToString()), R("RateApplicablePercent", Dec(t.Percent)))),
                        PeriodX(d.BillingPeriodStart, d.BillingPeriodEnd),
                        d.GetTradeAllowances().Select(AllowanceChargeX),
                        d.ServiceCharges.Select(s => R("SpecifiedLogisticsServiceCharge", R("Description", s.Description), R("AppliedAmount", Amount(s.Amount)), TaxX("AppliedTradeTax", s.Tax))),
                        PaymentTermsX(d),
                        R("SpecifiedTradeSettlementHeaderMonetarySummation",
                            R("LineTotalAmount", Amount(d.LineTotalAmount)), R("ChargeTotalAmount", Amount(d.ChargeTotalAmount)),
                            R("AllowanceTotalAmount", Amount(d.AllowanceTotalAmount)), R("TaxBasisTotalAmount", Amount(d.TaxBasisAmount)),
                            R("TaxTotalAmount", new XAttribute("currencyID", currency), Amount(d.TaxTotalAmount)),
                            R("GrandTotalAmount", Amount(d.GrandTotalAmount)), R("TotalPrepaidAmount", Amount(d.TotalPrepaidAmount)),
                            R("DuePayableAmount", Amount(d.DuePayableAmount))),
                        d.GetInvoiceReferencedDocuments().Select(r => DocX("InvoiceReferencedDocument", r)))));

            var settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false), CloseOutput = false };
            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                new XDocument(new XDeclaration("1.0", "UTF-8", null), root).Save(writer);
            }
        }

        /// <summary>
        /// The profile is not consulted in this stub, so every profile gets the same guideline ID;
        /// the real library picks the guideline ID that matches the profile and version.
        /// </summary>
        private static string Guideline(Profile profile)
        {
            switch (profile)
            {
                default: return "urn:cen.eu:en16931:2017";
            }
        }

        /// <summary>A ram element; it is left out when it has neither text nor child elements.</summary>
        private static XElement R(string name, params object[] content)
        {
            var e = new XElement(Ram + name, content.Select(c => c is string s ? Text(s) : c));
            return e.HasElements || !string.IsNullOrEmpty(e.Value) ? e : null;
        }

        private static string Text(string s)
        {
            if (!clean || s == null) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                if (char.IsSurrogatePair(s, i)) { sb.Append(s, i, 2); i++; }
                else if (XmlConvert.IsXmlChar(s[i])) sb.Append(s[i]);
            }
            return sb.ToString();
        }

        private static string Dec(decimal? value) => value?.ToString(CultureInfo.InvariantCulture);

        /// <summary>A monetary amount: two decimals, rounded away from zero (EN 16931 allows no more).</summary>
        private static string Amount(decimal? value) => value.HasValue ? Math.Round(value.Value, 2, MidpointRounding.AwayFromZero).ToString("0.00", CultureInfo.InvariantCulture) : null;

        private static XElement Date(DateTime? date)
            => date.HasValue ? new XElement(Udt + "DateTimeString", new XAttribute("format", "102"), date.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture)) : null;

        private static XAttribute Attr(string name, string value) => value == null ? null : new XAttribute(name, value);

        private static XElement IdX(string name, GlobalID id)
            => id == null ? null : R(name, Attr("schemeID", id.SchemeID.HasValue ? ((int)id.SchemeID.Value).ToString("0000") : null), id.ID);

        private static XElement NoteX(Note n)
            => R("IncludedNote", R("ContentCode", n.ContentCode?.ToString()), R("Content", n.Content), R("SubjectCode", n.SubjectCode?.ToString()));

        private static XElement DocX(string name, ReferencedDocument doc)
            => doc == null ? null : R(name, R("IssuerAssignedID", doc.ID),
                doc.IssueDateTime.HasValue ? R("FormattedIssueDateTime", new XElement(Qdt + "DateTimeString", new XAttribute("format", "102"), doc.IssueDateTime.Value.ToString("yyyyMMdd", CultureInfo.InvariantCulture))) : null);

        private static XElement AttachmentX(AdditionalReferencedDocument doc)
            => R("AdditionalReferencedDocument", R("IssuerAssignedID", doc.ID), R("TypeCode", doc.TypeCode.HasValue ? ((int)doc.TypeCode.Value).ToString() : null),
                doc.AttachmentBinaryObject == null ? null : R("AttachmentBinaryObject", Attr("mimeCode", doc.MimeType), Attr("filename", doc.Filename), Convert.ToBase64String(doc.AttachmentBinaryObject)));

        private static XElement PartyX(string name, Party p, Contact c, List<TaxRegistration> registrations)
        {
            if (p == null) return null;
            return R(name,
                IdX("ID", p.ID), IdX("GlobalID", p.GlobalID), R("Name", p.Name),
                p.SpecifiedLegalOrganization == null ? null : R("SpecifiedLegalOrganization", IdX("ID", p.SpecifiedLegalOrganization.ID), R("TradingBusinessName", p.SpecifiedLegalOrganization.TradingBusinessName)),
                c == null ? null : R("DefinedTradeContact", R("PersonName", c.Name), R("DepartmentName", c.OrgUnit),
                    R("TelephoneUniversalCommunication", R("CompleteNumber", c.PhoneNo)), R("FaxUniversalCommunication", R("CompleteNumber", c.FaxNo)),
                    R("EmailURIUniversalCommunication", R("URIID", c.EmailAddress))),
                R("PostalTradeAddress", R("PostcodeCode", p.Postcode), R("LineOne", p.Street), R("LineTwo", p.ContactName), R("LineThree", p.AddressLine3),
                    R("CityName", p.City), R("CountryID", p.Country?.ToString())),
                registrations?.Select(t => R("SpecifiedTaxRegistration", R("ID", Attr("schemeID", t.SchemeID == TaxRegistrationSchemeID.Unknown ? null : t.SchemeID.ToString()), t.No))));
        }

        private static XElement TaxX(string name, Tax t)
            => t == null ? null : R(name, R("TypeCode", t.TypeCode?.ToString()), R("CategoryCode", t.CategoryCode?.ToString()), R("RateApplicablePercent", Dec(t.Percent)));

        private static XElement AllowanceChargeX(AbstractTradeAllowanceCharge a)
            => R("SpecifiedTradeAllowanceCharge", R("ChargeIndicator", new XElement(Udt + "Indicator", a.ChargeIndicator ? "true" : "false")),
                R("CalculationPercent", Dec(a.ChargePercentage)), R("BasisAmount", Amount(a.BasisAmount)), R("ActualAmount", Amount(a.ActualAmount)),
                R("Reason", a.Reason), TaxX("CategoryTradeTax", a.Tax));

        private static XElement PeriodX(DateTime? start, DateTime? end)
            => R("BillingSpecifiedPeriod", R("StartDateTime", Date(start)), R("EndDateTime", Date(end)));

        /// <summary>One payment means element per seller account (each with its BIC); the buyer's accounts go in the first.</summary>
        private static IEnumerable<XElement> PaymentMeansX(InvoiceDescriptor d)
        {
            var accounts = d.CreditorBankAccounts.Any() ? d.CreditorBankAccounts : new List<BankAccount> { null };
            string typeCode = d.PaymentMeans?.TypeCode == null ? null : ((int)d.PaymentMeans.TypeCode.Value).ToString();
            return accounts.Select((a, i) => R("SpecifiedTradeSettlementPaymentMeans", R("TypeCode", typeCode),
                i == 0 ? d.DebitorBankAccounts.Select(b => R("PayerPartyDebtorFinancialAccount", R("IBANID", b.IBAN))) : null,
                a == null ? null : R("PayeePartyCreditorFinancialAccount", R("IBANID", a.IBAN), R("AccountName", a.Name), R("ProprietaryID", a.ID)),
                a == null ? null : R("PayeeSpecifiedCreditorFinancialInstitution", R("BICID", a.BIC))));
        }

        /// <summary>The SEPA mandate reference goes with the first payment terms.</summary>
        private static IEnumerable<XElement> PaymentTermsX(InvoiceDescriptor d)
        {
            var terms = d.GetTradePaymentTerms().Any() ? d.GetTradePaymentTerms() : new List<PaymentTerms> { new PaymentTerms() };
            return terms.Select((t, i) => R("SpecifiedTradePaymentTerms", R("Description", t.Description), R("DueDateDateTime", Date(t.DueDate)),
                R("DirectDebitMandateID", i == 0 ? d.PaymentMeans?.SEPAMandateReference : null)));
        }

        private static XElement LineX(TradeLineItem li)
            => new XElement(Ram + "IncludedSupplyChainTradeLineItem",
                R("AssociatedDocumentLineDocument", R("LineID", li.AssociatedDocument?.LineID), li.AssociatedDocument?.Notes.Select(NoteX)),
                R("SpecifiedTradeProduct", IdX("GlobalID", li.GlobalID), R("SellerAssignedID", li.SellerAssignedID), R("BuyerAssignedID", li.BuyerAssignedID),
                    R("Name", li.Name), R("Description", li.Description),
                    li.ApplicableProductCharacteristics.Select(c => R("ApplicableProductCharacteristic", R("Description", c.Description), R("Value", c.Value)))),
                R("SpecifiedLineTradeAgreement", DocX("BuyerOrderReferencedDocument", li.BuyerOrderReferencedDocument), DocX("ContractReferencedDocument", li.ContractReferencedDocument),
                    li.GetAdditionalReferencedDocuments().Select(AttachmentX),
                    R("GrossPriceProductTradePrice", R("ChargeAmount", Dec(li.GrossUnitPrice))), R("NetPriceProductTradePrice", R("ChargeAmount", Dec(li.NetUnitPrice)))),
                R("SpecifiedLineTradeDelivery", R("BilledQuantity", Attr("unitCode", li.UnitCode?.ToString()), Dec(li.BilledQuantity)),
                    R("ActualDeliverySupplyChainEvent", R("OccurrenceDateTime", Date(li.ActualDeliveryDate))),
                    DocX("DeliveryNoteReferencedDocument", li.DeliveryNoteReferencedDocument)),
                R("SpecifiedLineTradeSettlement",
                    R("ApplicableTradeTax", R("TypeCode", li.TaxType?.ToString()), R("CategoryCode", li.TaxCategoryCode?.ToString()), R("RateApplicablePercent", Dec(li.TaxPercent))),
                    PeriodX(li.BillingPeriodStart, li.BillingPeriodEnd),
                    li.allowanceCharges.Select(AllowanceChargeX),
                    R("SpecifiedTradeSettlementLineMonetarySummation", R("LineTotalAmount", Amount(li.LineTotalAmount))),
                    li.ReceivableSpecifiedTradeAccountingAccounts.Select(a => R("ReceivableSpecifiedTradeAccountingAccount", R("ID", a.TradeAccountID), R("TypeCode", a.TradeAccountTypeCode)))));
    }
}
