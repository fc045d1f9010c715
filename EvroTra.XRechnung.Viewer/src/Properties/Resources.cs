/*
 * Holds the fixed German texts of the rendered invoice as string constants in one static class, so
 * each caption is changed in one place. Being const, the values are built into the code that uses
 * them, and none of them is loaded at run time or varied by culture.
 */
namespace EvroTra.XRechnung.Viewer.Properties
{
    /// <summary>
    /// German captions and labels of the rendered invoice PDF.
    /// </summary>
    internal static class Resources
    {
        internal const string invoice = "Rechnung";
        internal const string seller = "Verkäufer";
        internal const string buyer = "Käufer";
        internal const string shipTo = "Lieferanschrift";
        internal const string invoicee = "Rechnungsempfänger";
        internal const string payee = "Zahlungsempfänger";
        internal const string phone = "Telefon";
        internal const string fax = "Fax";
        internal const string remarks = "Bemerkungen";
        internal const string taxAmount = "Steuerbetrag";
        internal const string taxCategory = "Steuerkategorie";
        /// <summary>
        /// This is the label for the tax rate; taxAmount labels the amount itself.
        /// </summary>
        internal const string tax = "Steuersatz";
        internal const string pos = "Pos.";
        internal const string description = "Bezeichnung";
        internal const string amount = "Menge";
        internal const string deliveryDate = "Lieferdatum";
        internal const string refContractdocument = "Vertrag";
        internal const string refDeliveryNote = "Lieferschein";
        internal const string account = "Buchungskonto";
    }
}
