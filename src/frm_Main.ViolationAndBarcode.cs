/*
 * Checks whether each print segment fits its space and works out its pixel and printed lengths,
 * chooses a font height automatically when none is set, and builds the segment bitmaps for QR
 * codes, 1D barcodes with a caption under the bars, and plain text. bTestViolation_and_CalcLength
 * handles text segments and hands 1D barcode text to its barcode variant; both write their results
 * back into the segment passed by ref. GenBarCode1D_RUN sizes the barcode from the
 * iCalc_ActualPrintLength_pixel those checks leave behind, so a segment must be measured before
 * its barcode bitmap is built. Two status-label click handlers open the core serial dialog and the
 * protocol test dialog.
 */
using System;
using System.Windows.Forms;


namespace BriroNix
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// Lays out a text segment, returning true when it does not fit the segment length or print
        /// height. When Line[0].iFontHeight is 0 it finds a font height by calling itself on a
        /// copy. Otherwise it walks the text character by character, adding widths and line
        /// heights, stops once either limit is passed, then adds the border extras. The
        /// printed-length totals at the end are set on every path, violation or not.
        /// </summary>
        public static bool bTestViolation_and_CalcLength(ref struct_Seg OneSeg)
        {
            // The loop below reads sTextAttrib at the same index as sText, so the attribute string
            // is cut or padded with "-" to match.
            if (OneSeg.sText.Length != OneSeg.sTextAttrib.Length)
            {
                Log.WriteFtp("Internal Error P0805, sText.Length != sTextAttrib.Length");
                if (OneSeg.sTextAttrib.Length > OneSeg.sText.Length)
                    OneSeg.sTextAttrib = OneSeg.sTextAttrib.Substring(0, OneSeg.sText.Length);
                else
                    while (OneSeg.sTextAttrib.Length < OneSeg.sText.Length)
                        OneSeg.sTextAttrib = OneSeg.sTextAttrib + "-";
            }

            if (frm_Print.bBarCode1D(OneSeg.sText))
                return bTestViolation_and_CalcLength_BarCode1D(ref OneSeg);

            // iH_Ex is the extra height a border adds: none for 0, one gap plus frame width for 1,
            // and twice that for any other border value.
            switch (OneSeg.iBorder)
            {
                case 0:
                    OneSeg.iH_Ex = 0;
                    break;

                case 1:
                    OneSeg.iH_Ex = System.Convert.ToUInt16(iFrame_GapY + iFrame_Width);
                    break;

                default:
                    OneSeg.iH_Ex = System.Convert.ToUInt16(2 * (iFrame_GapY + iFrame_Width));
                    break;
            }

            // A segment length of 0 means automatic, and iSEGLENGTH_MAX is used as the width
            // limit.
            ushort ushort_SEGLENGTH = (OneSeg.iSegLength == 0) ? iSEGLENGTH_MAX : OneSeg.iSegLength;

            // Converts tenths of a millimetre to pixels (an inch is 254 tenths) and removes both
            // side margins; e.g. 500 at 300 DPI gives 150000/254 = 590 pixels, minus 2 margins.
            int iWidth_max = (ushort_SEGLENGTH * Common.iDPI / 254) - iMARGIN_PIXEL_LR * 2;
            int iHeight_max = stSet.iPrintHeight - iMARGIN_PIXEL_TB * 2;

            // With iCharHV 2 the text runs across the print height, so the two limits trade
            // places; below, iHeight_max then holds the segment-length limit.
            if (OneSeg.iCharHV == 2)
                Swap<int>(ref iWidth_max, ref iHeight_max);

            OneSeg.iCalc_nLineMAX = iCalc_nLineMAX(OneSeg);


            // A zero font height on the first line selects automatic sizing.
            if (OneSeg.Line[0].iFontHeight == 0)
            {
                // 安排字體

                // 先跑一個測試軌道
                struct_Seg TestSeg = OneSeg;
                // Copying the struct copies only the Line array reference, so a fresh array keeps
                // the trial font heights from being written into OneSeg.Line.
                TestSeg.Line = new struct_SegLine[OneSeg.Line.Length];
                for (int nL = 0; nL < TestSeg.Line.Length; nL++)
                    TestSeg.Line[nL] = OneSeg.Line[nL];
                var nFonthStart = OneSeg.Line[0].sFontName == null ? STARTTESTINDEX : 0;

                int nFonth;
                // Tries table entries in order and stops at the first that fits; the loop never
                // tests the final entry, and reaching it means nothing fitted.
                for (nFonth = nFonthStart; nFonth < stFontHeight.iItemValue.Length - 1; nFonth++)
                {
                    for (int nL = 0; nL < TestSeg.Line.Length; nL++)
                        TestSeg.Line[nL].iFontHeight = stFontHeight.iItemValue[nFonth];

                    // The recursive call takes the fixed-font branch because every line now has a
                    // nonzero height.
                    bool bViolation = bTestViolation_and_CalcLength(ref TestSeg);

                    if (bViolation == false)
                        break;
                }
                // nFonth equals the last index only when no entry fitted.
                if (nFonth == stFontHeight.iItemValue.Length - 1)
                    OneSeg.bViolation = true;
                else
                {
                    OneSeg.bViolation = false;
                    for (int nL = 0; nL < TestSeg.Line.Length; nL++)
                        OneSeg.Line[nL].iFontHeight = TestSeg.Line[0].iFontHeight;
                    // Re-runs the layout on OneSeg itself so its calculated heights and lengths
                    // reflect the chosen size.
                    bTestViolation_and_CalcLength(ref OneSeg);
                }
                // 還原
                for (int nL = 0; nL < TestSeg.Line.Length; nL++)
                    OneSeg.Line[nL].iFontHeight = 0;
            }
            else
            {
                // 依指定的字體安排
                for (int i = 0; i < OneSeg.Line.Length; i++)
                    OneSeg.Line[i].iCalc_FontHeight = OneSeg.Line[i].iFontHeight;

                // Resetting iFontHeight to 0 afterwards keeps the segment in automatic mode while
                // iCalc_FontHeight keeps the size actually used.
                int nThisCharHSpace;
                // Starting at minus one spacing means n characters add only n-1 gaps: 3 characters
                // 20 wide with spacing 2 give -2 + 3*22 = 64.
                int nThisLineLength = -OneSeg.Line[0].iCharHSpace;
                // Height starts with the first line plus the border extra; in vertical mode the
                // border extra goes onto the length instead.
                int iCalc_ActualPrintHeight_pixel = OneSeg.Line[0].iFontHeight;
                if (OneSeg.iCharHV != 2)
                    iCalc_ActualPrintHeight_pixel += OneSeg.iH_Ex;

                int nLINEINDEX = 0;
                // sTextAttrib 不足補 -
                if (OneSeg.sText.Length > OneSeg.sTextAttrib.Length)
                {
                    int nNoOfAdd = OneSeg.sText.Length - OneSeg.sTextAttrib.Length;
                    for (int i = 0; i < nNoOfAdd; i++)
                        OneSeg.sTextAttrib = OneSeg.sTextAttrib + "-";
                }

                if (OneSeg.iCharHV == 2)
                    nThisLineLength += OneSeg.iH_Ex;

                int nCharIndex;
                // Breaking out early leaves nCharIndex below the text length, which marks a
                // violation afterwards.
                for (nCharIndex = 0; nCharIndex < OneSeg.sText.Length; nCharIndex++)
                {
                    switch (OneSeg.sText.Substring(nCharIndex, 1))
                    {
                        // A newline closes the current line and adds the next line's height; Line
                        // must hold at least one entry per newline plus one, or indexing fails.
                        case "\n":
                            OneSeg.Line[nLINEINDEX].iCalc_LineLength_pixel = System.Convert.ToUInt16((nThisLineLength < 0) ? 0 : nThisLineLength);
                            nLINEINDEX++;

                            // In mode 1 the next line's height is scaled by its iFontWidth: 0
                            // gives 0.75, 1 gives 1.0, 2 gives 1.5; any other value adds nothing.
                            if (OneSeg.iCharHV == 1)
                            {
                                if (OneSeg.Line[nLINEINDEX].iFontWidth == 0)
                                    iCalc_ActualPrintHeight_pixel += System.Convert.ToInt32(OneSeg.Line[nLINEINDEX].iFontHeight * 0.75F + OneSeg.iCharVSpace);
                                else if (OneSeg.Line[nLINEINDEX].iFontWidth == 1)
                                    iCalc_ActualPrintHeight_pixel += (OneSeg.Line[nLINEINDEX].iFontHeight + OneSeg.iCharVSpace);
                                else if (OneSeg.Line[nLINEINDEX].iFontWidth == 2)
                                    iCalc_ActualPrintHeight_pixel += System.Convert.ToInt32(OneSeg.Line[nLINEINDEX].iFontHeight * 1.5F + OneSeg.iCharVSpace);
                            }
                            else
                                iCalc_ActualPrintHeight_pixel += (OneSeg.Line[nLINEINDEX].iFontHeight + OneSeg.iCharVSpace);

                            // The new line starts again at minus one spacing, using that line's
                            // own spacing.
                            nThisLineLength = -OneSeg.Line[nLINEINDEX].iCharHSpace;
                            break;

                        case "\r":
                            break;

                        default:
                            // 找出 CharWidth
                            int FontH;
                            int FontW;
                            // Characters marked U or D use a sub-font looked up through
                            // iSubFont_Number; all others use the line's font and the matching
                            // width from iItemValue2.
                            if (OneSeg.sTextAttrib.Substring(nCharIndex, 1) != "U" && OneSeg.sTextAttrib.Substring(nCharIndex, 1) != "D")
                            {
                                FontH = OneSeg.Line[nLINEINDEX].iFontHeight;
                                FontW = stFontHeight.iItemValue2[iGetstSetupItemSelectedIndex(stFontHeight, System.Convert.ToUInt16(FontH))];
                            }
                            else
                            {
                                int nIndex = iGetstSetupItemSelectedIndex(stFontHeight, System.Convert.ToUInt16(OneSeg.Line[nLINEINDEX].iFontHeight));
                                int nSubFontIndex = iSubFont_Number[N_FONTS - nIndex];

                                FontH = stFontHeight.iItemValue[N_FONTS - nSubFontIndex];
                                FontW = stFontHeight.iItemValue2[N_FONTS - nSubFontIndex];
                            }

                            // An N-marked character reserves room for iCalc_ContMAXDigit digits
                            // plus the gaps between them: width 16, 4 digits, spacing 2 gives 64 +
                            // 6 = 70.
                            if (nCharIndex < OneSeg.sTextAttrib.Length && OneSeg.sTextAttrib.Substring(nCharIndex, 1) == "N")
                            {
                                FontW = FontW * OneSeg.iCalc_ContMAXDigit;
                                FontW = FontW + (OneSeg.iCalc_ContMAXDigit - 1) * OneSeg.Line[nLINEINDEX].iCharHSpace;
                            }

                            int CharWidth = 0;
                            // Outside mode 1, each character's advance depends on its UTF-16 code
                            // unit.
                            if (OneSeg.iCharHV != 1)
                            {
                                System.Byte[] Words = System.Text.Encoding.Unicode.GetBytes(OneSeg.sText.Substring(nCharIndex, 1));
                                // Unicode encoding is little-endian, so the high byte is Words[1];
                                // codes up to 126 take the narrow width, all others the full font
                                // height.
                                ushort usCode = System.Convert.ToUInt16(Words[1] * 256 + Words[0]);

                                if (usCode <= 126)
                                    CharWidth = FontW;
                                else
                                    CharWidth = FontH;

                                // iFontWidth 0 shrinks the advance to 75% and 2 widens it to 150%;
                                // Convert.ToInt32 rounds halves to even.
                                if (OneSeg.Line[nLINEINDEX].iFontWidth == 0)
                                    CharWidth = System.Convert.ToInt32(CharWidth * .75);
                                else if (OneSeg.Line[nLINEINDEX].iFontWidth == 2)
                                    CharWidth = System.Convert.ToInt32(CharWidth * 1.50);
                            }
                            else
                                CharWidth = FontH;


                            nThisCharHSpace = OneSeg.Line[nLINEINDEX].iCharHSpace;

                            nThisLineLength += CharWidth + nThisCharHSpace;
                            break;
                    }

                    // Stops as soon as either running total passes its limit.
                    if (iCalc_ActualPrintHeight_pixel > iHeight_max || nThisLineLength > iWidth_max)
                        break;
                }

                // Reaching the end of the text means every character fitted.
                if (nCharIndex == OneSeg.sText.Length)
                {
                    OneSeg.bViolation = false;
                    // The post-increment leaves nLINEINDEX as the number of lines used.
                    OneSeg.Line[nLINEINDEX++].iCalc_LineLength_pixel = System.Convert.ToUInt16((nThisLineLength < 0) ? 0 : nThisLineLength);
                    OneSeg.iCalc_ActualPrintHeight_pixel = System.Convert.ToUInt16(iCalc_ActualPrintHeight_pixel);
                    // The print length is the longest line.
                    OneSeg.iCalc_ActualPrintLength_pixel = OneSeg.Line[0].iCalc_LineLength_pixel;
                    for (int i = 1; i < nLINEINDEX; i++)
                        if (OneSeg.iCalc_ActualPrintLength_pixel < OneSeg.Line[i].iCalc_LineLength_pixel)
                            OneSeg.iCalc_ActualPrintLength_pixel = OneSeg.Line[i].iCalc_LineLength_pixel;


                    int nWHBody = 0;// 2016.01.06  
                    // Border shapes below are sized from the body height, or from the length in
                    // vertical mode.
                    if (OneSeg.iCharHV != 2)
                        nWHBody = OneSeg.iCalc_ActualPrintHeight_pixel;
                    else
                        nWHBody = OneSeg.iCalc_ActualPrintLength_pixel;

                    // With gap 2, frame width 3 and body 40: cases 1 and 2 give 10, cases 3 and 5
                    // give 10 + 2*20 = 50, case 4 gives 10 + 2*10 = 30, cases 6 and 7 give 10 + 20
                    // = 30. Any other value leaves iW_Ex as it was.
                    switch (OneSeg.iBorder)
                    {
                        case 0:
                            OneSeg.iW_Ex = 0;
                            break;

                        case 1:
                        case 2:
                            OneSeg.iW_Ex = System.Convert.ToUInt16(2 * ((frm_Main.iFrame_GapY) + (frm_Main.iFrame_Width)));
                            break;

                        case 3:
                        case 5:
                            ushort iWDummyBS = System.Convert.ToUInt16(nWHBody / 2.0F);
                            OneSeg.iW_Ex = System.Convert.ToUInt16(2 * ((frm_Main.iFrame_GapY) + (frm_Main.iFrame_Width)) + 2 * iWDummyBS);
                            break;

                        case 4:
                            ushort iWDummy = System.Convert.ToUInt16(nWHBody / 4.0F);
                            OneSeg.iW_Ex = System.Convert.ToUInt16(2 * ((frm_Main.iFrame_GapY) + (frm_Main.iFrame_Width)) + 2 * iWDummy);
                            break;

                        case 6:
                        case 7:
                            ushort iWDummyFS = System.Convert.ToUInt16(nWHBody / 2.0F);
                            OneSeg.iW_Ex = System.Convert.ToUInt16(2 * ((frm_Main.iFrame_GapY) + (frm_Main.iFrame_Width)) + iWDummyFS);
                            break;
                    }

                    if (OneSeg.iCharHV != 2)
                        OneSeg.iCalc_ActualPrintLength_pixel += OneSeg.iW_Ex;
                    else
                        OneSeg.iCalc_ActualPrintHeight_pixel += OneSeg.iW_Ex;




                    // After this swap height and length refer to the page again, whatever the
                    // orientation.
                    if (OneSeg.iCharHV == 2)
                        Swap<ushort>(ref OneSeg.iCalc_ActualPrintHeight_pixel, ref OneSeg.iCalc_ActualPrintLength_pixel);

                    // Back to tenths of a millimetre with margins: 560 + 2*15 pixels at 300 DPI
                    // gives 590*254/300 = 499.5, rounded to 500.
                    OneSeg.iCalc_SegLength = System.Convert.ToUInt16((OneSeg.iCalc_ActualPrintLength_pixel + iMARGIN_PIXEL_LR * 2) * 254F / Common.iDPI);

                    if (OneSeg.iCalc_ActualPrintLength_pixel > ((OneSeg.iCharHV == 2) ? iHeight_max : iWidth_max)) // 2016.01.06   長度超過最大 lSegLength
                        OneSeg.bViolation = true;
                }
                else
                    OneSeg.bViolation = true;
            }


            // calc Seg Printing Length
            if (frm_Print.bIsTESTPTN(OneSeg.sText))
                OneSeg.lCalc_OneSeg_PRLength_mmd10 = System.Convert.ToUInt16(frm_Print.iGetTESTPTN_BP(OneSeg.sText) * 254F / Common.iDPI);
            else
                if (OneSeg.iSegLength == 0)
                {
                    // For a test pattern its own pixel length is converted instead; otherwise an
                    // automatic length is measured from the content plus margins, never below
                    // iSegLength_Min, while a fixed length is used as given.
                    OneSeg.lCalc_OneSeg_PRLength_mmd10 = System.Convert.ToUInt16((OneSeg.iCalc_ActualPrintLength_pixel + iMARGIN_PIXEL_LR * 2) * 254F / Common.iDPI);
                    if (OneSeg.lCalc_OneSeg_PRLength_mmd10 < frm_Main.stSet.iSegLength_Min)
                        OneSeg.lCalc_OneSeg_PRLength_mmd10 = frm_Main.stSet.iSegLength_Min;
                }
                else
                    OneSeg.lCalc_OneSeg_PRLength_mmd10 = System.Convert.ToUInt16(OneSeg.iSegLength);


            // The total is one segment times iMultiple, and times iCalc_ContMul when any character
            // carries the N attribute.
            OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_OneSeg_PRLength_mmd10;
            OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_TTL_PRLength_mmd10 * OneSeg.iMultiple;

            if (OneSeg.sTextAttrib.IndexOf("N") != -1)
                OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_TTL_PRLength_mmd10 * OneSeg.iCalc_ContMul;

            return (OneSeg.bViolation);
        }

        /// <summary>
        /// Checks a 1D barcode segment against the room it has, returning true when it does not
        /// fit. The printed length and total are set only when it fits.
        /// </summary>
        public static bool bTestViolation_and_CalcLength_BarCode1D(ref struct_Seg OneSeg)
        {
            // The required width is twice the bare barcode width, e.g. 120 pixels of bars need
            // 240.
            ushort iMinWidth = System.Convert.ToUInt16(iGenBarCode1D_Calc_MinWidth(OneSeg) * 2);


            // An automatic length takes exactly the minimum width; a fixed length gives its pixel
            // width less both margins.
            if (OneSeg.iSegLength == 0)
                OneSeg.iCalc_ActualPrintLength_pixel = iMinWidth;
            else
                OneSeg.iCalc_ActualPrintLength_pixel = System.Convert.ToUInt16((OneSeg.iSegLength) * Common.iDPI / 254 - iMARGIN_PIXEL_LR * 2);


            // Automatic lengths always pass; a fixed length fails when its pixel width is below
            // the minimum.
            if (OneSeg.iCalc_ActualPrintLength_pixel >= iMinWidth)
            {
                OneSeg.bViolation = false;

                if (OneSeg.iSegLength == 0)
                {
                    // Same conversion and iSegLength_Min floor as for text segments.
                    OneSeg.lCalc_OneSeg_PRLength_mmd10 = System.Convert.ToUInt16((OneSeg.iCalc_ActualPrintLength_pixel + iMARGIN_PIXEL_LR * 2) * 254F / Common.iDPI);
                    if (OneSeg.lCalc_OneSeg_PRLength_mmd10 < frm_Main.stSet.iSegLength_Min)
                        OneSeg.lCalc_OneSeg_PRLength_mmd10 = frm_Main.stSet.iSegLength_Min;
                }
                else
                    OneSeg.lCalc_OneSeg_PRLength_mmd10 = System.Convert.ToUInt16(OneSeg.iSegLength);


                OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_OneSeg_PRLength_mmd10;
                OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_TTL_PRLength_mmd10 * OneSeg.iMultiple;

                if (OneSeg.sTextAttrib.IndexOf("N") != -1)
                    OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_TTL_PRLength_mmd10 * OneSeg.iCalc_ContMul;

                // iCalc_SegLength is the width in tenths of a millimetre including margins.
                OneSeg.iCalc_SegLength = System.Convert.ToUInt16((OneSeg.iCalc_ActualPrintLength_pixel + iMARGIN_PIXEL_LR * 2) * 254F / Common.iDPI);

                // No height is reported for barcode segments.
                OneSeg.iCalc_ActualPrintHeight_pixel = 0;
            }
            else
                OneSeg.bViolation = true;

            return (OneSeg.bViolation);
        }

        /// <summary>
        /// Exchanges two values in place; used to turn width and height limits or results for
        /// vertical text.
        /// </summary>
        private static void Swap<T>(ref T lhs, ref T rhs)
        {
            T temp = lhs;
            lhs = rhs;
            rhs = temp;
        }

        /// <summary>
        /// Toggles the MCU status label between showing the serial number and opening the core
        /// serial dialog. The dialog opens only when serial setting is enabled and an MCU ID is
        /// known, and then only when no core serial is stored or the label already shows the serial
        /// text, so a first click shows the number and a second click opens the editor.
        /// </summary>
        private void l_Status_MCU_Click(object sender, EventArgs e)
        {
            if (Common.PCID.bSetCORESNEnable && Common.MCU.lMCUIDSN != 0)
            {
                if (Common.MCU.sCORESN.Length == 0 || l_Status_MCU.Text.Substring(0, 4) == "機芯序號")
                {
                    frm_CoreSN fCoreSN = new frm_CoreSN();
                    // Saves this form's size and location before the manually positioned dialog is
                    // shown.
                    frm_Main_Size = Size;
                    frm_Main_Location = Location;
                    fCoreSN.StartPosition = FormStartPosition.Manual;
                    DialogResult dr = fCoreSN.ShowDialog();
                    if (dr == DialogResult.OK)
                    {
                        // After OK, orange marks a core serial that is still empty.
                        if (Common.MCU.sCORESN.Length == 0)
                            l_Status_MCU.BackColor = System.Drawing.Color.Orange;
                        else
                            l_Status_MCU.BackColor = System.Drawing.Color.Transparent;
                    }
                }
                else
                    l_Status_MCU.Text = "機芯序號: " + (Common.MCU.sMechnismSN.Length != 0 ? Common.MCU.sMechnismSN : Common.MCU.sCORESN);
            }
            else
                l_Status_MCU.Text = "機芯序號: " + (Common.MCU.sMechnismSN.Length != 0 ? Common.MCU.sMechnismSN : Common.MCU.sCORESN);
        }

        /// <summary>
        /// Opens the protocol test dialog over this form with the same size, position and TopMost
        /// setting when the MCU is online, otherwise shows an error.
        /// </summary>
        private void l_Status_TR_Click(object sender, EventArgs e)
        {
            // Without an SQL connection or bZenvorixGroup the click does nothing.
            if (Common.SQL.bConn_OK && Common.PCID.bZenvorixGroup)
            {
                if (Common.MCU.bMCUOnline)
                {
                    frm_ProtocolTest fProtocolTest = new frm_ProtocolTest
                    {
                        TopMost = bTopMost,
                        StartPosition = FormStartPosition.Manual,
                        Size = Size,
                        Location = Location
                    };
                    fProtocolTest.ShowDialog(this);
                    // Print size settings are read again once the dialog closes.
                    FileReadPrintSize();
                    return;
                }
                MessageBoxShowError("線號機未就緒...");
            }
        }

        /// <summary>
        /// Builds the bitmap for one entry of stSeg, choosing QR, 1D barcode or text rendering from
        /// its text, and recalculates its length except after a QR code.
        /// </summary>
        public static void GenSegBitmap(int iSeg)
        {
            // b_GenSegBitmap_Running blocks re-entry: a call made while one is running returns
            // without building anything.
            if (b_GenSegBitmap_Running == false)
            {
                b_GenSegBitmap_Running = true;
                if (frm_Print.bIsQRCode(stSeg[iSeg].sText))
                    GenQRCode_RUN(iSeg);
                else if (frm_Print.bBarCode1D(stSeg[iSeg].sText))
                {
                    stSeg[iSeg].bmp = GenBarCode1D_RUN(stSeg[iSeg]);
                    p_Seg_ReLength(iSeg);
                }
                else
                {
                    GenSegBitmap_RUN(ref stSeg[iSeg], true);
                    p_Seg_ReLength(iSeg);
                }
                // The flag is cleared only after a normal finish.
                b_GenSegBitmap_Running = false;
            }
            else
                b_GenSegBitmap_Running = true;
        }

        /// <summary>
        /// Renders the segment text after its first three characters as a 128×128 QR code with no
        /// quiet zone and UTF-8 encoding, storing it in the segment's bmp.
        /// </summary>
        public static void GenQRCode_RUN(int iSeg)
        {
            var barcodeWriter = new ZXing.BarcodeWriter
            {
                Format = ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.QrCode.QrCodeEncodingOptions()
                {
                    Margin = 0,
                    Height = 128,
                    Width = 128,
                    CharacterSet = "UTF-8"
                }
            };


            stSeg[iSeg].bmp = barcodeWriter.Write(stSeg[iSeg].sText.Substring(3));

        }

        /// <summary>Whether a 1D barcode text starts with a "Snn:" caption font size.</summary>
        private static bool bCaptionFontSizePrefix(string s)
        {
            // The length must exceed 4, so "S12:ABC" qualifies while "S12:" alone does not.
            return s.Length > 4 && s.Substring(0, 1) == "S" && char.IsDigit(System.Convert.ToChar(s.Substring(1, 1))) && char.IsDigit(System.Convert.ToChar(s.Substring(2, 1))) && s.Substring(3, 1) == ":";
        }

        /// <summary>
        /// Returns the bare width in pixels of the barcode the segment text would produce, used as
        /// the minimum printable width.
        /// </summary>
        public static ushort iGenBarCode1D_Calc_MinWidth(struct_Seg OneSeg)
        {
            bool b_Code39 = frm_Print.bLeftStringEqual(OneSeg.sText, "CODE39:");

            // A CODE39: prefix is 7 characters; any other barcode text has an 8-character prefix
            // stripped.
            string s = OneSeg.sText.Substring(frm_Print.bLeftStringEqual(OneSeg.sText, "CODE39:") ? 7 : 8);

            // A leading "Snn:" caption font size is not encoded, as in GenBarCode1D_RUN.
            if (bCaptionFontSizePrefix(s))
                s = s.Substring(4);

            // The placeholder is replaced just as when printing, with ten dashes when no value is
            // stored, so the measured width matches the printed barcode.
            if (s.Contains("[TPSN####]"))
            {
                s = s.Replace("[TPSN####]", Common.MCU.sTPSNPR == null ? "----------" : Common.MCU.sTPSNPR);
            }

            ushort usHeight = 64;

            // Width 0 with no margin lets the writer return its narrowest bitmap; height does not
            // affect the width.
            ZXing.BarcodeWriter Code128Writer = new ZXing.BarcodeWriter
            {
                Format = b_Code39 ? ZXing.BarcodeFormat.CODE_39 : ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.QrCode.QrCodeEncodingOptions()
                {
                    Height = usHeight,
                    Width = 0,
                    Margin = 0,
                    PureBarcode = true
                }
            };

            // Only the width is kept, so the bitmap is disposed at once.
            using (System.Drawing.Bitmap oneBmp = Code128Writer.Write(s))
                return System.Convert.ToUInt16(oneBmp.Width);
        }
        /// <summary>
        /// Builds the 1D barcode bitmap at the segment's calculated print length and writes the
        /// caption text into its lower middle. The caller takes ownership of the returned bitmap.
        /// </summary>
        public static System.Drawing.Bitmap GenBarCode1D_RUN(struct_Seg OneSeg)
        {
            bool b_Code39 = frm_Print.bLeftStringEqual(OneSeg.sText, "CODE39:");

            string s = OneSeg.sText.Substring(frm_Print.bLeftStringEqual(OneSeg.sText, "CODE39:") ? 7 : 8);

            // Caption font size defaults to 24 unless the text starts with Snn:, which also is
            // removed before encoding.
            int nText_FontSize = 24;
            if (bCaptionFontSizePrefix(s))
            {
                nText_FontSize = System.Convert.ToInt32(s.Substring(1, 2));
                s = s.Substring(4);
            }

            if (s.Contains("[TPSN####]"))
            {
                s = s.Replace("[TPSN####]", Common.MCU.sTPSNPR == null ? "----------" : Common.MCU.sTPSNPR);
            }

            int SegLengthPixel = OneSeg.iSegLength * Common.iDPI / 254;
            if (SegLengthPixel == 0)
                SegLengthPixel = 500 * Common.iDPI / 254;

            // With iPrintType 1, MS values 0, 1 and 2 set heights 64, 96 and 128; other values
            // keep 128.
            ushort usHeight = 128;  // 條碼高度

            if (frm_Main.stSet.iPrintType == 1)
                switch (frm_Main.stSet.MS)
                {
                    case 0:
                        usHeight = 64;
                        break;
                    case 1:
                        usHeight = 96;
                        break;
                    case 2:
                        usHeight = 128;
                        break;
                }


            // The barcode is stretched to iCalc_ActualPrintLength_pixel, so the segment must have
            // been measured first.
            ZXing.BarcodeWriter Code128Writer = new ZXing.BarcodeWriter
            {
                Format = b_Code39 ? ZXing.BarcodeFormat.CODE_39 : ZXing.BarcodeFormat.CODE_128,
                Options = new ZXing.QrCode.QrCodeEncodingOptions()
                {
                    Height = usHeight,
                    Width = OneSeg.iCalc_ActualPrintLength_pixel,
                    Margin = 0,
                    PureBarcode = true
                }
            };

            System.Drawing.Bitmap oneBmp = Code128Writer.Write(s);

            // The scratch width divides before multiplying: 10 characters at size 24 give 500/24 =
            // 20, times 24 = 480 pixels.
            System.Drawing.Bitmap tmpBMP = new System.Drawing.Bitmap((s.Length * 50 / 24) * nText_FontSize, usHeight);
            System.Drawing.Graphics tmpGraph = System.Drawing.Graphics.FromImage(tmpBMP);
            tmpGraph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
            System.Drawing.Rectangle rcFill = new System.Drawing.Rectangle(0, 0, (s.Length * 50 / 24) * nText_FontSize, usHeight);
            System.Drawing.Rectangle rcBound;

            int DistanceToBorder = 4;
            // Redraws the caption one point smaller until its inked width plus a 4-pixel border
            // each side fits the barcode width. The post-decrement tests the size just drawn, so
            // size 10 still gets one more try at 9 and 9 is the smallest drawn.
            do
            {
                System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
                using (System.Drawing.FontFamily family = new System.Drawing.FontFamily("Consolas"))
                using (System.Drawing.Font font = new System.Drawing.Font(family, (float)nText_FontSize, style))
                {
                    tmpGraph.FillRectangle(System.Drawing.Brushes.White, rcFill);
                    tmpGraph.DrawString(s, font, System.Drawing.Brushes.Black, new System.Drawing.PointF(0, 0));
                }

                rcBound = default(System.Drawing.Rectangle);
                // rcBound is the box around the drawn ink, used to crop the caption.
                CalcBitmapBound(tmpBMP, tmpBMP.Size, ref rcBound);
            } while (nText_FontSize-- >= 10 && rcBound.Width + DistanceToBorder * 2 > OneSeg.iCalc_ActualPrintLength_pixel);

            // Centres the caption horizontally and places it against the bottom edge, never at a
            // negative offset.
            int nDx = (oneBmp.Width - rcBound.Width) / 2;
            if (nDx < 0)
                nDx = 0;

            int nDy = oneBmp.Height - rcBound.Height;
            if (nDy < 0)
                nDy = 0;

            System.Drawing.Color cBlack = System.Drawing.Color.FromArgb(0xFF, 0x00, 0x00, 0x00);
            System.Drawing.Color cWhite = System.Drawing.Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF);

            // Copies the cropped caption over the bars, treating red below 0x40 as black, and
            // clips it to the barcode bitmap.
            for (int x = 0; x < Math.Min(rcBound.Width, oneBmp.Width); x++)
                for (int y = 0; y < Math.Min(rcBound.Height, oneBmp.Height); y++)
                    if (tmpBMP.GetPixel(rcBound.Left + x, rcBound.Top + y).R < 0x40)
                        oneBmp.SetPixel(x + nDx, y + nDy, cBlack);
                    else
                        oneBmp.SetPixel(x + nDx, y + nDy, cWhite);

            // Clears a white band DistanceToBorder rows tall above the caption.
            for (int y = -1; y >= -DistanceToBorder; y--)
                for (int x = -DistanceToBorder; x < Math.Min(rcBound.Width + DistanceToBorder, oneBmp.Width); x++)
                    oneBmp.SetPixel(x + nDx, y + nDy, cWhite);

            // Clears DistanceToBorder white columns on each side of the caption; x from -1 to -4
            // gives columns nDx+W through nDx+W+3 on the right.
            for (int x = -1; x >= -DistanceToBorder; x--)
                for (int y = 0; y < Math.Min(rcBound.Height, oneBmp.Height); y++)
                {
                    oneBmp.SetPixel(x + nDx, y + nDy, cWhite);
                    oneBmp.SetPixel(nDx + rcBound.Width- x-1, y + nDy, cWhite);
                }

            // Only the scratch drawing surface and bitmap are released.
            tmpGraph.Dispose();
            tmpBMP.Dispose();
            return oneBmp;
        }

    }
}
