using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Cobra.Common;
using DevExpress.XtraEditors;
using Xunit;

// The host stand-in is one static program, as the real host is: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace EvroTra.XRechnung.Tests
{
    /// <summary>
    /// Base of the tests: a fresh host for each test; message boxes are recorded and answered with Answer.
    /// </summary>
    public abstract class HostTest
    {
        protected readonly List<(string Caption, string Text)> Messages = new List<(string, string)>();
        protected DialogResult Answer = DialogResult.OK;

        protected HostTest()
        {
            CobraHost.Reset();
            XtraMessageBox.Answer = (caption, text, buttons) =>
            {
                Messages.Add((caption, text));
                return Answer;
            };
        }
    }
}
