using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The status bar (clock, version, printer label).</summary>
    [Collection("App")]
    public class StatusBarTests
    {
        private readonly AppFixture app;
        public StatusBarTests(AppFixture app) { this.app = app; }

        [Fact]
        public void OpenJobShowsDateAndVersionAndThePrinterLabelTheCoreSerialOnClick()
        {
            Assert.True(PrinterKit.Until(app, () => Common.SQL.bConn_OK && Common.MCU.iErrorNo == 5, 90), "no database or no printer at start");
            app.NewLabel(0);
            Assert.True(app.Ui(() => app.Get<Timer>("timer1").Enabled));
            Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd "), app.Ui(() => app.Get<Label>("l_Status_TR").Text));
            Assert.Equal("20250313_V1.02.00R", app.Ui(() => app.Get<Label>("l_Ver").Text));

            // Without the core-serial right (unregistered printer) a click only shows the serial.
            Label l = app.Get<Label>("l_Status_MCU");
            app.Call("l_Status_MCU_Click", l, EventArgs.Empty);
            Assert.Equal("機芯序號: CORE24000500", app.Ui(() => l.Text));
        }
    }
}
