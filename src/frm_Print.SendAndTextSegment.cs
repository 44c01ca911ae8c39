/*
 * Builds printer commands from layout segments and runs the serial exchange that prints them.
 * MakePR_Normal fills a PR_Segment from a struct_Seg: lCalc_PR_Comp gives the segment's pixel
 * pitch, which is split into SR, BP and SO, then frame values and one CS entry per text run with
 * its position, font and hex text are set. SendMCUOneSegment sends that PR_Segment as JSON to the
 * MCU's COM port and loops over replies until the segment ends, passing progress reports to
 * SegLengthClassificationAndIncrease. PrintActionContrl sends one-byte control codes. All of them
 * share static state (iSegBP, send buffers, length accumulators, pause, stop and exit flags), so
 * each call depends on the segments handled before it.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using ZXing;

namespace BriroNix
{
    public partial class frm_Print : Form
    {
        
        /// <summary>
        /// Blocks until the MCU ends this segment. It first records the segment in iSegBP, then
        /// sends it unless it comes before iPRSkipSeg, and reads replies in a loop that also
        /// updates labels, progress and length statistics. Message boxes shown inside the loop hold
        /// it until the operator answers.
        /// </summary>
        public static void SendMCUOneSegment(PR_Segment PR_Segment, StreamWriter sw, Boolean bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature , Label l_Printer_Error_Status)
        {
            Byte[] bRecv = new Byte[1024];
            Byte[] bReply = new Byte[1024];
            Int32 iRecvLength = 0;
            Int32 iReplyLength = 0;

            //T:5n 61 n1 n2 n3 n4 n5 n0
            //R:62 n1 n2 Data1.n Data2 Data3 Data4
            //n1 MSB of n. n2 LSB of
            //n BK 結構, 
            //Data1 = 0x00, Data2, Data3, Data4 reserved for future use

            String sMessage;

            // The compact JSON is the payload sent to the MCU; null BXBT and BXBE entries are cut
            // out of it below.
            String sJSonSeg = Newtonsoft.Json.JsonConvert.SerializeObject(PR_Segment);
            // iSegBP gets one entry per repeat SP, so an index in it equals the MCU's 1-based
            // finished-segment counter minus one. Example: length 3 and SP 2 give length 5, with
            // entries 3 and 4 both set to this segment's pitch.
            Array.Resize(ref iSegBP, iSegBP.Length + PR_Segment.SP);
            for (Int32 i = 0; i < PR_Segment.SP; i++)
            {
                // For iAlign 0, 1 and 2, MakePR_Normal splits lCalc_PR_Comp's result into BP, SR
                // and SO, so this sum gives the whole segment pitch back.
                iSegBP[iSegBP.Length - 1 - i] = Convert.ToUInt16(PR_Segment.BK[0].BP + PR_Segment.SR + PR_Segment.SO); //最後有加的要先往回算
            }

            //供Debug時使用
            if ((iSegBP.Length - PR_Segment.SP) >= iPRSkipSeg)
            {
                // Reached only when the entries recorded before this call number at least
                // iPRSkipSeg: with iPRSkipSeg 3 and SP 1, the first three segments are only
                // recorded and the fourth is the first one sent. The Replace patterns match
                // Newtonsoft's compact spelling, so they remove BXBT and BXBE only when null and
                // in exactly these positions.
                sJSonSeg = sJSonSeg.Replace("\"BXBT\":null,", "");
                sJSonSeg = sJSonSeg.Replace(",\"BXBE\":null", "");

                if (bLog)
                {
                    // The indented copy goes to the log only; its patterns include the line break
                    // and the 14-space indent Newtonsoft uses at that nesting depth.
                    sMessage = Newtonsoft.Json.JsonConvert.SerializeObject(PR_Segment, Newtonsoft.Json.Formatting.Indented);
                    sMessage = sMessage.Replace("              \"BXBT\": null," + Environment.NewLine, ""); //20210902 都因線號機為靜態圖形，不需要變動格式及彈性，拿掉不合理欄位
                    sMessage = sMessage.Replace("," + Environment.NewLine + "              \"BXBE\": null", ""); //20210902 都因線號機為靜態圖形，不需要變動格式及彈性，拿掉不合理欄位
                    sw.WriteLine(sMessage);
                    sw.WriteLine(sJSonSeg);
                }

                // Encoding.ASCII turns each non-ASCII character into '?'; run text travels as hex
                // digits in CSCD, which pass through unchanged.
                Byte[] msg = System.Text.Encoding.ASCII.GetBytes(sJSonSeg);
                // bSend is a shared static buffer, refilled for every segment and logged below.
                Common.SetFrameData(MCUCMD.Print_a_Segment, msg, ref bSend);

                String sBinaryLabel=null;
                Common.ShowBinaryLabel(ref sBinaryLabel, bSend, bSend.Length, 32);
                if(bLog)
                { 
                    sw.WriteLine("Send: " + bSend.Length.ToString() + " Bytes");
                    sw.WriteLine(sBinaryLabel);
                }

                // With no port name the segment is only recorded and logged: nothing is written
                // and no reply is awaited.
                if(Common.MCU.sComPortName!="")
                { 
                    Common.MCU.COMport.Write(bSend, 0, bSend.Length);
                    if (t_TxRx != null && t_TxRx.Visible)
                    {
                        t_TxRx.AppendText("T:" + sJSonSeg + System.Environment.NewLine); //20221228 Debug
                    }
                    
                    //依線號機輸送時間及最多物件粗估時間,再設長些定逾時時間
                    //若有傳送一物件為288pixel, 計算時間=(5+(288/11.811/40))=5.61sec
                    //當 PR_Segment[0].BK[0].BP 為 0 時，也算預估秒數 5.0sec

                    bPR_Exit = false;
                    // Within this method, bPR_Exit is set only by the reply cases and the no-frame
                    // branch below, so frames that fit none of those cases keep the loop running.
                    while (!bPR_Exit)
                    {
                        // Worked example: a pitch BP + SR + SO of 944 pixels gives 944 / 11.811 =
                        // 79.9, then / 40 = 2.0, so a timeout of about 7.0 seconds.
                        Double dTimeOut_One = 5.0 + (((PR_Segment.BK[0].BP + PR_Segment.SR + PR_Segment.SO) / 11.811) / 40);
                        // While paused or force-stopped a zero timeout is passed; the no-frame
                        // branch below then shows no timeout message, and a force stop ends the
                        // loop there instead.
                        Double dI_TimeOut = ((bPrinting_ForceStop) || (bPrinting_Pause)) ? 0 : dTimeOut_One; //原為  Printing_Pause 因改作硬體暫停
                        // bGetReply returns false when a frame arrived. In bReply, byte 3 is the
                        // payload length and byte 4 the reply command code.
                        if (!Common.bGetReply(Common.MCU.COMport,ref bRecv, ref iRecvLength, ref bReply, ref iReplyLength, dI_TimeOut, sw, null))
                        {
                            // The echo shows only the payload, bReply[3] bytes from index 4, each
                            // as two upper-case hex digits.
                            if (t_TxRx != null && t_TxRx.Visible)
                            {
                                String sReply="R:";
                                for (Int32 i = 0; i < bReply[3]; i++)
                                {
                                    sReply = sReply + ((bReply[4 + i] < 16) ? "0" : "") + bReply[4 + i].ToString("X") + " ";
                                }
                                t_TxRx.AppendText(sReply + System.Environment.NewLine);
                            }

                            // Each case reads its data from bReply[5] onward; commands not listed
                            // are ignored and the loop keeps waiting.
                            switch ((MCUCMD)bReply[4])
                            {
                                case MCUCMD.Reply_Printing_State:
                                    switch ((Reply_Printing_State)bReply[5])
                                    {
                                        case Reply_Printing_State.Reply_Printing_01:
                                            break;

                                        case Reply_Printing_State.Start_Printing_02:
                                            break;

                                        // Which state ends the wait depends on PR_Segment.ST: a
                                        // nonzero ST returns once the MCU reports its buffer
                                        // cleared and ready, while ST 0 waits for state 05,
                                        // printing finished with a full cut. A stop report ends it
                                        // for any ST.
                                        case Reply_Printing_State.ClearBuffer_ReadytoRecv_03:
                                            //清緩衝區就可接收資料時結束
                                            if (PR_Segment.ST != 0)
                                            {
                                                bPR_Exit = true; //收到正確回答速離,減少以傳等候時間
                                            }
                                            break;

                                        case Reply_Printing_State.Finish_Printing_FullCut_05:
                                            //列印結束fullcut 時離開
                                            if (PR_Segment.ST == 0)
                                            {
                                                bPR_Exit = true; //收到正確回答速離,減少以傳等候時間
                                            }
                                            break;

                                        case Reply_Printing_State.Stop_Printing_07:
                                            bPR_Exit = true;
                                            break;

                                    }
                                    break;

                                case MCUCMD.Report_Repeating_Schedule:
                                    // The count is big-endian in bytes 5 and 6: 0x01, 0x02 gives
                                    // 258.
                                    iMCUReplySegCtrFinish = Convert.ToUInt16(bReply[5] * 256 + bReply[6]);
                                    // Segments skipped through iPRSkipSeg were never sent, so they
                                    // are added back to line up with iSegBP; a sum below 1 becomes
                                    // 1 so the index below stays valid.
                                    if ((iMCUReplySegCtrFinish + iPRSkipSeg) >= 1)
                                    {
                                        iMCUPRSegCtrFinish = Convert.ToUInt16(iMCUReplySegCtrFinish + iPRSkipSeg);
                                    }
                                    else
                                    {
                                        iMCUPRSegCtrFinish = 1;
                                    }

                                    Int32 si_MCUPRSegCtrFinish = System.Convert.ToInt16(iMCUPRSegCtrFinish);
                                    if(iPR_OneSet_Seg==0) iPR_OneSet_Seg = 1; //考慮到 FT/ESL 的線號機改變時，會使 iPR_OneSet_Seg = 0 . 所以再次判段
                                    // Folds the running count into 1..iPR_OneSet_Seg: with a set
                                    // of 5, count 7 becomes ((7 - 1) % 5) + 1 = 2 and count 5
                                    // stays 5.
                                    si_MCUPRSegCtrFinish = ((si_MCUPRSegCtrFinish - 1) % iPR_OneSet_Seg) + 1;
                                    iMCUPRSegCtrFinish = Convert.ToUInt16(si_MCUPRSegCtrFinish);

                                    // Lengths are counted only when Common.SQL.lPRSN is nonzero
                                    // and the count lies within iSegBP; the counter is 1-based,
                                    // hence the minus one.
                                    if ((Common.SQL.lPRSN != 0) && (iMCUPRSegCtrFinish <= iSegBP.Length))
                                    {
                                        SegLengthClassificationAndIncrease(iSegBP[iMCUPRSegCtrFinish - 1], 1);
                                    }
                                    if (t_TxRx != null)
                                    {
                                        Update_Progress();
                                    }

                                    Byte[] data = new Byte[0];
                                    // Each progress report is followed by a Read_Sensor_State
                                    // request with an empty payload; its answer comes back in this
                                    // same loop as Reply_Sensor_State. bSend2 keeps the request
                                    // apart from the segment frame in bSend.
                                    Common.SetFrameData(MCUCMD.Read_Sensor_State, data, ref bSend2); //20210915 偵測印表機狀態以防 error 錯失導致不報警，提示狀態

                                    Common.MCU.COMport.Write(bSend2, 0, bSend2.Length);
                                    break;

                                case MCUCMD.Reply_Printer_Error_Status:
                                    // A zero status clears the error label unless a force stop is
                                    // under way. It is the only place in this method that turns
                                    // bPR_TimeOutEnable back on, and only when not paused.
                                    if (bReply[5] == 0)
                                    {
                                        if (!bPrinting_ForceStop)
                                        {
                                            l_Printer_Error_Status.Visible = false;
                                            btn_Pause.Enabled = true; //20210915 列印機沒異常才能可暫停動作
                                            if (bPrinting_Pause)
                                            {
                                                l_Printer_Error_Status.Text = "手動暫停中...";
                                                l_Printer_Error_Status.Visible = true; //"手動暫停時，但錯誤狀況回復為正常
                                            }
                                            else
                                            {
                                                bPR_TimeOutEnable = true;
                                            }

                                        }
                                    }

                                    // Each bit is checked on its own, so several can act at once:
                                    // status 0x06 raises both ribbon dialogs in turn, and on
                                    // ME_1_Series 0x09 puts the material and print-head texts into
                                    // one label.
                                    if (bReply[5] != 0)
                                    {
                                        //state 2 001b Ribbon out 色帶用完
                                        //state 4 101b Ribbon breakage 色帶斷裂
                                        //state 1 000b Out of printing material 材料用完
                                        //state 8 011b High temperature of printing head 高溫橫印停止
                                        //state 16 100b Top cover is open 上蓋打開

                                        if ((bReply[5] & 2) != 0)
                                        {
                                            // The dialog is modal, so no reply is read until the
                                            // operator answers.
                                            l_Printer_Error_Status.Text = "色帶用完...";
                                            l_Printer_Error_Status.Visible = true;
                                            if (MessageBox.Show("色帶用完，更換好色帶後，按[確定]繼續..., 或[取消]列印", "色帶用完", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                                            {
                                                // Reads up to 1024 bytes per pass until BytesToRead
                                                // is 0, discarding what arrived during the dialog so
                                                // it is not handled as a new reply.
                                                while (Common.MCU.COMport.BytesToRead != 0)
                                                {
                                                    iRecvLength = Common.MCU.COMport.Read(bRecv, 0, bRecv.Length);
                                                }
                                                // Action code 5 is sent when the operator chooses to
                                                // continue.
                                                PrintActionContrl(5);
                                            }
                                            else
                                            {
                                                // Cancel runs the Stop button's click handler; this
                                                // loop still ends only once bPR_Exit is set.
                                                btn_Stop.PerformClick();

                                                l_Printer_Error_Status.Text = "色帶用完.列印程序停止中...";
                                            }
                                        }

                                        if ((bReply[5] & 4) != 0)
                                        {
                                            l_Printer_Error_Status.Text = "色帶斷裂...";
                                            l_Printer_Error_Status.Visible = true;
                                            if (MessageBox.Show("色帶斷裂，更換好色帶後，按[確定]繼續..., 或[取消]列印", "色帶斷裂", MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.OK)
                                            {
                                                while (Common.MCU.COMport.BytesToRead != 0)
                                                {
                                                    iRecvLength = Common.MCU.COMport.Read(bRecv, 0, bRecv.Length);
                                                }
                                                PrintActionContrl(5);
                                            }
                                            else
                                            {
                                                btn_Stop.PerformClick();

                                                l_Printer_Error_Status.Text = "色帶斷裂.列印程序停止中...";
                                            }
                                        }

                                        // These four bits are acted on only for the ME_1_Series
                                        // firmware class; other classes leave the label unchanged.
                                        if ((bReply[5] & 1) != 0 || (bReply[5] & 8) != 0 || (bReply[5] & 16) != 0 || (bReply[5] & 32) != 0)
                                        {
                                            if (Common.MCU.iFWIDClass == FWIDClass.ME_1_Series)
                                            {
                                                l_Printer_Error_Status.Text = "";
                                                if ((bReply[5] & 1) != 0) l_Printer_Error_Status.Text += "  材料用完！";
                                                if ((bReply[5] & 8) != 0) l_Printer_Error_Status.Text += "  印字頭過熱！";
                                                if ((bReply[5] & 16) != 0) l_Printer_Error_Status.Text += "  上蓋打開！";
                                                if ((bReply[5] & 32) != 0) l_Printer_Error_Status.Text += "  色帶卡匣錯誤！";
                                                if (l_Printer_Error_Status.Text.Length != 0)
                                                {
                                                    l_Printer_Error_Status.Text += "  (復原後會繼續)";
                                                    l_Printer_Error_Status.Visible = true;
                                                    // Pause and the reply timeout stay off until a later
                                                    // zero status turns them back on in the branch
                                                    // above.
                                                    btn_Pause.Enabled = false;
                                                    bPR_TimeOutEnable = false;
                                                }
                                            }
                                        }

                                    }
                                    break;
                                    
                                case MCUCMD.Report_Machine_Status:
                                    // Head temperature in tenths of a degree, big-endian in bytes
                                    // 10 and 11: 0x01, 0xF4 is 500, stored as 50.0.
                                    dTPHTemperature = (bReply[10] * 256 + bReply[11]) / 10f;
                                    break;
                                    
                                case MCUCMD.Reply_Sensor_State:
                                    if (bReply[4] == (byte)MCUCMD.Reply_Sensor_State)
                                    {
                                        // Bytes 5 and 6 hold sensor and ribbon state, bytes 7 and
                                        // 8 the head temperature times 10, big-endian.
                                        Common.MCU.Sensor_State = bReply[5];
                                        Common.MCU.Ribbon_State = bReply[6];
                                        Common.MCU.Thermal_Head_T_Mul10 = Convert.ToUInt16(bReply[7] * 256 + bReply[8]);
                                        dTPHTemperature = Common.MCU.Thermal_Head_T_Mul10 / 10f;

                                        // The hot-head "Pause" box is a debug aid, shown only
                                        // with the Tx/Rx debug display on.
                                        if(bReply[7]>2 && b_Show_t_TxRx)
                                        { 
                                            MessageBox.Show("Pause");
                                        }
                                        if(l_TPHTemperature!=null && l_TPHTemperature.Visible)
                                        { 
                                            l_TPHTemperature.Text = dTPHTemperature.ToString("N1") + "℃";
                                            // Application.DoEvents runs pending window messages so
                                            // the label repaints while this loop is still polling
                                            // the port.
                                            Application.DoEvents();
                                        }
                                    }
                                    else
                                    {
                                        String sReply = "不合理 R:";
                                        for (Int32 i = 0; i < bReply[3]; i++)
                                        {
                                            sReply = sReply + bReply[4 + i].ToString("X02") + " ";
                                        }
                                        PrintActionContrl(6); //收到不合理的回應， 強制停止
                                    }
                                    break;

                                case MCUCMD.Reply_Motor_Speed:
                                    break;

                                case MCUCMD.Reply_Cutter_Depth:
                                    break;

                            }

                            // iReplyLength is reset so the next bGetReply starts a new frame and does
                            // not add to the one just handled.
                            iReplyLength = 0;
                        }
                        else
                        {
                            if (bPrinting_ForceStop)
                            {
                                //20170902 強行停止之下，跳離。
                                bPR_Exit = true;
                            }
                            // The timeout message needs a nonzero timeout, bPR_TimeOutEnable on
                            // and neither stop nor pause set; an ME_1_Series error report turns
                            // bPR_TimeOutEnable off, so waiting on that error is not reported as a
                            // timeout.
                            if ((dI_TimeOut != 0) && bPR_TimeOutEnable && (bPrinting_ForceStop==false) && (bPrinting_Pause==false))
                            {
                                MessageBox.Show("線號機訊號等候逾時！");
                                bPR_Exit = true;
                            }
                        }
                    }
                }

                if (bLog)
                {
                    // Logs the last head temperature stored by either status reply, which may be
                    // from an earlier segment.
                    sw.WriteLine(dTPHTemperature.ToString("0.0") + "℃");
                    sw.WriteLine();
                }
            }
        }


        /// <summary>
        /// Sends a one-byte Printing_Action_Control frame through its own buffer bSend3 and returns
        /// without reading a reply, so bSend is left as it was.
        /// </summary>
        public static void PrintActionContrl(Byte Action_Code)
        {
            //T:5n 66 n1 n2 6f n3 n4 n5 n0
            //R:无返回

            Common.SetFrameData(MCUCMD.Printing_Action_Control, new Byte[1] { Action_Code }, ref bSend3);
            Common.MCU.COMport.Write(bSend3, 0, bSend3.Length);
            if (t_TxRx!=null && t_TxRx.Visible)
            {
                String sReply = "T:";
                for (Int32 i = 0; i< bSend3[3]; i++)
                {
                    sReply = sReply + ((bSend3[4+i]<16) ? "0" : "") + bSend3[4+i].ToString("X") + " ";
                }
                t_TxRx.AppendText(sReply + System.Environment.NewLine);
            }
        }

        /// <summary>
        /// Adds SP segments of pitch BP (pixels) to the totals iPTSG and iPTLN and to the length
        /// histogram iSegLength, then rewrites the statistics file with all of them.
        /// </summary>
        public static void SegLengthClassificationAndIncrease(UInt16 BP, UInt16 SP)
        {
            // Pixels to tenths of a millimetre: at 300 DPI, 944 pixels give 944 × 254 / 300 =
            // 799.25, rounded to 799.
            UInt16 tBP = Convert.ToUInt16(BP * 254.0 / Common.iDPI);
            iPTSG += SP;
            // Totals use the length before the clamp below, so short segments add their real
            // length to iPTLN.
            iPTLN += Convert.ToUInt32(tBP * SP);

            // Bands are 50 units wide: up to 100 (10.0 mm, shorter ones included) is index 0, 101
            // to 150 index 1, up to 951 to 1000 at index 18; 1001 to 2000 is 19 and longer is 20.
            // Example: 799 gives 798 / 50 - 1 = 14. iSegLength needs at least 21 entries.
            if (tBP <= 1000)
            {
                if (tBP <= 51) tBP = 51;
                iSegLength[(tBP - 1) / 50 - 1] += SP;
            }
            else if (tBP <= 2000)
            {
                iSegLength[19] += SP;
            }
            else
            {
                iSegLength[20] += SP;
            }

            try
            { 

                // StreamWriter with a path replaces the file, so each successful write leaves the
                // full current state: lPRSN, segment count, total length, then one line per band.
                StreamWriter sw = new StreamWriter(sPR_PRSLFileName);
                sw.WriteLine(Common.SQL.lPRSN.ToString());
                sw.WriteLine(iPTSG.ToString());
                sw.WriteLine(iPTLN.ToString());
                Int32 i;
                for (i = 0; i < (iSegLength.Length); i++)
                {
                    sw.WriteLine(iSegLength[i].ToString());
                }
                sw.Close();
            }
            catch (Exception ex)
            {
                // A failed write is only logged; the in-memory counters keep their new values and
                // the next call writes them again.
                Log.WriteFtp(ex.Message + " StreamWriter(sPR_PRSLFileName)");
            }
        }


        /// <summary>
        /// Fills PR_Segment's first block from OneSeg (pitch and margins, frame, and one CS entry
        /// per text run with offsets, font and hex text) without sending anything; it also advances
        /// lCalc_PR_Comp's running totals.
        /// </summary>
        public static void MakePR_Normal(PR_Segment PR_Segment, struct_Seg OneSeg)
        {
            UInt16 ActualPR_Length_pixel = Convert.ToUInt16(2 * (frm_Main.iFrame_GapY + frm_Main.iFrame_Width));
            // Called first with OneSeg by reference, so what it leaves in OneSeg is what the rest
            // of this method reads.
            frm_Main.bTestViolation_and_CalcLength(ref OneSeg);

            PR_Segment.BK[0].NBM = 0;
            PR_Segment.BK[0].BM = null;

            PR_Segment.SO = frm_Main.iMARGIN_PIXEL_LR; //20221006 固定左，IOS 有修改

            // tBP is the whole segment pitch in pixels, already compensated and at least the
            // minimum length; each call moves the running totals on, so it runs once per segment.
            UInt16 tBP = lCalc_PR_Comp(PR_Segment, OneSeg); //根據本次 Segment 計算 BP, PR_Segment.BK[0].BP=1 ~ 11811

            PR_Segment.BK[0].BP = OneSeg.iCalc_ActualPrintLength_pixel;
            // SR + BP + SO is made equal to tBP. With tBP 944, BP 600 and margin 24: iAlign 0
            // gives SR 24 and SO 320, 2 gives SO 24 and SR 320, 1 gives 172 each. tBP must cover
            // BP plus the margin, or Convert.ToUInt16 throws OverflowException on the negative
            // value.
            switch (frm_Main.stSet.iAlign)
            {
                case 0:
                    PR_Segment.SR = frm_Main.iMARGIN_PIXEL_LR;
                    PR_Segment.SO = Convert.ToUInt16(tBP - PR_Segment.BK[0].BP - PR_Segment.SR);
                    break;

                case 1:
                    PR_Segment.SR = Convert.ToUInt16((tBP - PR_Segment.BK[0].BP) / 2.0);
                    PR_Segment.SO = Convert.ToUInt16(tBP - PR_Segment.BK[0].BP - PR_Segment.SR);
                    break;

                case 2:
                    PR_Segment.SO = frm_Main.iMARGIN_PIXEL_LR;
                    PR_Segment.SR = Convert.ToUInt16(tBP - PR_Segment.BK[0].BP - PR_Segment.SO);
                    break;

            }
            // All frame values start at 0 and are filled only when OneSeg.iBorder is nonzero; BFT
            // takes the border type either way.
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BF.BFT = OneSeg.iBorder;
            PR_Segment.BK[0].BF.BFL = 0;
            PR_Segment.BK[0].BF.BFH = 0;
            PR_Segment.BK[0].BF.BFW = 0;
            PR_Segment.BK[0].BF.BFR = 0;

            if (OneSeg.iBorder != 0)
            {
                PR_Segment.BK[0].BF.BFW = frm_Main.iFrame_Width ;

                //BFL 列印矩形高度中央 For example: H = 64,  AstualHigh = 25, i := trunc ((64 - 25)/2) =trunc(39.33/2) = trunc(19.6) = 19. 等同頂端對齊+2最上圖形
                //BFL 列印矩形高度中央 For example: H = 64,  AstualHigh = 26, i := trunc ((64 - 26)/2) =trunc(38/2) = trunc(19) = 19. 等同頂端對齊+2最上圖形
                Int32 iBFL = Convert.ToInt16(iYBias_Offset + (frm_Main.stSet.iPrintHeight - OneSeg.iCalc_ActualPrintHeight_pixel) / 2);
                if (iBFL < 0) iBFL = 0;
                if (iBFL > 127) iBFL = 127;
                //BFT = 4
                //Types of line on the bottom frame side. For BF.BFT = 0, 1, 2, 6, the line is placed along BF.BFH. The default value is 0.
                //0: No line
                //1: Thin line
                //2: Thin Dashed Line
                //3: Thin line + BF.BFR
                //4: Thin Dashed Line + BF.BFR
                //5: Deep line + BF.BFR
                //6: Thick line
                //7: Deep line + BF.BFR
                //Note: If BFT = 3~5.7,  BF.BFR must not be 0
                PR_Segment.BK[0].BF.BFL = Convert.ToUInt16(iBFL);
                int iSel = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stPrintSize[(int)frm_Main.stSet.iPrintType], frm_Main.stSet.iPrintHeight);
                // BFH is a table offset plus the print height less half the spare height:
                // PrintHeight 64 and text height 26 give 64 - 19 = 45; height 25 gives 44.5, which
                // Convert.ToUInt16 rounds to even, 44. It is then held to 0..127 like BFL.
                int iBFH = frm_Main.stPrintSize[(int)frm_Main.stSet.iPrintType].iItemValue2[iSel] + Convert.ToUInt16(frm_Main.stSet.iPrintHeight - (frm_Main.stSet.iPrintHeight - OneSeg.iCalc_ActualPrintHeight_pixel) / 2.0);
                if (iBFH<0) iBFH= 0;
                if (iBFH > 127) iBFH = 127;
                PR_Segment.BK[0].BF.BFH = Convert.ToUInt16(iBFH);
                if ((iBFH - iBFL) < 0) iBFH = iBFL;
                
                switch (OneSeg.iBorder)
                {
                    case 0:
                    case 1:
                    case 2:
                        PR_Segment.BK[0].BF.BFR = 0;
                        break;
                    case 4:
                        // The corner value BFR is a quarter of the text height for border 4 and
                        // half of it for borders 3, 5, 6 and 7. The text offset iBorderOffset below
                        // follows the same split.
                        PR_Segment.BK[0].BF.BFR = Convert.ToUInt16((OneSeg.iCalc_ActualPrintHeight_pixel) / 4.0);
                        break;
                    case 3:
                    case 5:
                    case 6:
                    case 7:
                        PR_Segment.BK[0].BF.BFR = Convert.ToUInt16((OneSeg.iCalc_ActualPrintHeight_pixel) / 2.0);
                        break;
                }
            }

            if (PR_Segment.BK[0].CS == null)
            {
                PR_Segment.BK[0].CS = new PR_CharString[1];
                PR_Segment.BK[0].CS[0] = new PR_CharString();
            }

            //placeholder 替換
            ReplaceFuncVariable(ref OneSeg);

            // sTextAttrib is brought to sText's length before the runs are split: text "AB12" with
            // "UU" becomes "UU--", and with "UUUUU" becomes "UUUU".
            if (OneSeg.sText.Length != OneSeg.sTextAttrib.Length)
            {
                Log.WriteFtp("Internal Error P0805, sText.Length != sTextAttrib.Length");
                if (OneSeg.sTextAttrib.Length > OneSeg.sText.Length)
                {
                    OneSeg.sTextAttrib = OneSeg.sTextAttrib.Substring(0, OneSeg.sText.Length);
                }
                else
                {
                    while (OneSeg.sTextAttrib.Length < OneSeg.sText.Length)
                    {
                        OneSeg.sTextAttrib = OneSeg.sTextAttrib + "-"; //沒有定義字型高幾號
                    }
                }
            }

            // NCS is the number of runs; the loop below fills CS[0] to CS[NCS - 1], so CS is
            // resized when its length differs.
            PR_Segment.BK[0].NCS = iCalcNCS(OneSeg);
            if (PR_Segment.BK[0].NCS != PR_Segment.BK[0].CS.Length)
            {
                ClassResize(ref PR_Segment.BK[0].CS, PR_Segment.BK[0].NCS);
            }

            Int32 iAlignOffset = 0;
            // iAlignOffset matters only when iCharHV is 2: 0 for left, half the spare block length
            // for centre, all of it for right. It seeds totalValOfString.
            if (OneSeg.iCharHV != 2)
            {
                iAlignOffset = 0;
            }
            else
            {
                switch (frm_Main.stSet.iAlign)
                {
                    case 0:
                        iAlignOffset = 0;
                        break;

                    case 1:
                        if ((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) < 0)
                        {
                            PR_Segment.BK[0].BP = Convert.ToUInt16(OneSeg.iCalc_ActualPrintLength_pixel);
                            Log.WriteFtp("Debug_Event:P001");
                        }
                        iAlignOffset = Convert.ToUInt16((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) / 2);
                        break;

                    case 2:
                        if ((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) < 0)
                        {
                            PR_Segment.BK[0].BP = Convert.ToUInt16(OneSeg.iCalc_ActualPrintLength_pixel);
                            Log.WriteFtp("Debug_Event:P002");
                        }
                        iAlignOffset = Convert.ToUInt16(PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel);
                        break;
                }
            }
            // totalValOfString is the running line position: when iCharHV is not 2 it grows by
            // each line's height and is subtracted from CSOY, stacking the lines; when iCharHV is
            // 2 it becomes CSOX directly.
            Int32 totalValOfString = iAlignOffset;

            Int32 iCharStart = 0;
            Int32 ii, iLine = 0, iFontNumber, iCharLength = 0, iCharOffset = 0;
            String sCSAttrib = null;
            Byte[] bCSText;
            String sCSCD, sCSText = "";
            Boolean bNowNewLine = false;
            Int32 itj, waa, ttaa;
            for (ii = 0; ii < PR_Segment.BK[0].NCS; ii++)
            {
                // Reads the run at iCharStart and returns its length, its attribute letter and
                // whether it opens a new line.
                SplitCharString(OneSeg.sText, OneSeg.sTextAttrib, ref iCharStart, ref iCharLength, ref sCSAttrib, ref bNowNewLine);

                // bNowNewLine marks the start of a new text line. It moves on to the next Line entry
                // and resets the running x offset iCharOffset.
                if (bNowNewLine)
                {
                    iLine++;
                    iCharOffset = 0;
                }

                // Font numbers count down from N_FONTS: with N_FONTS 10 and the height found at
                // index 3, iFontNumber is 7, and N_FONTS - iFontNumber reads index 3 again below.
                iFontNumber = frm_Main.N_FONTS - frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontHeight, OneSeg.Line[iLine].iCalc_FontHeight);
                // An iFontNumber of 0 means the font height was not found in stFontHeight. A message
                // is shown, but the segment is still built.
                if (iFontNumber == 0)
                {
                    MessageBox.Show("Error Print: FontHeight MisMatch, 可能是不同版本韌體字型大小不同，請重新啟動程式再列印!");
                }
                // BCSOY_Ex is the run font's height minus that of its sub-font from
                // iSubFont_Number, floored at 0; it shifts U runs in CSOY and D runs in CSOX
                // below.
                Int16 BCSOY_Ex = Convert.ToInt16(frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS - iFontNumber] - frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS - frm_Main.iSubFont_Number[iFontNumber]]);//ATT用到20211102 extend;
                if (BCSOY_Ex < 0)
                {
                    BCSOY_Ex = 0;
                    Log.WriteFtp("Debug_Event:P003");
                }
                UInt16 CSOY_Ex = Convert.ToUInt16(BCSOY_Ex); //ATT用到2021

                PR_Segment.BK[0].CS[ii].CSB = 0;
                sCSText = OneSeg.sText.Substring(iCharStart, iCharLength);
                sCSCD = "";
                // Text goes out as UTF-16 big-endian hex, four digits per character: "A1" becomes
                // 00410031.
                bCSText = System.Text.Encoding.BigEndianUnicode.GetBytes(sCSText);
                for (Int32 j = 0; j < bCSText.Length; j++)
                {
                    sCSCD += Convert.ToString(bCSText[j], 16).ToUpper().PadLeft(2, '0');
                }
                // CSNC counts UTF-16 code units, so a character outside the Basic Multilingual
                // Plane counts as 2.
                PR_Segment.BK[0].CS[ii].CSNC = Convert.ToUInt16(sCSText.Length);
                PR_Segment.BK[0].CS[ii].CSCD = sCSCD;

                Int32 iBorderOffset = 0;
                // tH is gap plus frame width; borders 4 and 3, 5, 7 add a quarter or half of the
                // text height. Gap 8, width 4 and height 40 give 12 for borders 1, 2 and 6, 22 for
                // border 4 and 32 for 3, 5 and 7.
                Int32 tH = frm_Main.iFrame_GapY + frm_Main.iFrame_Width;
                Int32 tWr = OneSeg.iCalc_ActualPrintHeight_pixel;
                switch (OneSeg.iBorder)
                {
                    case 0:
                        iBorderOffset = 0;
                        break;

                    case 1:
                    case 2:
                    case 6:
                        iBorderOffset = tH;
                        break;

                    case 4:
                        Int32 iQuarterHeight = Convert.ToUInt16(tWr / 4.0);
                        iBorderOffset = tH + iQuarterHeight;
                        break;

                    case 3:
                    case 5:
                    case 7:
                        Int32 iHalfHeight = Convert.ToUInt16(tWr / 2.0);
                        iBorderOffset = tH + iHalfHeight;
                        break;
                }
                Int32 tvH = 0;
                if (OneSeg.iBorder != 0)
                {
                    tvH = frm_Main.iFrame_GapY + frm_Main.iFrame_Width;
                }

                if (OneSeg.iCharHV != 2)
                {
                    // tx is the x start of the current line within the block; iCharOffset then
                    // adds the run's place within the line.
                    UInt16 tx = 0;
                    switch (frm_Main.stSet.iAlign) //1維水平直式都先對齊input左上
                    {
                        case 0:
                            tx = Convert.ToUInt16(iBorderOffset);
                            break;

                        case 1:
                            if ((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) < 0)
                            {
                                PR_Segment.BK[0].BP = Convert.ToUInt16(OneSeg.Line[iLine].iCalc_LineLength_pixel);
                                tx = Convert.ToUInt16(iBorderOffset);
                                Log.WriteFtp("Debug_Event:P004");
                            }
                            tx = Convert.ToUInt16((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) / 2.0);
                            tx += Convert.ToUInt16(iBorderOffset);
                            // Centring adds two halves: the spare of BP over the block length, and
                            // the spare of the block (less iW_Ex) over this line, so a shorter
                            // line sits in the middle; right alignment below adds the full spares.
                            tx += Convert.ToUInt16((OneSeg.iCalc_ActualPrintLength_pixel - OneSeg.iW_Ex - OneSeg.Line[iLine].iCalc_LineLength_pixel) / 2.0);
                            break;

                        case 2:
                            if ((PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel) < 0)
                            {
                                PR_Segment.BK[0].BP = Convert.ToUInt16( OneSeg.Line[iLine].iCalc_LineLength_pixel);
                                tx = Convert.ToUInt16(iBorderOffset);
                                Log.WriteFtp("Debug_Event:P005");
                            }
                            tx = Convert.ToUInt16(PR_Segment.BK[0].BP - OneSeg.iCalc_ActualPrintLength_pixel);
                            tx += Convert.ToUInt16(iBorderOffset);
                            tx += Convert.ToUInt16(OneSeg.iCalc_ActualPrintLength_pixel - OneSeg.iW_Ex - OneSeg.Line[iLine].iCalc_LineLength_pixel);
                            break;

                    }
                    PR_Segment.BK[0].CS[ii].CSOX = Convert.ToUInt16(tx + iCharOffset);
                    // A line's height is added once, at its first run: for iCharHV 1 a font height
                    // of 32 gives 24, 32 or 48 for iFontWidth 0, 1 and 2; other orientations use
                    // the height as is. Lines after the first also add iCharVSpace.
                    if (bNowNewLine || ii == 0)
                    {
                        waa = 0;
                        if (OneSeg.iCharHV == 1)
                            //水平水平文字加間距
                        {
                            if (OneSeg.Line[iLine].iFontWidth == 0)
                                waa = Convert.ToInt32(OneSeg.Line[iLine].iCalc_FontHeight * (3 / 4.0));
                            if (OneSeg.Line[iLine].iFontWidth == 1)
                                waa = OneSeg.Line[iLine].iCalc_FontHeight;
                            if (OneSeg.Line[iLine].iFontWidth == 2)
                                waa = Convert.ToInt32(OneSeg.Line[iLine].iCalc_FontHeight * (3 / 2.0));
                        }
                        else
                        {
                            waa=OneSeg.Line[iLine].iCalc_FontHeight;
                        }
                        totalValOfString = totalValOfString + waa + Convert.ToInt32(((ii == 0) ? 0 : OneSeg.iCharVSpace ));
                    }

                    // With PrintHeight 64, text height 40, iYBias_Offset and iH_Ex 0 and a first
                    // line height of 24: tY = 52 and CSOY = 52 - 40 + 40 - 24 = 28; each later
                    // line lowers CSOY by its height plus spacing.
                    UInt16 tY = Convert.ToUInt16(frm_Main.stSet.iPrintHeight - (frm_Main.stSet.iPrintHeight - OneSeg.iCalc_ActualPrintHeight_pixel) / 2.0);
                    //20230228
                    Int32 iCSOY = (iYBias_Offset + tY - OneSeg.iCalc_ActualPrintHeight_pixel);
                    iCSOY += OneSeg.iCalc_ActualPrintHeight_pixel - OneSeg.iH_Ex;
                    iCSOY = iCSOY - totalValOfString;

                    // With a frame the text moves in by gap plus frame width; a result below 0 is
                    // set to 0 and logged.
                    if (OneSeg.iBorder != 0)
                    {
                        iCSOY += frm_Main.iFrame_GapY + frm_Main.iFrame_Width;
                    }
                    if (iCSOY < 0)
                    {
                        iCSOY = 0;
                        Log.WriteFtp("Debug_Event:P006");
                    }
                    PR_Segment.BK[0].CS[ii].CSOY = Convert.ToUInt16(iCSOY);

                    // U runs add BCSOY_Ex to CSOY when iCharHV is 0; otherwise D runs add it to
                    // CSOX.
                    if (OneSeg.iCharHV == 0) //水平旋轉
                    {
                        if (sCSAttrib == "U")
                        {
                            PR_Segment.BK[0].CS[ii].CSOY += CSOY_Ex;
                        }
                    }
                    else //垂直旋轉
                    {
                        if (sCSAttrib == "D")
                        {
                            PR_Segment.BK[0].CS[ii].CSOX += CSOY_Ex;
                        }
                    }
                }
                else
                {
                    // With iCharHV 2 the first run adds the border offset and each new line adds
                    // the previous line's font height plus iCharVSpace, so lines step along x
                    // while characters advance along y through iCharOffset.
                    if (ii == 0)
                    {
                        totalValOfString = totalValOfString + iBorderOffset;
                    }

                    if (bNowNewLine)
                    {
                        totalValOfString = totalValOfString + (OneSeg.Line[iLine - 1].iCalc_FontHeight + OneSeg.iCharVSpace);
                    }
                    PR_Segment.BK[0].CS[ii].CSOX = Convert.ToUInt16(totalValOfString);
                    
                    if (sCSAttrib == "D")
                    {
                        PR_Segment.BK[0].CS[ii].CSOX += CSOY_Ex;
                    }

                    //20230228
                    Int32 iCSOY = iYBias_Offset + (frm_Main.stSet.iPrintHeight - OneSeg.Line[iLine].iCalc_LineLength_pixel) / 2 + iCharOffset + tvH;
                    // The line is centred in the print height: PrintHeight 64 and line length 40
                    // start it at 12, plus bias, frame inset and the run's offset within the line.
                    if (iCSOY<0) 
                    {
                        iCSOY = 0;
                        Log.WriteFtp("Debug_Event:P007");
                    }
                    
                    PR_Segment.BK[0].CS[ii].CSOY = Convert.ToUInt16(iCSOY);
                }

                PR_Segment.BK[0].CS[ii].CSFT = 16;
                // U and D runs switch to their sub-font only now, after BCSOY_Ex used the main
                // font, so the advance widths below are read for the sub-font.
                if ((sCSAttrib == "U") || (sCSAttrib == "D")) //20211102
                {
                    iFontNumber = frm_Main.iSubFont_Number[iFontNumber];
                }
                PR_Segment.BK[0].CS[ii].CSFS = Convert.ToUInt16(iFontNumber);
                PR_Segment.BK[0].CS[ii].CSLO = OneSeg.iCharHV;
                PR_Segment.BK[0].CS[ii].CSLS = OneSeg.Line[iLine].iCharHSpace;
                PR_Segment.BK[0].CS[ii].CSCW = OneSeg.Line[iLine].iFontWidth;
                PR_Segment.BK[0].CS[ii].CS69 = frm_Main.stSet.i69Mode;

                //20230228
                waa = frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS- iFontNumber];
                ttaa=frm_Main.stFontHeight.iItemValue2[frm_Main.N_FONTS - iFontNumber];

                // The run's length is added to iCharOffset so the next run on this line starts
                // after it. Except for iCharHV 1, widths scale by 3/4 or 3/2 for iFontWidth 0 or
                // 2, codes up to 126 take ttaa and others waa, and each character adds
                // iCharHSpace.
                if (OneSeg.iCharHV != 1)//20230228
                { 
                    if (OneSeg.Line[iLine].iFontWidth == 0)
                    {
                        waa = Convert.ToInt32(waa * (3 / 4.0));
                        ttaa = Convert.ToInt32(ttaa * (3 / 4.0));
                    }
                    if (OneSeg.Line[iLine].iFontWidth == 2)
                    {
                        waa = Convert.ToInt32(waa * (3 / 2.0));
                        ttaa = Convert.ToInt32(ttaa * (3 / 2.0));
                    }
                    for (itj = 0; itj < sCSText.Length; itj++)
                    {
                        Byte[] bChar = System.Text.Encoding.Unicode.GetBytes(sCSText.Substring(itj, 1));
                        // Little-endian UTF-16 bytes give the code: 'A' is 0x41 = 65, so it takes
                        // ttaa, while a CJK character takes waa.
                        UInt16 iCharCode = Convert.ToUInt16(bChar[1] * 256 + bChar[0]);
                        if (iCharCode <= 126)
                        {
                            iCharOffset += ttaa;
                        }
                        else
                        {
                            iCharOffset += waa;
                        }
                        iCharOffset += OneSeg.Line[iLine].iCharHSpace;
                    }
                }
                else
                {
                    // For iCharHV 1 each character advances by the unscaled font height waa, with
                    // no spacing.
                    for (itj = 0; itj < sCSText.Length; itj++)
                    {
                        iCharOffset += waa;
                    }
                }

                // iCharStart moves past the iCharLength characters used, so the next SplitCharString
                // call reads the next run.
                iCharStart = iCharStart + iCharLength;
            }
        }


        /// <summary>
        /// Returns this segment's pitch in pixels as the difference between rounded pixel totals
        /// before and after adding it, so rounding does not build up: at 300 DPI, five 100-unit
        /// segments reach 118, 236, 354, 472 and 591 pixels, giving 118, 118, 118, 118 and 119.
        /// </summary>
        public static UInt16 lCalc_PR_Comp(PR_Segment PR_Segment, struct_Seg OneSeg)
        {
            dCalc_TTL_PRLength_mmd10_Acc += Convert.ToDouble(OneSeg.lCalc_OneSeg_PRLength_mmd10);

            // dComp_Ratio scales the whole accumulated length: 0.02 turns 1000 into 1020.
            if (dComp_Ratio != 0)
            {
                dCalc_TTL_PRLength_mmd10_Acc_Comp = dCalc_TTL_PRLength_mmd10_Acc * (1.0 + dComp_Ratio);
            }
            else
            {
                dCalc_TTL_PRLength_mmd10_Acc_Comp = dCalc_TTL_PRLength_mmd10_Acc;
            }
            // 254 converts tenths of a millimetre to inches; MT 0 adds a further 5%.
            if (PR_Segment.MT == 0) //印表用
            {
                lCalc_TTL_PRLength_px_Acc_Comp = Convert.ToUInt32(dCalc_TTL_PRLength_mmd10_Acc_Comp / 254.0 * Common.iDPI * 1.05);
            }
            else
            {
                lCalc_TTL_PRLength_px_Acc_Comp = Convert.ToUInt32(dCalc_TTL_PRLength_mmd10_Acc_Comp / 254.0 * Common.iDPI);
            }
            UInt16 tBP = Convert.ToUInt16(lCalc_TTL_PRLength_px_Acc_Comp - lCalc_TTL_PRLength_px_Acc_Comp_Priv); //20220301
            lCalc_TTL_PRLength_px_Acc_Comp_Priv = lCalc_TTL_PRLength_px_Acc_Comp;

            UInt16 tSEGLENGTH_MIN = 0;
            // The minimum comes from the settings when OneSeg.iSegLength is 0, otherwise from
            // frm_Main.iSEGLENGTH_MIN; both are converted the same way.
            if (OneSeg.iSegLength == 0)
            {
                tSEGLENGTH_MIN = Convert.ToUInt16(frm_Main.stSet.iSegLength_Min * Common.iDPI / 254f);
            }
            else
            {
                tSEGLENGTH_MIN = Convert.ToUInt16(frm_Main.iSEGLENGTH_MIN * Common.iDPI / 254f);
            }
            // Raising tBP to the minimum leaves lCalc_TTL_PRLength_px_Acc_Comp_Priv unchanged, so
            // the padding is not taken back from later segments.
            if (tBP < tSEGLENGTH_MIN)
            {
                tBP = tSEGLENGTH_MIN;
            }

            return tBP;
        }
    }
}
