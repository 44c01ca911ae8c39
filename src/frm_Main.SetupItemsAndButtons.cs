/*
 * Builds the tables behind the setup menus, and sizes per-material statistic and calibration
 * arrays from the print-size tables. Each table item pairs localized option labels with the ushort
 * values stored for them and a default index. It also creates the menu, material, operation and
 * segment buttons, wiring each click to a handler that receives that button's array index. The
 * current segment is kept in the static iCurrentSegPtr: clicking a segment or scrolling it out of
 * view moves the highlight image and reloads that segment's text and attributes into t_Input.
 * Entering edit mode shows the editing controls, and images are read through a local cached copy.
 */
using System;
using System.Windows.Forms;
using System.Linq; // First();

using System.IO;
using System.Runtime.InteropServices; // marshall  checksum

using Newtonsoft.Json;      // My.Settings
using Newtonsoft.Json.Linq; // My.Settings

using MySql.Data;
using MySql.Data.MySqlClient;

using ExtensionMethods;

using System.Data;       //To use C# Datatype system.data.datatable
using System.Drawing;    //To use C# Datatype System.Drawing.Bitmap
using System.Media;      // sound
using System.Reflection; //beta testing
using ZXing;             // 1D BarcodeWriter



namespace BriroNix
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// Click handler for segment picture boxes. The sender's Name must be the segment's number,
        /// because Convert.ToUInt16 parses it: a Name of "3" selects segment 3, and a non-numeric
        /// Name throws a FormatException. The old segment's background goes back to icon 0 before
        /// the pointer changes, the new one gets icon 1, and then its text is loaded into the input
        /// box.
        /// </summary>
        public static void Set_p_Seg_CurrentPtr(System.Object sender, System.EventArgs e)
        {
            frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[0];

            frm_Main.iCurrentSegPtr = Convert.ToUInt16(((PictureBox)sender).Name);
            frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];

            Set_t_Input_Text();
        }

        private void frm_Main_Activated(object sender, EventArgs e)
        { }

        public static void Set_t_Input_Text()
        {
            // The flag stays false while the box is filled from code and turns true only once
            // text, attributes and caret position have all been applied. If any step throws, the
            // empty catch returns with the flag still false.
            b_RUN_t_Input_GetAttrib = false;
            try
            {
                // --- Text
                t_Input.Text = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText;

                // --- Attrib
                Set_t_Input_Attrib(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib);

                // --- Position it at the end
                t_Input.SelectionStart = t_Input.TextLength;

                b_RUN_t_Input_GetAttrib = true;
            }
            catch { }
        }
        #region Menu和Setup功能鍵
        /// <summary>
        /// Fills each setup item with its title, option labels, stored values and default index.
        /// Labels and values are parallel arrays: label k is shown for value k, and
        /// iGetstSetupItemSelectedIndex maps a stored value back to its position. The statistic
        /// arrays are sized from the built-in stPrintSize tables, but the calibration arrays are
        /// sized only after FileReadPrintSize. Their lengths therefore follow whatever the file
        /// load leaves in stPrintSize.
        /// </summary>
        private void stSetupItemInitial()
        {
            stPrintType.sName = "Material".Lang();
            stPrintType.sItemName = new string[] { "Tube".Lang(), "Label".Lang(), "Plate".Lang(), "Shrinkable".Lang() };
            stPrintType.iItemValue = new ushort[] { 0, 1, 2, 3 };
            stPrintType.iDefaultSelectedIndex = 0;

            // The four stPrintSize tables follow the order of the four material options above:
            // tube, label, plate, shrinkable.
            stPrintSize[0].sName = "TubeSize".Lang();
            stPrintSize[0].sItemName = new string[] {"0.5mm^2".Lang(), "0.75mm^2".Lang(),
                                                     "1.25mm^2".Lang(), "2.0mm^2".Lang(),
                                                     "3.5mm^2".Lang(), "5.5mm^2".Lang(),
                                                     "8.0mm^2".Lang() };
            // Entry k of iItemValue and of iItemValue2 goes with label k, so all three arrays must
            // keep the same length and order.
            stPrintSize[0].iItemValue = new ushort[] { 58, 59, 65, 78, 94, 118, 128 };
            stPrintSize[0].iItemValue2 = new ushort[] { 2, 2, 2, 6, 0, 2, 2 };
            stPrintSize[0].iDefaultSelectedIndex = 2;

            stPrintSize[1].sName = "LabelSize".Lang();
            stPrintSize[1].sItemName = new string[] { "6mm".Lang(), "9mm".Lang(), "12mm".Lang() };
            stPrintSize[1].iItemValue = new ushort[] { 70, 104, 128 };
            stPrintSize[1].iItemValue2 = new ushort[] { 5, 22, 7 };
            stPrintSize[1].iDefaultSelectedIndex = 1;

            stPrintSize[2].sName = "PlateSize".Lang();
            stPrintSize[2].sItemName = new string[] { "7.4mm".Lang(), "9mm".Lang(), "10mm".Lang() };
            stPrintSize[2].iItemValue = new ushort[] { 88, 106, 118 };
            stPrintSize[2].iItemValue2 = new ushort[] { 5, 5, 5 };
            stPrintSize[2].iDefaultSelectedIndex = 0;

            stPrintSize[3].sName = "ShrinkSize".Lang();
            stPrintSize[3].sItemName = new string[] {"0.5mm^2".Lang(), "0.75mm^2".Lang(),
                                                     "1.25mm^2".Lang(),  "2.0mm^2".Lang(),
                                                     "3.5mm^2".Lang(), "5.5mm^2".Lang(),
                                                     "8.0mm^2".Lang() };
            stPrintSize[3].iItemValue = new ushort[] { 58, 59, 65, 83, 94, 118, 128 };
            stPrintSize[3].iItemValue2 = new ushort[] { 5, 5, 5, 5, 5, 5, 0 };
            stPrintSize[3].iDefaultSelectedIndex = 3;

            //---計算統計,初值為0
            for (int i = 0; i < frm_Main.stMatStatistic.Length; i++)
            {
                // Index i of stMatStatistic is sized from stPrintSize[i], so stPrintSize needs at
                // least as many material tables as stMatStatistic. Each material gets one zeroed
                // statistics entry per size, for example 7 for tube and 3 for label.
                frm_Main.stMatStatistic[i] = new struct_Material_Statistics[stPrintSize[i].iItemValue.Length];
                for (int j = 0; j < frm_Main.stMatStatistic[i].Length; j++)
                {
                    frm_Main.stMatStatistic[i][j] = new struct_Material_Statistics();
                }
            }
            FileReadPrintSize();// 這段必須將檔案讀取進來存於stPrintSize待用, 又要能放在下面stSeg之前, 所以設計在此.
            // Built after the file read, so there is one calibration entry per material and size
            // as stPrintSize now stands. Each entry starts with zero horizontal and vertical
            // offsets.
            BriroNix.Common.MCU.Cali = new MCU_Calibration_Data[stPrintSize.Length][];
            for (int k = 0; k < stPrintSize.Length; k++)
            {
                BriroNix.Common.MCU.Cali[k] = new MCU_Calibration_Data[stPrintSize[k].iItemValue.Length];
                for (int j = 0; j < stPrintSize[k].iItemValue.Length; j++)
                {
                    BriroNix.Common.MCU.Cali[k][j] = new MCU_Calibration_Data();
                    BriroNix.Common.MCU.Cali[k][j].bHorizontal = 0;
                    BriroNix.Common.MCU.Cali[k][j].bVertical = 0;
                }
            }
            stSegLength.sName = "SegmentLength".Lang();

            stFontHeight.sName = "FontHeight".Lang();
            stFontHeight.sItemName = new string[] { "FontHeightNo9".Lang(), "FontHeightNo8".Lang(), "FontHeightNo7".Lang(), "FontHeightNo6".Lang(), "FontHeightNo5".Lang(),
                                                    "FontHeightNo4".Lang(), "FontHeightNo3".Lang(), "FontHeightNo2".Lang(), "FontHeightNo1".Lang(), "FontHeightAuto".Lang() };
            stFontHeight.iItemValue = new ushort[] { 128, 106, 84, 72, 60,
                                                     48,  36,  24, 18,  0 };
            stFontHeight.iItemValue2 = new ushort[] { 77,  65,  52,  42,  32,
                                                     28,  24,  16,  12, 0 };
            // The height lists run from the largest value down to Auto at index 9, whose two
            // values are both 0. The default is whatever index N_FONTS converts to, so it must
            // stay below 10.
            stFontHeight.iDefaultSelectedIndex = Convert.ToUInt16(frm_Main.N_FONTS); // when 0 is No.9

            stFontWidth.sName = "Character Width".Lang();
            stFontWidth.sItemName = new string[] { "FontWidthNarror".Lang(), "FontWidthNormal".Lang(), "FontWidthWide".Lang() };
            stFontWidth.iItemValue = new ushort[] { 0, 1, 2};
            stFontWidth.iDefaultSelectedIndex = 1;

            stHCutdepth.sName = "HalfCutDepth".Lang();
            stHCutdepth.sItemName = new string[] { "Level-3".Lang(), "Level-2".Lang(), "Level-1".Lang(), "Level0".Lang(), "Level1".Lang(), "Level2".Lang(), "Level3".Lang() };
            stHCutdepth.iItemValue = new ushort[] { 0, 1, 2, 3, 4, 5, 6 };
            stHCutdepth.iDefaultSelectedIndex = 3;

            // One segment-mode table per material, in the same order as stPrintSize.
            stHCutMethod[0].sName = "SegmentMode".Lang();
            stHCutMethod[0].sItemName = new string[] { "SegMode_None".Lang(), "SegMode_HalfCut".Lang(), "SegMode_DashLine".Lang(), "SegMode_SolidLine".Lang() };
            stHCutMethod[0].iItemValue = new ushort[] { 0, 1, 2, 3 };
            stHCutMethod[0].iDefaultSelectedIndex = 1;

            stHCutMethod[1].sName = "SegmentMode".Lang();
            stHCutMethod[1].sItemName = new string[] { "SegMode_None".Lang(), "SegMode_HalfCut".Lang(), "SegMode_DashLine".Lang(), "SegMode_SolidLine".Lang() };
            stHCutMethod[1].iItemValue = new ushort[] { 0, 1, 2, 3 };
            stHCutMethod[1].iDefaultSelectedIndex = 1;

            stHCutMethod[2].sName = "SegmentMode".Lang();
            stHCutMethod[2].sItemName = new string[] { "SegMode_None".Lang(), "SegMode_DashLine".Lang(), "SegMode_SolidLine".Lang() };
            // Plate offers no half-cut, so index and value differ here: index 1 stores value 2 and
            // index 2 stores value 3. A stored value of 1 for plates finds no match in the lookup
            // and falls back to index 0, None.
            stHCutMethod[2].iItemValue = new ushort[] { 0, 2, 3 };
            stHCutMethod[2].iDefaultSelectedIndex = 0;

            stHCutMethod[3].sName = "SegmentMode".Lang();
            stHCutMethod[3].sItemName = new string[] { "SegMode_None".Lang(), "SegMode_HalfCut".Lang(), "SegMode_DashLine".Lang(), "SegMode_SolidLine".Lang() };
            stHCutMethod[3].iItemValue = new ushort[] { 0, 1, 2, 3 };
            stHCutMethod[3].iDefaultSelectedIndex = 1;
            stCharHSpace.sName = "CharacterSpace".Lang();
            stCharHSpace.sItemName = new string[] { "Space_0mm".Lang(), "Space_0.25mm".Lang(), "Space_0.5mm".Lang(), "Space_0.75mm".Lang(), "Space_Continue".Lang() };
            // The values are not in index order: Continue is 1, while the spacings are 0, 3, 6 and
            // 9. A stored 1 therefore maps back to index 4, and code must compare values rather
            // than assume a value equals its index.
            stCharHSpace.iItemValue = new ushort[] { 0, 3, 6, 9, 1 };
            stCharHSpace.iDefaultSelectedIndex = 1;

            stCharVSpace.sName = "LineSpace".Lang();
            stCharVSpace.sItemName = new string[] { "Space_0mm".Lang(), "Space_0.25mm".Lang(), "Space_0.5mm".Lang(), "Space_0.75mm".Lang() };
            stCharVSpace.iItemValue = new ushort[] { 0, 3, 6, 9 };
            stCharVSpace.iDefaultSelectedIndex = 1;

            stCharHV.sName = "PrintingOrientation".Lang();
            stCharHV.sItemName = new string[] { "PrOri_Horizontal".Lang(), "PrOri_VerticalType1".Lang(), "PrOri_VerticalType2".Lang() };
            stCharHV.iItemValue = new ushort[] { 0, 1, 2 };
            stCharHV.iDefaultSelectedIndex = 0;

            stBorder.sName = "Frame Type".Lang();
            stBorder.sItemName = new string[] { "FrameType_None".Lang(), "FrameType_UnderLine".Lang(), "FrameType_Square".Lang(),
                                                "FrameType_Roundedbox".Lang(), "FrameType_CutCornerBox".Lang(), "FrameType_DoubleArrowFrame".Lang(),
                                                "FrameType_RightArrowBox".Lang(), "FrameType_LeftArrowBox".Lang() };
            stBorder.iItemValue = new ushort[] { 0, 1, 2, 3, 4, 5, 6, 7 };
            stBorder.iDefaultSelectedIndex = 0;

            stFontName.sName = "FontName".Lang();

            stPrintPosition.sName = "PositionCalibration".Lang();

            stDuplMethod.sName = "PrintingPriority".Lang();
            stDuplMethod.sItemName = new string[] { "RepeatPriority".Lang(), "SEQpriority".Lang() };
            stDuplMethod.iItemValue = new ushort[] { 0, 1 };
            stDuplMethod.iDefaultSelectedIndex = 0;

            st69Mode.sName = "69Mode".Lang();
            st69Mode.sItemName = new string[] { "69Mode_Normal69".Lang(), "69Mode_Underline69".Lang(), "69Mode_Dot69".Lang() };
            st69Mode.iItemValue = new ushort[] { 0, 1, 2 };
            st69Mode.iDefaultSelectedIndex = 0;
            stDensity.sName = "PrintingDensity".Lang();
            stDensity.sItemName = new string[] { "Level-3".Lang(), "Level-2".Lang(), "Level-1".Lang(), "Level0".Lang(), "Level1".Lang(), "Level2".Lang(), "Level3".Lang() };
            stDensity.iItemValue = new ushort[] { 0, 1, 2, 3, 4, 5, 6 };
            stDensity.iDefaultSelectedIndex = 3;

            stAlign.sName = "Text_Alignment".Lang();
            stAlign.sItemName = new string[] { "TextAlignment_Left".Lang(), "TextAlignment_Center".Lang(), "TextAlignment_Right".Lang() };
            stAlign.iItemValue = new ushort[] { 0, 1, 2 };
            stAlign.iDefaultSelectedIndex = 1;

            stEnglishFont.sName = "EnglishFont".Lang();
            stEnglishFont.sItemName = new string[] { "EnglishFont_Belvaren".Lang() };
            stEnglishFont.iItemValue = new ushort[] { 1 };
            stEnglishFont.iDefaultSelectedIndex = 1;
            stFCutdepth.sName = "FullCutDepth".Lang();
            stFCutdepth.sItemName = new string[] { "Level-3".Lang(), "Level-2".Lang(), "Level-1".Lang(), "Level0".Lang(), "Level1".Lang(), "Level2".Lang(), "Level3".Lang() };
            stFCutdepth.iItemValue = new ushort[] { 0, 1, 2, 3, 4, 5, 6 };
            stFCutdepth.iDefaultSelectedIndex = 3;

            stLowTempMode.sName = "LowTemp.Mode".Lang();
            stLowTempMode.sItemName = new string[] { "OFF".Lang(), "ON".Lang() };
            stLowTempMode.iItemValue = new ushort[] { 0, 1 };
            stLowTempMode.iDefaultSelectedIndex = 0;

            stRecovery.sName = "RestoreFactorySettings".Lang();


            stLanguage.sName = "SWLanguage".Lang();
            // Sets the minimum segment length on stSet; it is not part of the language item around
            // it.
            stSet.iSegLength_Min = 50;

            stLanguage.sItemName = new string[] { "Lang_Traditional".Lang(),"Lang_Simple".Lang() , "Lang_English".Lang() };
            stLanguage.iItemValue = new ushort[] { 0, 1, 2 };
            stLanguage.iDefaultSelectedIndex = 0;

            stFirmWareUpdate.sName = "FirmWareVersion".Lang();
            stTubePrinterInfo.sName = "TubePrinterInfo".Lang();
            stTubePrinterAlias.sName = "TubePrinterAlias".Lang();
            stCustomerName.sName = "MachineName".Lang();

            stCleanRoller.sName = "CleanRoller".Lang();
        }

        /// <summary>
        /// Linear search for iVal in stItem.iItemValue. It returns the position of the first match,
        /// or iDefaultSelectedIndex when no entry matches. For stCharHSpace, iVal 9 returns index
        /// 3, and iVal 5 returns the default 1.
        /// </summary>
        public static ushort iGetstSetupItemSelectedIndex(struct_SetupItem stItem, ushort iVal)
        {
            ushort result;
            ushort iIndex = 0;
            for (; iIndex < stItem.iItemValue.Length; iIndex += 1)
            {
                if (iVal == stItem.iItemValue[iIndex])
                {
                    break;
                }
            }
            // The loop only runs to the full length when no break happened, so an index equal to
            // the length means the value was not found.
            if (iIndex == stItem.iItemValue.Length)
            {
                result = stItem.iDefaultSelectedIndex;
            }
            else
            {
                result = iIndex;
            }
            return result;
        }
        #endregion

        #region 功能鍵與標籤
        private void CreateBtnAndLabel()
        {
            // Menu buttons are created hidden; EditMode_StartButtonOffInputOn makes them visible
            // later.
            for (int i = 0; i < MAX_BUTTON_MENU; i++)
            {
                b_btn_menu[i] = new Button();
                b_btn_menu[i].Margin = new Padding(4);
                b_btn_menu[i].UseVisualStyleBackColor = true;
                b_btn_menu[i].Visible = false;

                //To promote that this is a control
                this.Controls.Add(b_btn_menu[i]);

                // A for loop has one loop variable shared by every lambda. Without this per-pass
                // copy, each handler would see the value left after the loop ends,
                // MAX_BUTTON_MENU, instead of its own button's index.
                int index = i;
                b_btn_menu[i].Click += new System.EventHandler((object sender1, EventArgs ex) => b_btn_menu_Click(index));
            }
            b_btn_menu[0].Text = "Func".Lang();
            b_btn_menu[1].Text = "Setup".Lang() ;
            b_btn_menu[2].Text = "File".Lang();


            for (int i = 0; i < MAX_BUTTON_PRTYPE; i++)
            {
                p_btn_type[i] = new PictureBox();

                p_btn_type[i].Margin = new Padding(4);
                p_btn_type[i].SizeMode = PictureBoxSizeMode.StretchImage;
                p_btn_type[i].BackColor = Color.Transparent;

                //To promote that this is a control
                this.Controls.Add(p_btn_type[i]);

                int index = i;
                p_btn_type[i].Click += new System.EventHandler((object sender1, EventArgs ex) => p_btn_type_Click(index));
            }

            // The five material picture boxes take fixed image names from the language-specific
            // image folder, so MAX_BUTTON_PRTYPE must be at least 5.
            p_btn_type[0].Image = BitmapfromFileStream(sImageLangPath + "03.png");
            p_btn_type[1].Image = BitmapfromFileStream(sImageLangPath + "04.png");
            p_btn_type[2].Image = BitmapfromFileStream(sImageLangPath + "05.png");
            p_btn_type[3].Image = BitmapfromFileStream(sImageLangPath + "06.png");
            p_btn_type[4].Image = BitmapfromFileStream(sImageLangPath + "07.png");

            for (int i = 0; i < MAX_BUTTON_OP; i++)
            {
                b_btn_op[i] = new Button();

                // Buttons are 118 wide on a 120 step, leaving a 2-pixel gap. Button 0 starts at x
                // 5 and button 6 at x 725, all at y 500.
                b_btn_op[i].Location = new Point(5 + 120 * i, 500);
                b_btn_op[i].Margin = new Padding(4);
                b_btn_op[i].Size = new Size(118, 40);
                b_btn_op[i].UseVisualStyleBackColor = true;
                b_btn_op[i].Visible = false;

                //To promote that this is a control
                this.Controls.Add(b_btn_op[i]);

                int index = i;
                b_btn_op[i].Click += new System.EventHandler((object sender1, EventArgs ex) => b_btn_op_Click(index));
            }
            b_btn_op[0].Text = "btn_Print".Lang();
            b_btn_op[1].Text = "btn_Superscript".Lang();
            b_btn_op[2].Text = "btn_Subscript".Lang();
            b_btn_op[3].Text = "btn_Symbol".Lang();
            b_btn_op[4].Text = "btn_SeqNumber".Lang();
            b_btn_op[5].Text = "btn_SelectSegment".Lang();
            b_btn_op[6].Text = "btn_RepeatNumber".Lang();


            for (int i = 0; i < MAX_BUTTON_IN; i++)
            {
                b_btn_in[i] = new Button();

                b_btn_in[i].Margin = new Padding(4);
                b_btn_in[i].UseVisualStyleBackColor = true;
                b_btn_in[i].Visible = false;

                //To promote that this is a control
                this.Controls.Add(b_btn_in[i]);

                int index = i;
                b_btn_in[i].Click += new System.EventHandler((object sender1, EventArgs ex) => b_btn_in_Click(index));

                // Positions start four 125-wide slots after x 110. Button 0 sits at x 610, button
                // 1 at 735 and button 2 at 860, edge to edge at y 440.
                b_btn_in[i].Location = new Point(110 + 125 * (4 + i), 440);
                b_btn_in[i].Size = new Size(125, 50);
            }
            b_btn_in[0].Text = "Seg.Err".Lang();
            b_btn_in[1].Text = "Seg.Delete".Lang();
            b_btn_in[2].Text = "Seg.Insert".Lang();

            // The returned bitmap is disposed at once; the call only makes sure the cached copy
            // exists and is current.
            BitmapfromFileStream(sImagePath + "011.PNG").Dispose();

            // The tooltip text tells the user that holding Shift inserts the new segment before
            // the current one.
            toolTip1.SetToolTip(b_btn_in[2], "+[Shift]:新增在本段之前");

        }
        #endregion

        #region 移動捲窗或換片段光棒
        private void flp_Edit_Scroll(System.Object sender, System.Windows.Forms.ScrollEventArgs e)
        {
            flp_Edit_Scroll_RUN();
        }
        private void flp_Edit_MouseWheel(System.Object sender, System.Windows.Forms.MouseEventArgs e)
        {
            flp_Edit_Scroll_RUN();
        }

        /// <summary>
        /// Keeps the highlighted segment in view during scrolling. When the current segment has
        /// moved more than half its width past the left edge of flp_Edit, the next segment becomes
        /// current. When its left edge passes the panel width minus half its width, the previous
        /// one becomes current. For a segment 100 wide, Left -60 is below -50, so the pointer
        /// advances by one. Each call moves at most one step per direction, so a fast scroll relies
        /// on later events to catch up.
        /// </summary>
        private void flp_Edit_Scroll_RUN()
        {
            if (frm_Main.p_Seg[frm_Main.iCurrentSegPtr].Seg.Left < -frm_Main.p_Seg[frm_Main.iCurrentSegPtr].Seg.Width / 2) // 捲窗捲到目前片段的左走框消失      
            {
                frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[0]; // 目前片段取消光棒
                frm_Main.iCurrentSegPtr += 1; // 加一個
                frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1]; // 加一片段為目前片段光棒
                Set_t_Input_Text();
            }
            if (frm_Main.p_Seg[frm_Main.iCurrentSegPtr].Seg.Left > flp_Edit.Width - frm_Main.p_Seg[frm_Main.iCurrentSegPtr].Seg.Width / 2) // 捲窗捲到目前片段的右走框消失
            {
                frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[0]; // 目前片段取消光棒
                frm_Main.iCurrentSegPtr -= 1; // 減一個
                frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1]; // 減一片段為目前片段光棒
                Set_t_Input_Text();
            }
        }
        #endregion





        /// <summary>
        /// Switches the form into editing. It shows the menu, operation and segment buttons, hides
        /// the material buttons, shows t_Input, loads the current segment, lays out the segments
        /// and starts the timer.
        /// </summary>
        private void EditMode_StartButtonOffInputOn() // Startup execution
        {
            // The version label shows s_Ver when the SQL connection flag is set, and s_Verm1
            // otherwise.
            l_Ver.Text = BriroNix.Common.SQL.bConn_OK ? s_Ver : s_Verm1;

            this.bShowBattery_White = false;

            flp_Edit.Visible = true;
            // Each call reads the background through the cache, which may copy the file again if
            // the source changed.
            this.BackgroundImage = BitmapfromFileStream(sImagePath + "f01.png");
            l_Status_TR.ForeColor = Color.Black;

            l_Status_MCU.ForeColor = Color.Black;
            // set 開始按鈕
            for (int i = 0; i < MAX_BUTTON_MENU; i++)
            {
                this.b_btn_menu[i].Visible = true;     //Set Start button
            }

            for (int i = 0; i < MAX_BUTTON_OP; i++)
            {
                this.b_btn_op[i].Visible = true; // set All function buttons
            }
            for (int i = 0; i < MAX_BUTTON_PRTYPE; i++)
            {
                this.p_btn_type[i].Visible = false;          //Set "Material" button
            }

            // Starts at 1, so b_btn_in[0] keeps the hidden state it was created with.
            for (int i = 1; i < MAX_BUTTON_IN; i++)
            {
                b_btn_in[i].Visible = true; // set 刪段及增段 button
            }

            t_Input.Visible = true;


            try
            {
                Set_t_Input_Text();
            }
            catch (Exception ex1)
            {
                MessageBoxShowError(ex1.ToString());
                MessageBoxShowError("它說發生這個狀況是記憶體毁損或..., 我把下面的「中斷於擲回這個例外狀況類型」打勾之後，似乎幾乎不會有這個錯？");
            }

            SetSegLocation();
            // Set only after Set_t_Input_Text and SetSegLocation have run, so the startup fill of
            // the input box happens while this flag is still off.
            b_RUN_t_Input_TextChanged = true;
            timer1.Enabled = true;
            // Calls the tick handler directly so its work runs once now, rather than only after
            // the first timer interval. Sender and event arguments are null in this call.
            timer1_Tick(null, null);

        }

        // Loads an image through a local cached copy, refreshed when size or date differ
        public static Bitmap BitmapfromFileStream(string sPath)
        {
            // The cache location comes from the folder part that PartitionPath returns. Files from
            // a folder named "icon" go straight into the cache's icon folder; any other folder
            // name becomes a subfolder of it.
            string sDir = "";
            string sFileName = "";
            string sFolder = "";
            string sSubFolder = "";
            PartitionPath(sPath, ref sDir, ref sFolder, ref sFileName);
            if (sFolder != "icon")
            {
                sSubFolder = "\\" + sFolder;
            }

            string sCacheDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Zenvorix\\icon" + sSubFolder;
            string sCachePath = sCacheDir + "\\" + sFileName;
            bool bCopy;

            if (File.Exists(sCachePath))
            {
                FileInfo fiSource = new FileInfo(sPath);
                FileInfo fiCache = new FileInfo(sCachePath);
                // Freshness is judged only by byte length and the calendar day of the last UTC
                // write. A source with the same length written on the same UTC day counts as
                // current, whatever the time of day.
                if (fiSource.Length == fiCache.Length && fiSource.LastWriteTimeUtc.Date == fiCache.LastWriteTimeUtc.Date)
                {
                    bCopy = false;
                }
                else
                {
                    // The old copy is deleted first because File.Copy without the overwrite flag
                    // throws when the target already exists.
                    File.Delete(sCachePath);
                    bCopy = true;
                }
            }
            else
            {
                bCopy = true;
            }

            if (bCopy)
            {
                if (!Directory.Exists(sCacheDir))
                {
                    Directory.CreateDirectory(sCacheDir);
                }
                // File.Copy gives the copy the source's last write time, which is what lets the
                // date check match on the next call.
                File.Copy(sPath, sCachePath);
            }

            // Image.FromFile keeps the cache file open until the returned bitmap is disposed. For
            // that reason, a caller that only needs the cache refreshed disposes the result at
            // once.
            return (Bitmap)Image.FromFile(sCachePath);
        }
    }
}
