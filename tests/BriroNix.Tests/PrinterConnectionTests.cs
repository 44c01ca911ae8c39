using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// From the program's start: plugging a printer (a stand-in linked as /dev/ttyUSB7) makes
    /// the WMI watcher rescan (AddUsbDectionEvent → MCU_INIT); the printer is probed, read and named
    /// in the status label; the maker's database does not know it, so the program holds it offline
    /// (M0005). Unplugging it rescans again and drops it.
    /// </summary>
    [Collection("App")]
    public class PrinterConnectionTests
    {
        private const string sDev = "/dev/ttyUSB7";
        private readonly AppFixture app;
        public PrinterConnectionTests(AppFixture app) { this.app = app; }

        private bool Listed() => frm_Main.TubePrinter_Exist_List.Any(p => p != null && p.sCOMportName == sDev);

        private bool Settled() => !app.Main.bMCU_INIT_CONNECT_Running && !Common.MCU.bMCUOnline;

        [Fact]
        public void PluggingAPrinterRescansNamesItAndHoldsItOffline_UnpluggingDropsIt()
        {
            Assert.False(File.Exists(sDev), sDev + " is in use");
            Label lStatus = app.Get<Label>("l_Status_MCU");
            ComboBox cbPrinters = app.Get<ComboBox>("cb_TubePrinter");
            List<string> texts = new List<string>();
            EventHandler record = (s, e) => texts.Add(lStatus.Text);
            app.Ui(() => lStatus.TextChanged += record);
            Assert.True(PrinterKit.Until(app, Settled, 60));

            try
            {
                using (PrinterStandIn printer = new PrinterStandIn(sDev))
                {
                    string sPrefix = "lbl_TBPrinter".Lang() + ": ";
                    Assert.True(PrinterKit.Until(app, () => Listed() && Settled() && lStatus.Text == sPrefix + "主板錯誤M0005", 180), string.Join(" | ", app.Ui(() => texts.ToArray())));
                    // Before M0005 the label named the active printer (its alias or serial).
                    string[] sStates = { "lbl_Identifying".Lang(), "lbl_Offline".Lang(), "主板錯誤M0005" };
                    Assert.Contains(app.Ui(() => texts.ToArray()), t => t.StartsWith(sPrefix) && t.Length > sPrefix.Length && !sStates.Contains(t.Substring(sPrefix.Length)));
                    Assert.Equal("ET81A24000500", frm_Main.TubePrinter_Exist_List.First(p => p.sCOMportName == sDev).sPrinterSN);
                    Assert.Equal("01.36", Common.MCU.sFirmwareVer);
                    Assert.Equal(FWIDClass.ME_1_Series, Common.MCU.iFWIDClass);
                    // Read from the printer that became the active one (either stand-in): calibration,
                    // motor speed and the font file.
                    Assert.Equal(new object[] { (byte)3, (ushort)500, "ETFONT_STUB.BIN" },
                        new object[] { Common.MCU.Calib_Darkness, Common.MCU.iMotor1, frm_Main.Font_File_Information.File_Name });
                    // The selector shows when more than one printer answers (the shared stand-in on
                    // /dev/ttyUSB9 is the other one).
                    Assert.Equal(frm_Main.TubePrinter_Exist_List.Length >= 2, app.Ui(() => cbPrinters.Visible));

                    // The rescan after unplugging ends with the shared stand-in on /dev/ttyUSB9
                    // connected and held offline again, or (if it is gone or busy elsewhere) with
                    // no printer: offline for longer than a probe's 5 s heartbeat timeout.
                    int iUnplugged = app.Ui(() => texts.Count);
                    printer.Unplug();
                    DateTime dtOffline = DateTime.MaxValue;
                    Assert.True(PrinterKit.Until(app, () =>
                    {
                        bool bRescanned = texts.Skip(iUnplugged).Contains(sPrefix + "lbl_Identifying".Lang()) && !Listed() && Settled();
                        if (!bRescanned || lStatus.Text != sPrefix + "lbl_Offline".Lang())
                            dtOffline = DateTime.MaxValue;
                        else if (dtOffline == DateTime.MaxValue)
                            dtOffline = DateTime.Now;
                        return bRescanned && (lStatus.Text == sPrefix + "主板錯誤M0005" || DateTime.Now - dtOffline > TimeSpan.FromSeconds(15));
                    }, 180), string.Join(" | ", app.Ui(() => texts.ToArray())));
                    Assert.False(app.Ui(() => cbPrinters.Visible));
                }
            }
            finally
            {
                app.Ui(() => lStatus.TextChanged -= record);
            }
        }

        [Fact]
        public void AnUnpluggedPrinterAnswersNoHeartbeat()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter p = new OnlinePrinter(app, printer.Link))
            {
                // Unplugged while its port is open: the request cannot be written.
                app.Ui(() => p.Mcu.COMport.Open());
                Assert.True(app.Ui(() => Common.Get_Heartbeat(5)));
                printer.Unplug();
                Assert.False(app.Ui(() => Common.Get_Heartbeat(1)));
                // Unplugged while closed: its port does not open.
                app.Ui(() => p.Mcu.COMport.Close());
                Assert.False(app.Ui(() => Common.RetryMCUCOMportOpen()));
            }
        }
    }
}
