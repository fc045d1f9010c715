using System.Drawing;

namespace EvroTra.XRechnung.Library
{
    /// <summary>
    /// The ribbon images: V26 picks the first name of each pair, older hosts the second. The art itself
    /// is not part of the sources, so each image is a blank placeholder of the ribbon's large size.
    /// </summary>
    internal static class Resources
    {
        private static Bitmap Blank => new Bitmap(32, 32);

        internal static Bitmap folder_zip => Blank;
        internal static Bitmap document_zip => Blank;
        internal static Bitmap gear => Blank;
        internal static Bitmap gearwheel => Blank;
        internal static Bitmap document_update => Blank;
        internal static Bitmap find_replace => Blank;
        internal static Bitmap document_money_coin_euro => Blank;
        internal static Bitmap invoice_euro => Blank;
        internal static Bitmap documents_money_coin_euro => Blank;
        internal static Bitmap invoices_euro => Blank;
    }
}
