// Stand-in for DevExpress.Xpf.PdfViewer.PdfViewerControl and DevExpress.Xpf.DocumentViewer.ZoomMode (DevExpress WPF); not the real library: holds the shown document and raises DocumentChanged when it changes.
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.DocumentViewer;

namespace DevExpress.Xpf.DocumentViewer
{
    /// <summary>
    /// Only FitToVisible exists; the DevExpress enum also has ActualSize, FitToWidth and others.
    /// </summary>
    public enum ZoomMode
    {
        FitToVisible
    }
}

namespace DevExpress.Xpf.PdfViewer
{
    public class PdfViewerControl : Control
    {
        /// <summary>
        /// Setting DocumentSource only raises DocumentChanged; unlike the real viewer, nothing is
        /// opened or shown.
        /// </summary>
        public static readonly DependencyProperty DocumentSourceProperty = DependencyProperty.Register(nameof(DocumentSource), typeof(object), typeof(PdfViewerControl),
            new PropertyMetadata(null, (d, e) => ((PdfViewerControl)d).RaiseEvent(new RoutedEventArgs(DocumentChangedEvent))));
        public static readonly DependencyProperty ZoomModeProperty = DependencyProperty.Register(nameof(ZoomMode), typeof(ZoomMode), typeof(PdfViewerControl));
        public static readonly RoutedEvent DocumentChangedEvent = EventManager.RegisterRoutedEvent(nameof(DocumentChanged), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PdfViewerControl));

        /// <summary>The document shown: a file path or a stream.</summary>
        public object DocumentSource
        {
            get => GetValue(DocumentSourceProperty);
            set => SetValue(DocumentSourceProperty, value);
        }

        public ZoomMode ZoomMode
        {
            get => (ZoomMode)GetValue(ZoomModeProperty);
            set => SetValue(ZoomModeProperty, value);
        }

        public event RoutedEventHandler DocumentChanged
        {
            add => AddHandler(DocumentChangedEvent, value);
            remove => RemoveHandler(DocumentChangedEvent, value);
        }
    }
}
