/*
 * Turns one segment bitmap into the printer controller's block format and shows the print form's
 * screen and controls. The bitmap is cut into strips of at most 330 columns, each strip packed
 * into groups of eight columns with Base64 text and sent to the controller as its own segment.
 * Margins, the end-of-segment fields and the cut flag are set so that only the first strip carries
 * the left margin and only the last carries the right margin and the caller's end value. The form
 * code scales controls to the window size and handles the pause and stop buttons, whose shared
 * flags the strip loop checks. It also sends cutter and motor settings, waiting while the timer is
 * reading the head temperature.
 */
using ExtensionMethods;
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Management;
using System.CodeDom;

namespace BriroNix
{
    public partial class frm_Print : Form
    {
        public static void BitMap_and_SendMCU_BXBE(PR_Segment PR_Segment, StreamWriter sw, bool bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status, bool bFullCut, struct_Seg OneSeg, bool bCheckA)
        {
            PR_Segment.SP = 1;
            PR_Segment.NB = 1;

            // Centres the bitmap vertically in the print height and then applies the bias; a
            // bitmap taller than the print area would give a negative offset, so it is clamped to
            // 0.
            int iY = (frm_Main.stSet.iPrintHeight - OneSeg.bmp.Height) / 2 + iYBias_Offset;
            if (iY < 0) iY = 0;

            PR_Segment.SR = frm_Main.iMARGIN_PIXEL_LR;
            PR_Segment.SO = frm_Main.iMARGIN_PIXEL_LR;

            // iLength is used only when the segment has a fixed length, to split the unused length
            // into the two margins.
            ushort iLength = lCalc_PR_Comp(PR_Segment, OneSeg);


            int iMargin_Left, iMargin_Right;

            // With no fixed segment length, each side gets a margin of 12% of the bitmap width.
            // The margins are widened if the total is shorter than the minimum length. Example:
            // width 500 gives 60+60, total 620; a minimum of 800 dots gives margins of (800-500)/2
            // = 150 each.
            if (OneSeg.iSegLength == 0)
            {
                iMargin_Left = OneSeg.bmp.Width * 12 / 100;
                iMargin_Right = iMargin_Left;

                int _length = 0;

                if (OneSeg.iSegLength == 0)
                {
                    // Multiplies by the DPI and divides by 254, which converts a setting in tenths
                    // of a millimetre into printer dots.
                    _length = System.Convert.ToInt16((frm_Main.stSet.iSegLength_Min * Common.iDPI) / 254f);
                }
                else
                {
                    _length = System.Convert.ToInt16((frm_Main.iSEGLENGTH_MIN * Common.iDPI) / 254f);
                }


                if (OneSeg.bmp.Width + iMargin_Left + iMargin_Right < _length)
                {
                    iMargin_Left = (_length - OneSeg.bmp.Width) / 2;
                    iMargin_Right = iMargin_Left;
                }
            }
            else
            {
                // With a fixed length, the space left after the bitmap is split and the right side
                // takes any odd dot. Example: length 801 and width 500 give left 150, right 151.
                // If the bitmap is wider than the length, the margins turn negative and the clamps
                // below raise them to the minimum.
                ushort usLength = iLength;

                iMargin_Left = (usLength - OneSeg.bmp.Width) / 2;
                iMargin_Right = usLength - OneSeg.bmp.Width - iMargin_Left;
            }

            // Both margins are kept between iMARGIN_PIXEL_LR and 1000 dots.
            if (iMargin_Left > 1000) iMargin_Left = 1000;
            if (iMargin_Left < frm_Main.iMARGIN_PIXEL_LR) iMargin_Left = frm_Main.iMARGIN_PIXEL_LR;

            if (iMargin_Right > 1000) iMargin_Right = 1000;
            if (iMargin_Right < frm_Main.iMARGIN_PIXEL_LR) iMargin_Right = frm_Main.iMARGIN_PIXEL_LR;

            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 0;
            PR_Segment.BK[0].CS = null;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();

            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = System.Convert.ToUInt16(iY);
            ushort usSY = System.Convert.ToUInt16(OneSeg.bmp.Height);
            // Only the first 128 rows are printed. This cap also keeps 8 columns * 16 bytes inside
            // the 128-byte buffer bBuf.
            if (usSY > 128) usSY = 128;
            PR_Segment.BK[0].BM[0].BSY = usSY;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();

            // Each strip sent to the controller is at most 330 columns wide. BXD holds one entry
            // per group of eight columns, so it is sized (330+7)/8 = 42.
            int iSX = 328 + 2;
            int iBX;

            PR_Segment.BK[0].BP = System.Convert.ToUInt16(iSX);
            PR_Segment.BK[0].BM[0].BSX = System.Convert.ToUInt16(iSX);
            ClassResize(ref PR_Segment.BK[0].BM[0].BXD, System.Convert.ToUInt16((iSX + 7) / 8));

            // Saves the caller's ED because the non-final strips send ED as 0 and the last strip
            // restores it.
            ushort usED = PR_Segment.ED;
            // Each pass sends one strip. Setting bPrinting_ForceStop (the Stop button) ends the
            // loop before the next strip is built.
            for (iBX = 0; !bPrinting_ForceStop && iBX < OneSeg.bmp.Width;)
            {
                int bpval;

                // The last strip takes whatever columns remain. Example: width 700 gives strips of
                // 330, 330 and 40.
                if (OneSeg.bmp.Width - iBX < iSX)
                {
                    bpval = OneSeg.bmp.Width - iBX;
                }
                else
                {
                    bpval = iSX;
                }

                // BP, BSX and the BXD array are resized only when the strip width changes,
                // normally just for the last strip. A 40-column strip shrinks BXD to 5 entries.
                if (PR_Segment.BK[0].BP != System.Convert.ToUInt16(bpval))
                {
                    PR_Segment.BK[0].BP = System.Convert.ToUInt16(bpval);
                    PR_Segment.BK[0].BM[0].BSX = System.Convert.ToUInt16(bpval);
                    ClassResize(ref PR_Segment.BK[0].BM[0].BXD, System.Convert.ToUInt16((bpval + 7) / 8));
                }

                // Only the first strip carries the left margin, so the strips print as one
                // continuous image.
                if (iBX == 0)
                {
                    PR_Segment.SR = System.Convert.ToUInt16(iMargin_Left);
                }
                else
                {
                    PR_Segment.SR = 0;
                }

                byte bData = 0;
                byte[] bBuf = new byte[128];
                int iCnt_b = 0;
                int iCnt_b8 = 0;
                int iCnt_Send = 0;
                // SDKOfs is the number of bytes per column, one bit per row, rounded up. Example:
                // 100 rows give 13 bytes, so a full group of 8 columns is 104 bytes.
                int SDKOfs = (usSY + 7) / 8;
                for (int x = iBX; x < iBX + bpval; x++)
                {
                    iCnt_b = 0;
                    // Rows are read from the bottom of the bitmap upward, and every 8 rows are
                    // packed into one byte through bit_mask. bData is cleared at the start of each
                    // 8-row run.
                    for (int y = 0; y < usSY; y++)
                    {
                        if (y % 8 == 0) bData = 0;
                        if (bCheckA)
                        {
                            Color color = OneSeg.bmp.GetPixel(x, usSY - y - 1);

                            // In alpha mode, any pixel more than 25% opaque (alpha above 64) is
                            // printed, whatever its colour.
                            if (color.A > 64) bData |= bit_mask[y % 8];
                            if (y % 8 == 7)
                            {
                                bBuf[iCnt_b8 * SDKOfs + iCnt_b++] = bData;
                            }
                        }
                        else
                        {
                            // Otherwise a pixel is printed when its red channel is below 128,
                            // which treats dark pixels as ink.
                            if (OneSeg.bmp.GetPixel(x, usSY - y - 1).R < 128)
                                bData |= bit_mask[y % 8];
                            if (y % 8 == 7)
                            {
                                bBuf[iCnt_b8 * SDKOfs + iCnt_b++] = bData;
                            }
                        }
                    }
                    // When the row count is not a multiple of 8, the last partly filled byte has
                    // not been stored inside the loop and is stored here. With 100 rows, rows
                    // 96–99 go into the 13th byte.
                    if (usSY % 8 != 0)
                    {
                        bBuf[iCnt_b8 * SDKOfs + iCnt_b++] = bData;
                    }
                    iCnt_b8++;

                    // Each full group of 8 columns becomes one BXD entry. Its text is
                    // "columns,bytesPerColumn,Base64", for example "8,13,…" for 100 rows.
                    if (iCnt_b8 == 8)
                    {
                        byte[] bGV = new byte[iCnt_b8 * SDKOfs];
                        for (int i = 0; i < (iCnt_b8 * SDKOfs); i++) bGV[i] = bBuf[i];
                        PR_Segment.BK[0].BM[0].BXD[iCnt_Send++].BXBE = iCnt_b8.ToString() + "," + SDKOfs.ToString() + "," + System.Convert.ToBase64String(bGV);
                        iCnt_b8 = 0;
                    }
                }

                // Stores the columns left over after the last full group. Only iCnt_b8*SDKOfs
                // bytes are copied, so older bytes further along bBuf are not sent.
                if (iCnt_b8 != 0)
                {

                    byte[] bGV = new byte[iCnt_b8 * SDKOfs];
                    for (int i = 0; i < (iCnt_b8 * SDKOfs); i++) bGV[i] = bBuf[i];
                    PR_Segment.BK[0].BM[0].BXD[iCnt_Send++].BXBE = iCnt_b8.ToString() + "," + SDKOfs.ToString() + "," + System.Convert.ToBase64String(bGV);
                }

                iBX = iBX + bpval;

                // ST is 0 only on the last strip of a full cut or forced stop; every other strip
                // sends 1.
                if (bFullCut || bPrinting_ForceStop)
                {
                    if (iBX >= OneSeg.bmp.Width)
                    {
                        PR_Segment.ST = 0;
                    }
                    else
                    {
                        PR_Segment.ST = 1;
                    }
                }
                else
                {
                    PR_Segment.ST = 1;
                }


                // Only the last strip gets the right margin and the caller's ED; earlier strips
                // send ED and SO as 0. When the controller is online, iPRSkipSeg is decremented
                // once for each of those extra strips.
                if (iBX >= OneSeg.bmp.Width)
                {
                    PR_Segment.ED = usED;
                    PR_Segment.SO = System.Convert.ToUInt16(iMargin_Right);
                }
                else
                {
                    if (Common.MCU.bMCUOnline)
                    {
                        iPRSkipSeg--;
                    }
                    PR_Segment.ED = 0;
                    PR_Segment.SO = 0;
                }

                SendMCUOneSegment(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status);
            }
        }

        /// <summary>
        /// Grows the array by creating a new T in each added slot, or shrinks it by clearing the
        /// trailing slots before truncating it. Existing elements below TargetLength are kept, so a
        /// resize from 42 to 5 keeps the first five entries.
        /// </summary>
        public static void ClassResize<T>(ref T[] t_class, ushort TargetLength) where T : new()
        {
            int iSize = t_class.Length;
            if (TargetLength > t_class.Length)
            {
                Array.Resize(ref t_class, TargetLength);
                for (int i = iSize; i < TargetLength; i++) t_class[i] = new T();
            }
            else
            {
                for (int i = TargetLength; i < iSize; i++) t_class[i] = default(T);
            }
            Array.Resize(ref t_class, TargetLength);
        }

        /// <summary>
        /// Builds a packet of 0x55 0x55, a little-endian byte count, the UTF-16LE text, and a
        /// 16-bit checksum. bSent must hold at least the text bytes plus 6.
        /// </summary>
        private void ConvertTextToSend(string tText, byte[] bSent)
        {
            byte[] bChar = Encoding.Unicode.GetBytes(tText);
            int iSum = 0x0000;
            bSent[0] = 0x55;
            bSent[1] = 0x55;
            bSent[2] = System.Convert.ToByte(bChar.Length % 256);
            bSent[3] = System.Convert.ToByte(bChar.Length / 256);
            for (int i = 0; i < bChar.Length; i++)
            {
                bSent[i + 4] = bChar[i];
                // The checksum adds each little-endian 16-bit character code and keeps the low 16
                // bits. Example: "A" adds 0x0041, so the trailer is 0x41, 0x00.
                if (i % 2 == 1) iSum += bChar[i] * 256 + bChar[i - 1];
            }
            bSent[bChar.Length + 4] = System.Convert.ToByte(iSum % 256);
            bSent[bChar.Length + 5] = System.Convert.ToByte((iSum % 65536) / 256);
        }

        private void frm_Print_Resize(object sender, EventArgs e)
        {
            // In the normal window state, the width is forced to a 1024:600 ratio of the height; a
            // height of 600 gives a width of 1024.
            if (this.WindowState == FormWindowState.Normal)
                this.Size = new System.Drawing.Size(this.Size.Height * 1024 / 600, this.Size.Height);


            // Fonts and layout are applied only after the label array has been filled, because
            // Resize can fire before that.
            if (l_lbl_item[0] != null)
            {
                Font font1 = new Font("微軟正黑體", this.Size.Height / 20.0f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
                Font font2 = new Font("微軟正黑體", this.Size.Height / 18.0f, FontStyle.Bold, GraphicsUnit.Point, ((byte)(136)));
                t_InputNum.Font = font1;
                Font font3 = new Font("微軟正黑體", this.Size.Height / 25.0f, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));

                for (int i = 0; i < MAX_LABEL_ITEM; i++)
                {
                    this.l_lbl_item[i].Font = font1;
                    this.l_lbl_item[i].Location = Point_Calc(40, 60 + i * 120);
                    this.l_lbl_item[i].Size = Size_Calc(380, 100);

                    this.l_lbl_val[i].Font = font1;
                    this.l_lbl_val[i].Location = Point_Calc(390, 60 + i * 120);
                    this.l_lbl_val[i].Size = Size_Calc(220, 100);
                }

                this.btn_PreView.Location = Point_Calc(670, 550);
                this.btn_PreView.Size = Size_Calc(220, 110);
                this.btn_PreView.Font = font2;

                this.btn_Print.Location = Point_Calc(670, 750);
                this.btn_Print.Size = Size_Calc(220, 110);
                this.btn_Print.Font = font2;

                this.cb_NoFCBetweenSet.Location = Point_Calc(625, 315);
                this.cb_NoFCBetweenSet.Size = Size_Calc(220, 110);
                this.cb_NoFCBetweenSet.Font = font3;
                this.cb_NoFCBetweenSet.BackColor = Color.Transparent;
            }
        }

        /// <summary>
        /// Maps a point on a 980×960 design grid to the client area, after subtracting 20 and 40
        /// for the borders. Example: a width of 1000 maps X = 490 to 490.
        /// </summary>
        private Point Point_Calc(int X, int Y)
        {
            return new Point(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        /// <summary>
        /// Uses the same 980×960 scaling as Point_Calc, so sizes and positions stay in proportion.
        /// </summary>
        private Size Size_Calc(int X, int Y)
        {
            return new Size(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        /******************************************************************************************************/
        #region  Button & CheckBox Events
        private void btn_PreView_Click(object sender, System.EventArgs e)
        {
            frm_PreView p = new frm_PreView
            {
                StartPosition = FormStartPosition.Manual,
                Size = this.Size,
                Location = this.Location
            };

            p.ShowDialog(this);

        }

        private void cb_Space_CheckedChanged(object sender, System.EventArgs e)
        {
            this.t_CD.Enabled = cb_Space.Checked;
        }


        private void btn_Pause_Click(object sender, EventArgs e)
        {
            // The button text names what the next press will do, based on the state before the
            // toggle at the end.
            btn_Pause.Text = bPrinting_Pause ? "btn_Pause".Lang() : "btn_Cont".Lang();

            // Resuming turns the timeout check back on and hides the status label; pausing turns
            // it off and shows a pause message.
            if (bPrinting_Pause)
            {
                PrintActionContrl(5);
                bPR_TimeOutEnable = true;
                l_Printer_Error_Status.Visible = false;
            }
            else
            {
                PrintActionContrl(0);
                bPR_TimeOutEnable = false;
                l_Printer_Error_Status.Text = "手動暫停中...";
                l_Printer_Error_Status.Visible = true;
            }
            bPrinting_Pause = !bPrinting_Pause;
        }

        private void btn_Stop_Click(object sender, System.EventArgs e)
        {
            PrintActionContrl(6);

            bPrinting_Pause = false;


            // The strip loop in BitMap_and_SendMCU_BXBE reads this flag, so a print in progress
            // stops after the current strip is sent.
            bPrinting_ForceStop = true;
            btn_Pause.Visible = false;
            btn_Stop.Visible = false;
            l_Printer_Error_Status.Text = "列印程序停止中...";
            l_Printer_Error_Status.Visible = true;
        }

        private void b_SetCutterDepth_Click(object sender, EventArgs e)
        {
            // Waits until timer1 has finished a temperature read, so these controller commands do
            // not overlap it. DoEvents keeps the form responsive while waiting.
            while (bGetTPHTemperatureRunning)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }


            ushort iHC, iFC;
            // Parse throws on empty or non-numeric text. If these fields fail, the cutter command
            // is never sent.
            iHC = ushort.Parse(t_HCStep.Text);
            iFC = ushort.Parse(t_FCStep.Text);
            Common.MCU.iHCStep = iHC;
            Common.MCU.iFCStep = iFC;


            // The cutter depths are sent first and the two motor speeds after. The button is
            // hidden only when both calls return.
            Common.Set_Set_Cutter_Depth(Common.MCU);

            ushort iMS1, iMS2;
            iMS1 = ushort.Parse(t_MotoSpeed1.Text);
            iMS2 = ushort.Parse(t_MotoSpeed2.Text);
            Common.MCU.iMotor1 = iMS1;
            Common.MCU.iMotor2 = iMS2;
            Common.Set_Motor_Speed_Control(Common.MCU);
            b_SetCutterDepth.Visible = false;
        }

        private void t_HCStep_TextChanged(object sender, EventArgs e)
        {
            // Editing a field shows the send button only for PCs in the bZenvorixGroup.
            if (Common.PCID.bZenvorixGroup)
                b_SetCutterDepth.Visible = true;
        }

        private void t_FCStep_TextChanged(object sender, EventArgs e)
        {
            if (Common.PCID.bZenvorixGroup)
                b_SetCutterDepth.Visible = true;
        }

        private void t_MotoSpeed1_TextChanged(object sender, EventArgs e)
        {
            ushort usSpeed;
            // Zero is rejected so the division below cannot divide by zero. The rate is 1,000,000
            // / (4 × value); for example, 250 gives 1000 pps.
            if (ushort.TryParse(t_MotoSpeed1.Text, out usSpeed) && usSpeed != 0)
            {
                l_pps1.Text = (1000000 / (4 * usSpeed)).ToString() + " pps";
                if (Common.PCID.bZenvorixGroup)
                    b_SetCutterDepth.Visible = true;
            }
        }

        private void t_MotoSpeed2_TextChanged(object sender, EventArgs e)
        {
            ushort usSpeed;
            if (ushort.TryParse(t_MotoSpeed2.Text, out usSpeed) && usSpeed != 0)
            {
                l_pps2.Text = (1000000 / (4 * usSpeed)).ToString() + " pps";
                if (Common.PCID.bZenvorixGroup)
                    b_SetCutterDepth.Visible = true;
            }

        }




        private void timer1_Tick(object sender, EventArgs e)
        {

            // The counter is never reset here, so after the third tick every later tick reads the
            // temperature while the label is visible.
            iTimer1Ctr++;
            if (l_TPHTemperature.Visible && iTimer1Ctr >= 3)
            {
                // The flag is set during the read so that b_SetCutterDepth_Click waits for it to
                // finish.
                bGetTPHTemperatureRunning = true;
                dTPHTemperature = Common.GetTPHTemperature();
                l_TPHTemperature.Text = dTPHTemperature.ToString("N1") + "℃";
                Application.DoEvents();
                bGetTPHTemperatureRunning = false;
            }
        }

        #endregion

        /*******************************************************/

        #region  ok20190307 Designer生成畫面
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container before the base form cleans up.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion ok20190307 Designer生成畫面
    }

}
