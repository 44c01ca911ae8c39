/*
 * Keeps the current segment of the main form in step with the rich-text input box. On each text
 * change the segment's text, its per-line font list and its per-character attribute string are
 * updated, then checked; the segment bitmap is drawn, or a violation image is shown and a growing
 * edit is rolled back. The attribute string uses one character per text character: 'N' for
 * inverted colours, 'U' and 'D' for small raised and small plain text, and '-' for normal. Layout
 * scales fixed design coordinates on a 1264x761 grid to the window size. A timer drives the clock
 * and battery display, autosave, SQL work, update prompts and printer status. The shared state is
 * stSeg, iCurrentSegPtr and the b_RUN_t_Input_TextChanged flag.
 */
using Newtonsoft.Json;
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

using System.Net.NetworkInformation;
using System.Net.Security;
using System.Security.Cryptography;

using System.Linq.Expressions;
using ExtensionMethods;

using System.Threading;

namespace BriroNix
{
    public partial class frm_Main : Form
    {
        private void t_Input_TextChanged(object sender, EventArgs e)
        {
            
            // Nothing is recomputed while the window is minimized.
            if (this.WindowState == FormWindowState.Minimized)
            {
                return;
            }

            // The hint label only shows while the box is empty.
            l_InputHint.Visible = string.IsNullOrEmpty(t_Input.Text);




            // Set_t_Input_Attrib clears this flag while it rewrites the selection formatting. Any
            // change events raised during that time are therefore ignored instead of re-running
            // this pipeline.
            if (b_RUN_t_Input_TextChanged )
             {
                // The Line array must hold exactly one entry per text line. When lines are
                // removed, Array.Resize drops the trailing entries.
                UInt16 nLine = iCalc_nLine(t_Input.Text);

                int iBeforeLine = stSeg[iCurrentSegPtr].Line.Length;
                if (iBeforeLine != nLine)
                {

                    Boolean bNeedAddLine=(iBeforeLine < nLine);

                    Array.Resize(ref stSeg[iCurrentSegPtr].Line, nLine);

                    // Each new line copies its font settings from the line above, so new lines
                    // inherit the last format. Example: growing from 2 to 4 lines, entry 2 copies
                    // entry 1, then entry 3 copies the just-filled entry 2. This relies on at
                    // least one earlier entry existing.
                    if ( bNeedAddLine == true )
                    {
                        for (int i = iBeforeLine  ; i < nLine; i++)
                        {
                            stSeg[iCurrentSegPtr].Line[i].iFontName = stSeg[iCurrentSegPtr].Line[i - 1].iFontName;
                            stSeg[iCurrentSegPtr].Line[i].iFontHeight = stSeg[iCurrentSegPtr].Line[i - 1].iFontHeight;
                            stSeg[iCurrentSegPtr].Line[i].CSFS = stSeg[iCurrentSegPtr].Line[i - 1].CSFS;

                            stSeg[iCurrentSegPtr].Line[i].iFontWidth = stSeg[iCurrentSegPtr].Line[i - 1].iFontWidth;
                            stSeg[iCurrentSegPtr].Line[i].iCharHSpace = stSeg[iCurrentSegPtr].Line[i - 1].iCharHSpace;

                            stSeg[iCurrentSegPtr].Line[i].sFontName = stSeg[iCurrentSegPtr].Line[i - 1].sFontName;
                            stSeg[iCurrentSegPtr].Line[i].iBold = stSeg[iCurrentSegPtr].Line[i - 1].iBold;
                            stSeg[iCurrentSegPtr].Line[i].iItalic = stSeg[iCurrentSegPtr].Line[i - 1].iItalic;

                        }
                    }
                }

                
                
                    stSeg[iCurrentSegPtr].iCalc_nLine = nLine;


                // The previous text and attributes are kept so that an edit that breaks the limits
                // can be rolled back below.
                String sBefore = stSeg[iCurrentSegPtr].sText;
                String sTextAttribBefore = stSeg[iCurrentSegPtr].sTextAttrib;



                stSeg[iCurrentSegPtr].sText= t_Input.Text;

                

                // Reading attributes moves the caret across every character and calls DoEvents, so
                // it only runs for texts shorter than MAX_RUN_t_Input_GetAttrib and while it is
                // enabled. Otherwise the segment keeps its previous attribute string.
                if (( stSeg[iCurrentSegPtr].sText.Length < MAX_RUN_t_Input_GetAttrib ) && (b_RUN_t_Input_GetAttrib ))
                {
                    i_t_Input_SelectStartBackup = t_Input.SelectionStart;
                    stSeg[iCurrentSegPtr].sTextAttrib =   s_t_Input_GetAttrib();
                }


                // Once no inverted ('N') character remains, the segment's sequence settings are
                // cleared and its sequence label is blanked.
                if ((stSeg[iCurrentSegPtr].sTextAttrib.IndexOf("N") == -1) && (stSeg[iCurrentSegPtr].iContType != 0 ))
                {
                    stSeg[iCurrentSegPtr].iContType = 0;
                    stSeg[iCurrentSegPtr].sContStart = "";
                    stSeg[iCurrentSegPtr].sContStop = "";
                    p_Seg[iCurrentSegPtr].l_Seq.Text = "";
                }

                // The visible row count must be updated before the box is resized. The error label
                // is then kept 40 pixels above the box's new top.
                calc_iLine_t_Input_Show();
                set_t_Input_Location_Size();
                l_InputErrorMsg.Location = new Point((int)(t_Input.Location.X), t_Input.Location.Y - 40);

                // This validation sets bViolation and the computed lengths and heights that
                // ShowViolationMsg and the button checks read next.
                bTestViolation_and_CalcLength(ref stSeg[iCurrentSegPtr]);
                CheckAndSetupSuperSubEnableFontSize1();


                if (stSeg[iCurrentSegPtr].bViolation)
                {
                    // Only an edit that made the text longer is undone. A shorter or equal-length
                    // edit leaves the text, so the user can still delete their way back within
                    // limits.
                    if ((stSeg[iCurrentSegPtr].sText.Length > sBefore.Length))
                    {
                        ShowViolationMsg(true);

                        t_Input.Text = sBefore;

                        Set_t_Input_Attrib(sTextAttribBefore);
                        // Running the handler again recomputes the line list, attributes and
                        // bitmap for the restored text. The caret is then placed at the end.
                        t_Input_TextChanged(sender, e);
                        t_Input.Select(t_Input.Text.Length, 0);
                    }
                    else
                    {
                        ShowViolationMsg(false);
                    }
                    
                }
                else
                {
                    ShowViolationMsg(false);
                    // A bitmap is only generated for a valid segment. A violating one keeps the
                    // violation image that ShowViolationMsg set.
                    GenSegBitmap(iCurrentSegPtr);
                    p_Seg[iCurrentSegPtr].p_Bmp.Image = stSeg[iCurrentSegPtr].bmp;

                }








                SetSegLocation();

                // The line count is taken again after a possible rollback, and the Line array is
                // trimmed or grown to match the final text.
                nLine = iCalc_nLine(t_Input.Text);
                if ((stSeg[iCurrentSegPtr].iCalc_nLine != nLine))
                {
                    stSeg[iCurrentSegPtr].iCalc_nLine = nLine;
                    Array.Resize(ref stSeg[iCurrentSegPtr].Line, nLine);
                }

             }
            else
            {
                b_RUN_t_Input_TextChanged = false;
            }


        }

        /// <summary>
        /// The super/subscript buttons (b_btn_op[1] and [2]) are disabled when every line's
        /// computed font height equals the entry at N_FONTS - 1 of stFontHeight. With an empty Line
        /// array the loop finds no mismatch, so they are also disabled.
        /// </summary>
        private void CheckAndSetupSuperSubEnableFontSize1()
        {
            Boolean bFontSize1 = true;

            UInt16 iFontSize1 = stFontHeight.iItemValue[N_FONTS - 1];

            for (int i = 0; i < stSeg[iCurrentSegPtr].Line.Length; i++)
            {
                if (stSeg[iCurrentSegPtr].Line[i].iCalc_FontHeight != iFontSize1)
                {
                    bFontSize1 = false;
                    break;
                }
            }
            if (bFontSize1 == true)
            {
                b_btn_op[1].Enabled = false;
                b_btn_op[2].Enabled = false;
            }
            else
            {
                b_btn_op[1].Enabled = true;
                b_btn_op[2].Enabled = true;
            }

        }
        /// <summary>
        /// Up to 5 rows are shown without a scrollbar. Beyond that the box stays at 5 rows and gets
        /// a vertical scrollbar; for example, 7 lines show 5 rows and scroll.
        /// </summary>
        private void calc_iLine_t_Input_Show()
        {
            int iLine_t_Input = (int)iCalc_nLine(stSeg[iCurrentSegPtr].sText);

            if (iLine_t_Input <= 5)
            {
                iLine_t_Input_Show = iLine_t_Input;
                t_Input.ScrollBars = RichTextBoxScrollBars.None;
            }
            else
            {
                iLine_t_Input_Show = 5;
                t_Input.ScrollBars = RichTextBoxScrollBars.Vertical;
            }
        }
        private void SetSegLocation()
        {
            int iStep;
            // The edit panel scrolls in steps of one tenth of the remaining overflow, at least 1
            // pixel. DoEvents lets each step repaint and updates Seg.Left before the loop tests it
            // again. Example: a 35-pixel overflow scrolls 3, then 3 again as it shrinks, ending in
            // 1-pixel steps.
            while (p_Seg[iCurrentSegPtr].Seg.Left > (flp_Edit.Width   - p_Seg[iCurrentSegPtr].Seg.Width))
            {
                iStep = (p_Seg[iCurrentSegPtr].Seg.Left - (flp_Edit.Width - p_Seg[iCurrentSegPtr].Seg.Width)) / 10;

                if (iStep == 0)
                    iStep = 1;
                // AutoScrollPosition is read back as a negative offset but set as a positive one.
                // Negating (X - iStep) therefore moves the current scroll offset forward by iStep.
                flp_Edit.AutoScrollPosition = new Point(-(flp_Edit.AutoScrollPosition.X - iStep), 0);

                Application.DoEvents();
            }
            while (p_Seg[iCurrentSegPtr].Seg.Left < 0)
            {
                // Left is negative here, so the step is negative, at least -1, and the panel
                // scrolls back until the segment's left edge is visible.
                iStep = p_Seg[iCurrentSegPtr].Seg.Left / 10;

                if (iStep == 0)
                    iStep = -1;
                flp_Edit.AutoScrollPosition = new Point(-(flp_Edit.AutoScrollPosition.X - iStep), 0);

                Application.DoEvents();
            }
        }
        /// <summary>
        /// Applies an attribute string to t_Input character by character. Each position is first
        /// reset to white background, black text, no offset and the base font. Then 'N' inverts the
        /// colours, 'U' raises the character by a third of the font size at two-thirds size, and
        /// 'D' uses two-thirds size only. Example: with an 18-point base, 'U' gives a 12-point
        /// character raised 6. Characters past the string's length are left untouched.
        /// </summary>
        public static void Set_t_Input_Attrib(string sAttrib)
        {


            b_RUN_t_Input_TextChanged = false;
            try
            {
                int SelectionStart_backup = t_Input.SelectionStart;
                int SelectionLength_backup = t_Input.SelectionLength;

                if (sAttrib != null)
                {
                    for (int i = 0; i < sAttrib.Length; i++)
                    {

                        String s = sAttrib.Substring(i, 1);

                        t_Input.SelectionStart = i;
                        t_Input.SelectionLength = 1;

                        t_Input.SelectionBackColor = System.Drawing.Color.White;
                        t_Input.SelectionColor = System.Drawing.Color.Black;
                        t_Input.SelectionCharOffset = 0;
                        t_Input.SelectionFont = t_InputFont;

                        if (s != "-")
                        {
                            if (s == "N")
                            {
                                t_Input.SelectionStart = i;
                                t_Input.SelectionLength = 1;

                                t_Input.SelectionBackColor = System.Drawing.Color.Black;
                                t_Input.SelectionColor = System.Drawing.Color.White;
                            }
                            else if (s == "U")
                            {

                                t_Input.SelectionStart = i;
                                t_Input.SelectionLength = 1;

                                t_Input.SelectionCharOffset = System.Convert.ToInt16(t_InputFont.Size / (float)3);
                                t_Input.SelectionFont = new System.Drawing.Font(t_InputFont.Name, t_InputFont.Size * (float)2 / 3);
                            }
                            else if (s == "D")
                            {
                                t_Input.SelectionStart = i;
                                t_Input.SelectionLength = 1;

                                t_Input.SelectionFont = new System.Drawing.Font(t_InputFont.Name, t_InputFont.Size * (float)2 / 3);

                            }
                        }
                    }
                }
                // The caret collapses at the last position set in the loop, and the base font is
                // selected so that further typing starts in the normal format.
                t_Input.Select(t_Input.SelectionStart, 0);
                t_Input.SelectionFont = t_InputFont;

                b_RUN_t_Input_TextChanged = true;
            }
            catch { }
        }
        /// <summary>
        /// Uses the same letter mapping as Set_t_Input_Attrib, but '-' positions are not reset to
        /// the default format and there is no exception handling.
        /// </summary>
        private void Set_t_Input_Attrib_bak(string sAttrib)
        {


            b_RUN_t_Input_TextChanged = false;




            int SelectionStart_backup = t_Input.SelectionStart;
            int SelectionLength_backup = t_Input.SelectionLength;

            if (sAttrib != null)
            {
                for (int i = 0; i < sAttrib.Length; i++)
                {

                    String s = sAttrib.Substring(i, 1);


                    if (s != "-")
                    {
                        if (s == "N")
                        {
                            t_Input.SelectionStart = i;
                            t_Input.SelectionLength = 1;

                            t_Input.SelectionBackColor = System.Drawing.Color.Black;
                            t_Input.SelectionColor = System.Drawing.Color.White;
                        }
                        else if (s == "U")
                        {
                            t_Input.SelectionStart = i;
                            t_Input.SelectionLength = 1;

                            t_Input.SelectionCharOffset = System.Convert.ToInt16(t_InputFont.Size / (float)3);
                            t_Input.SelectionFont = new System.Drawing.Font(t_InputFont.Name, t_InputFont.Size * (float)2 / 3);
                        }
                        else if (s == "D")
                        {
                            t_Input.SelectionStart = i;
                            t_Input.SelectionLength = 1;

                            t_Input.SelectionFont = new System.Drawing.Font(t_InputFont.Name, t_InputFont.Size * (float)2 / 3);

                        }
                    }
                }
            }
            t_Input.Select(t_Input.SelectionStart, 0);
            t_Input.SelectionFont = t_InputFont;

            b_RUN_t_Input_TextChanged = true;
        }

        /// <summary>
        /// Builds the attribute string by reading back each character's formatting. The caret is
        /// placed just after character i with zero length, except in a one-character text, where it
        /// is placed at 0. The formatting seen there is classified in order: black background (not
        /// on a newline) gives 'N'. After a backspace, a first character that was 'N' stays 'N'. A
        /// font under 15 points gives 'U' if offset and 'D' if not, and anything else gives '-'.
        /// The caller's selection is restored afterwards.
        /// </summary>
        private string s_t_Input_GetAttrib()
        {

            // This local shadows the static field so the rest of the method reads from
            // frm_Main.t_Input.
            RichTextBox t_Input = frm_Main.t_Input;

          

            int SelectionLength_backup = t_Input.SelectionLength;
            int SelectionStart_backup = t_Input.SelectionStart;



            string sAttrib = "";

            if (t_Input.Text.Length >= 1)
            {
                t_Input.SelectionLength = 0;

                for (int i = 0; i < t_Input.Text.Length; i++)
                {

                    if (t_Input.Text.Length == 1)
                    {
                        t_Input.SelectionStart = i;
                    }
                    else
                    {
                        t_Input.SelectionStart = i + 1;
                    }

                    Application.DoEvents();


                   
                        if (((t_Input.SelectionBackColor == Color.Black) && (t_Input.Text.Substring(i, 1) != "\n")))
                        {
                            sAttrib += "N";

                        }
                        else if ((b_PrivBackSpace == true) && (stSeg[iCurrentSegPtr].sTextAttrib.Substring(0, 1) == "N") && (i == 0))
                        {
                            sAttrib += "N";
                        }
                        else if (t_Input.SelectionFont.Size < 15)
                        {
                            if (t_Input.SelectionCharOffset == 0)
                            {
                                sAttrib += "D";
                            }
                            else
                            {
                                sAttrib += "U";
                            }

                        }
                        else
                        {
                            sAttrib += "-";
                        }
                    
                }
            }
            t_Input.SelectionLength = SelectionLength_backup;
            t_Input.SelectionStart = SelectionStart_backup;
            return sAttrib;
        }
        /// <summary>
        /// Describes segment i's sequence setting: iContType 1 to 4 map to "8", "10", "16" and "A",
        /// followed by "(start/stop)step". Example: type 2, start "1", stop "99", step 1 gives
        /// "10(1/99)1". Type 0 or an empty stSeg gives "".
        /// </summary>
        public static string sGenSeqString(int i)
        {
            string sRet = "";

            if (stSeg.Length != 0)
            {
                if (stSeg[i].iContType == 1)
                    sRet = "8";
                if (stSeg[i].iContType == 2)
                    sRet = "10";
                if (stSeg[i].iContType == 3)
                    sRet = "16";
                if (stSeg[i].iContType == 4)
                    sRet = "A";



                if (stSeg[i].iContType != 0)
                {
                    sRet += "(" + stSeg[i].sContStart + "/" + stSeg[i].sContStop + ")" + stSeg[i].iContStep.ToString();
                }
            }
            return sRet;
        }
        private void ShowViolationMsg(Boolean bShowMsgBox)
        {



            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks);



            String sMsg;
            if (stSeg[iCurrentSegPtr].bViolation)
            {
                // The line-count message is chosen when the line limit is exceeded; any other
                // violation is reported as over-length.
                if (stSeg[iCurrentSegPtr].iCalc_nLine > stSeg[iCurrentSegPtr].iCalc_nLineMAX)
                {
                    sMsg = "MAX.Line".Lang() + stSeg[iCurrentSegPtr].iCalc_nLineMAX.ToString();
                }
                else
                {
                    sMsg = "OverLength".Lang();
                }
                if (bShowMsgBox)
                { MessageBoxShowError(sMsg); }

                l_InputErrorMsg.Text = sMsg;
                // A violating segment shows Violation.png in place of its rendered bitmap.
                stSeg[iCurrentSegPtr].bmp = BitmapfromFileStream(sImagePath + "Violation.png");
                p_Seg[iCurrentSegPtr].p_Bmp.Image = stSeg[iCurrentSegPtr].bmp;
            }
            else
            {
                l_InputErrorMsg.Text = "";
            }

            // b_btn_in[0] is visible exactly when printing is not allowed.
            b_btn_op[(int)p_OP.print].Enabled = bPrintBtnEnable();
            b_btn_in[0].Visible = !(b_btn_op[(int)p_OP.print].Enabled);


            ShowMsg_Prev = ts;
            ShowMsg_CurrentSegPtr_Prev = iCurrentSegPtr;




           

            // The status line always shows the maximum line count. Size details are added only
            // when the segment is valid.
            l_Status_Calc.Text = "最大行數:" + stSeg[iCurrentSegPtr].iCalc_nLineMAX.ToString();

            if (!stSeg[iCurrentSegPtr].bViolation)
            {
                l_Status_Calc.Text += " 字高:" + stSeg[iCurrentSegPtr].Line[0].iCalc_FontHeight.ToString();
                l_Status_Calc.Text += "  段WxH:" + stSeg[iCurrentSegPtr].iCalc_ActualPrintLength_pixel.ToString() + "x" + stSeg[iCurrentSegPtr].iCalc_ActualPrintHeight_pixel.ToString(); 
                // Pixels are converted to millimetres as pixels × 25.4 / DPI; for example, 600
                // pixels at 300 DPI give 50.8 mm.
                l_Status_Calc.Text += "pixel = " + ((stSeg[iCurrentSegPtr].iCalc_ActualPrintLength_pixel * 25.4f) / Common.iDPI).ToString("##0.0");
                l_Status_Calc.Text += "mm";
                // Segment lengths are stored in tenths of a millimetre. A fixed iSegLength wins
                // over the computed one, and 1234 is shown as 123.4 mm.
                l_Status_Calc.Text += "  段長" + (((stSeg[iCurrentSegPtr].iSegLength == 0) ? (stSeg[iCurrentSegPtr].iCalc_SegLength / 10f) : (stSeg[iCurrentSegPtr].iSegLength / 10f))).ToString("##0.0") + "mm";
            }

        }
        private void frm_Main_ResizeEnd(object sender, EventArgs e)
        {
        }
        private void frm_Main_Resize(object sender, EventArgs e)
        {

            if (this.WindowState == FormWindowState.Minimized)
            {
                return;
            }

            
            // In the normal window state the width is forced to a 1024:600 ratio of the height,
            // with a minimum height of 400. Example: height 600 gives 1024x600.
            if (WindowState == FormWindowState.Normal)
            {
                Int32 iHeight = Size.Height;
                if (iHeight < 400)
                {
                    iHeight = 400;

                }
                Size = new Size(iHeight * 1024/600 , iHeight);
            }

            // Point_Calc and Size_Calc scale by this stored size, so it must be set before any
            // layout below.
            frm_Main_Size = Size;

            // Layout only runs once the type buttons exist, since everything below touches the
            // child controls.
            if (p_btn_type[0] != null)
            {

                // Font sizes follow the window height; at 600 pixels they are 18.75, about 26.1
                // and about 13.3 points.
                fFontNormal = new System.Drawing.Font("微軟正黑體", Size.Height / 32f, FontStyle.Regular);
                fFontLarge = new System.Drawing.Font("微軟正黑體", Size.Height / 23f, FontStyle.Bold);
                fFontSmall = new System.Drawing.Font("微軟正黑體", Size.Height / 45f, FontStyle.Regular);




                t_InputFont = fFontNormal;
                t_Input.Font = t_InputFont;
                l_InputHint.Font = t_InputFont;

               
                    // Short windows (under 525 pixels high) give the edit panel 15 extra design
                    // units of height.
                    flp_Edit.Size = Size_Calc(1264, 295 + ((Size.Height < 525) ? 15 : 0));
                    flp_Edit.Location = Point_Calc(0, 60);

                    for (int i = 0; i < p_Seg.Count(); i++)
                    {
                        frm_Main.p_Seg_Resize(i);
                    }
                    for (int i = 0; i < MAX_BUTTON_PRTYPE; i++)
                    {
                        p_btn_type[i].Location = Point_Calc(93 + 212 * i, 500);
                        p_btn_type[i].Size = Size_Calc(175, 200);
                    }

                    for (int i = 0; i < MAX_BUTTON_MENU; i++)
                    {
                        b_btn_menu[i].Font = fFontNormal;
                        b_btn_menu[i].Location = Point_Calc(0 + i * 132, 0);
                        b_btn_menu[i].Size = Size_Calc(132, 55);
                    }

                set_t_Input_Location_Size();


                for (int i = 0; i < MAX_BUTTON_IN; i++)
                {
                    b_btn_in[i].Font = fFontNormal;
                    b_btn_in[i].Location = Point_Calc(20 + 175 * (4 + i), 580);
                    b_btn_in[i].Size = Size_Calc(175, 60);

                }

                for (int i = 0; i < MAX_BUTTON_OP; i++)
                {
                    b_btn_op[i].Font = fFontNormal;
                    b_btn_op[i].Location = Point_Calc(20+175*i, 670);

                    b_btn_op[i].Size = Size_Calc(175, 60);
                }
                p_Prompt.Location = frm_Main.Point_Calc(340, 180);
                p_Prompt.Size = frm_Main.Size_Calc(535, 314);

                p_Sel_Cont.Location = Point_Calc(30, 150);
                p_Sel_Cont.Size = Size_Calc(232, 100);

                p_Sel_New.Location = Point_Calc(270, 150);
                p_Sel_New.Size = Size_Calc(232, 100);


                pic_Battery.Location = Point_Calc(1155, 6);
                pic_Battery.Size = Size_Calc(50, 22);

               



                l_Status_TR.Location = frm_Main.Point_Calc(768, 0);
                l_Status_TR.Size = frm_Main.Size_Calc(500, 34);
                l_Status_TR.Font = fFontSmall;


                l_Status_MCU.Location = frm_Main.Point_Calc(396, 14);
                l_Status_MCU.Size = frm_Main.Size_Calc(200, 34);
                l_Status_MCU.Font = fFontSmall;




                  cb_TubePrinter.Location = frm_Main.Point_Calc(481, 10);
                cb_TubePrinter.Size = frm_Main.Size_Calc(210, 34);
                cb_TubePrinter.Font = fFontSmall;

         

                l_Status_Calc.Location = Point_Calc(2,740);

                l_Ver.Location = Point_Calc(1122, 740);
            }
        }
        /// <summary>
        /// The input box grows upward from a fixed bottom: each extra visible row moves its top up
        /// 48 design units, and its height is 48 per row plus 48. Example: 3 rows give Y = 464 and
        /// height 192.
        /// </summary>
        private void set_t_Input_Location_Size()
        {
            if (iLine_t_Input_Show <= 1)
                iLine_t_Input_Show = 1;

            t_Input.Location = Point_Calc(20, 560 - (iLine_t_Input_Show - 1) * 48);
            t_Input.Size = Size_Calc(650, 48 * iLine_t_Input_Show+48);

            l_InputHint.Location = Point_Calc(24, 560 - (iLine_t_Input_Show - 1) * 48+6);
            l_InputHint.AutoSize = true;
        }

        /// <summary>
        /// Segment panels are only laid out once the form size is known; with a width of 0 every
        /// scaled size would be zero.
        /// </summary>
        public static void p_Seg_Resize(int i)
        {

            if (frm_Main.frm_Main_Size.Width != 0)
            {
                p_Seg[i].Seg.Location = frm_Main.Point_Calc(0, 0);

                p_Seg[i].p_Mul.Location = frm_Main.Point_Calc(40, 0);

                p_Seg[i].p_Mul.Size = frm_Main.Size_Calc(60, 50);

                p_Seg[i].p_Bgd.Location = frm_Main.Point_Calc(0, 70);


                p_Seg_ReLength(i);


                p_Seg[i].l_Num.Location = frm_Main.Point_Calc(10, 12);
                p_Seg[i].l_Num.Size = frm_Main.Size_Calc(30, 15);

                // l_Mul is placed from p_Mul's actual bounds, so p_Mul has to be positioned and
                // sized first.
                p_Seg[i].l_Mul.Location = new Point(p_Seg[i].p_Mul.Left + p_Seg[i].p_Mul.Width + 3, p_Seg[i].p_Mul.Top + 3);
                p_Seg[i].l_Mul.Font = new System.Drawing.Font("微軟正黑體", frm_Main.frm_Main_Size.Height / 36f, FontStyle.Regular);

                p_Seg[i].l_Seq.Location = frm_Main.Point_Calc(50, 225);
                p_Seg[i].l_Seq.Size = frm_Main.Size_Calc(50,15);
                p_Seg[i].l_Seq.Font = new System.Drawing.Font("微軟正黑體", frm_Main.frm_Main_Size.Height / 36f, FontStyle.Regular);

            }




        }
        /// <summary>
        /// Segment panel width grows in two linear pieces of the segment length. From 0 to a
        /// quarter of iSEGLENGTH_MAX it runs from 158 to 632 design units; from there to the
        /// maximum it runs from 632 to 1264. Both pieces meet at 632. An index beyond stSeg is
        /// treated as length 0, giving the shortest panel.
        /// </summary>
        public static void p_Seg_ReLength(int i)
        {

            int iShortSegEnd = 158;
            int iLongSegEnd = 1264;

            int iLength_to_mm = 0;
            int iPrintHeight_to_pixel = 0;



            if (i < stSeg.Length)
            {
                if (stSeg[i].iSegLength == 0)
                {
                    iLength_to_mm = stSeg[i].iCalc_SegLength;

                }
                else
                {
                    iLength_to_mm = stSeg[i].iSegLength;
                }

                if (stSeg[i].iCalc_ActualPrintHeight_pixel > 0)
                {
                    iPrintHeight_to_pixel = stSeg[i].iCalc_ActualPrintHeight_pixel;
                }
                else
                {
                    iPrintHeight_to_pixel = 0;
                }
            }
            




            int w = 0;
            if (iLength_to_mm < iSEGLENGTH_MAX / 4)
            {
                w = iShortSegEnd + Convert.ToInt32((Convert.ToDouble(iLength_to_mm) * (3 * iShortSegEnd) / (iSEGLENGTH_MAX / 4)));

            }
            else
            {
                w = iLongSegEnd / 2 + Convert.ToInt32((Convert.ToDouble(iLength_to_mm - (iSEGLENGTH_MAX / 4)) * ((iLongSegEnd / 2)) / (iSEGLENGTH_MAX * 3 / 4)));

            }
            Size newSize_p_Seg = frm_Main.Size_Calc(w, 260);
            // The panel and background sizes are only set when the size actually changed.
            if (p_Seg[i].Seg.Size != newSize_p_Seg)
            {
                p_Seg[i].Seg.Size = frm_Main.Size_Calc(w, 260);
                p_Seg[i].p_Bgd.Size = frm_Main.Size_Calc(w, 140);
            }


            // The bitmap box is scaled by print height / 128 and centred vertically in a 150-unit
            // area. Example: height 64 gives zoom 0.5, Y = 37 and height 75. A height of 0 uses
            // zoom 1.
            double dZoom = iPrintHeight_to_pixel / 128f * 1f;

            if (iPrintHeight_to_pixel == 0)
                dZoom = 1;

            p_Seg[i].p_Bmp.Location = frm_Main.Point_Calc(w / 10, Convert.ToInt32(150 * (1 - dZoom) / 2));
            p_Seg[i].p_Bmp.Size = frm_Main.Size_Calc(w * 4 / 5, Convert.ToInt32(150 * dZoom));
        }
        /// <summary>
        /// Maps a point on the 1264x761 design grid to the current window, after taking 16 and 39
        /// pixels off the form's width and height. Multiplying before dividing limits integer
        /// truncation. Example: a 1024x600 form maps X = 1264 to 1008 and Y = 761 to 561.
        /// </summary>
        public static Point Point_Calc(int X, int Y)
        {
            return new Point(X * (frm_Main_Size.Width - 16) / 1264, Y * (frm_Main_Size.Height - 39) / 761);
        }
        public static Size Size_Calc(int X, int Y)
        {
            return new Size(X * (frm_Main_Size.Width - 16) / 1264, Y * (frm_Main_Size.Height - 39) / 761);
        }
        private void frm_Main_FormClosing(object sender, FormClosingEventArgs e)
        {
            
            // Saves the last run, showing errors, before logging the run time (dd.hh:mm:ss) and,
            // if nonzero, the MCU checksum error count.
            SaveLastRUNFile(true);

            Log.WriteFtp("Stop, TS:" + (DateTime.Now - dtStartProgram).ToString(@"dd\.hh\:mm\:ss") +
                (Common.MCU.iCheckSumErrorCount == 0 ? "": " [CheckSumErrorCtr="+Common.MCU.iCheckSumErrorCount.ToString()+"]"));

            if (Common.SQL.bConn_OK == true)
            {
                // The SQL connection is closed on its own thread so the closing handler does not
                // block on it.
                ThreadStart ts = new ThreadStart(Common.SQLClosing);
                Thread t = new Thread(ts);
                t.Start();
            }
        }
        /// <summary>
        /// Writes all segments to LastRUN.ETB in the app-data folder through FileWriteJson.
        /// </summary>
        public static void SaveLastRUNFile( Boolean bShowErrMsg)
        {

            if (stSeg.Length != 0)
            {
                if ((stSeg.Length != 1) || ( stSeg[0].sText.Length != 0))  // 若是只有一段且沒文字  就不記錄了，因為沒資訊
                {
                    FileWriteJson(sAppDataPath + "\\LastRUN.ETB", stSeg.Length, bShowErrMsg);
                }
            }

        }
        /// <summary>
        /// Returns the number of segments up to and including the last one with text. Example:
        /// texts "a", "", "b", "", "" give 3; all empty gives 0.
        /// </summary>
        public static Int32 iGetTrimSeg()
        {
          


            

            Int32 iSeg = stSeg.Length - 1;
            for (; iSeg >= 0; iSeg--)
            {
                if (stSeg[iSeg].sText.Length != 0)
                {
                    break;
                }
            }
            
            return iSeg + 1;                    
        }

        private void timer1_Tick(object sender, EventArgs e)
        {

            Boolean bPrintFormOpen;
            // Nothing on the main window is refreshed while the print form is open, meaning it is
            // not null and not disposed.
            if (F_Print != null)
            {
                bPrintFormOpen = !(F_Print.IsDisposed);
            }
            else
            {
                bPrintFormOpen = false;
            }
            if (bPrintFormOpen==false)
              {

                String sBatteryStatus="";

                    // sDayofWeek is indexed by DayOfWeek, where 0 is Sunday.
                    sBatteryStatus = System.DateTime.Now.ToString("yyyy/MM/dd ") + sDayofWeek[Convert.ToInt32(DateTime.Now.DayOfWeek)] + DateTime.Now.ToString(" hh:mm tt", CultureInfo.InvariantCulture);


                if (bShowBattery)
                {
                    GetSystemPowerStatus(ref SystemPower);
                    l_Status_TR.Text = sBatteryStatus + "                " + Convert.ToInt32(BGetBatteryLifePercent()) + "%";

                    String sBatteryPath = "";

                    if (SystemPower.ACLineStatus == 1)
                    {
                        // On mains power the level-0 icon is used. The digit after "bat" picks the
                        // white or dark icon set.
                        sBatteryPath = "bat" + (bShowBattery_White == true ? "0" : "1") + "0.png";
                    }
                    else
                    {
                        // On battery the icon level is (percent + 12) / 25 + 1 with integer
                        // division: 0% gives 1, 60% gives 3 and 100% gives 5.
                        sBatteryPath = "bat" + (bShowBattery_White == true ? "0" : "1") + Convert.ToInt16((SystemPower.BatteryLifePercent + 12) / 25 + 1).ToString() + ".png";
                    }
                    pic_Battery.Image = BitmapfromFileStream(sImagePath + sBatteryPath);
                }
                else
                {
                    l_Status_TR.Text = sBatteryStatus;
                }


                if (timer1.Enabled == true)
                {
                    iTimerCtr++;

                    // After 30 ticks the interval is raised to 10 seconds. From then on, saving
                    // every 6 ticks means an autosave once a minute.
                    if ((timer1.Interval < 10000) && (iTimerCtr >= 30))
                    {

                        timer1.Interval = 10000;
                    }

                    if ((iTimerCtr % 6) == 0)
                    {
                        SaveLastRUNFile(false);
                    }

                    l_Ver.Text = (Common.SQL.bConn_OK ? s_Ver : s_Verm1);


                    
                        if (Common.SQL.bConn_OK == true)
                        {


                            // The update check runs once per session after SQL connects; the flag
                            // is set first so later ticks skip it.
                            if (Common.CheckPROGNewVer.bNotAskProgUpdate == false)
                            {

                                Common.CheckPROGNewVer.bNotAskProgUpdate = true;

                                b_btn_op[(int)p_OP.print].Enabled = bPrintBtnEnable();
                                b_btn_in[0].Visible = !(b_btn_op[(int)p_OP.print].Enabled);

                            if (Common.PCID.bZenvorixGroup == false)
                            {
                                l_Status_Calc.Visible = false;
                            }
                            else
                            {
                                l_Status_Calc.Visible = true;
                            }


                            // The timer is stopped while the check may show a dialog, because a
                            // modal message box keeps pumping messages and the timer would
                            // otherwise tick again inside it.
                            timer1.Enabled = false;
                                Program_Self_Update_Check();
                                timer1.Enabled = true;
                            }



                            // A firmware update is offered once, only when the MCU is online and a
                            // database firmware version is known.
                            if ((Common.MCU.bASKFWBMPUpdate == false) && (Common.MCU.bMCUOnline == true))
                            {
                                if (Common.MCU.BMPDB_sFirmwareVer.Length > 0)
                                {
                                    Common.MCU.bASKFWBMPUpdate = true;
                                    timer1.Enabled = false;
                                    FirmWare_Update_RUN();
                                    timer1.Enabled = true;
                                }
                            }









                            // An interval of 0 falls back to 30 s. Values under 10 send a
                            // timestamp every tick.
                            if (Common.SQL.iPC_Update_Interval_Sec == 0)
                            {
                                Log.WriteFtp("SQL.iPC_Update_Interval_Sec == 0");
                                Common.SQL.iPC_Update_Interval_Sec = 30;
                            }
                            // With 10-second ticks this sends a timestamp every
                            // iPC_Update_Interval_Sec / 10 ticks; for example, 60 seconds means
                            // every 6th tick.
                            if (iTimerCtr % Math.Max(1, Common.SQL.iPC_Update_Interval_Sec / 10) == 0)
                            {
                                ThreadStart ts = new ThreadStart(Common.SQL_TIMESTAMP);
                                Thread t = new Thread(ts);
                                t.Start();
                            }
                        }
                        else
                        {
                            // While SQL is disconnected, a reconnect is tried every 60 ticks on a
                            // separate thread.
                            if ((iTimerCtr % 60) == 0)
                            {
                                GenCmdOSVersion();
                                ThreadStart ts = new ThreadStart(Common.SQL_INIT);
                                Thread t = new Thread(ts);
                                t.Start();
                            }
                        }



                        if (Common.MCU.iErrorNo != 0)
                        {
                            // Only error codes 5 and 6 change the label; other nonzero codes leave
                            // the previous text.
                            switch (Common.MCU.iErrorNo)
                            {
                                case 5:
                                    l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": 主板錯誤M0005";
                                    break;
                                case 6:
                                    l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": 主板錯誤M0006";
                                    break;
                            }

                        }
                        else
                        {
                            if (Common.MCU.bMCUOnline)
                            {
                                // The printer is named by the first available identifier:
                                // sPrinterSN, then sTPSNPR, then the end of the machine code.
                                if (Common.MCU.sPrinterSN.Length != 0)
                                {
                                    l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": " + sCheckandShowAlias(Common.MCU.sPrinterSN);
                                }
                                else if (Common.MCU.sTPSNPR != null)
                                {
                                    l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": " + sCheckandShowAlias(Common.MCU.sTPSNPR);
                                }
                                else
                                {
                                    // This fallback shows the last 8 characters of sMachine_Code.
                                    l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": " + Common.MCU.sMachine_Code.Right(8);
                                }

                            // When this feature is enabled, an orange background marks a printer
                            // without a core serial number. When it is disabled, the background is
                            // not touched.
                            if (Common.PCID.bSetCORESNEnable)
                            {
                                if (Common.MCU.sCORESN.Length == 0)
                                {
                                    l_Status_MCU.BackColor = System.Drawing.Color.Orange;
                                }
                                else
                                {
                                    l_Status_MCU.BackColor = System.Drawing.Color.Transparent;
                                }
                            }

                            }
                            else
                            {
                                l_Status_MCU.Text = "lbl_TBPrinter".Lang() + ": " + "lbl_Offline".Lang();
                            }
                        }

                    }
                }
            
           
        }

        private void Program_Self_Update_Check()
        {

            // Builds a six-digit local version by taking the text after "V", removing the dots and
            // prefixing "0". Example: "V1.23.45" becomes "012345". At least five digits must
            // follow "V".
            Common.CheckPROGNewVer.sVerLocal = "0" + s_Ver.Substring(s_Ver.IndexOf("V") + 1).Replace(".", "").Substring(0, 5);
            
            Common.CheckPROGNewVer.sPROGID = "8295";




            // This is cleared so that the prompting check below only runs while it is still empty
            // after the first check.
            Common.CheckPROGNewVer.sLocalFullName = "";

            if (Common.SQL_CheckPROGNewVer(true) == true)
            {
                Program_Download_Self_Update();
            }


            if ((Common.CheckPROGNewVer.sLocalFullName == "") && (Common.SQL_CheckPROGNewVer(false) == true))
            {


                string sLocalVer = Common.CheckPROGNewVer.sVerLocal;
                string sDBVer = Common.CheckPROGNewVer.sVerDB;

                // The main form is activated first so the update question appears in front.
                Application.OpenForms[this.Name].Activate();

                // Each six-digit version is shown as major.minor.patch, with the leading zero of
                // the major part dropped. Example: "012345" is shown as V1.23.45.
                if (MessageBox.Show("SW_Update".Lang() + " (V" + Convert.ToInt16(sLocalVer.Substring(0,2)).ToString() + "." + sLocalVer.Substring(2, 2) + "." + sLocalVer.Substring(4, 2) + " -> V" + Convert.ToInt16(sDBVer.Substring(0, 2)).ToString() + "." + sDBVer.Substring(2, 2) + "." + sDBVer.Substring(4, 2) + ")", "NewVer", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question)
                    == System.Windows.Forms.DialogResult.Yes)
                {
                    Program_Download_Self_Update();
                }
            }



        }
    }
}
