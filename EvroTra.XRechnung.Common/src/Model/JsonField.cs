namespace EvroTra.XRechnung.Common.Model
{
    /// <summary>
    /// Name and value pair stored as JSON in a setting: a contact field with its text, or a tax
    /// category with its rate.
    /// </summary>
    public class JsonField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
