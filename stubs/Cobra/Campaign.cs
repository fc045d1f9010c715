// Stand-in for the host program's campaigns (Cobra CRM SDK: ITaskItemRuntime and its data); not the real library:
// a task step's stored values by name, and the record an activity runs on.
using System.Collections.Generic;
using System.Windows.Forms;
using Cobra.Common.Database.Interfaces;

namespace Cobra.Common.Campaign
{
    public class Task
    {
    }

    /// <summary>One record a campaign step runs on.</summary>
    public class AdressActivity
    {
        /// <summary>An activity on the record (table's logical name, ID).</summary>
        public AdressActivity(string table, int id)
        {
            CurrentViewData = new CurrentViewData(new DataSource { TableName = table, RecordId = id });
        }

        /// <summary>The activity's record, as the view data of a data source on it.</summary>
        public ICurrentViewData CurrentViewData { get; }
    }

    public class VariableLink
    {
    }

    /// <summary>The configuration of one task step, values by name.</summary>
    public class TaskDataItem
    {
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public string GetString(string name) => values.TryGetValue(name, out var value) ? value : null;

        public void SetString(string name, string value) => values[name] = value;
    }
}

namespace Cobra.Common.Campaign.Interfaces
{
    /// <summary>A campaign step an add-on offers.</summary>
    public interface ITaskItemRuntime
    {
        string Name { get; }
        string Caption { get; }
        bool IsUserInteractionActiv(Campaign.Task task);
        bool Execute(Campaign.AdressActivity activity, Campaign.TaskDataItem data);
        bool ShowConfigDialog(Campaign.TaskDataItem data, IEnumerable<Campaign.VariableLink> variables, IWin32Window callerWindow);
    }
}
