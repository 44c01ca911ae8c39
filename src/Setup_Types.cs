namespace BriroNix
{
    /// <summary>
    /// One choice list of the settings: the shown names, the values behind them and the default.
    /// </summary>
    public struct struct_SetupItem
    {
        public string sName;
        public string[] sItemName;
        public ushort[] iItemValue;
        public ushort[] iItemValue2;
        public ushort iDefaultSelectedIndex;
    }

    /// <summary>
    /// One line of a Setup page.
    /// </summary>
    public struct struct_SetupItemUI
    {
        public string sName;
        public string sINIFieldName;
        public string sVal;
        public string[] sItems;
        public int iType;
        public int iEditLineType;
        public int iType0MSG;
        public int iSelectedIndex;
        public bool bNeedMCUOnLine;
    }

    public struct struct_SpecChar
    {
        public string sName;
        public string sSpecChar;
    }

    /// <summary>
    /// One entry of dat\SpecChar.Json: a name per language and the character.
    /// </summary>
    public class SpecChar
    {
        public string[] Name { get; set; }
        public string Data { get; set; }
    }

    public struct struct_AutoUpdateFirmWare
    {
        public bool bActive;
        public bool bAfterBMPUPDA_ResetMCU;
        public string sPath;
        public string sFileName;
    }
}

namespace BriroNix
{
    /// <summary>
    /// Setup item kinds (iType: the index of the item panel p_I that shows the item) and the edit
    /// line kinds (iEditLineType: 0 the whole set, 1 the segment range, 2 the segment lines too).
    /// </summary>
    public static class SetupItem
    {
        public const int SELECT = 0;
        public const int NUMBER = 1;
        public const int INFO = 2;
        public const int PROGRAM_UPD = 3;
        public const int FONTINFO = 5;
        public const int PRINTPOSITION = 6;
        public const int SELECT_SPL = 7;
        public const int SELECT_SPL2 = 8;
        public const int SAVE_LOAD = 9;
        public const int STST_LABEL = 10;
        public const int TUBE_ALIAS = 11;

        public const int CURRENT_INDIV = 0;
        public const int CURRENT = 1;
        public const int CURRENT_QUICK = 2;
    }

    /// <summary>
    /// Indexes of the Setup pages.
    /// </summary>
    public static class EnumIndex
    {
        public enum p_S
        {
            Tdl_f = 0,
            Tdl_ft = 1
        }
    }

    public partial class frm_Setup
    {
        private const int mPage0SPST = 0;
        private const int mPage1SEGEMT = 1;
        private const int mPage2FACT = 2;
    }

    public partial class frm_Main
    {
        /// <summary>
        /// Which message panel p_IMSG goes with a single-choice setup item.
        /// </summary>
        public enum eSingleMSG
        {
            msgNONE = 0,
            msgCUTLINE_DEPTH = 1,
            msgSTRIP_DEPTH = 2
        }
    }
}
