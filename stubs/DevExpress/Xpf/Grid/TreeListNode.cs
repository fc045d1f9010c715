// Stand-in for DevExpress.Xpf.Grid.TreeListNode (DevExpress WPF); not the real library: a tree node holding a content object and its child nodes.
using System.Collections.Generic;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    public class TreeListNode
    {
        public object Content { get; set; }

        /// <summary>Default: the expand button shows when the node has children.</summary>
        public DefaultBoolean IsExpandButtonVisible { get; set; } = DefaultBoolean.Default;

        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();
    }
}
