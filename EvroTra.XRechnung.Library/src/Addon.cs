/*
 * MEF exports this class as an external module for the Cobra host. On construction it takes the
 * E-Rechnung ribbon tab only when the host's major version is at least 23; otherwise it shows an
 * info message and Tabs stays empty.
 */
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Extern.Interfaces;
using Cobra.Common;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using EvroTra.XRechnung.Library.Services;
using EvroTra.XRechnung.Common.Handler;

namespace EvroTra.XRechnung.Library
{
    [Export(typeof(IExternalModule))]
    public class Addon : IExternalModule
    {
        public List<RibbonTab> Tabs { get; set; } = new List<RibbonTab>();

        public string Name { get; set; } = "Default";

        public Addon()
        {
            if (CobraMain.CobraSystemInfo.VersionMajor >= 23)
            {
                Tabs = new RibbonService().Tabs;
            }
            else
                MessageBoxHandler.Info("E-Rechnung ist erst ab der Version 2023 verfügbar.", "E-Rechnung");
        }
    }
}
