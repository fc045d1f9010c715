// Stand-in for DevExpress.Xpf.Core's buttons, tabs, badge, theme and svg image (DevExpress WPF); not the real library: the plain WPF controls underneath.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public class SimpleButton : Button
    {
    }

    public class DXTabControl : TabControl
    {
    }

    public class DXTabItem : TabItem
    {
    }

    /// <summary>A small marker (e.g. an error count) attached to another element via Badge.Badge.</summary>
    public class Badge : ContentControl
    {
        public static readonly DependencyProperty BadgeProperty = DependencyProperty.RegisterAttached("Badge", typeof(Badge), typeof(Badge));

        public static void SetBadge(DependencyObject element, Badge value) => element.SetValue(BadgeProperty, value);
    }

    /// <summary>Remembers the theme name chosen for an element (inherited by its children).</summary>
    public static class ThemeManager
    {
        public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

        public static void SetThemeName(DependencyObject element, string value) => element.SetValue(ThemeNameProperty, value);
    }

    /// <summary>
    /// An image from an .svg resource. No svg is rendered here: the result is a blank image of the
    /// requested size.
    /// </summary>
    public class SvgImageSourceExtension : MarkupExtension
    {
        public Uri Uri { get; set; }

        public Size Size { get; set; } = new Size(16, 16);

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var drawing = new GeometryDrawing(Brushes.Transparent, null, new RectangleGeometry(new Rect(Size)));
            var image = new DrawingImage(drawing);
            image.Freeze();
            return image;
        }
    }
}
