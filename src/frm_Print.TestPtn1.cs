/*
 * Builds the TESTPTN1 print-head test as one block holding one bitmap. The bitmap is a square of
 * iPrintWidth columns, and each column is a bit row of iPrintWidth/8 bytes with both diagonals
 * drawn. The result goes into the PR_Segment the caller passes, whose BK array must already hold
 * an entry at index 0.
 */
using System;

namespace BriroNix
{
    public partial class frm_Print
    {
        /// <summary>
        /// TESTPTN1: a print-head test. A square as wide as the print height (64, 96 or 128 dots,
        /// as iGetTESTPTN_BP gives) with both diagonals, so every dot of the head prints once on
        /// each. An optional digit after the prefix (1 to 8) sets the line thickness.
        /// </summary>
        public static void MakeTestPtn1(PR_Segment PR_Segment, string sText)
        {
            PR_Segment.SR = 0;
            PR_Segment.SO = 0;

            // The thickness digit is the ninth character (index 8), right after the
            // eight-character prefix. A 0 or a 9 falls back to 1.
            int P1 = 1;
            if (sText.Length >= 8 + 1 && char.IsDigit(sText[8]))
            {
                P1 = Convert.ToInt16(sText.Substring(8, 1));
                if (P1 < 1 || P1 >= 9)
                {
                    P1 = 1;
                }
            }

            UInt16 iPrintWidth = iGetTESTPTN_BP("TESTPTN1");
            UInt16 iW = Convert.ToUInt16(iPrintWidth / 8);
            byte[,] arrByteBuf = new byte[iPrintWidth, iW];
            for (int x = 0; x < iPrintWidth; x++)
            {
                for (int t = 0; t < P1; t++)
                {
                    // Column x sets bits x..x+P1-1 on one diagonal and the mirrored bits on the
                    // other, both clamped at the square's edges. Example: width 64 with P1 2 sets
                    // bits 63 and 0 twice in column 63, so the lines thin at the corner.
                    int y1 = Math.Min(x + t, iPrintWidth - 1);
                    int y2 = Math.Max(iPrintWidth - 1 - x - t, 0);
                    // Bit y lands in byte y/8 at position y%8 through bit_mask. For example, y 10
                    // sets bit_mask[2] in byte 1.
                    arrByteBuf[x, y1 / 8] |= bit_mask[y1 % 8];
                    arrByteBuf[x, y2 / 8] |= bit_mask[y2 % 8];
                }
            }

            PR_Segment.BK[0].BP = iPrintWidth;
            PR_Segment.BK[0].BR = 0;
            PR_Segment.BK[0].BO = 0;
            PR_Segment.BK[0].BDK = frm_Main.stSet.iDensity;
            PR_Segment.BK[0].BF.BFT = 0;
            PR_Segment.BK[0].NCS = 0;
            PR_Segment.BK[0].CS = null;
            PR_Segment.BK[0].NBM = 1;
            PR_Segment.BK[0].BM = new PR_BitMap[1];
            PR_Segment.BK[0].BM[0] = new PR_BitMap();
            PR_Segment.BK[0].BM[0].BOX = 0;
            // Centres the square in a 128-dot height: width 96 gives an offset of 16, and width
            // 128 gives 0.
            PR_Segment.BK[0].BM[0].BOY = Convert.ToUInt16((128 - iPrintWidth) / 2);
            PR_Segment.BK[0].BM[0].BSX = iPrintWidth;
            PR_Segment.BK[0].BM[0].BSY = iPrintWidth;
            PR_Segment.BK[0].BM[0].BEF = 0;
            PR_Segment.BK[0].BM[0].BXD = new PR_BitMapData[1];
            PR_Segment.BK[0].BM[0].BXD[0] = new PR_BitMapData();
            // The loop below writes BXD[i] for every column, so BXD must hold BSX entries after
            // this call.
            ClassResize<PR_BitMapData>(ref PR_Segment.BK[0].BM[0].BXD, PR_Segment.BK[0].BM[0].BSX);

            for (int i = 0; i < iPrintWidth; i++)
            {
                String sHex = "";
                for (int byte_index = 0; byte_index < iW; byte_index++)
                {
                    // Each column becomes upper-case hex, two characters per byte, in byte order.
                    // Example: 64 dots give 16 characters per column.
                    sHex = sHex + Convert.ToString(arrByteBuf[i, byte_index], 16).ToUpper().PadLeft(2, '0');
                }
                PR_Segment.BK[0].BM[0].BXD[i].BXBT = sHex;
            }
        }
    }
}
