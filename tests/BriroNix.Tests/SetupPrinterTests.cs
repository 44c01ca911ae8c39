using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// The Setup pages, through frm_Setup's own handlers. The items that talk to the printer run
    /// against an own printer stand-in held online (OnlinePrinter); what they change is read back
    /// from the printer with the program's Common.Get_* functions.
    /// </summary>
    [Collection("App")]
    public class SetupPrinterTests
    {
        private readonly AppFixture app;
        public SetupPrinterTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Returns the frm_Setup member named sName, typed as T, through PrinterKit.Get.
        /// </summary>
        private static T F<T>(frm_Setup f, string sName) => PrinterKit.Get<T>(f, sName);

        /// <summary>Opens page iPage and clicks its item iItem, as the operator does.</summary>
        private void Item(frm_Setup f, int iPage, int iItem)
        {
            // Both clicks run in one UI call, page first, so the page is open before its item is
            // picked.
            app.Ui(() =>
            {
                PrinterKit.Click(F<Button[]>(f, "b_Setup")[iPage]);
                PrinterKit.Click(F<Label[]>(f, "l_lbl_item")[iItem]);
            });
        }

        private void Choose(frm_Setup f, int iChoice) => app.Ui(() => PrinterKit.Click(F<Label[]>(f, "l_lbl_selectitem")[iChoice]));

        private void Press(frm_Setup f, string sButton) => app.Ui(() => PrinterKit.Click(F<Button>(f, sButton)));

        private MCU_Calibration_Data Adjustment(int MT, int MS)
        {
            MCU_Calibration_Data c = new MCU_Calibration_Data();
            app.Ui(() => Common.Get_Read_Adjustment_Data(MT, MS, c));
            // Asserting bMCURead makes a failed read fail here, instead of the test comparing the
            // empty fields of a fresh MCU_Calibration_Data.
            Assert.True(c.bMCURead);
            return c;
        }

        private Device_Configuration DeviceConfiguration()
        {
            Device_Configuration d = new Device_Configuration();
            app.Ui(() => Assert.True(Common.Get_Read_Device_Configuration(ref d)));
            return d;
        }

        [Fact]
        public void RangeAppliesTheSegmentLengthToTheChosenSegments_ARefusedRangeChangesNothing()
        {
            app.NewLabelWithSegments(0, "R1", "R2", "R3");
            // Makes the first segment current, so the length typed below is set on it.
            app.Ui(() => frm_Main.Set_p_Seg_CurrentPtr(frm_Main.p_Seg[0].p_Bmp, EventArgs.Empty));
            string sFile = Path.Combine(Path.GetTempPath(), "brironix-" + Path.GetRandomFileName() + ".ETB");
            string[] Saved()
            {
                app.Ui(() => frm_Main.FileWriteJson(sFile, frm_Main.stSeg.Length, true));
                // Saves the job as JSON and collects every "SL" value in file order, one per
                // segment, as the stored lengths.
                return System.Text.RegularExpressions.Regex.Matches(File.ReadAllText(sFile), "\"SL\": (\\d+)").Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value).ToArray();
            }

            IAsyncResult menu = app.Begin(() => app.Call("b_btn_menu_Click", 1));
            frm_Setup f = app.WaitForm<frm_Setup>();
            Item(f, 0, 1);
            // Leaving the box commits the typed 30, which Saved then shows as 300 for the current
            // segment.
            app.Ui(() => { F<TextBox>(f, "t_SegLength").Text = "30"; PrinterKit.Call(f, "t_SegLength_Leave", f, EventArgs.Empty); });
            IAsyncResult range = app.Begin(() => PrinterKit.Click(F<Button>(f, "b_Range")));
            frm_SetupRange r = app.WaitForm<frm_SetupRange>();
            void Ok(string sFrom, string sTo) => app.Ui(() =>
            {
                AppFixture.Find<TextBox>(r, "t_From").Text = sFrom;
                AppFixture.Find<TextBox>(r, "t_To").Text = sTo;
                // OK is clicked through Begin because a refusal shows a modal message box that the
                // test answers next.
                app.Begin(() => AppFixture.Find<Button>(r, "b_OK").PerformClick());
            });
            Ok("3", "1");
            // A From above To is refused with this message, and the saved lengths show that only
            // the first segment changed.
            Assert.Equal("請輸入介於 1 和 3 的值", app.AnswerMessageBox(DialogResult.OK));
            Assert.Equal(new[] { "300", "200", "200" }, Saved());
            Ok("1", "3");
            // End(range) returns only once the accepted range has ended the b_Range click.
            app.End(range);
            app.Ui(() => f.Close());
            app.End(menu);

            // All three segments now carry 300.
            Assert.Equal(new[] { "300", "300", "300" }, Saved());
            File.Delete(sFile);
        }

        [Fact]
        public void AutomaticLength_ThenATypedLengthInTheBox_GivesThatLength()
        {
            app.NewLabel(0);
            PrinterKit.WithForm(app, () => new frm_Setup(), f =>
            {
                Item(f, 0, 1);
                // The automatic-length button stores 0 as the segment length.
                Press(f, "b_SegLengthAuto");
                Assert.Equal(0, frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength);
                app.Ui(() =>
                {
                    TextBox t = F<TextBox>(f, "t_SegLength");
                    // A left click on the box followed by two appended digits gives 35, which the
                    // Leave handler stores as 350, ten times the entry as in the range test.
                    PrinterKit.Call(f, "t_SegLength_MouseClick", t, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                    t.Text += "3";
                    t.Text += "5";
                    PrinterKit.Call(f, "t_SegLength_Leave", t, EventArgs.Empty);
                });
                Assert.Equal(350, frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength);
            });
        }

        [Fact]
        public void BasicPage_PrintSizeReadsItsCalibration_HalfCutDepthIsWrittenForEverySize()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                PrinterKit.Segments(app, "A1");
                // 0xFE in the half-cut byte shows as -2 on screen, its signed byte value; the
                // other fields set here are checked again after the half-cut change.
                app.Ui(() => Common.Set_Set_Adjustment_Data(0, 2, new MCU_Calibration_Data { bHorizontal = 1, bVertical = 2, bHalf_Cut = 0xFE, bFull_Cut = 1 }));
                PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                {
                    Item(f, 0, 0);
                    // Choice 2 on the print-size item sets MS to 2 and takes the print height from
                    // that column of the size table.
                    Choose(f, 2);
                    Assert.Equal(2, frm_Main.stSet.MS);
                    Assert.Equal(frm_Main.stPrintSize[0].iItemValue[2], frm_Main.stSet.iPrintHeight);
                    // The value label of the half-cut item shows the depth read for the newly
                    // chosen size.
                    Assert.Equal("-2", app.Ui(() => F<Label[]>(f, "l_lbl_val")[4].Text));

                    Item(f, 0, 4);
                    Assert.Equal("-2", app.Ui(() => F<Label>(f, "l_HalfCut").Text));
                    // One step up from -2 gives -1, which is stored as byte 0xFF.
                    Press(f, "b_HalfCut_Plus");
                    Assert.Equal("-1", app.Ui(() => F<Label>(f, "l_HalfCut").Text));
                });
                // The changed depth is written for every print size, not just MS 2, so each one
                // reads back 0xFF.
                for (int ms = 0; ms < frm_Main.stPrintSize[0].iItemValue.Length; ms++)
                    Assert.Equal(0xFF, Adjustment(0, ms).bHalf_Cut);
                MCU_Calibration_Data c = Adjustment(0, 2);
                // Horizontal, vertical and full cut of MS 2 keep 1, 2 and 1, so only the half-cut
                // byte was rewritten.
                Assert.Equal(new byte[] { 1, 2, 1 }, new[] { c.bHorizontal, c.bVertical, c.bFull_Cut });
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void AdvancedPage_PrintPositionFullCutDepthDensityAndLowTemperatureModeReachThePrinter()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                PrinterKit.Segments(app, "A1");
                PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                {
                    Item(f, 1, 0);
                    Press(f, "b_Horizontal_Plus");
                    Press(f, "b_Horizontal_Plus");
                    Press(f, "b_Vertical_Minus");
                    // Two plus presses and one minus press give offsets (+2, -1); the -1 is stored
                    // as 0xFF.
                    Assert.Equal("(+2, -1)", app.Ui(() => F<Label[]>(f, "l_lbl_val")[0].Text));

                    Item(f, 1, 7);
                    Press(f, "b_FullCut_Minus");
                    Assert.Equal("-1", app.Ui(() => F<Label>(f, "l_FullCut").Text));

                    Item(f, 1, 3);
                    Choose(f, 5);
                    Item(f, 1, 8);
                    Choose(f, 1);
                });
                MCU_Calibration_Data c = Adjustment(0, 4);
                // The position and the full-cut depth land in the record for MT 0, MS 4, and the
                // full-cut -1 also reaches MS 0, so that depth too is written beyond a single
                // size.
                Assert.Equal(new byte[] { 2, 0xFF, 0xFF }, new[] { c.bHorizontal, c.bVertical, c.bFull_Cut });
                Assert.Equal(0xFF, Adjustment(0, 0).bFull_Cut);
                Device_Configuration d = DeviceConfiguration();
                // The test expects choice 5 of item 3 to be stored as darkness offset 2, and
                // choice 1 of item 8 to turn low speed on.
                Assert.Equal(2, d.OffsetDarkness);
                Assert.Equal(1, d.EnableLowSpeed);
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void AdvancedPage_FullCutDepthOpenedFirstOnceThePrinterIsOnline_IsThatOfThePrintSize()
        {
            app.NewLabel(0);
            // Waits up to 60 s until the printer is offline and no connect attempt is running, so
            // Setup opens without a printer.
            Assert.True(PrinterKit.Until(app, () => !app.Main.bMCU_INIT_CONNECT_Running && !Common.MCU.bMCUOnline, 60));
            using (PrinterStandIn printer = new PrinterStandIn())
                PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                {
                    // The advanced page is opened while offline, and only after that is the
                    // printer brought online.
                    app.Ui(() => PrinterKit.Click(F<Button[]>(f, "b_Setup")[1]));
                    using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
                    using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
                    {
                        PrinterKit.Segments(app, "A1");
                        app.Ui(() => Common.Set_Set_Adjustment_Data(0, 4, new MCU_Calibration_Data { bFull_Cut = 2 }));
                        // Opening the full-cut item reads the depth written just above for MS 4,
                        // so it shows +2.
                        app.Ui(() => PrinterKit.Click(F<Label[]>(f, "l_lbl_item")[7]));
                        Assert.Equal("+2", app.Ui(() => F<Label>(f, "l_FullCut").Text));
                        Press(f, "b_FullCut_Minus");
                        // One step down from +2 writes 1 back to the same record.
                        Assert.Equal(1, Adjustment(0, 4).bFull_Cut);
                        Assert.Empty(boxes.Seen);
                    }
                });
        }

        [Fact]
        public void OthersPage_AnEmptyStoredAliasShowsTheDefaultAliasInTheBox()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                PrinterKit.Segments(app, "A1");
                online.Mcu.sPrinterName = "";
                PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                {
                    Assert.Equal(app.Ui(() => "Alias_UserDefine".Lang()), app.Ui(() => F<RadioButton[]>(f, "rb_TP_Alias")[1].Text));
                    // The box then holds sTPSNPR from its sixth character on.
                    Assert.Equal(online.Mcu.sTPSNPR.Substring(5), app.Ui(() => F<TextBox>(f, "t_TP_Alias").Text));
                });
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void OthersPage_ShowsPrinterInformationAndStatistics_AndWritesTheAlias()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                PrinterKit.Segments(app, "A1");
                string[] expected = app.Ui(() => new[]
                {
                    "TPI_Model".Lang() + "Model_0x81".Lang(), "TPI_SN".Lang() + "ET81A24000500",
                    "TPI_FW".Lang() + "01.36/01.07", "TPI_HOUR".Lang() + "10.0" + "TPI_Unit_H".Lang()
                });
                PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                {
                    Item(f, 2, 2);
                    string[] info = app.Ui(() => F<Label[]>(f, "l_TubePrinterInfo").Select(l => l.Text).ToArray());
                    Assert.Equal(expected, new[] { info[0], info[1], info[3], info[4] });

                    Item(f, 2, 3);
                    app.Ui(() =>
                    {
                        // The radio button is checked and the box filled before the click, so the
                        // click handler finds the new alias already in place.
                        F<RadioButton[]>(f, "rb_TP_Alias")[1].Checked = true;
                        F<TextBox>(f, "t_TP_Alias").Text = "Line 3";
                        PrinterKit.Click(F<RadioButton[]>(f, "rb_TP_Alias")[1]);
                    });
                    Assert.Equal("Line 3", app.Ui(() => F<Label[]>(f, "l_lbl_val")[3].Text));
                });
                // Clearing the cached name and reading the device information again shows that the
                // alias reached the printer, which returns it with a leading "1".
                online.Mcu.sPrinterName = null;
                app.Ui(() => Common.Get_Read_Factory_Device_Information(online.Mcu));
                Assert.Equal("1Line 3", online.Mcu.sPrinterName);
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void OthersPage_ChosenLanguageIsStoredAndLangGivesItsColumn()
        {
            // iOther is always a language other than the current one: 2 when the current one is 0,
            // otherwise 0.
            ushort iSaved = Common.iLanguage, iOther = (ushort)(Common.iLanguage == 0 ? 2 : 0);
            try
            {
                app.NewLabel(0);
                using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
                    PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                    {
                        Item(f, 2, 0);
                        Choose(f, iOther);
                    });
                // The choice is written to the Setup/Language key of TP20.ini in the app data
                // folder.
                Assert.Equal(iOther.ToString(), new IniManager(Path.Combine(app.sAppData, "TP20.ini")).ReadIniFile("Setup", "Language", ""));
                Assert.Equal(iOther == 0 ? "軟體語言" : "Language", app.Ui(() => "SWLanguage".Lang()));
            }
            finally
            {
                // Restores only the in-memory language; the ini value written above is left as it
                // is.
                Common.iLanguage = iSaved;
            }
        }

        /// <summary>An update file as the update protocol reads it: a 128-byte header (file length,
        /// packet size, packet count, name at 32), then packets of packet size + 4 bytes.</summary>
        private static string UpdateFile(string sDir, string sName, int nPackets)
        {
            const int iPacket = 128;
            // Worked: with 4 packets the file is 128 + 4 × 132 = 656 bytes.
            byte[] b = new byte[128 + nPackets * (iPacket + 4)];
            int iLength = nPackets * iPacket;
            // The data length is written big-endian in bytes 0 to 3: 4 packets give 512, so b[2] =
            // 2 and the other three bytes are 0.
            b[0] = (byte)(iLength >> 24); b[1] = (byte)(iLength >> 16); b[2] = (byte)(iLength >> 8); b[3] = (byte)iLength;
            b[5] = iPacket;
            // Packet size and count take one byte each here, so this layout holds only counts
            // below 256.
            b[7] = (byte)nPackets;
            System.Text.Encoding.ASCII.GetBytes(sName).CopyTo(b, 32);
            for (int i = 128; i < b.Length; i++)
                b[i] = (byte)i;
            string sPath = Path.Combine(sDir, sName);
            File.WriteAllBytes(sPath, b);
            return sPath;
        }

        [Fact]
        public void FirmwareAndBitmapUpdateFromAFileRunTheUpdateProtocolToTheEnd()
        {
            string sDir = Path.Combine(Path.GetTempPath(), "brironix-update-" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            // The automatic-update settings are saved here and put back in finally, whatever the
            // update did to them.
            struct_AutoUpdateFirmWare savedAuto = frm_Main.stAutoUpdateFirmware;
            try
            {
                using (PrinterStandIn printer = new PrinterStandIn())
                using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
                using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
                {
                    PrinterKit.Segments(app, "A1");
                    string sDone = app.Ui(() => "FWUpdateOKTPRestart".Lang());
                    foreach (string sFile in new[] { UpdateFile(sDir, "Zenvorix_ME1UpdateV0137.me1", 4), UpdateFile(sDir, "Zenvorix_BMPListV0108.mebl", 3) })
                    {
                        bool bBitmap = sFile.EndsWith(".mebl");
                        frm_Setup form = null;
                        PrinterKit.WithForm(app, () => new frm_Setup(), f =>
                        {
                            form = f;
                            Item(f, 2, 1);
                            // The file button is clicked through BeginInvoke because it shows a
                            // file dialog that PrinterKit.ChooseFile answers from this thread.
                            IAsyncResult choose = app.Main.BeginInvoke((Action)(() => PrinterKit.Click(F<Button>(f, "button_SelectFile"))));
                            PrinterKit.ChooseFile(app, sFile);
                            Assert.True(choose.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)));
                            Assert.True(app.Ui(() => F<Button>(f, "button_Active").Enabled));
                            app.Ui(() => F<Button>(f, "button_Active").PerformClick());
                            // The printer restarts after the flash write; the program waits for it,
                            // tells the operator and closes Setup.
                            Assert.True(PrinterKit.Until(app, () => f.IsDisposed, 60), app.Ui(() => F<Label>(f, "l_FirmwareUpdateStatus").Text));
                        });
                        // Each update uses six consecutive command codes starting from its first.
                        // The third code after the first is requested once per packet, 4 times for
                        // firmware and 3 for the bitmap list, and the others once each. The two
                        // ranges do not overlap, so counts from the firmware run do not add to the
                        // bitmap ones.
                        byte bFirst = (byte)(bBitmap ? 0x38 : 0x30);
                        for (byte b = bFirst; b <= bFirst + 5; b++)
                            Assert.Equal(b == bFirst + 3 ? (bBitmap ? 3 : 4) : 1, printer.Requests(b));
                        // Only the bitmap run sends 0x10, and it sends it once.
                        Assert.Equal(bBitmap ? 1 : 0, printer.Requests(0x10));
                        // The recorder still holds the firmware run's message during the bitmap
                        // run, so one box is skipped there; each run shows only the done message.
                        Assert.Equal(new[] { sDone }, boxes.Seen.Skip(bBitmap ? 1 : 0));
                    }
                }
            }
            finally
            {
                frm_Main.stAutoUpdateFirmware = savedAuto;
                Directory.Delete(sDir, true);
            }
        }
    }
}
