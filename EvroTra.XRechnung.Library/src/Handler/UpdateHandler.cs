/*
 * Compares a version file published on GitHub with the running add-in version and shows the result
 * in an Update dialog. CheckUpdateAsync downloads the version text. If that version is newer, it
 * also downloads the release notes and keeps only the sections for versions newer than the current
 * one. The user's automatic-update preference (Yes, No or Null) is read and written through
 * Helper, shown as the dialog checkbox, and saved when the user confirms. AskForUpdate asks for
 * the preference while it is Null; otherwise it and CheckForUpdate run a quiet check only when the
 * preference is Yes.
 */
using EvroTra.XRechnung.Common.Handler;
using EvroTra.XRechnung.WPF.Views;
using System;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

namespace EvroTra.XRechnung.Library.Handler
{
    internal class UpdateHandler
    {
        /// <summary>
        /// Set once from Helper.Version when the type is first used. It is the baseline for both
        /// the update test and the release-note filter.
        /// </summary>
        public static Version Version { get; private set; } = Helper.Version;
        /// <summary>
        /// Returns to the caller at the first await. Exceptions inside the try block are caught and
        /// logged here. With showMessage false there is no splash screen and no status dialog; only
        /// the update-available dialog can appear.
        /// </summary>
        internal static async void CheckUpdateAsync(bool showMessage = true)
        {
            if (showMessage)
                MessageBoxHandler.ShowSplashScreen(description: string.Empty, caption: "Update suchen");
            // Fills the dialog checkbox and decides later whether the preference needs to be
            // written back.
            bool autoSearch = Helper.GetUserUpdate() == Helper.UserUpdate.Yes;
            using (HttpClient client = new HttpClient())
            {
                try
                {
                    string url = "https://raw.githubusercontent.com/example-vendor/E-Rechnung/refs/heads/master/Current/Version.md";
                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStringAsync();
                    if (!string.IsNullOrEmpty(content))
                    {
                        Version.TryParse(content, out Version update);
                        // Compares version components numerically. For example, current 1.2.3
                        // against 1.2.10 counts as an update, because build 3 is less than 10.
                        if (Version < update)//Update available.
                        {
                            url = "https://raw.githubusercontent.com/example-vendor/E-Rechnung/refs/heads/master/Release-Notes/README.md";
                            response = await client.GetAsync(url);
                            response.EnsureSuccessStatusCode();
                            content = await response.Content.ReadAsStringAsync();

                            // "###" is removed before the split on "##". Otherwise every level-3
                            // heading, which contains "##", would start a new section.
                            content = content.Replace("###", "");
                            content = content.Replace("*", "");
                            content = content.Replace("`", "");

                            // Skip(1) drops the text before the first "##" heading.
                            var sections = content.Split(new[] { "##" }, StringSplitOptions.None).Skip(1);
                            content = "";
                            foreach (var patch in sections)
                            {
                                var lines = patch.Trim().Split('\n');
                                // The first line of each section must be a version. The first
                                // heading that does not parse ends the loop, so any later sections
                                // are dropped. Sections at or below the current version are
                                // skipped. For example, with current 1.2.0 and sections 1.3.0,
                                // 1.2.5, 1.2.0, only the first two are kept.
                                Version.TryParse(lines[0], out Version patchVersion);
                                if (patchVersion == null)
                                    break;
                                if (patchVersion <= Version)
                                    continue;
                                // Each line is trimmed and the lines are joined with
                                // Environment.NewLine. A blank line separates the versions.
                                content += string.Join(Environment.NewLine, lines.Select(s => s.Trim())) + Environment.NewLine + Environment.NewLine;
                            }
                            var dialog = new Update(
                                header: $"E-Rechnung Update {update}",
                                message1: $"Ein Update für die Contoso E-Rechnung-Erweiterung ist verfügbar.",
                                patch: content.Trim(),
                                message2: "Klicken Sie auf \"Ja\", um auf die E-Rechnung-Webseite weitergeleitet zu werden und die Erweiterung herunterzuladen.",
                                checkBoxText: "Automatisch nach Updates suchen?",
                                isChecked: autoSearch,
                                image: Update.Image.info,
                                button: Update.Button.YesNo);

                            // ShowDialog returns a nullable bool, and only true leads to saving.
                            // The preference is skipped only when it was already Yes and the box
                            // is still checked. In every other case, Yes is written if the box is
                            // checked and No if not.
                            if (dialog.ShowDialog() == true)
                            {
                                if (!(autoSearch && dialog.IsChecked))
                                {
                                    Helper.UserUpdate user = (dialog.IsChecked) ? Helper.UserUpdate.Yes : Helper.UserUpdate.No;
                                    Helper.SetUserUpdate(user);
                                }
                            }
                        }
                        else if (showMessage)//No Update available
                        {
                            var dialog = new Update(
                                header: $"E-Rechnung Update",
                                message1: $"Ihre Contoso E-Rechnung-Erweiterung ({Version}) ist auf dem neuesten Stand.",
                                message2: null,
                                patch: null,
                                checkBoxText: "Automatisch nach Updates suchen?",
                                isChecked: autoSearch,
                                image: Update.Image.ok,
                                button: Update.Button.Ok);
                            if (dialog.ShowDialog() == true)
                            {
                                if (!(autoSearch && dialog.IsChecked))
                                {
                                    Helper.UserUpdate user = (dialog.IsChecked) ? Helper.UserUpdate.Yes : Helper.UserUpdate.No;
                                    Helper.SetUserUpdate(user);
                                }
                            }
                        }
                    }
                    else if (showMessage)//Keine Daten erhalten.
                    {
                        var dialog = new Update(
                            header: $"E-Rechnung Update",
                            message1: $"Die Prüfung auf Updates konnte nicht durchgeführt werden.",
                            message2: null,
                            patch: null,
                            checkBoxText: "Automatisch nach Updates suchen?",
                            isChecked: autoSearch,
                            image: Update.Image.error,
                            button: Update.Button.Ok);
                        if (dialog.ShowDialog() == true)
                        {
                            if (!(autoSearch && dialog.IsChecked))
                            {
                                Helper.UserUpdate user = (dialog.IsChecked) ? Helper.UserUpdate.Yes : Helper.UserUpdate.No;
                                Helper.SetUserUpdate(user);
                            }
                        }
                    }
                }
                catch (HttpRequestException e)
                {
                    LoggerHandler.Exception(e);

                    if (showMessage)//Es konnte keine Internetverbindung hergestellt werden.
                    {
                        var dialog = new Update(
                            header: $"E-Rechnung Update",
                            message1: $"Es konnte keine Internetverbindung hergestellt werden.",
                            message2: e?.Message,
                            patch: null,
                            checkBoxText: "Automatisch nach Updates suchen?",
                            isChecked: autoSearch,
                            image: Update.Image.error,
                            button: Update.Button.Ok);
                        if (dialog.ShowDialog() == true)
                        {
                            if (!(autoSearch && dialog.IsChecked))
                            {
                                Helper.UserUpdate user = (dialog.IsChecked) ? Helper.UserUpdate.Yes : Helper.UserUpdate.No;
                                Helper.SetUserUpdate(user);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    LoggerHandler.Exception(e);
                    if (showMessage)
                        MessageBoxHandler.Exception(e, caption: $"E-Rechnung Update");
                }
            }
            // Closes the splash screen only after all dialogs; it was only opened when showMessage
            // is true.
            if (showMessage)
                MessageBoxHandler.CloseSplashScreen();
        }

        /// <summary>
        /// Fire-and-forget quiet check that runs only when the stored preference is Yes.
        /// </summary>
        internal static void CheckForUpdate()
        {
            if (Helper.GetUserUpdate() == Helper.UserUpdate.Yes)
                CheckUpdateAsync(false);
        }

        public static void AskForUpdate()
        {
            // While the preference is still unset (Null), only the answer is stored; no check runs on this
            // call.
            if (Helper.GetUserUpdate() == Helper.UserUpdate.Null)
            {
                DialogResult result = MessageBoxHandler.InfoYesNo(
                    "Möchten Sie automatisch nach Updates für die E-Rechnungs-Erweiterung suchen?" + Environment.NewLine +
                    "Diese Funktion stellt sicher, dass Sie stets die neuesten Features" + Environment.NewLine +
                    "und Sicherheitsverbesserungen nutzen können." + Environment.NewLine +
                    "Bitte beachten Sie, dass hierfür eine Internetverbindung erforderlich ist.",
                    "Update");
                // Any answer other than Yes, including closing the box, is stored as No.
                Helper.UserUpdate saveAnswer = result == DialogResult.Yes ? Helper.UserUpdate.Yes : Helper.UserUpdate.No;
                Helper.SetUserUpdate(saveAnswer);
            }
            else
                CheckForUpdate();
        }
    }
}
