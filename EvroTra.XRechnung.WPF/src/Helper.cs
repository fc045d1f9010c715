/*
 * Shared WPF helpers: a recursive logical-tree search, common window setup, tooltip text shown as
 * an info box, and five popup-opening handlers for DevExpress combo boxes. Each handler collects
 * the column names already assigned to one group of fields in an XRechnung_Setting. It then
 * filters the combo's "Value" column so that those names are hidden, while the combo's own current
 * choice stays visible. The handlers read the setting only and change nothing but the combo's
 * FilterCriteria.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Data.Filtering;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Editors;
using EvroTra.XRechnung.Common.Handler;
using System.Windows.Documents;

namespace EvroTra.XRechnung.WPF {
    internal class Helper {
        /// <summary>
        /// Searches the tree depth-first and lazily. A child that matches T is yielded but not
        /// searched further, so T elements nested inside a match are not returned.
        /// Non-DependencyObject children such as plain strings are skipped. A null root yields
        /// nothing.
        /// </summary>
        internal static IEnumerable<T> FindLogicalChildren<T>(DependencyObject depObj) where T : DependencyObject {
            if (depObj == null)
                yield break;

            foreach (object child in LogicalTreeHelper.GetChildren(depObj)) {
                if (child is T tChild)
                    yield return tChild;

                else if (child is DependencyObject depChild) {
                    foreach (T childOfChild in FindLogicalChildren<T>(depChild))
                        yield return childOfChild;
                }
            }
        }

        /// <summary>
        /// Applies the Win11Light theme, restores the saved window size and sets the version
        /// through the common helper.
        /// </summary>
        internal static void SetTheme(ThemedWindow wpf) {
            ThemeManager.SetThemeName(wpf, "Win11Light");
            Common.Handler.Helper.SetUserWindowSize(wpf);
            Common.Handler.Helper.SetVersion();
            // UseNativeWindow and RoundCorners are set on the ThemedWindow type, not on wpf, so
            // under a debugger they apply to themed windows in general.
            if (Debugger.IsAttached) {
                ThemedWindow.UseNativeWindow = true;
                ThemedWindow.RoundCorners = false;
            }
        }

        internal static void ShowToolTip(object sender) {
            // The sender must be a FrameworkElement, or the cast throws. A tooltip that is not a
            // string shows its ToString text, and a missing tooltip passes null.
            var source = (FrameworkElement)sender;
            var text = source.ToolTip?.ToString();
            MessageBoxHandler.Info(text, "Info");
        }

        /// <summary>
        /// The short name is wrapped in parentheses for the caption. For example, shortname "BT-1"
        /// gives "Info (BT-1)", and an empty shortname leaves "Info " with a trailing space.
        /// </summary>
        internal static void ShowToolTip(string description, string shortname="") {
            if (!string.IsNullOrEmpty(shortname))
                shortname = "(" + shortname + ")";
            MessageBoxHandler.Info(description, "Info " + shortname);
        }

        /// <summary>
        /// Covers the three table fields (invoice, line, charge), so no table name can be picked
        /// for two of them.
        /// </summary>
        internal static void Table_PopupOpening(XRechnung_Setting vm, ComboBoxEdit combo) {

            // Nicht vergebene Werte laden
            var exclusionList = new List<string?> {
               vm.InvoiceTable,
                vm.LineTable,
                vm.ChargeTable
              };
            // List.Remove drops only the first matching entry, so one empty value is removed while
            // null entries stay in the list.
            exclusionList.Remove("");
            var value = combo.EditValue as string;
            // The combo's own value is taken out so its current choice is not hidden. Example:
            // InvoiceTable "A", LineTable "B", ChargeTable "" and combo value "B" leave ["A"], so
            // only "A" is filtered out.
            if (value != null)
                exclusionList.Remove(value);
            if (exclusionList.Count > 0) {
                // NOT (Value IN list) keeps every entry whose Value is not assigned elsewhere in
                // the group.
                UnaryOperator exclusionOperator = new InOperator("Value", exclusionList).Not();
                combo.FilterCriteria = exclusionOperator;
            }
            else
                combo.FilterCriteria = null;
        }

        /// <summary>
        /// Same pattern as Table_PopupOpening, applied to the invoice header column mappings.
        /// </summary>
        internal static void Invoice_PopupOpening(XRechnung_Setting vm, ComboBoxEdit combo) {

            // Nicht vergebene Werte laden
            var exclusionList = new List<string?> {
            vm.InvoiceNo,
            vm.InvoiceDate,
            vm.Start,
            vm.End,
            vm.DeliveryDate,
            vm.E_Mail,
            vm.DueDate,
            vm.SpecifiedProcuringProject,
            vm.ContractReferencedDocument,
            vm.OrderNo,
            vm.Note,
            vm.DocRef,
            vm.DocDate,
            vm.IssuerAssignedID,
            vm.FormattedIssueDateTime,
            vm.Attachment,
            vm.AttachmentDescription,
            vm.Buyer,
            vm.Invoicee,
            vm.PaymentReference,
            vm.PaymentTerms,
            vm.PrepaidAmount
        };
            exclusionList.Remove("");
            var value = combo.EditValue as string;
            if (value != null)
                exclusionList.Remove(value);
            if (exclusionList.Count > 0) {
                UnaryOperator exclusionOperator = new InOperator("Value", exclusionList).Not();
                combo.FilterCriteria = exclusionOperator;
            }
            else
                combo.FilterCriteria = null;
        }

        /// <summary>
        /// Same pattern, applied to the address and party column mappings.
        /// </summary>
        internal static void Adresses_PopupOpening(XRechnung_Setting vm, ComboBoxEdit combo) {

            // Nicht vergebene Werte laden
            var exclusionList = new List<string?> {
                vm.Name2,
                vm.Straße2,
                vm.PLZ2,
                vm.Ort2,
                vm.Land2,
                vm.E_Mail2,
                vm.Telefonnummer2,
                vm.Handelsregisternummer2,
                vm.Debitorennummer2,
                vm.UstIdNr2,
                vm.Leitweg_ID,
                vm.XRechnung,
                vm.IBAN2
             };
            exclusionList.Remove("");
            var value = combo.EditValue as string;
            if (value != null)
                exclusionList.Remove(value);
            if (exclusionList.Count > 0) {
                UnaryOperator exclusionOperator = new InOperator("Value", exclusionList).Not();
                combo.FilterCriteria = exclusionOperator;
            }
            else
                combo.FilterCriteria = null;
        }

        /// <summary>
        /// Same pattern, applied to the invoice line column mappings.
        /// </summary>
        internal static void Line_PopupOpening(XRechnung_Setting vm, ComboBoxEdit combo) {

            // Nicht vergebene Werte laden
            var exclusionList = new List<string?> {
                vm.LineFK,
                vm.LineQuantity,
                vm.LineName,
                vm.LineUnitPrice,
                vm.LineItemNo,
                vm.LineComment,
                vm.LineBuchungsreferenz,
                vm.LineTaxPercent,
                vm.LineRC,
                vm.LineChargePercentage,
                vm.LineChargeAmount,
                vm.LineChargeReason
            };
            exclusionList.Remove("");
            var value = combo.EditValue as string;
            if (value != null)
                exclusionList.Remove(value);
            if (exclusionList.Count > 0) {
                UnaryOperator exclusionOperator = new InOperator("Value", exclusionList).Not();
                combo.FilterCriteria = exclusionOperator;
            }
            else
                combo.FilterCriteria = null;
        }

        /// <summary>
        /// Same pattern, applied to the charge and discount column mappings.
        /// </summary>
        internal static void Charge_PopupOpening(XRechnung_Setting vm, ComboBoxEdit combo) {

            // Nicht vergebene Werte laden
            var exclusionList = new List<string?> {
                vm.ChargeFK,
                vm.ChargeReason,
                vm.ChargeAmount,
                vm.ChargeTaxPercent,
                vm.ChargePercentage,
                vm.ChargeBasisAmount,
                vm.ChargeIsDiscount,
                vm.ChargeRC
            };
            exclusionList.Remove("");
            var value = combo.EditValue as string;
            if (value != null)
                exclusionList.Remove(value);
            if (exclusionList.Count > 0) {
                UnaryOperator exclusionOperator = new InOperator("Value", exclusionList).Not();
                combo.FilterCriteria = exclusionOperator;
            }
            else
                combo.FilterCriteria = null;
        }
    }
}
