// Stand-in for s2industries.ZUGFeRD's InvoiceDescriptor (invoice library, not served by NuGet); not the real library: holds one invoice, saves it as CII XML (CiiWriter) and loads it back (CiiReader).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace s2industries.ZUGFeRD
{
    public class InvoiceDescriptor
    {
        internal readonly List<TradeAllowance> tradeAllowances = new List<TradeAllowance>();
        internal readonly List<InvoiceReferencedDocument> invoiceReferencedDocuments = new List<InvoiceReferencedDocument>();
        internal readonly List<PaymentTerms> paymentTerms = new List<PaymentTerms>();

        public string InvoiceNo { get; set; }
        public DateTime? InvoiceDate { get; set; }
        public CurrencyCodes Currency { get; set; }
        public List<Note> Notes { get; set; } = new List<Note>();
        public string OrderNo { get; set; }
        public string ReferenceOrderNo { get; set; }
        public string PaymentReference { get; set; }

        public Party Seller { get; set; }
        public Contact SellerContact { get; set; }
        public List<TaxRegistration> SellerTaxRegistration { get; set; } = new List<TaxRegistration>();
        public Party Buyer { get; set; }
        public Contact BuyerContact { get; set; }
        public List<TaxRegistration> BuyerTaxRegistration { get; set; } = new List<TaxRegistration>();
        public Party ShipTo { get; set; }
        public Party Invoicee { get; set; }
        public Party Payee { get; set; }

        public ReferencedDocument ContractReferencedDocument { get; set; }
        public ReferencedDocument DespatchAdviceReferencedDocument { get; set; }
        public SpecifiedProcuringProject SpecifiedProcuringProject { get; set; }
        public List<AdditionalReferencedDocument> AdditionalReferencedDocuments { get; set; } = new List<AdditionalReferencedDocument>();

        public DateTime? ActualDeliveryDate { get; set; }
        public DateTime? BillingPeriodStart { get; set; }
        public DateTime? BillingPeriodEnd { get; set; }

        public PaymentMeans PaymentMeans { get; set; }
        public List<BankAccount> CreditorBankAccounts { get; set; } = new List<BankAccount>();
        public List<BankAccount> DebitorBankAccounts { get; set; } = new List<BankAccount>();

        public List<TradeLineItem> TradeLineItems { get; set; } = new List<TradeLineItem>();
        public List<Tax> Taxes { get; set; } = new List<Tax>();
        public List<ServiceCharge> ServiceCharges { get; set; } = new List<ServiceCharge>();

        public decimal? LineTotalAmount { get; set; }
        public decimal? ChargeTotalAmount { get; set; }
        public decimal? AllowanceTotalAmount { get; set; }
        public decimal? TaxBasisAmount { get; set; }
        public decimal? TaxTotalAmount { get; set; }
        public decimal? GrandTotalAmount { get; set; }
        public decimal? TotalPrepaidAmount { get; set; }
        public decimal? DuePayableAmount { get; set; }

        public static InvoiceDescriptor CreateInvoice(string invoiceNo, DateTime invoiceDate, CurrencyCodes currency, string invoiceNoAsReference = "")
        {
            var desc = new InvoiceDescriptor { InvoiceNo = invoiceNo, InvoiceDate = invoiceDate, Currency = currency };
            if (!string.IsNullOrEmpty(invoiceNoAsReference))
            {
                desc.PaymentReference = invoiceNoAsReference;
            }
            return desc;
        }

        public static InvoiceDescriptor Load(string filename)
        {
            using (var stream = File.OpenRead(filename))
            {
                return Load(stream);
            }
        }

        /// <summary>Reads a CII invoice; anything else throws.</summary>
        public static InvoiceDescriptor Load(Stream stream) => CiiReader.Read(stream);

        /// <summary>
        /// The version argument is ignored in this stub, so every call writes the same CII layout
        /// through CiiWriter; the real library uses the version to choose among its writers for the
        /// different format versions.
        /// </summary>
        public void Save(Stream stream, ZUGFeRDVersion version, Profile profile, InvoiceFormatOptions options = null)
            => CiiWriter.Write(this, stream, profile, options ?? new InvoiceFormatOptions());

        public void AddNote(string note, SubjectCodes? subjectCode = null, ContentCodes? contentCode = null)
            => Notes.Add(new Note { Content = note, SubjectCode = subjectCode, ContentCode = contentCode });

        public void AddInvoiceReferencedDocument(string id, DateTime? formattedIssueDateTime = null)
            => invoiceReferencedDocuments.Add(new InvoiceReferencedDocument { ID = id, IssueDateTime = formattedIssueDateTime });

        public List<InvoiceReferencedDocument> GetInvoiceReferencedDocuments() => invoiceReferencedDocuments;

        /// <summary>The MIME type follows the file name's extension.</summary>
        public void AddAdditionalReferencedDocument(string id, AdditionalReferencedDocumentTypeCode typeCode, byte[] attachmentBinaryObject = null, string filename = null)
        {
            AdditionalReferencedDocuments.Add(new AdditionalReferencedDocument
            {
                ID = id,
                TypeCode = typeCode,
                AttachmentBinaryObject = attachmentBinaryObject,
                Filename = filename,
                MimeType = MimeTypeOf(filename)
            });
        }

        public List<AdditionalReferencedDocument> GetAdditionalReferencedDocuments() => AdditionalReferencedDocuments;

        public void SetSpecifiedProcuringProject(string id, string name)
            => SpecifiedProcuringProject = new SpecifiedProcuringProject { ID = id, Name = name };

        public void SetContractReferencedDocument(string contractNo)
            => ContractReferencedDocument = new ReferencedDocument { ID = contractNo };

        public void SetBuyer(string name, string postcode, string city, string street, CountryCodes country, string id = null, LegalOrganization legalOrganisation = null)
            => Buyer = NewParty(name, postcode, city, street, country, id, legalOrganisation);

        public void SetSeller(string name, string postcode, string city, string street, CountryCodes country)
            => Seller = NewParty(name, postcode, city, street, country, null, null);

        public void SetBuyerContact(string name, string email = null, string phoneno = null)
            => BuyerContact = new Contact { Name = name, EmailAddress = email, PhoneNo = phoneno };

        public void SetSellerContact(string name, string email = null, string phoneno = null)
            => SellerContact = new Contact { Name = name, EmailAddress = email, PhoneNo = phoneno };

        /// <summary>An empty number adds nothing.</summary>
        public void AddBuyerTaxRegistration(string no, TaxRegistrationSchemeID schemeID) => AddTaxRegistration(BuyerTaxRegistration, no, schemeID);

        public void AddSellerTaxRegistration(string no, TaxRegistrationSchemeID schemeID) => AddTaxRegistration(SellerTaxRegistration, no, schemeID);

        public void SetPaymentMeans(PaymentMeansTypeCodes paymentCode)
            => PaymentMeans = new PaymentMeans { TypeCode = paymentCode };

        public void SetPaymentMeansSepaDirectDebit(string sepaCreditorIdentifier, string sepaMandateReference)
            => PaymentMeans = new PaymentMeans { TypeCode = PaymentMeansTypeCodes.SEPADirectDebit, SEPACreditorIdentifier = sepaCreditorIdentifier, SEPAMandateReference = sepaMandateReference };

        public void AddCreditorFinancialAccount(string iban, string bic, string accountName = null)
            => CreditorBankAccounts.Add(new BankAccount { IBAN = iban, BIC = bic, Name = accountName });

        public void AddDebitorFinancialAccount(string iban)
            => DebitorBankAccounts.Add(new BankAccount { IBAN = iban });

        public void SetTotals(decimal? lineTotalAmount = null, decimal? chargeTotalAmount = null, decimal? allowanceTotalAmount = null, decimal? taxBasisAmount = null, decimal? taxTotalAmount = null, decimal? grandTotalAmount = null, decimal? totalPrepaidAmount = null, decimal? duePayableAmount = null)
        {
            LineTotalAmount = lineTotalAmount;
            ChargeTotalAmount = chargeTotalAmount;
            AllowanceTotalAmount = allowanceTotalAmount;
            TaxBasisAmount = taxBasisAmount;
            TaxTotalAmount = taxTotalAmount;
            GrandTotalAmount = grandTotalAmount;
            TotalPrepaidAmount = totalPrepaidAmount;
            DuePayableAmount = duePayableAmount;
        }

        public void AddApplicableTradeTax(decimal basisAmount, decimal percent, decimal taxAmount, TaxTypes typeCode, TaxCategoryCodes? categoryCode = null, decimal? allowanceChargeBasisAmount = null)
            => Taxes.Add(new Tax { BasisAmount = basisAmount, Percent = percent, TaxAmount = taxAmount, TypeCode = typeCode, CategoryCode = categoryCode, AllowanceChargeBasisAmount = allowanceChargeBasisAmount });

        public List<Tax> GetApplicableTradeTaxes() => Taxes;

        public void AddTradePaymentTerms(string description, DateTime? dueDate = null)
            => paymentTerms.Add(new PaymentTerms { Description = description, DueDate = dueDate });

        public List<PaymentTerms> GetTradePaymentTerms() => paymentTerms;

        /// <summary>
        /// The currency argument is ignored in this stub and is not stored on the allowance; the
        /// real library keeps it with the allowance or charge.
        /// </summary>
        public void AddTradeAllowance(decimal? basisAmount, CurrencyCodes currency, decimal actualAmount, string reason = null, TaxTypes? taxType = null, TaxCategoryCodes? categoryCode = null, decimal taxPercent = 0, decimal? percent = null)
            => tradeAllowances.Add(NewAllowanceCharge(false, basisAmount, actualAmount, reason, taxType, categoryCode, taxPercent, percent));

        /// <summary>
        /// As with AddTradeAllowance, the currency argument is ignored in this stub, unlike the
        /// real library, which stores it with the charge.
        /// </summary>
        public void AddTradeCharge(decimal? basisAmount, CurrencyCodes currency, decimal actualAmount, string reason = null, TaxTypes? taxType = null, TaxCategoryCodes? categoryCode = null, decimal taxPercent = 0, decimal? percent = null)
            => tradeAllowances.Add(NewAllowanceCharge(true, basisAmount, actualAmount, reason, taxType, categoryCode, taxPercent, percent));

        /// <summary>All document-level allowances and charges in the order added; ChargeIndicator tells them apart.</summary>
        public List<TradeAllowance> GetTradeAllowances() => tradeAllowances;

        /// <summary>Adds a line; its LineID is the next number ("1", "2", ...). A comment becomes the line's note.</summary>
        public TradeLineItem AddTradeLineItem(string name, decimal? netUnitPrice = null, decimal? grossUnitPrice = null, QuantityCodes unitCode = QuantityCodes.C62, decimal billedQuantity = 0,
            TaxTypes taxType = TaxTypes.VAT, TaxCategoryCodes categoryCode = TaxCategoryCodes.S, decimal? lineTotalAmount = null, decimal taxPercent = 0, string sellerAssignedID = null, string comment = null)
        {
            var item = new TradeLineItem
            {
                Name = name,
                NetUnitPrice = netUnitPrice,
                GrossUnitPrice = grossUnitPrice,
                UnitCode = unitCode,
                BilledQuantity = billedQuantity,
                LineTotalAmount = lineTotalAmount,
                TaxType = taxType,
                TaxCategoryCode = categoryCode,
                TaxPercent = taxPercent,
                SellerAssignedID = sellerAssignedID
            };
            item.AssociatedDocument.LineID = (TradeLineItems.Count + 1).ToString();
            if (!string.IsNullOrEmpty(comment))
            {
                item.AssociatedDocument.Notes.Add(new Note { Content = comment });
            }
            TradeLineItems.Add(item);
            return item;
        }

        public List<TradeLineItem> GetTradeLineItems() => TradeLineItems;

        private static Party NewParty(string name, string postcode, string city, string street, CountryCodes country, string id, LegalOrganization legalOrganisation)
            => new Party
            {
                Name = name,
                Postcode = postcode,
                City = city,
                Street = street,
                Country = country,
                ID = new GlobalID { ID = id },
                SpecifiedLegalOrganization = legalOrganisation
            };

        private static void AddTaxRegistration(List<TaxRegistration> list, string no, TaxRegistrationSchemeID schemeID)
        {
            if (!string.IsNullOrEmpty(no))
            {
                list.Add(new TaxRegistration { No = no, SchemeID = schemeID });
            }
        }

        private static TradeAllowance NewAllowanceCharge(bool isCharge, decimal? basisAmount, decimal actualAmount, string reason, TaxTypes? taxType, TaxCategoryCodes? categoryCode, decimal taxPercent, decimal? percent)
            => new TradeAllowance
            {
                ChargeIndicator = isCharge,
                BasisAmount = basisAmount,
                ActualAmount = actualAmount,
                ChargePercentage = percent,
                Reason = reason,
                Tax = new Tax { TypeCode = taxType, CategoryCode = categoryCode, Percent = taxPercent }
            };

        internal static string MimeTypeOf(string filename)
        {
            switch (Path.GetExtension(filename ?? "").ToLowerInvariant())
            {
                case ".pdf": return "application/pdf";
                case ".png": return "image/png";
                case ".jpg":
                case ".jpeg": return "image/jpeg";
                case ".csv": return "text/csv";
                case ".xlsx": return "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                case ".ods": return "application/vnd.oasis.opendocument.spreadsheet";
                case ".xml": return "text/xml";
                default: return "application/octet-stream";
            }
        }
    }
}
