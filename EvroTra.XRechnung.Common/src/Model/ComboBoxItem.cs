namespace EvroTra.XRechnung.Common.Model
{
    /// <summary>
    /// One entry of a combo box or list: Display is the text shown, Value the key stored in the
    /// setting (an ID as text, a logical name, an enum name, ...). The extra members describe a
    /// field when the entry stands for a cobra field.
    /// </summary>
    public class ComboBoxItem
    {
        public string Display { get; set; } = "";

        /// <summary>
        /// Empty, not null, for the blank first entry, so a list can drop it by the value "".
        /// </summary>
        public string Value { get; set; } = "";

        /// <summary>
        /// Database type of the field, e.g. "DateTime" or "UnicodeString".
        /// </summary>
        public string SqlType { get; set; }

        /// <summary>
        /// .NET format string of the field.
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// Field size from the schema.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Name of the cobra selection list of the field, null when it has none.
        /// </summary>
        public string SelectionList { get; set; }

        /// <summary>
        /// Symbol shown in front of the text, e.g. for a contact type (an ImageSource; held as object so
        /// the class loads where WPF is not installed).
        /// </summary>
        public object Image { get; set; }
    }
}
