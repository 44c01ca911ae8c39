/*
 * Fills the form's three setup pages (stS[0] to stS[2]) with one entry per option, then turns each
 * entry's chosen index into its display text. Each entry takes its label and choice list from a
 * descriptor on frm_Main, and its selection from the current segment, from the saved settings in
 * frm_Main.stSet or, when the controller is online, from calibration and device-config data. A
 * second pass over all pages must run after every entry is filled, because it reads sItems and
 * iSelectedIndex to build sVal and to set the segment-length and font controls. The font list box
 * is owner-drawn in each family's own face, and a lookup maps a font name to its list position.
 */
using ExtensionMethods;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        #region 初始化選項

        /// <summary>
        /// Fills every entry field first and only then runs the check pass at the end, so a new
        /// entry must be set up before that loop. Every entry in the first MAX_SETUP_PAGE pages
        /// needs a non-null sItems by then, even one not filled here, because the pass calls
        /// GetUpperBound on it.
        /// </summary>
        private void SetupDataBinding()
        {
            //排版設定
            stS[0].stIT[0].sName = frm_Main.stPrintSize[frm_Main.stSet.iPrintType].sName;
            // Settings keys begin with the print type, so each print type keeps its own value; for
            // example, iPrintType 2 gives the key "2_MS".
            stS[0].stIT[0].sINIFieldName = frm_Main.stSet.iPrintType + "_MS";
            // The choice list and the stored size index both come from the descriptor for the
            // current print type, so iSelectedIndex points into that type's own list.
            stS[0].stIT[0].iType = SetupItem.SELECT;
            stS[0].stIT[0].bNeedMCUOnLine = false;
            stS[0].stIT[0].iType0MSG = -1;
            stS[0].stIT[0].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[0].stIT[0].sItems = frm_Main.stPrintSize[frm_Main.stSet.iPrintType].sItemName;
            stS[0].stIT[0].iSelectedIndex = frm_Main.stSet.MS;

            stS[0].stIT[1].sName = frm_Main.stSegLength.sName;
            stS[0].stIT[1].sINIFieldName = frm_Main.stSet.iPrintType + "_iSegLength";
            stS[0].stIT[1].iType = SetupItem.NUMBER;
            stS[0].stIT[1].iEditLineType = SetupItem.CURRENT;
            // A NUMBER entry has no choices; the empty array has upper bound -1, so it never
            // raises the size check in the final loop.
            stS[0].stIT[1].sItems = new string[0];

            stS[0].stIT[2].sName = frm_Main.stFontHeight.sName;
            stS[0].stIT[2].sINIFieldName = frm_Main.stSet.iPrintType + "_CSFS";
            stS[0].stIT[2].iType = SetupItem.SELECT;
            stS[0].stIT[2].bNeedMCUOnLine = false;
            stS[0].stIT[2].iType0MSG = 0;
            stS[0].stIT[2].iEditLineType = SetupItem.CURRENT_QUICK;
            stS[0].stIT[2].sItems = frm_Main.stFontHeight.sItemName;
            stS[0].stIT[2].iSelectedIndex = (Convert.ToUInt16(frm_Main.N_FONTS - frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].CSFS));

            stS[0].stIT[3].sName = frm_Main.stFontWidth.sName;
            stS[0].stIT[3].sINIFieldName = frm_Main.stSet.iPrintType + "_FontWidth";
            stS[0].stIT[3].iType = SetupItem.SELECT;
            stS[0].stIT[3].bNeedMCUOnLine = false;
            stS[0].stIT[3].iType0MSG = -1;
            stS[0].stIT[3].iEditLineType = SetupItem.CURRENT_QUICK;
            stS[0].stIT[3].sItems = frm_Main.stFontWidth.sItemName;
            stS[0].stIT[3].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stFontWidth, frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iFontWidth);

            stS[0].stIT[4].sName = frm_Main.stHCutdepth.sName;
            stS[0].stIT[4].sINIFieldName = frm_Main.stSet.iPrintType + "_HCutdepth";
            stS[0].stIT[4].iType = SetupItem.SELECT_SPL;
            stS[0].stIT[4].bNeedMCUOnLine = true;
            // This item's message id comes from the eSingleMSG enum; items that set iType0MSG to
            // -1 carry no such id.
            stS[0].stIT[4].iType0MSG = (int)frm_Main.eSingleMSG.msgCUTLINE_DEPTH;
            stS[0].stIT[4].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[0].stIT[4].sItems = frm_Main.stHCutdepth.sItemName;
            // sItems初始化在 frm_Main之中，因為frm_Setup在frm_Main初始化前會執行
            if (Common.MCU.bMCUOnline)
            {
                // MT and MS are form fields and are set again before the full-cut read further
                // down, so both reads use the current print type and size.
                MT = frm_Main.stSet.iPrintType;
                MS = frm_Main.stSet.MS;
                // The calibration entry for this type and size is passed to
                // Common.Get_Read_Adjustment_Data before bHalf_Cut is read from it.
                Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                // The signed byte is shifted by 3 to give a list index, and the same number
                // unshifted becomes sVal; for example, a stored -2 gives index 1 and text "-2". No
                // bounds are applied here, unlike the density value.
                stS[0].stIT[4].iSelectedIndex = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut) + 3;
                stS[0].stIT[4].sVal = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bHalf_Cut).ToString();
            }
            else
            {
                // Offline, index 3 paired with sVal "0" is the entry for a zero offset, which
                // matches the +3 shift used online.
                stS[0].stIT[4].iSelectedIndex = 3;
                stS[0].stIT[4].sVal = "0";
            }

            // Both the label and the choices come from the print-type-specific half-cut-method
            // descriptor, like the size entry above.
            stS[0].stIT[5].sName = frm_Main.stHCutMethod[frm_Main.stSet.iPrintType].sName;
            stS[0].stIT[5].sINIFieldName = frm_Main.stSet.iPrintType + "_HCutMethod";
            stS[0].stIT[5].iType = SetupItem.SELECT;
            stS[0].stIT[5].bNeedMCUOnLine = false;
            stS[0].stIT[5].iType0MSG = -1;
            stS[0].stIT[5].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[0].stIT[5].sItems = frm_Main.stHCutMethod[frm_Main.stSet.iPrintType].sItemName;

            stS[0].stIT[5].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stHCutMethod[frm_Main.stSet.iPrintType], frm_Main.stSet.iHCutMethod);//避免值直接超過MAX用至 MIN/Max 而被限制

            stS[0].stIT[6].sName = frm_Main.stCharHSpace.sName;
            stS[0].stIT[6].sINIFieldName = frm_Main.stSet.iPrintType + "_CharHSpace";
            stS[0].stIT[6].iType = SetupItem.SELECT;
            stS[0].stIT[6].bNeedMCUOnLine = false;
            stS[0].stIT[6].iType0MSG = -1;
            stS[0].stIT[6].iEditLineType = SetupItem.CURRENT_QUICK;
            stS[0].stIT[6].sItems = frm_Main.stCharHSpace.sItemName;
            stS[0].stIT[6].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stCharHSpace,
                                            frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iCharHSpace);

            stS[0].stIT[7].sName = frm_Main.stCharVSpace.sName;
            stS[0].stIT[7].sINIFieldName = frm_Main.stSet.iPrintType + "_CharVSpace";
            stS[0].stIT[7].iType = SetupItem.SELECT;
            stS[0].stIT[7].bNeedMCUOnLine = false;
            stS[0].stIT[7].iType0MSG = -1;
            stS[0].stIT[7].iEditLineType = SetupItem.CURRENT;
            stS[0].stIT[7].sItems = frm_Main.stCharVSpace.sItemName;
            stS[0].stIT[7].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stCharVSpace,
                                            frm_Main.stSeg[frm_Main.iCurrentSegPtr].iCharVSpace);

            stS[0].stIT[8].sName = frm_Main.stCharHV.sName;
            stS[0].stIT[8].sINIFieldName = frm_Main.stSet.iPrintType + "_CharHV";
            stS[0].stIT[8].iType = SetupItem.SELECT;
            stS[0].stIT[8].bNeedMCUOnLine = false;
            stS[0].stIT[8].iType0MSG = -1;
            stS[0].stIT[8].iEditLineType = SetupItem.CURRENT;
            stS[0].stIT[8].sItems = frm_Main.stCharHV.sItemName;
            stS[0].stIT[8].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stCharHV,
                                            frm_Main.stSeg[frm_Main.iCurrentSegPtr].iCharHV);

            stS[0].stIT[9].sName = frm_Main.stBorder.sName;
            stS[0].stIT[9].sINIFieldName = frm_Main.stSet.iPrintType + "_Border";
            stS[0].stIT[9].iType = SetupItem.SELECT;
            stS[0].stIT[9].bNeedMCUOnLine = false;
            stS[0].stIT[9].iType0MSG = -1;
            stS[0].stIT[9].iEditLineType = SetupItem.CURRENT;
            stS[0].stIT[9].sItems = frm_Main.stBorder.sItemName;
            stS[0].stIT[9].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stBorder,
                                            frm_Main.stSeg[frm_Main.iCurrentSegPtr].iBorder);
            //第2頁

            stS[1].stIT[0].sName = frm_Main.stPrintPosition.sName;
            stS[1].stIT[0].sINIFieldName = frm_Main.stSet.iPrintType + "_PrintPosition";
            // PRINTPOSITION, SAVE_LOAD, STST_LABEL and TUBE_ALIAS entries fall to the default case
            // of the final switch, so any sVal they carry is not set by this method.
            stS[1].stIT[0].iType = SetupItem.PRINTPOSITION;
            stS[1].stIT[0].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[0].iType0MSG = -1;
            stS[1].stIT[0].sItems = new string[0];
            stS[1].stIT[0].iSelectedIndex = 0;

            stS[1].stIT[1].sName = frm_Main.stDuplMethod.sName;
            stS[1].stIT[1].sINIFieldName = frm_Main.stSet.iPrintType + "_DuplMethod";
            stS[1].stIT[1].iType = SetupItem.SELECT;
            stS[1].stIT[1].bNeedMCUOnLine = false;
            stS[1].stIT[1].iType0MSG = -1;
            stS[1].stIT[1].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[1].sItems = frm_Main.stDuplMethod.sItemName;
            stS[1].stIT[1].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stDuplMethod,
                                            frm_Main.stSet.iDuplMethod);

            stS[1].stIT[2].sName = frm_Main.st69Mode.sName;
            stS[1].stIT[2].sINIFieldName = frm_Main.stSet.iPrintType + "_69Mode";
            stS[1].stIT[2].iType = SetupItem.SELECT;
            stS[1].stIT[2].bNeedMCUOnLine = false;
            stS[1].stIT[2].iType0MSG = -1;
            stS[1].stIT[2].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[2].sItems = frm_Main.st69Mode.sItemName;
            stS[1].stIT[2].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.st69Mode, frm_Main.stSet.i69Mode);

            stS[1].stIT[3].sName = frm_Main.stDensity.sName;
            stS[1].stIT[3].sINIFieldName = frm_Main.stSet.iPrintType + "_Density";
            stS[1].stIT[3].iType = SetupItem.SELECT;//要做調整會指向MCU
            stS[1].stIT[3].bNeedMCUOnLine = true;//要做調整會指向MCU
            stS[1].stIT[3].iType0MSG = -1;
            stS[1].stIT[3].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[3].sItems = frm_Main.stDensity.sItemName;
            if (Common.MCU.bMCUOnline)
            {
                // The device's darkness offset is shifted by 3 and clamped to 0..6; for example,
                // an offset of -5 gives 0 and an offset of 4 gives 6.
                int iTmp = Common.ConvertSignedBytetoInt16(stDevConfig.OffsetDarkness) + 3;
                if (iTmp < 0) { iTmp = 0; }
                if (iTmp > 6) { iTmp = 6; }
                stS[1].stIT[3].iSelectedIndex = iTmp;
            }
            else
            {
                // Offline, the selection is looked up as the descriptor position for value 3.
                stS[1].stIT[3].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stDensity, 3);
            }

            stS[1].stIT[4].sName = frm_Main.stAlign.sName;
            stS[1].stIT[4].sINIFieldName = frm_Main.stSet.iPrintType + "_Align";
            stS[1].stIT[4].iType = SetupItem.SELECT;
            stS[1].stIT[4].bNeedMCUOnLine = false;
            stS[1].stIT[4].iType0MSG = -1;
            stS[1].stIT[4].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[4].sItems = frm_Main.stAlign.sItemName;
            stS[1].stIT[4].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stAlign, frm_Main.stSet.iAlign);

            stS[1].stIT[5].sName = frm_Main.stFontName.sName;
            // No settings key is set for the font entry; its value is shown through the font radio
            // buttons, list and check boxes set in the final pass.
            stS[1].stIT[5].iType = SetupItem.FONTINFO;
            stS[1].stIT[5].bNeedMCUOnLine = false;
            stS[1].stIT[5].iType0MSG = -1;
            stS[1].stIT[5].iEditLineType = SetupItem.CURRENT_QUICK;
            stS[1].stIT[5].sItems = new string[0];

            stS[1].stIT[6].sName = frm_Main.stEnglishFont.sName;
            stS[1].stIT[6].sINIFieldName = frm_Main.stSet.iPrintType + "_EnglishFont";
            stS[1].stIT[6].iType = SetupItem.SELECT;
            stS[1].stIT[6].bNeedMCUOnLine = false;
            stS[1].stIT[6].iType0MSG = -1;
            stS[1].stIT[6].iEditLineType = SetupItem.CURRENT_QUICK;
            stS[1].stIT[6].sItems = new string[0];
            stS[1].stIT[6].sItems = frm_Main.stEnglishFont.sItemName;
            // The English-font selection always starts at the first choice; it is not read from
            // the segment or from settings.
            stS[1].stIT[6].iSelectedIndex = 0;

            stS[1].stIT[7].sName = frm_Main.stFCutdepth.sName;
            stS[1].stIT[7].sINIFieldName = frm_Main.stSet.iPrintType + "_FCutdepth";
            // This full-cut entry follows the same online/offline pattern as the half-cut entry,
            // with its own SELECT_SPL2 type and message id.
            stS[1].stIT[7].iType = SetupItem.SELECT_SPL2;
            stS[1].stIT[7].bNeedMCUOnLine = true;
            stS[1].stIT[7].iType0MSG = (int)frm_Main.eSingleMSG.msgSTRIP_DEPTH;
            stS[1].stIT[7].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[7].sItems = frm_Main.stFCutdepth.sItemName;
            if (Common.MCU.bMCUOnline)
            {
                MT = frm_Main.stSet.iPrintType;
                MS = frm_Main.stSet.MS;
                Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                // The same +3 shift applies: a stored full-cut byte of 1 gives index 4 and text
                // "1".
                stS[1].stIT[7].iSelectedIndex = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut) + 3;
                stS[1].stIT[7].sVal = Common.ConvertSignedBytetoInt16(Common.MCU.Cali[MT][MS].bFull_Cut).ToString();
            }
            else
            {
                stS[1].stIT[7].iSelectedIndex = 3;
                stS[1].stIT[7].sVal = "0";
            }

            stS[1].stIT[8].sName = frm_Main.stLowTempMode.sName;
            stS[1].stIT[8].sINIFieldName = frm_Main.stSet.iPrintType + "_LowTempMode";
            stS[1].stIT[8].iType = SetupItem.SELECT;
            stS[1].stIT[8].bNeedMCUOnLine = true;
            stS[1].stIT[8].iType0MSG = -1;
            stS[1].stIT[8].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[8].sItems = frm_Main.stLowTempMode.sItemName;
            // The device's EnableLowSpeed value is used directly as the list index, so it has to
            // fall within the low-temperature mode choices.
            stS[1].stIT[8].iSelectedIndex = stDevConfig.EnableLowSpeed;

            stS[1].stIT[9].sName = frm_Main.stRecovery.sName;
            stS[1].stIT[9].iType = SetupItem.SAVE_LOAD;
            stS[1].stIT[9].iType0MSG = -1;
            stS[1].stIT[9].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[1].stIT[9].sItems = new string[0];

            //其他設定
            stS[2].stIT[0].sName = frm_Main.stLanguage.sName;
            // The language key has no print-type prefix, so one language setting is shared by all
            // print types.
            stS[2].stIT[0].sINIFieldName = "Language";
            stS[2].stIT[0].iType = SetupItem.SELECT;
            stS[2].stIT[0].bNeedMCUOnLine = false;
            stS[2].stIT[0].iType0MSG = -1;
            stS[2].stIT[0].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[2].stIT[0].sItems = frm_Main.stLanguage.sItemName;
            stS[2].stIT[0].iSelectedIndex = frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stLanguage, Common.iLanguage);

            stS[2].stIT[1].sName = frm_Main.stFirmWareUpdate.sName;
            stS[2].stIT[1].iType = SetupItem.PROGRAM_UPD;
            stS[2].stIT[1].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[2].stIT[1].sItems = new string[0];

            // 目前機軟體版字串長度為 xxx/xx.xx，一定要低於 Max Length
            stS[2].stIT[2].sName = frm_Main.stTubePrinterInfo.sName;
            // This entry has no choice list; only its label and the online requirement are set
            // here.
            stS[2].stIT[2].iType = SetupItem.STST_LABEL;
            stS[2].stIT[2].bNeedMCUOnLine = true;
            stS[2].stIT[2].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[2].stIT[2].sItems = new string[0];

            stS[2].stIT[3].sName = frm_Main.stTubePrinterAlias.sName;
            stS[2].stIT[3].iType = SetupItem.TUBE_ALIAS;
            stS[2].stIT[3].bNeedMCUOnLine = true;
            stS[2].stIT[3].iEditLineType = SetupItem.CURRENT_INDIV;
            stS[2].stIT[3].sItems = new string[0];

            //檢查確認
            int iTestOK = 0;
            // iTestOK keeps the largest sItems upper bound found on any page so far; it is not
            // reset between pages.
            for (int i = 0; i < MAX_SETUP_PAGE; i++)
            {
                for (int j = 0; j < stS[i].stIT.Length; j++)
                {
                    // GetUpperBound(0) is the last valid index, which is one less than the number
                    // of choices, and it is -1 for an empty array.
                    if (iTestOK < stS[i].stIT[j].sItems.GetUpperBound(0))
                    {
                        iTestOK = stS[i].stIT[j].sItems.GetUpperBound(0);
                    }
                    switch (stS[i].stIT[j].iType)
                    {
                        case SetupItem.SELECT://0
                            {
                                // Quick-edit entries show "-----" when b_LineDataSame(i, j)
                                // reports false; other SELECT entries always show the chosen item,
                                // so their iSelectedIndex must lie inside sItems.
                                if (stS[i].stIT[j].iEditLineType == SetupItem.CURRENT_QUICK)
                                {
                                    if (b_LineDataSame(i, j))
                                    {
                                        stS[i].stIT[j].sVal = stS[i].stIT[j].sItems[stS[i].stIT[j].iSelectedIndex];
                                    }
                                    else
                                    {
                                        stS[i].stIT[j].sVal = "-----";
                                    }
                                }
                                else
                                {
                                    stS[i].stIT[j].sVal = stS[i].stIT[j].sItems[stS[i].stIT[j].iSelectedIndex];
                                }
                                break;
                            }
                        case SetupItem.NUMBER://1
                            {
                                // A segment length of 0 means automatic length: the text shows the
                                // automatic label with the minimum in brackets, and the
                                // minimum-length controls appear.
                                if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength == 0)
                                {
                                    t_SegLength.Text = "SegmentLength_Auto".Lang();
                                    stS[i].stIT[j].sVal = t_SegLength.Text + "(" + (frm_Main.stSet.iSegLength_Min / 10.0f).ToString("##0.0") + ")";
                                    l_SegLength_Min.Visible = true;
                                    t_SegLength_Min.Visible = true;
                                    l_SegLengthmm_Min.Visible = true;
                                }
                                else
                                {
                                    // Lengths are stored in tenths of a millimetre: an iSegLength
                                    // of 125 shows as "12.5" and sVal "12.5mm".
                                    t_SegLength.Text = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].iSegLength / 10.0f).ToString("##0.0");
                                    stS[i].stIT[j].sVal = t_SegLength.Text + "mm";
                                    l_SegLength_Min.Visible = false;
                                    t_SegLength_Min.Visible = false;
                                    l_SegLengthmm_Min.Visible = false;
                                }
                                // The minimum box is refilled in both branches, so it stays
                                // current even while hidden; for example, an iSegLength_Min of 80
                                // shows as "8.0".
                                t_SegLength_Min.Text = (frm_Main.stSet.iSegLength_Min / 10.0f).ToString("##0.0");
                                break;
                            }
                        case SetupItem.INFO://2
                            {
                                break;
                            }
                        case SetupItem.PROGRAM_UPD://3
                            {
                                if (Common.MCU.bMCUOnline)
                                {
                                    // Version strings are compared as text; at "00.23" or later,
                                    // the BMP version is added, split after its first two
                                    // characters, so "0105" becomes "01.05". Substring(0, 2)
                                    // throws if sBMP_Version is shorter than two characters.
                                    if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
                                    {
                                        stS[i].stIT[j].sVal = "V" + Common.MCU.sFirmwareVer + "/" + Common.MCU.sBMP_Version.Substring(0, 2) + "." + Common.MCU.sBMP_Version.Substring(2);
                                    }
                                    else
                                    {
                                        stS[i].stIT[j].sVal = "V" + Common.MCU.sFirmwareVer;
                                    }
                                }
                                else
                                {
                                    // Offline, the version entry shows the localized offline text
                                    // from the "lbl_Offline" key.
                                    stS[i].stIT[j].sVal = "lbl_Offline".Lang();
                                }
                                break;
                            }
                        //當是font時 不一定會call下去底下實做 因為前方的多選方塊只是像開關觸發設定完 底下跟著會做處理
                        //下方其實只是歸零的作用 以及字型名稱的處理 而非任何的程式控制
                        case SetupItem.FONTINFO://5
                            {
                                b_FontsSetupUpdateEnable = false;
                                if (b_LineDataSame(i, j))
                                {
                                    if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName == null)
                                    {
                                        stS[i].stIT[j].sVal = "線號機字型";
                                        rb_Fonts[0].Checked = true;
                                    }
                                    else
                                    {
                                        stS[i].stIT[j].sVal = frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName;
                                        rb_Fonts[1].Checked = true;
                                        lb_Fonts.SelectedIndex = iGetlb_FontsSelectedIndex(frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName);
                                        cb_Fonts[0].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iBold == 1);
                                        cb_Fonts[1].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iItalic == 1);
                                        cb_Fonts[2].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].iInverse == 1);
                                    }
                                }
                                else
                                {
                                    // This check shows a message box for each line of the segment
                                    // whose font name is null.
                                    for (int k = 0; k < frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line.Length; k++)
                                    {
                                        if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[k].sFontName == null)
                                        {
                                            System.Windows.Forms.MessageBox.Show("(for Check Only)行字體不同，不應有 null & FontName 同時存在");
                                        }
                                    }
                                    stS[i].stIT[j].sVal = "-----";
                                    rb_Fonts[1].Checked = true;
                                    iLineSelectedIndex = 1;
                                    lb_Fonts.SelectedIndex = iGetlb_FontsSelectedIndex(frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].sFontName);
                                    cb_Fonts[0].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iBold == 1);
                                    cb_Fonts[1].Checked = (frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0].iItalic == 1);
                                }
                                b_FontsSetupUpdateEnable = true;

                                break;
                            }
                        default:
                            {
                                break;
                            }
                    }
                }
                // The check runs once per page, after that page's entries, and compares the
                // largest count found so far with MAX_SELECT_ITEM.
                if ((iTestOK + 1) > MAX_SELECT_ITEM)
                {
                    MessageBox.Show("Intermal Error: MAX_SELECT_ITEM 不夠大，要" + iTestOK + "才夠");
                }
            }
        }
        #endregion 初始化選項
        /// <summary>
        /// Draws each font list entry in its own family at 16 points over the item bounds, with the
        /// standard background and focus rectangle.
        /// </summary>
        private void lb_Fonts_DrawItem(object sender, DrawItemEventArgs e)
        {
            // A fixed black brush is used, so selected entries keep black text.
            Brush myBrush = Brushes.Black;
            e.DrawBackground();
            // The FontFamily and Font created here are disposed once the entry is drawn.
            FontFamily myfontfamily = new FontFamily(lb_Fonts.Items[e.Index].ToString());
            Font myfont = null;
            // Building a Regular Font from a family that lacks Regular style throws
            // ArgumentException, so such families are drawn with the name of fFontNormal's font
            // instead.
            if (myfontfamily.IsStyleAvailable(FontStyle.Regular))
            {
                myfont = new Font(lb_Fonts.Items[e.Index].ToString(), 16);
            }
            else
            {
                myfont = new Font(fFontNormal.Name, 16);
            }
            e.Graphics.DrawString(lb_Fonts.Items[e.Index].ToString(), myfont, myBrush, e.Bounds, StringFormat.GenericDefault);
            myfont.Dispose();
            myfontfamily.Dispose();
            e.DrawFocusRectangle();
        }

        //取得某字型在 ListBox 的 Index
        private int iGetlb_FontsSelectedIndex(string sFName)
        {
            // Scans linearly and stops at the first entry whose text equals sFName exactly,
            // including case. A null or unknown name finishes the loop without a match.
            int i = 0;
            for (; i < lb_Fonts.Items.Count; i++)
            {
                if (lb_Fonts.Items[i].ToString() == sFName)
                {
                    break;
                }
            }
            // Running off the end returns -1, and assigning -1 to SelectedIndex clears the list
            // selection.
            if (i == lb_Fonts.Items.Count)
            {
                i = -1;
            }
            return i;
        }

        /// <summary>
        /// 此 SelectedIndexChanged 也會被自動呼叫
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lb_Fonts_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every selection change, including the ones made by SetupDataBinding and by the
            // lookup result above, is passed on to Update_Fonts.
            Update_Fonts();
        }
    }
}
