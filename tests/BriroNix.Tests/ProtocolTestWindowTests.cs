using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// frm_ProtocolTest opened directly (the program opens it only for the maker's PCs),
    /// every command button against an own printer stand-in, each reply decoded in the window.
    /// </summary>
    [Collection("App")]
    public class ProtocolTestWindowTests
    {
        private readonly AppFixture app;
        public ProtocolTestWindowTests(AppFixture app) { this.app = app; }

        [Fact]
        public void EveryCommandButtonGetsItsReplyDecoded_SetCommandsReadBack()
        {
            using (PrinterStandIn printer = new PrinterStandIn())
            using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                PrinterKit.Segments(app, "A1");
                // Only the year and slash are matched in the date replies, so the check does not
                // depend on the time of the click.
                string sYear = DateTime.Now.Year + "/";
                // button, text boxes set before the click, what the decoded reply shows (null: a set
                // command, read back by the next step)
                var steps = new (string sButton, (string, string)[] inputs, string sShows)[]
                {
                    ("b_Heartbeat", null, "Heartbeat"),
                    ("b_Read_Machine_Status", null, "目前印字頭溫度: 30.0℃"),
                    ("b_Motor_Move_Control", null, "0x11：前進"),
                    ("b_Read_MCU_Information", null, "韌體版本: 01.36"),
                    ("b_Read_Font_File_Information", null, "檔名: ETFONT_STUB.BIN"),
                    ("b_Read_Font_Type_Information", new[] { ("t_FT", "16") }, "1號字:18x12"),
                    ("b_Read_Unique_Code_of_Ribbon_Cassette", null, " E0 04 01 50"),
                    ("b_Read_Statistics", null, "累計工作時間(秒): 36"),
                    ("b_Set_BT_State", null, "0x00：關閉"),
                    ("b_Read_BT_State", null, "藍牙模組狀態: 3"),
                    ("b_Set_Date_and_Time", null, "回應日期時間設定: " + sYear),
                    ("b_Read_Date_and_Time", null, "回應讀取日期時間: " + sYear),
                    ("b_Set_Calibration_Data", new[] { ("t_SetCali", "03"), ("t_SetCaliH", "5"), ("t_SetCaliV", "-4"), ("t_HCStep", "1"), ("t_FCStep", "-2") }, null),
                    ("b_Read_Calibration_Data", new[] { ("t_ReadCali", "03") }, "水平: 5  垂直: -4\n  半切調整: 1  全切調整: -2"),
                    ("b_Read_Motor_Speed", null, "送料馬達: 500 us"),
                    ("b_Motor_Speed_Control", new[] { ("t_MotoSpeed1", "600") }, "等候逾時"),
                    ("b_Read_Motor_Speed", null, "送料馬達: 600 us"),
                    ("b_Set_Cutter_Depth", new[] { ("t_HCStep", "2"), ("t_FCStep", "3") }, null),
                    ("b_Read_Cutter_Depth", null, "半切步數調整: 2\n全切步數調整: 3"),
                    ("b_Connection_Request", null, "0x01：同意開始連線或停止連線"),
                    ("b_Read_RFID_Content", null, "SN:100002345"),
                    ("b_Used_Cassette_List", null, "100002345 "),
                    ("bRead_Factory_Device_Infomation", null, "PrinterSN: ET81A24000500"),
                    ("b_Read_Hardware_Status", null, "SDRAMStatus : 正常"),
                    ("b_Read_BLE_Display_State", null, "0x00：關閉"),
                    ("b_Heartbeat", new[] { ("t_TimeOut", "1.5") }, "Heartbeat"),
                    ("b_Machine_Reset", null, "Reset Complete"),
                };
                // WithForm keeps the window up modally while the steps run from this thread.
                PrinterKit.WithForm(app, () => new frm_ProtocolTest(), f =>
                {
                    foreach (var step in steps)
                    {
                        // PerformClick runs the handler before returning, so the label is read
                        // after that reply has been decoded.
                        string shown = app.Ui(() =>
                        {
                            // Steps without inputs leave the boxes as the last step set them; the
                            // final heartbeat sets t_TimeOut to 1.5.
                            foreach ((string sBox, string sText) in step.inputs ?? new (string, string)[0])
                                PrinterKit.Get<TextBox>(f, sBox).Text = sText;
                            PrinterKit.Get<Button>(f, step.sButton).PerformClick();
                            return PrinterKit.Get<Label>(f, "l_RecvMsg").Text;
                        });
                        // Null marks a set command: calibration slot 03 with 5, -4, 1, -2, and
                        // cutter depth 2 and 3, each read back next.
                        if (step.sShows != null)
                            Assert.True(shown.Contains(step.sShows), step.sButton + ": " + shown);
                    }

                    // Not a printer command: it says the command moved to Set_Factory_Calibration.
                    app.Ui(() => PrinterKit.Get<Button>(f, "b_Set_System_Parameters").PerformClick());
                    // Single counts every box over the whole test, so no command step may show a
                    // dialog; the one box comes from b_Set_System_Parameters.
                    Assert.Single(boxes.Seen);
                });
                // No reply across all the steps had a bad checksum.
                Assert.Equal(0, online.Mcu.iCheckSumErrorCount);
            }
        }

        [Fact]
        public void AShortMcuInformationReplyShowsNoPictureVersion()
        {
            using (PrinterFrameTests.Line line = new PrinterFrameTests.Line())
            using (OnlinePrinter online = new OnlinePrinter(app, line.Link, false))
            {
                PrinterKit.WithForm(app, () => new frm_ProtocolTest(), f =>
                {
                    // The click waits on the UI thread for the reply, so it runs through
                    // BeginInvoke while this thread answers.
                    IAsyncResult r = app.Main.BeginInvoke((Action)(() => PrinterKit.Get<Button>(f, "b_Read_MCU_Information").PerformClick()));
                    // Index 4 of a request is its command byte.
                    Assert.Equal(0x15, line.Request()[4]);
                    // 36 bytes: machine code, sales area, firmware, build date and model, no picture version
                    byte[] reply = null;
                    // 30 zero payload bytes make a 36-byte frame: 4 header bytes, the command
                    // byte, 30 payload bytes and the checksum.
                    Common.SetFrameData(MCUCMD.Reply_MCU_Information, new byte[30], ref reply);
                    line.Send(reply);
                    // EndInvoke waits for the click handler to finish decoding before the label is
                    // read.
                    app.Main.EndInvoke(r);
                    Assert.EndsWith("圖檔版本: 無記錄(韌體00.23之後才提供)", app.Ui(() => PrinterKit.Get<Label>(f, "l_RecvMsg").Text));
                });
            }
        }
    }
}
