/*
 * A window that converts an XRechnung or ZUGFeRD invoice into a temporary PDF and shows it. On
 * load, when the data source is the contacts table, ChooseFile offers the current contact's stored
 * document through ViewerChoose. Otherwise, or when the user declines, a file dialog picks an .xml
 * or .pdf file. Every path passes a file to the invoice Writer, which writes a PDF to a temp file.
 * That file becomes the DocumentSource of a new PdfViewModel set as DataContext. For stored .eml
 * or .msg documents, the attachments are tried first and the document itself is the fallback.
 */
using System;
using Microsoft.Win32;
using System.Windows;
using EvroTra.XRechnung.Viewer;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using DevExpress.XtraEditors;
using System.ComponentModel;
using System.IO;
using Cobra.Common.Database.Interfaces;
using DevExpress.Xpo;
using Cobra.Common.DocumentManagement.Interfaces;
using Cobra.Common;
using System.Collections.Generic;
using EvroTra.XRechnung.Common.Handler;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;
using System.ComponentModel.Design;
using EvroTra.XRechnung.Viewer.Entities.Invoice;
using Cobra.Common.Database.Data;
using DevExpress.Xpf.Bars;
using Forms = System.Windows.Forms;
using DevExpress.Xpf.Core;
using EvroTra.XRechnung.WPF.Model;
using EvroTra.XRechnung.Common;

namespace EvroTra.XRechnung.WPF.Views
{
    public partial class Viewer : ThemedWindow
    {
        private readonly ICobraDataSource CobraDataSource;
        /// <summary>
        /// Set only by the FileOk handler and never cleared, so a path chosen once stays set for
        /// later calls of ChooseFile.
        /// </summary>
        private string selectedFile = "";
        public Viewer(ICobraDataSource dataSourceInfo)
        {
            DevExpress.Xpf.Grid.DataControlBase.AllowInfiniteGridSize = true;
            CobraDataSource = dataSourceInfo;
            InitializeComponent();
            Helper.SetTheme(this);
        }
        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The stored-document offer appears only when the table name is exactly "CONTACTS";
            // the toolbar button always goes straight to the file dialog.
            ChooseFile(CobraDataSource.TableName == "CONTACTS");
        }
        private void OpenFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            Forms.OpenFileDialog dialog = sender as Forms.OpenFileDialog;
            if (dialog != null)
            {
                selectedFile = dialog.FileName;
            }
        }
        private void BarButtonItem_ItemClick(object sender, ItemClickEventArgs e)
        {
            ChooseFile();
        }
        private void ChooseFile(bool contacts = false)
        {
            // Stays true when RecordId is not an int or DOCUMENTREF1 is not a string, so those
            // cases fall through to the file dialog.
            bool chooseFile = true;
            if(contacts)
            {
                if (CobraDataSource.RecordId is int id)
                {
                    var record = EvroTra.XRechnung.Common.Handler.Helper.GetRecord("CONTACTS", id);
                    if(record.GetMemberValue("DOCUMENTREF1") is string documentRef)
                    {
                        var displayName = record.GetDisplayNameForScope (Cobra.Common.Database.BusinessObjects.Schema.DisplayFormatScope.Form);
                        var viewerChoose = new ViewerChoose(displayName);
                        viewerChoose.ShowDialog();
                        // result is three-way: true opens the stored document, false goes to the
                        // file dialog, and null (window closed without a button) closes the
                        // viewer.
                        if(viewerChoose.result == true)
                        {
                            chooseFile = false;
                            var docManagement = CobraMain.Container.ResolveType<IDmsController>();
                            var fullFilename = docManagement.GetDocumentFileName(documentRef);
                            // Lower-casing first means ".EML" or ".MSG" also match; for any other
                            // extension the attachment list stays empty and only the fallback
                            // below runs.
                            var ext = System.IO.Path.GetExtension(fullFilename).ToLower();
                            var attachments = new List<string>();
                            if (ext.Contains(".eml"))
                            {
                                attachments.AddRange(EmlHandler.GetAttachments(fullFilename));
                            }
                            else if (ext.Contains(".msg"))
                            {
                                attachments.AddRange(MsgHandler.GetAttachments(fullFilename));
                            }
                            var ok = false;
                            // The first attachment that renders wins; failures are swallowed
                            // because non-invoice attachments are expected to fail. The temp file
                            // for the PDF is made only once the file has been read as an invoice.
                            foreach (var attachment in attachments)
                            {
                                try
                                {
                                    EvroTra.XRechnung.Viewer.Entities.Invoice.Writer writer = new EvroTra.XRechnung.Viewer.Entities.Invoice.Writer(attachment);
                                    var filename = System.IO.Path.GetTempFileName();
                                    writer.Write(filename);
                                    // A new view model is assigned each time, so the shown
                                    // document switches to the new temp PDF.
                                    DataContext = new PdfViewModel { DocumentSource = filename };
                                    ok = true;
                                    break;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            // The attachments are temp files of their own and are no longer needed.
                            attachments.ForEach(System.IO.File.Delete);
                            // Reached when no attachment rendered, including when the document had
                            // no attachments, for example a directly stored XML or PDF invoice.
                            if(!ok)
                            {
                                try
                                {
                                    EvroTra.XRechnung.Viewer.Entities.Invoice.Writer writer = new EvroTra.XRechnung.Viewer.Entities.Invoice.Writer(fullFilename);
                                    var filename = System.IO.Path.GetTempFileName();
                                    writer.Write(filename);
                                    DataContext = new PdfViewModel { DocumentSource = filename };
                                }
                                catch (Exception ex)
                                {
                                    // A failure is logged and shown, and the window stays open
                                    // without a rendered document from this path.
                                    CobraMain.Logger.Error($"E-Rechung | {ex.Message}");
                                    XtraMessageBox.Show($"{ex.Message}", "Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                        }
                        else if(viewerChoose.result == false)
                        {
                            // Falls through to the file dialog below.
                            chooseFile = true;
                        }
                        else
                        {
                            chooseFile = false;
                            // Closes the viewer from within its own Loaded handler when the choice
                            // dialog was dismissed.
                            Close();
                        }
                    }
                }
            }

            if (chooseFile)
            {
                // One filter entry covers both extensions, so XML and PDF files are listed
                // together.
                OpenFileDialogService service = new OpenFileDialogService
                {
                    Filter = $"XRechnung (*.xml), ZUGFeRD (*.pdf)|*.xml;*.pdf"
                };
                service.FileOk += OpenFileDialog_FileOk;
                // ShowDialog returns true only after a file is accepted, by which point FileOk has
                // already stored the path in selectedFile.
                if (service.ShowDialog())
                {
                    try
                    {
                        EvroTra.XRechnung.Viewer.Entities.Invoice.Writer writer = new EvroTra.XRechnung.Viewer.Entities.Invoice.Writer(selectedFile);
                        var filename = System.IO.Path.GetTempFileName();
                        writer.Write(filename);
                        DataContext = new PdfViewModel { DocumentSource = filename};
                    }
                    catch (Exception ex)
                    {
                        CobraMain.Logger.Error($"E-Rechung | {ex.Message}");
                        XtraMessageBox.Show($"{ex.Message}", "Viewer", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
                // Example: cancelling the first dialog leaves selectedFile empty and closes the
                // window. Cancelling a later dialog keeps the earlier path, so the window stays
                // open.
                if (string.IsNullOrEmpty(selectedFile))
                {
                    Close();
                }
            }
        }

        private void pdf_DocumentChanged(object sender, RoutedEventArgs e)
        {
            // Resets the zoom to fit on every document change, including each newly loaded temp
            // PDF.
            pdf.ZoomMode = DevExpress.Xpf.DocumentViewer.ZoomMode.FitToVisible;
        }
    }
}
