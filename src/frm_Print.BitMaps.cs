/*
 * Builds PR_Segment print descriptions and, for image segments, sends them through
 * SendMCUOneSegment. Each bitmap column holds up to 128 dots, packed eight to a byte and stored as
 * a hex string in a BXD entry. Three test builders draw a stripe pattern, a numbered ruler and a
 * QR-plus-text pattern, taking digit parameters from fixed positions in a command string.
 * MakeQRCode renders text with ZXing into a 128-column bitmap trimmed to the print height, and
 * bIsQRCode and bIsPRJsonFile test input prefixes. The two send entry points render an image and
 * then call BitMap_and_SendMCU, which picks the BXBE or BXBT method by firmware version; the BXBT
 * method sets margins, cuts the image into chunks and sends each chunk as its own segment. Shared
 * settings come from frm_Main.stSet, iYBias_Offset and bPrinting_ForceStop.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.IO.Ports;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace BriroNix
{
    public partial class frm_Print
    {
        #region Print Module for BriroNix

        /// <summary>
        /// 印出假的驗收印針圖案, 印針腳便可觀察, 調整出厚薄紙時的印針圖型完美
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sText"></param>
        public static void MakeTestPtn7(PR_Segment PR_Segment, String sText)
        {
            PR_Segment.SR = 0;    //無邊
            PR_Segment.SO = 0;    //無邊

            int iTotal_Line = 10;  //每 10 dot 間隔為一列, 為一組直線
            int iWidth = 3;
            int iMul = 1;

            // The ninth character of sText sets iWidth when it is a digit from 1 to 9; a non-digit
            // fails TryParse and keeps 3, and '0' is out of range and also falls back to 3.
            if (sText.Length >= 9)
            {
                bool bR = int.TryParse(sText.Substring(8, 1), out int iTemp);
                if (bR)
                {
                    iWidth = Convert.ToInt16(iTemp);
                }

                if (iWidth < 1 || iWidth > 9)
                {
                    iWidth = 3;   //default
                }
            }

            // The tenth character sets iMul the same way, falling back to 1.
            if (sText.Length >= 10)
            {
                bool bR = int.TryParse(sText.Substring(9, 1), out int iTemp);
                if (bR)
                {
                    iMul = Convert.ToInt16(iTemp);
                }

                if (iMul < 1 || iMul > 9)
                {
                    iMul = 1;   //default
                }
            }
            // Stripes repeat every iTotal_Line dots, iWidth columns share one starting dot, and
            // iMul repeats the whole sweep, so width 3 and mul 1 give 10 * 3 * 1 = 30 columns.
            ushort iTotal_Col = Convert.ToUInt16(iTotal_Line * iWidth * iMul);


            // One row per printed column with 16 bytes each, which packs the 128 print dots eight
            // to a byte.
            byte[,] bOneCol = new byte[iTotal_Col, 16];
            for (int i = 0; i < iTotal_Col; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    bOneCol[i, j] = 0x00;
                }
            }

            // BP and the bitmap width BSX are both the column count, so the bitmap spans the whole
            // block.
            PR_Segment.BK[0].BP = iTotal_Col;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;   //Offset(0 : 無位移, 1~255 : 往下位移印出)
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;   //Density(0 : 無設定濃度 1~110 : 設定高濃度)
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;    //文字排列表數量(0~2)
            // The text entry carries the single character "3" as big-endian UTF-16 hex, so sData
            // becomes "0033"; CS[0] is written here without being allocated, so BK[0].CS must
            // already hold at least one entry.
            string sData = "";
            byte[] bTemp = System.Text.Encoding.BigEndianUnicode.GetBytes("3");    //BigEndianUnicode
            for (int i = 0; i < bTemp.Length; i++)
            {
                sData = sData + Convert.ToString(bTemp[i], 16).ToUpper().PadLeft(2, '0');
            }
            PR_Segment.BK[0].CS[0].CSB = 0;  //Binding Bitmap 索引號(0 : 無關聯Bitmap)
            PR_Segment.BK[0].CS[0].CSOX = 0;   //文字排列X軸位置(0~511:Dot),256
            PR_Segment.BK[0].CS[0].CSOY = 32;   //文字排列Y軸位置(0~255:Dot)
            PR_Segment.BK[0].CS[0].CSFT = 16;   //文字排列座標基準(0 : 左上, 1 : 上端, 2 : 右上, 3 : 左, 4 : 中央, 5 : 右，6 : 左下，7 : 下端, 8 : 右下) (16)

            PR_Segment.BK[0].CS[0].CSFS = 0;   //13吋字型(8*15) (0)
            PR_Segment.BK[0].CS[0].CSLO = 0;    //字間 (2)
            PR_Segment.BK[0].CS[0].CSLS = 1;    //行距 (0)
            PR_Segment.BK[0].CS[0].CSCW = 1;    //正常大小 (0)
            PR_Segment.BK[0].CS[0].CS69 = 0;    //無字間補間 (0)
            PR_Segment.BK[0].CS[0].CSNC = 1;   //Unicode
            PR_Segment.BK[0].CS[0].CSCD = sData;

            PR_Segment.BK[0].NBM = 1;  //Bitmap 數量(0~2)
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = PR_Segment.BK[0].BP;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 0;   //邊框設定(0 : 無邊框，1 : 實線，2 : 分隔線)
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            // ClassResize receives the BXD array by ref together with the column count, and the
            // final loop writes BXD[i] for every column below BSX, so the array must come back
            // with at least BSX entries.
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, PR_Segment.BK[0].BM[0].BSX);

            // Odd widths slant one way: column i starts at dot (i / iWidth) % 10 and marks every
            // tenth dot from there, so with width 3, columns 0-2 start at dot 0, columns 3-5 at
            // dot 1, and so on, giving diagonal lines that step one dot every three columns.
            if ((iWidth % 2) == 1)
            {
                //先加上垂直的線
                for (int i = 0; i < iTotal_Col; i++)
                {
                    for (int j = (i / iWidth) % iTotal_Line; j < 128; j += iTotal_Line)
                    {
                        bOneCol[i, j / 8] |= bit_mask[j % 8];
                    }
                }
            }
            else
            {
                //先加上垂直的線
                for (int i = 0; i < iTotal_Col; i++)
                {
                    // Even widths run the same sweep from the last column backwards, so the
                    // stripes slant the other way; with 20 columns and width 2, column 19 starts
                    // at dot 0 and column 0 starts at dot 9.
                    for (int j = ((iTotal_Col - i - 1) / iWidth) % iTotal_Line; j < 128; j += iTotal_Line)
                    {
                        bOneCol[i, j / 8] |= bit_mask[j % 8];
                    }
                }
            }




            //再給加邊框
            for (int j = 0; j < 16; j++)
            {
                // Columns 3 to 6 and the last four columns are made fully dark as solid bars; the
                // smallest size is 10 columns, so both bars stay inside the array and share column
                // 6 there.
                for (int i = 0; i < 4; i++)   //左右 4 dot 黑
                {
                    bOneCol[3 + i, j] = 0xFF;
                    bOneCol[PR_Segment.BK[0].BM[0].BSX - 1 - i, j] = 0xFF;
                }
            }

            //With Image
            for (int i = 0; i < PR_Segment.BK[0].BM[0].BSX; i++)
            {
                // Each column becomes 32 uppercase hex digits, byte 0 first, stored in the BXD
                // entry at the same index.
                string sData1 = "";
                for (int j = 0; j < 16; j++)
                {
                    sData1 = sData1 + Convert.ToString(bOneCol[i, j], 16).ToUpper().PadLeft(2, '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sData1;
            }
        }



        /// <summary>
        /// 印出印針數字從1~128, 驗證一字排開時三個印針頭一次印出, 總燈數應為384, 只可檢查總燈泡數量. 無法驗證印出順序
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sText"></param>
        public static void MakeTestPtn8(PR_Segment PR_Segment, String sText)
        {
            PR_Segment.SR = 0;    //無邊
            PR_Segment.SO = 0;    //無邊


            // Reference lines are drawn every iDistance dots starting at iPattern, which comes
            // from the ninth character of sText (0 to 9, otherwise 0); each line spans all 60
            // columns.
            int iDistance = 10;
            int iPattern = 0;    //印出的號碼
            ushort iPrint_Len = 60;


            if (sText.Length >= 9)
            {
                bool bR = int.TryParse(sText.Substring(8, 1), out int iTemp);
                if (bR)
                {
                    iPattern = Convert.ToInt16(iTemp);
                }

                if (iPattern < 0 || iPattern > 9)
                {
                    iPattern = 0;   //default
                }
            }

            ushort iPrint_Line = iPrint_Len;


            byte[,] bOneLine = new byte[iPrint_Line, 16];
            for (int i = 0; i < iPrint_Line; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    bOneLine[i, j] = 0x00;
                }
            }


            int iOffX = 21;
            int Ybias = 1;
            int[] iNumber = new int[3];
            // With iPattern 0 the lines fall on dots 0, 10, ..., 120, thirteen in all; with 7 they
            // fall on dots 7, 17, ..., 127.
            for (int idx = iPattern; idx < 128; idx += iDistance)
            {
                //加指示用最長那根
                for (int i = 0; i < iPrint_Line; i++)
                {
                    // Setting the same dot in every column draws a line along the whole print
                    // length.
                    bOneLine[i, idx / 8] |= bit_mask[idx % 8];
                }

                //取出個位數
                iNumber[0] = idx / 100;       //百位數
                // All three digits are drawn even when the leading ones are zero, so the line at
                // dot 7 is labelled 007.
                iNumber[1] = (idx / 10) % 10; //十位數
                iNumber[2] = idx % 10;        //個位數

                //加個位數在前 10 dot
                for (int n = 0; n < 3; n++)
                {
                    // Each digit is a 5x7 glyph taken from C57_Data, seven entries per digit, with
                    // each glyph column tested through bit_maskR[3 + x]; digits sit 6 columns
                    // apart starting at column 21, so they reach column 37 at most, inside the 60
                    // columns.
                    for (int y = 0; y < 7; y++)
                    {
                        for (int x = 0; x < 5; x++)
                        {
                            int iD_X = iOffX + n * 6 + x;
                            // Glyph row y goes to dot idx + 7 - y, so the label fills the seven
                            // dots just past its line, with glyph row 0 at the highest dot; dots
                            // from 128 up are dropped, so a line at 121 loses its top glyph row
                            // and a line at 127 loses its whole label.
                            int iD_Y = idx + Ybias + 6 - y;
                            if (iD_Y < 128 && 0 != (C57_Data[y + 7 * iNumber[n]] & bit_maskR[3 + x]))
                            {
                                bOneLine[iD_X, iD_Y / 8] |= bit_mask[iD_Y % 8];
                            }
                        }
                    }
                }
            }

            PR_Segment.BK[0].BP = iPrint_Line;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;   //Offset(0 : 無位移, 1~255 : 往下位移印出)
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;   //Density(0 : 無設定濃度 1~110 : 設定高濃度)
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 1;    //文字排列表數量(0~2)
            // Same single-entry text and bitmap setup as MakeTestPtn7, here with a bitmap 60
            // columns wide.
            string sData = "";
            byte[] bTemp = System.Text.Encoding.BigEndianUnicode.GetBytes("3");    //BigEndianUnicode
            for (int i = 0; i < bTemp.Length; i++)
            {
                sData = sData + Convert.ToString(bTemp[i], 16).ToUpper().PadLeft(2, '0');
            }
            PR_Segment.BK[0].CS[0].CSB = 0;  //Binding Bitmap 索引號(0 : 無關聯Bitmap)
            PR_Segment.BK[0].CS[0].CSOX = 0;   //文字排列X軸位置(0~511:Dot),256
            PR_Segment.BK[0].CS[0].CSOY = 32;   //文字排列Y軸位置(0~255:Dot)
            PR_Segment.BK[0].CS[0].CSFT = 16;   //文字排列座標基準(0 : 左上, 1 : 上端, 2 : 右上, 3 : 左, 4 : 中央, 5 : 右，6 : 左下，7 : 下端, 8 : 右下) (16)

            PR_Segment.BK[0].CS[0].CSFS = 0;   //13吋字型(8*15) (0)
            PR_Segment.BK[0].CS[0].CSLO = 0;    //字間 (2)
            PR_Segment.BK[0].CS[0].CSLS = 1;    //行距 (0)
            PR_Segment.BK[0].CS[0].CSCW = 1;    //正常大小 (0)
            PR_Segment.BK[0].CS[0].CS69 = 0;    //無字間補間 (0)
            PR_Segment.BK[0].CS[0].CSNC = 1;   //Unicode
            PR_Segment.BK[0].CS[0].CSCD = sData;

            PR_Segment.BK[0].NBM = 1;  //Bitmap 數量(0~2)
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = PR_Segment.BK[0].BP;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 0;   //邊框設定(0 : 無邊框，1 : 實線，2 : 分隔線)
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, PR_Segment.BK[0].BM[0].BSX);
            //下載點陣圖格式(每個元素為一列需倒置,即第0列為最下方那列,再此只取0~127)
            for (int i = 0; i < PR_Segment.BK[0].BM[0].BSX; i++)
            {
                string sData1 = "";
                for (int j = 0; j < 16; j++)
                {
                    sData1 = sData1 + Convert.ToString(bOneLine[i, j], 16).ToUpper().PadLeft(2, '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sData1;
            }
        }

        /// <summary>
        /// Qrcode 及 1D 條碼直接拼接一起印出
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sText"></param>
        public static void MakeTestPtn9(PR_Segment PR_Segment, String sText)
        {
            PR_Segment.MT = 1;      //Multi-Segment Print용 필드 Offset(0 : 단일 세그먼트, 1~99 : 연속 세그먼트)
            PR_Segment.MS = 2;      //Multi-Segment Print용 필드 Number(0 : 단일 세그먼트, 1~99 : 연속 시 세그먼트 인덱스, 100 : 연속 종료)
            PR_Segment.SR = 5;    //右邊
            PR_Segment.SO = 5;    //左邊

            // Short input is padded with dashes to 16 characters and its number with zeros to three
            // digits, so the Substring calls and the number parse below do not fail. Characters
            // 9-12 are the bar code text, 13-16 are the chip code, and the rest is the number
            // printed under the QR code.
            if(sText.Length<19)  //C57:con; C57:0; C57:14fc000100000000-------------------
            {
                // A string shorter than 16 characters, such as "C57:con;" (8 characters), becomes
                // "C57:con;--------000", which gives bar code "----", chip code "----" and number
                // "000".
                sText = sText.PadRight(16, '-') + sText.Substring(Math.Min(sText.Length, 16)).PadLeft(3, '0');
            }
            string BarCode = sText.Substring(8, 4);
            string ChipCode = sText.Substring(12, 4);
            // Everything from index 16 onward is the number, and int.Parse throws FormatException
            // on any non-digit there; the "000" prefix puts back leading zeros that the parse
            // removes before Right is applied with iQR_len.
            int iQR_len = sText.Length - 16;
            string QR_txt = ("000" + int.Parse(sText.Substring(16, iQR_len))).Right(iQR_len);

            // The 170 columns hold the number, the QR code and the two text entries.
            ushort iPrint_Line = 170;
            byte[,] bOneLine = new byte[iPrint_Line, 16];
            for (int i = 0; i < iPrint_Line; i++)
            {
                for (int j = 0; j < 16; j++)
                {
                    bOneLine[i, j] = 0x00;
                }
            }

            // Digits are 6 columns apart, so a 3-digit number spans 18 columns and starts at (170
            // - 18) / 2 = 76 to sit centred.
            int offX = (iPrint_Line - 6 * iQR_len) / 2;  //為了 QR Code 數字置中, 乃是只有數字, 因此直接位移 16 列, 置中靠左 信
            // The number occupies dots 121 to 127, clear of the QR code, which ends at dot 105.
            int offY = 40 + 81;

            int I1, II;
            int iDigit = 0, iD_X = 0;
            for (I1 = 0; I1 < iQR_len; I1++)
            {
                iDigit = int.Parse(QR_txt.Substring(I1, 1));
                for (II = 0; II < 7; II++)
                {
                    for (int I5 = 0; I5 < 5; I5++)
                    {
                        iD_X = offX+I1 * 6 + I5;
                        int iD_Y = offY + 6 - II;
                        // Glyph lookup follows MakeTestPtn8, with glyph row II landing on dot offY
                        // + 6 - II.
                        if (iD_Y< 128 && 0 != (C57_Data[7 * iDigit + II] & bit_maskR[3 + I5]))
                        {
                            bOneLine[iD_X, iD_Y / 8] |= bit_mask[iD_Y % 8];
                        }
                    }
                }
            }

            #region QRCode

            // The QR code encodes the 8 characters of bar code plus chip code with no margin at
            // 84x84, and is copied into columns 43 to 126 and dots 22 to 105.
            ZXing.BarcodeWriter BW = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.QrCode.QrCodeEncodingOptions { Margin = 0, Height = 84, Width = 84 } };
            Bitmap bmp = new Bitmap(84, 84);
            bmp = BW.Write(BarCode + ChipCode);
            offX = 43;
            offY = 22;
            for (I1 = 0; I1 < 84; I1++)
            {
                for (II = 0; II < 84; II++)
                {
                    // Image row 83 - II lands on dot 22 + II, so the image is flipped and its
                    // bottom row becomes the lowest dot; only pixels whose red value is exactly 0
                    // are printed.
                    if (0 < bmp.GetPixel(I1, (84 - II)-1).R)
                    {
                        continue;
                    }
                    else
                    {
                        bOneLine[offX + I1, (offY + II) / 8] |= bit_mask[(offY + II) % 8];
                    }
                }
            }

            #endregion

            PR_Segment.BK[0].BP = iPrint_Line;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            // Two text entries are needed, so CS is resized to NCS before indices 0 and 1 are
            // filled.
            PR_Segment.BK[0].NCS = 2; //2  Q1  //無須回傳 0
            ClassResize<PR_CharString>(ref PR_Segment.BK[0].CS, PR_Segment.BK[0].NCS);
            for (int i = 0; i < 2; i++)
            {
                string sData = "";
                // Each code becomes big-endian UTF-16 hex at four digits per character, so "----"
                // gives "002D002D002D002D".
                byte[] bTemp = System.Text.Encoding.BigEndianUnicode.GetBytes(i == 0 ? BarCode : ChipCode);    //BigEndianUnicode
                for (int j = 0; j < bTemp.Length; j++)
                {
                    sData = sData + Convert.ToString(bTemp[j], 16).ToUpper().PadLeft(2, '0');
                }
                PR_Segment.BK[0].CS[i].CSB = 0;
                // The bar code text sits at X 17 and the chip code at X 135, on either side of the
                // QR code that spans columns 43 to 126.
                PR_Segment.BK[0].CS[i].CSOX = (i == 0 ? Convert.ToUInt16(17) : Convert.ToUInt16(135));   //設計時以 24 寬度  簡單排墊 預留來評估時墊高往往是 n 2 之 次方 故選 24 字元
                PR_Segment.BK[0].CS[i].CSOY = 30;
                PR_Segment.BK[0].CS[i].CSFT = 16;   //文字排列座標基準(0 : 左上, 1 : 上端, 2 : 右上, 3 : 左, 4 : 中央, 5 : 右，6 : 左下，7 : 下端, 8 : 右下) (16)

                PR_Segment.BK[0].CS[i].CSFS = 2;
                PR_Segment.BK[0].CS[i].CSLO = 2;
                PR_Segment.BK[0].CS[i].CSLS = 0;
                PR_Segment.BK[0].CS[i].CSCW = 1;
                PR_Segment.BK[0].CS[i].CS69 = 0;
                PR_Segment.BK[0].CS[i].CSNC = 4;   //Unicode
                PR_Segment.BK[0].CS[i].CSCD = sData;
            }
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = PR_Segment.BK[0].BP;
            PR_Segment.BK[0].BM[0].BSY = 128;
            PR_Segment.BK[0].BM[0].BEF = 3;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, PR_Segment.BK[0].BM[0].BSX);
            //下載點陣圖格式(每個元素為一列需倒置,即第0列為最下方那列,再此只取0~127)
            for (int i = 0; i < PR_Segment.BK[0].BM[0].BSX; i++)
            {
                string sData = "";
                for (int j = 0; j < 16; j++)
                {
                    sData = sData + Convert.ToString(bOneLine[i, j], 16).ToUpper().PadLeft(2, '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sData;
            }
        }












        /// <summary>
        /// 建立 QRCode 的 Series
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sQRText"></param>
        public static void MakeQRCode(PR_Segment PR_Segment, String sQRText)
        {
            // Rows trimmed from the top so the QR code fits the print height, with bias
            // iYBias_Offset. For example, print height 96 and bias 0 give 64 - 48 = 16 rows
            // skipped, which leaves 112. A larger bias skips none.
            int iSkipRow = (64 - frm_Main.stSet.iPrintHeight / 2) - iYBias_Offset;
            if (iSkipRow < 0) iSkipRow = 0;
            // The bitmap is a fixed 128 columns, one for each column of the 128x128 QR render.
            PR_Segment.BK[0].BP = 128;  //印針數 現行設定
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;   //Offset(0 : 無位移, 1~255 : 往下位移印出)
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;  //Density(0 : 無設定濃度 1~110 : 設定高濃度)
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 0;  //文字排列表數量(0~2)
            // No text entries: NCS is 0 and CS is cleared.
            PR_Segment.BK[0].CS = null;
            PR_Segment.BK[0].NBM = 1;  //Bitmap 數量(0~2)
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;    //印完 8Dot 沒碰觸到頭時才印 8Dot
            PR_Segment.BK[0].BM[0].BOY = 0;
            PR_Segment.BK[0].BM[0].BSX = 128;  //Bitmap X軸大小(1~75)
            // iSkipRow is not negative, so this stays within 128; the check below keeps it there.
            PR_Segment.BK[0].BM[0].BSY = Convert.ToUInt16(128 - iSkipRow);  //Bitmap Y軸大小(8*N, 0 x 存在時可印製範圍大小
            if (PR_Segment.BK[0].BM[0].BSY > 128)
            {
                PR_Segment.BK[0].BM[0].BSY = 128;
            }

            PR_Segment.BK[0].BM[0].BEF = 0;    //邊框設定(0 : 無邊框，1 : 實線，2 : 分隔線)
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, PR_Segment.BK[0].BM[0].BSX);

            // With the UTF-8 character set, non-ASCII text in sQRText is encoded as UTF-8 bytes.
            ZXing.BarcodeWriter BW = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.QR_CODE, Options = new ZXing.QrCode.QrCodeEncodingOptions { Height = 128, Width = 128, CharacterSet = "UTF-8" } };
            Bitmap bmp = BW.Write(sQRText);

            byte bData = 0;

            for (int x = 0; x < 128; x++)
            {
                //下載點陣圖格式(每個元素為一列需倒置,即第0列為最下方那列,再此只取0~127)
                String sTemp = "";
                // Only image rows iSkipRow to 127 are read, and image row iSkipRow becomes dot 0
                // with no flip, unlike the other builders here.
                for (int y = 0; y < (128 - iSkipRow); y++)
                {
                    // Eight dots pack into one byte, which is cleared at each multiple of 8 and
                    // emitted as two hex digits after its eighth dot.
                    if (0 == y % 8)
                    {
                        bData = 0x00;
                    }

                    // A pixel counts as dark only when its red value is exactly 0.
                    if (0 == bmp.GetPixel(x, y + iSkipRow).R)
                    {
                        bData |= bit_mask[y % 8];
                    }

                    if (0x07 == y % 8)
                    {
                        sTemp += Convert.ToString(bData, 16).ToUpper().PadLeft(2, '0');
                    }
                }

                // A partial last byte is emitted as well; for example, iSkipRow 3 gives 125 rows,
                // which is 15 full bytes plus one holding the last 5 dots, 16 bytes in all.
                if ((128 - iSkipRow) % 8 != 0)
                {
                    sTemp += Convert.ToString(bData, 16).ToUpper().PadLeft(2, '0');
                }


                PR_Segment.BK[0].BM[0].BXD[x].BXBT = sTemp;
            }
            bmp.Dispose();
        }



        /// <summary>
        /// QRCode: Prefix String = "QR:"
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool bIsQRCode(String s)
        {
            // True only for strings of at least three characters that begin with exactly "QR:",
            // compared ordinally and case-sensitively; a null s throws on s.Length.
            bool bIsQR = false;
            if (s.Length >= 3)
            {
                if (s.Substring(0, 3) == "QR:")
                {
                    bIsQR = true;
                }
                else
                {
                    bIsQR = false;
                }
            }
            else
            {
                bIsQR = false;
            }

            return bIsQR;
        }

        /// <summary>
        /// PRJson: Prefix String = "^F:"
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool bIsPRJsonFile(String s)
        {
            // Needs the "^F:" prefix and an existing file at the rest of the string; "^F:" alone
            // passes an empty path to File.Exists, which returns false.
            bool bIsJsonFile = false;
            if (s.Length >= 3)
            {
                if (s.Substring(0, 3) == "^F:")
                {
                    if (File.Exists(s.Substring(3)))
                    {
                        bIsJsonFile = true;
                    }
                    else
                    {
                        bIsJsonFile = false;
                    }
                }
                else
                {
                    bIsJsonFile = false;
                }
            }
            else
            {
                bIsJsonFile = false;
            }

            return bIsJsonFile;
        }

        /// <summary>
        /// byte reverse function
        /// </summary>
        /// <param name="x"></param>
        /// <returns>reversed byte</returns>
        public static byte bitreverse(byte x)
        {
            // For each i from 0 to 7, a bit of x that matches bit_mask[i] sets bit_mask[7 - i] in
            // the result, mirroring the positions held in bit_mask.
            byte x2 = 0x00;
            for (int i = 0; i < 8; i++)
            {
                if (0 != (bit_mask[i] & x))
                {
                    x2 |= bit_mask[7 - i];
                }
            }

            return x2;
        }



        /// <summary>
        /// 依 OneSeg 生成 Bitmap 並送至 PT388M 
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sw"></param>
        /// <param name="bLog"></param>
        /// <param name="dTimeOut"></param>
        /// <param name="l_Timer"></param>
        /// <param name="l_TPHTemperature"></param>
        /// <param name="l_Printer_Error_Status"></param>
        /// <param name="OneSeg"></param>
        public static void MakePRBitMap_and_SendMCU(PR_Segment PR_Segment, StreamWriter sw, bool bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status, bool bFullCut, struct_Seg OneSeg)
        {
            // ReplaceFuncVariable runs on OneSeg before GenSegBitmap_RUN, and both take it by ref,
            // so the render sees the replaced values; bCheckA true makes the slicer judge pixels
            // by alpha.
            ReplaceFuncVariable(ref OneSeg);
            frm_Main.GenSegBitmap_RUN(ref OneSeg, false);
            BitMap_and_SendMCU(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg, true);
        }

        public static void MakeBARCODEBitMap_and_SendMCU(PR_Segment PR_Segment, StreamWriter sw, bool bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status, bool bFullCut, struct_Seg OneSeg)
        {
            // The 1D bar code image is sliced with bCheckA false, so a pixel is dark when its red
            // value is below 128 rather than by an alpha threshold.
            OneSeg.bmp = frm_Main.GenBarCode1D_RUN(OneSeg);
            BitMap_and_SendMCU(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg, false);
        }



        public static void BitMap_and_SendMCU(PR_Segment PR_Segment, StreamWriter sw, bool bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status, bool bFullCut, struct_Seg OneSeg, bool bCheckA)
        {
            // Firmware versions are compared as strings, so equal-width forms order as expected:
            // "02.09" takes the BXBT path, while "02.10" and "02.11" take the BXBE path. A null
            // version compares below any string and also takes the BXBT path.
            if (String.Compare(Common.MCU.sFirmwareVer, "02.10") >= 0)
            {
                BitMap_and_SendMCU_BXBE(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg, bCheckA);
            }
            else
            {
                BitMap_and_SendMCU_BXBT(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status, bFullCut, OneSeg, bCheckA);
            }
        }

        /// <summary>
        /// 依 OneSeg 生成 Bitmap 並送至 PT388M 
        /// </summary>
        /// <param name="PR_Segment"></param>
        /// <param name="sw"></param>
        /// <param name="bLog"></param>
        /// <param name="dTimeOut"></param>
        /// <param name="l_Timer"></param>
        /// <param name="l_TPHTemperature"></param>
        /// <param name="l_Printer_Error_Status"></param>
        /// <param name="OneSeg"></param>
        public static void BitMap_and_SendMCU_BXBT(PR_Segment PR_Segment, StreamWriter sw, bool bLog, double dTimeOut, Label l_Timer, Label l_TPHTemperature, Label l_Printer_Error_Status, bool bFullCut, struct_Seg OneSeg, bool bCheckA)
        {
            PR_Segment.SP = 1;
            PR_Segment.NB = 1;



            // Centres the image in the print height and adds iYBias_Offset; for example, print
            // height 96, image height 64 and bias 0 give 16, and negative results are clamped to
            // 0.
            int iOffset = (frm_Main.stSet.iPrintHeight - OneSeg.bmp.Height) / 2 + iYBias_Offset;
            if (iOffset < 0)
            {
                iOffset = 0;
            }

            // These margins are provisional, because SR and SO are overwritten for every chunk in
            // the loop below.
            PR_Segment.SR = frm_Main.iMARGIN_PIXEL_LR;    //設定 Top Segment 預設
            PR_Segment.SO = frm_Main.iMARGIN_PIXEL_LR;    //設定 Top Segment 預設


            ushort iSegLength = 0;             //裁切長度
            ushort iCalc_iPRL = lCalc_PR_Comp(PR_Segment, OneSeg);

            int SR;
            int SO;
            // With no fixed segment length, each margin starts at 12% of the image width, so a
            // width of 500 gives 60 dots per side.
            if (OneSeg.iSegLength == 0)
            {
                SR = OneSeg.bmp.Width * 12 / 100;       //固定 12%
                SO = SR;
                short shMMpixel = 0;
                if(OneSeg.iSegLength == 0)
                {
                    // The minimum length is stSet.iSegLength_Min scaled by iDPI / 254; for
                    // example, 200 at 203 gives 159.84, which Convert.ToInt16 rounds to 160.
                    shMMpixel = Convert.ToInt16(frm_Main.stSet.iSegLength_Min * Common.iDPI / 254F);        // 銅板紙        //200
                }
                else
                {
                    shMMpixel = Convert.ToInt16(frm_Main.iSEGLENGTH_MIN * Common.iDPI / 254F);              // 一般熱感紙
                }
                // Short images are padded up to the minimum: width 100 gives 12 + 100 + 12 = 124,
                // which is below 160, so SR and SO become (160 - 100) / 2 = 30.
                if (OneSeg.bmp.Width + SR + SO < shMMpixel)
                {
                    SR = (shMMpixel - OneSeg.bmp.Width) / 2;
                    SO = SR;
                }
            }
            else
            {
                // A fixed length from lCalc_PR_Comp is split around the image with any odd dot
                // going to SO; length 300 and width 251 give SR 24 and SO 25, so SR + width + SO
                // equals the length.
                iSegLength = iCalc_iPRL;
                SR = (iSegLength - OneSeg.bmp.Width) / 2;
                SO = iSegLength - OneSeg.bmp.Width - SR;
            }

            // Both margins are capped at 1000 and then raised to at least iMARGIN_PIXEL_LR, so the
            // lower bound wins if the two conflict; negative values from an image wider than the
            // fixed length end up at iMARGIN_PIXEL_LR.
            if (SR > 1000)
            {
                SR = 1000;
            }

            if (SR < frm_Main.iMARGIN_PIXEL_LR)
            {
                SR = frm_Main.iMARGIN_PIXEL_LR;
            }

            if (SO > 1000)
            {
                SO = 1000;
            }

            if (SO < frm_Main.iMARGIN_PIXEL_LR)
            {
                SO = frm_Main.iMARGIN_PIXEL_LR;
            }




            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;   //Offset(0 : 無位移, 1~255 : 往下位移印出)
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;   //Density(0 : 無設定濃度 1~110 : 設定高濃度)
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 0;    //文字排列表數量(0~2)
            PR_Segment.BK[0].CS = null;
            PR_Segment.BK[0].NBM = 1;  //Bitmap 數量(0~2)
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            // BOY carries the vertical centring offset computed above.
            PR_Segment.BK[0].BM[0].BOY = Convert.ToUInt16(iOffset);
            // At most 128 rows are used, so taller images keep only their top 128 rows.
            ushort iHeight = Convert.ToUInt16(OneSeg.bmp.Height);
            if (iHeight > 128)
            {
                iHeight = 128;
            }
            PR_Segment.BK[0].BM[0].BSY = iHeight;   //不印總長
            PR_Segment.BK[0].BM[0].BEF = 0;   //邊框設定(0 : 無邊框，1 : 實線，2 : 分隔線)
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();



            #region 切割

            int TotalSegLength;
            // Chunk width depends on the 16-dot band of the height: 113-128 rows give 128 columns,
            // 97-112 give 144, 81-96 give 160, 65-80 give 180, 49-64 give 210, and anything lower
            // gives 240, so shorter images are sent in wider chunks.
            if (((iHeight - 1) / 16) >= 7)
            {
                TotalSegLength = 128;
            }
            else if (((iHeight - 1) / 16) == 6)
            {
                TotalSegLength = 144;
            }
            else if (((iHeight - 1) / 16) == 5)
            {
                TotalSegLength = 160;
            }
            else if (((iHeight - 1) / 16) == 4)
            {
                TotalSegLength = 180;
            }
            else if (((iHeight - 1) / 16) == 3)
            {
                TotalSegLength = 210;
            }
            else
            {
                TotalSegLength = 240;
            }

            PR_Segment.BK[0].BP = Convert.ToUInt16(TotalSegLength);
            PR_Segment.BK[0].BM[0].BSX = Convert.ToUInt16(TotalSegLength);
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, Convert.ToUInt16(TotalSegLength));
            // SegDone counts the image columns already sent.
            int SegDone = 0;
            int CutSegLength = 0;

            // The caller's ED is saved so it can be restored on the final chunk.
            ushort pre_ed = PR_Segment.ED;
            // Each pass sends one chunk, and bPrinting_ForceStop is checked before each one; a
            // zero-width image sends nothing. For example, width 500 at height 100 uses 144-column
            // chunks: 144, 144, 144 and a final 68.
            while (!bPrinting_ForceStop && SegDone< OneSeg.bmp.Width)
            {
                if (OneSeg.bmp.Width - SegDone < TotalSegLength)
                {
                    CutSegLength = OneSeg.bmp.Width - SegDone;
                }
                else
                {
                    CutSegLength = TotalSegLength;
                }

                // Only a shorter final chunk changes the length, so that is when BP, BSX and the
                // BXD array are resized.
                if (PR_Segment.BK[0].BP != Convert.ToUInt16(CutSegLength))
                {
                    PR_Segment.BK[0].BP = Convert.ToUInt16(CutSegLength);
                    PR_Segment.BK[0].BM[0].BSX = Convert.ToUInt16(CutSegLength);
                    ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, Convert.ToUInt16(CutSegLength));
                }

                // Only the first chunk carries the leading margin; later chunks follow with none.
                if (SegDone == 0)
                {
                    PR_Segment.SR = Convert.ToUInt16(SR);
                }
                else
                {
                    PR_Segment.SR = 0;
                }

                byte b_oneD = 0;
                // Chunk column x goes to BXD[x - SegDone], and dot j reads image row iHeight - 1 -
                // j, so the image's bottom row becomes dot 0.
                for (int x = SegDone; x < SegDone + CutSegLength; x++)
                {
                    //下載點陣圖格式(每個元素為一列需倒置,即第0列為最下方那列,再此只取0~127)
                    String sD = "";
                    for (int j = 0; j < iHeight; j++)
                    {
                        if (0 == j % 8)
                        {
                            b_oneD = 0x00;
                        }

                        // Segment renders count a pixel as dark when its alpha is above 64, and
                        // bar codes count it as dark when its red value is below 128.
                        if (bCheckA == true)
                        {
                            Color color = OneSeg.bmp.GetPixel(x, (iHeight - j - 1));
                            if (color.A > 64)
                            {
                                b_oneD |= bit_mask[j % 8];
                            }
                            if (0x07 == j % 8)
                            {
                                sD = sD + Convert.ToString(b_oneD, 16).ToUpper().PadLeft(2, '0');
                            }
                        }
                        else
                        {
                            if (OneSeg.bmp.GetPixel(x, (iHeight - j - 1)).R < 128)
                            {
                                b_oneD |= bit_mask[j % 8];
                            }
                            if (0x07 == j % 8)
                            {
                                sD = sD + Convert.ToString(b_oneD, 16).ToUpper().PadLeft(2, '0');
                            }
                        }
                    }

                    // A height not divisible by 8 adds a final partial byte; for example, 100 rows
                    // give 12 full bytes plus one holding 4 dots.
                    if (iHeight % 8 != 0)
                    {
                        sD = sD + Convert.ToString(b_oneD, 16).ToUpper().PadLeft(2, '0');
                    }


                    PR_Segment.BK[0].BM[0].BXD[x - SegDone].BXBT = sD;
                }

                SegDone += CutSegLength;



                // ST 0 is set only on the final chunk, and only when bFullCut or a forced stop
                // applies; every other chunk gets 1.
                if ((bFullCut) || (bPrinting_ForceStop))
                {
                    if (SegDone >= OneSeg.bmp.Width)
                    {
                        PR_Segment.ST = 0;  //Cut-off method(0 : Full-cut, 1 : Partial-cut)
                    }
                    else
                    {
                        PR_Segment.ST = 1;   //凡是切一半部分一律 為 1
                    }
                }
                else
                {
                    PR_Segment.ST = 1;
                }

                // The final chunk restores ED and adds the trailing margin SO, while earlier
                // chunks get ED 0 and SO 0 so that no trailing margin is added between pieces.
                if (SegDone >= OneSeg.bmp.Width)
                {
                    PR_Segment.ED = pre_ed;  //Print-End(0 : 對說 Dot Line Feed, 1 : 無作業)
                    PR_Segment.SO = Convert.ToUInt16(SO);    //設定 Bottom Segment 預設
                }
                else
                {
                    if (Common.MCU.bMCUOnline == true)
                    {
                        // iPRSkipSeg drops by one for each non-final chunk while the MCU is
                        // online.
                        iPRSkipSeg--;
                    }
                    PR_Segment.ED = 0;  //Print-End(0 : 對說 Dot Line Feed, 1 : 無作業)   //set DotFeedingMcu = 0, MCU 不做裝紙, 不需要送 
                    PR_Segment.SO = 0;  //0 : 無作業
                }


                // The same PR_Segment instance is modified and sent once per chunk, so each send
                // carries that chunk's fields.
                SendMCUOneSegment(PR_Segment, sw, bLog, dTimeOut, l_Timer, l_TPHTemperature, l_Printer_Error_Status);
            }

            #endregion
        }



        #endregion
    }
}
