// Stand-in for DevExpress.Xpf.Grid's tree view control and DevExpress.Xpf.Grid.TreeList's row data (DevExpress WPF); not the real library: a tree of row objects and the selected one.
using System;
using System.Windows;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid.TreeList
{
    /// <summary>The row a node image is chosen for.</summary>
    public class TreeListRowData
    {
        public object Row { get; set; }
    }

    public class NodeDoubleClickEventArgs : EventArgs
    {
    }

    public delegate void NodeDoubleClickEventHandler(object sender, NodeDoubleClickEventArgs e);
}

namespace DevExpress.Xpf.Grid
{
    /// <summary>A tree of row objects; the children of a row are in its ChildNodesPath property.</summary>
    public class TreeViewControl : DataControlBase
    {
        public static readonly DependencyProperty SelectedItemProperty = DependencyProperty.Register(nameof(SelectedItem), typeof(object), typeof(TreeViewControl),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty ChildNodesPathProperty = DependencyProperty.Register(nameof(ChildNodesPath), typeof(string), typeof(TreeViewControl));
        public static readonly DependencyProperty TreeViewFieldNameProperty = DependencyProperty.Register(nameof(TreeViewFieldName), typeof(string), typeof(TreeViewControl));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public string ChildNodesPath
        {
            get => (string)GetValue(ChildNodesPathProperty);
            set => SetValue(ChildNodesPathProperty, value);
        }

        /// <summary>Property of the row object shown as the node text.</summary>
        public string TreeViewFieldName
        {
            get => (string)GetValue(TreeViewFieldNameProperty);
            set => SetValue(TreeViewFieldNameProperty, value);
        }

        public event NodeDoubleClickEventHandler NodeDoubleClick;
    }
}
