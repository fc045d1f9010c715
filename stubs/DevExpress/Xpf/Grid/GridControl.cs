// Stand-in for DevExpress.Xpf.Grid's grid, columns and views (DevExpress WPF); not the real library: holds the rows of its ItemsSource and the current row.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        None,
        AddNew
    }

    public class CurrentItemChangedEventArgs : RoutedEventArgs
    {
        public CurrentItemChangedEventArgs(RoutedEvent routedEvent) : base(routedEvent)
        {
        }
    }

    public delegate void CurrentItemChangedEventHandler(object sender, CurrentItemChangedEventArgs e);

    /// <summary>Base of the data controls: rows from ItemsSource, one current row.</summary>
    public class DataControlBase : Control
    {
        /// <summary>Let the control grow with its rows instead of a fixed size (static, for every grid).</summary>
        public static bool AllowInfiniteGridSize { get; set; }

        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(object), typeof(DataControlBase));
        public static readonly DependencyProperty CurrentItemProperty = DependencyProperty.Register(nameof(CurrentItem), typeof(object), typeof(DataControlBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((DataControlBase)d).OnCurrentItemChanged(e.OldValue, e.NewValue)));
        public static readonly RoutedEvent CurrentItemChangedEvent = EventManager.RegisterRoutedEvent(nameof(CurrentItemChanged), RoutingStrategy.Direct, typeof(CurrentItemChangedEventHandler), typeof(DataControlBase));

        public object ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>The focused row object.</summary>
        public object CurrentItem
        {
            get => GetValue(CurrentItemProperty);
            set => SetValue(CurrentItemProperty, value);
        }

        public event CurrentItemChangedEventHandler CurrentItemChanged
        {
            add => AddHandler(CurrentItemChangedEvent, value);
            remove => RemoveHandler(CurrentItemChangedEvent, value);
        }

        protected virtual void OnCurrentItemChanged(object oldItem, object newItem)
        {
            RaiseEvent(new CurrentItemChangedEventArgs(CurrentItemChangedEvent));
        }

        /// <summary>
        /// A fresh copy of ItemsSource on each access, in source order; this stub does no sorting,
        /// filtering or grouping, unlike the DevExpress grid.
        /// </summary>
        protected IList Rows => (ItemsSource as IEnumerable)?.Cast<object>().ToList() ?? new System.Collections.Generic.List<object>();
    }

    [ContentProperty(nameof(Columns))]
    public class GridControl : DataControlBase
    {
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(DataViewBase), typeof(GridControl));
        public static readonly DependencyProperty AutoGenerateColumnsProperty = DependencyProperty.Register(nameof(AutoGenerateColumns), typeof(AutoGenerateColumnsMode), typeof(GridControl));

        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();

        public DataViewBase View
        {
            get => (DataViewBase)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }

        public AutoGenerateColumnsMode AutoGenerateColumns
        {
            get => (AutoGenerateColumnsMode)GetValue(AutoGenerateColumnsProperty);
            set => SetValue(AutoGenerateColumnsProperty, value);
        }

        /// <summary>
        /// Counts every item of ItemsSource, e.g. 3 for a list of three; in DevExpress it counts
        /// only the rows left visible after filtering.
        /// </summary>
        public int VisibleRowCount => Rows.Count;

        /// <summary>The row object at a visible index; null outside the rows.</summary>
        public object GetRow(int rowHandle)
        {
            var rows = Rows;
            // The handle is taken as an index into ItemsSource here; in DevExpress handles follow
            // the sorted view and group rows have negative handles.
            return rowHandle >= 0 && rowHandle < rows.Count ? rows[rowHandle] : null;
        }

        public object GetFocusedRow() => CurrentItem;
    }

    public class GridColumn : FrameworkContentElement
    {
        public static readonly DependencyProperty FieldNameProperty = DependencyProperty.Register(nameof(FieldName), typeof(string), typeof(GridColumn));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(GridColumn));
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(GridColumn));
        public static readonly DependencyProperty CellTemplateProperty = DependencyProperty.Register(nameof(CellTemplate), typeof(DataTemplate), typeof(GridColumn));

        /// <summary>Property of the row object shown in this column.</summary>
        public string FieldName
        {
            get => (string)GetValue(FieldNameProperty);
            set => SetValue(FieldNameProperty, value);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }

        /// <summary>Editor of a cell; an element named PART_Editor edits the cell value.</summary>
        public DataTemplate CellTemplate
        {
            get => (DataTemplate)GetValue(CellTemplateProperty);
            set => SetValue(CellTemplateProperty, value);
        }
    }

    /// <summary>How a grid shows its rows.</summary>
    public class DataViewBase : Control
    {
        public static readonly DependencyProperty AutoWidthProperty = DependencyProperty.Register(nameof(AutoWidth), typeof(bool), typeof(DataViewBase));

        /// <summary>Columns share the grid's width.</summary>
        public bool AutoWidth
        {
            get => (bool)GetValue(AutoWidthProperty);
            set => SetValue(AutoWidthProperty, value);
        }
    }

    public class TableView : DataViewBase
    {
        public static readonly DependencyProperty ShowGroupPanelProperty = DependencyProperty.Register(nameof(ShowGroupPanel), typeof(bool), typeof(TableView), new PropertyMetadata(true));

        public bool ShowGroupPanel
        {
            get => (bool)GetValue(ShowGroupPanelProperty);
            set => SetValue(ShowGroupPanelProperty, value);
        }
    }

    public class RowDoubleClickEventArgs : RoutedEventArgs
    {
    }

    public delegate void RowDoubleClickEventHandler(object sender, RowDoubleClickEventArgs e);

    /// <summary>Chooses the image shown in front of a tree node.</summary>
    public abstract class TreeListNodeImageSelector
    {
        public abstract ImageSource Select(TreeListRowData rowData);
    }

    /// <summary>Shows the rows as a tree; the children of a row are in its ChildNodesPath property.</summary>
    public class TreeListView : DataViewBase
    {
        public static readonly DependencyProperty ChildNodesPathProperty = DependencyProperty.Register(nameof(ChildNodesPath), typeof(string), typeof(TreeListView));
        public static readonly DependencyProperty ShowNodeImagesProperty = DependencyProperty.Register(nameof(ShowNodeImages), typeof(bool), typeof(TreeListView));
        public static readonly DependencyProperty NodeImageSelectorProperty = DependencyProperty.Register(nameof(NodeImageSelector), typeof(TreeListNodeImageSelector), typeof(TreeListView));
        public static readonly RoutedEvent RowDoubleClickEvent = EventManager.RegisterRoutedEvent(nameof(RowDoubleClick), RoutingStrategy.Direct, typeof(RowDoubleClickEventHandler), typeof(TreeListView));

        public string ChildNodesPath
        {
            get => (string)GetValue(ChildNodesPathProperty);
            set => SetValue(ChildNodesPathProperty, value);
        }

        public bool ShowNodeImages
        {
            get => (bool)GetValue(ShowNodeImagesProperty);
            set => SetValue(ShowNodeImagesProperty, value);
        }

        public TreeListNodeImageSelector NodeImageSelector
        {
            get => (TreeListNodeImageSelector)GetValue(NodeImageSelectorProperty);
            set => SetValue(NodeImageSelectorProperty, value);
        }

        /// <summary>The focused node, its row object in Content.</summary>
        public TreeListNode FocusedNode { get; set; }

        /// <summary>
        /// Never raised in this stub; in DevExpress it fires when the user double-clicks a row.
        /// </summary>
        public event RowDoubleClickEventHandler RowDoubleClick
        {
            add => AddHandler(RowDoubleClickEvent, value);
            remove => RemoveHandler(RowDoubleClickEvent, value);
        }
    }
}
