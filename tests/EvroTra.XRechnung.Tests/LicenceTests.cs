/*
 * Checks that AgvHandler.CheckLic refuses both a missing licence file and a licence file with no
 * licence in it, each with its own message, and passes the demo version without adding a message.
 */
using System.IO;
using System.Text;
using Cobra.Common;
using EvroTra.XRechnung.Common.Handler;
using Xunit;

namespace EvroTra.XRechnung.Tests
{
    public class LicenceTests : HostTest
    {
        [Fact]
        public void CheckLic_RefusesEveryLicence_DemoPasses()
        {
            Assert.False(AgvHandler.CheckLic());
            Assert.Equal("Es wurde keine Lizenzdatei gefunden.", Messages[0].Text);

            // Writes a UTF-16 file holding only an empty Licence element, so a file is found but
            // no licence is in it.
            File.WriteAllText(Path.Combine(CobraMain.SystemPath, "Winplus.lic"), "<Licence />", Encoding.Unicode);
            Assert.False(AgvHandler.CheckLic());
            Assert.Equal("Es ist keine Lizenz vorhanden.", Messages[1].Text);

            CobraHost.SystemInfo.DemoVersion = true;
            Assert.True(AgvHandler.CheckLic());
            // The demo pass adds no message, so only the two refusal messages are present.
            Assert.Equal(2, Messages.Count);
        }
    }
}
