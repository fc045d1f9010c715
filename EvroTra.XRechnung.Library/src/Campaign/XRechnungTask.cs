/*
 * Runs an XRechnung single-invoice step as a campaign task, exported through MEF as an
 * ITaskItemRuntime. ShowConfigDialog stores the chosen format under a fixed key in the task data.
 * Execute later reads that key, checks the license, lets ButtonCommandService collect a setting
 * and ids from the activity's current view, then hands them to XRechnungsHandler.
 */
using Cobra.Common.Campaign;
using Cobra.Common.Campaign.Interfaces;
using DevExpress.Xpf.Core;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using EvroTra.XRechnung.WPF.Views.ButtonCommand;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;



namespace EvroTra.XRechnung.Library.Campaign
{
    [Export(typeof(ITaskItemRuntime))]
    public class XRechnungTask : ITaskItemRuntime
    {
        public string Name
        {
            get
            {
                // Campaign bug: Name enthaelt immer noch den Prefix, verwirrt den Anwender, daher Caption einfach Name zuweisen
                return "EvroTra.XRechnung.Einzelrechnung";
            }
        }

        public string Caption
        {
            get { return Name; }
        }

        /// <summary>
        /// Key shared by Execute and ShowConfigDialog, so the format picked in the dialog reaches
        /// the run.
        /// </summary>
        private readonly string FormatKey = "XRECHNUNG_FORMAT";

        public override string ToString()
        {
            return Caption;
        }

        public bool IsUserInteractionActiv(Task task)
        {
            return false;
        }

        public bool Execute(AdressActivity activity, TaskDataItem data)
        {
            var format = data.GetString(FormatKey);
            if (!AgvHandler.CheckLic()) return false;
            var service = new ButtonCommandService();
            service.Einzelrechnung(activity.CurrentViewData, format);
            // Returns false without creating invoices when no setting or no ids were collected.
            if (service.Setting == null || !service.Ids.Any()) return false;
            return new XRechnungsHandler().CreateInvoices(service.Setting, service.Ids);
        }

        public bool ShowConfigDialog(TaskDataItem data, IEnumerable<VariableLink> variables, IWin32Window callerWindow)
        {
            var format = data.GetString(FormatKey);
            var dialog = new Setting(Name, format, "");
            dialog.ShowDialog();

            // An empty result leaves the stored format unchanged, and true is returned either way.
            if (!string.IsNullOrEmpty(dialog.Result))
            {
                data.SetString(FormatKey, dialog.Result);
            }
            return true;
        }
    }
}
