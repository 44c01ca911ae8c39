/*
 * Drives the item-detail side of the setup form: clicking an item label picks which editor panel
 * is shown and fills it from the form's item tables and the printer's calibration data. Editors
 * that work on `Common.MCU.Cali[MT][MS]` show a signed byte value as text and, on user change,
 * write the whole adjustment record back with `Common.Set_Set_Adjustment_Data`. The shared `MT`
 * and `MS` fields are set when a position or cut panel is opened, and the plus/minus handlers rely
 * on them. The segment-length text boxes filter keys and trim text as it is typed, then convert
 * and save the length when focus leaves. `l_lbl_item_Click` runs those leave handlers first if an
 * edit is still pending, so a typed value is kept.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

using MySql.Data.MySqlClient;

using System.Management;
using ExtensionMethods;

using Newtonsoft.Json;


namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        /// <summary>
        /// Handles a click on item label `index` of the current setup page. Items run only when the
        /// printer is online or the label's `Name` is "False"; otherwise nothing changes. After
        /// highlighting the item and filling the option labels, it shows the one `p_I` panel whose
        /// index equals the item's `iType`, then prepares that panel by type.
        /// </summary>
        private void l_lbl_item_Click(int index)
        {
            // Clicking a label may not fire the text boxes' Leave events, so typed but unsaved
            // segment lengths are committed here before the selection moves.
            if (bt_SegLength_LeaveNeedUpdate) t_SegLength_Leave(null, null);
            if (bt_SegLength_Min_LeaveNeedUpdate) t_SegLength_Min_Leave(null, null);

            // The click is blocked for item 5 of this page while the first font radio button is
            // checked; every other item clears the flag.
            if (iSetupPage == mPage1SEGEMT && index == 5) //文字品質
            {
                b_L_Click_Disable = rb_Fonts[0].Checked;
            }
            else
            {
                b_L_Click_Disable = false;
            }
            // Commits any alias edit on the factory page before the selection changes.
            if (iSetupPage == mPage2FACT) t_TP_Alias_LostFocus(null, null);

            if (Common.MCU.bMCUOnline ||
                (l_lbl_item[index].Name == "False"))//可不連線的項目
            {
                // Moves the highlight from the previously selected item to `index`, which also
                // becomes the page's stored selection.
                SetLabelDeActive(stS[iSetupPage].iSelectIndex);
                stS[iSetupPage].iSelectIndex = index;
                SetLabelActive(stS[iSetupPage].iSelectIndex);

                // Clears every option highlight so the new item's own choice can be marked below.
                for (int i = 0; i <= MAX_SELECT_ITEM - 1; i++) SetLabelSelectItemDeActive(i);

                Reselectitem();

                // Fills option labels from the item's `sItems`, blanking the rest; for example,
                // three items leave labels 3 and up empty.
                for (int i = 0; i <= MAX_SELECT_ITEM - 1; i++)
                {
                    if (i <= stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sItems.GetUpperBound(0))
                        l_lbl_selectitem[i].Text = stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sItems[i];
                    else
                        l_lbl_selectitem[i].Text = "";
                }

                // Exactly one item panel is visible: the one whose index matches the item's type.
                for (int i = 0; i <= MAX_ITEM_PANEL - 1; i++)
                {
                    if (i == stS[iSetupPage].stIT[index].iType)
                        p_I[i].Visible = true;
                    else
                        p_I[i].Visible = false;
                }
                // Each case refreshes the visible panel from current device or segment data, so
                // reopening an item always shows current values.
                switch (stS[iSetupPage].stIT[index].iType)
                {
                    case SetupItem.SELECT: //單選項
                        // Item 2 of this page colours its options by availability; other selection
                        // items reset every option to black.
                        if (iSetupPage == mPage0SPST && index == 2)
                            Set_selectitemEnableDisableColor();
                        else
                        {
                            for (int i = 0; i <= MAX_SELECT_ITEM - 1; i++)
                                l_lbl_selectitem[i].ForeColor = Color.Black;
                        }
                        SetLabelSelectItemActive(stS[iSetupPage].stIT[index].iSelectedIndex);

                        // Shows only the message panel whose index equals the item's `iType0MSG`.
                        for (int i = 0; i <= MAX_ITEMMSG_PANEL - 1; i++)
                        {
                            if (stS[iSetupPage].stIT[index].iType0MSG == i)
                                p_IMSG[i].Visible = true;
                            else
                                p_IMSG[i].Visible = false;
                        }

                        //結束分段設定自動重新校正斷刀深度
                        if (iSetupPage == mPage0SPST && index == 4)
                        {
                            // Reads the half-cut calibration for the current print type and size;
                            // the value is offset by 3 for the message location, so a stored 0
                            // gives position 3 and -5 gives -2.
                            MT = frm_Main.stSet.iPrintType;
                            MS = frm_Main.stSet.MS;
                            Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                            Set_CutdepthMSG_Location(
                            Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3,true);
                        }
                        //變更字型時檢查目前段落字母格式
                        if (iSetupPage == mPage0SPST && index == 6)
                        {
                            // Option 4 is greyed when the current segment's first line has no font
                            // name.
                            if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName == null)
                            {
                                l_lbl_selectitem[4].ForeColor = CL_NeedMCUOnLineGray;
                            }
                            else
                            {
                                l_lbl_selectitem[4].ForeColor = Color.Black;
                            }
                        }
                        //變更y方向刀深設定值
                        if (iSetupPage == mPage1SEGEMT && index == 7)
                        {
                            // Same flow as item 4 of the first page, but using the full-cut value
                            // with `false` for the message location.
                            MT = frm_Main.stSet.iPrintType;
                            MS = frm_Main.stSet.MS;
                            Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                            Set_CutdepthMSG_Location(
                            Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3,false);
                        }
                        break;
                    case SetupItem.NUMBER: //數字輸入區
                        // Number items show the segment-length edit controls.
                        SetEditSegLength(true);
                        break;
                    case SetupItem.INFO: //序號輸出區
                        break;
                    case SetupItem.PROGRAM_UPD: //其他
                        // The file-select button follows the online state, and firmware update
                        // preparation runs only when online.
                        button_SelectFile.Enabled = Common.MCU.bMCUOnline;
                        if (Common.MCU.bMCUOnline)
                        {
                            FirmwareUpdate();
                        }
                        break;
                    // Online, it enables the calibration buttons and marks the button matching the
                    // stored values; offline, it disables them and greys the titles.
                    case 4: //標準校正
                        if (Common.MCU.bMCUOnline)
                        {
                            b_PRCALI.Enabled = true;
                            for (int i = 0; i <= b_PHC_H.Length - 1; i++) b_PHC_H[i].Enabled = true;
                            for (int i = 0; i <= b_PHC_V.Length - 1; i++) b_PHC_V[i].Enabled = true;
                            l_CALI1.BackColor = Color.LightCyan;
                            l_CALI2.BackColor = Color.LightCyan;
                            l_CALI3.BackColor = Color.LightGreen;

                            ushort _MT = frm_Main.stSet.iPrintType;
                            ushort _MS = frm_Main.stSet.MS;
                            Common.Get_Read_Adjustment_Data(_MT, _MS, Common.MCU.Cali[_MT][_MS]);

                            // Stored value to button index, centred at button 3: with centre 10,
                            // step 2 and stored 14, (14 - 10) / 2 + 3 = 5. Integer division
                            // truncates values between steps.
                            int iBtnIndex =
                            (Common.MCU.Cali[_MT][_MS].bHorizontal - Common.MCU.iCaliHCenter) / Common.MCU.iCaliHStep + 3;
                            SetCaliActive(iBtnIndex, b_PHC_H);
                            iBtnIndex =
                            (Common.MCU.Cali[_MT][_MS].bVertical - Common.MCU.iCaliVCenter) / Common.MCU.iCaliVStep + 3;
                            SetCaliActive(iBtnIndex, b_PHC_V);

                        }
                        else
                        {

                            // Offline state: the buttons cannot be used and the titles turn grey.
                            b_PRCALI.Enabled = false;
                            for (int i = 0; i <= b_PHC_H.Length - 1; i++) b_PHC_H[i].Enabled = false;
                            for (int i = 0; i <= b_PHC_V.Length - 1; i++) b_PHC_V[i].Enabled = false;
                            l_CALI1.BackColor = Color.LightGray;
                            l_CALI2.BackColor = Color.LightGray;
                            l_CALI3.BackColor = Color.LightGray;
                        }
                        break;
                    // Online, it loads the adjustment record for the current type and size into
                    // shared `MT` and `MS`, then shows both offsets without writing back.
                    case SetupItem.PRINTPOSITION: //列印水平位置
                        if (Common.MCU.bMCUOnline)
                        {
                            l_Calibration_Title_MTMS.BackColor = Color.LightGreen;
                            l_Horizontal_Title.BackColor = Color.LightCyan;
                            l_Vertical_Title.BackColor = Color.LightCyan;

                            b_Horizontal_Minus.Enabled = true;
                            b_Vertical_Minus.Enabled = true;
                            b_Horizontal_Plus.Enabled = true;
                            b_Vertical_Plus.Enabled = true;

                            // These fields are what the plus/minus handlers later read, so this
                            // panel must be opened before they are used.
                            MT = frm_Main.stSet.iPrintType;
                            MS = frm_Main.stSet.MS;
                            l_Calibration_Title_MTMS.Text = frm_Main.stPrintType.sItemName[frm_Main.stSet.iPrintType] + " " +
                            frm_Main.stPrintSize[frm_Main.stSet.iPrintType].sItemName[frm_Main.stSet.MS];
                            Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                            Horizontal_Refresh(false);
                            Vertical_Refresh(false);
                        }
                        else
                        {
                            l_Calibration_Title_MTMS.BackColor = Color.LightGray;
                            l_Horizontal_Title.BackColor = Color.LightGray;
                            l_Vertical_Title.BackColor = Color.LightGray;

                            b_Horizontal_Minus.Enabled = false;
                            b_Vertical_Minus.Enabled = false;
                            b_Horizontal_Plus.Enabled = false;
                            b_Vertical_Plus.Enabled = false;

                            // Offline, stale values are blanked instead of showing the last
                            // printer's data.
                            l_Horizontal.Text = "";
                            l_Vertical.Text = "";
                            l_Horizontal_MEMO.Text = "";
                            l_Vertical_MEMO.Text = "";
                        }
                        break;
                    // This panel sets `MT` and `MS` without checking the online state, then reads
                    // the half-cut value and shows it without writing.
                    case SetupItem.SELECT_SPL: //半段刀
                        l_HalfCut_Title_MTMS.BackColor = Color.LightGreen;
                        l_HalfCut_Title_MTMS.Text = frm_Main.stPrintType.sItemName[frm_Main.stSet.iPrintType];
                        l_HalfCut_Title.BackColor = Color.LightCyan;
                        // Message panel 1 is forced visible for half cut, and panel 2 below for
                        // full cut.
                        p_IMSG[1].Visible = true;
                        MT = frm_Main.stSet.iPrintType;
                        MS = frm_Main.stSet.MS;
                        Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                        Set_CutdepthMSG_Location(
                        Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3, true);

                        HalfCut_Refresh(false);
                        break;
                    // Mirrors the half-cut case using the full-cut value and message panel 2.
                    case SetupItem.SELECT_SPL2: //全斷刀
                        l_FullCut_Title_MTMS.BackColor = Color.LightGreen;
                        l_FullCut_Title_MTMS.Text = frm_Main.stPrintType.sItemName[frm_Main.stSet.iPrintType];
                        l_FullCut_Title.BackColor = Color.LightCyan;
                        p_IMSG[2].Visible = true;

                        MT = frm_Main.stSet.iPrintType;
                        MS = frm_Main.stSet.MS;
                        Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                        Set_CutdepthMSG_Location(
                            Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3, false);

                        FullCut_Refresh(false);
                        break;
                    // Only online: reads the statistics summary, then fills eight info lines, each
                    // a localized caption followed by the value.
                    case SetupItem.STST_LABEL:
                        if (Common.MCU.bMCUOnline)
                        {
                            // Must run before the lines below, which read
                            // `Common.stStatistics_Summary`.
                            Common.Get_Read_Statistics_Summary();
                            l_TubePrinterInfo[0].Text = MyExtensions.Lang("TPI_Model") + s_GetModelName(Common.MCU.sFWID);
                            l_TubePrinterInfo[1].Text = MyExtensions.Lang("TPI_SN") + Common.MCU.sPrinterSN;
                            // The software line shows seven characters starting at index 10 of a
                            // fixed literal.
                            l_TubePrinterInfo[2].Text = MyExtensions.Lang("TPI_SW") + "20250313_V1.02.00R".Substring(10, 7);
                            l_TubePrinterInfo[3].Text = MyExtensions.Lang("TPI_FW") + Common.MCU.sFirmwareVer + "/" +
                                Common.MCU.sBMP_Version.Substring(0, 2) + "." + Common.MCU.sBMP_Version.Substring(2);
                            // The operation counter is divided by 3600 and shown with one decimal;
                            // for example, 9000 gives "2.5".
                            l_TubePrinterInfo[4].Text = MyExtensions.Lang("TPI_HOUR") +
                            (Common.stStatistics_Summary.lOperation_Hour / 3600.0).ToString("N1") +
                            MyExtensions.Lang("TPI_Unit_H");
                            // The total length counter is divided by 11811 and shown with two
                            // decimals before the unit text.
                            l_TubePrinterInfo[5].Text = MyExtensions.Lang("TPI_METER") +
                            (Common.stStatistics_Summary.lTotal_Length / 11811.0).ToString("N2") +
                            MyExtensions.Lang("TPI_Unit_Meter");
                            l_TubePrinterInfo[6].Text = MyExtensions.Lang("TPI_FC") +
                            Common.stStatistics_Summary.lFullCut_Count.ToString("N0") +
                            MyExtensions.Lang("TPI_Unit_Times");
                            l_TubePrinterInfo[7].Text = MyExtensions.Lang("TPI_HC") +
                            Common.stStatistics_Summary.lHalfCut_Count.ToString("N0") +
                            MyExtensions.Lang("TPI_Unit_Times");
                        }
                        break;
                }
            }
            else //需要連線的項目
            {
            }
        }
        /// <summary>
        /// Maps a firmware ID to a display name, using a fixed text for some IDs and a localized
        /// string for others.
        /// </summary>
        private string s_GetModelName(string sFWID)
        {
            string sTemp = MyExtensions.Lang("Model_Unknown");

            // IDs not listed here keep the localized unknown-model text.
            switch (sFWID)
            {
                case "ET80": sTemp = "Mtest 繁體中文"; break;
                case "ET81": sTemp = MyExtensions.Lang("Model_0x81"); break;
                case "ET82": sTemp = "ME-1s 繁體中文版(F429)"; break;
                case "ET83": sTemp = MyExtensions.Lang("Model_0x83"); break;
                case "ET84": sTemp = "ME-1s 繁體中文版(H743)"; break;
                case "ET85": sTemp = MyExtensions.Lang("Model_0x85"); break;

                case "ET41": sTemp = "ME-1 簡體中文版(F429)"; break;
                case "ET42": sTemp = "ME-1s 簡體中文版(F429)"; break;
                case "ET43": sTemp = MyExtensions.Lang("Model_0x43"); break;
                case "ET44": sTemp = MyExtensions.Lang("Model_0x44"); break;
                case "ET45": sTemp = MyExtensions.Lang("Model_0x45"); break;
                default: break;
            }
            return sTemp;
        }
        /// <summary>
        /// Steps the horizontal offset up by one while below the upper bound. The refresh writes to
        /// the printer even when the value was already at the bound.
        /// </summary>
        private void b_Horizontal_Plus_Click(object sender, EventArgs e)
        {
            // The stored byte is read as signed, so a byte such as 0xFF counts as -1 when compared
            // with the bounds.
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHorizontal) <
                Cali_Horizontal_UPPER)
            {
                Common.MCU.Cali[MT][MS].bHorizontal += 1;
            }
            Horizontal_Refresh(true);
        }
        /// <summary>
        /// Steps the horizontal offset down by one while above the lower bound, then shows and
        /// writes it.
        /// </summary>
        private void b_Horizontal_Minus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHorizontal) >
                Cali_Horizontal_LOWER)
            {
                Common.MCU.Cali[MT][MS].bHorizontal -= 1;
            }
            Horizontal_Refresh(true);
        }

        /// <summary>
        /// Vertical counterpart of the horizontal plus handler, using the vertical bounds.
        /// </summary>
        private void b_Vertical_Plus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bVertical) <
                Cali_Vertical_UPPER)
            {
                Common.MCU.Cali[MT][MS].bVertical += 1;
            }
            Vertical_Refresh(true);
        }

        /// <summary>
        /// Vertical counterpart of the horizontal minus handler.
        /// </summary>
        private void b_Vertical_Minus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bVertical) >
                 Cali_Vertical_LOWER)
            {
                Common.MCU.Cali[MT][MS].bVertical -= 1;
            }
            Vertical_Refresh(true);
        }

        /// <summary>
        /// Shows the horizontal offset and its distance in millimetres, and writes the record to
        /// the printer when `bWriteMCU` is true. Click handlers pass true, and opening the panel
        /// passes false.
        /// </summary>
        private void Horizontal_Refresh(bool bWriteMCU)
        {
            int iHorizontal =
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHorizontal);
            // An out-of-range value is logged and clamped in the local copy only, which drives the
            // memo text; the labels below show the stored byte.
            if (iHorizontal > Cali_Horizontal_UPPER || iHorizontal < Cali_Horizontal_LOWER)
            {
                Log.WriteFtp("●BAD_DATA iHorizontal = " + iHorizontal.ToString());
                if (iHorizontal > Cali_Horizontal_UPPER) iHorizontal = Cali_Horizontal_UPPER;
                if (iHorizontal < Cali_Horizontal_LOWER) iHorizontal = Cali_Horizontal_LOWER;
            }

            // The shared value label shows the pair "(horizontal, vertical)", so both refresh
            // methods rebuild it.
            l_Horizontal.Text = Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bHorizontal);
            l_lbl_val[0].Text = "(" + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bHorizontal) +
                ", " + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bVertical) + ")";
            // Zero shows the default-position text; a positive value shows the right-side text and
            // a negative one the left-side text.
            if (iHorizontal == 0)
            {
                l_Horizontal_MEMO.Text = MyExtensions.Lang("Position_Default");
            }
            else
            {
                // Distance is |offset| × 25.4 / 300 mm with two decimals; for example, 6 gives
                // 0.508, shown as "0.51 mm".
                l_Horizontal_MEMO.Text = (iHorizontal > 0 ? MyExtensions.Lang("Position_Right") : MyExtensions.Lang("Position_Left")) +
                    (Math.Abs(iHorizontal) * 25.4 / 300d).ToString("N2") + " mm";
            }

            // Sends the whole adjustment record for `MT`/`MS`, not just this field.
            if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
        }

        /// <summary>
        /// Vertical counterpart of `Horizontal_Refresh`: positive shows the up text, negative the
        /// down text, using the same millimetre formula.
        /// </summary>
        private void Vertical_Refresh(bool bWriteMCU)
        {
            int iVertical =
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bVertical);
            if (iVertical > Cali_Vertical_UPPER || iVertical < Cali_Vertical_LOWER)
            {
                Log.WriteFtp("●BAD_DATA iVertical = " + iVertical.ToString());
                if (iVertical > Cali_Vertical_UPPER) iVertical = Cali_Vertical_UPPER;
                if (iVertical < Cali_Vertical_LOWER) iVertical = Cali_Vertical_LOWER;
            }

            l_Vertical.Text = Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bVertical);
            l_lbl_val[0].Text = "(" + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bHorizontal) +
                    ", " + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bVertical) + ")";
            // Zero shows the default-position text.
            if (iVertical == 0)
            {
                l_Vertical_MEMO.Text = MyExtensions.Lang("Position_Default");
            }
            else
            {
                l_Vertical_MEMO.Text = (iVertical > 0 ? MyExtensions.Lang("Position_Up") : MyExtensions.Lang("Position_Down")) +
                 (Math.Abs(iVertical) * 25.4 / 300d).ToString("N2") + " mm";
            }

            if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
        }


        /// <summary>
        /// Highlights button `index` in `Btn`, resets the rest to the normal colours, and stores
        /// `index` in the shared `iLineSelectedIndex`. An index outside the array leaves every
        /// button unhighlighted.
        /// </summary>
        private void SetCaliActive(int index, Button[] Btn)
        {
            iLineSelectedIndex = index;

            for (int i = 0; i <= Btn.Length - 1; i++)
            {
                if (i == index)
                {
                    Btn[i].BackColor = CL_ActiveBack;
                    Btn[i].ForeColor = CL_ActiveFore;
                }
                else
                {
                    Btn[i].BackColor = CL_NormalBack;
                    Btn[i].ForeColor = CL_NormalFore;
                }
            }
        }

        /// <summary>
        /// Sets horizontal calibration from button `index`, which reverses the index mapping in
        /// `l_lbl_item_Click`. It uses the current type and size from `frm_Main.stSet` instead of
        /// `MT`/`MS`.
        /// </summary>
        private void b_PHC_H_Click(int index)
        {
            ushort _MT = frm_Main.stSet.iPrintType;
            ushort _MS = frm_Main.stSet.MS;
            SetCaliActive(index, b_PHC_H);

            // Lets the new highlight paint before the device read and write run.
            Application.DoEvents();

            // Re-reads the record so its other fields are current before one field is replaced and
            // the whole record is sent back.
            Common.Get_Read_Adjustment_Data(_MT, _MS, Common.MCU.Cali[_MT][_MS]);
            // Centre + step × (index − 3): with centre 10 and step 2, button 5 stores 14.
            // `Convert.ToByte` throws if the result is outside 0–255.
            Common.MCU.Cali[_MT][_MS].bHorizontal =
                Convert.ToByte(Common.MCU.iCaliHCenter + Common.MCU.iCaliHStep * (index - 3));
            Common.Set_Set_Adjustment_Data(_MT, _MS, Common.MCU.Cali[_MT][_MS]);
        }
        /// <summary>
        /// Vertical counterpart of `b_PHC_H_Click`, using the vertical centre and step.
        /// </summary>
        private void b_PHC_V_Click(int index)
        {
            ushort _MT = frm_Main.stSet.iPrintType;
            ushort _MS = frm_Main.stSet.MS;
            SetCaliActive(index, b_PHC_V);

            Application.DoEvents();

            Common.Get_Read_Adjustment_Data(_MT, _MS, Common.MCU.Cali[_MT][_MS]);
            Common.MCU.Cali[_MT][_MS].bVertical =
                Convert.ToByte(Common.MCU.iCaliVCenter + Common.MCU.iCaliVStep * (index - 3));
            Common.Set_Set_Adjustment_Data(_MT, _MS, Common.MCU.Cali[_MT][_MS]);
        }

        /// <summary>
        /// Raises half-cut depth by one up to 3, moves the message marker to value + 3, and writes
        /// the change.
        /// </summary>
        private void b_HalfCut_Plus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) < 3)
            {
                Common.MCU.Cali[MT][MS].bHalf_Cut += 1;
            }
            // Runs even when the value was already at the limit, so the marker and device are
            // always refreshed.
            Set_CutdepthMSG_Location(
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3, true);
            HalfCut_Refresh(true);
        }

        /// <summary>
        /// Lowers half-cut depth by one down to -5; that gives a marker range of -2 to 6.
        /// </summary>
        private void b_HalfCut_Minus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) > -5)
            {
                Common.MCU.Cali[MT][MS].bHalf_Cut -= 1;
            }
            Set_CutdepthMSG_Location(
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3, true);
            HalfCut_Refresh(true);
        }

        /// <summary>
        /// Full-cut counterpart of the half-cut plus handler, with the same range of -5 to 3.
        /// </summary>
        private void b_FullCut_Plus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) < 3)
            {
                Common.MCU.Cali[MT][MS].bFull_Cut += 1;
            }
            Set_CutdepthMSG_Location(
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3, false);
            FullCut_Refresh(true);
        }

        private void b_FullCut_Minus_Click(object sender, EventArgs e)
        {
            if (Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) > -5)
            {
                Common.MCU.Cali[MT][MS].bFull_Cut -= 1;
            }
            Set_CutdepthMSG_Location(
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3, false);
            FullCut_Refresh(true);
        }

        /// <summary>
        /// Shows the half-cut value in the editor, the item table and the item's value label. It
        /// then copies the value to every other size of the same print type, so all sizes share one
        /// depth.
        /// </summary>
        private void HalfCut_Refresh(bool bWriteMCU)
        {
            int iHalfCut =
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut);

            l_HalfCut.Text = Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bHalf_Cut);
            // Page 0 item 4 is the half-cut entry, kept in step with the shown text.
            stS[0].stIT[4].sVal = l_HalfCut.Text;
            l_lbl_val[4].Text = l_HalfCut.Text;

            if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);

            // The loop covers every size index of the print type; each copy is written to the
            // device only when `bWriteMCU` is true.
            for (int i = 0; i <= frm_Main.stPrintSize[MT].iItemValue.Length - 1; i++)//2段落相同刀深
            {
                if (i != MS)
                {
                    Common.MCU.Cali[MT][i].bHalf_Cut = Common.MCU.Cali[MT][MS].bHalf_Cut;
                    if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, i, Common.MCU.Cali[MT][i]);
                }
            }
        }

        /// <summary>
        /// Full-cut counterpart of `HalfCut_Refresh`, storing into page 1 item 7 and copying the
        /// depth to every size of the print type.
        /// </summary>
        private void FullCut_Refresh(bool bWriteMCU)
        {
            int iFullCut =
                Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut);

            l_FullCut.Text = Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bFull_Cut);
            stS[1].stIT[7].sVal = l_FullCut.Text;
            l_lbl_val[7].Text = l_FullCut.Text;

            if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);

            for (int i = 0; i <= frm_Main.stPrintSize[MT].iItemValue.Length - 1; i++)//2段落相同刀深
            {
                if (i != MS)
                {
                    Common.MCU.Cali[MT][i].bFull_Cut = Common.MCU.Cali[MT][MS].bFull_Cut;
                    if (bWriteMCU) Common.Set_Set_Adjustment_Data(MT, i, Common.MCU.Cali[MT][i]);
                }
            }
        }


        /// <summary>
        /// After a Yes (the default button is No), it deletes the settings and last-run files,
        /// clears all segments, then restarts and exits the application.
        /// </summary>
        private void b_RestoreSetUp_SW_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("編輯中資料與設定值將清除？", "確認", MessageBoxButtons.YesNo,
                MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes)
            {
                // Each file is deleted only if it exists, so a missing file does not stop the
                // reset.
                if (File.Exists(frm_Main.sAppDataPath + "\\TP20.ini")) File.Delete(frm_Main.sAppDataPath + "\\TP20.ini");
                if (File.Exists(frm_Main.sAppDataPath + "\\LastRUN.ETB")) File.Delete(frm_Main.sAppDataPath + "\\LastRUN.ETB");
                frm_Main.delete_All_Segment();
                Restart("");
                Application.Exit();
            }
        }
        private void b_RestoreSetUp_FW_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Choosing either alias radio button recomputes and commits the alias.
        /// </summary>
        private void rb_TP_Alias_Click(int index)
        {
            t_TP_Alias_LostFocus(null, null);
        }
        /// <summary>
        /// Builds the printer name from the radio choice and alias text, and sends it to the device
        /// only when it differs from the current name. It does nothing while the device name is
        /// null.
        /// </summary>
        private void t_TP_Alias_LostFocus(object sender, EventArgs e)
        {
            if (Common.MCU.sPrinterName != null)
            {
                // An empty alias is filled from the device string starting at index 5, so the name
                // is never just the prefix.
                if (t_TP_Alias.Text.Length == 0)
                {
                    t_TP_Alias.Text = Common.MCU.sTPSNPR.Substring(5);
                }
                // The name is a one-character flag ("0" for the first radio, "1" for the second)
                // followed by the alias; for example, "1Line3".
                t_TP_Alias.Name = (rb_TP_Alias[0].Checked ? "0" : "1") + t_TP_Alias.Text;
                t_TP_Alias.Enabled = rb_TP_Alias[1].Checked;
                l_lbl_val[3].Text = rb_TP_Alias[1].Checked ? t_TP_Alias.Text : Common.MCU.sTPSNPR;

                // Avoids a device write when nothing changed.
                if (Common.MCU.sPrinterName != t_TP_Alias.Name)
                {
                    Common.MCU.sPrinterName = t_TP_Alias.Name;

                    Common.Set_Set_Factory_Device_Information(Common.MCU);
                }
            }
        }

        /// <summary>
        /// Shows or hides the five controls used to edit segment length.
        /// </summary>
        private void SetEditSegLength(bool bTF)
        {
            l_SegLength.Visible = bTF;
            l_SegLengthmm.Visible = bTF;
            l_SegLengthRange.Visible = bTF;
            t_SegLength.Visible = bTF;
            b_SegLengthAuto.Visible = bTF;
        }

        /// <summary>
        /// Clicking a box that shows the auto text clears it for typing and reveals the
        /// minimum-length controls; otherwise those controls are hidden.
        /// </summary>
        private void t_SegLength_MouseClick(object sender, MouseEventArgs e)
        {
            if (t_SegLength.Text == MyExtensions.Lang("SegmentLength_Auto"))
            {
                t_SegLength.Text = "";
                l_SegLength_Min.Visible = true;
                t_SegLength_Min.Visible = true;
                l_SegLengthmm_Min.Visible = true;
            }
            else
            {
                l_SegLength_Min.Visible = false;
                t_SegLength_Min.Visible = false;
                l_SegLengthmm_Min.Visible = false;
            }
        }

        /// <summary>
        /// Marks the length as needing a save and lets only digits, backspace (8) and '.' through.
        /// Typing also hides the minimum-length controls.
        /// </summary>
        private void t_SegLength_KeyPress(object sender, KeyPressEventArgs e)
        {
            bt_SegLength_LeaveNeedUpdate = true;
            if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8 && e.KeyChar != '.') e.Handled = true;
            if (l_SegLength_Min.Visible == true)
            {
                l_SegLength_Min.Visible = false;
                t_SegLength_Min.Visible = false;
                l_SegLengthmm_Min.Visible = false;
            }
        }
        /// <summary>
        /// Trims input as it changes: to at most five characters, with no ".." at the end and at
        /// most one decimal digit. Each trim sets `Text`, which raises this event again, so the
        /// checks repeat on the shorter text.
        /// </summary>
        private void t_SegLength_TextChanged(object sender, EventArgs e)
        {
            if (t_SegLength.Text.Length > 5)
            {
                t_SegLength_BackOneChar();
            }

            // A repeated '.' typed at the end is removed.
            if (t_SegLength.Text.Length >= 2 && t_SegLength.Text.Substring(t_SegLength.Text.Length - 2) == "..")
            {
                t_SegLength_BackOneChar();
            }

            // `i` ends at the first '.' or, if there is none, at the text length, which can never
            // equal length − 3.
            int i = 0;
            for (; i <= t_SegLength.Text.Length - 1; i++)
            {
                if (t_SegLength.Text.Substring(i, 1) == ".") break;
            }
            // A dot with two characters after it loses the last one; for example, "12.34" becomes
            // "12.3".
            if (i == t_SegLength.Text.Length - 3)
            {
                t_SegLength_BackOneChar();
            }
        }
        /// <summary>
        /// Drops the last character and puts the caret at the end so typing continues there.
        /// </summary>
        private void t_SegLength_BackOneChar()
        {
            t_SegLength.Text = t_SegLength.Text.Substring(0, t_SegLength.Text.Length - 1);
            t_SegLength.Select(t_SegLength.Text.Length, 0);
        }
        /// <summary>
        /// Converts the box to tenths of a millimetre, stores it in the current segment, updates
        /// the item display and writes it to the settings file. A length of 0 means auto.
        /// </summary>
        private void t_SegLength_Leave(object sender, EventArgs e)
        {
            bt_SegLength_LeaveNeedUpdate = false;

            UInt32 SegLength = 0;
            // A "0" is prefixed so an empty box parses as 0 (auto). For example, "12.3" becomes
            // "012.3", then 123.
            if (t_SegLength.Text == MyExtensions.Lang("SegmentLength_Auto")) SegLength = 0;
            else SegLength = Convert.ToUInt32(Convert.ToSingle("0" + t_SegLength.Text) * 10);

            // Only non-zero lengths are clamped to the range, so auto is never turned into the
            // minimum.
            if (SegLength != 0)
            {
                if (SegLength > frm_Main.iSEGLENGTH_MAX) SegLength = frm_Main.iSEGLENGTH_MAX;
                if (SegLength < frm_Main.iSEGLENGTH_MIN) SegLength = frm_Main.iSEGLENGTH_MIN;
            }

            // After clamping, a non-auto value is already in range; for auto the value is 0.
            UInt16 iSegLength = Convert.ToUInt16(SegLength);
            frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength = iSegLength;

            // Auto shows the auto text with the global minimum length in millimetres, for example
            // "(5.0)" for 50, and shows the minimum controls.
            if (iSegLength == 0)
            {
                t_SegLength.Text = MyExtensions.Lang("SegmentLength_Auto");
                stS[iSetupPage].stIT[1].sVal = t_SegLength.Text + "(" +
                    (frm_Main.stSet.iSegLength_Min / 10f).ToString("##0.0") + ")";
                l_SegLength_Min.Visible = true;
                t_SegLength_Min.Visible = true;
                l_SegLengthmm_Min.Visible = true;
            }
            else
            {
                t_SegLength.Text = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength / 10f).ToString("##0.0");
                stS[iSetupPage].stIT[1].sVal = t_SegLength.Text + "mm";
                l_SegLength_Min.Visible = false;
                t_SegLength_Min.Visible = false;
                l_SegLengthmm_Min.Visible = false;
            }
            l_lbl_val[1].Text = stS[iSetupPage].stIT[1].sVal;

            // Saves the value in tenths under the item's field name in the "Setup" section.
            IniManager IniRW = new IniManager(frm_Main.sAppDataPath + "\\TP20.ini");
            IniRW.WriteIniFile("Setup", stS[iSetupPage].stIT[1].sINIFieldName, iSegLength);
        }
        /// <summary>
        /// Same key filter as the main length box, and it marks the minimum length as needing a
        /// save.
        /// </summary>
        private void t_SegLength_Min_KeyPress(object sender, KeyPressEventArgs e)
        {
            bt_SegLength_Min_LeaveNeedUpdate = true;
            if ((e.KeyChar < '0' || e.KeyChar > '9') && e.KeyChar != 8 && e.KeyChar != '.') e.Handled = true;
        }
        /// <summary>
        /// Same trimming rules as `t_SegLength_TextChanged`, applied to the minimum-length box.
        /// </summary>
        private void t_SegLength_Min_TextChanged(object sender, EventArgs e)
        {
            if (t_SegLength_Min.Text.Length > 5)
            {
                t_SegLength_Min_BackOneChar();
            }

            if (t_SegLength_Min.Text.Length >= 2 && t_SegLength_Min.Text.Substring(t_SegLength_Min.Text.Length - 2) == "..")
            {
                t_SegLength_Min_BackOneChar();
            }

            int i = 0;
            for (; i <= t_SegLength_Min.Text.Length - 1; i++)
            {
                if (t_SegLength_Min.Text.Substring(i, 1) == ".") break;
            }
            if (i == t_SegLength_Min.Text.Length - 3)
            {
                t_SegLength_Min_BackOneChar();
            }
        }
        /// <summary>
        /// Drops the last character of the minimum box and puts the caret at the end.
        /// </summary>
        private void t_SegLength_Min_BackOneChar()
        {
            t_SegLength_Min.Text = t_SegLength_Min.Text.Substring(0, t_SegLength_Min.Text.Length - 1);
            t_SegLength_Min.Select(t_SegLength_Min.Text.Length, 0);
        }
    }
}
