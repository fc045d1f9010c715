/*
 * Feeds an update message box. SetViewModel fills every text, the image and the button
 * visibilities in one call, then raises their notifications itself, because those properties have
 * private setters that notify nothing. Only IsChecked notifies on its own and can be changed from
 * the view.
 */
using System;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Core;
using EvroTra.XRechnung.WPF.Views;

namespace EvroTra.XRechnung.WPF.Model
{
    /// <summary>
    /// Update notice: texts above and below the message, a check box, an image and either OK or
    /// Ja/Nein.
    /// </summary>
    internal class ViewModelUpdate : WPFViewModel
    {
        public string Top { get; private set; }
        public string Message { get; private set; }
        public string Bottom { get; private set; }
        public string SubText { get; private set; }
        public ImageSource Image { get; private set; }
        public Visibility OkVisibility { get; private set; }
        public Visibility YesNoVisibility { get; private set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        private bool _isChecked;

        public void SetViewModel(string top, string message, string bottom, string subText, bool isChecked, Update.Image image, Update.Button button)
        {
            Top = top;
            Message = message;
            Bottom = bottom;
            SubText = subText;
            IsChecked = isChecked;
            // The image names are the names of the .svg files under Resources.
            Image = image == Update.Image.none ? null : new SvgImageSourceExtension { Uri = new Uri($"pack://application:,,,/EvroTra.XRechnung.WPF;component/Resources/{image}.svg"), Size = new Size(32, 32) }.ProvideValue(null) as ImageSource;
            // The two visibilities exclude each other; any other Button member hides both button
            // sets.
            OkVisibility = button == Update.Button.Ok ? Visibility.Visible : Visibility.Collapsed;
            YesNoVisibility = button == Update.Button.YesNo ? Visibility.Visible : Visibility.Collapsed;
            // These must follow the assignments above; without them the view keeps showing the
            // previous message's texts and image.
            OnPropertyChanged("Top");
            OnPropertyChanged("Message");
            OnPropertyChanged("Bottom");
            OnPropertyChanged("SubText");
            OnPropertyChanged("Image");
            OnPropertyChanged("OkVisibility");
            OnPropertyChanged("YesNoVisibility");
        }
    }
}
