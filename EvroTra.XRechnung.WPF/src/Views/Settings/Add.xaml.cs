/*
 * Dialog window that collects two values from its view model and hands them back through Result
 * once OK is pressed. The check editor is shown only when a setting was passed to the constructor.
 */
using EvroTra.XRechnung.Common.Model;
using System.Collections.Generic;
using System.Windows;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Core;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaction logic for Add.xaml
    /// </summary>
    public partial class Add : ThemedWindow
    {
        /// <summary>
        /// Stays empty if the window is closed by Cancel or otherwise; after OK it holds the
        /// ButtonEdit value first and the CheckEdit value second.
        /// </summary>
        public List<object> Result { get; set; } = new List<object>();

        public Add(XRechnung_Setting select)
        {
            InitializeComponent();

            Title = "  " + Title?.Trim();
            // A null select hides the check editor, so its value is returned but never set by the
            // user.
            DataContext = new ViewModelAdd
            {
                CheckEditVisibility = select == null ? Visibility.Collapsed : Visibility.Visible
            };

            Helper.SetTheme(this);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            ViewModelAdd model = DataContext as ViewModelAdd;

            Result.Add(model.ButtonEdit);
            Result.Add(model.CheckEdit);

            Close();
        }

        /// <summary>
        /// Closes without touching Result, which callers can read as a cancel.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) => Close();
    }
}
