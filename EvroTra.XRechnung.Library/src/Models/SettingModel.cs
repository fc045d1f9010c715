/*
 * Gathers the inputs for one invoice: header data, buyer, invoicee, seller, payment details,
 * positions, charges and attachments. It derives the tax basis, tax, grand and due totals from
 * them each time they are read.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using s2industries.ZUGFeRD;

#endregion

namespace EvroTra.XRechnung.Library.Models
{
    internal class SettingModel
    {
        #region " Allgemeine Angaben "

        public string Rechnungsnummer { get; set; }

        public DateTime? Rechnungsdatum { get; set; }

        public DateTime? Fälligkeitsdatum { get; set; }

        public DateTime? Lieferdatum { get; set; }

        public DateTime? Von { get; set; }

        public DateTime? Bis { get; set; }

        public string Projektkennung { get; set; }

        public string Vertragsnummer { get; set; }

        public string Bestellnummer { get; set; }


        public string Bemerkung { get; set; }

        #endregion

        #region " Käufer "

        public Buyer Buyer { get; set; }

        #endregion

        #region " Verkäufer "

        public Seller Seller { get; set; }

        #endregion

        #region " Zahlungsart "

        public PaymentMeansTypeCodes Zahlungsart { get; set; }

        public string Kontoinhaber { get; set; }

        public string IBAN { get; set; }
        public string BIC { get; set; }

        #endregion

        #region " Verwendungszeck "

        public string Verwendungszweck { get; set; }

        #endregion

        #region " Zahlungsbedingungen "

        public string Zahlungsbedingungen { get; set; }

        #endregion

        #region " Positionen "

        public List<Position> Position { get; set; }

        public decimal Gesamtsumme_NETTO { get; set; }

        public decimal Gesamtbetrag_der_Positionen { get; set; }

        public decimal Gesamtbetrag_der_Zuschläge { get; set; }

        public decimal Gesamtbetrag_der_Abschläge { get; set; }

        /// <summary>
        /// Discounts are subtracted because the multiplication binds before the additions, so only
        /// Gesamtbetrag_der_Abschläge is negated, and it is expected as a positive number. Example:
        /// positions 100 plus charges 10 and discounts 5 gives 100 + 10 - 5 = 105.
        /// </summary>
        public decimal taxBasisAmount =>
            Gesamtbetrag_der_Positionen +
            Gesamtbetrag_der_Zuschläge +
            Gesamtbetrag_der_Abschläge * -1;

        /// <summary>
        /// Position and Charges must both be non-null, because LINQ Sum throws on a null source. A
        /// discount charge's tax is subtracted: for example, position tax 19 plus charge tax 1.90
        /// minus discount tax 0.95 gives 19.95.
        /// </summary>
        public decimal taxTotalAmount =>
            Position.Sum(s => s.TaxAmount) +
            Charges.Sum(s => s.TaxAmount * (s.IsDiscount ? -1 : 1));

        public decimal grandTotalAmount => taxBasisAmount + taxTotalAmount;

        public decimal Anzahlungsbetrag { get; set; }

        /// <summary>
        /// Example: a basis of 105 plus tax of 19.95 gives 124.95, and a down payment of 24.95
        /// leaves a due amount of 100.
        /// </summary>
        public decimal duePayableAmount => grandTotalAmount - Anzahlungsbetrag;

        public CurrencyCodes? Währung { get; set; }

        #endregion

        #region " Complex Props "

        public Buyer Invoicee { get; set; }

        public List<Charge> Charges { get; set; }

        public string IssuerAssignedID { get; internal set; }

        public DateTime? FormattedIssueDateTime { get; internal set; }

        /// <summary>
        /// Starts as an empty list, unlike Position and Charges, which stay null until they are
        /// assigned.
        /// </summary>
        public List<Attachment> Attachments { get; set; } = new List<Attachment>();

        #endregion
    }

    internal class Attachment
    {
        public string Description { get; internal set; }
        public int Id { get; internal set; } = 1;
        public string FileName { get; internal set; }
        public byte[] FileBytes { get; internal set; }
    }
}
