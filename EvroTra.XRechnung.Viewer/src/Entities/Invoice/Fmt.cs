/*
 * Turns amounts and ZUGFeRD codes of an invoice into German text for the PDF: ToString formats an
 * optional decimal, and three ToUnit extension overloads map tax types, tax categories and
 * quantity units to short labels, with the enum member name for any code not listed.
 */
using s2industries.ZUGFeRD;

namespace EvroTra.XRechnung.Viewer.Entities.Invoice
{
    /// <summary>
    /// Formats amounts and codes of the invoice for the PDF.
    /// </summary>
    public static class Fmt
    {
        /// <summary>
        /// A missing value gives null; the callers put an empty string in its place.
        /// </summary>
        public static string ToString(decimal? value, string format)
        {
            // Formatting uses the current culture: 12.5m with "0.00" gives "12,50" under German
            // settings.
            return value?.ToString(format);
        }

        public static string ToUnit(this TaxTypes type)
        {
            // Only VAT gets a German abbreviation; any other tax type prints its member name.
            return type == TaxTypes.VAT ? "USt." : type.ToString();
        }

        public static string ToUnit(this TaxCategoryCodes code)
        {
            switch (code)
            {
                case TaxCategoryCodes.S: return "Normalsatz";
                case TaxCategoryCodes.Z: return "Nullsatz";
                case TaxCategoryCodes.E: return "steuerbefreit";
                case TaxCategoryCodes.AE: return "Reverse Charge";
                case TaxCategoryCodes.K: return "innergemeinschaftliche Lieferung";
                case TaxCategoryCodes.G: return "Ausfuhr";
                case TaxCategoryCodes.O: return "nicht steuerbar";
                // Codes without a label, such as L and M, print the code itself, e.g. "L".
                default: return code.ToString();
            }
        }

        /// <summary>
        /// The unit is printed after the quantity, e.g. "4 Stk.".
        /// </summary>
        public static string ToUnit(this QuantityCodes code)
        {
            switch (code)
            {
                // C62 and H87 share a label, so both print "Stk.".
                case QuantityCodes.C62:
                case QuantityCodes.H87: return "Stk.";
                case QuantityCodes.SET: return "Satz";
                case QuantityCodes.HUR: return "Std.";
                case QuantityCodes.MIN: return "Min.";
                case QuantityCodes.DAY: return "Tag(e)";
                case QuantityCodes.WEE: return "Woche(n)";
                case QuantityCodes.MON: return "Monat(e)";
                case QuantityCodes.ANN: return "Jahr(e)";
                case QuantityCodes.KGM: return "kg";
                case QuantityCodes.MTR: return "m";
                case QuantityCodes.MTK: return "m²";
                case QuantityCodes.LTR: return "l";
                case QuantityCodes.KMT: return "km";
                case QuantityCodes.LS: return "pauschal";
                default: return code.ToString();
            }
        }
    }
}
