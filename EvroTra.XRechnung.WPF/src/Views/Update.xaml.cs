/*
 * A message dialog with a checkbox. The constructor gives the texts, image and button layout to
 * the view model from the XAML DataContext. It sizes the rich edit control to 30% of the primary
 * screen height and shows the message with some parenthesized links removed. Each button handler
 * sets DialogResult, copies the checkbox state to IsChecked and closes. The "Ja" handler also
 * opens a web page.
 */
using System.Diagnostics;
using System.Windows;
using EvroTra.XRechnung.WPF.Model;
using DialogResult = System.Windows.Forms.DialogResult;
using DevExpress.Xpf.Core;
using System.Windows.Controls;
using System.Text.RegularExpressions;

namespace EvroTra.XRechnung.WPF.Views
{
    /// <summary>
    /// Interaktionslogik für Update.xaml
    /// </summary>
    public partial class Update : ThemedWindow
    {
        private readonly ViewModelUpdate vm;
        public bool IsChecked { get; private set; }

        public enum Image
        {
            none,
            ok,
            error,
            earth2,
            arrow_circle2,
            info
        }
        public enum Button
        {
            Ok,
            YesNo
        }
        public Update(string header, string message1,string patch,string message2,string checkBoxText, bool isChecked, Image image =Image.ok, Button button= Button.Ok)
        {
            InitializeComponent();
            Helper.SetTheme(this);
            // The view model is created by the XAML; if the DataContext is of another type, vm is
            // null and the next line throws.
            vm = DataContext as ViewModelUpdate;
            vm.SetCaption(header);
            vm.SetViewModel(message1, patch, message2,checkBoxText, isChecked, image, button);
            // Example: on a 1080-pixel-high primary screen, the control is 324 pixels high.
            richEditControl.Height = (int)((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height) * 0.3);
            // Removes each parenthesized group whose text starts with one fixed portal URL,
            // parentheses included; a null message is shown as empty text.
            richEditControl.Text = Regex.Replace(vm.Message ?? "",  @"\((https://www\.partner-portal\.example[^\)]*)\)", "");
        }
        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // All three buttons return true, so callers tell the cases apart only through
            // IsChecked and their own button layout.
            DialogResult = true;
            IsChecked = vm.IsChecked;
            Close();
        }
        private void Ja_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            IsChecked = vm.IsChecked;
            Process.Start("https://www.vendor.example/e-rechnung");
            Close();
        }
        private void Nein_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            IsChecked = vm.IsChecked;
            Close();
        }
    }
}
