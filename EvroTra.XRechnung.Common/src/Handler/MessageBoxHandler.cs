/*
 * Static helpers that show DevExpress message boxes for the module. Each one first closes the
 * default wait form, so no wait form is left open while the dialog waits for input. Each also logs
 * the caption, not the text, at a level that matches the dialog kind. The variants that return a
 * DialogResult hand the button the user chose back to the caller. ShowSplashScreen and
 * CloseSplashScreen wrap SplashScreenManager's default wait form, and every dialog method calls
 * the close step.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace EvroTra.XRechnung.Common.Handler
{
    public class MessageBoxHandler
    {
        public static void Show(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            // Only the caption reaches the log, at debug level; the description text is not
            // logged.
            LoggerHandler.Debug(caption);
            XtraMessageBox.Show(description, caption, MessageBoxButtons.OK);
        }

        public static DialogResult ShowYesNo(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Debug(caption);
            return XtraMessageBox.Show(description, caption, MessageBoxButtons.YesNo);
        }

        public static DialogResult YesNoCancel(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Debug(caption);
            return XtraMessageBox.Show(description, caption, MessageBoxButtons.YesNoCancel);
        }

        public static void Info(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Info(caption);
            XtraMessageBox.Show(description, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        public static void InfoHtml(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Info(caption);
            var args = new XtraMessageBoxArgs() {Caption = caption, Text = description };
            // With HTML allowed, the description can carry markup such as links; clicking a link
            // passes its target to Process.Start, which hands it to the shell to open.
            args.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            args.HyperlinkClick += (object sender, DevExpress.Utils.HyperlinkClickEventArgs e) =>
            {
                Process.Start(e.Link);
            };
            XtraMessageBox.Show(args);
        }
        public static void WarningHtml(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            // Works the same way as InfoHtml, except that the caption is logged as a warning.
            LoggerHandler.Warn(caption);
            var args = new XtraMessageBoxArgs() { Caption = caption, Text = description };
            args.AllowHtmlText = DevExpress.Utils.DefaultBoolean.True;
            args.HyperlinkClick += (object sender, DevExpress.Utils.HyperlinkClickEventArgs e) =>
            {
                Process.Start(e.Link);
            };
            XtraMessageBox.Show(args);
        }

        public static DialogResult InfoYesNo(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            // Logged at debug level even though the dialog shows the information icon.
            LoggerHandler.Debug(caption);
            return XtraMessageBox.Show(description, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);
        }

        public static void Warning(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Warn(caption);
            XtraMessageBox.Show(description, caption, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        public static DialogResult WarningShowYesNo(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Warn(caption);
            return XtraMessageBox.Show(description, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation);
        }

        public static void Error(string description, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            LoggerHandler.Error(caption);
            XtraMessageBox.Show(description, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static void Exception(Exception ex, string caption = "E-Rechnung")
        {
            CloseSplashScreen();
            // The log receives the full exception text including the stack trace, while the dialog
            // shows only the message.
            LoggerHandler.Error(ex.ToString());
            XtraMessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        public static void ShowSplashScreen(string caption = "", string description = "")
        {
            // Shows the default wait form; it stays open until CloseSplashScreen runs, which every
            // dialog method here does first.
            SplashScreenManager.ShowDefaultWaitForm(caption, description);
        }
        public static void CloseSplashScreen()
        {
            // Any exception thrown while closing is swallowed, so this can be called whether or
            // not a wait form is open.
            try
            {
                SplashScreenManager.CloseDefaultWaitForm();
            }
            catch
            {
            }
        }
    }
}
