/*
 * A small dialog that shows a contact entry's display name and records the user's answer in
 * result: true for OK, false for Cancel and null if the window is closed another way. The viewer
 * reads result after ShowDialog returns. It opens the stored document on true, shows a file dialog
 * on false and closes itself on null.
 */
using Microsoft.Win32;
using System.Windows;
using EvroTra.XRechnung.Viewer;
using DevExpress.Mvvm.UI;
using DevExpress.XtraEditors;
using Cobra.Common.Database.Interfaces;
using DevExpress.Xpo;
using Cobra.Common.DocumentManagement.Interfaces;
using Cobra.Common;
using EvroTra.XRechnung.Common.Handler;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using System.ComponentModel.Design;
using EvroTra.XRechnung.Viewer.Entities.Invoice;
using Cobra.Common.Database.Data;
using DevExpress.Xpf.Bars;
using EvroTra.XRechnung.Common;
using Forms = System.Windows.Forms;
using DevExpress.Xpf.Core;
using EvroTra.XRechnung.WPF.Model;

namespace EvroTra.XRechnung.WPF.Views
{
    /// <summary>
    /// Interaktionslogik für ViewerChoose.xaml
    /// </summary>
    public partial class ViewerChoose : ThemedWindow
    {
        /// <summary>
        /// Taken from the XAML DataContext; the constructor fails if it is not a
        /// ViewModelChooseViewer.
        /// </summary>
        private readonly ViewModelChooseViewer vm;
        /// <summary>
        /// Null until a button is pressed, so closing the window by other means leaves it null.
        /// </summary>
        public bool? result;
        /// <summary>
        /// The caption defaults to a German title about opening the viewer from a contact entry;
        /// displayContactEntry is passed through to the view model unchanged.
        /// </summary>
        public ViewerChoose(string displayContactEntry, string caption= "Viewer aus Kontakteintrag öffnen")
        {
            InitializeComponent();
            Helper.SetTheme(this);
            vm = DataContext as ViewModelChooseViewer;
            vm.SetCaption(caption);
            vm.SetData(displayContactEntry);
        }

        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            // Set before Close, so the value is in place when the caller's ShowDialog returns.
            result = true;
            Close();
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            result = false;
            Close();
        }
    }
}
