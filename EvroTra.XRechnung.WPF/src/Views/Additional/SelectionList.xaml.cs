using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.WPF.Model.Additional;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;

namespace EvroTra.XRechnung.WPF.Views.Additional
{
    /// <summary>
    /// Chooses the image of a node: a table for a node with children, a field for a leaf.
    /// </summary>
    internal class ProjectObjectImageSelector : TreeListNodeImageSelector
    {
        /// <summary>
        /// Index 0 is the image for nodes with children and index 1 the image for leaves. Select
        /// depends on this order. The list is static, so the images load once and are shared by
        /// every tree.
        /// </summary>
        private static List<ImageSource> NodeImages = new List<ImageSource>()
        {
            GetSvgImage("table"),
            GetSvgImage("table_selection_column")
        };
        /// <summary>
        /// imageName is a file name without extension under Resources in this assembly, rendered at
        /// 16×16.
        /// </summary>
        private static ImageSource GetSvgImage(string imageName)
        {
            return new SvgImageSourceExtension { Uri = new Uri(string.Format("pack://application:,,,/EvroTra.XRechnung.WPF;component/Resources/{0}.svg", imageName)), Size = new Size(16, 16) }.ProvideValue(null) as ImageSource;
        }

        /// <summary>
        /// Selects the specified row data.
        /// </summary>
        /// <param name="rowData">The row data.</param>
        /// <returns>das Bild für den Knoten</returns>
        public override ImageSource Select(TreeListRowData rowData)
        {
            // Rows that are not ProjectObject get the leaf image.
            if (rowData.Row is ProjectObject project)
            {
                return project.HasChildNodes ? NodeImages[0] : NodeImages[1];
            }

            return NodeImages[1];
        }
    }

    /// <summary>
    /// Interaktionslogik für SelectionList.xaml.
    /// </summary>
    public partial class SelectionList : ThemedWindow
    {
        /// <summary>
        /// The member name is passed to the view model as text, and the XAML trigger compares it
        /// with "Tree". Renaming Tree would keep the list template.
        /// </summary>
        public enum DisplayMode
        {
            Tree,
            List

        }
        
        /// <summary>
        /// Raised only on OK or on a double-click that yields a value, never on cancel. Subscribe
        /// before the dialog is shown.
        /// </summary>
        public event Action<string> ContentChanged;
        private readonly ViewModelSelectionList vm = new();

        /// <summary>
        /// Initialisiert eine neue Instanz der <see cref="SelectionList"/>-Klasse.
        /// </summary>
        public SelectionList(object list, string displayMember = null, string valueMember = null, DisplayMode displayMode = DisplayMode.List)
        {
            InitializeComponent();

            Helper.SetTheme(this);

            vm.SetCaption("Konfiguration");
            DataContext = vm;

            vm.DatensatzSource = list;
            vm.DisplayMember = displayMember;
            vm.ValueMember = valueMember;
            // Type selects the template: "Tree" shows the tree grid, and any other value shows the
            // list box.
            vm.Type = displayMode.ToString();
        }

        /// <summary>
        /// Methode, um ignoriere Konfigurations/Selectionsliste zu schließen.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Methode, um die gewählte Konfiguration/Selektionsliste zu übernehmen.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the double-click paths, OK also fires when nothing is selected, and
            // subscribers then receive null.
            ContentChanged?.Invoke(vm.Datensatz?.ToString());
            Close();
        }

        /// <summary>
        /// Methode, die bei einem schnellen Doppelklick in die Listbox aufgerufen wird.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void ListBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Datensatz must hold a string or null here, because the cast throws for any other
            // type. An empty selection keeps the dialog open.
            if (!string.IsNullOrEmpty((string)vm.Datensatz))
            {
                ContentChanged?.Invoke((string)vm.Datensatz);
                Close();
            }
        }


        /// <summary>
        /// Methode, die bei einem schnellen Doppelklick in das TreeListe aufgerufen wird.
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void treeListView_RowDoubleClick(object sender, RowDoubleClickEventArgs e)
        {
            if (sender is TreeListView view)
            {
                // The focused node is read instead of the event arguments. Nodes whose Value is
                // empty neither raise the event nor close the dialog.
                TreeListNode node = view.FocusedNode;
                if (node != null)
                {
                    if (node.Content is ProjectObject project)
                    {
                        if (!string.IsNullOrEmpty(project.Value))
                        {
                            ContentChanged?.Invoke(project.Value);
                            Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Methode bei wechselnder Auswahl
        /// </summary>
        /// <param name="sender">der das Ereignis auslösende Button</param>
        /// <param name="e">das Ereignis</param>
        private void GridControl_CurrentItemChanged(object sender, CurrentItemChangedEventArgs e)
        {
            // In tree mode the grid has no EditValue binding, so this handler is the only way a
            // selection reaches Datensatz, which Ok_Click reads.
            if (sender is GridControl grid)
            {
                if (grid.GetFocusedRow() is ProjectObject project)
                {
                    vm.Datensatz = project.Value;
                }
            }
        }
    }
}
