// Stand-in for DevExpress WinForms dialogs (XtraMessageBox, XtraOpenFileDialog, SplashScreenManager) and DevExpress.Utils;
// not the real library: message boxes write caption and text to the console and hand on to System.Windows.Forms,
// unless a test answers through XtraMessageBox.Answer; the splash screen opens no window.
using System;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;

    public class XtraMessageBoxArgs
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public event EventHandler<HyperlinkClickEventArgs> HyperlinkClick;
    }

    public static class XtraMessageBox
    {
        /// <summary>Set by a test to answer instead of a person: (caption, text, buttons) gives the answer.</summary>
        public static Func<string, string, MessageBoxButtons, DialogResult> Answer { get; set; }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon = MessageBoxIcon.None)
        {
            Console.WriteLine($"[{caption}] {text}");
            return Answer != null ? Answer(caption, text, buttons) : System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(XtraMessageBoxArgs args) => Show(args.Text, args.Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
    }

    public class XtraOpenFileDialog
    {
        public string InitialDirectory { get; set; }
        public string Filter { get; set; }
        public string FileName { get; private set; }

        public DialogResult ShowDialog()
        {
            using (var dialog = new OpenFileDialog { InitialDirectory = InitialDirectory, Filter = Filter })
            {
                DialogResult result = dialog.ShowDialog();
                FileName = dialog.FileName;
                return result;
            }
        }
    }
}

namespace DevExpress.XtraSplashScreen
{
    public static class SplashScreenManager
    {
        private static bool open;

        public static void ShowDefaultWaitForm(string caption, string description)
        {
            Console.WriteLine($"[{caption}] {description}");
            open = true;
        }

        public static void CloseDefaultWaitForm()
        {
            if (!open)
                throw new InvalidOperationException("Es ist kein Wartefenster geöffnet.");
            open = false;
        }
    }
}
