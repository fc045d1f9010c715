/*
 * Builds one ribbon tab, "E-Rechnung", for the cobra host and wires each command to a handler in
 * this class. The constructor chooses groups by the host's edition name, so the settings, invoice
 * and export groups appear only in editions listed in full or basic. The two invoice handlers and
 * the export handler run the same guard chain: AgvHandler.CheckLic, a demo-version block where
 * present, Helper.IsVersionSame, SettingsTable, then UpdateHandler.CheckForUpdate, before they
 * open a dialog. The invoice dialogs pass their Setting and Ids to
 * XRechnungsHandler.CreateInvoices. SettingsTab and ViewerTab also catch exceptions and show them
 * through MessageBoxHandler.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cobra.Common;
using Cobra.Common.Commands.Classes;
using Cobra.Common.Commands.Extern.Classes;
using Cobra.Common.Commands.Interfaces;
using Cobra.Common.Commands.Static;
using Cobra.Common.UserManagement;
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.Common.Services;
using EvroTra.XRechnung.Library.Handler;
using EvroTra.XRechnung.WPF.Views;
using EvroTra.XRechnung.WPF.Views.Database;
using EvroTra.XRechnung.WPF.Views.Settings;

#endregion

namespace EvroTra.XRechnung.Library.Services
{
    public class RibbonService
    {
        /// <summary>
        /// The single tab that every group is added to; it goes into Tabs only at the end of the
        /// constructor, after all groups exist.
        /// </summary>
        private readonly RibbonTab _tab;
        public List<RibbonTab> Tabs { get; set; }

        /// <summary>
        /// On major version 26 or later, each group uses the newer icon set, for example gear
        /// instead of gearwheel.
        /// </summary>
        private bool V26 => CobraMain.CobraSystemInfo.VersionMajor >= 26;
        /// <summary>
        /// Edition name as text, matched against the arrays below by exact string comparison.
        /// </summary>
        private string AppType => CobraMain.CobraSystemInfo.AppType.ToString();
        /// <summary>
        /// Used only in InfoTab, to label the product "CRM" rather than "One".
        /// </summary>
        private string[] crmEditions => new[] { "AdressPlus", "CrmPlus", "CrmPro", "CrmBi" };
        /// <summary>
        /// Together with basic, this decides which groups the constructor adds; only editions in
        /// full are asked about an article table in SettingsTab.
        /// </summary>
        private string[] full => new[] { "CrmPro", "CrmBi", "Grow", "Max" };
        private string[] basic => new[] { "CrmPlus", "Essential" };

        /// <summary>
        /// Groups appear in the order they are added. Example: AppType "Essential" gives
        /// Einstellungen, Viewer, E-Rechnung, Export and Mehr; "AdressPlus", which is in neither
        /// full nor basic, gives only Viewer and Mehr.
        /// </summary>
        public RibbonService()
        {
            var editions = full.Concat(basic).ToList();
            Tabs = new List<RibbonTab>();
            _tab = new RibbonTab("E-Rechnung");

            if (editions.Contains(AppType)) SettingRibbonGroup();
            ViewerRibbonGroup();
            if (editions.Contains(AppType))
            {
                BillRibbonGroup();
                ExportRibbonGroup();
            }

            MoreRibbonGroup();

            Tabs.Add(_tab);
        }

        private void ExportRibbonGroup()
        {
            var group = new RibbonGroup("Export");
            var image = V26 ? Resources.folder_zip : Resources.document_zip;
            // Enabled is passed as the enable-state callback and always switches the command on.
            var cmd = new CobraCommand("ZIP-Export", () => Export(), image, image, Enabled)
            {
                Tooltip = $"Exportiert E-Rechnungen als ZIP-Archiv"
            };
            group.Commands.Add(cmd);
            _tab.Groups.Add(group);
        }

        private void SettingRibbonGroup()
        {
            var group = new RibbonGroup("Einstellungen");
            var image = V26 ? Resources.gear : Resources.gearwheel;
            // Unlike the other commands, this one gets its enabled state from IsDBStrukturEnabled,
            // which depends on the host's DatabaseStructureCommand.
            var cmd = new CobraCommand("Einstellungen", () => SettingsTab(), image, image, IsDBStrukturEnabled)
            {
                Tooltip = $"Öffnet die Konfiguration der E-Rechnung-Formate"
            };
            group.Commands.Add(cmd);
            _tab.Groups.Add(group);
        }

        private void ViewerRibbonGroup()
        {
            var group = new RibbonGroup("Viewer");
            var image = V26 ? Resources.document_update : Resources.find_replace;
            var cmd = new CobraCommand("Viewer", () => ViewerTab(), image, image, Enabled)
            {
                Tooltip = $"Konvertiert eine XRechnung in ein für Menschen lesbares PDF Format"
            };
            group.Commands.Add(cmd);
            _tab.Groups.Add(group);
        }

        private void BillRibbonGroup()
        {
            var group = new RibbonGroup("E-Rechnung");
            var image = V26 ? Resources.document_money_coin_euro : Resources.invoice_euro;
            var cmd = new CobraCommand("Einzelrechnung", () => ActionSingle(), image, image, Enabled)
            {
                Tooltip = $"Erstellt eine E-Rechnung für den aktuellen Datensatz"
            };
            group.Commands.Add(cmd);
            image = V26 ? Resources.documents_money_coin_euro : Resources.invoices_euro;
            cmd = new CobraCommand("Serienrechnung", () => ActionCreate(), image, image, Enabled)
            {
                Tooltip = $"Erstellt eine Sammelrechnung aus mehreren Datensätzen"
            };
            group.Commands.Add(cmd);
            _tab.Groups.Add(group);
        }

        private void MoreRibbonGroup()
        {
            var group = new RibbonGroup("Mehr");
            var cmd = new CobraCommand("Update suchen", () => UpdateTab(), null, null, Enabled)
            {
                Tooltip = $"Sucht online nach Updates"
            };
            group.Commands.Add(cmd);
            cmd = new CobraCommand("Online-Hilfe", () => HilfeTab(), null, null, Enabled)
            {
                Tooltip = $"Öffnet Online-Hilfe Website"
            };
            group.Commands.Add(cmd);
            cmd = new CobraCommand("Info", () => InfoTab(), null, null, Enabled)
            {
                Tooltip = $"Produkt-Info"
            };
            group.Commands.Add(cmd);
            _tab.Groups.Add(group);
        }

        /// <summary>
        /// Returns silently if CheckLic or IsVersionSame fails. The dialog receives the current
        /// data source, and nothing is created if it closes without a Setting or with no Ids. Any
        /// exception, including one from CreateInvoices, ends in an error box.
        /// </summary>
        private void ActionSingle()
        {
            try
            {
                if (!AgvHandler.CheckLic()) return;
                if (!Helper.IsVersionSame()) return;
                new SqlService().SettingsTable();
                UpdateHandler.CheckForUpdate();
                var dataSource = Helper.GetDataSourceInfo();
                var single = new CreateSingle(dataSource, "Einzelrechnung");
                single.ShowDialog();
                if (single.Setting == null || !single.Ids.Any()) return;
                var xRechnungsHandler = new XRechnungsHandler();
                xRechnungsHandler.CreateInvoices(single.Setting, single.Ids);
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }
        }

        /// <summary>
        /// Rejects demo versions after CheckLic and before the version check. The Export dialog
        /// does all further work itself, so no result is read back from it.
        /// </summary>
        private void Export()
        {
            try
            {
                if (!AgvHandler.CheckLic()) return;
                if (CobraMain.Container.ResolveType<Cobra.Common.SystemInfo.ICobraSystemInfo>().DemoVersion)
                {
                    var info = "In der Demo-Version ist die Funktion ZIP-Export nicht verfügbar.";
                    MessageBoxHandler.Info(info, "E-Rechnung");
                    return;
                }
                if (!Helper.IsVersionSame()) return;
                new SqlService().SettingsTable();
                UpdateHandler.CheckForUpdate();
                var export = new Export("ZIP-Export");
                export.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }
        }

        /// <summary>
        /// Same flow as ActionSingle, except that demo versions are blocked and the Create dialog
        /// opens without a data source.
        /// </summary>
        private void ActionCreate()
        {
            try
            {
                if (!AgvHandler.CheckLic()) return;
                if (CobraMain.Container.ResolveType<Cobra.Common.SystemInfo.ICobraSystemInfo>().DemoVersion)
                {
                    var info = "In der Demo-Version ist die Funktion Serienrechnung nicht verfügbar.";
                    MessageBoxHandler.Info(info, "E-Rechnung");
                    return;
                }
                if (!Helper.IsVersionSame()) return;
                new SqlService().SettingsTable();
                UpdateHandler.CheckForUpdate();
                var create = new Create();
                create.ShowDialog();
                if (create.Setting == null || !create.Ids.Any()) return;
                var xRechnungsHandler = new XRechnungsHandler();
                xRechnungsHandler.CreateInvoices(create.Setting, create.Ids);
                // The filter is stored as "Letzte Serienrechnung" only after CreateInvoices
                // returns without throwing.
                SqlService.InsertFilter(xRechnungsHandler.filter, create.Setting.InvoiceTable, "Letzte Serienrechnung");
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }
        }

        public void InfoTab()
        {
            // The edition label is "CRM" for editions in crmEditions and "One" otherwise, so
            // "Grow" shows "cobra One". The demo suffix, user, assembly version, machine name and
            // SQL Server edition and version follow, one per line.
            var versionText = "cobra " + (crmEditions.Contains(AppType) ? "CRM" : "One") +
                              " E-Rechnung-Erweiterung" + (CobraMain.Container.ResolveType<Cobra.Common.SystemInfo.ICobraSystemInfo>().DemoVersion ? " (Demo-Version)" : "") + Environment.NewLine +
                              "*****" + Environment.NewLine +
                              "Benutzer " + Helper.CurrentUser +
                              " (" + Helper.UserShortName + ")" + Environment.NewLine +
                              string.Format("Version {0}", Assembly.GetExecutingAssembly().GetName().Version) + Environment.NewLine +
                              "PC-Name " + Environment.MachineName + Environment.NewLine +
                              Environment.NewLine +
                              string.Format("SQL Server {0}", SqlService.GetServerEdition()) + Environment.NewLine +
                              string.Format("SQL Server Version {0}", SqlService.GetServerVersion());
            MessageBoxHandler.Info(versionText, "E-Rechnung");
        }

        public void UpdateTab()
        {
            UpdateHandler.CheckUpdateAsync(true);
        }

        public void HilfeTab()
        {
            System.Diagnostics.Process.Start("https://einvoice-help.example/");
        }

        /// <summary>
        /// Has three outcomes. If formats already exist, it offers an update and opens Settings. If
        /// none exist and the user declines to create the structure, Settings opens directly. If
        /// the user accepts, the structure is created, the host restarts and Settings is not shown.
        /// </summary>
        public void SettingsTab()
        {
            try
            {
                if (!AgvHandler.CheckLic()) return;
                if (!Helper.IsVersionSame()) return;
                MessageBoxHandler.ShowSplashScreen();
                var sqlService = new SqlService();
                sqlService.SettingsTable();
                var formate = sqlService.GetFormate();
                // An empty format list is taken as the sign that the database structure has not
                // been created yet.
                if (formate.Count == 0)
                {
                    // Runs before the question, so the default template is exported whether or not
                    // the user agrees.
                    Helper.ExportDefaultTemplate();
                    if (MessageBoxHandler.ShowYesNo($"Möchten Sie die Datenbankstruktur für E-Rechnung erstellen?", "E-Rechnung") ==
                        System.Windows.Forms.DialogResult.Yes)
                    {
                        // Stays empty when no article table is connected; Create receives it
                        // either way.
                        var articleFields = new Dictionary<string, string>();
                        if (full.Contains(AppType))
                        {
                            if (MessageBoxHandler.ShowYesNo($"Haben Sie eine Artikeltabelle, die Sie verbinden möchten?", "E-Rechnung") ==
                                System.Windows.Forms.DialogResult.Yes)
                            {
                                MessageBoxHandler.ShowSplashScreen();
                                var article = new Artikel();
                                MessageBoxHandler.CloseSplashScreen();
                                article.ShowDialog();
                                // Cancelling the article dialog stops the process before anything
                                // is created or saved.
                                if (article.ok) articleFields = article.result;
                                else
                                {
                                    MessageBoxHandler.Info("Der Vorgang wurde abgebrochen.", "E-Rechnung");
                                    return;
                                }
                            }
                        }

                        MessageBoxHandler.ShowSplashScreen();
                        // The order matters. Techlify works on the result of Create, and each
                        // result is saved before the next step. The view is built from the first
                        // result, standardSetting.
                        var standardSetting = DatabaseStructureHandler.Create(articleFields);
                        sqlService.UpdateSetting(standardSetting);
                        var welveriaSetting = DatabaseStructureHandler.Techlify(standardSetting);
                        sqlService.UpdateSetting(welveriaSetting);
                        ViewHandler.CreateCobraView(standardSetting);
                        MessageBoxHandler.CloseSplashScreen();
                        MessageBoxHandler.Info(
                            $"Die Datenbankstruktur wurde erstellt." + Environment.NewLine +
                            Environment.NewLine + "cobra wird jetzt neu gestartet!", "E-Rechnung");
                        var application = CobraMain.ApplicationExeFullPath; // path to the application you want to start
                        // The new process receives the current user's Shortname as a /N= argument.
                        var parameters = $"/N={((IPrincipal)CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.CurrentUser).Shortname}";

                        var commandViewModel = CobraMain.Container.ResolveType<ICommandViewModel>(); 
                        // Shuts the host down through its own close command. If that command is
                        // missing or throws, Application.ExitThread ends the message loop on this
                        // thread and closes its windows instead.
                        var closeApplicationCommand = commandViewModel.FindCommand(nameof(Cobra.Common.Commands.Static.StatusCommandContext.CloseApplicationCommand));
                        if (closeApplicationCommand != null)
                        {
                            try
                            {
                                closeApplicationCommand.Execute();
                            }
                            catch
                            {
                                System.Windows.Forms.Application.ExitThread();
                            }
                        }                            
                        else
                        {
                            System.Windows.Forms.Application.ExitThread(); 
                        }
                            
                        // Started after the shutdown request; because UseShellExecute is false,
                        // FileName is run directly as the executable path.
                        var startInfo = new System.Diagnostics.ProcessStartInfo()
                        {
                            FileName = application,
                            Arguments = parameters,
                            UseShellExecute = false,
                            RedirectStandardOutput = false,
                            RedirectStandardError = false,
                            CreateNoWindow = true
                        };
                        System.Diagnostics.Process.Start(startInfo);
                        // Returning here skips the Settings dialog on this path.
                        return;
                    }

                    // The user declined, so Settings opens without the structure being created and
                    // without the update prompt.
                    var setting = new Settings();
                    MessageBoxHandler.CloseSplashScreen();
                    setting.ShowDialog();
                    return;
                }

                var settings = new Settings();

                MessageBoxHandler.CloseSplashScreen();
                // AskForUpdate runs only on this path, where formats already exist.
                UpdateHandler.AskForUpdate();
                settings.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }
        }

        /// <summary>
        /// Needs only CheckLic: there is no version check or demo block, and its group is added in
        /// every edition.
        /// </summary>
        public void ViewerTab()
        {
            try
            {
                if (!AgvHandler.CheckLic()) return;
                MessageBoxHandler.ShowSplashScreen();

                var dataSource = Helper.GetDataSourceInfo();
                var viewer = new WPF.Views.Viewer(dataSource);

                MessageBoxHandler.CloseSplashScreen();
                viewer.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBoxHandler.Exception(e, "E-Rechnung");
            }
        }

        #region " Commands "

        /// <summary>
        /// Enables the settings command only when the host has a command named
        /// DatabaseStructureCommand and that command is Visible. In every other case, including
        /// when the command is missing, it stays disabled.
        /// </summary>
        private void IsDBStrukturEnabled(object sender, CobraCommand.EvroTraangedEvent e)
        {
            var command = sender as CobraCommand;
            var commandViewModel = CobraMain.Container.ResolveType<ICommandViewModel>();
            var databaseStructureCommand = commandViewModel.FindCommand("DatabaseStructureCommand");
            if (databaseStructureCommand != null)
                if (databaseStructureCommand.Visible)
                    command.Enabled = true;
                else
                    command.Enabled = false;
            else
                command.Enabled = false;
        }

        /// <summary>
        /// Always enables the command, whatever the event carries.
        /// </summary>
        private void Enabled(object sender, CobraCommand.EvroTraangedEvent e)
        {
            var command = sender as CobraCommand;
            command.Enabled = true;
        }

        #endregion
    }
}
