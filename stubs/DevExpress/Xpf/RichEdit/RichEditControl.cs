// Stand-in for DevExpress.Xpf.RichEdit.RichEditControl (DevExpress WPF); not the real library: a control holding plain text.
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.RichEdit
{
    /// <summary>
    /// Only stores Text and ReadOnly; unlike DevExpress's editor, it renders and edits nothing.
    /// </summary>
    public class RichEditControl : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(RichEditControl));
        public static readonly DependencyProperty ReadOnlyProperty = DependencyProperty.Register(nameof(ReadOnly), typeof(bool), typeof(RichEditControl));

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public bool ReadOnly
        {
            get => (bool)GetValue(ReadOnlyProperty);
            set => SetValue(ReadOnlyProperty, value);
        }
    }
}
