// Stand-in for DevExpress.Xpf.Docking (DevExpress WPF); not the real library: a layout of panels that could be docked, and the dock hint event.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Xpf.Docking.Base;

namespace DevExpress.Xpf.Docking.Base
{
    /// <summary>Which dock hints are shown while a panel is dragged.</summary>
    public class ShowingDockHintsEventArgs : RoutedEventArgs
    {
        /// <summary>Show no dock hint at all.</summary>
        public void HideAll()
        {
        }
    }

    public delegate void ShowingDockHintsEventHandler(object sender, ShowingDockHintsEventArgs e);
}

namespace DevExpress.Xpf.Docking
{
    public class BaseLayoutItem : ContentControl
    {
    }

    /// <summary>A dockable panel holding one element.</summary>
    public class LayoutPanel : BaseLayoutItem
    {
    }

    [ContentProperty(nameof(Items))]
    public class LayoutGroup : BaseLayoutItem
    {
        public ObservableCollection<BaseLayoutItem> Items { get; } = new ObservableCollection<BaseLayoutItem>();
    }

    [ContentProperty(nameof(LayoutRoot))]
    public class DockLayoutManager : Control
    {
        public static readonly DependencyProperty LayoutRootProperty = DependencyProperty.Register(nameof(LayoutRoot), typeof(LayoutGroup), typeof(DockLayoutManager));

        public LayoutGroup LayoutRoot
        {
            get => (LayoutGroup)GetValue(LayoutRootProperty);
            set => SetValue(LayoutRootProperty, value);
        }

        public event ShowingDockHintsEventHandler ShowingDockHints;
    }
}
