/*
 * Fills the text and bitmap data of print segments for a label printer form. ReplaceFuncVariable
 * swaps placeholder tokens in a segment's text for live values from Common.MCU, Common.PCID, the
 * shared stDevConfig and the clock. iCalcNCS and SplitCharString then cut the text into runs of
 * equal attribute, where a newline starts a new run. bBarCode1D and bIsTESTPTN classify segment
 * text. iGetTESTPTN_BP reports a test pattern's dot width, and MakePR_TESTPTN hands the segment to
 * a builder that writes block 0 of a PR_Segment as one hex string per bitmap column; both read
 * print type and MS from frm_Main.stSet, so their widths have to stay in step.
 */
using System;
using System.Data;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using ExtensionMethods;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System.Drawing.Imaging;

namespace BriroNix
{
    public partial class frm_Print : System.Windows.Forms.Form
    {
        /// <summary>
        /// Takes the segment by ref so the rewritten text and attribute string reach the caller.
        /// Each token is checked on its own, so one text can hold several tokens. The serial-number
        /// and calibration replacements also reset sTextAttrib to one '-' per character, keeping it
        /// as long as the text, which SplitCharString needs because it reads the attribute at the
        /// same index as the text.
        /// </summary>
        public static void ReplaceFuncVariable( ref struct_Seg OneSeg)
        {
            if(OneSeg.sText.Contains("##.#℃"))
            {
                // The reading is stored in the shared dTPHTemperature field as well as used here,
                // and is printed with one decimal, so 23.46 becomes "23.5℃".
                dTPHTemperature = Common.GetTPHTemperature();
                OneSeg.sText = OneSeg.sText.Replace("##.#℃", dTPHTemperature.ToString("0.0") + "℃");
                // For firmware IDs ET43 and ET44 the traditional-character label is swapped for
                // its simplified form; the darkness label below gets the same treatment.
                if(Common.MCU.sFWID == "ET43" || Common.MCU.sFWID == "ET44")
                {
                    OneSeg.sText = OneSeg.sText.Replace("溫度", "温度");
                }
            }
            if(OneSeg.sText.Contains("[TPSN####]"))
            {                
                // A null printer serial prints as a row of dashes; the core serial below falls
                // back to the same dashes when it is empty rather than null.
                OneSeg.sText = OneSeg.sText.Replace("[TPSN####]", Common.MCU.sPrinterSN==null?"----------":Common.MCU.sPrinterSN);
                OneSeg.sTextAttrib = new string('-', OneSeg.sText.Length);
            }
            if(OneSeg.sText.Contains("[CORE#]"))
            {
                OneSeg.sText = OneSeg.sText.Replace("[CORE#]", Common.MCU.sCORESN.Length==0?"----------":Common.MCU.sCORESN);
                OneSeg.sTextAttrib = new string('-', OneSeg.sText.Length);
            }
            string sFindStr = "水平:###";
            // Both calibration strings are built before the Contains check, so the conversion runs
            // even when the token is absent.
            string sCalib_H = "水平:" + Common.ConvertSignedBytetoString(Common.MCU.Calib_H);
            if (OneSeg.sText.Contains(sFindStr))
            {
                OneSeg.sText = OneSeg.sText.Replace(sFindStr, sCalib_H);
                OneSeg.sTextAttrib = new string('-', OneSeg.sText.Length);
            }
            sFindStr = "垂直:###";
            string sCalib_V = "垂直:" + Common.ConvertSignedBytetoString(Common.MCU.Calib_V);
            if (OneSeg.sText.Contains(sFindStr))
            {
                OneSeg.sText = OneSeg.sText.Replace(sFindStr, sCalib_V);
                OneSeg.sTextAttrib = new string('-', OneSeg.sText.Length);
            }
            Int16 iCalibDarkness;
            Int16 iOffsetDarkness;
            String sDarkness;
            if(OneSeg.sText.Contains("濃度:##/##"))
            {
                // When the MCU is online, stDevConfig is passed by ref to
                // Get_Read_Device_Configuration; otherwise the value already held in the shared
                // stDevConfig field is printed.
                if(Common.MCU.bMCUOnline)
                {
                    Common.Get_Read_Device_Configuration(ref stDevConfig);
                }
                // Both bytes are turned into signed 16-bit values so the sign can be written
                // explicitly in the string below.
                iCalibDarkness = Common.ConvertSignedBytetoInt16(Common.MCU.Calib_Darkness);
                iOffsetDarkness = Common.ConvertSignedBytetoInt16(stDevConfig.OffsetDarkness);
                // iCalibDarkness is written as a single hex digit and iOffsetDarkness in decimal,
                // each with an explicit sign. For example, iCalibDarkness = 12 and iOffsetDarkness
                // = -2 give "濃度:+C/-2".
                sDarkness = "濃度:" + (iCalibDarkness <0?"-":"+") + Math.Abs(iCalibDarkness).ToString("X1") + "/" + (iOffsetDarkness <0?"-":"+") + Math.Abs(iOffsetDarkness);
                OneSeg.sText = OneSeg.sText.Replace("濃度:##/##", sDarkness);
                if (Common.MCU.sFWID == "ET43" || Common.MCU.sFWID == "ET44")
                {
                    OneSeg.sText = OneSeg.sText.Replace("濃度", "浓度");
                }
            }

            string FW;
            if(OneSeg.sText.Contains("FW:##.##"))
            {
                FW = null;
                // An empty firmware version prints as "FW:--.--" so the token is still replaced.
                if(Common.MCU.sFirmwareVer.Length == 0)
                {
                    FW = "FW:--.--";
                }
                else
                {
                    FW = "FW:" + Common.MCU.sFirmwareVer;
                }
                OneSeg.sText = OneSeg.sText.Replace("FW:##.##", FW);
            }

            if(OneSeg.sText.Contains("SW:#.##.##"))
            {
                String SW;
                // Drops the first two characters and the last one of PCID.SW; for a 10-character
                // value the 7 characters at index 2 to 8 are kept. PCID.SW must be at least 3
                // characters long or Substring throws.
                SW = "SW:" + Common.PCID.SW.Substring(2 , Common.PCID.SW.Length - 3);
                OneSeg.sText = OneSeg.sText.Replace("SW:#.##.##", SW);
            }

            if(OneSeg.sText.Contains("yyyy/MM/dd HH:mm:ss"))
            {
                // Replaces the literal format pattern in the text with the current local time
                // written in that same pattern.
                OneSeg.sText = OneSeg.sText.Replace("yyyy/MM/dd HH:mm:ss", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// Counts the character runs SplitCharString yields, which is the NCS value for the
        /// segment. Each pass moves iCharStart past the run just found. Example: text "AB\nC" with
        /// attributes "aa-b" gives "AB" (attribute a), then the call skips the newline and returns
        /// "C" (attribute b), so the result is 2. Empty text returns 0.
        /// </summary>
        public static UInt16 iCalcNCS(struct_Seg OneSeg)
        {
            UInt16 iNCS = 0;
            int iCharStart = 0;
            int iCharLength = 0;
            string sCSAttrib = null;
            bool bNowNewLine = false;
            iCharStart = 0;
            // A trailing newline still counts: for "A\n" the second call skips the newline, finds
            // nothing and returns length 0, so the result is 2.
            while (iCharStart < OneSeg.sText.Length)
            {
                SplitCharString(OneSeg.sText, OneSeg.sTextAttrib, ref iCharStart, ref iCharLength, ref sCSAttrib, ref bNowNewLine);
                iNCS = (UInt16)(iNCS + 1);
                iCharStart = iCharStart + iCharLength;
            }

            return iNCS;
        }

        /// <summary>
        /// Precondition: iCharStart is below sText.Length and sAttrib is at least as long as sText,
        /// because both are read by index. On return iCharStart may have moved past a leading
        /// newline, and the caller adds iCharLength to reach the next run.
        /// </summary>
        public static void SplitCharString(string sText, string sAttrib, ref int iCharStart, ref int iCharLength, ref string sCSAttrib, ref bool bNowNewLine)
        {
            //分割字串
            //傳入字串 sText
            //      位置 iCharStart
            //      Attrib sAttrib
            //回復拆解後的字串長度 iCharLength
            //      Attrib sCSAttrib
            //  若遇到換行字元;; 僅回傳換行字元出現在第一個字
            if (sText.Substring(iCharStart , 1) == "\n")
            {
                // A newline only counts at the start of a run; it is skipped here and reported
                // through bNowNewLine so the caller can begin a new line.
                iCharStart++;
                bNowNewLine = true;
            }
            else
            {
                bNowNewLine = false;
            }
            // Resets the outputs so a run that finds no characters after a skipped newline ends
            // with length 0 and an empty attribute.
            iCharLength = 0;
            sCSAttrib = "";
            while (iCharStart + iCharLength < sText.Length)
            {
                if (iCharLength == 0)
                {
                    // The attribute of the run's first character sets the attribute that every
                    // later character must share.
                    sCSAttrib = sAttrib.Substring(iCharStart , 1);
                }
                if (sText.Substring(iCharStart + iCharLength , 1) == "\n")
                {
                    break;
                }
                // The run stops at the first character whose attribute differs, or at the next
                // newline, whichever comes first.
                if (sAttrib.Substring(iCharStart + iCharLength , 1) != sCSAttrib)
                {
                    break;
                }

                iCharLength++;
            }
        }

        /// <summary>
        /// Needs the prefix plus at least one more character: "CODE128:" is 8 characters, so the
        /// length must be 9 or more, and "CODE39:" is 7, so 8 or more. "CODE39:" alone returns
        /// false.
        /// </summary>
        public static bool bBarCode1D(string s)
        {
            bool bRslt = false;
            if (bLeftStringEqual(s, "CODE128:") && s.Length >= 9)
            {
                bRslt = true;
            }
            else if (bLeftStringEqual(s, "CODE39:") && s.Length >= 8)
            {
                bRslt = true;
            }
            return bRslt;
        }
        
        /// <summary>
        /// Returns false when s is shorter than the prefix, so Substring is never called past the
        /// end of s.
        /// </summary>
        public static bool bLeftStringEqual(string s, string sTarget)
        {
            bool bRslt = false;
            if (s.Length >= sTarget.Length)
            {
                if (s.Substring(0 , sTarget.Length) == sTarget)
                {
                    bRslt = true;
                }
            }
            return bRslt;
        }        

        /// <summary>
        /// TESTPTN2 and TESTPTN3 must match exactly, while the other numbers match by prefix so
        /// parameter digits may follow. For example "TESTPTN512" is accepted and "TESTPTN2X" is
        /// not. Strings shorter than 8 characters return false.
        /// </summary>
        public static bool bIsTESTPTN(string s)
        {
            bool bRslt = false;
            if(s.Length >= 8)
            {
                if(s.Substring(0 , 8) == "TESTPTN1")
                {
                    bRslt = true;
                }
                else if(s == "TESTPTN2")
                {
                    bRslt = true;
                }
                else if(s == "TESTPTN3")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN4")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN5")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN6")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN7")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN8")
                {
                    bRslt = true;
                }
                else if(s.Substring(0 , 8) == "TESTPTN9")
                {
                    bRslt = true;
                }
                else
                {
                    bRslt = false;
                }
            }
            else
            {
                bRslt = false;
            }
            return bRslt;
        }

        /// <summary>
        /// Returns the dot width each test pattern uses, matching the BP that the builders set on
        /// block 0. Unknown names return 0. TESTPTN7's width comes from its two parameter digits
        /// instead of being fixed.
        /// </summary>
        public static UInt16 iGetTESTPTN_BP(string s)
        {
            UInt16 iWidth = 0;
            if(s.Length >= 8)
            {
                if(s.Substring(0 , 8) == "TESTPTN1")
                {
                    iWidth = 128;
                    // With print type 1, MS 0 narrows the pattern to 64 dots and MS 1 to 96; MS 2
                    // and every other value keep 128. MakeTestPtn6 uses the same switch.
                    if(frm_Main.stSet.iPrintType == 1)
                    {
                        switch(frm_Main.stSet.MS)
                        {
                            case 2:
                                break;
                            case 0:
                                iWidth = 64;
                                break;
                            case 1:
                                iWidth = 96;
                                break;
                            default:

                                break;
                        }
                    }
                }
                else if(s == "TESTPTN2")
                {
                    iWidth = 128;
                }
                else if(s == "TESTPTN3")
                {
                    iWidth = 180;
                }
                else if(s.Substring(0 , 8) == "TESTPTN4")
                {
                    iWidth = 150;
                }
                else if(s.Substring(0 , 8) == "TESTPTN5")
                {
                    iWidth = 166;
                }
                else if(s.Substring(0 , 8) == "TESTPTN6")
                {
                    iWidth = 128;
                    if(frm_Main.stSet.iPrintType == 1)
                    {
                        switch(frm_Main.stSet.MS)
                        {
                            case 2:
                                break;
                            case 0:
                                iWidth = 64;
                                break;
                            case 1:
                                iWidth = 96;
                                break;
                            default:

                                break;
                        }
                    }
                }
                else if(s.Substring(0 , 8) == "TESTPTN8")
                {
                    iWidth = 60;
                }
                else if(s.Substring(0 , 8) == "TESTPTN9")
                {
                    iWidth = 180;
                }
                else if(s.Substring(0 , 8) == "TESTPTN7")
                {
                    string sCmd = s;
                    int iBP = 10;
                    int iGap = 3;
                    int iGap2 = 1;
                    int iValue;
                    bool bValue;
                    // The ninth character is the first gap digit and the tenth the second; a
                    // missing character keeps its default.
                    if(sCmd.Length >= 8 + 1)
                    {
                        // TryParse leaves the default in place for a non-digit, and the range
                        // check turns 0 back into the default too.
                        bValue = int.TryParse(sCmd.Substring(8 , 1) , out iValue);
                        if(bValue)
                        {
                            iGap = Convert.ToInt16(iValue);
                        }
                        if(iGap < 1 || iGap > 9)
                        {
                            iGap = 3;
                        }
                    }
                    if(sCmd.Length >= 8 + 2)
                    {
                        bValue = int.TryParse(sCmd.Substring(9 , 1) , out iValue);
                        if(bValue)
                        {
                            iGap2 = Convert.ToInt16(iValue);
                        }
                        if(iGap2 < 1 || iGap2 > 9)
                        {
                            iGap2 = 1;
                        }
                    }
                    // Example: "TESTPTN724" gives 10 × 2 × 4 = 80 dots, and a bare "TESTPTN7"
                    // gives 10 × 3 × 1 = 30.
                    iWidth = Convert.ToUInt16(iBP * iGap * iGap2);
                }
            }
            return iWidth;
        }

        /// <summary>
        /// The segment text must have at least 8 characters, because its first 8 are taken with
        /// Substring. A text of that length that names no known pattern, such as "TESTPTN2X",
        /// leaves the segment unchanged.
        /// </summary>
        public static void MakePR_TESTPTN(PR_Segment PR_Segment , struct_Seg OneSeg)
        {
            if(OneSeg.sText.Substring(0 , 8) == "TESTPTN1")
            {
                MakeTestPtn1(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText == "TESTPTN2")
            {
                MakeTestPtn2(PR_Segment);
            }
            else if(OneSeg.sText == "TESTPTN3")
            {
                MakeTestPtn3(PR_Segment);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN4")
            {
                MakeTestPtn4(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN5")
            {
                MakeTestPtn5(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN6")
            {
                MakeTestPtn6(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN7")
            {
                MakeTestPtn7(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN8")
            {
                MakeTestPtn8(PR_Segment, OneSeg.sText);
            }
            else if(OneSeg.sText.Substring(0 , 8) == "TESTPTN9")
            {
                MakeTestPtn9(PR_Segment, OneSeg.sText);
            }
        }

        /// <summary>
        /// Builds a 128-dot-wide, 128-dot-tall bitmap in block 0 together with a single text run.
        /// The bitmap has 64 distinct column patterns, and each one is written to two neighbouring
        /// columns.
        /// </summary>
        public static void MakeTestPtn2(PR_Segment PR_Segment)
        {
            //TESTPTN2  128條紋測試
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;
            // Block 0 :
            PR_Segment.BK[0].BP = 128;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;
            String sTxtHexCode = "";
            // The run's code is the UTF-16 big-endian hex of the digit, so "3" becomes "0033".
            Byte[ ] arrbyInput = System.Text.Encoding.BigEndianUnicode.GetBytes("3");
            for(int e = 0 ; e < arrbyInput.Length ; e++)
            {
                sTxtHexCode = sTxtHexCode + Convert.ToString(arrbyInput[e] , 16).ToUpper().PadLeft(2 , '0');
            }
            //文字
            PR_Segment.BK[0].CS[0].CSB = 0;
            PR_Segment.BK[0].CS[0].CSOX = 0;
            PR_Segment.BK[0].CS[0].CSOY = 32;
            PR_Segment.BK[0].CS[0].CSFT = 16;
            PR_Segment.BK[0].CS[0].CSFS = 0;
            PR_Segment.BK[0].CS[0].CSLO = 0;
            PR_Segment.BK[0].CS[0].CSLS = 1;
            PR_Segment.BK[0].CS[0].CSCW = 1;
            PR_Segment.BK[0].CS[0].CS69 = 0;
            PR_Segment.BK[0].CS[0].CSNC = 1;
            PR_Segment.BK[0].CS[0].CSCD = sTxtHexCode;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = 128;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            // The loop below writes BXD entries 0 to 127, so the array must hold BSX entries after
            // this call.
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD , PR_Segment.BK[0].BM[0].BSX);
            byte[ ] arrByteTestPtn = new byte[8];
            // Each pass fills an 8-byte buffer that covers the top 64 dots of one column pair.
            for(int x = 0 ; x < 64 ; x++)
            {
                for(int e = 0 ; e < arrByteTestPtn.Length ; e++)
                {
                    arrByteTestPtn[e] = 0;
                }
                // Example: x = 8 sets every dot from 8 to 63. x = 3 sets dot 3 and then dots 8,
                // 16, …, 56, the multiples of 8 from x upward.
                if(x % 8 == 0)
                {
                    for(int i = x ; i < 64 ; i++)
                    {
                        {
                            arrByteTestPtn[i / 8] |= bit_mask[i % 8];
                        }
                    }
                }
                else
                {
                    {
                        arrByteTestPtn[x / 8] |= bit_mask[x % 8];
                    }
                    for(int m = x ; m < 64 ; m++)
                    {
                        if (m % 8 == 0)
                        {
                            arrByteTestPtn[m / 8] |= bit_mask[m % 8];
                        }
                    }
                }
                // Dot 63 is set in every column, whatever x is.
                arrByteTestPtn[7] |= bit_mask[7];
                String sHex = "";
                for(int e = 0 ; e < arrByteTestPtn.Length ; e++)
                {
                    sHex = sHex + Convert.ToString(arrByteTestPtn[e] , 16).ToUpper().PadLeft(2 , '0');
                }
                // Appends the 8 bytes in reverse order, each passed through bitreverse, so each
                // column string is 16 bytes long, matching BSY = 128.
                for(int e = 0 ; e < arrByteTestPtn.Length ; e++)
                {
                    sHex = sHex + Convert.ToString(bitreverse(arrByteTestPtn[arrByteTestPtn.Length - 1 - e]) , 16).ToUpper().PadLeft(2 , '0');
                    bitreverse(arrByteTestPtn[arrByteTestPtn.Length - 1 - e]);
                    ExtensionMethods.MyExtensions.bitreverse(arrByteTestPtn[arrByteTestPtn.Length - 1 - e]);
                }
                // Column x of the loop fills bitmap columns 2x and 2x+1, so x = 0 to 63 covers all
                // 128 columns.
                PR_Segment.BK[0].BM[0].BXD[2 * x].BXBT = sHex;
                PR_Segment.BK[0].BM[0].BXD[2 * x + 1].BXBT = sHex;
            }
        }

        /// <summary>
        /// Builds a 180-column, 128-dot bitmap from two fixed column strings, along with the same
        /// single text run as TESTPTN2.
        /// </summary>
        public static void MakeTestPtn3(PR_Segment PR_Segment)
        {
            //TESTPTN3  180水平直紋測試
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;
            // Block 0 :
            PR_Segment.BK[0].BP = 180;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;
            String sTxtHexCode = "";
            Byte[ ] arrbyInput = System.Text.Encoding.BigEndianUnicode.GetBytes("3");
            for (int e = 0 ; e < arrbyInput.Length ; e++)
            {
                sTxtHexCode = sTxtHexCode + Convert.ToString(arrbyInput[e] , 16).ToUpper().PadLeft(2 , '0');
            }
            //文字
            PR_Segment.BK[0].CS[0].CSB = 0;
            PR_Segment.BK[0].CS[0].CSOX = 0;
            PR_Segment.BK[0].CS[0].CSOY = 32;
            PR_Segment.BK[0].CS[0].CSFT = 16;
            PR_Segment.BK[0].CS[0].CSFS = 0;
            PR_Segment.BK[0].CS[0].CSLO = 0;
            PR_Segment.BK[0].CS[0].CSLS = 1;
            PR_Segment.BK[0].CS[0].CSCW = 1;
            PR_Segment.BK[0].CS[0].CS69 = 0;
            PR_Segment.BK[0].CS[0].CSNC = 1;
            PR_Segment.BK[0].CS[0].CSCD = sTxtHexCode;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = 180;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD , PR_Segment.BK[0].BM[0].BSX);
            // Columns alternate in blocks of 8: solid columns, then columns with alternating bytes
            // set, which makes horizontal stripes. Each column holds 16 bytes, the 128 dots of BSY.
            for(int x = 0 ; x < PR_Segment.BK[0].BM[0].BSX ; x++)
            {
                if(x / 8 % 2 == 0)
                {
                    PR_Segment.BK[0].BM[0].BXD[x].BXBT = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";
                }
                else
                {
                    PR_Segment.BK[0].BM[0].BXD[x].BXBT = "FF00FF00FF00FF00FF00FF00FF00FF00";
                }
            }
        }

        /// <summary>
        /// Draws nested diamonds around the point (74, 63) on a 150 by 128 dot bitmap, with a
        /// horizontal line through the centre. The ninth and tenth characters set P1 and P2, which
        /// choose the diamonds that are drawn.
        /// </summary>
        public static void MakeTestPtn4(PR_Segment PR_Segment, string sText)
        {
            //TESTPTN4  150鷹眼測試
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;

            int P1 = 1;
            int P2 = 2;

            // Each digit is converted with Convert.ToInt16, and values outside 1 to 8 fall back to
            // the defaults 1 and 2.
            if (sText.Length >= 8 + 1)
            {
                P1 = Convert.ToInt16(sText.Substring(8 , 1));
                if(P1 < 1 || P1 >= 9)
                {
                    P1 = 1;
                }
            }
            if(sText.Length >= 8 + 2)
            {
                P2 = Convert.ToInt16(sText.Substring(9 , 1));
                if(P2 < 1 || P2 >= 9)
                {
                    P2 = 2;
                }
            }

            UInt16 iCenterX = 150 / 2 - 1;
            UInt16 iCenterY = 128 / 2 - 1;
            // Buffer index [column, byte]: 16 bytes per column cover the 128 dots, and dot Y sits
            // in byte Y / 8 under bit_mask[Y % 8].
            byte[ , ] arrByteBuf = new byte[150 , 16];
            for(int R = 0 ; R < 150 ; R++)
            {
                for(int byte_index = 0 ; byte_index < 16 ; byte_index++)
                {
                    arrByteBuf[R , byte_index] = 0;
                }
            }
            // Column 149, the last one, is filled solid.
            for(int byte_index = 0 ; byte_index < 16 ; byte_index++)
            {
                arrByteBuf[149 , byte_index] = 255;
            }

            // Radii run from 63 down to 29, and a radius is drawn when j / P1 % P2 == 0. With the
            // defaults that means every even radius from 62 to 30. With P1 = 2 and P2 = 2 the
            // radii are 60, 61, 56, 57 and so on.
            for(int j = 63 ; j > 28 ; j--)
            {
                if(j / P1 % P2 == 0)
                {                   
                    for(int i = 0 ; i < j ; i++)
                    {
                        int X;
                        int Y;
                        // For each i, one point is plotted in each quadrant at (cx ± i, cy ± (j −
                        // i)); i = 0 gives the top and bottom tips. Points outside the bitmap are
                        // dropped by the bounds checks.
                        X = iCenterX + i;
                        Y = iCenterY + j - i;
                        if(X >= 0 && X < 150 && Y >= 0 && Y < 128)
                        {                            
                            arrByteBuf[X , Y / 8] |= bit_mask[Y % 8];
                        }
                        X = iCenterX - i;
                        Y = iCenterY + j - i;
                        if(X >= 0 && X < 150 && Y >= 0 && Y < 128)
                        {
                            arrByteBuf[X , Y / 8] |= bit_mask[Y % 8];
                        }
                        X = iCenterX + i;
                        Y = iCenterY - j + i;
                        if(X >= 0 && X < 150 && Y >= 0 && Y < 128)
                        {
                            arrByteBuf[X , Y / 8] |= bit_mask[Y % 8];
                        }
                        X = iCenterX - i;
                        Y = iCenterY - j + i;
                        if(X >= 0 && X < 150 && Y >= 0 && Y < 128)
                        {
                            arrByteBuf[X , Y / 8] |= bit_mask[Y % 8];
                        }
                    }
                }
            }
            // The centre row is set only where a column lies 28 or more dots from the centre,
            // which leaves the middle clear for the text run.
            for(int X = 0 ; X < 150 ; X++)
            {
                if (Math.Abs(X - iCenterX) >= 28)
                {
                    arrByteBuf[X , iCenterY / 8] |= bit_mask[iCenterY % 8];
                }
            }

            PR_Segment.SR = 0;
            PR_Segment.SO = 0;
            // Block 0 :
            PR_Segment.BK[0].BP = 150;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;
            String sTxtHexCode = "0041";
            //文字
            PR_Segment.BK[0].CS[0].CSB = 0;
            // Places the single character near the pattern's centre using the two size values at
            // index N_FONTS - 4 of stFontHeight, matching CSFS 4. The text code is given directly
            // as hex rather than encoded from a string.
            PR_Segment.BK[0].CS[0].CSOX = Convert.ToUInt16((150 - frm_Main.stFontHeight.iItemValue2[frm_Main.N_FONTS - 4]) / 2);
            PR_Segment.BK[0].CS[0].CSOY = Convert.ToUInt16(iCenterY - frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS - 4] / 2);
            PR_Segment.BK[0].CS[0].CSFT = 16;
            PR_Segment.BK[0].CS[0].CSFS = 4;
            PR_Segment.BK[0].CS[0].CSLO = 0;
            PR_Segment.BK[0].CS[0].CSLS = 0;
            PR_Segment.BK[0].CS[0].CSCW = 1;
            PR_Segment.BK[0].CS[0].CS69 = 0;
            PR_Segment.BK[0].CS[0].CSNC = 1;
            PR_Segment.BK[0].CS[0].CSCD = sTxtHexCode;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = 150;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 3;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD , PR_Segment.BK[0].BM[0].BSX);
            // Each column's 16 buffer bytes become a 32-character hex string.
            for(int i = 0 ; i < PR_Segment.BK[0].BM[0].BSX ; i++)
            {
                String sHex = "";
                for(int byte_index = 0 ; byte_index < 16 ; byte_index++)
                {
                    sHex = sHex + Convert.ToString(arrByteBuf[i , byte_index] , 16).ToUpper().PadLeft(2 , '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sHex;
            }


        }

        /// <summary>
        /// Fills 166 columns, each either fully set or fully clear. The ninth and tenth characters
        /// give P1 and P2 in the range 1 to 8, with defaults 1 and 2.
        /// </summary>
        public static void MakeTestPtn5(PR_Segment PR_Segment, string sText)
        {
            //TESTPTN5  垂直線測試
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;

            int P1 = 1;
            int P2 = 2;

            if(sText.Length >= 8 + 1)
            {
                P1 = Convert.ToInt16(sText.Substring(8 , 1));
                if (P1 < 1 || P1 >= 9)
                {
                    P1 = 1;
                }
            }
            if(sText.Length >= 8 + 2)
            {
                P2 = Convert.ToInt16(sText.Substring(9 , 1));
                if (P2 < 1 || P2 >= 9)
                {
                    P2 = 2;
                }
            }

            // Block 0 :
            PR_Segment.BK[0].BP = 166;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;
            String sTxtHexCode = "";
            Byte[ ] arrbyInput = System.Text.Encoding.BigEndianUnicode.GetBytes("3");
            for(int e = 0 ; e < arrbyInput.Length ; e++)
            {
                sTxtHexCode = sTxtHexCode + Convert.ToString(arrbyInput[e] , 16).ToUpper().PadLeft(2 , '0');
            }
            //文字
            PR_Segment.BK[0].CS[0].CSB = 0;
            PR_Segment.BK[0].CS[0].CSOX = 0;
            PR_Segment.BK[0].CS[0].CSOY = 32;
            PR_Segment.BK[0].CS[0].CSFT = 16;
            PR_Segment.BK[0].CS[0].CSFS = 0;
            PR_Segment.BK[0].CS[0].CSLO = 0;
            PR_Segment.BK[0].CS[0].CSLS = 1;
            PR_Segment.BK[0].CS[0].CSCW = 1;
            PR_Segment.BK[0].CS[0].CS69 = 0;
            PR_Segment.BK[0].CS[0].CSNC = 1;
            PR_Segment.BK[0].CS[0].CSCD = sTxtHexCode;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            // BSX takes its value from BP, so the bitmap is exactly as wide as the block.
            PR_Segment.BK[0].BM[0].BSX = PR_Segment.BK[0].BP;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD , PR_Segment.BK[0].BM[0].BSX);
            // Column i is solid when i / P1 % P2 == 0. The defaults alternate single columns. With
            // P1 = 2 and P2 = 3, columns 0 and 1 are solid, 2 to 5 are blank, and 6 and 7 are
            // solid again.
            for(int i = 0 ; i < PR_Segment.BK[0].BM[0].BSX ; i++)
            {
                if(i / P1 % P2 == 0)
                {
                    PR_Segment.BK[0].BM[0].BXD[i].BXBT = "FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFF";                    
                }
                else
                {
                    PR_Segment.BK[0].BM[0].BXD[i].BXBT = "00000000000000000000000000000000";
                }
            }
        }

        /// <summary>
        /// Draws nested square outlines across the full print width, with no text run. An optional
        /// third digit also changes the block darkness and writes a darkness offset to the device
        /// configuration.
        /// </summary>
        public static void MakeTestPtn6(PR_Segment PR_Segment, string sText)
        {
            //TESTPTN6  面測試
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;
            PR_Segment.IOY = 1;

            int P1 = 1;
            int P2 = 2;
            int P3 = 3;

            if(sText.Length >= 8 + 1)
            {
                P1 = Convert.ToInt16(sText.Substring(8 , 1));
                if (P1 < 1 || P1 >= 9)
                {
                    P1 = 1;
                }
            }
            if(sText.Length >= 8 + 2)
            {
                P2 = Convert.ToInt16(sText.Substring(9 , 1));
                if (P2 < 1 || P2 >= 9)
                {
                    P2 = 2;
                }
            }
            // BDK stays 0 unless the text carries a third digit.
            PR_Segment.BK[0].BDK = 0;
            // The eleventh character sets P3 in the range 0 to 6, defaulting to 3. It becomes BDK,
            // and P3 − 3, a value from −3 to 3, is stored as OffsetDarkness; for example
            // "TESTPTN125" stores +2.
            if(sText.Length >= 8 + 3)
            {
                P3 = Convert.ToInt16(sText.Substring(10 , 1));
                if (P3 < 0 || P3 > 6)
                {
                    P3 = 3;
                }
                PR_Segment.BK[0].BDK = Convert.ToUInt16(P3);

                // When the MCU is online the configuration is read first, so the write below only
                // alters the darkness offset on top of the device's current values. Offline, the
                // shared stDevConfig held in memory is written.
                if(Common.MCU.bMCUOnline)
                {
                    Common.Get_Read_Device_Configuration(ref stDevConfig);
                }
                stDevConfig.OffsetDarkness = Common.ConvertSignedInttoByte(P3 - 3);
                Common.Set_Set_Device_Configuration(stDevConfig);

            }

            // Block 0 :
            UInt16 iPrintWidth = 128;
            // Uses the same width rule as iGetTESTPTN_BP for TESTPTN6: 128 dots, or 64 and 96 for
            // MS 0 and 1 when the print type is 1.
            if(frm_Main.stSet.iPrintType == 1)
            {
                switch(frm_Main.stSet.MS)
                {
                    case 2:
                        break;
                    case 0:
                        iPrintWidth = 64;
                        break;
                    case 1:
                        iPrintWidth = 96;
                        break;
                    default:
                        break;
                }
            }
            UInt16 iH;
            iH = iPrintWidth;
            // The bitmap is square, iPrintWidth columns by iH dots, and iW is the number of bytes
            // per column; 64 dots give 8 bytes.
            UInt16 iW = Convert.ToUInt16(iH / 8);

            byte[ , ] arrByteBuf = new byte[iPrintWidth , iW];
            int R, byte_index;
            for(R = 0 ; R < iPrintWidth ; R++)
            {
                for( byte_index = 0 ; byte_index < iW ; byte_index++)
                {
                    arrByteBuf[R , byte_index] = 0;
                }
            }
            //以下為製作條紋測試圖樣
            for(int j = 0 ; j < iPrintWidth / 2 ; j++)
            {
                // Inset j draws a square outline when j / P1 % P2 == 0. At width 64 with the
                // defaults, the outlines are at insets 0, 2, …, 30.
                if(j / P1 % P2 == 0)
                {                   
                    for(int i = j ; i <= iPrintWidth - 1 - j ; i++)
                    {
                        // The first two lines set dot rows j and width−1−j across the columns from
                        // j to width−1−j. The last two set every dot from j to width−1−j in
                        // columns j and width−1−j.
                        arrByteBuf[i , j / 8] |= bit_mask[j % 8];
                        arrByteBuf[i , (iPrintWidth - 1 - j) / 8] |= bit_mask[(iPrintWidth - 1 - j) % 8];
                        arrByteBuf[j , i / 8] |= bit_mask[i % 8];
                        arrByteBuf[iPrintWidth - 1 - j , i / 8] |= bit_mask[i % 8];
                    }
                }
            }

            PR_Segment.BK[0].BP = iPrintWidth;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BF.BFT = 0;
            //文字
            PR_Segment.BK[0].NCS = 0;
            // No text run is sent, so NCS 0 and a null CS go together.
            PR_Segment.BK[0].CS = null;
            //點陣資料
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            // Centres a narrower square vertically in the 128-dot height: a 64-dot pattern gets
            // offset 32, a 96-dot one 16, and a 128-dot one 0.
            PR_Segment.BK[0].BM[0].BOY = Convert.ToUInt16((128 - iH) / 2);
            PR_Segment.BK[0].BM[0].BSX = PR_Segment.BK[0].BP;
            PR_Segment.BK[0].BM[0].BSY = iH;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD , PR_Segment.BK[0].BM[0].BSX);

            // Each column is written as iW bytes of hex, so the string length follows the chosen
            // width: 16 characters at 64 dots and 32 at 128.
            for(int i = 0 ; i < PR_Segment.BK[0].BM[0].BSX ; i++)
            {
                String sHex = "";
                for( byte_index = 0 ; byte_index < iW ; byte_index++)
                {
                    sHex = sHex + Convert.ToString(arrByteBuf[i , byte_index] , 16).ToUpper().PadLeft(2 , '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sHex;
            }
        }

    }
    
}
