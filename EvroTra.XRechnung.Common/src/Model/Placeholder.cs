namespace EvroTra.XRechnung.Common.Model
{
    /// <summary>
    /// One placeholder of a Word template, e.g. "{ADRESSEN.Name}" or "{QR}", and the value it is
    /// replaced with.
    /// </summary>
    public class Placeholder
    {
        /// <summary>
        /// The placeholder as it stands in the document, braces included.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Text, date, number or image data; written into the document with ToString.
        /// </summary>
        public object Value { get; set; }

        public Type Type { get; set; }

        /// <summary>
        /// Logical name of a line field, filled per line later, or an "IMAGE#..." size spec.
        /// </summary>
        public string Feld { get; set; }
    }
}
