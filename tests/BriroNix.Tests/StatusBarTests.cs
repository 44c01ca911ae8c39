using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>Job 18: the status bar (clock, version, printer label).</summary>
    [Collection("App")]
    public class StatusBarTests
    {
        private readonly AppFixture app;
        public StatusBarTests(AppFixture app) { this.app = app; }

        [Fact]
        public void StatusBarShowsDateAndVersionAndThePrinterLabelTheCoreSerialOnClick()
        {
            app.Call("timer1_Tick", null, EventArgs.Empty);
            Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd "), app.Ui(() => app.Get<Label>("l_Status_TR").Text));
            Assert.Equal(Common.SQL.bConn_OK ? frm_Main.s_Ver : app.Main.s_Verm1, app.Ui(() => app.Get<Label>("l_Ver").Text));

            // Without the core-serial right (unregistered printer) a click only shows the serial.
            Assert.False(Common.PCID.bSetCORESNEnable && Common.MCU.lMCUIDSN != 0);
            Label l = app.Get<Label>("l_Status_MCU");
            app.Call("l_Status_MCU_Click", l, EventArgs.Empty);
            Assert.Equal("機芯序號: " + (Common.MCU.sMechnismSN.Length != 0 ? Common.MCU.sMechnismSN : Common.MCU.sCORESN), app.Ui(() => l.Text));
        }
    }
}
