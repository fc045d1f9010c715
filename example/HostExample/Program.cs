// The host's part, and no more: composes the built add-on through MEF, prints its ribbon tab with the enabled
// state of each command, lists the campaign steps and host commands it offers, and runs the command named on
// the command line. There is no person at this console: each message box is printed and answered with OK.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Cobra.Common;
using Cobra.Common.Campaign.Interfaces;
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Extern.Interfaces;
using Cobra.Common.Commands.Interfaces;
using DevExpress.XtraEditors;

namespace HostExample
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            CobraHost.Reset();
            // The signed-in user may change the database structure.
            CobraHost.AddCommand("DatabaseStructureCommand", "Datenbankstruktur", true);
            XtraMessageBox.Answer = (caption, text, buttons) => DialogResult.OK;
            var addOn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvroTra.XRechnung.Library.dll"));
            var container = CobraHost.LoadAddOn(addOn);
            var modules = container.GetExportedValues<IExternalModule>().ToList();

            var commands = new List<CobraCommand>();
            foreach (var tab in modules.SelectMany(m => m.Tabs))
            {
                Console.WriteLine($"Tab {tab.Caption}");
                foreach (var group in tab.Groups)
                {
                    Console.WriteLine($"  {group.Caption}");
                    foreach (var command in group.Commands)
                    {
                        command.UpdateState();
                        Console.WriteLine($"    {command.Caption}{(command.Enabled ? "" : " (disabled)")}");
                        commands.Add(command);
                    }
                }
            }

            foreach (var step in container.GetExportedValues<ITaskItemRuntime>())
                Console.WriteLine($"Campaign step {step.Caption}");
            foreach (var command in container.GetExportedValues<IExternalCommand>())
                Console.WriteLine($"Host command {command.GetType().GetProperty("CommandCaption").GetValue(null)}");

            if (args.Length == 0) return;
            var chosen = commands.FirstOrDefault(c => c.Caption == args[0]);
            if (chosen == null)
                Console.WriteLine($"No command {args[0]}");
            else if (chosen.Enabled)
                chosen.Execute();
            else
                Console.WriteLine($"{chosen.Caption} is disabled");
        }
    }
}
