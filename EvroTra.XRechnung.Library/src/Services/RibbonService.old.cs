/*
 * Builds the single E-Rechnung ribbon tab that the add-in hands to the Cobra host and runs the
 * actions behind its buttons. The constructor adds the groups in a fixed order and skips settings
 * and invoice creation for the Employee app type. Each command calls a method of this class.
 * Invoice, settings and viewer actions first pass a licence check, and the invoice and settings
 * actions also a version check, before they touch the database. Any exception these actions throw
 * is caught and shown in a message box rather than reaching the host.
 */
using Cobra.Common;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.SystemInfo;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using EvroTra.XRechnung.WPF.Views;
using EvroTra.XRechnung.WPF.Views.Database;
using EvroTra.XRechnung.WPF.Views.Settings;
using DevExpress.Xpf.Core;
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace EvroTra.XRechnung.Library.Services
{
    public class RibbonService
    {
        /// <summary>
        /// Collects every group the constructor adds; it goes into Tabs once, after all groups
        /// exist.
        /// </summary>
        private readonly RibbonTab _tab;
        public System.Collections.Generic.List<RibbonTab> Tabs { get; set; }
        public RibbonService()
        {
            Tabs = new System.Collections.Generic.List<RibbonTab>();
            _tab = new RibbonTab("E-Rechnung");

            // Employee installs get only the Viewer and Mehr groups; settings and invoice creation
            // stay hidden for them.
            if (CobraMain.CobraSystemInfo.AppType != AppType.Employee)
                SettingRibbonGroup();

            ViewerRibbonGroup();

            if (CobraMain.CobraSystemInfo.AppType != AppType.Employee)
                BillRibbonGroup();

            MoreRibbonGroup();

            Tabs.Add(_tab);
        }

        private void SettingRibbonGroup()
        {
            RibbonGroup group = new RibbonGroup("Einstellungen");

            // The icon is read from an embedded resource named by the assembly name plus the
            // resource path, so renaming either the assembly or the SVG breaks the lookup.
            var svgImageCaption = DevExpress.Utils.Svg.SvgImage.FromResources(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Resources.gearwheel.svg", System.Reflection.Assembly.GetExecutingAssembly());
            var imageSmall = svgImageCaption.Render(null);

            // IsDBStrukturEnabled is passed as this command's enable handler, so the button
            // follows the visibility of the host's database-structure command.
            CobraCommand command1 = new CobraCommand("Einstellungen", () => SettingsTab(), imageSmall, imageSmall, IsDBStrukturEnabled)
            { Tooltip = "Öffnet die Konfiguration der E-Rechnung-Formate" };
            group.Commands.Add(command1);
            _tab.Groups.Add(group);
        }
        private void ViewerRibbonGroup()
        {
            var group = new RibbonGroup("Viewer");

            var svgImageCaption = DevExpress.Utils.Svg.SvgImage.FromResources(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Resources.find_replace.svg", System.Reflection.Assembly.GetExecutingAssembly());
            var imageSmall = svgImageCaption.Render(null);

            // No enable handler is given here, so the viewer does not depend on the
            // database-structure command.
            CobraCommand command1 = new CobraCommand("Viewer", () => ViewerTab(), imageSmall, imageSmall) { Tooltip = "Konvertiert eine XRechnung in ein für Menschen lesbares PDF Format" };
            group.Commands.Add(command1);
            _tab.Groups.Add(group);
        }
        private void BillRibbonGroup()
        {
            var group = new RibbonGroup("E-Rechnung");

            var svgImageCaption = DevExpress.Utils.Svg.SvgImage.FromResources(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Resources.invoice_euro.svg", System.Reflection.Assembly.GetExecutingAssembly());
            var imageSmall = svgImageCaption.Render(null);

            // Each invoice command loads its own embedded SVG, and the same rendered image is
            // passed for both image arguments.
            CobraCommand command1 = new CobraCommand("Einzelrechnung", () => ActionSingle(), imageSmall, imageSmall) { Tooltip = "Erstellt eine E-Rechnung für den aktuellen Datensatz" };
            group.Commands.Add(command1);

            svgImageCaption = DevExpress.Utils.Svg.SvgImage.FromResources(System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Resources.invoices_euro.svg", System.Reflection.Assembly.GetExecutingAssembly());
            imageSmall = svgImageCaption.Render(null);

            CobraCommand command2 = new CobraCommand("Serienrechnung", () => ActionCreate(), imageSmall, imageSmall) { Tooltip = "Erstellt eine Sammelrechnung aus mehreren Datensätzen" };
            group.Commands.Add(command2);
            _tab.Groups.Add(group);
        }
        private void MoreRibbonGroup()
        {
            var group = new RibbonGroup("Mehr");

            // The commands in this group are built without icons.
            CobraCommand command1 = new CobraCommand("Update suchen", () => UpdateTab()) { Tooltip = "Sucht online nach Updates" };
            group.Commands.Add(command1);

            CobraCommand command2 = new CobraCommand("Online-Hilfe", () => HilfeTab()) { Tooltip = "Öffnet Online-Hilfe Website" };
            group.Commands.Add(command2);

            CobraCommand command3 = new CobraCommand("Info", () => InfoTab()) { Tooltip = "Produkt-Info" };
            group.Commands.Add(command3);

            _tab.Groups.Add(group);
        }

        /// <summary>
        /// Creates invoices for the records picked in the CreateSingle dialog. A null Setting or an
        /// empty Ids list after the dialog means nothing is created.
        /// </summary>
        private void ActionSingle()
        {
            try
            {
                if (AgvHandler.CheckLic())
                {
                    if (Helper.IsVersionSame())
                    {
                        var service = new SqlService();
                        service.SettingsTable();

                        var single = new CreateSingle();
                        single.ShowDialog();
                        if (single.Setting != null && single.Ids.Any())
                        {
                            // The handler is only constructed with the chosen setting and record
                            // ids; nothing else is called on it in this method.
                            var handler = new XRechnungsHandler(single.Setting, single.Ids);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHandler.Exception(ex, "E-Rechnung");
            }
        }
        /// <summary>
        /// Runs the same flow as ActionSingle, with three differences: it refuses in the demo
        /// version, it uses the Create dialog, and it afterwards stores the handler's filter for
        /// the setting's invoice table.
        /// </summary>
        private void ActionCreate()
        {
            try
            {
                if (AgvHandler.CheckLic())
                {
                    if (CobraMain.Container.ResolveType<ICobraSystemInfo>().DemoVersion)
                    {
                        string str = "In der Demo-Version ist die Funktion Serienrechnung nicht verfügbar.";
                        MessageBoxHandler.Info(str, "E-Rechnung");
                    }
                    else
                    {
                        if (Helper.IsVersionSame())
                        {
                            var service = new SqlService();
                            service.SettingsTable();

                            var create = new Create();
                            create.ShowDialog();
                            if (create.Setting != null && create.Ids.Any())
                            {
                                var handler = new XRechnungsHandler(create.Setting, create.Ids);
                                // Must follow the handler's construction, because it reads
                                // handler.filter.
                                SqlService.InsertFilter(handler.filter, create.Setting.InvoiceTable);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHandler.Exception(ex, "E-Rechnung");
            }
        }
        /// <summary>
        /// Shows product info: the extension name with a demo suffix when the host runs as demo,
        /// then the user name and short name, the assembly version and the machine name.
        /// </summary>
        public void InfoTab()
        {
            var name = Assembly.GetExecutingAssembly().GetName();
            var str = ($"cobra E-Rechnung-Erweiterung{(CobraMain.Container.ResolveType<ICobraSystemInfo>().DemoVersion ? " (Demo-Version)" : "")}" + Environment.NewLine +
            "*****" + Environment.NewLine +
            "Benutzer " + Helper.CurrentUser + " (" + Helper.UserShortName + ")" + Environment.NewLine + $"Version {name.Version}" + Environment.NewLine + "PC-Name " + Environment.MachineName + "");

            MessageBoxHandler.Info(str, "E-Rechnung");
        }
        public void UpdateTab()
        {
            Helper.CheckUpdateAsync();
        }
        public void HilfeTab()
        {
            // Process.Start with a web address hands it to the shell, which opens it in the
            // default browser.
            Process.Start("https://einvoice-help.example/");
        }
        /// <summary>
        /// Opens the settings. If GetFormate("") returns no formats, it exports the default
        /// template and offers to create the E-Rechnung database structure. Otherwise, or when that
        /// offer is declined, it shows the Settings dialog.
        /// </summary>
        public void SettingsTab()
        {
            try
            {
                if (AgvHandler.CheckLic())
                {
                    if (Helper.IsVersionSame())
                    {
                        MessageBoxHandler.ShowSplashScreen("", "");

                        var service = new SqlService();
                        service.SettingsTable();

                        //Datenbankstruktur erstellen
                        if (service.GetFormate("").Count == 0)
                        {
                            //Template ins Verzeichnis kopieren
                            Helper.ExportDefaultTemplate();

                            var result = MessageBoxHandler.ShowYesNo("Möchten Sie die Datenbankstruktur für E-Rechnung erstellen?", "E-Rechnung");
                            if (result == DialogResult.Yes)
                            {
                                // Stays empty unless a Light or Basic user links an article table,
                                // so in every other case DatabaseStructureHandler.Create receives
                                // an empty mapping.
                                var arttablefields = new System.Collections.Generic.Dictionary<string, string>();
                                if (CobraMain.CobraSystemInfo.AppType == AppType.Light || CobraMain.CobraSystemInfo.AppType == AppType.Basic)
                                {
                                    var result2 = MessageBoxHandler.ShowYesNo("Haben Sie eine Artikeltabelle, die Sie verbinden möchten?", "E-Rechnung");
                                    if (result2 == DialogResult.Yes)
                                    {
                                        MessageBoxHandler.ShowSplashScreen("", "");
                                        // The splash covers the view's construction and is closed
                                        // before the modal dialog opens.
                                        var view = new Artikel();
                                        MessageBoxHandler.CloseSplashScreen();
                                        view.ShowDialog();
                                        if (view.ok)
                                            arttablefields = view.result;
                                        else
                                        {
                                            MessageBoxHandler.Info("Der Vorgang wurde abgebrochen.", "E-Rechnung");
                                            // Cancelling the article selection aborts structure
                                            // creation before anything is written.
                                            return;
                                        }

                                    }
                                }
                                MessageBoxHandler.ShowSplashScreen("", "");
                                // Order matters here: the setting from Create is saved first, then
                                // Techlify's result is saved, and the Cobra view is built from the
                                // first setting.
                                var setting = DatabaseStructureHandler.Create(arttablefields);
                                service.UpdateSetting(setting);
                                var newsetting = DatabaseStructureHandler.Techlify(setting);
                                service.UpdateSetting(newsetting);
                                ViewHandler.CreateCobraView(setting);
                                MessageBoxHandler.CloseSplashScreen();
                                MessageBoxHandler.Info("Die Datenbankstruktur wurde erstellt.", "E-Rechnung");

                                // The reload is requested only after the structure and the view
                                // exist, so the host picks up the change.
                                var vm = CobraMain.Container.ResolveType<Cobra.Common.GridControls.Interfaces.IViewManagerBridge>();
                                vm.ReloadDatabase(true);
                            }
                            else
                            {
                                var view = new Settings();
                                MessageBoxHandler.CloseSplashScreen();
                                view.ShowDialog();
                            }
                        }
                        else
                        {
                            var view = new Settings();
                            MessageBoxHandler.CloseSplashScreen();
                            view.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBoxHandler.Exception(ex, "E-Rechnung");
            }
        }
        /// <summary>
        /// The viewer needs only the licence check; it skips the version check and the settings
        /// table.
        /// </summary>
        public void ViewerTab()
        {
            try
            {
                if (AgvHandler.CheckLic())
                {
                    MessageBoxHandler.ShowSplashScreen("", "");

                    var viewer = new Viewer();

                    MessageBoxHandler.CloseSplashScreen();
                    viewer.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                MessageBoxHandler.Exception(ex, "E-Rechnung");
            }
        }

        /// <summary>
        /// Enables the sending command only when the host has a command named
        /// DatabaseStructureCommand and that command is visible; a missing or hidden command
        /// disables it.
        /// </summary>
        private void IsDBStrukturEnabled(object sender, CobraCommand.EvroTraangedEvent e)
        {
            var senderCommand = sender as CobraCommand;
            ICommandViewModel viewModel = CobraMain.Container.ResolveType<ICommandViewModel>();
            var dbstructureCommand = viewModel.FindCommand("DatabaseStructureCommand");
            if (dbstructureCommand != null)
            {
                if (dbstructureCommand.Visible)
                {
                    senderCommand.Enabled = true;
                }
                else
                {
                    senderCommand.Enabled = false;
                }
            }
            else
            {
                senderCommand.Enabled = false;
            }
        }
        /// <summary>
        /// Enables the sending command whatever the state of the host.
        /// </summary>
        private void Enabled(object sender, CobraCommand.EvroTraangedEvent e)
        {
            var senderCommand = sender as CobraCommand;
            senderCommand.Enabled = true;
        }
    }
}
