/*
 * Runs a print job on the MCU-driven printer from the print button, and reads ribbon state before
 * and after the job. btn_Print_Click checks sensors and the ribbon RFID, then runs StartPrintJson
 * inside a loop. The loop runs again, from a recomputed segment, whenever the MCU reports an error
 * stop. StartPrintJson walks every set and segment, expands continuous-number segments through
 * Copy_and_ReplaceContNumber, and hands each one to PR_One_Seg, which builds a PR_Segment and
 * sends it. The methods share static state: iSetPRing, iMCUPRSegCtrFinish, iPRSkipSeg, iSegBP and
 * the stop flags. timer1 is held off while the COM port is in use.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ZXing;
using ExtensionMethods;
using static BriroNix.Common;
using static BriroNix.frm_Main;

namespace BriroNix
{
    public partial class frm_Print : Form
    {
        /// <summary>
        /// Opens the COM port if needed and reads the ribbon RFID into RFID. It pushes usage to SQL
        /// only when the read succeeds, and shows the remaining ribbon fraction on label 4.
        /// bWithSQL_Static is passed straight through to SQL_UpdateRFIDUsage.
        /// </summary>
        private void Check_Ribbon(bool bWithSQL_Static)
        {
            // timer1 is held off while this owns the COM port and is restored on exit, the early
            // "machine in use" return included.
            bool lTimer1Enabled;
            lTimer1Enabled = timer1.Enabled;

            timer1.Enabled = false;

            // An empty port name means no MCU port is configured, so the open step is skipped and
            // the RFID read is still attempted.
            if (Common.MCU.sComPortName != "")
            {
                if (!Common.MCU.COMport.IsOpen)
                {
                    try
                    {
                        Common.MCU.COMport.Open();
                    }
                    catch (Exception ex)
                    {
                        // Only this one HResult produces the in-use message and the early return.
                        // Any other open failure is swallowed, and the RFID read goes ahead.
                        if (ex.HResult == -2147024891)
                        {
                            MessageBox.Show("線號機使用中...");
                            timer1.Enabled = lTimer1Enabled;
                            return;
                        }
                    }
                }
            }

            // RFID is filled by reference. A failed read leaves the previous contents in place,
            // and the label below is computed from them.
            if (Get_Read_RFID_Content(ref RFID))
            {
                // Since I don't watchdog timer, update SQL_Static & SQL_Dyn every Printing == true
                SQL_UpdateRFIDUsage(bWithSQL_Static);
            }

            // An RSN of 0 means no cartridge was read; btn_Print_Click reports that case as a
            // cartridge error. The label is then left unchanged.
            if(RFID.lRSN != 0)
            {   
                double dLrem;
                // Checking used against capacity first keeps the subtraction below from going
                // negative. Example: LENC 1000, LENU 250 gives 750/1000 = 0.75, shown as "75.0%".
                // Any LENU above LENC gives 0.
                if ((RFID.lLENU > RFID.lLENC))
                {
                    dLrem = 0;
                }
                else
                {
                    dLrem = System.Convert.ToDouble(RFID.lLENC - RFID.lLENU) / RFID.lLENC; // 20210205
                }

                // Below 10% remaining, the label shows the localized poor-ribbon text instead of a
                // percentage.
                if (dLrem >= 0.1)
                {
                    l_lbl_val[4].Text = dLrem.ToString("P1");
                }
                else
                {
                    l_lbl_val[4].Text = MyExtensions.Lang("RB_Poor");
                }
            }

            // The port is closed here even when it was already open before this method was
            // entered.
            if (Common.MCU.sComPortName != "")
            {
                Common.MCU.COMport.Close();
            }

            // The used-length consistency check runs only when bSetCORESNEnable is set.
            if (Common.PCID.bSetCORESNEnable)
            {
                DEBUG_LENU_LENUM_Diff();
            }
            timer1.Enabled = lTimer1Enabled;
        }

        /// <summary>
        /// Compares the ribbon's total used length with the sum of the per-machine used lengths. On
        /// a new RSN it only records the difference as a baseline. On the same RSN it turns
        /// l_TPHTemperature yellow when the difference has changed since the last call, and
        /// transparent when it has not. Example: LENU 500 and machine sum 480 set the baseline to
        /// 20. A later call with 520 and 490 gives 30, which turns the label yellow and makes 30
        /// the new baseline.
        /// </summary>
        private void DEBUG_LENU_LENUM_Diff()   //debug
        {
            if (RFID.lRSN != 0)
            {
                if (lDEBUG_RESN != RFID.lRSN)
                {
                    lDEBUG_RESN = RFID.lRSN;
                    lDEBUG_LENU_TTL = RFID.lLENU;
                    lDEBUG_LENU_TTL_M = 0;

                    // Sums lLENU across all MAX_Machine entries of RFID.Machine.
                    for (int i = 0; i < RFID.MAX_Machine; i++)
                    {
                        lDEBUG_LENU_TTL_M += RFID.Machine[i].lLENU;
                    }

                    lDEBUG_LENU_Diff = lDEBUG_LENU_TTL - lDEBUG_LENU_TTL_M;
                }
                else
                {
                    lDEBUG_LENU_TTL = RFID.lLENU;
                    lDEBUG_LENU_TTL_M = 0;

                    for (int i = 0; i < RFID.MAX_Machine; i++)
                    {
                        lDEBUG_LENU_TTL_M += RFID.Machine[i].lLENU;
                    }


                    if (lDEBUG_LENU_Diff != (lDEBUG_LENU_TTL - lDEBUG_LENU_TTL_M))
                    {
                        l_TPHTemperature.BackColor = Color.Yellow;
                        lDEBUG_LENU_Diff = (lDEBUG_LENU_TTL - lDEBUG_LENU_TTL_M);
                    }
                    else
                    {
                        l_TPHTemperature.BackColor = Color.Transparent;
                    }
                }
            }
        }

        private void btn_Print_Click(object sender, EventArgs e)
        {
            // bTemp_Log_Test becomes true only when the PCID serial text occurs in sPCIDSN_TEST
            // and the MCU is online. When sPCIDSN_TEST is null, the flag keeps its previous value.
            if (Common.PCID.sPCIDSN_TEST != null)
            {
                if (Common.PCID.sPCIDSN_TEST.Contains(Common.PCID.lPCIDSN.ToString()) && Common.MCU.bMCUOnline)
                {
                    Common.PCID.bTemp_Log_Test = true;
                }
                else
                {
                    Common.PCID.bTemp_Log_Test = false;
                }
            }

            // A click while Common.bPrinting is set does nothing, so a second job cannot start on
            // top of a running one.
            if (!Common.bPrinting)
            {
                uint r_LENU;

                btn_Print.Enabled = false;
                btn_PreView.Enabled = false;
                bPR_TimeOutEnable = true;
                btn_Pause.Enabled = true;

                l_Printer_Error_Status.Text = "";
                l_Printer_Error_Status.Visible = false;

                // The dark-test option is copied once per click. The OffsetDarkness change below
                // is made under the same condition as the restore near the end of this method.
                bDarkcompensate = ra_DarkTestOn.Checked;
                if (!cb_NoFCBetweenSet.Visible && Common.MCU.bMCUOnline)
                {
                    //==============================================
                    if (ra_DarkTestOn.Checked)
                    {
                        if (!Get_Read_Device_Configuration(ref stDevConfig))
                        {
                            MessageBox.Show("讀取線號機濃度失敗");
                        }
                        // The current darkness offset is saved and the device is set to offset 0
                        // for the job. It is written back after the job, whether or not printing
                        // actually ran.
                        bDarkness_Backup = stDevConfig.OffsetDarkness;
                        stDevConfig.OffsetDarkness = 0;
                        Set_Set_Device_Configuration(stDevConfig);
                    }
                }

                // Refreshes RFID before the checks below, without updating the static SQL data.
                Check_Ribbon(false);   //no SQL_Static

                // Allows 20% over the rated length before asking for a new ribbon. Example: LENC
                // 1000 gives a limit of 1200, so LENU 1201 is rejected.
                r_LENU = Convert.ToUInt32(System.Convert.ToDouble(RFID.lLENC) * 1.2);

                if (Common.MCU.bMCUOnline)
                {
                    Common.Get_Read_Sensor_State();
                }

                // These checks apply only to an online ME_1_Series MCU, and the first match wins.
                // They are, in order: bit 3 clear (no material), bit 4 set (cover open), RSN 0
                // (cartridge error), then used length over the limit.
                if (((Common.MCU.Sensor_State & bit_mask[3]) == 0) && Common.MCU.bMCUOnline && Common.MCU.iFWIDClass == FWIDClass.ME_1_Series)
                {
                    MessageBox.Show("無印刷材料");
                }
                else if (((Common.MCU.Sensor_State & bit_mask[4]) != 0) && Common.MCU.bMCUOnline && Common.MCU.iFWIDClass == FWIDClass.ME_1_Series)
                {
                    MessageBox.Show("上蓋打開");
                }
                else if ((Common.RFID.lRSN == 0) && Common.MCU.bMCUOnline && Common.MCU.iFWIDClass == FWIDClass.ME_1_Series)
                {
                    MessageBox.Show("色帶卡匣錯誤");
                }
                else if ((Common.RFID.lRSN != 0) && (Common.RFID.lLENU > r_LENU) && Common.MCU.bMCUOnline && Common.MCU.iFWIDClass == FWIDClass.ME_1_Series)
                {
                    MessageBox.Show("請更換新色帶");
                }
                else
                {
                    // timer1 stays off for the whole job and is restored after it, together with a
                    // reset of iTimer1Ctr.
                    bool lTimer1Enabled;
                    lTimer1Enabled = timer1.Enabled;
                    timer1.Enabled = false;

                    Common.bPrinting = true;

                    // The job starts when an online MCU accepts connection request 1, or
                    // unconditionally when bZenvorixGroup is set. In the second case
                    // Set_Connection_Request is not called here.
                    if ((Common.MCU.bMCUOnline && Set_Connection_Request(1)) || Common.PCID.bZenvorixGroup)
                    {
                        // Visible is tested again after t_InputNum_SetVal, so printing starts only
                        // if that call left t_InputNum hidden.
                        if (t_InputNum.Visible)
                        {
                            t_InputNum_SetVal();
                        }
                        if (!t_InputNum.Visible)
                        {
                            cb_MultipleChecked = cb_Multiple.Checked;

                            // Label 3 holds a value such as "5mm", which is parsed to 5. The ratio
                            // is then iComp_mm × 10 divided by lSegLength_OneSet. For example, 5
                            // and 2000 give 50/2000 = 0.025.
                            iComp_mm = Convert.ToInt16(Convert.ToDouble(l_lbl_val[3].Text.Replace("mm", "")));
                            if (iComp_mm == 0)
                            {
                                dComp_Ratio = 0;
                            }
                            else
                            {
                                dComp_Ratio = Convert.ToDouble(iComp_mm * 10) / Convert.ToDouble(lSegLength_OneSet);
                            }

                            // These values reset the resume state, so the first StartPrintJson
                            // call starts at set 1 with no skipped segments.
                            bMCUReportPrintErrorStop_and_Contflag = false;

                            iMCUPRSegCtrFinish = 0;   //設定起始為 頭

                            iSetPRing = 1;

                            iPRSkipSeg = 0;
                            // StartPrintJson runs at least once. It runs again only if it returned
                            // with bMCUReportPrintErrorStop_and_Contflag set.
                            do
                            {
                                if (bMCUReportPrintErrorStop_and_Contflag)
                                {
                                    // 根據在本次正式列印完成的段數(bMCUReportPrintErrorStop_and_Contflag == true), 
                                    // 再次調整開始列印的段數 iPRSkipSeg.
                                    iPRSkipSeg = Convert.ToInt16(iMCUPRSegCtrFinish);
                                    // Walks back from the finished-segment count, subtracting
                                    // iSegBP entries from a copy of iCD until it is used up, then
                                    // steps back one more. Example: finished 5, iCD 30, iSegBP[4]
                                    // 20 and iSegBP[3] 15. The count goes 5→4 (iCD 10), 4→3 (iCD
                                    // −5), then the extra step gives 2.
                                    int iCD = Common.MCU.iCD;

                                    while (iCD > 0 && iPRSkipSeg > 0)
                                    {
                                        iPRSkipSeg--;
                                        iCD -= iSegBP[iPRSkipSeg];
                                    }

                                    if (iPRSkipSeg > 0)
                                    {
                                        iPRSkipSeg--;
                                    }

                                    // The flag is cleared before the retry, so the loop repeats
                                    // only if the retried call raises it again.
                                    bMCUReportPrintErrorStop_and_Contflag = false;

                                    StartPrintJson();
                                }
                                else
                                {
                                    StartPrintJson();
                                }
                            } while (bMCUReportPrintErrorStop_and_Contflag);  // 迴圈仍有段數沒有列印
                        }

                        //----------------------
                        // 20221222 微調列印完成計數，落後於切刀訊號3.5秒
                        Thread.Sleep(3500 + ((frm_Main.stSet.iHCutMethod == 1) ? 500 : 0));  // 20230316 Cut Head Fail 3.9Sec, 20230525 Slope: 5.4Sec

                        //----------------------
                        Check_Ribbon(true);

                        // Check_Ribbon(true) just before this line reads the ribbon after the job
                        // and includes the static SQL update. This call then releases the
                        // connection that request 1 opened.
                        Set_Connection_Request(0);
                    }

                    // bPrinting is cleared on every path through this branch, including when the
                    // connection request failed.
                    Common.bPrinting = false;

                    timer1.Enabled = lTimer1Enabled;

                    iTimer1Ctr = 0;
                }

                // Restores the darkness offset saved before the job, under the same condition used
                // when it was cleared.
                if (!cb_NoFCBetweenSet.Visible && Common.MCU.bMCUOnline)
                {
                    if (ra_DarkTestOn.Checked)
                    {
                        stDevConfig.OffsetDarkness = bDarkness_Backup;
                        Set_Set_Device_Configuration(stDevConfig);
                    }
                }
                btn_Print.Enabled = true;
                btn_PreView.Enabled = true;
                btn_Print.Focus();
            }
        }

        /// <summary>
        /// Prints the sets from iSetPRing through the count in label 2. Within each set it prints
        /// segments from label 0 through label 1, both 1-based. It logs the job, starts a SQL
        /// print-log thread, prepares a template PRSeg, and shows the pause/stop panel. Every exit
        /// except a failed port open passes through End_Printing, which hides the panel, closes the
        /// port, and finishes the logs.
        /// </summary>
        private void StartPrintJson()
        {
            Thread thr_PRLOG_Ins = null;
            string sPRSL;
            int i;
            byte[] tmpByte;
            FileStream Tmpfs = null;

            l_Progress2.Text = "重複:";

            // Writes one summary line with the MCU serial, ribbon RSN, print type and MS, set
            // count, segments per set, and set length.
            Log.WriteFtp("Print, MCU:" + Common.MCU.lMCUIDSN.ToString() + ", RSN:" + RFID.lRSN.ToString() + ", MTMS:" + frm_Main.stSet.iPrintType.ToString() + frm_Main.stSet.MS.ToString() + ", SET:" + l_lbl_val[2].Text + ", SEG:" + iPR_OneSet_Seg + ", SETLEN:" + l_lbl_val[6].Text);

            //系統 --> PCID
            if (Common.SQL.bConn_OK)
            {
                thr_PRLOG_Ins = new Thread(SQLPRLOG);
                // Builds three zero-padded 10-digit fields: set count, segments per set, and set
                // length. For example, 3, 12 and 2500 give "0000000003" + "0000000012" +
                // "0000002500".
                sPRSL = Convert.ToInt32(l_lbl_val[2].Text).ToString("D10") + Convert.ToInt32(iPR_OneSet_Seg).ToString("D10") + Convert.ToInt32(lSegLength_OneSet).ToString("D10");
                thr_PRLOG_Ins.Start(sPRSL);
            }

            // Clears the per-segment lengths and the iPTSG/iPTLN counters before any segment is
            // sent.
            for (i = 0; i < iSegLength.Length; i++)
            {
                iSegLength[i] = 0;
            }
            iPTSG = 0;
            iPTLN = 0;

            tmpByte = new byte[1024];

            PR_Segment PRSeg = new PR_Segment();

            // Pause and force-stop are reset at the start of every call, including a resumed one.
            bPrinting_Pause = false;
            btn_Pause.Text = bPrinting_Pause ? MyExtensions.Lang("btn_Cont") : MyExtensions.Lang("btn_Pause");

            bPrinting_ForceStop = false;

            PRSeg.BM = 0;  //起始位址都是 0x0000 0000 0000 0000 0000 0000 X 全為0
            PRSeg.MT = frm_Main.stSet.iPrintType;
            PRSeg.MS = frm_Main.stSet.MS;

            if (Common.MCU.sComPortName != "")
            {
                if (!Common.MCU.COMport.IsOpen)
                {
                    // If the port cannot be reopened, the method returns before the panel is shown
                    // and skips the End_Printing cleanup.
                    if (!RetryMCUCOMportOpen())
                    {
                        return;
                    }
                }

                // iCD is taken from t_CD only when cb_Space is checked; otherwise it keeps its
                // earlier value. btn_Print_Click reads it when computing a resume point.
                if (cb_Space.Checked)
                {
                    Common.MCU.iCD = Convert.ToUInt16(t_CD.Text);
                }

                Common.MCU.iPS = Convert.ToByte(frm_Main.stSet.iPrintSpeed);

                // The print-head temperature is read only when its label is visible. DoEvents lets
                // the new text paint before the blocking work that follows.
                if (l_TPHTemperature.Visible)
                {
                    dTPHTemperature = GetTPHTemperature();
                    l_TPHTemperature.Text = dTPHTemperature.ToString("N1") + "℃";
                    Application.DoEvents();
                }

                // Clear serial port buffer
                while (Common.MCU.COMport.BytesToRead != 0)
                {
                    // Drains stale bytes from the port so that replies read during the job belong
                    // to this job.
                    Common.MCU.COMport.Read(tmpByte, 0, tmpByte.Length);
                }
            }

            // The Y offset comes from the stPrintSize entry for the current print type, at the
            // index that matches the configured print height.
            int iSel = iGetstSetupItemSelectedIndex(stPrintSize[(int)frm_Main.stSet.iPrintType], frm_Main.stSet.iPrintHeight);
            iYBias_Offset = stPrintSize[(int)frm_Main.stSet.iPrintType].iItemValue2[iSel];

            PRSeg.ED = frm_Main.stSet.iHCutMethod;

            PRSeg.SR = 0;
            PRSeg.SO = 0;
            PRSeg.SB = 0;
            PRSeg.SP = 1;

            // One block with one character string is allocated here. PR_One_Seg and the builders
            // it calls fill these for each segment.
            PRSeg.BK = new PR_Block[1];
            PRSeg.BK[0] = new PR_Block();
            PRSeg.BK[0].BF = new PR_BlockFrame();
            PRSeg.BK[0].CS = new PR_CharString[1];
            PRSeg.BK[0].CS[0] = new PR_CharString();

            string sFilename = null;
            StreamWriter sw = null;
            if (cb_Log.Checked)
            {
                // The log file is created in the current directory with a timestamped name.
                // End_Printing opens the same path in Notepad.
                sFilename = DateTime.Now.ToString("yyyyMMdd HHmmss ") + "PR_txt.log";
                Tmpfs = new FileStream(sFilename, FileMode.Create, FileAccess.Write);
                sw = new StreamWriter(Tmpfs);
            }

            // The progress bar counts segments within one set, so it restarts for each set.
            progressBar2.Maximum = iPR_OneSet_Seg;
            panel1.Visible = true;
            btn_Pause.Visible = true;
            btn_Stop.Visible = true;

            btn_Pause.Focus();
            Application.DoEvents();

            double dTimeOut = Convert.ToDouble(t_TimeOut.Text);
            ushort iSeg_Ctr = 0;

            // iSetPRing is incremented only at the end of a completed set. A resume after an error
            // stop therefore continues in the same set.
            while (iSetPRing <= Convert.ToInt16(l_lbl_val[2].Text))
            {
                // With cb_NoFCBetweenSet checked, this is true only on the final set, so a full
                // cut can happen only at the end of the job. When unchecked, it is true for every
                // set.
                bool bNoFCBetweenSet_and_LastSegment = cb_NoFCBetweenSet.Checked ? (iSetPRing == Convert.ToInt16(l_lbl_val[2].Text) ? true : false) : true;

                // Action 7 is sent at the start of each set, but only when sets are not joined
                // without a full cut.
                if ((Common.MCU.bMCUOnline) && !cb_NoFCBetweenSet.Checked)
                {
                    PrintActionContrl(7);
                }

                // The reply counter starts at zero, so the finished count starts at iPRSkipSeg. It
                // falls to 0 only if that sum is negative.
                iMCUReplySegCtrFinish = 0;
                if ((iMCUReplySegCtrFinish + iPRSkipSeg) >= 0)
                {
                    iMCUPRSegCtrFinish = Convert.ToUInt16(iMCUReplySegCtrFinish + iPRSkipSeg);
                }
                else
                {
                    iMCUPRSegCtrFinish = 0;
                }

                // iSegBP is emptied at every set. The resume walk in btn_Print_Click reads what
                // the current set has added to it.
                Array.Resize<ushort>(ref iSegBP, 0);

                dCalc_TTL_PRLength_mmd10_Acc = 0;
                lCalc_TTL_PRLength_px_Acc_Comp_Priv = 0;

                for (int iSeg = Convert.ToInt16(l_lbl_val[0].Text) - 1; iSeg < Convert.ToInt16(l_lbl_val[1].Text); iSeg++)
                {
                    bool bSegmentIsLast = (iSeg == Convert.ToInt16(l_lbl_val[1].Text) - 1) ? true : false;
                    int iNum1 = 0, iNum2 = 0, iStep = 1;
                    bool bZeroPadding = false;

                    // An "N" in sTextAttrib marks a continuous-number segment. Zero padding
                    // applies when the start or stop text begins with "0". A segment without "N"
                    // keeps iNum1 = iNum2 = 0 and iStep 1, so it passes through the number loops
                    // once.
                    if (stSeg[iSeg].sTextAttrib.IndexOf("N") != -1)
                    {
                        iCalc_Cont_DECStartStopStep(stSeg[iSeg], ref iNum1, ref iNum2, ref iStep);
                        bZeroPadding = (stSeg[iSeg].sContStart.Substring(0, 1) == "0" || stSeg[iSeg].sContStop.Substring(0, 1) == "0");

                        // A negative step is turned into a rising loop over negated values, and
                        // Copy_and_ReplaceContNumber flips the sign back. Example: 10 to 7 with
                        // step −1 becomes −10 to −7 with step 1, which prints 10, 9, 8, 7.
                        if (iStep < 0)
                        {
                            iNum1 = -iNum1;
                            iNum2 = -iNum2;
                            iStep = -iStep;
                        }
                    }

                    // Method 0 repeats each number iMultiple times before moving on (1,1,2,2). The
                    // other method prints the whole number range once per copy (1,2,1,2).
                    if (frm_Main.stSet.iDuplMethod == 0)
                    {
                        for (int iX = iNum1; iX <= iNum2; iX = iX + iStep)
                        {
                            // bCONTLast marks the last number in the range, one of the conditions
                            // for a full cut.
                            bool bCONTLast = (iX + iStep) > iNum2;

                            struct_Seg OneSeg = new struct_Seg();
                            Copy_and_ReplaceContNumber(ref OneSeg, iSeg, iX, bZeroPadding);

                            // Fast path: a plain text segment, not a 1D barcode, with multiples
                            // checked and no resume pending. It is sent once with copy count
                            // iMultiple, and the counter advances by iMultiple.
                            if (cb_MultipleChecked && OneSeg.Line[0].sFontName == null && !bBarCode1D(OneSeg.sText) && iPRSkipSeg == 0)
                            {
                                ///因只有一行, 不需像多行圖案要計算每行需印幾次
                                iSeg_Ctr += stSeg[iSeg].iMultiple;
                                Update_Progress();

                                // A full cut needs three things: the set allows it, this is the
                                // last segment, and this is the last number.
                                bool bFullCut = bNoFCBetweenSet_and_LastSegment && (!bSegmentIsLast ? false : bCONTLast);

                                /// 注意此處的三次一行除了分成多行外, 也印了段數次, 這是與正常的多行圖案(多行文字)處理方式不同處
                                PR_One_Seg(OneSeg, PRSeg, sw, iSeg, stSeg[iSeg].iMultiple, bFullCut, cb_Log.Checked, dTimeOut,
                                            l_Timer, l_TPHTemperature, l_Printer_Error_Status);

                                if (bMCUReportPrintErrorStop_and_Contflag)
                                {
                                    goto End_Printing;
                                }
                                else if (bPrinting_ForceStop)
                                {
                                    goto End_Printing;
                                }

                                // Skips the per-copy loop below, because the copies were already
                                // requested in one segment.
                                continue;
                            }

                            for (int iCont = 0; iCont < stSeg[iSeg].iMultiple; iCont++)
                            {
                                bool bMultipleCONTLast = (iCont == stSeg[iSeg].iMultiple - 1) ? true : false;

                                iSeg_Ctr++;
                                Update_Progress();

                                // In the per-copy path, the full cut also requires the last copy
                                // of the last number.
                                bool bFullCut = bNoFCBetweenSet_and_LastSegment && ((!bSegmentIsLast || !bMultipleCONTLast) ? false : bCONTLast);

                                PR_One_Seg(OneSeg, PRSeg, sw, iSeg, iCont, bFullCut, cb_Log.Checked, dTimeOut,
                                            l_Timer, l_TPHTemperature, l_Printer_Error_Status);

                                if (bMCUReportPrintErrorStop_and_Contflag || bPrinting_ForceStop)
                                {
                                    goto End_Printing;
                                }
                            }
                        }
                    }

                    else
                    {
                        // 當列印線號機文字檔對印，且不是跳段印刷只印某一段，且圖案無 CONT 時
                        if (cb_MultipleChecked && stSeg[iSeg].Line[0].sFontName == null && !bBarCode1D(stSeg[iSeg].sText) && iPRSkipSeg == 0 &&
                                iNum1 == iNum2)
                        {
                            ///因不需像多行圖案要計算每行需印幾次
                            iSeg_Ctr += stSeg[iSeg].iMultiple;

                            // This reduces to bNoFCBetweenSet_and_LastSegment && bSegmentIsLast.
                            bool bFullCut = bNoFCBetweenSet_and_LastSegment && (!bSegmentIsLast ? false : bSegmentIsLast);

                            // A single-valued "N" segment still needs the number substituted.
                            // Otherwise the stored segment is sent unchanged.
                            if (stSeg[iSeg].sTextAttrib.IndexOf("N") != -1 && iNum1 == iNum2)
                            {
                                struct_Seg OneSeg = new struct_Seg();
                                Copy_and_ReplaceContNumber(ref OneSeg, iSeg, iNum1, bZeroPadding);

                                iSeg_Ctr++;
                                Update_Progress();

                                PR_One_Seg(OneSeg, PRSeg, sw, iSeg, OneSeg.iMultiple, bFullCut, cb_Log.Checked, dTimeOut,
                                            l_Timer, l_TPHTemperature, l_Printer_Error_Status);
                            }
                            else
                            {
                                Update_Progress();

                                PR_One_Seg(stSeg[iSeg], PRSeg, sw, iSeg, stSeg[iSeg].iMultiple, bFullCut, cb_Log.Checked, dTimeOut,
                                            l_Timer, l_TPHTemperature, l_Printer_Error_Status);
                            }

                            if (bMCUReportPrintErrorStop_and_Contflag)
                            {
                                goto End_Printing;
                            }
                            else if (bPrinting_ForceStop)
                            {
                                goto End_Printing;
                            }

                            continue;
                        }

                        for (int iCont = 0; iCont < stSeg[iSeg].iMultiple; iCont++)
                        {
                            bool bMultipleCONTLast = (iCont == stSeg[iSeg].iMultiple - 1) ? true : false;

                            for (int iX = iNum1; iX <= iNum2; iX = iX + iStep)
                            {
                                bool bCONTLast = (iX + iStep) > iNum2;

                                struct_Seg OneSeg = new struct_Seg();
                                Copy_and_ReplaceContNumber(ref OneSeg, iSeg, iX, bZeroPadding);
                                // Each copy is sent as one print, because this loop already
                                // repeats the copies.
                                OneSeg.iMultiple = 1;

                                iSeg_Ctr++;
                                Update_Progress();

                                bool bFullCut = bNoFCBetweenSet_and_LastSegment && ((!bSegmentIsLast || !bMultipleCONTLast) ? false : bCONTLast);

                                PR_One_Seg(OneSeg, PRSeg, sw, iSeg, iCont, bFullCut, cb_Log.Checked, dTimeOut,
                                            l_Timer, l_TPHTemperature, l_Printer_Error_Status);

                                if (bMCUReportPrintErrorStop_and_Contflag || bPrinting_ForceStop)
                                {
                                    goto End_Printing;
                                }
                            }
                        }
                    }
                }

                // The skip applies only to the first set of a resumed run. Later sets print from
                // their first segment.
                iPRSkipSeg = 0;

                // Between joined sets, except after the last one, a blank spacer is sent: text "
                // ", attribute "-", length 200. It is based on segment 0 and never full-cut.
                if (cb_NoFCBetweenSet.Checked && iSetPRing != Convert.ToInt16(l_lbl_val[2].Text))
                {
                    bool bLastSegment = false;
                    struct_Seg OneSeg = new struct_Seg();
                    Copy_and_ReplaceContNumber(ref OneSeg, 0, 0, false);

                    OneSeg.sText = " ";
                    OneSeg.sTextAttrib = "-";
                    OneSeg.iSegLength = 200;

                    PR_One_Seg(OneSeg, PRSeg, sw, 0, 1, bLastSegment, cb_Log.Checked, dTimeOut,
                                l_Timer, l_TPHTemperature, l_Printer_Error_Status);
                }

                iSetPRing++;
            }

            // Reached after the last set, or by goto when an error stop or force stop is flagged.
            End_Printing:;

            panel1.Visible = false;
            btn_Pause.Visible = false;
            btn_Stop.Visible = false;

            btn_Print.Focus();

            if (Common.MCU.sComPortName != "")
            {
                Common.MCU.COMport.Close();
            }

            // Waits for the print-log insert thread before starting the thread that updates the
            // PRSL log. This happens only when a print serial exists.
            if (Common.SQL.lPRSN != 0 && Common.SQL.bConn_OK)
            {
                thr_PRLOG_Ins.Join();
                Thread thr_PRSLLOG_Upd = new Thread(SQLPRSLLOG);
                thr_PRSLLOG_Upd.Start();
            }

            // Closes the writer and the file before Notepad opens the log, so the file is
            // complete.
            if (cb_Log.Checked)
            {
                sw.Close();
                Tmpfs.Close();
                Process Notepad = new Process();
                Notepad.StartInfo.FileName = "notepad.exe";
                Notepad.StartInfo.Arguments = "\"" + Environment.CurrentDirectory + @"\" + sFilename + "\"";
                Notepad.Start();
            }
        }

        /// <summary>
        /// Shows one more than the finished count, capped at the bar maximum. Example: 3 finished
        /// of 12 gives bar value 4 and the text "3/12段 (25%)".
        /// </summary>
        public static void Update_Progress()
        {
            if ((iMCUPRSegCtrFinish + 1) <= (progressBar2.Maximum))
            {
                progressBar2.Value = iMCUPRSegCtrFinish + 1;
            }
            else
            {
                progressBar2.Value = progressBar2.Maximum;
            }
            progressBar2.Refresh();

            l_Progress2.Text = "列印中:  第 " + iSetPRing + "套: " + iMCUPRSegCtrFinish.ToString() + "/" + iPR_OneSet_Seg.ToString() + "段 (" + (System.Convert.ToDouble(iMCUPRSegCtrFinish) / iPR_OneSet_Seg).ToString("##0%") + ")";
            l_Progress2.Refresh();
        }

        /// <summary>
        /// Copies stSeg[i] into OneSeg and replaces its continuous-number placeholder with iCont.
        /// The Line array is new, so replacing entries in OneSeg.Line does not touch stSeg[i].Line.
        /// A negative iCont is made positive first, to match the sign flip in StartPrintJson.
        /// </summary>
        private void Copy_and_ReplaceContNumber(ref struct_Seg OneSeg, int i, int iCont, bool bZeroPadding)
        {
            if (iCont < 0)
            {
                iCont = -iCont;
            }

            OneSeg = stSeg[i];
            OneSeg.Line = new struct_SegLine[OneSeg.Line.Length];
            for (int ii = 0; ii < OneSeg.Line.Length; ii++)
            {
                OneSeg.Line[ii] = stSeg[i].Line[ii];
            }

            // Only the first "N" is replaced: the one character at that position in sText becomes
            // the formatted number. The attribute marker becomes dashes of the same length.
            // Example: "AB7C" with "--N-", decimal, 12 gives "AB12C" and "-----". For any other
            // iContType, sRepl stays empty and the placeholder character is removed.
            if (stSeg[i].sTextAttrib.IndexOf("N") != -1)
            {
                int iCONT_pos = stSeg[i].sTextAttrib.IndexOf("N");
                string sRepl = "";

                switch (stSeg[i].iContType)
                {
                    case 1:   //Oct
                        // Base 8, so 8 becomes "10".
                        sRepl = Convert.ToString(iCont, 8);
                        break;

                    case 2:   // Dec
                        sRepl = Convert.ToString(iCont, 10);
                        break;

                    case 3:  //HEX
                        // Hex digits are uppercase when the start or stop text contains any
                        // uppercase letter. For example, 255 gives "FF" rather than "ff".
                        if (bsContUpper(OneSeg.sContStart, OneSeg.sContStop))
                        {
                            sRepl = Convert.ToString(iCont, 16).ToUpper();
                        }
                        else
                        {
                            sRepl = Convert.ToString(iCont, 16).ToLower();
                        }
                        break;

                    case 4:   // A-Z
                        // iCont is used as a character code, for example 65 gives "A". The case
                        // follows the start or stop character.
                        if (Char.IsUpper(Convert.ToChar(OneSeg.sContStart)) || Char.IsUpper(Convert.ToChar(OneSeg.sContStop)))
                        {
                            sRepl = (Convert.ToChar(iCont).ToString().ToUpper());
                        }
                        else
                        {
                            sRepl = Convert.ToChar(iCont).ToString().ToLower();
                        }
                        break;
                }

                if (bZeroPadding)
                {
                    // Prepends six zeros and passes the result to Right with iCalc_ContMAXDigit,
                    // giving a fixed-width number.
                    sRepl = (("000000" + sRepl).Right(stSeg[i].iCalc_ContMAXDigit));
                }

                OneSeg.sText = stSeg[i].sText.Substring(0, iCONT_pos) + sRepl + stSeg[i].sText.Substring(iCONT_pos + 1);
                OneSeg.sTextAttrib = stSeg[i].sTextAttrib.Substring(0, iCONT_pos) + new string('-', sRepl.Length) + stSeg[i].sTextAttrib.Substring(iCONT_pos + 1);
            }
        }

        /// <summary>
        /// Returns true if any character of the start or stop text is uppercase. Digits alone give
        /// false, which makes hex output lowercase.
        /// </summary>
        private bool bsContUpper(string sContStart, string sContStop)
        {
            bool bUpper;
            string s = sContStart + sContStop;

            bUpper = false;

            for (int i = 0; i < s.Length; i++)
            {
                if (Char.IsUpper(s, i))
                {
                    bUpper = true;
                    break;
                }
            }

            return bUpper;
        }

        /// <summary>
        /// Builds and sends one segment, choosing the path by what sText marks. The JSON-file and
        /// plain-text paths set ST themselves: 0 on a full cut or a forced stop. The barcode and
        /// bitmap builders receive bFullCut instead. m is used only in the log label, as the copy
        /// index or copy count.
        /// </summary>
        public static void PR_One_Seg(struct_Seg OneSeg, PR_Segment PR_Segment, StreamWriter sw, int i, int m, bool bFullCut, bool bLog, double dTimeOut,
                                      Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status)
        {
            if (bLog)
            {
                // The log label reads "set N, segment i+1". A "-m+1" suffix is added only when the
                // segment's iMultiple is not 1.
                sw.WriteLine("第" + iSetPRing + "套 第" + (i + 1) + "段" + ((OneSeg.iMultiple != 1) ? ("-" + (m + 1)) : ""));
                sw.WriteLine(OneSeg.sText);
            }

            if (bIsPRJsonFile(OneSeg.sText))
            {
                StreamReader Tmp_sr = null;

                // The file path is the text after its three-character prefix.
                string sPRJsonFile = OneSeg.sText.Substring(3);

                try
                {
                    Tmp_sr = new StreamReader(sPRJsonFile);

                    string sContents2 = Tmp_sr.ReadToEnd();
                    Tmp_sr.Close();

                    // Deserialize JSON contents into PR_Segment.
                    if (sContents2.TrimStart(new char[] { ' ' }).Substring(0, 1) == "[")
                    {
                        PR_Segment[] arrPR_Segment = JsonConvert.DeserializeObject<PR_Segment[]>(sContents2);

                        for (int ix = 0; ix < arrPR_Segment.Length; ix++)
                        {
                            // Each element is serialized and deserialized again, giving a separate
                            // object that can be changed before sending. Reassigning the parameter
                            // leaves the caller's PRSeg untouched.
                            string sPR_Segment = JsonConvert.SerializeObject(arrPR_Segment[ix]);
                            PR_Segment = JsonConvert.DeserializeObject<PR_Segment>(sPR_Segment);
                            // The density from settings replaces whatever BDK the file held.
                            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;

                            // In an array, only the last element may carry the full cut. Other
                            // elements keep the ST value from the file unless a forced stop is
                            // raised.
                            if ((bFullCut && ix == (arrPR_Segment.Length - 1)) || bPrinting_ForceStop)  //必須是群組取最後一段
                            {
                                PR_Segment.ST = 0;
                            }
                            SendMCUOneSegment(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status);
                        }
                    }
                    else
                    {
                        PR_Segment = JsonConvert.DeserializeObject<PR_Segment>(sContents2);
                        PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;

                        if (bFullCut || bPrinting_ForceStop)
                        {
                            PR_Segment.ST = 0;
                        }
                        else
                        {
                            PR_Segment.ST = 1;
                        }

                        SendMCUOneSegment(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status);
                    }
                }
                catch (Exception ex)
                {
                    // One HResult shows "EOF" and another is ignored silently. Any other failure
                    // shows its message prefixed with the method name, and nothing is sent.
                    if (ex.HResult == -2147024858)
                    {
                        MessageBox.Show("EOF");
                    }
                    if (ex.HResult != -2147024894 && ex.HResult != -2147024858)
                    {
                        MessageBox.Show("PR_One_Seg:" + ex.Message);
                    }
                }
            }

            else if (bBarCode1D(OneSeg.sText))
            {
                // The barcode builder receives bFullCut and handles ST itself.
                MakeBARCODEBitMap_and_SendMCU(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg);
            }

            else if (OneSeg.Line[0].sFontName != null && !bIsTESTPTN(OneSeg.sText) && !bIsQRCode(OneSeg.sText))
            {
                // 圖片
                MakePRBitMap_and_SendMCU(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg);
            }

            else
            {
                // The copy count is iMultiple only when multiples are checked and no resume is
                // pending, matching the fast paths in StartPrintJson; otherwise it is 1.
                PR_Segment.SP = Convert.ToUInt16((cb_MultipleChecked && (iPRSkipSeg == 0)) ? OneSeg.iMultiple : 1);
                PR_Segment.NB = 1;

                if (bIsTESTPTN(OneSeg.sText))
                {
                    MakePR_TESTPTN(PR_Segment, OneSeg);
                }
                else if (bIsQRCode(OneSeg.sText))
                {
                    // The QR content is the text after its three-character prefix.
                    MakeQRCode(PR_Segment, OneSeg.sText.Substring(3));
                }
                else
                {
                    MakePR_Normal(PR_Segment, OneSeg);
                }

                // ST 0 marks the end of a cut. It is also forced as soon as bPrinting_ForceStop is
                // raised.
                if (bFullCut || bPrinting_ForceStop)
                {
                    PR_Segment.ST = 0;
                }
                else
                {
                    PR_Segment.ST = 1;
                }

                SendMCUOneSegment(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status);
            }
        }
    }
}
