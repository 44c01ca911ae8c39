/*
 * Builds the setup form's runtime controls, wires their events, and then handles the custom-font
 * choices. CreateBtnAndLabel creates labels, panels, picture boxes, buttons, radio buttons and
 * check boxes. It gives them fixed text or Lang() text and adds them to the numbered panels p_I
 * and p_S or to the form itself. The font radio buttons and check boxes lead to Update_Fonts. That
 * writes font settings into frm_Main.stSeg for the current segment when b_FontsSetupUpdateEnable
 * is set, then always refreshes the sample label and the text of l_lbl_val[5]. The control arrays
 * must already be allocated before CreateBtnAndLabel stores into them, and the font handlers read
 * rb_Fonts and cb_Fonts, so they rely on it having run.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Newtonsoft.Json;
using ExtensionMethods;

namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        /// <summary>
        /// Creates each page's controls in region order and attaches every event handler; running
        /// it twice would add a second set of controls and subscribe the named handlers again, so
        /// each click would fire them twice.
        /// </summary>
        void CreateBtnAndLabel()
        {
            #region i_Segmentation param

            // Each pass builds one item label and one value label in p_S at the Tdl_f index, and
            // both send clicks to l_lbl_item_Click with the same row number, so a click on either
            // half of a row selects that row.
            for (int i = 0; i < MAX_LABEL_ITEM; i++)
            {
                // The lambdas below capture this per-pass copy; a C# for loop shares one variable
                // i across passes, so capturing i would make every label report MAX_LABEL_ITEM.
                ushort index = (ushort)i;
                l_lbl_item[i] = new Label();
                l_lbl_item[i].BackColor = Color.Transparent;
                l_lbl_item[i].Margin = new Padding(0);
                l_lbl_item[i].Padding = new Padding(0);
                l_lbl_item[i].TextAlign = ContentAlignment.MiddleLeft;
                p_S[(int)EnumIndex.p_S.Tdl_f].Controls.Add(l_lbl_item[i]);
                l_lbl_item[i].Click += new EventHandler((sender1, ex) =>
                {
                    l_lbl_item_Click(index);
                });

                l_lbl_val[i] = new Label();
                l_lbl_val[i].BackColor = Color.Transparent;
                l_lbl_val[i].Margin = new Padding(0);
                l_lbl_val[i].Padding = new Padding(0);
                l_lbl_val[i].TextAlign = ContentAlignment.MiddleLeft;
                p_S[(int)EnumIndex.p_S.Tdl_f].Controls.Add(l_lbl_val[i]);
                l_lbl_val[i].Click += new EventHandler((sender1, ex) =>
                {
                    l_lbl_item_Click(index);
                });
            }
            // Parent is set to p_I at the Tdl_f index first; Controls.Add in the switch then moves
            // panels 0, 1 and 2 into p_I[0], p_I[7] and p_I[8], since a control has only one
            // parent. Any panel index above 2 keeps the first parent.
            for (int i = 0; i < MAX_ITEMMSG_PANEL; i++)         //TP Label
            {
                p_IMSG[i] = new Panel();
                p_IMSG[i].SuspendLayout();
                p_IMSG[i].Parent = p_I[(int)EnumIndex.p_S.Tdl_f];
                p_IMSG[i].BackColor = Color.Transparent;

                switch (i)
                {
                    case 0: p_I[0].Controls.Add(p_IMSG[i]); break;
                    case 1: p_I[7].Controls.Add(p_IMSG[i]); break;
                    case 2: p_I[8].Controls.Add(p_IMSG[i]); break;
                }
            }
            // Each picture box is given a p_I page as Parent and then moved into the matching
            // message panel by Controls.Add, so it ends up inside p_IMSG. Panels 1 and 2 each get
            // the same pair of cut images, one per half.
            p_IMSG_0a.SizeMode = PictureBoxSizeMode.StretchImage;
            p_IMSG_0a.Parent = p_I[0];
            p_IMSG_0a.BackColor = Color.Transparent;
            p_IMSG_0a.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "f020.png");
            p_IMSG[0].Controls.Add(p_IMSG_0a);

            p_IMSG_1a.SizeMode = PictureBoxSizeMode.StretchImage;
            p_IMSG_1a.Parent = p_I[7];
            p_IMSG_1a.BackColor = Color.Transparent;
            p_IMSG_1a.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040_cut1.png");
            p_IMSG[1].Controls.Add(p_IMSG_1a);

            p_IMSG_1b.SizeMode = PictureBoxSizeMode.StretchImage;
            p_IMSG_1b.Parent = p_I[7];
            p_IMSG_1b.BackColor = Color.Transparent;
            p_IMSG_1b.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040_cut2.png");
            p_IMSG[1].Controls.Add(p_IMSG_1b);

            p_IMSG_2a.SizeMode = PictureBoxSizeMode.StretchImage;
            p_IMSG_2a.Parent = p_I[8];
            p_IMSG_2a.BackColor = Color.Transparent;
            p_IMSG_2a.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040_cut1.png");
            p_IMSG[2].Controls.Add(p_IMSG_2a);

            p_IMSG_2b.SizeMode = PictureBoxSizeMode.StretchImage;
            p_IMSG_2b.Parent = p_I[8];
            p_IMSG_2b.BackColor = Color.Transparent;
            p_IMSG_2b.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040_cut2.png");
            p_IMSG[2].Controls.Add(p_IMSG_2b);

            // The segment-length controls live on page p_I[1], while l_Line, b_Range and l_Range
            // are added to the form itself, so hiding a p_I page does not hide those three.
            p_I[1].Controls.Add(l_SegLength);
            p_I[1].Controls.Add(l_SegLength_Min);
            p_I[1].Controls.Add(l_SegLengthmm);
            p_I[1].Controls.Add(l_SegLengthmm_Min);
            p_I[1].Controls.Add(l_SegLengthRange);
            p_I[1].Controls.Add(b_SegLengthAuto);
            p_I[1].Controls.Add(t_SegLength);
            p_I[1].Controls.Add(t_SegLength_Min);

            Controls.Add(l_Line);
            Controls.Add(b_Range);
            Controls.Add(l_Range);
            p_I[2].Controls.Add(l_UnderConstruction);

            #endregion

            #region 調整列印位置 param
            // The print-position page is p_I[6]; each of the four step buttons gets its own click
            // handler.
            b_Horizontal_Minus.Text = "-";
            b_Vertical_Minus.Text = "-";
            b_Horizontal_Plus.Text = "+";
            b_Vertical_Plus.Text = "+";

            b_Horizontal_Minus.UseVisualStyleBackColor = true;
            b_Vertical_Minus.UseVisualStyleBackColor = true;
            b_Horizontal_Plus.UseVisualStyleBackColor = true;
            b_Vertical_Plus.UseVisualStyleBackColor = true;

            b_Horizontal_Minus.Click += new EventHandler(b_Horizontal_Minus_Click);
            b_Vertical_Minus.Click += new EventHandler(b_Vertical_Minus_Click);
            b_Horizontal_Plus.Click += new EventHandler(b_Horizontal_Plus_Click);
            b_Vertical_Plus.Click += new EventHandler(b_Vertical_Plus_Click);

            // The title joins the current print type's name and, after a space, the name of the
            // size chosen by stSet.MS for that type; both iPrintType and MS must index within
            // frm_Main's tables at this point.
            l_Calibration_Title_MTMS.Text = frm_Main.stPrintType.sItemName[frm_Main.stSet.iPrintType] + " " + frm_Main.stPrintSize[frm_Main.stSet.iPrintType].sItemName[frm_Main.stSet.MS];

            l_Calibration_Title_MTMS.TextAlign = ContentAlignment.MiddleCenter;

            l_Horizontal_Title.Text = "lbl_LeftRightAdjustment".Lang();
            l_Horizontal_Title.TextAlign = ContentAlignment.MiddleCenter;
            l_Vertical_Title.Text = "lbl_UpDownAdjustment".Lang();
            l_Vertical_Title.TextAlign = ContentAlignment.MiddleCenter;

            // These values and memos start as literal text, not Lang() keys.
            l_Horizontal.Text = "H_Value";
            l_Horizontal.TextAlign = ContentAlignment.MiddleCenter;
            l_Vertical.Text = "V_Value";
            l_Vertical.TextAlign = ContentAlignment.MiddleCenter;

            l_Horizontal_MEMO.Text = "H_MEMO";
            l_Horizontal_MEMO.TextAlign = ContentAlignment.MiddleCenter;
            l_Vertical_MEMO.Text = "V_MEMO";
            l_Vertical_MEMO.TextAlign = ContentAlignment.MiddleCenter;

            // The key gets the print type number appended, so iPrintType 2 looks up
            // "lbl_AdjHVInfoLine1_MT2"; each print type needs its own language entry.
            l_InfoLine1.Text = ("lbl_AdjHVInfoLine1_MT" + frm_Main.stSet.iPrintType).Lang();
            l_InfoLine2.Text = ("lbl_AdjHVInfoLine2").Lang();

            p_I[6].Controls.Add(b_Horizontal_Minus);
            p_I[6].Controls.Add(b_Horizontal_Plus);
            p_I[6].Controls.Add(b_Vertical_Minus);
            p_I[6].Controls.Add(b_Vertical_Plus);
            p_I[6].Controls.Add(l_Calibration_Title_MTMS);
            p_I[6].Controls.Add(l_Horizontal_Title);
            p_I[6].Controls.Add(l_Vertical_Title);
            p_I[6].Controls.Add(l_Horizontal);
            p_I[6].Controls.Add(l_Vertical);
            p_I[6].Controls.Add(l_Horizontal_MEMO);
            p_I[6].Controls.Add(l_Vertical_MEMO);
            p_I[6].Controls.Add(l_InfoLine1);
            p_I[6].Controls.Add(l_InfoLine2);
            #endregion

            #region 自訂字體 param

            // Radio button 0 selects the printer's built-in font and 1 a PC font; Name holds the
            // index as text, which rb_Fonts_CheckedChanged parses back.
            for (int i = 0; i < 2; i++)
            {
                rb_Fonts[i] = new RadioButton();
                p_I[5].Controls.Add(rb_Fonts[i]);
                rb_Fonts[i].Name = i.ToString();
                rb_Fonts[i].CheckedChanged += new EventHandler(rb_Fonts_CheckedChanged);
            }
            rb_Fonts[0].Text = "FONT_TP".Lang();
            rb_Fonts[1].Text = "FONT_PC".Lang();

            // Check boxes 0, 1 and 2 are bold, italic and inverse, in that order, which
            // UpdatelSetup_Fonts and UpdatelSample_Fonts rely on; any change reruns Update_Fonts.
            for (int i = 0; i < 3; i++)
            {
                cb_Fonts[i] = new CheckBox();
                p_I[5].Controls.Add(cb_Fonts[i]);
                cb_Fonts[i].Name = i.ToString();
                cb_Fonts[i].CheckedChanged += new EventHandler(cb_Fonts_CheckedChanged);
            }
            cb_Fonts[0].Text = "FONT_Bold".Lang();
            cb_Fonts[1].Text = "FONT_Italic".Lang();
            cb_Fonts[2].Text = "FONT_Inverse".Lang();

            p_I[5].Controls.Add(l_Fonts);

            l_Fonts.Text = "FONT_Sample".Lang();

            p_I[5].Controls.Add(lb_Fonts);

            // With OwnerDrawFixed, lb_Fonts_DrawItem paints every row and ItemHeight sets each row
            // to 26 pixels. The list holds family names in frm_Main.fontFamilyArray order, and the
            // selected name is later used to create a FontFamily.
            lb_Fonts.DrawMode = DrawMode.OwnerDrawFixed;
            lb_Fonts.DrawItem += new DrawItemEventHandler(lb_Fonts_DrawItem);
            lb_Fonts.SelectedIndexChanged += new EventHandler(lb_Fonts_SelectedIndexChanged);

            lb_Fonts.ItemHeight = 26;

            foreach (FontFamily f in frm_Main.fontFamilyArray)
            {
                lb_Fonts.Items.Add(f.Name);
            }
            #endregion

            #region 切刀調整 param

            // The half-cut page is p_I[7]; its MTMS title starts empty.
            b_HalfCut_Minus.Text = "-";
            b_HalfCut_Plus.Text = "+";

            b_HalfCut_Minus.Click += new EventHandler(b_HalfCut_Minus_Click);
            b_HalfCut_Plus.Click += new EventHandler(b_HalfCut_Plus_Click);

            b_HalfCut_Minus.UseVisualStyleBackColor = true;
            b_HalfCut_Plus.UseVisualStyleBackColor = true;

            l_HalfCut_Title_MTMS.Text = "";

            l_HalfCut_Title_MTMS.TextAlign = ContentAlignment.MiddleCenter;

            l_HalfCut_Title.Text = "lbl_HalfCutAdjustment".Lang();
            l_HalfCut_Title.TextAlign = ContentAlignment.MiddleCenter;

            l_HalfCut.Text = "HalfCut_Value";
            l_HalfCut.TextAlign = ContentAlignment.MiddleCenter;

            p_I[7].Controls.Add(b_HalfCut_Minus);
            p_I[7].Controls.Add(b_HalfCut_Plus);
            p_I[7].Controls.Add(l_HalfCut_Title_MTMS);
            p_I[7].Controls.Add(l_HalfCut_Title);
            p_I[7].Controls.Add(l_HalfCut);
            #endregion

            #region 全切刀調整 param

            // The full-cut page p_I[8] repeats the half-cut layout with its own handlers.
            b_FullCut_Minus.Text = "-";
            b_FullCut_Plus.Text = "+";

            b_FullCut_Minus.Click += new EventHandler(b_FullCut_Minus_Click);
            b_FullCut_Plus.Click += new EventHandler(b_FullCut_Plus_Click);

            b_FullCut_Minus.UseVisualStyleBackColor = true;
            b_FullCut_Plus.UseVisualStyleBackColor = true;

            l_FullCut_Title_MTMS.Text = "";

            l_FullCut_Title_MTMS.TextAlign = ContentAlignment.MiddleCenter;

            l_FullCut_Title.Text = "lbl_FullCutAdjustment".Lang();
            l_FullCut_Title.TextAlign = ContentAlignment.MiddleCenter;

            l_FullCut.Text = "FullCut_Value";
            l_FullCut.TextAlign = ContentAlignment.MiddleCenter;

            p_I[8].Controls.Add(b_FullCut_Minus);
            p_I[8].Controls.Add(b_FullCut_Plus);
            p_I[8].Controls.Add(l_FullCut_Title_MTMS);
            p_I[8].Controls.Add(l_FullCut_Title);
            p_I[8].Controls.Add(l_FullCut);
            #endregion

            #region 恢復出廠設定值
            // The firmware restore button is hidden, and its Enabled state is read once from
            // Common.MCU.bMCUOnline while the form is built; nothing here refreshes it later.
            b_RestoreSetUp_SW.Text = "軟體恢復原設定";
            b_RestoreSetUp_FW.Text = "線號機恢復出廠設定值";
            b_RestoreSetUp_SW.Click += new EventHandler(b_RestoreSetUp_SW_Click);
            b_RestoreSetUp_FW.Click += new EventHandler(b_RestoreSetUp_FW_Click);

            p_I[9].Controls.Add(b_RestoreSetUp_SW);
            p_I[9].Controls.Add(b_RestoreSetUp_FW);
            b_RestoreSetUp_FW.Visible = false;//FW線號機暫時不要還原
            b_RestoreSetUp_SW.UseVisualStyleBackColor = true;
            b_RestoreSetUp_FW.UseVisualStyleBackColor = true;
            b_RestoreSetUp_FW.Enabled = Common.MCU.bMCUOnline;
            #endregion

            #region 線號機資訊

            // Creates n_TubePrinterInfo empty labels on p_I[10], each named with its index.
            for (ushort i = 0; i < n_TubePrinterInfo; i++)
            {
                l_TubePrinterInfo[i] = new Label();
                l_TubePrinterInfo[i].Name = "l_TubePrinterInfo_" + i.ToString();
                l_TubePrinterInfo[i].Text = "";
                p_I[10].Controls.Add(l_TubePrinterInfo[i]);
            }
            #endregion

            #region 建立線號別名RadioButton

            // Every alias radio button gets a handler carrying its own index, but only buttons 0
            // and 1 are added to page p_I[11].
            for (int i = 0; i < rb_TP_Alias.Length; i++)
            {
                int I_TP_Alias_index = i;
                rb_TP_Alias[i] = new RadioButton();
                rb_TP_Alias[i].Click += new EventHandler((sender1, ex) => {
                    rb_TP_Alias_Click(I_TP_Alias_index);
                });
            }
            p_I[11].Controls.Add(t_TP_Alias);
            p_I[11].Controls.Add(rb_TP_Alias[0]);
            p_I[11].Controls.Add(rb_TP_Alias[1]);

            // The alias text box accepts at most 8 characters.
            t_TP_Alias.Name = Common.MCU.sPrinterName;
            t_TP_Alias.MaxLength = 8;
            // With no sTPSNPR stored, the printer serial number is used, so the default-alias
            // label and the substring below have a value.
            if (Common.MCU.sTPSNPR == null)
            {
                Common.MCU.sTPSNPR = Common.MCU.sPrinterSN;
            }
            rb_TP_Alias[0].Text = "Alias_Default".Lang() + Common.MCU.sTPSNPR;
            rb_TP_Alias[1].Text = "Alias_UserDefine".Lang();

            if (Common.MCU.sPrinterName != null)
            {
                // An empty name is rebuilt as the flag "0" plus sTPSNPR from character 5 on, which
                // the alias box shows. For example, "AB123XYZ" becomes "0XYZ".
                if (Common.MCU.sPrinterName.Length == 0) // 沒有別名 預設使用內定
                {
                    rb_TP_Alias[0].Checked = true;
                    // sTPSNPR needs at least 5 characters here, or Substring throws.
                    t_TP_Alias.Text = Common.MCU.sTPSNPR.Substring(5);
                    Common.MCU.sPrinterName = "0" + Common.MCU.sTPSNPR.Substring(5);
                    t_TP_Alias.Enabled = false;
                }
                else
                {
                    // A non-empty sPrinterName is one flag character followed by the alias. For
                    // example, "1ABC" shows "ABC" with the user-defined option checked and the box
                    // editable, while "0ABC" checks the default option and locks the box.
                    t_TP_Alias.Text = Common.MCU.sPrinterName.Substring(1);   //取出名稱

                    if (Common.MCU.sPrinterName.Substring(0, 1) == "0")       //設定值為0表示使用"內定"別名
                    {
                        rb_TP_Alias[0].Checked = true;
                        t_TP_Alias.Enabled = false;
                    }
                    else                                                      //設定值為1表示使用"自訂"別名
                    {
                        rb_TP_Alias[1].Checked = true;
                        t_TP_Alias.Enabled = true;
                    }
                }
            }
            // The LostFocus handler is attached only after the starting text is set.
            t_TP_Alias.LostFocus += new EventHandler(t_TP_Alias_LostFocus);
            #endregion
            #region 切換線號用Button CreateBtnAndLabel(i_Segmentation 右邊 "選取"欄 所有的Button)

            // The select-column labels go on p_I at the Tdl_f index, and each click passes its own
            // row number through a captured copy.
            for (ushort i = 0; i < MAX_SELECT_ITEM; i++)
            {
                ushort index = i;
                l_lbl_selectitem[i] = new Label();
                l_lbl_selectitem[i].Margin = new Padding(0);
                l_lbl_selectitem[i].BackColor = Color.Transparent;
                l_lbl_selectitem[i].TextAlign = ContentAlignment.MiddleLeft;
                p_I[(int)EnumIndex.p_S.Tdl_f].Controls.Add(l_lbl_selectitem[i]);
                l_lbl_selectitem[i].Click += new EventHandler((sender1, ex) =>
                {
                    l_lbl_selectitem_Click(index);
                });
            }
            #endregion
            #region 設定線號Button
            // The line buttons sit on the form. Button 0 reads "Setup_All" in the current language
            // and the others show their number, so b_L[3] reads "3"; all share TabIndex 10.
            for (ushort i = 0; i < (ushort)iMax_LineBTN; i++)
            {
                ushort index = i;
                b_L[i] = new Button();
                b_L[i].Name = "b_L" + i.ToString();
                b_L[i].FlatStyle = FlatStyle.Flat;
                b_L[i].FlatAppearance.BorderSize = 0;
                b_L[i].TabIndex = 10;
                b_L[i].Text = (i == 0) ? "Setup_All".Lang() : i.ToString();
                b_L[i].UseVisualStyleBackColor = true;
                b_L[i].Visible = true; //隨時皆可設定行號按鈕 由新到舊
                this.Controls.Add(b_L[i]);
                b_L[i].Click += new EventHandler((sender1, ex) =>
                {
                    b_L_Click(index);
                });
            }
            #endregion
        }

        /// <summary>
        /// CheckedChanged fires on the button being unchecked and on the one being checked; the
        /// Checked test lets only the newly checked one run the body, so a switch does the work
        /// once.
        /// </summary>
        private void rb_Fonts_CheckedChanged(object sender, EventArgs e)
        {
            ushort index = System.Convert.ToUInt16(((RadioButton)sender).Name);

            if (rb_Fonts[index].Checked)
            {
                // Built-in font: the check boxes lose AutoCheck so clicks no longer toggle them,
                // they are greyed and the list and sample are hidden. UpdatelSetup_Fonts then
                // clears the segment's line fonts without the b_FontsSetupUpdateEnable check.
                if (index == 0)
                {
                    cb_Fonts[0].AutoCheck = false; cb_Fonts[1].AutoCheck = false; cb_Fonts[2].AutoCheck = false;
                    cb_Fonts[0].ForeColor = CL_NeedMCUOnLineGray; cb_Fonts[1].ForeColor = CL_NeedMCUOnLineGray; cb_Fonts[2].ForeColor = CL_NeedMCUOnLineGray;
                    lb_Fonts.Visible = false;
                    l_Fonts.Visible = false;
                    lb_Fonts.BackColor = BackColor;

                    UpdatelSetup_Fonts();
                }
                else
                {
                    cb_Fonts[0].AutoCheck = true; cb_Fonts[1].AutoCheck = true; cb_Fonts[2].AutoCheck = true;
                    cb_Fonts[0].ForeColor = Color.Black; cb_Fonts[1].ForeColor = Color.Black; cb_Fonts[2].ForeColor = Color.Black;
                    lb_Fonts.Visible = true;
                    l_Fonts.Visible = true;
                    lb_Fonts.BackColor = Color.White;
                }
                Update_Fonts();

                // The line buttons' click flag follows the built-in choice: true while radio
                // button 0 is checked.
                b_L_Click_Disable = rb_Fonts[0].Checked;
            }
        }

        /// <summary>
        /// Bold, italic and inverse all follow one path: rewrite settings if allowed, then redraw
        /// the sample.
        /// </summary>
        private void cb_Fonts_CheckedChanged(object sender, EventArgs e)
        {
            Update_Fonts();
        }

        /// <summary>
        /// The segment data is changed only while b_FontsSetupUpdateEnable is true; with it false,
        /// control changes refresh only the sample and row 5 text.
        /// </summary>
        private void Update_Fonts()
        {
            if (b_FontsSetupUpdateEnable)
            {
                UpdatelSetup_Fonts();
            }
            UpdatelSample_Fonts();
        }

        /// <summary>
        /// Works on segment frm_Main.iCurrentSegPtr. Built-in mode sets every line's font name to
        /// null and bold and italic to 0, leaving iInverse as it was.
        /// </summary>
        private void UpdatelSetup_Fonts()
        {
            ushort seg = frm_Main.iCurrentSegPtr;
            if (rb_Fonts[0].Checked)
            {
                for (int i = 0; i < frm_Main.stSeg[seg].Line.Length; i++)
                {
                    frm_Main.stSeg[seg].Line[i].sFontName = null; //input null沒有限制欄位
                    frm_Main.stSeg[seg].Line[i].iBold = 0;
                    frm_Main.stSeg[seg].Line[i].iItalic = 0;
                }
            }
            else
            {
                // PC mode writes nothing if the list is empty or no font is selected.
                if (lb_Fonts.Items.Count == 0) //沒區段要字型做什麽
                    return;

                if (lb_Fonts.SelectedIndex == -1) //沒選字型
                    return;

                // Inverse is stored once per segment, not per line.
                frm_Main.stSeg[seg].iInverse = Convert.ToUInt16(cb_Fonts[2].Checked ? 1 : 0);
                // iLineSelectedIndex 0 means all lines; any other value is a 1-based line number.
                if (iLineSelectedIndex == 0)
                {
                    for (int i = 0; i < frm_Main.stSeg[seg].Line.Length; i++)
                    {
                        frm_Main.stSeg[seg].Line[i].sFontName = lb_Fonts.SelectedItem.ToString();
                        frm_Main.stSeg[seg].Line[i].iBold = Convert.ToUInt16(cb_Fonts[0].Checked ? 1 : 0);
                        frm_Main.stSeg[seg].Line[i].iItalic = Convert.ToUInt16(cb_Fonts[1].Checked ? 1 : 0);
                    }
                }
                else
                {
                    // With iLineSelectedIndex 2, only Line[1] takes the selected font, bold and
                    // italic. Lines with no font name then get the same font name while keeping
                    // their own bold and italic, so no line stays null after a PC font is chosen.
                    frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].sFontName = lb_Fonts.SelectedItem.ToString();
                    frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].iBold = Convert.ToUInt16(cb_Fonts[0].Checked ? 1 : 0);
                    frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].iItalic = Convert.ToUInt16(cb_Fonts[1].Checked ? 1 : 0);

                    for (int i = 0; i < frm_Main.stSeg[seg].Line.Length; i++)
                    {
                        if (frm_Main.stSeg[seg].Line[i].sFontName == null)
                            frm_Main.stSeg[seg].Line[i].sFontName = lb_Fonts.SelectedItem.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the sample font at the form height divided by 35, so a 700-pixel form gives size
        /// 20. Each branch sets item 5's sVal, which the last line copies into row 5's value label,
        /// except in the empty-list case.
        /// </summary>
        private void UpdatelSample_Fonts()
        {
            Font f = null;
            FontFamily fa = null;

            if (rb_Fonts[0].Checked)
            {
                // Built-in mode previews a fixed family in regular style and shows the built-in
                // label text.
                f = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular);
                l_Fonts.Font = f;
                stS[(int)EnumIndex.p_S.Tdl_ft].stIT[5].sVal = "FONT_TP".Lang();
            }
            else
            {
                if (lb_Fonts.Items.Count == 0)
                {
                    // With no fonts in the list, only a message box appears, and item 5's previous
                    // sVal is shown again.
                    MessageBox.Show("(for Check Only)" + "本電腦無安裝任何字型");
                }
                else if (lb_Fonts.SelectedIndex == -1)
                {
                    l_Fonts.Visible = false;
                    stS[(int)EnumIndex.p_S.Tdl_ft].stIT[5].sVal = "";
                }
                else
                {
                    l_Fonts.Visible = true;

                    // Only bold and italic shape the sample; inverse has no effect on the preview
                    // font.
                    FontStyle fs = FontStyle.Regular;
                    if (cb_Fonts[0].Checked == false && cb_Fonts[1].Checked == false)
                    { fs = FontStyle.Regular; }
                    else if (cb_Fonts[0].Checked == true && cb_Fonts[1].Checked == true)
                    { fs = FontStyle.Bold | FontStyle.Italic; }
                    else if (cb_Fonts[0].Checked == true)
                    { fs = FontStyle.Bold; }
                    else
                    { fs = FontStyle.Italic; }

                    fa = new FontFamily(lb_Fonts.SelectedItem.ToString());
                    // The font is created only when the family supports the chosen style;
                    // otherwise f is still null when it is assigned to l_Fonts.Font.
                    if (fa.IsStyleAvailable(fs))
                        f = new Font(lb_Fonts.SelectedItem.ToString(), Size.Height / 35f, fs);
                    l_Fonts.Font = f;

                    // If b_LineDataSame returns true for item 5, row 5 shows the font name;
                    // otherwise it shows "-----".
                    if (b_LineDataSame((ushort)EnumIndex.p_S.Tdl_ft, 5))
                    {
                        stS[(int)EnumIndex.p_S.Tdl_ft].stIT[5].sVal = lb_Fonts.SelectedItem.ToString();
                    }
                    else
                    {
                        stS[(int)EnumIndex.p_S.Tdl_ft].stIT[5].sVal = "-----";
                    }
                }
            }

            // Copies item 5's value into row 5 of the parameter list, so that row shows the
            // current font choice.
            l_lbl_val[5].Text = stS[(int)EnumIndex.p_S.Tdl_ft].stIT[5].sVal;
        }
    }
}
