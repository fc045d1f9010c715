using System.Windows;
using EvroTra.XRechnung.WPF.Model.Additional;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;

namespace EvroTra.XRechnung.WPF.Views.Additional
{
    /// <summary>
    /// Interaktionslogik für CopyRule.xaml.
    /// </summary>
    public partial class CopyRule : ThemedWindow
    {
        /// <summary>
        /// Never null after construction once the view model has loaded the rule. Cancel leaves the
        /// rule as loaded rather than the text edited in the dialog.
        /// </summary>
        public string Result { get; private set; }
        private readonly ViewModelCopyRule vm = new();


        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="CopyRule"/>-Klasse.
        /// </summary>
        public CopyRule(string caption, string copyrule)
        {
            InitializeComponent();

            Helper.SetTheme(this);

            vm.SetCaption(caption);
            vm.SetViewModel(copyrule);
            // Read after SetViewModel, so Result holds the value as the view model stores it, not
            // the raw argument.
            Result = vm.CopyRule;
            DataContext = vm;
        }

        /// <summary>
        /// Methode, um einen bearbeiteten Datensatz zu übernehmen und das Fenster zu schließen.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Takes the text bound to CopyRule, which already holds every keystroke because the
            // binding updates on PropertyChanged.
            Result = vm.CopyRule;
            Close();
        }

        /// <summary>
        /// Methode, um das Fenster ohne Änderungen zu schließen.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Abbrechen_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
