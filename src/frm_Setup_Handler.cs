/*
 * Event handlers and helpers for the setup form. Clicking an option in a setup item's list copies
 * its value from a frm_Main option table into frm_Main.stSet or the current segment
 * (frm_Main.stSeg[frm_Main.iCurrentSegPtr]) and saves it to TP20.ini. Some items also send data to
 * the device when Common.MCU.bMCUOnline is set. Line buttons pick either all lines (button 0) or
 * one line for per-line items, and the option highlight and disabled colours are rebuilt from that
 * choice. The remaining methods move and restyle labels, handle the segment-length text boxes, and
 * apply pending text-box edits when the form closes.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        #region SegLength

        /// <summary>
        /// Parses the minimum segment length typed in millimetres and stores it in tenths, so "2.5"
        /// becomes 25. The leading "0" makes an empty box parse as 0. Text that is not a number
        /// makes Convert.ToSingle throw.
        /// </summary>
        void t_SegLength_Min_Leave(object sender, EventArgs e)
        {
            // Clearing the flag first keeps frm_Setup_FormClosing, which calls this handler only
            // while the flag is set, from running it again.
            bt_SegLength_Min_LeaveNeedUpdate = false;
            System.UInt32 value = Convert.ToUInt32(Convert.ToSingle("0" + t_SegLength_Min.Text) * 10f);

            // A result of 0 skips clamping and is stored as 0. Any other value is forced into the
            // range iSEGLENGTH_MIN..iSEGLENGTH_MAX.
            if (value != 0)
            {
                if (value > frm_Main.iSEGLENGTH_MAX)
                    value = frm_Main.iSEGLENGTH_MAX;
                if (value < frm_Main.iSEGLENGTH_MIN)
                    value = frm_Main.iSEGLENGTH_MIN;
            }
            ushort iSegLength_Min = Convert.ToUInt16(value);

            frm_Main.stSet.iSegLength_Min = iSegLength_Min;

            // A segment length of 0 is the auto mode that b_SegLengthAuto_Click sets. Only in that
            // mode does item 1 show the auto text followed by the minimum in millimetres, e.g. 25
            // tenths is shown as "(2.5)" and 5 as "(0.5)".
            if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength == 0)
            {
                t_SegLength.Text = "SegmentLength_Auto".Lang();
                stS[iSetupPage].stIT[1].sVal = t_SegLength.Text + "(" + (((float)frm_Main.stSet.iSegLength_Min) / 10).ToString("##0.0") + ")";
                l_lbl_val[1].Text = stS[iSetupPage].stIT[1].sVal;

                l_SegLength_Min.Visible = true;
                t_SegLength_Min.Visible = true;
                l_SegLengthmm_Min.Visible = true;
            }
        }

        /// <summary>
        /// Switches the current segment to auto length by storing 0, shows the minimum-length
        /// controls, and saves 0 under item 1's INI field.
        /// </summary>
        private void b_SegLengthAuto_Click(object sender, EventArgs e)
        {
            frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength = 0;
            t_SegLength.Text = "SegmentLength_Auto".Lang();
            l_SegLength_Min.Visible = true;
            t_SegLength_Min.Visible = true;
            l_SegLengthmm_Min.Visible = true;
            stS[iSetupPage].stIT[1].sVal = t_SegLength.Text;
            // The label adds the minimum length in millimetres, which is stored in tenths, e.g. 30
            // is shown as "(3.0)".
            l_lbl_val[1].Text = t_SegLength.Text + "(" + (((float)frm_Main.stSet.iSegLength_Min) / 10).ToString("##0.0") + ")";
            var _INIFile = new IniManager(frm_Main.sAppDataPath + "\\TP20.ini");
            _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[1].sINIFieldName, 0);
        }
        #endregion

        /// <summary>
        /// Applies the option at position index to the item selected on the current setup page. An
        /// option label with empty text is ignored. Each case takes its value from the matching
        /// frm_Main table's iItemValue[index] and writes it to the "Setup" section under the item's
        /// sINIFieldName. b_DisableClick marks a rejected choice, which leaves the highlight and
        /// shown value unchanged.
        /// </summary>
        private void l_lbl_selectitem_Click(System.UInt16 index)
        {
            if (l_lbl_selectitem[index].Text != "")
            {
                var _INIFile = new IniManager(frm_Main.sAppDataPath + "\\TP20.ini");
                bool b_DisableClick = false;
                int i;
                // Index of the segment being edited. Per-line items change its Line array.
                System.UInt16 seg = frm_Main.iCurrentSegPtr;
                string sMsg ;

                switch (iSetupPage)
                {
                    case 0:
                        switch (stS[iSetupPage].iSelectIndex)//-----------------------------------PAGE 1-----------------------------------
                        {
                            case 0:
                                {
                                    // The print height comes from the table for the current print
                                    // type. MS keeps the option position itself, and that position
                                    // is what the INI file stores.
                                    frm_Main.stSet.iPrintHeight = frm_Main.stPrintSize[frm_Main.stSet.iPrintType].iItemValue[index];
                                    frm_Main.stSet.MS = index;
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.MS.ToString());


                                    // While the device is online, the form-level MT and MS are set
                                    // to the new print type and size, and that pair's calibration
                                    // is read into Common.MCU.Cali[MT][MS]. The cut-depth cases
                                    // later use the same MT and MS.
                                    if (Common.MCU.bMCUOnline)
                                    {
                                        MT = frm_Main.stSet.iPrintType;
                                        MS = frm_Main.stSet.MS;
                                        Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);

                                        

                                        // The stored cut offsets are signed with 3 added for the
                                        // marker position, so an offset of -3 places the marker at
                                        // position 0 and an offset of 2 at position 5.
                                        Set_CutdepthMSG_Location(Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3, true);
                                        Set_CutdepthMSG_Location(Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3, false);

                                        // Page 1's full-cut item has only its sVal updated here.
                                        // Only label 4 is refreshed, because l_lbl_val holds the
                                        // labels of the page being shown, which is page 0.
                                        stS[0].stIT[4].sVal = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut).ToString();
                                        stS[1].stIT[7].sVal = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut).ToString();
                                        l_lbl_val[4].Text = stS[0].stIT[4].sVal;
                                    }
                                }
                                break;
                            case 2://Font_Height
                                // With all lines selected, options before
                                // iMAXFontHeightSelectedIndex are rejected.
                                // Set_selectitemEnableDisableColor computes that limit and draws
                                // those options white.
                                if ((iLineSelectedIndex == 0) && (index < iMAXFontHeightSelectedIndex))
                                { b_DisableClick = true; }
                                else
                                {
                                    // Button 0 applies the height to every line. CSFS is N_FONTS
                                    // minus the option position, so position 2 gives N_FONTS - 2.
                                    if (iLineSelectedIndex == 0)
                                    {
                                        for (i = 0; i < frm_Main.stSeg[seg].Line.Length; i++)
                                        {
                                            frm_Main.stSeg[seg].Line[i].iFontHeight = frm_Main.stFontHeight.iItemValue[index];
                                            frm_Main.stSeg[seg].Line[i].CSFS = Convert.ToUInt16(frm_Main.N_FONTS - index);
                                        }
                                    }
                                    else
                                    {
                                        // Before one line is changed, each line whose height is 0
                                        // is fixed to its calculated height, with the matching
                                        // CSFS. This keeps the other lines at their current size
                                        // once a height is set on one line.
                                        for (i = 0; i < frm_Main.stSeg[seg].Line.Length; i++)
                                            if (frm_Main.stSeg[seg].Line[i].iFontHeight == 0)
                                            {
                                                frm_Main.stSeg[seg].Line[i].iFontHeight = frm_Main.stSeg[seg].Line[i].iCalc_FontHeight;
                                                int iCSFS = frm_Main.N_FONTS - frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontHeight, frm_Main.stSeg[seg].Line[i].iFontHeight);
                                                // If the calculated height is not in the list, iCSFS
                                                // goes negative and 3 is used instead.
                                                frm_Main.stSeg[seg].Line[i].CSFS = Convert.ToByte(iCSFS < 0 ? 3 : iCSFS);
                                            }

                                        // iLineSelectedIndex is the line button number, so button
                                        // k edits Line[k - 1].
                                        frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].iFontHeight = frm_Main.stFontHeight.iItemValue[index];
                                        frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].CSFS = Convert.ToUInt16(frm_Main.N_FONTS - index);

                                    }
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].Line[0].CSFS.ToString());
                                }
                                break;
                            case 3://Font_Width
                                if (iLineSelectedIndex == 0)
                                { for (i = 0; i < frm_Main.stSeg[seg].Line.Length; i++) { frm_Main.stSeg[seg].Line[i].iFontWidth = frm_Main.stFontWidth.iItemValue[index]; } }
                                else
                                { frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].iFontWidth = frm_Main.stFontWidth.iItemValue[index]; }
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].Line[0].iFontWidth.ToString());
                                break;
                            case 4://切刀深度(半切)
                                // The option value minus 3 becomes a signed byte in the half-cut
                                // calibration for the current MT and MS, e.g. option value 5 gives
                                // 2 and value 0 gives -3. The whole calibration is then sent with
                                // Set_Set_Adjustment_Data, and the raw option value goes to the
                                // INI file.
                                Common.MCU.Cali[MT][MS].bHalf_Cut = Common.ConvertSignedInttoByte((Convert.ToSByte(frm_Main.stHCutdepth.iItemValue[index]) -3));
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stHCutdepth.iItemValue[index]);
                                Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                                Set_CutdepthMSG_Location(index, true);
                                break;
                            case 5://切刀半切方式
                                // The half-cut method table is chosen by the current print type,
                                // like the print size table in case 0.
                                frm_Main.stSet.iHCutMethod = frm_Main.stHCutMethod[frm_Main.stSet.iPrintType].iItemValue[index];
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.iHCutMethod.ToString());
                                break;
                            case 6:
                                if ((frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName == null) & (index == 4))
                                { b_DisableClick = true; }
                                else
                                {
                                    if (iLineSelectedIndex == 0)
                                    { for (i = 0; i < frm_Main.stSeg[seg].Line.Length; i++) { frm_Main.stSeg[seg].Line[i].iCharHSpace = frm_Main.stCharHSpace.iItemValue[index]; } }
                                    else
                                    { frm_Main.stSeg[seg].Line[iLineSelectedIndex - 1].iCharHSpace = frm_Main.stCharHSpace.iItemValue[index]; }
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].Line[0].iCharHSpace.ToString());
                                }
                                break;
                            case 7:
                                // The items from here to the end of this page are stored once per
                                // segment, so the line buttons do not affect them.
                                frm_Main.stSeg[seg].iCharVSpace = frm_Main.stCharVSpace.iItemValue[index];
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].iCharVSpace.ToString());
                                break;
                            case 8:
                                frm_Main.stSeg[seg].iCharHV = frm_Main.stCharHV.iItemValue[index];
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].iCharHV.ToString());
                                break;
                            case 9:
                                frm_Main.stSeg[seg].iBorder = frm_Main.stBorder.iItemValue[index];
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSeg[seg].iBorder.ToString());
                                break;

                        }
                        break;

                    case 1:
                        {
                            switch (stS[iSetupPage].iSelectIndex)//-----------------------------------PAGE 2-----------------------------------
                            {
                                // Selecting a ribbon type changes no data. Only the highlight and
                                // shown value below are updated.
                                case 0://RibonType
                                    break;
                                case 1://DuplMethod
                                    frm_Main.stSet.iDuplMethod = frm_Main.stDuplMethod.iItemValue[index];
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.iDuplMethod.ToString());
                                    break;
                                case 2://69Mode
                                    frm_Main.stSet.i69Mode = frm_Main.st69Mode.iItemValue[index];
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.i69Mode.ToString());
                                    break;
                                case 3://Density
                                    frm_Main.stSet.iDensity = frm_Main.stDensity.iItemValue[index];
                                    if (Common.MCU.bMCUOnline)
                                    {
                                        // The darkness offset is the option value minus 3 as a
                                        // signed byte, e.g. 3 gives 0 and 1 gives -2. It is sent
                                        // only while online, but the INI file is always written.
                                        stDevConfig.OffsetDarkness = Common.ConvertSignedInttoByte((frm_Main.stDensity.iItemValue[index] - 3));
                                        Common.Set_Set_Device_Configuration(stDevConfig);
                                    }
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.iDensity.ToString());
                                    break;
                                case 4://Alignment
                                    frm_Main.stSet.iAlign = frm_Main.stAlign.iItemValue[index];
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.iAlign.ToString());
                                    break;
                                case 7://切刀深度(全切)
                                    // Same steps as the half-cut case, using the full-cut
                                    // calibration field and the second marker.
                                    Common.MCU.Cali[MT][MS].bFull_Cut = Common.ConvertSignedInttoByte((Convert.ToSByte(frm_Main.stFCutdepth.iItemValue[index]) -3));
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stFCutdepth.iItemValue[index]);
                                    Common.Set_Set_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                                    Set_CutdepthMSG_Location(index, false );
                                    break;
                                case 8://低溫模式降速10%
                                    // The same option value is stored as the print speed setting
                                    // and, while online, as the device's EnableLowSpeed byte.
                                    frm_Main.stSet.iPrintSpeed = frm_Main.stLowTempMode.iItemValue[index];
                                    _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, frm_Main.stSet.iPrintSpeed.ToString());
                                    if (Common.MCU.bMCUOnline)
                                    {
                                        stDevConfig.EnableLowSpeed = Convert.ToByte(frm_Main.stLowTempMode.iItemValue[index]);
                                        Common.Set_Set_Device_Configuration(stDevConfig);
                                    }
                                    break;
                            }
                            break;
                        }
                    case 2://----------------------------------------System----------------------------------------
                        switch (stS[iSetupPage].iSelectIndex)
                        {
                            case 0://Language
                                // The same text key is looked up once before and once after
                                // Common.iLanguage is changed and saved. Both results are joined
                                // into one message.
                                sMsg = "ChangeLanguageNotify".Lang() + System.Environment.NewLine;
                                Common.iLanguage = frm_Main.stLanguage.iItemValue[index];
                                _INIFile.WriteIniFile("Setup", stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sINIFieldName, Common.iLanguage.ToString());
                                sMsg += "ChangeLanguageNotify".Lang();
                                MessageBox.Show(sMsg);
                                // When the working folder's short name is "Debug" or "Release",
                                // only a notice is shown. Otherwise the user is asked, and on Yes,
                                // Restart is called before Application.Exit.
                                if(Common.CheckPROGNewVer.sShortPathWorking=="Debug" || Common.CheckPROGNewVer.sShortPathWorking == "Release")
                                {
                                    MessageBox.Show("IDE Environment, 手動自行重新啟動");
                                }
                                else if (MessageBox.Show("立即重新啟動？", "Restart", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    Restart("");
                                    Application.Exit(); 
                                }
                                break;
                        }
                        break;
                }

                // Highlight changes apply only to SELECT items. The old option is un-highlighted
                // before iSelectedIndex is overwritten, because both calls take the option
                // position.
                if (stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iType==SetupItem.SELECT)
                {
                    if ((!b_DisableClick))
                    {
                        SetLabelSelectItemDeActive(stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex);
                        stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex = index;
                        // For CURRENT_QUICK items, "-----" is shown when the lines differ for this
                        // item, as judged by b_LineDataSame. Otherwise the text of the selected
                        // option is shown.
                        if (stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iEditLineType == SetupItem.CURRENT_QUICK)
                        {
                            if (b_LineDataSame(iSetupPage, stS[iSetupPage].iSelectIndex))
                                stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sVal = stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sItems[stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex];
                            else
                                stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sVal = "-----";
                        }
                        else
                        {
                            stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sVal = stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sItems[index];
                        }
                        l_lbl_val[stS[iSetupPage].iSelectIndex].Text = stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].sVal;
                        SetLabelSelectItemActive(stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Moves the half-cut or full-cut marker to x = 150 + 10 per option position at y = 15,
        /// e.g. position 3 gives x = 180.
        /// </summary>
        private void Set_CutdepthMSG_Location(int iIndex, bool bHalf)
        {
            if (bHalf)
                p_IMSG_1a.Location = Point_Calc(150 + (iIndex * 10), 15);
            else
                p_IMSG_2a.Location = Point_Calc(150 + (iIndex * 10), 15);
        }

        /// <summary>
        /// Handles a line button. Button 0 means all lines and button k means line k - 1. Nothing
        /// happens while b_L_Click_Disable is set. SetLineActive records the choice and recolours
        /// the buttons, then the selected option is reloaded from the chosen line's value for the
        /// current item.
        /// </summary>
        private void b_L_Click(int index)
        {
            if (!b_L_Click_Disable)
            {
                SetLineActive(index, iMax_LineBTN);
                
                // Button 0 means all lines, so iLine is clamped and line 0's values are shown.
                int iLine = index - 1;
                if (iLine < 0)
                    iLine = 0;

                // The old option is un-highlighted before iSelectedIndex is replaced below. A new
                // highlight is set at the end only when one applies.
                SetLabelSelectItemDeActive(stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex);
                switch (iSetupPage)
                {
                case 0:
                    switch (stS[iSetupPage].iSelectIndex)
                        {
                            case 2://Font Size
                                // When a single line is chosen, the last font-height option is
                                // hidden. If that line's height is 0, the option is found from its
                                // calculated height. For all lines, the last option is shown again
                                // and the disabled colours are rebuilt.
                                stS[iSetupPage].stIT[2].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontHeight, frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iFontHeight);
                                if (index > 0)
                                {
                                    l_lbl_selectitem[frm_Main.stFontHeight.iItemValue.Length - 1].Visible = false;
                                    
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iFontHeight == 0)
                                    { stS[iSetupPage].stIT[2].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontHeight, frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iCalc_FontHeight); }

                                }
                                else
                                {
                                    Set_selectitemEnableDisableColor();
                                    l_lbl_selectitem[frm_Main.stFontHeight.iItemValue.Length - 1].Visible = true;
                                }
                                break;
                            case 3://Font Width
                                stS[iSetupPage].stIT[3].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontWidth, frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iFontWidth);
                                break;
                            case 6://Char_H_Space
                                stS[iSetupPage].stIT[6].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stCharHSpace, frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iCharHSpace);
                                break;
                        }
                        break;
                        
                    case 1:
                        {
                            switch (stS[iSetupPage].iSelectIndex)
                            {
                                case 0://RibonType
                                    break;
                                case 5://Font_Name
                                    // Font name controls are loaded only when rb_Fonts[1] is
                                    // checked. b_FontsSetupUpdateEnable is off while the list and
                                    // check boxes are set from line data and on again afterwards.
                                    if (rb_Fonts[1].Checked)
                                    {
                                        b_FontsSetupUpdateEnable = false;
                                        if (index > 0)
                                        {
                                            lb_Fonts.SelectedIndex = iGetlb_FontsSelectedIndex(frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].sFontName);
                                            // A bold or italic value of 1 checks the box. Any
                                            // other value clears it.
                                            cb_Fonts[0].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iBold != 1) ? false : true;
                                            cb_Fonts[1].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[iLine].iItalic != 1) ? false : true;
                                        }
                                        else
                                        {
                                            // For all lines, the font is shown only when every
                                            // line agrees. Otherwise the list selection and both
                                            // check boxes are cleared.
                                            if (b_LineDataSame(iSetupPage, stS[iSetupPage].iSelectIndex))
                                            {
                                                lb_Fonts.SelectedIndex = iGetlb_FontsSelectedIndex(frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName);
                                                cb_Fonts[0].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iBold != 1) ? false : true;
                                                cb_Fonts[1].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iItalic != 1) ? false : true;
                                            }
                                            else
                                            {
                                                lb_Fonts.ClearSelected();
                                                cb_Fonts[0].Checked = false;
                                                cb_Fonts[1].Checked = false;
                                            }
                                        }
                                        b_FontsSetupUpdateEnable = true;
                                    }
                                    break;
                                case 7:
                                    break;
                            }
                            break;
                        }
                    case 2://----------------------------------------System----------------------------------------
                        switch (stS[iSetupPage].iSelectIndex)
                        {
                            case 0://Language
                                break;
                        }
                        break;
                }
                // With button 0, no option is highlighted unless all lines agree. With a single
                // line, its option is always highlighted.
                if ((index != 0) || (b_LineDataSame(iSetupPage, stS[iSetupPage].iSelectIndex)))
                { SetLabelSelectItemActive(stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iSelectedIndex); }
            }
        }

        private void Set_selectitemEnableDisableColor()
        {
            struct_Seg stSegbuff = frm_Main.stSeg[frm_Main.iCurrentSegPtr];

            stSegbuff.Line = new struct_SegLine[frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line.Length];

            for (int i = 0; i < stSegbuff.Line.Length; i++)
            {
                stSegbuff.Line[i] = frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i];
                stSegbuff.Line[i].iFontHeight = 0;
            }
            
            // An empty segment text is passed to the calculation as "-". The "x" assignment is
            // overwritten at once.
            if (stSegbuff.sText == "")
            {
                stSegbuff.sText = "x";
                stSegbuff.sText = "-";
            }
            
            frm_Main.bTestViolation_and_CalcLength(ref stSegbuff);
            iMAXFontHeightSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontHeight, stSegbuff.Line[0].iCalc_FontHeight);

            for (int i = 0; i < MAX_SELECT_ITEM; i++)
            {
                if ((stS[iSetupPage].iSelectIndex == 2) && (iLineSelectedIndex == 0) && (i < iMAXFontHeightSelectedIndex))
                    l_lbl_selectitem[i].ForeColor = Color.White;
                else
                    l_lbl_selectitem[i].ForeColor = Color.Black;
            }
        }

        /// <summary>
        /// Records the chosen line button, gives buttons 0..iMAX-1 active or normal colours, and
        /// rebuilds the option colours. The rebuild must come after iLineSelectedIndex is set,
        /// because the white options depend on it.
        /// </summary>
        private void SetLineActive(int index, int iMAX)
        {
            iLineSelectedIndex = index;

            for (int i = 0; i < iMAX; i++)
            {
                if (i == index)
                {
                    b_L[i].BackColor = CL_ActiveBack;
                    b_L[i].ForeColor = CL_ActiveFore;
                }
                else
                {
                    b_L[i].BackColor = CL_NormalBack;
                    b_L[i].ForeColor = CL_NormalFore;
                }
            }
            Set_selectitemEnableDisableColor();
        }

        private bool b_LineDataSame(int iPage, int iIndex)
        {
            bool bSame = true;
            int iMaxLine = frm_Main.stSeg[frm_Main.iCurrentSegPtr].iCalc_nLine;
            
            if (iMaxLine > 1)
            {
                switch (iPage)
                {
                    case 0:
                        switch (iIndex)
                        {
                           case 2:
                                for (int i = 1; i < iMaxLine; i++)
                                {
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].iFontHeight != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iFontHeight)
                                    {
                                        bSame = false;
                                        break;
                                    }
                                }
                                break;
                            case 3:
                                for (int i = 1; i < iMaxLine; i++)
                                {
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].iFontWidth != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iFontWidth)
                                    {
                                        bSame = false;
                                        break;
                                    }
                                }
                                break;
                            case 6:
                                for (int i = 1; i < iMaxLine; i++)
                                {
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].iCharHSpace != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iCharHSpace)
                                    {
                                        bSame = false;
                                        break;
                                    }
                                }
                                break;
                        }
                        break;
                    case 1:
                        switch (iIndex)
                        {
                            case 5://Font Name
                                for (int i = 1; i < iMaxLine; i++)
                                {
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].sFontName != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName)
                                    {
                                        bSame = false;
                                        break;
                                    }

                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].iBold != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iBold)
                                    {
                                        bSame = false;
                                        break;
                                    }

                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i].iItalic != frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iItalic)
                                    {
                                        bSame = false;
                                        break;
                                    }
                                }
                                break;
                        }
                        break;

                }
            }
            return bSame;
        }

        private void pic_Back_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void frm_Setup_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closing is cancelled unless bFormCloseDisable is true. The pending Leave handlers
            // below still run either way, so an edit still in a text box is applied before the
            // form goes away.
            e.Cancel = !bFormCloseDisable;

            if (bt_SegLength_LeaveNeedUpdate)
                t_SegLength_Leave(sender, e);

            if (bt_SegLength_Min_LeaveNeedUpdate)
                t_SegLength_Min_Leave(sender, e);
        }
        /// <summary>
        /// Highlights a setup item row with the large font and the main form's colours. Both labels
        /// move 13 units left of their inactive positions, 37 against 50 and 349 against 362. Rows
        /// are placed at iH_Offset_Left plus iH_Pitch per row.
        /// </summary>
        private void SetLabelActive(int index)//Enter press enable
        {
            l_lbl_item[index].Font = fFontLarge;
            l_lbl_item[index].ForeColor = frm_Main.cForceColor;
            l_lbl_item[index].BackColor = frm_Main.cBackColor;
            l_lbl_item[index].Location = Point_Calc(37, iH_Offset_Left + iH_Pitch * index);
            l_lbl_val[index].Font = l_lbl_item[index].Font;
            l_lbl_val[index].ForeColor = l_lbl_item[index].ForeColor;
            l_lbl_val[index].BackColor = frm_Main.cBackColor;
            l_lbl_val[index].Location = Point_Calc(349, iH_Offset_Left + iH_Pitch * index);
        }

        /// <summary>
        /// Restores a setup item row to its normal font, black text, transparent background and x
        /// positions 50 and 362. This is the reverse of SetLabelActive.
        /// </summary>
        private void SetLabelDeActive(int index)//Enter press disable
        {
            l_lbl_item[index].Font = fFontNormal;
            l_lbl_item[index].ForeColor = Color.Black;
            l_lbl_item[index].BackColor = Color.Transparent;
            l_lbl_item[index].Location = Point_Calc(50, iH_Offset_Left + iH_Pitch * index);
            l_lbl_val[index].Font = l_lbl_item[index].Font;
            l_lbl_val[index].ForeColor = l_lbl_item[index].ForeColor;
            l_lbl_val[index].BackColor = Color.Transparent;
            l_lbl_val[index].Location = Point_Calc(362, iH_Offset_Left + iH_Pitch * index);
        }

        /// <summary>
        /// Highlights option i in the list. It uses the large font, the main form's colours and x =
        /// 13 instead of 26, with rows iH_Pitch apart.
        /// </summary>
        private void SetLabelSelectItemActive(int i)
        {
            l_lbl_selectitem[i].Font = fFontLarge;
            l_lbl_selectitem[i].ForeColor = frm_Main.cForceColor;
            l_lbl_selectitem[i].BackColor = frm_Main.cBackColor;
            l_lbl_selectitem[i].Location = Point_Calc(13, iH_Pitch * i);
        }

        /// <summary>
        /// Restores option i to its normal font, black text, transparent background and x = 26. Its
        /// callers pass iSelectedIndex before changing it.
        /// </summary>
        private void SetLabelSelectItemDeActive(int i)
        {
            l_lbl_selectitem[i].Font = fFontNormal;
            l_lbl_selectitem[i].ForeColor = Color.Black;
            l_lbl_selectitem[i].BackColor = Color.Transparent;
            l_lbl_selectitem[i].Location = Point_Calc(26, iH_Pitch * i);
        }

        #region Events;
        private void b_Range_Click(object sender, EventArgs e)
        {
            frm_SetupRange frm_Range = new frm_SetupRange();

            // This form's size and location are stored in frm_Main's shared fields just before the
            // range form opens. The range form then opens modally with a manual start position, so
            // Windows does not choose where it appears.
            frm_Main.frm_Main_Size = this.Size;
            frm_Main.frm_Main_Location = this.Location;
            frm_Range.StartPosition = FormStartPosition.Manual;
            frm_Range.ShowDialog();
        }
        #endregion
    }
}
