/*
 * Tests the add-on's ribbon, its Info command and whether its Einstellungen command is enabled.
 * Each test composes the add-on anew through CobraHost.LoadAddOn, so a change to
 * CobraHost.SystemInfo only shows in a later Compose. HostTest records the message boxes.
 */
using System.Linq;
using Cobra.Common;
using Cobra.Common.Commands.Extern.Interfaces;
using Cobra.Common.SystemInfo;
using EvroTra.XRechnung.Library;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    public class AddonTests : HostTest
    {
        private static IExternalModule Compose()
        {
            // Single throws unless the assembly exports exactly one IExternalModule.
            return CobraHost.LoadAddOn(typeof(Addon).Assembly).GetExportedValues<IExternalModule>().Single();
        }

        /// <summary>
        /// Takes the captions of the groups on the one tab; Single throws if the add-on shows no
        /// tab or more than one.
        /// </summary>
        private static string[] Groups(IExternalModule addon) => addon.Tabs.Single().Groups.Select(g => g.Caption).ToArray();

        [Fact]
        public void Ribbon_FollowsEditionAndVersion()
        {
            var addon = Compose();
            Assert.Equal("E-Rechnung", addon.Tabs.Single().Caption);
            Assert.Equal(new[] { "Einstellungen", "Viewer", "E-Rechnung", "Export", "Mehr" }, Groups(addon));

            // Each change to edition or version is checked on a freshly composed add-on.
            CobraHost.SystemInfo.AppType = AppType.AdressPlus;
            Assert.Equal(new[] { "Viewer", "Mehr" }, Groups(Compose()));

            // AppType stays AdressPlus here; major version 22 alone gives no tab and exactly one
            // message.
            CobraHost.SystemInfo.VersionMajor = 22;
            Assert.Empty(Compose().Tabs);
            Assert.Equal("E-Rechnung ist erst ab der Version 2023 verfügbar.", Messages.Single().Text);
        }

        [Fact]
        public void Info_NamesEditionUserVersionAndDatabase()
        {
            Command(Compose(), "Info").Execute();

            string text = Messages.Single().Text;
            Assert.StartsWith("cobra CRM E-Rechnung-Erweiterung", text);
            Assert.Contains("Benutzer Administrator (ADMIN)", text);
            Assert.Contains("Version 1.1.3.86", text);
            Assert.Contains("SQL Server SQLite", text);
            Assert.Contains("SQL Server Version " + SqlVersion(), text);
        }

        [Fact]
        public void Einstellungen_FollowsTheHostsDatabaseStructureCommand()
        {
            var command = Command(Compose(), "Einstellungen");
            // Before AddCommand the host has no DatabaseStructureCommand and the command stays
            // disabled; after it, UpdateState enables the command.
            command.UpdateState();
            Assert.False(command.Enabled);

            CobraHost.AddCommand("DatabaseStructureCommand", "Datenbankstruktur", true);
            command.UpdateState();
            Assert.True(command.Enabled);
        }

        /// <summary>
        /// Searches all groups of the one tab; Single throws if no command or more than one has the
        /// caption.
        /// </summary>
        private static Cobra.Common.Commands.Extern.Classes.CobraCommand Command(IExternalModule addon, string caption)
            => addon.Tabs.Single().Groups.SelectMany(g => g.Commands).Single(c => c.Caption == caption);

        /// <summary>
        /// Asks the SQLite database behind the host for its version, so the Info text is compared
        /// without a fixed number.
        /// </summary>
        private static string SqlVersion()
            => CobraMain.UnitOfWorkProvider.DefaultUnitOfWork.ExecuteScalar("SELECT sqlite_version()").ToString();
    }
}
