/*
 * Loads an EMWD label file into the print settings (stSet), the segment array (stSeg) and the
 * on-screen segment panels (p_Seg), and holds the helpers that load and measure that data.
 * FileReadEMWD checks the header, then walks nested marker-delimited blocks in each segment body.
 * It decodes characters and sequence values with the two decoder helpers and finishes each segment
 * through On_FileReadEMWD_OneSegFinish. The rest loads special characters from JSON, checks the
 * extra symbol font files, and reads or writes the print-size table. It also computes line counts,
 * sequence repeat counts and how many lines fit. FileReadEMWD indexes stPrintSize and
 * stFontHeight, so those tables must be filled before a file is loaded.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using System.Linq;

namespace BriroNix
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// Returns false after showing a message box on every failure. Failures before the segment
        /// loop return at once, and some stSet fields may already be overwritten. Every failure
        /// after stSeg is resized falls through to the reset at the end, which leaves one empty
        /// segment.
        /// </summary>
        bool FileReadEMWD(string sFilename)
        {
            bool bRet = true;
            bool bAbort = false;

            // A missing or locked file makes File.Open throw instead of returning false. Each
            // early exit below closes the reader and the stream itself.
            FileStream rStream_data = File.Open(sFilename, FileMode.Open, FileAccess.Read);
            BinaryReader bRead_data = new BinaryReader(rStream_data);

            // The 8-byte header holds a magic word at 0 and the body length at 4, both read with
            // Common.lBytetoUInt32_LB1st.
            byte[] bHeader_data = new byte[8];

            if (bRead_data.Read(bHeader_data, 0, bHeader_data.Length) != bHeader_data.Length)
            {
                bRead_data.Close();
                rStream_data.Close();
                MessageBoxShowError("檔案:" + sFilename + " 讀取錯誤！#1");
                return false;
            }

            struct_EMWD_FileHeader stEMWD_FileHeader = new struct_EMWD_FileHeader();

            stEMWD_FileHeader.Header = Common.lBytetoUInt32_LB1st(bHeader_data, 0);
            if (stEMWD_FileHeader.Header != 0x44574D45)
            {
                bRead_data.Close();
                rStream_data.Close();
                MessageBoxShowError("檔案:" + sFilename + " 讀取錯誤！#2");
                return false;
            }

            stEMWD_FileHeader.File_length = Common.lBytetoUInt32_LB1st(bHeader_data, 4);

            // The body must hold at least the version and four offsets (5 × 4 = 20 bytes) and
            // can't exceed what follows the header. For example, a 100-byte file accepts
            // File_length 20..92, and any bytes past File_length are never read.
            if (stEMWD_FileHeader.File_length < 20 || stEMWD_FileHeader.File_length > rStream_data.Length - bHeader_data.Length)
            {
                bRead_data.Close();
                rStream_data.Close();
                MessageBoxShowError("檔案:" + sFilename + "讀取錯誤！#3");
                return false;
            }

            // bEMWD_Data holds only the body, so body index 0 is file offset 8.
            byte[] bEMWD_Data = new byte[stEMWD_FileHeader.File_length];

            if (bRead_data.Read(bEMWD_Data, 0, (int)stEMWD_FileHeader.File_length) != stEMWD_FileHeader.File_length)
            {
                bRead_data.Close();
                rStream_data.Close();
                MessageBoxShowError("檔案:" + sFilename + "讀取錯誤！#3");
                return false;
            }

            bRead_data.Close();
            rStream_data.Close();

            stEMWD_FileHeader.Version = Common.lBytetoUInt32_LB1st(bEMWD_Data, 0);

            // Only version 0x1000 is accepted.
            if (stEMWD_FileHeader.Version != 0x1000)
            {
                MessageBoxShowError("檔案:" + sFilename + " EMWD Version! Error");
                return false;
            }

            // The stored offsets count from the start of the file. Subtracting the 8 header bytes
            // turns them into indexes into bEMWD_Data, so a stored 28 becomes 20, the first byte
            // after the offset table.
            stEMWD_FileHeader.Offset_of_printing_parameters = Common.lBytetoUInt32_LB1st(bEMWD_Data, 4) - 8;
            stEMWD_FileHeader.Offset_of_file_parameters = Common.lBytetoUInt32_LB1st(bEMWD_Data, 8) - 8;
            stEMWD_FileHeader.Offset_of_font_parameters = Common.lBytetoUInt32_LB1st(bEMWD_Data, 12) - 8;
            stEMWD_FileHeader.Offset_of_segments = Common.lBytetoUInt32_LB1st(bEMWD_Data, 16) - 8;

            // The printing-parameter block is ten 16-bit fields (20 bytes, read at +0..+18). The
            // segment offset only has to lie inside the body; an offset equal to the length then
            // fails the segment-count check below.
            if ((long)stEMWD_FileHeader.Offset_of_printing_parameters + 20 > bEMWD_Data.Length || stEMWD_FileHeader.Offset_of_segments > bEMWD_Data.Length)
            {
                MessageBoxShowError("檔案格式錯誤: Offset");
                return false;
            }

            // iPrintType indexes stPrintSize and selects the material icons, so it is
            // range-checked before anything uses it.
            stSet.iPrintType = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters);

            if (stSet.iPrintType >= stPrintSize.Length)
            {
                MessageBoxShowError("檔案格式錯誤: Printing_param");
                return false;
            }

            // Panel 0 gets bmp_Material_icon[0] here. The panel at iCurrentSegPtr later gets
            // bmp_Material_icon[1], which replaces this image when iCurrentSegPtr is 0.
            Load_Material_icon(stSet.iPrintType);
            p_Seg[0].p_Bgd.Image = bmp_Material_icon[0];

            // MS selects one size within the print type's list, and iPrintHeight is looked up from
            // that entry.
            stSet.MS = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 2);
            if (stSet.MS >= stPrintSize[stSet.iPrintType].iItemValue.Length)
            {
                MessageBoxShowError("檔案格式錯誤: Printing_param");
                return false;
            }
            stSet.iPrintHeight = stPrintSize[stSet.iPrintType].iItemValue[stSet.MS];
            // These fields are copied into stSet without range checks.
            stSet.iHCutMethod = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 4);
            stSet.iDuplMethod = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 6);
            stSet.iDensity = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 8);
            stSet.i69Mode = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 10);
            stSet.iAlign = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 12);
            stSet.iPrintSpeed = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 14);

            // The last two words are the selected segment index and the segment count.
            iCurrentSegPtr = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 16);
            int iLoadSegNo = Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)stEMWD_FileHeader.Offset_of_printing_parameters + 18);

            // Each segment needs at least 6 bytes (start marker, length word, end marker), so 40
            // bytes of segment data allow at most 6 segments. The selected index must also be
            // below the count.
            if (iLoadSegNo == 0 || iCurrentSegPtr >= iLoadSegNo || iLoadSegNo > (bEMWD_Data.Length - stEMWD_FileHeader.Offset_of_segments) / 6)
            {
                iCurrentSegPtr = 0;
                MessageBoxShowError("檔案格式錯誤: Seg_number");
                return false;
            }

            // Array.Resize keeps existing elements and appends default ones. If the file holds
            // fewer segments than declared, the trailing entries keep those contents.
            Array.Resize(ref stSeg, iLoadSegNo);

            uint iPtr = stEMWD_FileHeader.Offset_of_segments;
            int iSegNo = -1;

            // Layout is suspended while panels are added, and Application.DoEvents lets pending
            // window messages run between additions. The loop only grows p_Seg, so panels from an
            // earlier, longer file stay.
            this.SuspendLayout();
            flp_Edit.SuspendLayout();

            while (p_Seg.Length < iLoadSegNo)
            {
                p_Seg_Add();
                Application.DoEvents();
            } 

            flp_Edit.ResumeLayout(false);
            this.ResumeLayout(false);

            p_Seg[iCurrentSegPtr].p_Bgd.Image = bmp_Material_icon[1];

            #region 每個Segment
            // Each pass must find 0xF860, a length word, the body and then 0xF861. The loop stops
            // when fewer than 2 bytes remain, so a single trailing byte is ignored.
            while (iPtr + 2 <= bEMWD_Data.Length)
            {
                ushort iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iPtr));
                iPtr += 2;
                if (iWord == 0xF860)
                {
                    // iSegNo numbers segments from 0, and more start markers than the declared
                    // count is an error.
                    iSegNo++;

                    if (iSegNo >= stSeg.Length || iPtr + 2 > bEMWD_Data.Length)
                    {
                        MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_start");
                        bRet = false;
                        break;
                    }

                    ushort iptrLine;

                    iptrLine = 0;

                    // Text, attributes and lines are cleared so nothing carries over from the
                    // segment's previous contents.
                    stSeg[iSegNo].Line = new struct_SegLine[iptrLine];
                    stSeg[iSegNo].sText = "";
                    stSeg[iSegNo].sTextAttrib = "";

                    ushort iSegPara;

                    // Numeric fields are stored with 0x8000 added, and subtracting it recovers the
                    // value. A raw word below 0x8000 makes the difference negative, and
                    // Convert.ToUInt16 throws OverflowException.
                    iSegPara = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iPtr) - 0x8000);
                    uint iEndSegPara;

                    // The length word counts itself plus the body in 16-bit words. iEndSegPara
                    // walks the body, and iPtr jumps to where the 0xF861 end marker must sit. For
                    // example, a length word at 100 holding 0x8005 gives body bytes 102..109 and
                    // an end marker at 110.
                    iEndSegPara = iPtr + 2;
                    iPtr += Convert.ToUInt16(2 * iSegPara);

                    if (iPtr + 2 > bEMWD_Data.Length)
                    {
                        MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_end");
                        bRet = false;
                        break;
                    }

                    // Seg_param supplies these two values, but they are stored per line. Seg_param
                    // must therefore come before a line's parameters, or that line gets 0.
                    ushort iFontName;
                    ushort iCharHSpace;

                    iFontName = 0;
                    iCharHSpace = 0;

                    #region 每個Line
                    // A break inside a switch only leaves the switch, so after each switch bAbort
                    // turns an abort into a loop exit at every nesting level.
                    while (iEndSegPara < iPtr)
                    {
                        iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                        iEndSegPara += 2;
                        switch (iWord)
                        {
                            case 0xF862: //EMWDCtrl.Seg_param
                                // The Seg_param block is 22 bytes: seven value words at +0..+12,
                                // three words at +14..+18 that are skipped, and the 0xF863 end
                                // marker at +20.
                                if (iEndSegPara + 22 > iPtr)
                                {
                                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_param_end");
                                    bRet = false;
                                    bAbort = true;
                                    break;
                                }
                                stSeg[iSegNo].iMultiple = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara) - 0x8000);
                                p_Seg[iSegNo].l_Mul.Text = stSeg[iSegNo].iMultiple.ToString();
                                stSeg[iSegNo].iSegLength = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 2) - 0x8000);
                                iFontName = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 4) - 0x8000);
                                stSeg[iSegNo].iCharHV = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 6) - 0x8000);
                                iCharHSpace = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 8) - 0x8000);
                                stSeg[iSegNo].iCharVSpace = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 10) - 0x8000);
                                stSeg[iSegNo].iBorder = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 12) - 0x8000);
                                iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 20));
                                if (iWord != 0xF863)
                                {
                                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_param_end");
                                    bRet = false;
                                }
                                else
                                {
                                    iEndSegPara += 22;
                                }
                                break;
                            case 0xF864: //EMWDCtrl.Seg_seq
                                // The Seg_seq block is 18 bytes: type at +0, start at +2 and stop
                                // at +6 (two words each), step at +10, words at +12 and +14, and
                                // the 0xF865 end marker at +16. Type 0 means no sequence and
                                // clears start, stop and step.
                                if (iEndSegPara + 18 > iPtr)
                                {
                                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_seq_end");
                                    bRet = false;
                                    bAbort = true;
                                    break;
                                }
                                stSeg[iSegNo].iContType = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara) - 0x8000);
                                if (stSeg[iSegNo].iContType == 0)
                                {
                                    stSeg[iSegNo].sContStart = "";
                                    stSeg[iSegNo].sContStop = "";
                                    stSeg[iSegNo].iContStep = 0;
                                }
                                else
                                {
                                    // Start and stop decode into at most four ASCII characters
                                    // each. iContStep is set before iCalc_Cont_MUL_MAXDigit runs
                                    // because that method divides by it; the panel label is
                                    // rebuilt afterwards.
                                    stSeg[iSegNo].sContStart = sEMWDSeq2UInt16toString(bEMWD_Data, iEndSegPara + 2);
                                    stSeg[iSegNo].sContStop = sEMWDSeq2UInt16toString(bEMWD_Data, iEndSegPara + 6);
                                    stSeg[iSegNo].iContStep = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 10) - 0x8000);
                                    ushort iSeq_Offset;
                                    ushort iSeq_Mul;
                                    iSeq_Offset = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 12) - 0x8000);
                                    iSeq_Mul = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 14) - 0x8000);
                                    iCalc_Cont_MUL_MAXDigit(ref stSeg[iSegNo]);
                                    p_Seg[iSegNo].l_Seq.Text = sGenSeqString(iSegNo);
                                }
                                iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 16));
                                if (iWord != 0xF865)
                                {
                                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_seq_end");
                                    bRet = false;
                                }
                                else
                                {
                                    iEndSegPara += 18;
                                }
                                break;
                            // 0xF866 opens the line area, and the nested loops from here read to
                            // the body end. The first 0xF868 is handled at this level, and later
                            // ones are handled inside the line loop.
                            case 0xF866:
                                while (iEndSegPara < iPtr)
                                {
                                    iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                    iEndSegPara += 2;
                                    switch (iWord)
                                    {
                                        case 0xF868: //EMWD.LineStart 此行是新的一行
                                            // Each line after the first adds "\n" to sText and a
                                            // matching "-" to sTextAttrib. This keeps one
                                            // attribute character per text character. iptrLine
                                            // counts lines and sizes Line, so Line[iptrLine - 1]
                                            // is the current line.
                                            if (iptrLine != 0)
                                            {
                                                stSeg[iSegNo].sText += "\n";
                                                stSeg[iSegNo].sTextAttrib += "-";
                                            }

                                            iptrLine++;

                                            stSeg[iSegNo].iCalc_nLine = iptrLine;
                                            Array.Resize(ref stSeg[iSegNo].Line, iptrLine);

                                            while (iEndSegPara < iPtr)
                                            {
                                                iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                                iEndSegPara += 2;
                                                switch (iWord)
                                                {
                                                    case 0xF8A0: //EMWD.LineData_Param_Start
                                                        // The line-parameter block is 12 bytes: CSFS at +0,
                                                        // font width at +2, words at +4, +6 and +8, and the
                                                        // 0xF8A1 end marker at +10. CSFS above N_FONTS
                                                        // aborts, because it later indexes stFontHeight as
                                                        // N_FONTS - CSFS.
                                                        if (iEndSegPara + 12 > iPtr)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData_Param");
                                                            bRet = false;
                                                            bAbort = true;
                                                            break;
                                                        }
                                                        ushort iCSFS;
                                                        ushort iFontWidth;
                                                        ushort iCharHV;
                                                        ushort iCharVSpace;

                                                        iCSFS = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara) - 0x8000);
                                                        iFontWidth = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 2) - 0x8000);
                                                        iCharHV = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 4) - 0x8000);
                                                        iCharVSpace = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 6) - 0x8000);
                                                        if (iCSFS > N_FONTS)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData_Param");
                                                            bRet = false;
                                                            bAbort = true;
                                                            break;
                                                        }
                                                        // iFontName and iCharHSpace come from the most
                                                        // recent Seg_param in this segment.
                                                        stSeg[iSegNo].Line[iptrLine - 1].CSFS = iCSFS;
                                                        stSeg[iSegNo].Line[iptrLine - 1].iFontWidth = iFontWidth;
                                                        stSeg[iSegNo].Line[iptrLine - 1].iFontName = iFontName;
                                                        stSeg[iSegNo].Line[iptrLine - 1].iCharHSpace = iCharHSpace;
                                                        iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara + 10));
                                                        if (iWord != 0xF8A1) //EMWD.LineData_Param_End
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_seq_end");
                                                            bRet = false;
                                                        }
                                                        else
                                                        {
                                                            iEndSegPara += 12;
                                                        }

                                                        break;
                                                    // Each word up to 0xF8A3 is one character.
                                                    // iEndSegPara is advanced first because
                                                    // s2ByteUniCodetoString reads the two bytes just
                                                    // before the pointer. Each character gets the "-"
                                                    // attribute.
                                                    case 0xF8A2:
                                                        iWord = 0;
                                                        while (iEndSegPara < iPtr)
                                                        {
                                                            iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                                            iEndSegPara += 2;
                                                            if (iWord == 0xF8A3) break;
                                                            stSeg[iSegNo].sText += s2ByteUniCodetoString(bEMWD_Data, iEndSegPara);
                                                            stSeg[iSegNo].sTextAttrib += "-";
                                                        }
                                                        // If the loop ran out of data before the closing
                                                        // word, iWord holds the last character read rather
                                                        // than the closing word, and the file is rejected.
                                                        if (iWord != 0xF8A3)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData");
                                                            bRet = false;
                                                            bAbort = true;
                                                        }

                                                        break;
                                                    // This run works the same way, but it closes with
                                                    // 0xF8A5 and tags each character "U".
                                                    case 0xF8A4:
                                                        iWord = 0;
                                                        while (iEndSegPara < iPtr)
                                                        {
                                                            iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                                            iEndSegPara += 2;
                                                            if (iWord == 0xF8A5) break;
                                                            stSeg[iSegNo].sText += s2ByteUniCodetoString(bEMWD_Data, iEndSegPara);
                                                            stSeg[iSegNo].sTextAttrib += "U";
                                                        }
                                                        if (iWord != 0xF8A5)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData");
                                                            bRet = false;
                                                            bAbort = true;
                                                        }

                                                        break;
                                                    // This run works the same way, but it closes with
                                                    // 0xF8A7 and tags each character "D".
                                                    case 0xF8A6:
                                                        iWord = 0;
                                                        while (iEndSegPara < iPtr)
                                                        {
                                                            iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                                            iEndSegPara += 2;
                                                            if (iWord == 0xF8A7) break;
                                                            stSeg[iSegNo].sText += s2ByteUniCodetoString(bEMWD_Data, iEndSegPara);
                                                            stSeg[iSegNo].sTextAttrib += "D";

                                                        }
                                                        if (iWord != 0xF8A7)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData");
                                                            bRet = false;
                                                            bAbort = true;
                                                        }
                                                        break;
                                                    // This block stands for a single "N" in both
                                                    // strings, and the words up to 0xF8A9 are skipped.
                                                    // iWord starts at 0 so the loop runs at least once,
                                                    // and it stops right after reading the closing word.
                                                    case 0xF8A8:
                                                        stSeg[iSegNo].sText += "N";
                                                        stSeg[iSegNo].sTextAttrib += "N";
                                                        iWord = 0;
                                                        while (iEndSegPara < iPtr && iWord != 0xF8A9)
                                                        {
                                                            iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iEndSegPara));
                                                            iEndSegPara += 2;
                                                        }
                                                        if (iWord != 0xF8A9)
                                                        {
                                                            MessageBoxShowError("檔案格式錯誤: LineData");
                                                            bRet = false;
                                                            bAbort = true;
                                                        }
                                                        break;


                                                    // This case is only reached after the first line has
                                                    // been counted, so iptrLine is nonzero here and a
                                                    // separator is always added.
                                                    case 0xF868: //EMWD.LineStart 此行是新的一行
                                                        if (iptrLine != 0)
                                                        {
                                                            stSeg[iSegNo].sText += "\n";
                                                            stSeg[iSegNo].sTextAttrib += "-";
                                                        }

                                                        iptrLine++;

                                                        stSeg[iSegNo].iCalc_nLine = iptrLine;
                                                        Array.Resize(ref stSeg[iSegNo].Line, iptrLine);

                                                        break;
                                                    // Finishing a segment does not leave the loops,
                                                    // which keep reading to the body end. A repeated
                                                    // 0xF867 finishes the segment again.
                                                    case 0xF867: //本Seg結束
                                                        On_FileReadEMWD_OneSegFinish(iSegNo, iptrLine);
                                                        break;
                                                    case 0xF869:
                                                        break;

                                                    default:
                                                        MessageBoxShowError("檔案格式錯誤: After Line_start");
                                                        bRet = false;
                                                        bAbort = true;
                                                        break;
                                                }
                                                if (bAbort) break;
                                            }
                                            break;
                                        case 0xF867: //本Seg結束
                                            On_FileReadEMWD_OneSegFinish(iSegNo, iptrLine);
                                            break;
                                        case 0xF890:
                                        case 0xF891:
                                            break;
                                        default:
                                            MessageBoxShowError("檔案格式錯誤: After Line_start");
                                            bRet = false;
                                            bAbort = true;
                                            break;
                                    }
                                    if (bAbort) break;
                                }

                                break;
                            // 0xF890 and 0xF891 are skipped at the body level and at the line-area
                            // level.
                            case 0xF890:
                            case 0xF891:
                                break;
                            default:
                                MessageBoxShowError("檔案格式錯誤: In Seg_param");
                                bRet = false;
                                bAbort = true;
                                break;
                        }
                        if (bAbort) break;
                    }
                    #endregion //////////////////////////
                    if (bAbort) break;
                }
                else
                {
                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_start");
                    bRet = false;
                    break;
                }
                // iPtr was bounds-checked when the length word was applied. After this read it
                // points at the next segment's start marker.
                iWord = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)iPtr));
                iPtr += 2;
                if (iWord != 0xF861)
                {
                    MessageBoxShowError("檔案格式錯誤: EMWDCtrl.Seg_end");
                    bRet = false;
                    break;
                }
            }

            #endregion /////////////////////////////

            // Any failure collapses stSeg to one empty segment with one Line entry (iCalc_nLine of
            // "" is 1) and resets the selection to 0. Panels added above stay in p_Seg.
            if (bRet == false)
            {
                iCurrentSegPtr = 0;
                Array.Resize(ref stSeg, 1);

                stSeg[0].sText = "";
                stSeg[0].sTextAttrib = "";
                ushort nLine = iCalc_nLine(stSeg[0].sText);
                stSeg[0].iCalc_nLine = nLine;
                stSeg[0].Line = new struct_SegLine[nLine];

            }

            return bRet;

        }

        /// <summary>
        /// Decodes the two bytes before lReadSegPtr as one UTF-16 little-endian character, so bytes
        /// 0x41 0x00 give "A". The caller passes a pointer already past the word, so lReadSegPtr
        /// must be at least 2.
        /// </summary>
        string s2ByteUniCodetoString(byte[] bEMWD_Data, uint lReadSegPtr)
        {
            byte[] bTmp = new byte[2];

            bTmp[0] = bEMWD_Data[lReadSegPtr - 2]; //UNICODE first2Byte is Client-->Host
            bTmp[1] = bEMWD_Data[lReadSegPtr - 1];

            return Encoding.Unicode.GetString(bTmp);
        }

        /// <summary>
        /// Removes the 0x8000 offset from two words and splits them into four bytes, high byte
        /// first. Leading zero bytes are dropped and the rest is decoded as ASCII. For example,
        /// 0x8000 and 0xB132 give bytes 00 00 31 32, which decode as "12". All-zero words give "",
        /// zero bytes after the first nonzero one are kept, and bytes above 0x7F decode as "?".
        /// </summary>
        string sEMWDSeq2UInt16toString(byte[] bEMWD_Data, uint lReadSegPtr)
        {
            ushort iTmp1;
            ushort iTmp2;

            iTmp1 = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)lReadSegPtr) - 0x8000);
            iTmp2 = Convert.ToUInt16(Common.iBytetoUInt16_LB1st(bEMWD_Data, (int)lReadSegPtr + 2) - 0x8000);

            byte[] bTmp = new byte[4];

            bTmp[0] = Convert.ToByte(iTmp1 / 256);
            bTmp[1] = Convert.ToByte(iTmp1 % 256); //UNICODE first2Byte is At first sending to host
            bTmp[2] = Convert.ToByte(iTmp2 / 256);
            bTmp[3] = Convert.ToByte(iTmp2 % 256);

            int i;

            for(i = 0; i < 4; i++)
            {
                if (bTmp[i] != 0) break;
            }

            int iSize;

            iSize = 4 - i;

            byte[] bTmp2;
            bTmp2 = new byte[iSize];

            for(int j = 0; j < iSize; j++)
            {
                bTmp2[j] = bTmp[4 - iSize + j];
            }

            return Encoding.ASCII.GetString(bTmp2);

        }
        /// <summary>
        /// Checks the line count rebuilt from sText against the number of line-start markers, but a
        /// mismatch only shows a message and doesn't fail the load. It then sets line font heights
        /// and builds the segment's bitmap.
        /// </summary>
        private void On_FileReadEMWD_OneSegFinish(int iLoadSeg, ushort iLoadSegLine)
        {
            stSeg[iLoadSeg].iCalc_nLine = iCalc_nLine(stSeg[iLoadSeg].sText);

            if(stSeg[iLoadSeg].iCalc_nLine != iLoadSegLine)
            {
                MessageBoxShowError("檔案格式錯誤: N-Line");
            }
            for (int i = 0; i < iLoadSegLine; i++)
            {
                if (stSeg[iLoadSeg].Line[0].CSFS != 0 && stSeg[iLoadSeg].Line[i].CSFS == 0)
                {
                    stSeg[iLoadSeg].Line[i].CSFS = 1;
                }
                if (stSeg[iLoadSeg].Line[0].CSFS == 0 && stSeg[iLoadSeg].Line[i].CSFS != 0)
                {
                    stSeg[iLoadSeg].Line[i].CSFS = 0;
                }
                stSeg[iLoadSeg].Line[i].iFontHeight = stFontHeight.iItemValue[N_FONTS - stSeg[iLoadSeg].Line[i].CSFS];

            }
            bTestViolation_and_CalcLength(ref stSeg[iLoadSeg]);

            // After bTestViolation_and_CalcLength, a flagged segment gets a panel length computed
            // from iSegLength scaled by iDPI/254 and the Violation.png image. Any other segment is
            // rendered by GenSegBitmap, and the resulting bitmap is shown in p_Bmp either way.
            if (stSeg[iLoadSeg].bViolation)
            {
                stSeg[iLoadSeg].iCalc_ActualPrintLength_pixel = Convert.ToUInt16(stSeg[iLoadSeg].iSegLength * Common.iDPI / 254);
                p_Seg_ReLength(iLoadSeg);

                stSeg[iLoadSeg].bmp = BitmapfromFileStream(sImagePath + "Violation.png");

            }
            else
            {
                GenSegBitmap(iLoadSeg);
            }

            p_Seg[iLoadSeg].p_Bmp.Image = stSeg[iLoadSeg].bmp;
        }

        /// <summary>
        /// The name match is exact and case-sensitive against fontFamilyArray, and the first hit
        /// ends the scan.
        /// </summary>
        bool bFontsExist(string sFName)
        {
            bool bRet;

            bRet = false;

            foreach (FontFamily oneFamily in fontFamilyArray)
            {
                if (sFName == oneFamily.Name)
                {
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Returns true as soon as any segment is flagged, and false for an empty stSeg.
        /// </summary>
        bool bAnyViolationExist()
        {
            bool bRet;

            bRet = false;
            for (int i = 0;i < stSeg.Length; i++)
            {
                if(stSeg[i].bViolation)
                {
                    bRet = true; break;
                }
            }

            return bRet;
        }

        /// <summary>
        /// Reads SpecChar.Json from sdatPath as an array and copies each entry's Name at
        /// Common.iLanguage plus its Data into stSpecChar. stSpecChar is resized to the JSON's
        /// length. Every Name array must have an element at that index. A missing file shows a
        /// message and leaves stSpecChar unchanged.
        /// </summary>
        void LoadSpecCharFile()
        {
            StreamReader reader = null;

            string sFullFilename;

            sFullFilename = sdatPath + "SpecChar.Json";

            if (File.Exists(sFullFilename) == false)
            {
                MessageBoxShowError("找不到特別符號檔案:SpecChar.Json");
                return;
            }

            reader = new StreamReader(sFullFilename);

            string sSpecChar = reader.ReadToEnd();

            reader.Close();

            SpecChar[] stSpecChar_R = JsonConvert.DeserializeObject<SpecChar[]>(sSpecChar);

            Array.Resize(ref stSpecChar, stSpecChar_R.Count());

            for (int i = 0; i < stSpecChar_R.Count(); i++)
            {
                stSpecChar[i].sName = stSpecChar_R[i].Name[Common.iLanguage];
                stSpecChar[i].sSpecChar = stSpecChar_R[i].Data;

            }

        }

        /// <summary>
        /// Returns true only when EUDC.TTE and EUDC.EUF in the system fonts folder match fixed
        /// sizes and a fixed UTC last-write date; the time of day is ignored. Missing files in the
        /// fonts folder give false without a message. Missing copies in sdatPath give a message and
        /// false.
        /// </summary>
        bool bCheckbElecSymbol()
        {
            bool bRet;
            DateTime dReleaseDate;

            dReleaseDate = Convert.ToDateTime("2020/05/13");
            bRet = false;

            string sSourceWinPath;

            sSourceWinPath = Environment.GetFolderPath(Environment.SpecialFolder.Fonts) + @"\";

            if (System.IO.File.Exists(sSourceWinPath + "EUDC.TTE"))
            {
                if (System.IO.File.Exists(sSourceWinPath + "EUDC.EUF"))
                {

                    if (!System.IO.File.Exists(sdatPath + "EUDC.TTE") || !System.IO.File.Exists(sdatPath + "EUDC.EUF"))
                    {
                        MessageBox.Show("電設符號造字檔不存在，請重新安裝軟體後方能使用");
                        return bRet;
                    }

                    FileInfo file_TTE = new FileInfo(sSourceWinPath + "EUDC.TTE");
                    FileInfo file_EUF = new FileInfo(sSourceWinPath + "EUDC.EUF");

                    long lLength_TTE;
                    long lLength_EUF;

                    DateTime dtTTE;
                    DateTime dtEUF;

                    lLength_TTE = file_TTE.Length;
                    lLength_EUF = file_EUF.Length;

                    dtTTE = file_TTE.LastWriteTimeUtc.Date;
                    dtEUF = file_EUF.LastWriteTimeUtc.Date;

                    if ((lLength_TTE == 103504) && (lLength_EUF == 74914) && (dtTTE == dReleaseDate) && (dtEUF == dReleaseDate))
                    {
                        bRet = true;
                    }
                }
            }
            return bRet;
        }

        /// <summary>
        /// Overwrites the file with one line per size, ordered by print type and then by size, in
        /// the form "type name, size name, iItemValue2, iItemValue".
        /// </summary>
        void FileWritePrintSize()
        {
            StreamWriter writer;
            string sLine;

            writer = new StreamWriter(sFullPathPrintSize);
            for (int i = 0; i < stPrintSize.Length; i++)
            {
                for (int j = 0; j < stPrintSize[i].iItemValue.Length; j++)
                {
                    sLine = stPrintType.sItemName[i] + ", " + stPrintSize[i].sItemName[j] + ", " + stPrintSize[i].iItemValue2[j] + ", " + stPrintSize[i].iItemValue[j];
                    writer.WriteLine(sLine);
                }
            }
            writer.Close();
        }

        /// <summary>
        /// Expects lines in the writer's order and uses only fields 2 and 3, ignoring the names.
        /// Convert.ToUInt16 accepts the space left after each comma. Three further lines supply
        /// iMARGIN_LR, iFrame_GapY and iFrame_Width from their second field. A short file makes
        /// ReadLine return null, and the following Split throws.
        /// </summary>
        void FileReadPrintSize()
        {
            StreamReader reader;
            string sLine = null;
            string[] sFormat;

            reader = new StreamReader(sFullPathPrintSize);
            for (int i = 0; i < stPrintSize.Length; i++)
            {
                for (int j = 0; j < stPrintSize[i].iItemValue.Length; j++)
                {
                    sLine = reader.ReadLine();
                    sFormat = sLine.Split(',');
                    stPrintSize[i].iItemValue2[j] = Convert.ToUInt16(sFormat[2]);
                    stPrintSize[i].iItemValue[j] = Convert.ToUInt16(sFormat[3]);
                }
            }
            sLine = reader.ReadLine();
            sFormat = sLine.Split(',');
            iMARGIN_LR = Convert.ToUInt16(sFormat[1]);
            // Floating division is rounded by Convert.ToUInt16, so a margin of 30 at 203 DPI gives
            // 23.98, which becomes 24 pixels.
            iMARGIN_PIXEL_LR = Convert.ToUInt16(iMARGIN_LR * Common.iDPI / 254.0);
            sLine = reader.ReadLine();
            sFormat = sLine.Split(',');
            iFrame_GapY = Convert.ToUInt16(sFormat[1]);
            sLine = reader.ReadLine();
            sFormat = sLine.Split(',');
            iFrame_Width = Convert.ToUInt16(sFormat[1]);
            reader.Close();
        }

        /// <summary>
        /// Counts "\n" characters plus one, so "" gives 1 and "A\nB\n" gives 3.
        /// </summary>
        public static ushort iCalc_nLine(string sText)
        {
            ushort iRet = 1;
            
            for(int i = 0; i < sText.Length; i ++)
            {
                if(sText.Substring(i, 1) == "\n") iRet ++;
            }

            return iRet;
        }

        /// <summary>
        /// The digit width is the longer of the start and stop strings. The repeat count is the
        /// inclusive span divided by the step, rounded up: decimal 1..10 with step 3 gives (10 + 2)
        /// / 3 = 4 values (1, 4, 7, 10). A zero step shows a message and becomes 1, so the division
        /// is safe.
        /// </summary>
        public static void iCalc_Cont_MUL_MAXDigit(ref struct_Seg OneSeg)
        {
            OneSeg.iCalc_ContMAXDigit = Convert.ToUInt16(OneSeg.sContStart.Length > OneSeg.sContStop.Length?OneSeg.sContStart.Length: OneSeg.sContStop.Length);

            int iContStart;
            int iContStop;
            int iContStep;

            iContStart = 0;
            iContStop = 0;
            iContStep = 1;

            iCalc_Cont_DECStartStopStep(OneSeg, ref iContStart, ref iContStop, ref iContStep);

            if (OneSeg.iContStep == 0)
            {
                MessageBox.Show("連續數字，間隔為0");
                OneSeg.iContStep = 1;

            }

            int last;
            last = 0;

            if (iContStop >= iContStart)
            {
                last = iContStop - iContStart + 1;
            }
            else
            {
                last = iContStart - iContStop + 1;
            }

            OneSeg.iCalc_ContMul = Convert.ToUInt16((last + OneSeg.iContStep - 1) / OneSeg.iContStep);

        }

        /// <summary>
        /// Parses start and stop by iContType, and any other type leaves the caller's values
        /// untouched. Digits invalid for the base make Convert.ToInt32 throw FormatException. The
        /// returned step takes the sign of the direction: hex "F" to "A" gives 15 and 10 with step
        /// -iContStep.
        /// </summary>
        public static void iCalc_Cont_DECStartStopStep(struct_Seg OneSeg, ref int iContStart, ref int iContStop, ref int iContStep)
        {
            switch (OneSeg.iContType)
            {
                case 1: //Oct
                    iContStart = Convert.ToInt32(OneSeg.sContStart, 8);
                    iContStop = Convert.ToInt32(OneSeg.sContStop, 8);
                    break;
                case 2: //Dec
                    iContStart = Convert.ToInt32(OneSeg.sContStart, 10);
                    iContStop = Convert.ToInt32(OneSeg.sContStop, 10);
                    break;
                case 3: //Hex
                    iContStart = Convert.ToInt32(OneSeg.sContStart, 16);
                    iContStop = Convert.ToInt32(OneSeg.sContStop, 16);
                    break;
                case 4: //ASCII
                    iContStart = Common.RetAsciiCode(OneSeg.sContStart);
                    iContStop = Common.RetAsciiCode(OneSeg.sContStop);
                    break;

            }

            if (iContStart <= iContStop)
            {
                iContStep = OneSeg.iContStep;
            }
            else
            {
                iContStep = -OneSeg.iContStep;

            }
        }

        /// <summary>
        /// Reads OneSeg.Line[0], so the segment needs at least one Line entry. A zero iSegLength
        /// falls back to iSEGLENGTH_MAX.
        /// </summary>
        public static ushort iCalc_nLineMAX(struct_Seg OneSeg)
        {

            int iHeight;

            iHeight = stSet.iPrintHeight - iMARGIN_PIXEL_TB * 2;

            int iLength;
            iLength = (OneSeg.iSegLength == 0 ? iSEGLENGTH_MAX : OneSeg.iSegLength) * Common.iDPI / 254 - iMARGIN_PIXEL_LR * 2;

            int iCharVSpace;
            int iFontHeight1st;
            int iNLine;

            iCharVSpace = OneSeg.iCharVSpace;
            // A first line without a font height uses the second-to-last entry of stFontHeight.
            iFontHeight1st = OneSeg.Line[0].iFontHeight == 0?stFontHeight.iItemValue[stFontHeight.iItemValue.Length - 2]: OneSeg.Line[0].iFontHeight;
            // n lines need n font heights and n - 1 gaps, so n = (space + gap) / (height + gap).
            // For example, 200 px with font 40 and gap 10 gives 210 / 50 = 4 lines using 190 px.
            // iCharHV 2 stacks lines along the segment length, and any other value stacks them
            // along the print height.
            iNLine = OneSeg.iCharHV == 2 ? (iLength + iCharVSpace) / (iFontHeight1st + iCharVSpace) : (iHeight + iCharVSpace) / (iFontHeight1st + iCharVSpace);

            return Convert.ToUInt16(iNLine);

        }
    }
}
