using System;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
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
            // Waits up to 90 s for the database connection and for the printer to report error
            // number 5, the state this test's click expects.
            Assert.True(PrinterKit.Until(app, () => Common.SQL.bConn_OK && Common.MCU.iErrorNo == 5, 90), "no database or no printer at start");
            app.NewLabel(0);
            // Opening a job starts timer1.
            Assert.True(app.Ui(() => app.Get<Timer>("timer1").Enabled));
            // The clock label begins with today's date in yyyy/MM/dd form, followed by a space.
            Assert.StartsWith(DateTime.Now.ToString("yyyy/MM/dd "), app.Ui(() => app.Get<Label>("l_Status_TR").Text));
            Assert.Equal("20250313_V1.02.00R", app.Ui(() => app.Get<Label>("l_Ver").Text));

            // Without the core-serial right (unregistered printer) a click only shows the serial.
            Label l = app.Get<Label>("l_Status_MCU");
            app.Call("l_Status_MCU_Click", l, EventArgs.Empty);
            Assert.Equal("機芯序號: CORE24000500", app.Ui(() => l.Text));
        }

        [Fact]
        public void APrinterWithoutSerialNumberOrMachineCodeIsShownWithoutThem()
        {
            app.NewLabel(0);
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            {
                // Registered, but its serial number and machine code were not read.
                online.Mcu.iErrorNo = 0;
                online.Mcu.sPrinterSN = online.Mcu.sMachine_Code = "";
                online.Mcu.sTPSNPR = null;
                // A direct tick rebuilds the label, which then holds only the caption and ": ".
                app.Call("timer1_Tick", null, EventArgs.Empty);
                Assert.Equal("lbl_TBPrinter".Lang() + ": ", app.Ui(() => app.Get<Label>("l_Status_MCU").Text));
            }
        }

        [Fact]
        public void WithTheRightAClickOnTheSerialSetsTheCoreSerialInThePrinter()
        {
            // The right is a static setting, so it is saved here and restored in finally.
            bool bSaved = Common.PCID.bSetCORESNEnable;
            app.NewLabel(0);
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            {
                try
                {
                    // The right, and the printer as SQL_MCUID leaves a registered one.
                    Common.PCID.bSetCORESNEnable = true;
                    online.Mcu.lMCUIDSN = 180000500;
                    online.Mcu.iErrorNo = 0;
                    online.Mcu.sCORESN = online.Mcu.sMechnismSN;
                    Label l = app.Get<Label>("l_Status_MCU");
                    // A tick shows the printer again; one click shows the serial, the next opens
                    // frm_CoreSN (in one go, so the running timer does not come between).
                    string ClickAfterTick()
                    {
                        app.Call("timer1_Tick", null, EventArgs.Empty);
                        app.Call("l_Status_MCU_Click", l, EventArgs.Empty);
                        return l.Text;
                    }
                    string sShown = null;
                    // The whole sequence runs through Begin because the second click opens the
                    // modal frm_CoreSN and returns only when it closes.
                    IAsyncResult r = app.Begin(() => { sShown = ClickAfterTick(); app.Call("l_Status_MCU_Click", l, EventArgs.Empty); });
                    frm_CoreSN f = app.WaitForm<frm_CoreSN>();
                    Assert.Equal("機芯序號: CORE24000500", sShown);
                    void Ok(string s) => app.Ui(() =>
                    {
                        AppFixture.Find<TextBox>(f, "t_CoreSN").Text = s;
                        app.Begin(() => AppFixture.Find<Button>(f, "b_OK").PerformClick());
                    });
                    // Text that is not alphanumeric is refused with a message box, and the dialog
                    // stays open for the next entry.
                    Ok("機芯1");
                    Assert.Equal("請輸入英數字", app.AnswerMessageBox(DialogResult.OK));
                    Ok("CORE-NEW-7");
                    // The accepted serial closes the dialog, so the clicks started above return.
                    app.End(r);

                    // After a fresh tick, one click shows the newly written serial.
                    Assert.Equal("機芯序號: CORE-NEW-7", app.Ui(ClickAfterTick));
                }
                finally
                {
                    Common.PCID.bSetCORESNEnable = bSaved;
                }
            }
        }
    }
}
