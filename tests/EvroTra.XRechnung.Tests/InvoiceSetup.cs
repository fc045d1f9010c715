using System;
using System.Collections.Generic;
using Cobra.Common;
using Cobra.Common.Database.BusinessObjects.Schema;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// Host records and an invoice format for the invoice jobs: the address "Beispiel AG", the invoice RE-1001
    /// dated today with the lines "Beratung" (3 × 100.00, 19 %) and "Lizenz" (2 × 50.00, 7 %) and the discount
    /// "Treuerabatt" (40.00, 19 %), and a format mapping them, saved through SqlService, with the default templates.
    /// Totals: lines 400.00, discount 40.00, net 360.00, VAT 49.40 + 7.00, gross 416.40.
    /// </summary>
    internal sealed class InvoiceSetup
    {
        /// <summary>
        /// The same constant names the table made here and the saved format's InvoiceTable, so the
        /// two always match.
        /// </summary>
        public const string InvoiceTable = "RECHNUNG";

        public int AddressId { get; }
        public int InvoiceId { get; }
        public string FormatId { get; }

        /// <summary>xRechnung: the buyer asks for XRechnung (XML only); otherwise a ZUGFeRD PDF is made.</summary>
        public InvoiceSetup(bool xRechnung = true)
        {
            CobraHost.AddField("ADDRESSES", "FIRMA", "Firma", FieldType.String, 100);
            CobraHost.AddField("ADDRESSES", "STRASSE", "Straße", FieldType.String, 100);
            CobraHost.AddField("ADDRESSES", "PLZ", "PLZ", FieldType.String, 10);
            CobraHost.AddField("ADDRESSES", "ORT", "Ort", FieldType.String, 100);
            CobraHost.AddField("ADDRESSES", "LAND", "Land", FieldType.String, 2);
            CobraHost.AddField("ADDRESSES", "EMAIL", "E-Mail", FieldType.String, 100);
            // The format's XRechnung property names this field, and the constructor's flag is
            // stored in it.
            CobraHost.AddField("ADDRESSES", "XRECHNUNG", "XRechnung", FieldType.Boolean);

            CobraHost.AddTable(InvoiceTable, "Rechnungen");
            // This lookup to ADDRESSES is the field the format names as Buyer; it links each
            // invoice to its address.
            CobraHost.AddField(InvoiceTable, "SUPERID", "Adresse", FieldType.Lookup, 0, "ADDRESSES");
            CobraHost.AddField(InvoiceTable, "RECHNR", "Nummer", FieldType.String, 20);
            CobraHost.AddField(InvoiceTable, "DATUM", "Rechnungsdatum", FieldType.Date);
            CobraHost.AddField(InvoiceTable, "FAELLIG", "Fällig am", FieldType.Date);
            CobraHost.AddField(InvoiceTable, "LIEFERDATUM", "Lieferdatum", FieldType.Date);
            CobraHost.AddField(InvoiceTable, "EMAIL", "E-Mail", FieldType.String, 100);
            // The format names DOKUMENT as DocRef and the date-time field DOKDATUM as DocDate.
            CobraHost.AddField(InvoiceTable, "DOKUMENT", "Dokument", FieldType.DocumentReference);
            CobraHost.AddField(InvoiceTable, "DOKDATUM", "Dokumentdatum", FieldType.DataTime);

            // Lines and charges are dependent tables whose SUPERID looks up the invoice; the
            // format names it as LineFK and ChargeFK.
            CobraHost.AddTable("POSITIONEN", "Positionen", TableType.DependentTable);
            CobraHost.AddField("POSITIONEN", "SUPERID", "Rechnung", FieldType.Lookup, 0, InvoiceTable);
            CobraHost.AddField("POSITIONEN", "ARTNR", "Artikel-Nr", FieldType.String, 20);
            CobraHost.AddField("POSITIONEN", "BEZEICHNUNG", "Bezeichnung", FieldType.String, 100);
            CobraHost.AddField("POSITIONEN", "MENGE", "Menge", FieldType.Decimal);
            CobraHost.AddField("POSITIONEN", "PREIS", "Einzelpreis", FieldType.Decimal);
            CobraHost.AddField("POSITIONEN", "UST", "USt", FieldType.Decimal);

            CobraHost.AddTable("ZUABSCHLAEGE", "Zu- und Abschläge", TableType.DependentTable);
            CobraHost.AddField("ZUABSCHLAEGE", "SUPERID", "Rechnung", FieldType.Lookup, 0, InvoiceTable);
            CobraHost.AddField("ZUABSCHLAEGE", "GRUND", "Grund", FieldType.String, 100);
            CobraHost.AddField("ZUABSCHLAEGE", "BETRAG", "Betrag", FieldType.Decimal);
            CobraHost.AddField("ZUABSCHLAEGE", "UST", "USt", FieldType.Decimal);
            // ABSCHLAG true marks the record as a discount; the format maps it as
            // ChargeIsDiscount.
            CobraHost.AddField("ZUABSCHLAEGE", "ABSCHLAG", "Abschlag", FieldType.Boolean);

            AddressId = CobraHost.AddRecord("ADDRESSES", new Dictionary<string, object>
            {
                ["FIRMA"] = "Beispiel AG", ["STRASSE"] = "Hauptstraße 5", ["PLZ"] = "10115", ["ORT"] = "Berlin", ["LAND"] = "DE",
                ["EMAIL"] = "rechnung@beispiel.example", ["XRECHNUNG"] = xRechnung
            });
            // The address record is added first, because AddInvoice stores AddressId in SUPERID.
            InvoiceId = AddInvoice("RE-1001");
            FormatId = SaveFormat();
        }

        /// <summary>Another invoice of the address, dated today, with the same lines and discount.</summary>
        public int AddInvoice(string number)
        {
            int id = CobraHost.AddRecord(InvoiceTable, new Dictionary<string, object>
            {
                ["SUPERID"] = AddressId, ["RECHNR"] = number, ["DATUM"] = DateTime.Today, ["FAELLIG"] = DateTime.Today.AddDays(14),
                ["LIEFERDATUM"] = DateTime.Today
            });
            // 3 × 100.00 = 300.00 at 19 %; with the 2 × 50.00 = 100.00 at 7 % below, the lines add
            // up to 400.00.
            CobraHost.AddRecord("POSITIONEN", new Dictionary<string, object>
            {
                ["SUPERID"] = id, ["ARTNR"] = "B-01", ["BEZEICHNUNG"] = "Beratung", ["MENGE"] = 3m, ["PREIS"] = 100m, ["UST"] = 19m
            });
            CobraHost.AddRecord("POSITIONEN", new Dictionary<string, object>
            {
                ["SUPERID"] = id, ["ARTNR"] = "L-02", ["BEZEICHNUNG"] = "Lizenz", ["MENGE"] = 2m, ["PREIS"] = 50m, ["UST"] = 7m
            });
            // The discount lowers the 19 % base to 300.00 − 40.00 = 260.00, which gives VAT 49.40.
            // The 7 % base of 100.00 gives 7.00, so the gross total is 360.00 + 56.40 = 416.40.
            CobraHost.AddRecord("ZUABSCHLAEGE", new Dictionary<string, object>
            {
                ["SUPERID"] = id, ["GRUND"] = "Treuerabatt", ["BETRAG"] = 40m, ["UST"] = 19m, ["ABSCHLAG"] = true
            });
            return id;
        }

        private static string SaveFormat()
        {
            (string template1, string template2) = Helper.ExportDefaultTemplate();
            // Buyer, line and charge properties hold field names of the tables above, such as
            // Name2 = FIRMA. Name1 to UstIdNr and the bank values are the seller's own fixed
            // values.
            var format = new XRechnung_Setting
            {
                Name = "E-Rechnung", InvoiceTable = InvoiceTable, InvoiceNo = "RECHNR", InvoiceDate = "DATUM", DueDate = "FAELLIG",
                DeliveryDate = "LIEFERDATUM", E_Mail = "EMAIL", DocRef = "DOKUMENT", DocDate = "DOKDATUM",
                Template1 = template1, Template2 = template2,
                Name1 = "Muster Software GmbH", Straße1 = "Marktplatz 1", PLZ1 = "80331", Ort1 = "München", Land1 = "DE",
                E_Mail1 = "info@muster.example", Telefonnummer1 = "089 123456", UstIdNr = "DE111222333",
                Buyer = "SUPERID", Name2 = "FIRMA", Straße2 = "STRASSE", PLZ2 = "PLZ", Ort2 = "ORT", Land2 = "LAND", E_Mail2 = "EMAIL",
                XRechnung = "XRECHNUNG",
                LineTable = "POSITIONEN", LineFK = "SUPERID", LineItemNo = "ARTNR", LineName = "BEZEICHNUNG", LineQuantity = "MENGE",
                LineUnitPrice = "PREIS", LineTaxPercent = "UST",
                ChargeTable = "ZUABSCHLAEGE", ChargeFK = "SUPERID", ChargeReason = "GRUND", ChargeAmount = "BETRAG",
                ChargeTaxPercent = "UST", ChargeIsDiscount = "ABSCHLAG",
                PaymentMeans = "SEPACreditTransfer", Currency = "EUR", AccountHolder = "Muster Software GmbH",
                IBAN = "DE02100100109307118603", BIC = "PBNKDEFFXXX"
            };
            var sql = new SqlService();
            // SettingsTable is called before UpdateSetting, as everywhere in these tests where a
            // format is saved. Tests pick the format by the returned ID string.
            sql.SettingsTable();
            sql.UpdateSetting(format);
            return format.ID.ToString();
        }
    }
}
