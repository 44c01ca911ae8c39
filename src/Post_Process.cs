using System;

using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using MySql.Data.MySqlClient;
using System.Management;

using Newtonsoft.Json;
using System.IO.Ports;
using System.Security.Cryptography;
using System.IO.Compression;

namespace BriroNix
{
    public partial class frm_Print : System.Windows.Forms.Form
    {

        public static bool b_Show_t_TxRx = false;

        /// <summary>
        /// Starts empty, so any indexing needs a length check or a reassignment first.
        /// </summary>
        public static ushort[] iSegBP = new ushort[] { };
        public static double dTPHTemperature = 0;
        
        /// <summary>
        /// Fixed at 21 entries, so valid indices run from 0 to 20.
        /// </summary>
        public static ushort[] iSegLength = new ushort[MAX_SEG_LENGTH];
        public static short iPRSkipSeg = 0;

        /// <summary>
        /// Indexed by bit number: entry n is 1 shifted left by n, so bit 0 is the least significant
        /// bit.
        /// </summary>
        public static byte[] bit_mask = new byte[] { 0x01, 0x02, 0x04, 0x08, 0x10, 0x20, 0x40, 0x80 };
        /// <summary>
        /// Mirror of bit_mask for most-significant-bit-first order: entry n selects bit 7 minus n,
        /// e.g. entry 0 is 0x80.
        /// </summary>
        public static byte[] bit_maskR = new byte[] { 0x80, 0x40, 0x20, 0x10, 0x08, 0x04, 0x02, 0x01 };
        /// <summary>
        /// Bitwise complement of bit_mask, for clearing one bit with AND; entry 2 (0xFB) clears bit
        /// 2 and keeps the other seven.
        /// </summary>
        public static byte[] bit_maskn = new byte[] { 0xFE, 0xFD, 0xFB, 0xF7, 0xEF, 0xDF, 0xBF, 0x7F };
        /// <summary>
        /// Bitwise complement of bit_maskR, so entry n clears the bit that bit_maskR entry n sets.
        /// </summary>
        public static byte[] bit_masknR = new byte[] { 0x7F, 0xBF, 0xDF, 0xEF, 0xF7, 0xFB, 0xFD, 0xFE };
        public static double dComp_Ratio = 0;
        public static bool cb_MultipleChecked = false;
        public static string t_TimeOutText = "";




        /// <summary>
        /// The send buffers start empty rather than null, so reading Length before any assignment
        /// gives zero.
        /// </summary>
        public static byte[] bSend = new byte[] { }; 
        public static byte[] bSend2 = new byte[] { };
        public static byte[] bSend3 = new byte[] { };
        public static byte[] bSend4 = new byte[] { };

        /// <summary>
        /// Seven rows per glyph for 2 to 9, with digits 0 and 1 sharing the first fourteen bytes,
        /// so digit d starts at byte 7 * d. Each row uses only the low five bits, at most 0x1F.
        /// </summary>
        private static byte[] C57_Data = new byte[] 
        { 
            0x0E, 0x11, 0x13, 0x15, 0x19, 0x11, 0x0D, 0x04, 0x0C, 0x14, 0x04, 0x04, 0x04, 0x1F, // 0, 1 
            0x0E, 0x11, 0x01, 0x0E, 0x10, 0x10, 0x1F, // 2 
            0x0E, 0x11, 0x01, 0x06, 0x01, 0x11, 0x0E, // 3 
            0x02, 0x06, 0x0A, 0x12, 0x1F, 0x02, 0x02, // 4 
            0x1F, 0x10, 0x1E, 0x01, 0x01, 0x11, 0x0E, // 5 
            0x0D, 0x10, 0x10, 0x1D, 0x11, 0x11, 0x0D, // 6 
            0x1F, 0x01, 0x02, 0x04, 0x08, 0x08, 0x08, // 7 
            0x0E, 0x11, 0x11, 0x0E, 0x11, 0x11, 0x0E, // 8 
            0x0E, 0x11, 0x11, 0x0F, 0x01, 0x01, 0x0E }; // 9

        /// <summary>
        /// Six entries, kept parallel to bSetupChecked by index; both arrays must keep the same
        /// length and order.
        /// </summary>
        public static int[] iSetupTemp = new int[] { 18,25,37,45,50,55 };
        public static bool[] bSetupChecked = new bool[] { false,false,false,false,false,false };

        public static bool bDarkcompensate = false;

        private static Device_Configuration stDevConfig = new Device_Configuration();

        public static bool bPR_Exit = false;
        public static bool bPR_TimeOutEnable = true;

        private static bool bGetTPHTemperatureRunning = false;

    }

    // -------------------------------------------------------------------------------
    // Class 영역
    // -------------------------------------------------------------------------------

    public class PR_Segment
    {
        // 버퍼크기
        public ushort BM { get; set; }
        // 오류 및 에러 상태
        public ushort MT { get; set; }
        // 라벨의 너비
        public ushort IOX { get; set; }
        // 라벨의 높이
        public ushort IOY { get; set; }
        // 다음 세그먼트 위치
        public ushort MS { get; set; }
        // 세그먼트의 끝
        public ushort ED { get; set; }
        // Secursity Version
        public ushort SR { get; set; }
        // Segnebt Offset X
        public ushort SO { get; set; }
        // Segment Byte Length
        public ushort SB { get; set; }
        // Segment Possition
        public ushort SP { get; set; }
        // Segment Type
        public ushort ST { get; set; }
        // 블록 개수
        public ushort NB { get; set; }

        /// <summary>
        /// Holds the blocks of this segment; NB gives the block count, but nothing here ties it to
        /// the array length.
        /// </summary>
        public PR_Block[] BK { get; set; }
    }

    public class PR_Block
    {
        // 블록의 시작
        public ushort BP { get; set; }
        // 블록 ROT
        public ushort BR { get; set; }
        // 블록 Origin
        public ushort BO { get; set; }
        // 블록의 끝
        public ushort BDK { get; set; }

        public PR_BlockFrame BF { get; set; }
        
        // 캐릭터 문자열 개수
        public ushort NCS { get; set; }

        /// <summary>
        /// NCS gives the string count next to this array, with no check that the two agree.
        /// </summary>
        public PR_CharString[] CS;

        // 비트맵 개수
        public ushort NBM { get; set; }

        /// <summary>
        /// NBM gives the bitmap count next to this array, with no check that the two agree.
        /// </summary>
        public PR_BitMap[] BM { get; set; }
    }

    public class PR_BlockFrame
    {
        // Block Frame Thickness
        public ushort BFT { get; set; }
        // Block Frame Length of Line
        public ushort BFL { get; set; }
        // Block Frame Height
        public ushort BFH { get; set; }
        // Block Frame Width
        public ushort BFW { get; set; }
        // Block Frame Rounding
        public ushort BFR { get; set; }
    }

    public class PR_CharString
    {
        /// <summary>
        /// 캐릭터 문자열
        /// </summary>
        public ushort CSB { get; set; }
        /// <summary>
        /// X 위치
        /// </summary>
        public ushort CSOX { get; set; }
        /// <summary>
        /// Y 위치
        /// </summary>
        public ushort CSOY { get; set; }
        /// <summary>
        /// 문자열 FontType
        /// </summary>
        public ushort CSFT { get; set; }
        /// <summary>
        /// 문자열 FontSize
        /// </summary>
        public ushort CSFS { get; set; }
        /// <summary>
        /// 줄바꿈 위치
        /// </summary>
        public ushort CSLO { get; set; }
        /// <summary>
        /// 문자간격
        /// </summary>
        public ushort CSLS { get; set; }
        /// <summary>
        /// 문자열 넓이
        /// </summary>
        public ushort CSCW { get; set; }
        /// <summary>
        /// 바코드 타입
        /// </summary>
        public ushort CS69 { get; set; }
        /// <summary>
        /// The value is left unlabelled here, so its meaning should be taken from where it is read
        /// or written.
        /// </summary>
        public ushort CSNC { get; set; }
        /// <summary>
        /// 버코드 문자열
        /// </summary>
        public string CSCD { get; set; }
    }

    public class PR_BitMap
    {
        /// <summary>
        /// X 위치
        /// </summary>
        public ushort BOX { get; set; }
        /// <summary>
        /// Y 위치
        /// </summary>
        public ushort BOY { get; set; }
        /// <summary>
        /// Width
        /// </summary>
        public ushort BSX { get; set; }
        /// <summary>
        /// Height
        /// </summary>
        public ushort BSY { get; set; }
        /// <summary>
        /// BMP 포멧팅 여부
        /// </summary>
        public ushort BEF { get; set; }

        /// <summary>
        /// An array of string pairs that make up the bitmap data.
        /// </summary>
        public PR_BitMapData[] BXD;
    }

    public class PR_BitMapData
    {
        public string BXBT { get; set; }
        public string BXBE { get; set; }
    }

}
