using Cobra.Common.Database.Schema;

namespace EvroTra.XRechnung.Common.Model
{
    /// <summary>
    /// A node of the field and placeholder tree. A node that stands for a related table carries
    /// that table, so its fields can be loaded when the node is opened.
    /// </summary>
    public class ProjectObject : BaseObject
    {
        public int Id { get; set; }
        public int ParentId { get; set; }
        public TableInfo TableInfo { get; set; }
    }
}
