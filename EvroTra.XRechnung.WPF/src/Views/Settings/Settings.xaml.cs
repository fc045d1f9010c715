/*
 * A settings window for creating, editing, copying and deleting stored invoice formats.
 * ThemedWindow_Loaded loads the format list and makes a ViewModelSettings the DataContext, which
 * every handler below reads. Choosing a format loads its setting and resets the invoice-table
 * editor. That editor's change events then fill every dependent tab through SettingService. Save,
 * Save-and-close, New and closing the window each show a disclaimer, or a list of validation
 * errors, before calling SqlService.UpdateSetting, whose DialogResult decides whether to reload,
 * keep the edits or close. Per-tab badges count editors with validation errors and are recounted
 * after each change in a combo box or button editor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.WPF.Model;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Grid.LookUp;
using DevExpress.Xpo;
using UserControl = System.Windows.Controls.UserControl;
using ValidationResult = System.ComponentModel.DataAnnotations.ValidationResult;
using Window = System.Windows.Window;

namespace EvroTra.XRechnung.WPF.Views.Settings
{
    /// <summary>
    /// Interaktionslogik für Settings.xaml
    /// </summary>
    public partial class Settings : ThemedWindow
    {
        /// <summary>
        /// settingService fills editor item sources and compares settings; sqlService loads, writes
        /// and deletes the stored settings.
        /// </summary>
        private readonly SettingService settingService;
        private readonly SqlService sqlService;

        /// <summary>
        /// Legal disclaimer that Save, Save-and-close, New and closing show as a Yes/No question;
        /// saving goes ahead only on Yes.
        /// </summary>
        private string disclaimer { get; set; } = $"Ich bestätige hiermit, dass die Konfigurationen und Vorlagen in der E-Rechnung gemäß den geltenden gesetzlichen Vorschriften und Bestimmungen zur Rechnungserstellung eingerichtet wurden.{Environment.NewLine}Es liegt in der Verantwortung des Benutzers sicherzustellen, dass alle erstellten Rechnungen den aktuellen gesetzlichen Anforderungen entsprechen.{Environment.NewLine}Bei Unsicherheiten oder Fragen zu rechtlichen Anforderungen wird empfohlen, einen Steuerexperten oder Rechtsberater zu konsultieren.{Environment.NewLine}{Environment.NewLine}Bitte prüfen Sie vor der Übermittlung der mit dieser Software erstellten E-Rechnungen alle Angaben (Empfänger-IBAN, etc.) auf Richtigkeit und Vollständigkeit.{Environment.NewLine}Für etwaige unrichtige oder unvollständige Angaben haften wir nicht.";

        /// <summary>
        /// Appended only when PaymentMeans is "SEPADirectDebit"; its two leading newlines leave a
        /// blank line after the main disclaimer.
        /// </summary>
        private string disclaimerLSV { get; set; } = $"{Environment.NewLine}{Environment.NewLine}Soweit Sie eine SEPA-Lastschrift als Zahlungsart zur Begleichung der mit dieser Software erstellten E-Rechnungen anbieten, obliegt es Ihnen, die dazu erforderlichen Voraussetzungen (SEPA-Mandat, Gläubiger-ID, Mandatsreferenz, etc.) zu schaffen.{Environment.NewLine}Für etwaige durch die Nutzung der SEPA-Lastschrift-Funktion entstehende Nachteile, die ohne Schaffung dieser Voraussetzungen entstehen, haften wir nicht.";

        /// <summary>
        /// Closing sentence of the disclaimer prompt, always placed after a blank line.
        /// </summary>
        private string disclaimerEnd { get; set; } = "Ich habe das Vorgenannte zur Kenntnis genommen und stimme dem zu.";

        /// <summary>
        /// Ends the validation-error prompt and is the only text when switching formats with
        /// unsaved changes.
        /// </summary>
        private string saveText { get; set; } = "Möchten Sie Ihre Änderungen speichern?";

        public Settings()
        {
            InitializeComponent();
            // Adds two leading spaces to the trimmed title; a null title becomes just the two
            // spaces.
            Title = "  " + Title?.Trim();

            settingService = new SettingService();
            sqlService = new SqlService();
            sqlService.CreateContactType();
            Helper.SetTheme(this);
            // Each dependent refresh listens to both EditValueChanged and ItemsSourceChanged, so
            // it also runs when the item list is replaced (Format_EditValueChanged does this for
            // Rechnung). The handlers take object e so that one method fits both event signatures.
            Allgemein.Rechnung.EditValueChanged += Rechnung_EditValueChanged;
            Allgemein.Rechnung.ItemsSourceChanged += Rechnung_EditValueChanged;
            Käufer.XRechnung_FK.EditValueChanged += XRechnung_FK_EditValueChanged;
            Käufer.XRechnung_FK.ItemsSourceChanged += XRechnung_FK_EditValueChanged;
            Position.Tabelle.EditValueChanged += Position_EditValueChanged;
            Position.Tabelle.ItemsSourceChanged += Position_EditValueChanged;
            Abschlag.Tabelle.EditValueChanged += Abschlag_EditValueChanged;
            Abschlag.Tabelle.ItemsSourceChanged += Abschlag_EditValueChanged;
            // Rechnung's EditValueChanged now has two handlers: the dependent-tab refresh and the
            // contact-note placeholder.
            Allgemein.Rechnungsnummer.EditValueChanged += ContactNoteNullText;
            Allgemein.Rechnung.EditValueChanged += ContactNoteNullText;

            // These editors get their choices once, and those choices do not depend on the chosen
            // invoice table.
            settingService.SetEmpfänger(Käufer.Name2, Käufer.Straße2, Käufer.PLZ2, Käufer.Ort2, Käufer.Land2, Käufer.E_Mail2, Käufer.Telefonnummer2, Käufer.XRechnung, Käufer.Leitweg_ID, Käufer.UstIdNr2, Käufer.Handelsregisternummer, Käufer.Debitorennummer);
            settingService.SetCountry(Verkäufer.Land1);
            settingService.SetZahlungsdaten(Zahlungsdaten.Zahlungsart, Zahlungsdaten.Währung, Zahlungsdaten.IBAN2);
            settingService.SetKontakteintrag(Kontakteintrag.Art, Kontakteintrag.Gruppe);

            // The data-protection tab is filled only when PbdService reports it active; otherwise
            // it is hidden entirely.
            if (new PbdService().PbdActive)
            {
                settingService.SetPbd(Datenschutz.Reason, Datenschutz.Target, Datenschutz.Country);
            }
            else
            {
                Pbd.Visibility = Visibility.Collapsed;
            }

            // Needs the controls created by InitializeComponent, because it searches their logical
            // children.
            AddErrorCounts(this);

            ZUGFeRDVersion.Text = EvroTra.XRechnung.Common.Handler.Helper.GetZUGFeRDVersion();
        }

        /// <summary>
        /// Sets the placeholder of the contact note to "&lt;Name&gt; {&lt;table&gt;.&lt;field&gt;}"
        /// using display names. Example: Name "Standard", table display "Rechnungen", field display
        /// "Nr" gives "Standard {Rechnungen.Nr}". An unknown table or field leaves its part empty,
        /// e.g. "Standard {.}". It clears the placeholder when either the table or the number field
        /// is unset.
        /// </summary>
        private void ContactNoteNullText(object sender, EditValueChangedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSettings;
            if (!string.IsNullOrEmpty(viewModel.Setting?.InvoiceTable) &&
                !string.IsNullOrEmpty(viewModel.Setting?.InvoiceNo))
            {
                var tableInfo = settingService.GetTableInfo(viewModel.Setting.InvoiceTable);
                var fieldInfo = settingService.GetFieldInfo(tableInfo, viewModel.Setting.InvoiceNo);
                Kontakteintrag.Bemerkung.NullText = viewModel.Setting.Name + " {" + tableInfo?.DisplayName + "." + fieldInfo?.DisplayName + "}";
            }
            else
            {
                Kontakteintrag.Bemerkung.NullText = null;
            }
        }

        /// <summary>
        /// Wires badge counting for seven tabs; Kontakteintrag, Filter and Datenschutz get no
        /// handlers and have no badge.
        /// </summary>
        private void AddErrorCounts(Settings settings)
        {
            EventChange(Allgemein);
            EventChange(Dokument);
            EventChange(Verkäufer);
            EventChange(Käufer);
            EventChange(Position);
            EventChange(Abschlag);
            EventChange(Zahlungsdaten);
        }

        /// <summary>
        /// Collects all combo boxes, button editors and lookup editors in a tab and subscribes
        /// CountBadge to them.
        /// </summary>
        private void EventChange(UserControl tab)
        {
            var cbxs = Helper.FindLogicalChildren<ComboBoxEdit>(tab);
            var buttonEdits = Helper.FindLogicalChildren<ButtonEdit>(tab);
            var lookUpEdits = Helper.FindLogicalChildren<LookUpEdit>(tab);
            var elements = cbxs.Concat(buttonEdits).Concat(lookUpEdits);
            // Distinct keeps a control returned by more than one query from getting the handler
            // twice. Combo boxes are matched first, so they also react to item-source changes. Any
            // other control matching ButtonEdit reacts only to value changes.
            foreach (var element in elements.Distinct())
            {
                switch (element)
                {
                    case ComboBoxEdit comboBoxEdit:
                        comboBoxEdit.ItemsSourceChanged += CountBadge;
                        comboBoxEdit.EditValueChanged += CountBadge;
                        break;
                    case ButtonEdit buttonEdit:
                        buttonEdit.EditValueChanged += CountBadge;
                        break;
                }
            }
        }

        /// <summary>
        /// Counts editors in one tab whose WPF Validation.HasError is set and shows that number on
        /// the tab's badge. Example: two faulty combo boxes and one faulty button editor give "3".
        /// A count of 0 hides the badge.
        /// </summary>
        private void Count(UserControl control, Badge badge)
        {
            var count = 0;

            var cbxs = Helper.FindLogicalChildren<ComboBoxEdit>(control);
            var buttonEdits = Helper.FindLogicalChildren<ButtonEdit>(control);
            var lookUpEdits = Helper.FindLogicalChildren<LookUpEdit>(control);
            var elements = cbxs.Concat(buttonEdits).Concat(lookUpEdits);
            foreach (var element in elements.Distinct())
            {
                switch (element)
                {
                    case ComboBoxEdit comboBoxEdit:
                        count += Validation.GetHasError(comboBoxEdit) ? 1 : 0;
                        break;
                    case ButtonEdit buttonEdit:
                        count += Validation.GetHasError(buttonEdit) ? 1 : 0;
                        break;
                }
            }

            if (count > 0)
            {
                badge.Visibility = Visibility.Visible;
                badge.Content = count.ToString();
            }
            else
            {
                badge.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Recounts every tab whatever the sender, so each badge shows the current state after any
        /// change.
        /// </summary>
        private void CountBadge(
            object sender, 
            object e)
        {
            Count(Allgemein, BadgeRechnung);
            Count(Dokument, BadgeDokument);
            Count(Verkäufer, BadgeVerkäufer);
            Count(Käufer, BadgeKäufer);
            Count(Position, BadgePosition);
            Count(Abschlag, BadgeAbschlag);
            Count(Zahlungsdaten, BadgeZahlungsdaten);
        }

        private void ThemedWindow_Loaded(
            object sender, 
            RoutedEventArgs e)
        {
            // If the last used format is no longer in the list, editValue stays null and no format
            // is preselected.
            var formate = sqlService.GetFormate("");
            var lastFormat = settingService.GetLastUserFormat();
            var editValue = formate.FirstOrDefault(f => f.Value == lastFormat)?.Value;
            // Every other handler casts DataContext to ViewModelSettings, so this assignment is
            // what they depend on.
            DataContext = new ViewModelSettings { Formate = formate, EditValue = editValue };
        }

        private void Format_EditValueChanged(
            object sender, 
            EditValueChangedEventArgs e)
        {
            // Reacts only when the combo box holds a string value, i.e. a format ID.
            if (sender is ComboBoxEdit cbx && cbx.EditValue is string editValue)
            {
                var viewModel = DataContext as ViewModelSettings;
                // A differing value means the user switched formats. The stored copy of the
                // previous format is compared with the in-memory edits before those edits are
                // replaced.
                if (viewModel.EditValue != editValue)
                {
                    var storedSetting = sqlService.GetSetting(viewModel.EditValue);
                    if (viewModel.Setting != null && !settingService.IsSame(storedSetting, viewModel.Setting))
                    {
                        DialogResult result = MessageBoxHandler.ShowYesNo(saveText, "E-Rechnung");
                        if (result == System.Windows.Forms.DialogResult.Yes)
                        {
                            DialogResult saveResult = sqlService.UpdateSetting(viewModel.Setting);
                            // No from UpdateSetting keeps the edits: the selection goes back to
                            // the current setting's ID and the method returns before the other
                            // format is loaded.
                            if (saveResult == System.Windows.Forms.DialogResult.No)
                            {
                                viewModel.EditValue = viewModel.Setting.ID.ToString();
                                viewModel.Setting = viewModel.Setting;
                                return;
                            }
                        }
                    }
                }

                // Loads the chosen format, returns to the first tab and replaces the invoice-table
                // choices. That replacement raises ItemsSourceChanged, which refreshes all
                // dependent tabs through Rechnung_EditValueChanged.
                viewModel.Setting = sqlService.GetSetting(editValue);
                TabControl.SelectedIndex = 0;
                Allgemein.Rechnung.ItemsSource = settingService.GetTableItemSource(SettingService.Table.Rechnung, null);
            }
        }

        private void Cancel_Click(
            object sender, 
            RoutedEventArgs e)
        {
            Close();
        }

        private void Save_Click(
            object sender, 
            RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSettings;
            // Without a selected format there is nothing to save.
            if (viewModel.Setting != null)
            {
                DialogResult result = System.Windows.Forms.DialogResult.Yes;
                // An invalid setting can still be saved. The warning lists each error message, and
                // Yes saves anyway; a valid setting gets the disclaimer instead.
                if (!EvroTra.XRechnung.Common.Handler.Helper.IsModelValid(viewModel.Setting, out List<ValidationResult> invalidFields))
                {
                    var message = $"Es sind noch nicht alle erforderlichen Felder korrekt ausgefüllt.{Environment.NewLine}{Environment.NewLine}" +
                                  $"{string.Join(Environment.NewLine, invalidFields.Select(s => s.ErrorMessage))}{Environment.NewLine}{Environment.NewLine}{saveText}";
                    result = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
                }
                else
                {
                    var lsv = viewModel.Setting.PaymentMeans == "SEPADirectDebit";
                    // For other payment means the conditional yields null, which string
                    // concatenation treats as empty.
                    var message = disclaimer + (lsv ? disclaimerLSV : null) + Environment.NewLine + Environment.NewLine + disclaimerEnd;
                    result = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
                }

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // Yes from UpdateSetting means the stored version is reloaded over the edits.
                    // OK and No leave the in-memory setting as it is.
                    if (sqlService.UpdateSetting(viewModel.Setting) == System.Windows.Forms.DialogResult.Yes)
                    {
                        viewModel.Setting = sqlService.GetSetting(viewModel.EditValue);
                    }
                }
            }
        }

        private void SaveAndClose_Click(
            object sender, 
            RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSettings;
            if (viewModel.Setting != null)
            {
                // The Yes default is overwritten in both branches below; it only makes the
                // variable definitely assigned.
                DialogResult result = System.Windows.Forms.DialogResult.Yes;
                if (!EvroTra.XRechnung.Common.Handler.Helper.IsModelValid(viewModel.Setting, out List<ValidationResult> invalidFields))
                {
                    var message = $"Es sind noch nicht alle erforderlichen Felder korrekt ausgefüllt.{Environment.NewLine}{Environment.NewLine}" +
                                  $"{string.Join(Environment.NewLine, invalidFields.Select(s => s.ErrorMessage))}{Environment.NewLine}{Environment.NewLine}{saveText}";
                    result = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
                }
                else
                {
                    var lsv = viewModel.Setting.PaymentMeans == "SEPADirectDebit";
                    var message = disclaimer + (lsv ? disclaimerLSV : null) + Environment.NewLine + Environment.NewLine + disclaimerEnd;
                    result = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
                }

                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // UpdateSetting returns OK when saved, and only then the window closes. After a
                    // concurrent edit it stays open: Yes discards the changes (reloaded), No keeps them.
                    DialogResult saveResult = sqlService.UpdateSetting(viewModel.Setting);
                    if (saveResult == System.Windows.Forms.DialogResult.Yes)
                    {
                        viewModel.Setting = sqlService.GetSetting(viewModel.EditValue);
                    }
                    else if (saveResult == System.Windows.Forms.DialogResult.OK)
                    {
                        Close();
                    }
                }
            }
        }

        private void New_Click(
            object sender, 
            RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSettings;
            if (viewModel.Setting != null)
            {
                // With unsaved changes the disclaimer is shown directly, with no validation step.
                // No from UpdateSetting restores the current selection and aborts creating a new
                // format.
                var storedSetting = sqlService.GetSetting(viewModel.EditValue);
                if (!settingService.IsSame(storedSetting, viewModel.Setting))
                {
                    var lsv = viewModel.Setting.PaymentMeans == "SEPADirectDebit";
                    var message = disclaimer + (lsv ? disclaimerLSV : null) + Environment.NewLine + Environment.NewLine + disclaimerEnd;
                    DialogResult result = MessageBoxHandler.ShowYesNo(message, "E-Rechnung");
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        DialogResult saveResult = sqlService.UpdateSetting(viewModel.Setting);
                        if (saveResult == System.Windows.Forms.DialogResult.No)
                        {
                            viewModel.EditValue = viewModel.Setting.ID.ToString();
                            return;
                        }
                    }
                }
            }

            // The Add dialog receives the current setting, which may be null. A two-item result
            // holds the new name at [0] and a copy flag at [1]; any other count means nothing is
            // created.
            var add = new Add(viewModel.Setting);
            add.ShowDialog();
            if (add.Result.Count == 2)
            {
                var newSetting = new XRechnung_Setting();
                // When the copy flag is set, the new format starts as a clone of the current one;
                // otherwise it starts empty.
                if ((bool)add.Result[1])
                {
                    newSetting = viewModel.Setting.Clone();
                }

                newSetting.Name = (string)add.Result[0];
                // Only after a successful save is the format list reloaded, before its new ID is
                // selected, so the combo box can find that ID. The new object then becomes the
                // current setting without reloading.
                if (sqlService.UpdateSetting(newSetting) == System.Windows.Forms.DialogResult.OK)
                {
                    viewModel.Formate = sqlService.GetFormate("");
                    viewModel.EditValue = newSetting.ID.ToString();
                    viewModel.Setting = newSetting;
                }
            }
        }

        /// <summary>
        /// The chosen invoice table drives every dependent editor. Position and Abschlag table
        /// choices, general field mappings, payment texts, document fields, the contact tree and
        /// the invoice filter are all refilled from it.
        /// </summary>
        private void Rechnung_EditValueChanged(
            object sender, 
            object e)
        {
            Position.Tabelle.ItemsSource = settingService.GetTableItemSource(SettingService.Table.Position, Allgemein.Rechnung.EditValue?.ToString());
            settingService.SetAllgemein(Allgemein.Rechnung.EditValue?.ToString(),
                Käufer.XRechnung_FK, Allgemein.Rechnungsnummer, Allgemein.Rechnungsdatum, Allgemein.Fälligkeitsdatum, Allgemein.Lieferdatum,
                Allgemein.Projektkennung, Allgemein.Vertragsnummer, Allgemein.Bestellnummer, Allgemein.Bemerkung, Käufer.Rechnungsempfänger, Allgemein.Von, Allgemein.Bis, Allgemein.E_Mail);
            settingService.SetZahlungsdaten2(Allgemein.Rechnung.EditValue?.ToString(), Zahlungsdaten.Verwendungszweck, Zahlungsdaten.Zahlungsbedingungen, Zahlungsdaten.Vorauszahlung);
            settingService.SetDokument(Allgemein.Rechnung.EditValue?.ToString(),
                Dokument.DocRef, Dokument.Dokumentdatum, Dokument.IssuerAssignedID, Dokument.FormattedIssueDateTime, Dokument.Attachment, Dokument.AttachmentDescription);
            // The optional document sections are only collapsed here and are never made visible
            // again in this class.
            if (!EvroTra.XRechnung.Common.Handler.Helper.IsInvoiceReferencedDocument())
            {
                Dokument.Optional.Visibility = Visibility.Collapsed;
            }
            if (!EvroTra.XRechnung.Common.Handler.Helper.IsAttachment())
            {
                Dokument.Anhang.Visibility = Visibility.Collapsed;
            }
            Kontakteintrag.TreeView.ItemsSource = settingService.ContactsEntrySource(Allgemein.Rechnung.EditValue?.ToString());
            settingService.SetFilterRechnung(Allgemein.Rechnung.EditValue?.ToString(), Filter.FilterRechnung);
            // The allowance table takes its choices from the same Position source as the line
            // table.
            Abschlag.Tabelle.ItemsSource = settingService.GetTableItemSource(SettingService.Table.Position, Allgemein.Rechnung.EditValue?.ToString());
        }

        /// <summary>
        /// Contact-person and mandate-reference choices depend on both the invoice table and the
        /// buyer foreign-key field, so either change refills them.
        /// </summary>
        private void XRechnung_FK_EditValueChanged(
            object sender, 
            object e)
        {
            settingService.SetAnsprechpartner2(Allgemein.Rechnung.EditValue?.ToString(), Käufer.XRechnung_FK.EditValue?.ToString(), Käufer.Ansprechpartner2);
            settingService.SetMandateReference(Allgemein.Rechnung.EditValue?.ToString(), Käufer.XRechnung_FK.EditValue?.ToString(), Zahlungsdaten.MandateReference);
        }

        /// <summary>
        /// Refills every line-item field editor for the chosen line table within the current
        /// invoice table; it runs again when the invoice table's choices change.
        /// </summary>
        private void Position_EditValueChanged(
            object sender, 
            object e)
        {
            settingService.SetPosition(Position.Tabelle.EditValue?.ToString(), Allgemein.Rechnung.EditValue?.ToString(), Position.XPosition_FK, Position.Artikel_Nr,
                Position.Bezeichnung, Position.Detailbeschreibung, Position.Menge, Position.Einzelpreis, Position.USt, Position.Betrag,
                Position.Nachlassgrund, Position.Nachlassprozent, Position.OrderBy, Position.Sorting, Position.LineRC, Position.LineBuchungsreferenz);
        }

        /// <summary>
        /// Refills the allowance/charge field editors for the chosen table within the current
        /// invoice table.
        /// </summary>
        private void Abschlag_EditValueChanged(
            object sender, 
            object e)
        {
            settingService.SetAbschlag(Abschlag.Tabelle.EditValue?.ToString(), Allgemein.Rechnung.EditValue?.ToString(), Abschlag.OrderBy, Abschlag.Sorting, Abschlag.FK, Abschlag.Grund,
                Abschlag.Prozent, Abschlag.Basisbetrag, Abschlag.USt, Abschlag.Betrag, Abschlag.ChargeIsDiscount, Abschlag.RC);
        }

        private void Delete_Click(
            object sender, 
            RoutedEventArgs e)
        {
            var viewModel = DataContext as ViewModelSettings;
            if (viewModel.Setting != null)
            {
                DialogResult result = MessageBoxHandler.ShowYesNo("Möchten Sie dieses Format löschen?", "E-Rechnung");
                if (result == System.Windows.Forms.DialogResult.Yes)
                {
                    // After deleting, the list is reloaded and the selection cleared. With
                    // EditValue null, closing the window then stores no last format.
                    sqlService.DeleteSetting(viewModel.Setting);
                    viewModel.Formate = sqlService.GetFormate("");
                    viewModel.EditValue = null;
                    viewModel.Setting = null;
                    MessageBoxHandler.Show("Das Format wurde gelöscht", "E-Rechnung");
                }
            }
        }

        private void ThemedWindow_Closing(
            object sender, 
            CancelEventArgs e)
        {
            // Moving focus to the Save button first lets an editor that updates its binding on
            // lost focus write its value before the comparison below.
            Save.Focus();
            var viewModel = DataContext as ViewModelSettings;
            // The last used format and the window size are stored only while a format is selected.
            if (viewModel.EditValue != null)
            {
                settingService.SetLastUserFormat(viewModel.EditValue);
                EvroTra.XRechnung.Common.Handler.Helper.SaveUserWindowSize(this);
            }

            if (viewModel.Setting != null)
            {
                // Compares with the database by the setting's own ID rather than by the combo box
                // value.
                var storedSetting = sqlService.GetSetting(viewModel.Setting.ID.ToString());
                if (!settingService.IsSame(storedSetting, viewModel.Setting))
                {
                    var lsv = viewModel.Setting.PaymentMeans == "SEPADirectDebit";
                    var message = disclaimer + (lsv ? disclaimerLSV : null) + Environment.NewLine + Environment.NewLine + disclaimerEnd;
                    DialogResult result = MessageBoxHandler.WarningShowYesNo(message, "E-Rechnung");
                    if (result == System.Windows.Forms.DialogResult.Yes)
                    {
                        DialogResult saveResult = sqlService.UpdateSetting(viewModel.Setting);
                        if (saveResult == System.Windows.Forms.DialogResult.No)
                        {
                            // Closing is cancelled only when UpdateSetting returns No. Answering
                            // No to the disclaimer closes without saving, and Yes or OK from the
                            // save also lets the window close.
                            e.Cancel = true;
                        }
                    }
                }
            }
        }
    }
}
