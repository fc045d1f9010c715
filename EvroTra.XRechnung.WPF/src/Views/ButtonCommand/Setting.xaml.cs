using System.Windows;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.WPF.Model;
using EvroTra.XRechnung.WPF.Model.ButtonCommand;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;

namespace EvroTra.XRechnung.WPF.Views.ButtonCommand
{
    /// <summary>
    /// Interaktionslogik für Setting.xaml.
    /// </summary>
    public partial class Setting : ThemedWindow
    {
        private readonly ViewModelButtonCommandSetting context;
        /// <summary>
        /// Stays null when the dialog is cancelled or closed, so callers can treat null as "no
        /// change".
        /// </summary>
        public string Result;

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="Setting"/>-Klasse.
        /// </summary>
        public Setting(string title, string formatId="", string billTable="")
        {
            InitializeComponent();

            Title = title;

            Helper.SetTheme(this);

            // formatId preselects the bound format. The empty default leaves the combo box without
            // a selection.
            context = new ViewModelButtonCommandSetting { Format = formatId, BillTable = billTable };
            DataContext = context;
        }

        /// <summary>
        /// Methode, die die Formatauswahl übernimmt oder das Fenster nicht schließt.
        /// </summary>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // With no format chosen, OK does nothing and the window stays open until a format is
            // picked or the dialog is cancelled.
            if (!string.IsNullOrEmpty(context.Format))
            {
                Result = context.Format;
                Close();
            }
        }

        /// <summary>
        /// Methode, um den Dialog zu beenden.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
