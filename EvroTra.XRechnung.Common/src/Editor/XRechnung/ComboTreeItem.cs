namespace EvroTra.XRechnung.Common.Editor.XRechnung
{
    /// <summary>
    /// One entry of a tree lookup, kept in a flat list. A top-level entry has ParentID equal to
    /// its own ID; a child points to its group through ParentID.
    /// </summary>
    public class ComboTreeItem
    {
        public int ID { get; set; }
        public int ParentID { get; set; }
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
