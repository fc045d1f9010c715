/*
 * Exposes the batch invoice flow as an external command that the cobra host can find through its
 * MEF export as IExternalCommand. Execute runs the same steps as the ribbon's batch action,
 * without the update check. It reports Success only when the Create dialog yields a Setting and
 * Ids and both invoice creation and the filter save finish. Every other path, including a caught
 * exception, returns Failed. It offers no configuration: settings pass through unchanged and
 * always validate.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Core;
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Commands.InputMask.Classes;
using Cobra.Common.UserManagement;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using EvroTra.XRechnung.WPF.Views;

#endregion

namespace EvroTra.XRechnung.Library.Services
{
    [Export(typeof(IExternalCommand))]
    public class Serienrechnung : IExternalCommand
    {
        /// <summary>
        /// Also used in the demo-version message, so it appears in that text exactly as written.
        /// </summary>
        public static string CommandCaption => "XRechnung.Serienrechnung";

        public static bool IsConfigurationSupported => false;

        public ReturnValue Execute(CobraCommandContext context, List<CobraCommandSetting> settings)
        {
            try
            {
                if (!AgvHandler.CheckLic()) return ReturnValue.Failed;
                if (CobraMain.Container.ResolveType<Cobra.Common.SystemInfo.ICobraSystemInfo>().DemoVersion)
                {
                    var info = $"In der Demo-Version ist die Funktion {CommandCaption} nicht verfügbar.";
                    MessageBoxHandler.Info(info, "E-Rechnung");
                    return ReturnValue.Failed;
                }
                if (!Helper.IsVersionSame()) return ReturnValue.Failed;
                new SqlService().SettingsTable();
                
                var create = new Create();
                create.ShowDialog();
                // A dialog closed without a Setting or with an empty Ids list counts as Failed,
                // not as a separate cancel result.
                if (create.Setting != null && create.Ids.Any())
                {
                    var xRechnungsHandler = new XRechnungsHandler();
                    xRechnungsHandler.CreateInvoices(create.Setting, create.Ids);
                    SqlService.InsertFilter(xRechnungsHandler.filter, create.Setting.InvoiceTable, "Letzte Serienrechnung");
                    return ReturnValue.Success;
                }
                else
                {
                    return ReturnValue.Failed;
                }
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }

            // Reached only after an exception has been caught and shown, since both branches of
            // the if return.
            return ReturnValue.Failed;
        }

        public List<CobraCommandSetting> ShowConfiguration(List<CobraCommandSetting> settings, IWin32Window callerWindow, CobraCommandContext context)
        {
            return settings;
        }

        public bool ValidateConfiguration(List<CobraCommandSetting> settings)
        {
            return true;
        }
    }
}
