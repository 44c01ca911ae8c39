/*
 * Shapes of data only, with no behaviour: a label set that nests an array of segments (SG), each
 * nesting an array of lines (L); a font table of pixel sizes and code ranges; a file header of
 * offsets; a native power-status layout; and a one-member flags enum.
 */
namespace BriroNix
{
    /// <summary>
    /// A label file (.ETB): the JSON of this class. The member names are the file's keys.
    /// </summary>
    public class FI_Set
    {
        /// <summary>
        /// Renaming any property here changes the key it binds to, so existing label files would no
        /// longer fill it.
        /// </summary>
        public ushort MT { get; set; }
        public ushort MS { get; set; }
        public ushort ED { get; set; }
        public ushort DM { get; set; }
        public ushort CS69 { get; set; }
        public ushort AL { get; set; }
        public ushort SLMIN { get; set; }
        public ushort PTR { get; set; }
        public ushort NSG { get; set; }
        /// <summary>
        /// NSG is stored beside SG; nothing here keeps it equal to SG.Length.
        /// </summary>
        public FI_Segment[] SG { get; set; }
    }

    public class FI_Segment
    {
        public string TX { get; set; }
        public string TA { get; set; }
        public string CA { get; set; }
        public string CZ { get; set; }
        public ushort MU { get; set; }
        public ushort SL { get; set; }
        public ushort CN { get; set; }
        public ushort CSTP { get; set; }
        public ushort BFT { get; set; }
        public ushort LS { get; set; }
        public ushort CSLO { get; set; }
        public ushort INV { get; set; }
        public FI_SegmentLine[] L { get; set; }
    }

    public class FI_SegmentLine
    {
        public ushort CSFT { get; set; }
        public ushort CSFS { get; set; }
        public ushort CSCW { get; set; }
        public ushort CSLS { get; set; }
        public ushort BOLD { get; set; }
        public ushort ITALIC { get; set; }
        public string FNSTR { get; set; }
    }

    /// <summary>
    /// The printer's font table as dat\FontFileInfo.Json keeps it.
    /// </summary>
    public struct FontFileInfo
    {
        public string File_Name;
        public string sBuilt_Date;
        /// <summary>
        /// Num_Fonts and Num_Code_Pair sit beside Pixel and Code_Pair; this struct does not tie
        /// them to the array lengths.
        /// </summary>
        public int Num_Fonts;
        public int Num_Code_Pair;
        public Font_Pixel[] Pixel;
        public Font_Code_Pair[] Code_Pair;
    }

    public struct Font_Pixel
    {
        public ushort Font_Number;
        public ushort Font_Height;
        public ushort Font_Width;
    }

    public struct Font_Code_Pair
    {
        public ushort Code_Start;
        public ushort Code_End;
    }

    /// <summary>
    /// The header of an .EMWD file, read field by field in frm_Main.EMWDFileAndLineCalc.cs.
    /// </summary>
    public struct struct_EMWD_FileHeader
    {
        /// <summary>
        /// Seven 4-byte uint fields in this order, 28 bytes in all.
        /// </summary>
        public uint Header;
        public uint File_length;
        public uint Version;
        public uint Offset_of_printing_parameters;
        public uint Offset_of_file_parameters;
        public uint Offset_of_font_parameters;
        public uint Offset_of_segments;
    }

    /// <summary>
    /// The Win32 layout that kernel32's GetSystemPowerStatus fills.
    /// </summary>
    public struct _SYSTEM_POWER_STATUS
    {
        /// <summary>
        /// Order and sizes must match the native layout: four bytes, then two 32-bit ints, 12 bytes
        /// in all; reordering would misread every field after the change.
        /// </summary>
        public byte ACLineStatus;
        public byte BatteryFlag;
        public byte BatteryLifePercent;
        public byte SystemStatusFlag;
        public int BatteryLifeTime;
        public int BatteryFullLifeTime;
    }

    [System.Flags]
    public enum MoveFileFlags : uint
    {
        /// <summary>
        /// 1 is the native flag value for replacing an existing target file.
        /// </summary>
        MOVEFILE_REPLACE_EXISTING = 1
    }
}
