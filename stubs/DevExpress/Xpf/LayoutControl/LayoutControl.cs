// Stand-in for DevExpress.Xpf.LayoutControl (DevExpress WPF); not the real library: stacked groups of labelled items.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.LayoutControl
{
    public enum LayoutGroupView
    {
        Group,
        GroupBox
    }

    /// <summary>A group of items laid out in a row or column, optionally framed with a header.</summary>
    public class LayoutGroup : StackPanel
    {
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(nameof(Header), typeof(object), typeof(LayoutGroup));
        public static readonly DependencyProperty ViewProperty = DependencyProperty.Register(nameof(View), typeof(LayoutGroupView), typeof(LayoutGroup));

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public LayoutGroupView View
        {
            get => (LayoutGroupView)GetValue(ViewProperty);
            set => SetValue(ViewProperty, value);
        }
    }

    /// <summary>The root group of a layout.</summary>
    public class LayoutControl : LayoutGroup
    {
    }

    /// <summary>One control with a label in front of it.</summary>
    public class LayoutItem : ContentControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(nameof(Label), typeof(object), typeof(LayoutItem));

        public object Label
        {
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
