/*
 * Gathers the header, parties, payment details, lines, charges and totals of one invoice. The tax
 * basis comes from the three stored sums, while tax is summed from the lines' and charges' own
 * TaxAmount. Both Position and Charges must therefore be set before any derived total is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Library.Models
{
    internal class SettingModel
    {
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

        public Buyer Buyer { get; set; }
        public Seller Seller { get; set; }
        public PaymentMeansTypeCodes Zahlungsart { get; set; }
        public string Kontoinhaber { get; set; }
        public string IBAN { get; set; }
        public string BIC { get; set; }
        public string Verwendungszweck { get; set; }
        public string Zahlungsbedingungen { get; set; }
        public List<Position> Position { get; set; }

        public decimal Gesamtsumme_NETTO { get; set; }
        public decimal Gesamtbetrag_der_Positionen { get; set; }
        public decimal Gesamtbetrag_der_Zuschläge { get; set; }
        public decimal Gesamtbetrag_der_Abschläge { get; set; }
        /// <summary>
        /// Surcharges add and discounts subtract: 100 + 10 − 5 gives a basis of 105.
        /// </summary>
        public decimal taxBasisAmount => Gesamtbetrag_der_Positionen + Gesamtbetrag_der_Zuschläge + (Gesamtbetrag_der_Abschläge * -1);

        public decimal taxTotalAmount => Position.Sum(s => s.TaxAmount) + Charges.Sum(s => s.TaxAmount);
        public decimal grandTotalAmount => taxBasisAmount + taxTotalAmount;

        public decimal Anzahlungsbetrag { get; set; }
        /// <summary>
        /// Example: a basis of 105 plus tax of 19.95 gives 124.95; an Anzahlungsbetrag of 24.95
        /// leaves 100 due.
        /// </summary>
        public decimal duePayableAmount => grandTotalAmount - Anzahlungsbetrag;
        public CurrencyCodes Währung { get; set; }

        public Buyer Invoicee { get; set; }

        public List<Charge> Charges { get; set; }
    }
}
