// Stand-in for the host program's personal-data protection (Cobra CRM SDK: IPersonalDataController); not the real
// library: the selection lists of the setup for export reason, target and country, and a list of audit entries.
using System.Collections.Generic;
using System.Linq;
using Cobra.Common.PersonalData.Classes;
using Cobra.Common.PersonalData.Interfaces;
using Cobra.Common.SelectionListManager.Enums;

namespace Cobra.Common.PersonalData.Classes
{
    public enum ExtendedPbdFunctionFieldType
    {
        ExportReason,
        ExportTo,
        InternationalState
    }

    public enum AuditArea
    {
        Letter
    }

    public enum AuditOperation
    {
        Export
    }

    public class PersonalDataSettings
    {
        public PersonalDataExportSettings SettingsExport { get; } = new PersonalDataExportSettings();
    }

    public class PersonalDataExportSettings
    {
        /// <summary>Whether the host asks for the reason of an export in that area (setup: CobraHost.PbdAskForReason).</summary>
        public bool ExportAskForReasonAskForArea(AuditArea area) => CobraHost.PbdAskForReason;
    }
}

namespace Cobra.Common.PersonalData.Interfaces
{
    public interface IPersonalDataController
    {
        PersonalDataSettings CurrentPersonalDataSettings { get; }

        /// <summary>Drop-down when its selection list has entries, else a text box.</summary>
        DisplayAsType GetTypeOfExtendedPbdFunctionField(ExtendedPbdFunctionFieldType type);

        /// <summary>Name of the selection list, e.g. "PBD_ExportReason".</summary>
        string GetSelectionListName(ExtendedPbdFunctionFieldType type);

        /// <summary>A new list of the entries.</summary>
        List<string> GetSelectionListValues(ExtendedPbdFunctionFieldType type);

        bool AuditPersonalDataEntrys(Dictionary<string, List<string>> ids, string reason, string comment, string exportTo, string country, AuditOperation operation, AuditArea area);
    }
}

namespace Cobra.Common
{
    public static partial class CobraHost
    {
        public static bool PbdAskForReason { get; set; } = true;
    }

    internal class PersonalDataController : IPersonalDataController
    {
        public PersonalDataSettings CurrentPersonalDataSettings { get; } = new PersonalDataSettings();

        public DisplayAsType GetTypeOfExtendedPbdFunctionField(ExtendedPbdFunctionFieldType type) =>
            GetSelectionListValues(type).Any() ? DisplayAsType.DropDown : DisplayAsType.TextBox;

        public string GetSelectionListName(ExtendedPbdFunctionFieldType type) => "PBD_" + type;

        public List<string> GetSelectionListValues(ExtendedPbdFunctionFieldType type) =>
            CobraHost.Store.SelectionLists.TryGetValue(GetSelectionListName(type), out var entries) ? entries.ToList() : new List<string>();

        /// <summary>One entry per record: "ADDRESSES 5 Export Letter | reason | to | country | comment".</summary>
        public bool AuditPersonalDataEntrys(Dictionary<string, List<string>> ids, string reason, string comment, string exportTo, string country, AuditOperation operation, AuditArea area)
        {
            foreach (var table in ids)
            {
                foreach (var id in table.Value)
                {
                    CobraHost.AuditEntries.Add($"{table.Key} {id} {operation} {area} | {reason} | {exportTo} | {country} | {comment}");
                }
            }
            return ids.Values.Any(v => v.Any());
        }
    }
}
