/*
 * Runs real print jobs from frm_Print against a PrinterStandIn that is reached through
 * OnlinePrinter, while AnsweredMessageBoxes records each message box shown. Each test builds
 * segments with PrinterKit.Segments and opens the form through WithPrintForm. It sets options
 * through the form's own handlers, clicks Print on the UI thread and waits for that click to
 * return. Results come from the printer's cut counters, read before and after the job by Cuts,
 * from the request counts the PrinterStandIn keeps, and from the *PR_txt.log file a job writes
 * when cb_Log is checked. Each log is found as the one new file and deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// Print jobs through frm_Print against an own printer stand-in. The stand-in is not
    /// registered, so the program holds it offline; these tests point Common.MCU at it online
    /// (OnlinePrinter) and drive frm_Print's own handlers.
    /// </summary>
    [Collection("App")]
    public class PrintJobTests
    {
        private readonly AppFixture app;
        public PrintJobTests(AppFixture app) { this.app = app; }

        private void Segments(params string[] sTexts) => PrinterKit.Segments(app, sTexts);

        private void WithPrintForm(Action<frm_Print> act) => PrinterKit.WithForm(app, () => new frm_Print(), act);

        /// <summary>Clicks Print; the result completes once the job (and its handler) is over.</summary>
        private IAsyncResult StartPrint(frm_Print f)
        {
            // The click is queued on the main form's thread. That leaves this thread free to poll,
            // press Pause or Stop, or change the error file while the job runs.
            return app.Main.BeginInvoke((Action)(() => PrinterKit.Get<Button>(f, "btn_Print").PerformClick()));
        }

        private void Print(frm_Print f)
        {
            // If the job has not ended within 120 seconds, the test fails instead of hanging.
            Assert.True(StartPrint(f).AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(120)), "the print job did not end");
        }

        private void SetValue(frm_Print f, int iItem, string sValue)
        {
            app.Ui(() =>
            {
                // These are the user's steps: click the item label to select it, type into
                // t_InputNum, then leave the box so its Leave handler applies the value.
                PrinterKit.Call(f, "l_lbl_item_Click", iItem);
                PrinterKit.Get<TextBox>(f, "t_InputNum").Text = sValue;
                PrinterKit.Call(f, "t_InputNum_Leave", null, EventArgs.Empty);
            });
        }

        /// <summary>Half and full cuts the printer has counted, read as Setup reads them.</summary>
        private uint[] Cuts()
        {
            return app.Ui(() =>
            {
                // This refreshes stStatistics_Summary from the printer. Index 0 of the result is
                // half cuts and index 1 is full cuts, and tests compare the difference between two
                // reads.
                Common.Get_Read_Statistics_Summary();
                return new[] { Common.stStatistics_Summary.lHalfCut_Count, Common.stStatistics_Summary.lFullCut_Count };
            });
        }

        [Fact]
        public void SegmentsAndSetsPrint_WithAFullCutPerSetOrOnlyAtTheEnd_AndTheLogFileTellsThem()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                Segments("A1", "B22", "C333");
                string[] logsBefore = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log");
                WithPrintForm(f =>
                {
                    // Item 1 reads 3, one for each of the three segments.
                    Assert.Equal("3", app.Ui(() => PrinterKit.Get<Label[]>(f, "l_lbl_val")[1].Text));
                    // Item 2 becomes 2, giving two sets of the three segments, which is six
                    // labels.
                    SetValue(f, 2, "2");
                    app.Ui(() => PrinterKit.Get<CheckBox>(f, "cb_Log").Checked = true);
                    uint[] before = Cuts();
                    Print(f);
                    uint[] after = Cuts();
                    // Inside each set, segments end with half cuts and the set ends with a full
                    // cut. So 2 × (2 half + 1 full) gives 4 half and 2 full, plus six requests of
                    // kind 0x61, one for each label.
                    Assert.Equal(new uint[] { 4, 2 }, new[] { after[0] - before[0], after[1] - before[1] });
                    Assert.Equal(6, printer.Requests(0x61));
                    Assert.False(Common.bPrinting);

                    string sLog = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log").Except(logsBefore).Single();
                    string sText = File.ReadAllText(sLog);
                    File.Delete(sLog);
                    // The log must mention the set and segment numbers, up to the third segment of
                    // the second set.
                    Assert.Contains("第2套 第3段", sText);
                    // The log holds one Send line per label, six in all.
                    Assert.Equal(6, Regex.Matches(sText, "Send: \\d+ Bytes").Count);

                    // No full cut between sets: one cut at the end, a blank half-cut segment between.
                    app.Ui(() =>
                    {
                        PrinterKit.Get<CheckBox>(f, "cb_Log").Checked = false;
                        PrinterKit.Get<CheckBox>(f, "cb_NoFCBetweenSet").Checked = true;
                    });
                    before = Cuts();
                    Print(f);
                    after = Cuts();
                    // The six labels and one blank segment between the sets make 7 cuts. Only the
                    // last is full, so the result is 6 half and 1 full.
                    Assert.Equal(new uint[] { 6, 1 }, new[] { after[0] - before[0], after[1] - before[1] });
                });
                // No message box may appear during a normal job.
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void PauseHoldsTheJob_ContinueGoesOn_StopEndsIt()
        {
            using (PrinterStandIn printer = new PrinterStandIn(dSpeed: 15))
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                Segments("A1", "B2", "C3", "D4", "E5", "F6", "G7", "H8");
                WithPrintForm(f =>
                {
                    uint[] before = Cuts();
                    // iMCUPRSegCtrFinish is static, so it is zeroed to count only this job's
                    // finished labels.
                    app.Ui(() => frm_Print.iMCUPRSegCtrFinish = 0);
                    IAsyncResult job = StartPrint(f);
                    Func<int> done = () => frm_Print.iMCUPRSegCtrFinish;
                    Assert.True(PrinterKit.Until(app, () => done() >= 1, 30), "no label printed");
                    app.Ui(() => frm_Print.btn_Pause.PerformClick());
                    // The wait lets a label already under way finish. After that the count must
                    // hold for three more seconds while paused.
                    Thread.Sleep(1500);
                    int iPaused = app.Ui(done);
                    Thread.Sleep(3000);
                    Assert.Equal(iPaused, app.Ui(done));
                    // While paused, the status label shows the pause message.
                    Assert.Equal("手動暫停中...", app.Ui(() => PrinterKit.Get<Label>(f, "l_Printer_Error_Status").Text));

                    // Pressing the same button again continues the job.
                    app.Ui(() => frm_Print.btn_Pause.PerformClick());
                    Assert.True(PrinterKit.Until(app, () => done() > iPaused, 30));
                    app.Ui(() => frm_Print.btn_Stop.PerformClick());
                    Assert.True(job.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "the stopped job did not end");
                    uint[] after = Cuts();
                    uint nLabels = after[0] - before[0] + after[1] - before[1];
                    // Stop ends the job early. At least one label beyond the paused count has been
                    // cut, and fewer than all eight.
                    Assert.InRange(nLabels, (uint)iPaused + 1, 7u);
                    Assert.False(Common.bPrinting);
                    Assert.True(app.Ui(() => PrinterKit.Get<Button>(f, "btn_Print").Enabled));
                });
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void DarknessTestPrintsWithTheDeviceOffsetZeroedAndPutsItBack()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                // A non-zero offset of 2 is written first, so the test can check afterwards that
                // the job puts it back.
                Device_Configuration dev = new Device_Configuration();
                app.Ui(() =>
                {
                    Common.Get_Read_Device_Configuration(ref dev);
                    dev.OffsetDarkness = 2;
                    Common.Set_Set_Device_Configuration(dev);
                });
                // The # placeholders in this text are filled in at print time. The log later shows
                // them replaced by signed values and a temperature.
                Segments("濃度:##/## 溫度##.#℃");
                string[] logsBefore = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log");
                WithPrintForm(f =>
                {
                    // For this segment the print form hides the no-full-cut option and shows the
                    // darkness test panel.
                    Assert.False(app.Ui(() => PrinterKit.Get<CheckBox>(f, "cb_NoFCBetweenSet").Visible));
                    Assert.True(app.Ui(() => PrinterKit.Get<Panel>(f, "p_Darkness_Test").Visible));
                    app.Ui(() =>
                    {
                        PrinterKit.Get<RadioButton>(f, "ra_DarkTestOn").Checked = true;
                        PrinterKit.Get<CheckBox>(f, "cb_Log").Checked = true;
                    });
                    Print(f);
                });
                string sLog = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log").Except(logsBefore).Single();
                // The CSCD fields in the log carry the sent text as hex digits. Joining them and
                // reading the byte pairs as UTF-16 big-endian gives back the printed string.
                string sSent = string.Concat(Regex.Matches(File.ReadAllText(sLog), "\"CSCD\": \"([0-9A-F]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
                File.Delete(sLog);
                byte[] bText = Enumerable.Range(0, sSent.Length / 2).Select(i => Convert.ToByte(sSent.Substring(2 * i, 2), 16)).ToArray();
                Assert.Equal("濃度:+3/+0 溫度30.0℃", Encoding.BigEndianUnicode.GetString(bText));
                Device_Configuration after = new Device_Configuration();
                app.Ui(() => Common.Get_Read_Device_Configuration(ref after));
                // After the job, the device reads its offset of 2 again.
                Assert.Equal(2, after.OffsetDarkness);
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void PrinterErrorsMidJob_RibbonOutAsksAndResumes_CoverOpenWaitsUntilCleared()
        {
            using (PrinterStandIn printer = new PrinterStandIn(dSpeed: 20))
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                Segments("A1", "B2", "C3", "D4");
                WithPrintForm(f =>
                {
                    Label lError = PrinterKit.Get<Label>(f, "l_Printer_Error_Status");

                    // Ribbon out: the program asks; OK resumes the job on the printer.
                    uint[] before = Cuts();
                    app.Ui(() => frm_Print.iMCUPRSegCtrFinish = 0);
                    IAsyncResult job = StartPrint(f);
                    Assert.True(PrinterKit.Until(app, () => frm_Print.iMCUPRSegCtrFinish >= 1, 30));
                    // Error value 2 appears after the first label. The program asks with a box,
                    // AnsweredMessageBoxes answers it, and the job still cuts all four labels.
                    File.WriteAllText(printer.ErrorFile, "2");
                    Assert.True(job.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "the job did not end after the ribbon error");
                    Assert.Contains(boxes.Seen, s => s.StartsWith("色帶用完"));
                    uint[] after = Cuts();
                    Assert.Equal(4u, after[0] - before[0] + after[1] - before[1]);

                    // Cover open: shown without a dialog, the job waits, and goes on once cleared.
                    before = after;
                    app.Ui(() => frm_Print.iMCUPRSegCtrFinish = 0);
                    job = StartPrint(f);
                    Assert.True(PrinterKit.Until(app, () => frm_Print.iMCUPRSegCtrFinish >= 1, 30));
                    // Error value 16 is shown in the status label without a box, and Pause is
                    // disabled. Deleting the error file clears the error, and the job then
                    // finishes all four labels.
                    File.WriteAllText(printer.ErrorFile, "16");
                    Assert.True(PrinterKit.Until(app, () => lError.Visible && lError.Text.Contains("上蓋打開！"), 30));
                    Assert.False(app.Ui(() => frm_Print.btn_Pause.Enabled));
                    File.Delete(printer.ErrorFile);
                    Assert.True(job.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "the job did not end after the cover was closed");
                    after = Cuts();
                    Assert.Equal(4u, after[0] - before[0] + after[1] - before[1]);
                    // Across both runs, only the ribbon box was shown.
                    Assert.Single(boxes.Seen);
                });
            }
        }

        /// <summary>Prints with the log on and returns the log's text.</summary>
        private string PrintLogged(frm_Print f)
        {
            // The existing logs are noted first, so the job's log is the one new file. Single
            // fails if there is no new file or more than one.
            string[] logsBefore = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log");
            app.Ui(() => PrinterKit.Get<CheckBox>(f, "cb_Log").Checked = true);
            Print(f);
            string sLog = Directory.GetFiles(Environment.CurrentDirectory, "*PR_txt.log").Except(logsBefore).Single();
            string sText = File.ReadAllText(sLog);
            File.Delete(sLog);
            return sText;
        }

        [Fact]
        public void TestPatternsAndAQrCodeAtTheFullTubeHeightPrint_EveryBitmapColumnWithItsSixteenBytes()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                // Tube 8.0 mm²: 128 dots high, its Y bias 2. TESTPTN9 without its code and number.
                Segments("TESTPTN3", "TESTPTN9", "QR:A1");
                app.Ui(() =>
                {
                    // This selects tube size index 6 and takes the print height from
                    // stPrintSize[0].iItemValue at that index.
                    frm_Main.stSet.MS = 6;
                    frm_Main.stSet.iPrintHeight = frm_Main.stPrintSize[0].iItemValue[6];
                });
                WithPrintForm(f =>
                {
                    string sText = PrintLogged(f);
                    string[] columns = Regex.Matches(sText, "\"BXBT\": \"([0-9A-F]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                    // Each bitmap column gives one BXBT field, 180 + 170 + 128 = 478 for the three
                    // segments. Each field is 32 hex digits: 16 bytes, or 128 dots, the full tube
                    // height.
                    Assert.Equal(180 + 170 + 128, columns.Length);
                    Assert.All(columns, c => Assert.Equal(32, c.Length));
                    // There are three requests of kind 0x61, one for each segment.
                    Assert.Equal(3, printer.Requests(0x61));
                });
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void APcFontSegmentGoesToNewerFirmwareInChunksOfEightColumns_EachAsColumnsBytesAndBase64()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                Segments("PC 123");
                app.Ui(() =>
                {
                    frm_Main.stSeg[0].Line[0].sFontName = "DejaVu Sans";
                    // After the font name changes, bTestViolation_and_CalcLength measures and
                    // draws the segment again with the new font.
                    frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[0]);
                });
                // Firmware version 02.10 on the Mcu makes the program send the segment as BXBE
                // chunks.
                online.Mcu.sFirmwareVer = "02.10";
                WithPrintForm(f =>
                {
                    string[] chunks = Regex.Matches(PrintLogged(f), "\"BXBE\": \"([^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
                    Assert.NotEmpty(chunks);
                    // Each chunk holds 1 to 8 columns, then a byte count, then Base64 data.
                    Assert.All(chunks, c => Assert.Matches("^[1-8],[0-9]+,[A-Za-z0-9+/]+=*$", c));
                });
                Assert.Empty(boxes.Seen);
            }
        }
    }
}
