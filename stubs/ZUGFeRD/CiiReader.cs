// Stand-in for s2industries.ZUGFeRD's XML reader (invoice library, not served by NuGet); not the real library: reads UN/CEFACT CII XML (as CiiWriter writes it) back into an InvoiceDescriptor.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace s2industries.ZUGFeRD
{
    internal static class CiiReader
    {
        private static readonly XNamespace Rsm = CiiWriter.Rsm;
        private static readonly XNamespace Ram = CiiWriter.Ram;

        internal static InvoiceDescriptor Read(Stream stream)
        {
            XElement root = XDocument.Load(stream).Root;
            // Only the CII root is accepted, so ZUGFeRD version 1 invoices (root
            // CrossIndustryDocument) throw InvalidDataException here, while the ZUGFeRD library
            // also reads them.
            if (root.Name != Rsm + "CrossIndustryInvoice")
            {
                throw new InvalidDataException($"Keine Rechnung im CII-Format (Wurzelelement {root.Name.LocalName}).");
            }
            XElement doc = root.Element(Rsm + "ExchangedDocument");
            XElement trade = root.Element(Rsm + "SupplyChainTradeTransaction");
            XElement agreement = E(trade, "ApplicableHeaderTradeAgreement");
            XElement delivery = E(trade, "ApplicableHeaderTradeDelivery");
            XElement settlement = E(trade, "ApplicableHeaderTradeSettlement");

            var d = new InvoiceDescriptor
            {
                InvoiceNo = S(doc, "ID"),
                InvoiceDate = Date(doc, "IssueDateTime"),
                Notes = All(doc, "IncludedNote").Select(NoteOf).ToList(),
                ReferenceOrderNo = S(agreement, "BuyerReference"),
                Seller = PartyOf(E(agreement, "SellerTradeParty")),
                SellerContact = ContactOf(E(agreement, "SellerTradeParty/DefinedTradeContact")),
                SellerTaxRegistration = RegistrationsOf(E(agreement, "SellerTradeParty")),
                Buyer = PartyOf(E(agreement, "BuyerTradeParty")),
                BuyerContact = ContactOf(E(agreement, "BuyerTradeParty/DefinedTradeContact")),
                BuyerTaxRegistration = RegistrationsOf(E(agreement, "BuyerTradeParty")),
                OrderNo = S(agreement, "BuyerOrderReferencedDocument/IssuerAssignedID"),
                ContractReferencedDocument = DocOf(E(agreement, "ContractReferencedDocument")),
                AdditionalReferencedDocuments = All(agreement, "AdditionalReferencedDocument").Select(AttachmentOf).ToList(),
                SpecifiedProcuringProject = E(agreement, "SpecifiedProcuringProject") == null ? null
                    : new SpecifiedProcuringProject { ID = S(agreement, "SpecifiedProcuringProject/ID"), Name = S(agreement, "SpecifiedProcuringProject/Name") },
                ShipTo = PartyOf(E(delivery, "ShipToTradeParty")),
                ActualDeliveryDate = Date(delivery, "ActualDeliverySupplyChainEvent/OccurrenceDateTime"),
                DespatchAdviceReferencedDocument = DocOf(E(delivery, "DespatchAdviceReferencedDocument")),
                PaymentReference = S(settlement, "PaymentReference"),
                Invoicee = PartyOf(E(settlement, "InvoiceeTradeParty")),
                Payee = PartyOf(E(settlement, "PayeeTradeParty")),
                Taxes = All(settlement, "ApplicableTradeTax").Select(t => new Tax
                {
                    TaxAmount = Dec(t, "CalculatedAmount") ?? 0,
                    TypeCode = Enum<TaxTypes>(S(t, "TypeCode")),
                    BasisAmount = Dec(t, "BasisAmount") ?? 0,
                    AllowanceChargeBasisAmount = Dec(t, "AllowanceChargeBasisAmount"),
                    CategoryCode = Enum<TaxCategoryCodes>(S(t, "CategoryCode")),
                    Percent = Dec(t, "RateApplicablePercent") ?? 0
                }).ToList(),
                BillingPeriodStart = Date(settlement, "BillingSpecifiedPeriod/StartDateTime"),
                BillingPeriodEnd = Date(settlement, "BillingSpecifiedPeriod/EndDateTime"),
                ServiceCharges = All(settlement, "SpecifiedLogisticsServiceCharge").Select(s => new ServiceCharge
                {
                    Description = S(s, "Description"),
                    Amount = Dec(s, "AppliedAmount") ?? 0,
                    Tax = TaxOf(E(s, "AppliedTradeTax"))
                }).ToList(),
                LineTotalAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/LineTotalAmount"),
                ChargeTotalAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/ChargeTotalAmount"),
                AllowanceTotalAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/AllowanceTotalAmount"),
                TaxBasisAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/TaxBasisTotalAmount"),
                TaxTotalAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/TaxTotalAmount"),
                GrandTotalAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/GrandTotalAmount"),
                TotalPrepaidAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/TotalPrepaidAmount"),
                DuePayableAmount = Dec(settlement, "SpecifiedTradeSettlementHeaderMonetarySummation/DuePayableAmount"),
                TradeLineItems = All(trade, "IncludedSupplyChainTradeLineItem").Select(LineOf).ToList()
            };
            d.Currency = Enum<CurrencyCodes>(S(settlement, "InvoiceCurrencyCode")) ?? CurrencyCodes.EUR;

            var means = All(settlement, "SpecifiedTradeSettlementPaymentMeans").ToList();
            string creditor = S(settlement, "CreditorReferenceID");
            string mandate = All(settlement, "SpecifiedTradePaymentTerms").Select(t => S(t, "DirectDebitMandateID")).FirstOrDefault(m => m != null);
            if (means.Any() || creditor != null || mandate != null)
            {
                d.PaymentMeans = new PaymentMeans
                {
                    TypeCode = Enum<PaymentMeansTypeCodes>(means.Select(m => S(m, "TypeCode")).FirstOrDefault()),
                    SEPACreditorIdentifier = creditor,
                    SEPAMandateReference = mandate
                };
            }
            foreach (XElement m in means)
            {
                d.DebitorBankAccounts.AddRange(All(m, "PayerPartyDebtorFinancialAccount").Select(a => new BankAccount { IBAN = S(a, "IBANID") }));
                if (E(m, "PayeePartyCreditorFinancialAccount") != null)
                {
                    d.CreditorBankAccounts.Add(new BankAccount
                    {
                        IBAN = S(m, "PayeePartyCreditorFinancialAccount/IBANID"),
                        Name = S(m, "PayeePartyCreditorFinancialAccount/AccountName"),
                        ID = S(m, "PayeePartyCreditorFinancialAccount/ProprietaryID"),
                        BIC = S(m, "PayeeSpecifiedCreditorFinancialInstitution/BICID")
                    });
                }
            }
            d.tradeAllowances.AddRange(All(settlement, "SpecifiedTradeAllowanceCharge").Select(AllowanceChargeOf));
            d.paymentTerms.AddRange(All(settlement, "SpecifiedTradePaymentTerms")
                .Where(t => S(t, "Description") != null || E(t, "DueDateDateTime") != null)
                .Select(t => new PaymentTerms { Description = S(t, "Description"), DueDate = Date(t, "DueDateDateTime") }));
            d.invoiceReferencedDocuments.AddRange(All(settlement, "InvoiceReferencedDocument").Select(r => new InvoiceReferencedDocument { ID = S(r, "IssuerAssignedID"), IssueDateTime = Date(r, "FormattedIssueDateTime") }));
            return d;
        }

        /// <summary>The first element along a path of ram names, or null.</summary>
        private static XElement E(XElement parent, string path)
        {
            foreach (string step in path.Split('/'))
            {
                parent = parent?.Element(Ram + step);
            }
            return parent;
        }

        private static IEnumerable<XElement> All(XElement parent, string name) => parent?.Elements(Ram + name) ?? Enumerable.Empty<XElement>();

        private static string S(XElement parent, string path) => E(parent, path)?.Value;

        private static decimal? Dec(XElement parent, string path)
        {
            string s = S(parent, path);
            return string.IsNullOrWhiteSpace(s) ? (decimal?)null : decimal.Parse(s.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads the udt/qdt DateTimeString inside the element (format 102, yyyyMMdd).</summary>
        private static DateTime? Date(XElement parent, string path)
        {
            string s = E(parent, path)?.Elements().FirstOrDefault()?.Value.Trim();
            return string.IsNullOrEmpty(s) ? (DateTime?)null : DateTime.ParseExact(s.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture);
        }

        private static T? Enum<T>(string s) where T : struct
            => !string.IsNullOrWhiteSpace(s) && System.Enum.TryParse(s.Trim(), out T value) ? value : (T?)null;

        private static GlobalID IdOf(XElement e)
            => e == null ? new GlobalID() : new GlobalID { ID = e.Value, SchemeID = Enum<GlobalIDSchemeIdentifiers>((string)e.Attribute("schemeID")) };

        private static Note NoteOf(XElement n)
            => new Note { Content = S(n, "Content"), SubjectCode = Enum<SubjectCodes>(S(n, "SubjectCode")), ContentCode = Enum<ContentCodes>(S(n, "ContentCode")) };

        private static ReferencedDocument DocOf(XElement e)
            => e == null ? null : new ReferencedDocument { ID = S(e, "IssuerAssignedID"), IssueDateTime = Date(e, "FormattedIssueDateTime") };

        private static AdditionalReferencedDocument AttachmentOf(XElement e)
        {
            XElement bin = E(e, "AttachmentBinaryObject");
            return new AdditionalReferencedDocument
            {
                ID = S(e, "IssuerAssignedID"),
                TypeCode = Enum<AdditionalReferencedDocumentTypeCode>(S(e, "TypeCode")),
                AttachmentBinaryObject = bin == null ? null : Convert.FromBase64String(bin.Value),
                MimeType = (string)bin?.Attribute("mimeCode"),
                Filename = (string)bin?.Attribute("filename")
            };
        }

        private static Party PartyOf(XElement p)
        {
            if (p == null) return null;
            XElement legal = E(p, "SpecifiedLegalOrganization");
            return new Party
            {
                ID = IdOf(E(p, "ID")),
                GlobalID = IdOf(E(p, "GlobalID")),
                Name = S(p, "Name"),
                SpecifiedLegalOrganization = legal == null ? null : new LegalOrganization { ID = IdOf(E(legal, "ID")), TradingBusinessName = S(legal, "TradingBusinessName") },
                Postcode = S(p, "PostalTradeAddress/PostcodeCode"),
                Street = S(p, "PostalTradeAddress/LineOne"),
                ContactName = S(p, "PostalTradeAddress/LineTwo"),
                AddressLine3 = S(p, "PostalTradeAddress/LineThree"),
                City = S(p, "PostalTradeAddress/CityName"),
                Country = Enum<CountryCodes>(S(p, "PostalTradeAddress/CountryID"))
            };
        }

        private static Contact ContactOf(XElement c)
            => c == null ? null : new Contact
            {
                Name = S(c, "PersonName"),
                OrgUnit = S(c, "DepartmentName"),
                PhoneNo = S(c, "TelephoneUniversalCommunication/CompleteNumber"),
                FaxNo = S(c, "FaxUniversalCommunication/CompleteNumber"),
                EmailAddress = S(c, "EmailURIUniversalCommunication/URIID")
            };

        private static List<TaxRegistration> RegistrationsOf(XElement p)
            => All(p, "SpecifiedTaxRegistration").Select(t => new TaxRegistration
            {
                No = S(t, "ID"),
                SchemeID = Enum<TaxRegistrationSchemeID>((string)E(t, "ID")?.Attribute("schemeID")) ?? TaxRegistrationSchemeID.Unknown
            }).ToList();

        private static Tax TaxOf(XElement t)
            => t == null ? null : new Tax { TypeCode = Enum<TaxTypes>(S(t, "TypeCode")), CategoryCode = Enum<TaxCategoryCodes>(S(t, "CategoryCode")), Percent = Dec(t, "RateApplicablePercent") ?? 0 };

        private static TradeAllowance AllowanceChargeOf(XElement a)
            => new TradeAllowance
            {
                ChargeIndicator = string.Equals(E(a, "ChargeIndicator")?.Value.Trim(), "true", StringComparison.OrdinalIgnoreCase),
                ChargePercentage = Dec(a, "CalculationPercent"),
                BasisAmount = Dec(a, "BasisAmount"),
                ActualAmount = Dec(a, "ActualAmount") ?? 0,
                Reason = S(a, "Reason"),
                Tax = TaxOf(E(a, "CategoryTradeTax"))
            };

        private static TradeLineItem LineOf(XElement li)
        {
            XElement product = E(li, "SpecifiedTradeProduct");
            XElement agreement = E(li, "SpecifiedLineTradeAgreement");
            XElement delivery = E(li, "SpecifiedLineTradeDelivery");
            XElement settlement = E(li, "SpecifiedLineTradeSettlement");
            var item = new TradeLineItem
            {
                GlobalID = E(product, "GlobalID") == null ? null : IdOf(E(product, "GlobalID")),
                SellerAssignedID = S(product, "SellerAssignedID"),
                BuyerAssignedID = S(product, "BuyerAssignedID"),
                Name = S(product, "Name"),
                Description = S(product, "Description"),
                ApplicableProductCharacteristics = All(product, "ApplicableProductCharacteristic")
                    .Select(c => new ApplicableProductCharacteristic { Description = S(c, "Description"), Value = S(c, "Value") }).ToList(),
                BuyerOrderReferencedDocument = DocOf(E(agreement, "BuyerOrderReferencedDocument")),
                ContractReferencedDocument = DocOf(E(agreement, "ContractReferencedDocument")),
                GrossUnitPrice = Dec(agreement, "GrossPriceProductTradePrice/ChargeAmount"),
                NetUnitPrice = Dec(agreement, "NetPriceProductTradePrice/ChargeAmount"),
                BilledQuantity = Dec(delivery, "BilledQuantity") ?? 0,
                UnitCode = Enum<QuantityCodes>((string)E(delivery, "BilledQuantity")?.Attribute("unitCode")),
                ActualDeliveryDate = Date(delivery, "ActualDeliverySupplyChainEvent/OccurrenceDateTime"),
                DeliveryNoteReferencedDocument = DocOf(E(delivery, "DeliveryNoteReferencedDocument")),
                TaxType = Enum<TaxTypes>(S(settlement, "ApplicableTradeTax/TypeCode")),
                TaxCategoryCode = Enum<TaxCategoryCodes>(S(settlement, "ApplicableTradeTax/CategoryCode")),
                TaxPercent = Dec(settlement, "ApplicableTradeTax/RateApplicablePercent") ?? 0,
                BillingPeriodStart = Date(settlement, "BillingSpecifiedPeriod/StartDateTime"),
                BillingPeriodEnd = Date(settlement, "BillingSpecifiedPeriod/EndDateTime"),
                LineTotalAmount = Dec(settlement, "SpecifiedTradeSettlementLineMonetarySummation/LineTotalAmount"),
                ReceivableSpecifiedTradeAccountingAccounts = All(settlement, "ReceivableSpecifiedTradeAccountingAccount")
                    .Select(a => new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = S(a, "ID"), TradeAccountTypeCode = S(a, "TypeCode") }).ToList()
            };
            item.AssociatedDocument.LineID = S(li, "AssociatedDocumentLineDocument/LineID");
            item.AssociatedDocument.Notes.AddRange(All(E(li, "AssociatedDocumentLineDocument"), "IncludedNote").Select(NoteOf));
            item.allowanceCharges.AddRange(All(settlement, "SpecifiedTradeAllowanceCharge").Select(AllowanceChargeOf));
            item.additionalReferencedDocuments.AddRange(All(agreement, "AdditionalReferencedDocument").Select(AttachmentOf));
            return item;
        }
    }
}
