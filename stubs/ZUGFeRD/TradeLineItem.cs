// Stand-in for s2industries.ZUGFeRD's TradeLineItem (invoice library, not served by NuGet); not the real library: one invoice line with its product, price, quantity, tax, allowances and references.
using System;
using System.Collections.Generic;
using System.Linq;

namespace s2industries.ZUGFeRD
{
    public class TradeLineItem
    {
        internal readonly List<TradeAllowance> allowanceCharges = new List<TradeAllowance>();
        internal readonly List<AdditionalReferencedDocument> additionalReferencedDocuments = new List<AdditionalReferencedDocument>();

        public AssociatedDocument AssociatedDocument { get; set; } = new AssociatedDocument();
        public GlobalID GlobalID { get; set; }
        public string SellerAssignedID { get; set; }
        public string BuyerAssignedID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public List<ApplicableProductCharacteristic> ApplicableProductCharacteristics { get; set; } = new List<ApplicableProductCharacteristic>();
        public ReferencedDocument BuyerOrderReferencedDocument { get; set; }
        public ReferencedDocument ContractReferencedDocument { get; set; }
        public ReferencedDocument DeliveryNoteReferencedDocument { get; set; }
        public decimal? GrossUnitPrice { get; set; }
        public decimal? NetUnitPrice { get; set; }
        public decimal BilledQuantity { get; set; }
        public QuantityCodes? UnitCode { get; set; }
        public DateTime? ActualDeliveryDate { get; set; }
        public TaxTypes? TaxType { get; set; }
        public TaxCategoryCodes? TaxCategoryCode { get; set; }
        public decimal TaxPercent { get; set; }
        public DateTime? BillingPeriodStart { get; set; }
        public DateTime? BillingPeriodEnd { get; set; }
        public decimal? LineTotalAmount { get; set; }
        public List<ReceivableSpecifiedTradeAccountingAccount> ReceivableSpecifiedTradeAccountingAccounts { get; set; } = new List<ReceivableSpecifiedTradeAccountingAccount>();

        /// <summary>The line's allowances (discounts).</summary>
        public List<TradeAllowance> GetSpecifiedTradeAllowances() => allowanceCharges.Where(a => !a.ChargeIndicator).ToList();

        /// <summary>The line's charges (surcharges); allowances are given by GetSpecifiedTradeAllowances.</summary>
        public List<AbstractTradeAllowanceCharge> GetTradeAllowanceCharges() => allowanceCharges.Where(a => a.ChargeIndicator).Cast<AbstractTradeAllowanceCharge>().ToList();

        public List<AdditionalReferencedDocument> GetAdditionalReferencedDocuments() => additionalReferencedDocuments;

        public void AddSpecifiedTradeAllowance(CurrencyCodes currency, decimal? basisAmount, decimal actualAmount, decimal? chargePercentage, string reason)
        {
            allowanceCharges.Add(new TradeAllowance { ChargeIndicator = false, BasisAmount = basisAmount, ActualAmount = actualAmount, ChargePercentage = chargePercentage, Reason = reason });
        }

        /// <summary>An empty account ID adds nothing.</summary>
        public void AddReceivableSpecifiedTradeAccountingAccount(string accountID)
        {
            if (!string.IsNullOrEmpty(accountID))
            {
                ReceivableSpecifiedTradeAccountingAccounts.Add(new ReceivableSpecifiedTradeAccountingAccount { TradeAccountID = accountID });
            }
        }
    }
}
