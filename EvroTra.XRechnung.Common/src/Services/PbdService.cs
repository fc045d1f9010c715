/*
 * Connects export settings and WPF combo boxes to the personal-data controller from the
 * application container. The *DisplayType methods map the controller's display kind of a field to
 * the local DisplayType. The *SelectionList methods fetch that field's values with a blank entry
 * first. SetPbd uses both to set up the reason, target and country editors. InsertDSG collects the
 * address ids of an invoice's buyer and invoicee and hands them to the controller's audit call
 * together with the setting's reason, target and country.
 */
using Cobra.Common.PersonalData.Classes;
using Cobra.Common.PersonalData.Interfaces;
using Cobra.Common.SelectionListManager.Enums;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Model;
using DevExpress.Xpf.Editors;
using System.Collections.Generic;
using System.Windows;

namespace EvroTra.XRechnung.Common.Services
{
    public class PbdService
    {
        /// <summary>
        /// PbdActive is read once here, so this instance does not see a later change of the status.
        /// </summary>
        public PbdService()
        {
            PbdActive = Cobra.Common.CobraMain.CobraStatusInfo.PbdActive;
        }

        public bool PbdActive { get; private set; }

        /// <summary>
        /// DropDown maps to DropList (pick only), ComboBox maps to EditDropList (pick or type), and
        /// any other kind falls back to free-text Edit.
        /// </summary>
        public DisplayType PbdExportReasonDisplayType()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            var type = pbdController.GetTypeOfExtendedPbdFunctionField(ExtendedPbdFunctionFieldType.ExportReason);
            switch (type)
            {
                case DisplayAsType.DropDown:
                    return DisplayType.DropList;
                case DisplayAsType.ComboBox:
                    return DisplayType.EditDropList;
                default:
                    return DisplayType.Edit;
            }
        }

        public List<string> PbdExportReasonSelectionList()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            var values = pbdController.GetSelectionListValues(ExtendedPbdFunctionFieldType.ExportReason);
            // A blank first entry lets the field be cleared or left empty.
            values.Insert(0, "");
            return values;
        }

        public List<string> PbdExportTargetSelectionList()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            var values = pbdController.GetSelectionListValues(ExtendedPbdFunctionFieldType.ExportTo);
            values.Insert(0, "");
            return values;
        }

        /// <summary>
        /// The values come from the InternationalState field.
        /// </summary>
        public List<string> PbdCountryList()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();

            var name = pbdController.GetSelectionListName(ExtendedPbdFunctionFieldType.ExportReason);
            var values = pbdController.GetSelectionListValues(ExtendedPbdFunctionFieldType.InternationalState);
            values.Insert(0, "");
            return values;
        }

        public DisplayType PbdExportTargetDisplayType()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            var type = pbdController.GetTypeOfExtendedPbdFunctionField(ExtendedPbdFunctionFieldType.ExportTo);
            switch (type)
            {
                case DisplayAsType.DropDown:
                    return DisplayType.DropList;
                case DisplayAsType.ComboBox:
                    return DisplayType.EditDropList;
                default:
                    return DisplayType.Edit;
            }
        }

        public DisplayType PbdCountryDisplayType()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            var type = pbdController.GetTypeOfExtendedPbdFunctionField(ExtendedPbdFunctionFieldType.InternationalState);
            switch (type)
            {
                case DisplayAsType.DropDown:
                    return DisplayType.DropList;
                case DisplayAsType.ComboBox:
                    return DisplayType.EditDropList;
                default:
                    return DisplayType.Edit;
            }
        }

        /// <summary>
        /// Edit allows free text only, DropList allows choosing from the list only, and
        /// EditDropList allows both.
        /// </summary>
        public enum DisplayType
        {
            Edit,
            DropList,
            EditDropList
        }

        /// <summary>
        /// The country editor gets its list whatever its display type. For target and reason, Edit
        /// hides the first button and sets no items. DropList fills the list, shows the button and
        /// blocks typing. EditDropList fills the list and allows typing. Each editor needs at least
        /// one button, since Buttons[0] is accessed.
        /// </summary>
        public void SetPbd(ComboBoxEdit reason, ComboBoxEdit target, ComboBoxEdit country)
        {
            country.ItemsSource = PbdCountryList();

            switch (PbdExportTargetDisplayType())
            {
                case DisplayType.Edit:
                    target.Buttons[0].Visibility = Visibility.Collapsed;
                    target.IsTextEditable = true;
                    break;

                case DisplayType.DropList:
                    target.ItemsSource = PbdExportTargetSelectionList();
                    target.Buttons[0].Visibility = Visibility.Visible;
                    target.IsTextEditable = false;
                    break;

                case DisplayType.EditDropList:
                    target.ItemsSource = PbdExportTargetSelectionList();
                    target.Buttons[0].Visibility = Visibility.Visible;
                    target.IsTextEditable = true;
                    break;
            }

            switch (PbdExportReasonDisplayType())
            {
                case DisplayType.Edit:
                    reason.Buttons[0].Visibility = Visibility.Collapsed;
                    reason.IsTextEditable = true;
                    break;

                case DisplayType.DropList:
                    reason.ItemsSource = PbdExportReasonSelectionList();
                    reason.Buttons[0].Visibility = Visibility.Visible;
                    reason.IsTextEditable = false;
                    break;

                case DisplayType.EditDropList:
                    reason.ItemsSource = PbdExportReasonSelectionList();
                    reason.Buttons[0].Visibility = Visibility.Visible;
                    reason.IsTextEditable = true;
                    break;
            }
        }

        /// <summary>
        /// Asks the current export settings whether a reason is requested for the Letter area.
        /// InsertDSG audits only when this is true and PbdActive is set.
        /// </summary>
        public bool PbdExportAskForReasonAskForSingleLetter()
        {
            var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
            return pbdController.CurrentPersonalDataSettings.SettingsExport.ExportAskForReasonAskForArea(AuditArea.Letter);
        }

        /// <summary>
        /// id is the record id in the setting's InvoiceTable. Nothing happens unless personal data
        /// handling is active and the Letter area asks for a reason.
        /// </summary>
        public void InsertDSG(XRechnung_Setting setting, int id)
        {
            if (PbdActive && PbdExportAskForReasonAskForSingleLetter())
            {
                var invoice = Helper.GetRecord(setting.InvoiceTable, id);
                Cobra.Common.Database.Data.DynamicClass buyer;
                // The value "SUPERID" means the address linked through the ADDRESSES member, not a
                // named field. A buyer that resolves to null is left out, as the invoicee is.
                if (setting.Buyer.ToUpper() == "SUPERID")
                {
                    buyer = invoice.GetMemberValue("ADDRESSES") as Cobra.Common.Database.Data.DynamicClass;
                }
                else
                {
                    buyer = invoice.GetMemberValue(setting.Buyer) as Cobra.Common.Database.Data.DynamicClass;
                }
                var addressIds = new List<string>();
                if (buyer != null)
                {
                    addressIds.Add(buyer.CurrentId.ToString());
                }

                // The invoicee is optional; an empty setting adds no second address.
                if (!string.IsNullOrEmpty(setting.Invoicee))
                {
                    Cobra.Common.Database.Data.DynamicClass invoicee;
                    if (setting.Invoicee.ToUpper() == "SUPERID")
                    {
                        invoicee = invoice.GetMemberValue("ADDRESSES") as Cobra.Common.Database.Data.DynamicClass;
                    }
                    else
                    {
                        invoicee = invoice.GetMemberValue(setting.Invoicee) as Cobra.Common.Database.Data.DynamicClass;
                    }
                    if (invoicee != null)
                    {
                        addressIds.Add(invoicee.CurrentId.ToString());
                    }
                }
                // Removes the duplicate when buyer and invoicee are the same address, so ["17",
                // "17"] becomes ["17"].
                addressIds = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Distinct(addressIds));
                // The ids are keyed by the table they belong to, here ADDRESSES.
                var idCollections = new Dictionary<string, List<string>> { { "ADDRESSES", addressIds } };
                var pbdController = Cobra.Common.CobraMain.Container.ResolveType<IPersonalDataController>();
                string reason = "";
                string to = "";
                string country = "";
                // "Drittland" passes reason, target and country. "Dritte" passes reason and
                // target. Any other type passes the reason only, and target and country stay empty
                // strings.
                if (setting.PbdType == "Drittland")
                {
                    reason = setting.PbdExportReason;
                    to =  setting.PbdExportTarget;
                    country = setting.PbdCountry;
                }
                else if (setting.PbdType == "Dritte")
                {
                    reason = setting.PbdExportReason;
                    to = setting.PbdExportTarget;
                }
                else
                {
                    reason = setting.PbdExportReason;
                }
                // Logged as an export in the Letter area; the second text argument is passed
                // empty.
                if (pbdController.AuditPersonalDataEntrys(idCollections, reason, string.Empty, to, country, AuditOperation.Export, AuditArea.Letter))
                {
                    // Only the buyer's id is logged, and only when the audit call returns true.
                    LoggerHandler.Debug($"INSERT DSG ID {buyer?.CurrentId} EXPORT");
                }
            }
        }
    }
}
