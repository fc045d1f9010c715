/*
 * Edits a contact entry whose DataContext is an XRechnung_Setting. Double-clicking a tree node or
 * pressing the button inserts the selected ProjectObject's Value into the Bemerkung editor at the
 * caret. Another button opens a modal Setting dialog and writes its result back to ContactFields;
 * that button is collapsed in TEST runs.
 */
using Cobra.Common;

using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.WPF.Views.Additional;

using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.TreeList;

using System.Windows;
using System.Windows.Controls;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaction logic for Kontakteintrag.xaml
    /// </summary>
    public partial class Kontakteintrag : UserControl
    {
        public Kontakteintrag()
        {
            InitializeComponent();
            if (CobraMain.CobraSystemInfo.AppType == Cobra.Common.SystemInfo.AppType.TEST)
                AdditionalFields.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Inserts text at the caret and puts the caret just after it: inserting "abc" at position
        /// 3 leaves it at 6 with no selection. When no item is selected, text is null, Insert
        /// throws, and the empty catch leaves the editor unchanged.
        /// </summary>
        private void AddField(TextEdit myTextEdit, string text)
        {
            try
            {
                var pos = myTextEdit.SelectionStart;
                myTextEdit.Text = myTextEdit.Text.Insert(pos, text);
                myTextEdit.SelectionStart = pos + text.Length;
                myTextEdit.SelectionLength = 0;
            }
            catch { }

        }

        private void TreeView_NodeDoubleClick(object sender, NodeDoubleClickEventArgs e)
        {
            if (sender is DevExpress.Xpf.Grid.TreeViewControl tv)
            {
                var data = tv.SelectedItem as ProjectObject;
                AddField(Bemerkung, data?.Value);
            }
        }

        private void DockLayout_ShowingDockHints(object sender, DevExpress.Xpf.Docking.Base.ShowingDockHintsEventArgs e)
        {
            // Hides every dock hint so dragged panels show no docking targets.
            e.HideAll();
        }

        private void SimpleButton_Click(object sender, RoutedEventArgs e)
        {
            var data = TreeView.SelectedItem as ProjectObject;
            AddField(Bemerkung, data?.Value);
        }

        private void AdditionalFields_Click(object sender, RoutedEventArgs e)
        {
            var setting = DataContext as XRechnung_Setting;
            Setting dialog = new Setting(setting.ContactFields, setting.InvoiceTable);
            dialog.ShowDialog();
            setting.ContactFields = dialog.result;
        }
    }
}
