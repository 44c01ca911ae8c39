/*
 * Sets up the program's main window and the static state the rest of the program reads through
 * this class and Common. On load, a welcome window stays open while Common's device, database,
 * RFID and PC records are reset, folder paths are fixed, the language is chosen from the INI file
 * and the language JSON, and the edit controls are built. A database thread is started and left
 * running in parallel. Last, the form checks for a saved last-run file and, if it exists, shows a
 * prompt to continue it or start new; either choice re-enables the print type buttons.
 */
using ExtensionMethods;
using Microsoft.Win32;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace BriroNix
{
    public partial class frm_Main : Form
    {
        public const string s_Ver = "20250313_V1.02.00R";
        private bool bTopMost;
        /// <summary>
        /// Holds s_Ver without its final character.
        /// </summary>
        public string s_Verm1 = s_Ver.Substring(0, s_Ver.Length - 1);
        /// <summary>
        /// Taken when the form instance is constructed, not when Load runs.
        /// </summary>
        public DateTime dtStartProgram = DateTime.Now;
        public const double dMAX_LIMIT_RIBBON_FACTOR = 1.2;
        public const int MAX_RUN_t_Input_GetAttrib = 1000;
        public const int MAX_Device_Statistics = 16;
        /// <summary>
        /// These four counts size the button and picture arrays declared further down; loops over
        /// p_btn_type run up to MAX_BUTTON_PRTYPE.
        /// </summary>
        private const int MAX_BUTTON_MENU = 3;
        private const int MAX_BUTTON_PRTYPE = 5;
        private const int MAX_BUTTON_OP = 7;
        private const int MAX_BUTTON_IN = 3;
        private const int MIN_BARCODE1D_FACTOR = 2;

        private const uint FILEHEADERID = 0x04F1CFFBu;
        private const ushort PRINTTYPE = 0x0101;
        private const ushort PRINTHEIGHT = 0x0102;
        private const ushort DUPLMETHOD = 0x0103;
        private const ushort DENSITY = 0x0105;
        private const ushort SEGRECORDLENGTH = 0x0801;
        private const ushort SEGCURRENTSEGPTR = 0x0802;
        private const ushort SEGDATA = 0x0803;
        private const ushort ENDOFFILE = 0xA0A0;

        private const ushort TEXT = 0x0901;
        private const ushort SEGLENGTH = 0x0902;
        private const ushort MULTIPLE = 0x0903;
        private const ushort CONTTYPE = 0x0904;
        private const ushort CONTSTART = 0x0905;
        private const ushort CONTSTOP = 0x0906;
        private const ushort BORDER = 0x0907;
        private const ushort FONTHEIGHT = 0x0908;
        private const ushort FONTWIDTH = 0x0909;
        private const ushort HCUTDEPTH = 0x090A;
        private const ushort HCUTMETHOD = 0x090B;
        private const ushort CHARHSPACE = 0x090C;
        private const ushort CHARVSPACE = 0x090D;
        private const ushort CHARHV = 0x090E;
        public const ushort iMARGIN_TB = 0;
        //=======軟體自動升級相關=========
        public static struct_AutoUpdateFirmWare stAutoUpdateFirmware;
        public static Size frm_Main_Size = new Size();   //=======記錄windows視窗大小
        public static Point frm_Main_Location = new Point(0, 0);   //=======記錄windows視窗位置
        public static ushort iSetMultiSeg = 0;
        public static ushort Seq_iContType = 0;
        public static string Seq_sContStart = ""; //2011-10-04 記錄目前的起始順序
        public static string Seq_sContStop = ""; //2011-10-04 記錄目前的結束順序
        public static ushort Seq_iContStep = 0; //2011-10-04 記錄目前的增量
        public static bool Seq_bUpdate = false; //2011-10-04 數序設定完成要通知主畫面要更新
        public static bool
            b_RUN_t_Input_GetAttrib; //2013-06-27 防止重複進入 t_Input_GetAttrib
        public static bool b_RUN_t_Input_TextChanged; //2013-06-27 防止重複進入 t_Input_TextChanged
        private int i_t_Input_SelectStartBackup;
        private bool b_PrivBackSpace;     // 是否前一按鍵是 BackSpace

        public static bool b_GenSegBitmap_Running; //2013-07-11 防止重複進入 GenSegBitmap
        //========================================================

        private bool
            b_Input_Font_Sup; //把設定的字型和大小變為成上標用
        private bool b_Input_Font_Sub; //把設定的字型和大小變為成下標用

        //=====尋找可用的ComPort=========
        public static string[]
            sComPortName_All;

        //=======================================================
        //===============Font_File_Information==========
        public static FontFileInfo
            Font_File_Information;
        public static byte[] bUniCode_Exist = new byte[0x2000]; //==記錄每個字存在那些字型
        //==================================================
        public static string Font_File_Information_FullFileName;
        public static Bitmap[] bmp_Material_icon = new Bitmap[2];

        //=================================
        public static bool bF2Cont;
        public static bool bShowViolationOnly;
        public static Color cForceColor = Color.Orange;
        public static Color cBackColor = Color.White;
        public static Color cInputHintGray = Color.Gray;
        public static Font t_InputFont;

        //設定全域變數----------起始
        public static string sAppDataPath;

        public static string sdatPath;
        public static string sbinPath;
        public static string ssamplePath;
        public static string sImagePath; //==記錄圖示目錄
        public static string sImageLangPath; //==記錄各語言的圖示目錄
        public static string sSpecChar;
        public static bool bElecSymbolExist;


        public static string sFullPathPrintSize;

        public static struct_SpecChar[] stSpecChar = new struct_SpecChar[0];

        public static FontFamily[] fontFamilyArray;


        public static ushort iSEGLENGTH_MAX = 3000;
        public static ushort iSEGLENGTH_MIN = 200;

        //---Sheet相關---
        public static ushort iMARGIN_LR = 20;

        public static ushort iFrame_GapY;

        public static ushort iFrame_Width;
        public static ushort iMARGIN_PIXEL_LR = 15; //水平方向左右邊界 15 Pixel
        public static ushort iMARGIN_PIXEL_TB = 0; //垂直方向上下邊界 0 Pixel

        //========================編輯------------
        public static struct_Set stSet;
        public static struct_Seg[] stSeg = new struct_Seg[0];
        public static struct_Seg stSegSetupBackup;
        public static ushort iCurrentSegPtr;

        /// <summary>
        /// Nine entries, in three repeats of the same three values, which matches N_FONTS = 9.
        /// </summary>
        public static ushort[] iFontHeightMCU =
        {
            13,
            24,
            34,
            13,
            24,
            34,
            13,
            24,
            34
        };

        //--- 列印----
        public static struct_SetupItem stPrintType;
        public static struct_SetupItem stSegLength; //2014-06-29 電子長度

        /// <summary>
        /// Fixed at four elements; the same count is used for stHCutMethod, stMatStatistic,
        /// iSegLengthDefaultValue and sDefaultCSFS.
        /// </summary>
        public static struct_SetupItem[] stPrintSize = new struct_SetupItem[4]; //各內部字型文字訊號表
        
        
        //---設定---
        public static struct_Material_Statistics[][]
            stMatStatistic = new struct_Material_Statistics[4][]; //記錄材料統計

        //--- 字型---
        public static int N_FONTS = 9;
        /// <summary>
        /// N_FONTS is a writable static that is read once while the static fields initialize.
        /// </summary>
        public static int STARTTESTINDEX = 2;
        public static struct_SetupItem stFontHeight;
        /// <summary>
        /// Sized from N_FONTS when the static fields initialize, so it has 10 entries; changing
        /// N_FONTS later does not resize it.
        /// </summary>
        public static ushort[] iSubFont_Number = new ushort[N_FONTS + 1];

        public static struct_SetupItem stFontWidth;

        //--- 切深----
        public static struct_SetupItem stHCutdepth;

        public static struct_SetupItem[] stHCutMethod = new struct_SetupItem[4];

        //--- 字距---
        public static struct_SetupItem stCharHSpace;

        //--- 行距---
        public static struct_SetupItem stCharVSpace;

        //--- 字座---
        public static struct_SetupItem stCharHV; //字座(水平,垂直)

        //--維護選單共用設定---
        public static struct_SetupItem stBorder;

        public static struct_SetupItem stPrintPosition;

        public static struct_SetupItem stDuplMethod;

        public static struct_SetupItem st69Mode;

        public static struct_SetupItem stDensity;

        public static struct_SetupItem stAlign;

        public static struct_SetupItem stFontName;

        public static struct_SetupItem stEnglishFont;
        //========維護選單共用設定

        //--外觀機構---

        public static struct_SetupItem stFCutdepth;

        public static struct_SetupItem stLowTempMode;

        //--其他----
        public static struct_SetupItem stRecovery;

        public static struct_SetupItem stLanguage;

        public static struct_SetupItem stFirmWareUpdate;

        public static struct_SetupItem stTubePrinterInfo;
        
        public static struct_SetupItem stTubePrinterAlias;

        public static struct_SetupItem stCustomerName;

        public static struct_SetupItem stCleanRoller; //清滾輪
        //----------設定項目結束

        private Label l_Status_MCU;
        public static ComboBox com_ComPortName;
        public static TubePrinter_Exist[] TubePrinter_Exist_List;
        public static TubePrinter_Exist TubePrinter_Exist_Active;
        public bool bMCU_INIT_CONNECT_Running;
        public static string sLoadFileJson;
        private frm_Print F_Print;
        private int iLine_t_Input_Show;
        private static TimeSpan ShowMsg_Prev;
        private static ushort ShowMsg_CurrentSegPtr_Prev;
        private Font fFontNormal;
        private Font fFontLarge;
        private Font fFontSmall;
        private static int iTimerCtr;
        private static ManagementEventWatcher watchingObect;
        private static WqlEventQuery watcherQuery;
        private static ManagementScope scope;

        private System.ComponentModel.IContainer components;
        private Label l_Status_Calc;
        private Label l_Status_TR;
        private System.Windows.Forms.Timer timer1;
        private PictureBox pic_Battery;
        private Label l_InputErrorMsg;
        private Label l_Ver;
        private PictureBox p_Sel_New;
        private PictureBox p_Sel_Cont;
        private PictureBox p_Prompt;
        private ToolTip toolTip1;
        private ComboBox cb_TubePrinter;
        private PictureBox p_Logo;

        private Button[] b_btn_menu = new Button[MAX_BUTTON_MENU];
        private PictureBox[] p_btn_type = new PictureBox[MAX_BUTTON_PRTYPE];
        private Button[] b_btn_op = new Button[MAX_BUTTON_OP];
        private Button[] b_btn_in = new Button[MAX_BUTTON_IN];
        /// <summary>
        /// Four default segment lengths; each lies inside the iSEGLENGTH_MIN..iSEGLENGTH_MAX range
        /// of 200..3000.
        /// </summary>
        public ushort[] iSegLengthDefaultValue = { 200, 200, 105, 200 };
        public string[] sDefaultCSFS = { "4", "7", "4", "5" };
        //=======================================
        private byte BGetBatteryLifePercent()
        {
            // Fills the shared SystemPower struct in place, and the byte is read from it right
            // after.
            GetSystemPowerStatus(ref SystemPower);
            return SystemPower.BatteryLifePercent; // 255：表示未知状态
        }
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern void GetSystemPowerStatus(ref _SYSTEM_POWER_STATUS systemPowerStatus);
        [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        internal static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);
        /// <summary>
        /// One struct reused by every battery query and overwritten on each call.
        /// </summary>
        private _SYSTEM_POWER_STATUS SystemPower = new _SYSTEM_POWER_STATUS();

        public bool bShowBattery = false;
        public bool bShowBattery_White = false;
        public static RichTextBoxDelayed t_Input;
        public static Label l_InputHint;
        public static FlowLayoutPanel flp_Edit;
        public string[] sDayofWeek = new string[7];
        /// <summary>
        /// Starts empty; Load calls p_Seg_Add before it reads p_Seg[0].
        /// </summary>
        public static p_Seg[] p_Seg = new p_Seg[0];
        public int iFontHeightSizeFactorSelectedIndex = -1;
        /// <summary>
        /// Assigned in Load from the form's CreateGraphics and kept for the life of the program.
        /// </summary>
        public static Graphics gMeasure;

        #region Form建構子 ==============================================================================================================================================================

        public frm_Main() //建構子
        {
            InitializeComponent();
        }

        #endregion

        private void frm_Main_Load(object sender, EventArgs e)
        {
            // The welcome window stays up for the whole of Load and is closed as its last step.
            frm_Welcome F_Welcome = new frm_Welcome();
            F_Welcome.Show();
            Common.bPrinting = false;
            // Caches the installed font families in fontFamilyArray before anything else needs
            // them.
            CheckComputerInstallFont();

            frm_Print.t_TimeOutText = "8";


            Common.iDPI = 300;
            // Every identity and version field of the new device record starts empty or zero, so
            // nothing left over from an earlier session can be mistaken for a connected device.
            Common.MCU = new MCU();
            Common.MCU.bASKFWBMPUpdate = false;
            Common.MCU.bMCUBusy = false;
            Common.MCU.iCheckSumErrorCount = 0;
            Common.MCU.iErrorNo = 0;
            Common.MCU.sComPortName = "";
            Common.MCU.sFirmwareVer = "";
            Common.MCU.FWDB_sFirmwareVer = "";
            Common.MCU.BMPDB_sFirmwareVer = "";
            Common.MCU.sMachine_Code = "";
            Common.MCU.lMCUIDSN = 0;
            Common.MCU.lPrinterID = 0;
            Common.MCU.sCORESN = "";
            Common.MCU.sMechnismSN = "";
            Common.MCU.sPrinterSN = "";
            Common.SQL = new SQL();
            Common.SQL.MANUALSIZE = new string[Common.MAX_Language];
            Common.SQL.sServer_NewProgVER = "";
            Common.SQL.sServer_NewProgURL = "";
            Common.RFID = new struct_RFID();
            Common.RFID.MAX_Machine = 11;
            Common.RFID.bLENUdb_Read_OK = false;
            // The array is sized by MAX_Machine, which is set to 11 just above. Each slot gets its
            // own object with lMCUIDSN 0, which marks the slot as unused.
            Common.RFID.Machine = new struct_Machane_Ribbon_Usage[Common.RFID.MAX_Machine];
            for (int i = 0; i < Common.RFID.MAX_Machine; i++)
            {
                Common.RFID.Machine[i] = new struct_Machane_Ribbon_Usage();
                Common.RFID.Machine[i].lMCUIDSN = 0; //先給設定成empty
            }

            Common.MCUCode_MCUIDSN_Table = new struct_MCUCode_MCUIDSN_Table[0]; //初始化MCUCode_MCUIDSN_Table
            // One counter per device type, 16 in all.
            Common.stStatistics_Summary.lDevice_Statistics = new uint[MAX_Device_Statistics]; //記錄 Statistics 各種裝置的統計摘要
            Common.PCID = new PCID();
            Common.PCID.bPRIV = 0;
            Common.PCID.NA = Environment.MachineName;
            // Long machine names are cut to 49 characters plus "@", so at most 50 are stored; a
            // 60-character name becomes its first 49 characters followed by "@".
            if (Common.PCID.NA.Length > 50)
                Common.PCID.NA = Common.PCID.NA.Substring(0, 49) + "@";
            Common.PCID.IP = 0;
            // Built from "TP" and the last eight characters of s_Ver.
            Common.PCID.SW = "TP" + MyExtensions.Right(s_Ver, 8);
       
            Common.PCID.bZenvorixGroup = false;
            Common.PCID.bFirmwareUpdateEnable = false;
            Common.PCID.bSoftwareUpdateEnable = false;
            Common.PCID.bSetCORESNEnable = false;
            Common.PCID.bSetDeviceLocationEnable = false;

            Common.CheckPROGNewVer = new CheckPROGNewVer();
            Common.CheckPROGNewVer.bNotAskProgUpdate = false;
            Common.MCU.iCaliHCenter = 64;
            Common.MCU.iCaliVCenter = 64;
            Common.MCU.iCaliHStep = 3;
            Common.MCU.iCaliVStep = 3;
            // No Join is called, so SQL_INIT runs alongside the rest of Load and the later UI
            // work. Code that reads its results must not assume it has finished.
            Thread tGetMaterialUsage = new Thread(Common.SQL_INIT);
            tGetMaterialUsage.Start(); //----------不設定等待所以不設定 .Join()
            b_RUN_t_Input_TextChanged = false;
            // This combo box is created hidden and is not added to this.Controls here.
            com_ComPortName = new System.Windows.Forms.ComboBox()
            {
                Font = new System.Drawing.Font("新細明體", 12.0F, System.Drawing.FontStyle.Regular,
                    System.Drawing.GraphicsUnit.Point, ((byte) (136))),
                FormattingEnabled = true,
                Location = new System.Drawing.Point(566, 51),
                Margin = new System.Windows.Forms.Padding(4),
                Name = "com_ComPortName",
                Size = new System.Drawing.Size(114, 32),
                TabIndex = 26,
                Visible = false
            };
            //=====編輯畫面======
            l_Status_MCU = new System.Windows.Forms.Label()
            {
                AutoSize = true,
                Location = new System.Drawing.Point(146, 11),
                Name = "l_Status_MCU",
                Size = new System.Drawing.Size(73, 12),
                TabIndex = 27,
                Text = "l_Status_MCU"
            };
            l_Status_MCU.Click += new System.EventHandler(l_Status_MCU_Click);
            this.Controls.Add(l_Status_MCU);
            //=====編輯畫面==end==

            //設定各目錄
            sAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zenvorix";
            // Every setting file, the output of the OS version command and the last-run file are
            // kept in this application data subfolder, so it has to exist before any of them is
            // written.
            if (!Directory.Exists(sAppDataPath))
                Directory.CreateDirectory(sAppDataPath);
            // These paths are built from the current working directory, not from the executable's
            // folder, so starting the program from another directory changes where dat, bin and
            // sample are looked up.
            sdatPath = Environment.CurrentDirectory + "\\dat\\";
            sbinPath = Environment.CurrentDirectory + "\\bin";
            ssamplePath = Environment.CurrentDirectory + "\\sample";
            sImagePath = sdatPath + "icon\\";
            // Has to come after sAppDataPath is set, because the command writes its output into
            // that folder.
            GenCmdOSVersion();

            string sBase = "";
            string sExe = "";
            string sDir = "";
            Common.CheckPROGNewVer.sFullPathEXE = Application.ExecutablePath;
            // Splits the executable path so the folder that holds the program and its parent
            // folder can be kept for the update check.
            PartitionPath(Application.ExecutablePath, ref sBase, ref sDir, ref sExe);
            Common.CheckPROGNewVer.sShortPathWorking = sDir; //記錄程式執行時的目錄短路徑 ex.= "TubePrinter"
            Common.CheckPROGNewVer.sPathBase = sBase; //記錄上一層目錄

            Common.CheckPROGNewVer.sPathProgBak = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Zenvorix\\TubePrinter_Bak";
            // Removes the old program backup folder and everything in it on each start; if the
            // delete fails, the exception is swallowed and startup goes on.
            if (Directory.Exists(Common.CheckPROGNewVer.sPathProgBak))
                try
                {
                    Directory.Delete(Common.CheckPROGNewVer.sPathProgBak, true);
                }
                catch
                {
                }

            Font_File_Information_FullFileName = sdatPath + "FontFileInfo.Json";
            sFullPathPrintSize = sdatPath + "PrintSize.txt"; //設定內部字型存放目錄

            IniManager IniManager_Class = new IniManager(sAppDataPath + "\\TP20.ini");

            //================首先做語言選擇=================
            string sLangDefault;
            string sLanguage;
            // If the INI has no language value, the default follows the culture: zh-TW gives 0,
            // zh-CN gives 1 and any other culture gives 2.
            if (CultureInfo.CurrentCulture.Name.ToUpper() == "ZH-TW")
                sLangDefault = "0";
            else if (CultureInfo.CurrentCulture.Name.ToUpper() == "ZH-CN")
                sLangDefault = "1";
            else
                sLangDefault = "2";
            // Convert.ToUInt16 throws if the stored value is not a number from 0 to 65535.
            Common.iLanguage = Convert.ToUInt16(IniManager_Class.ReadIniFile("Setup", "Language", sLangDefault));
            // For example, language 1 gives sImagePath followed by "lang1\", so every image for
            // the chosen language is read from its own folder.
            sImageLangPath = sImagePath + "lang" + Common.iLanguage + "\\";
            //是否印出列印位置測試訊息(t_TxRx) =============================
            frm_Print.sPR_PRSLFileName = sAppDataPath + "\\PR_PRSL.tmp";
            ushort v = 0;
            // Convert.ToUInt16 throws if the INI holds text that is not a number.
            v = Convert.ToUInt16(IniManager_Class.ReadIniFile("Print", "frm_Print_Show_t_TxRx", "0"));
            string sCheck;
            sCheck = IniManager_Class.ReadIniFile("Print", "frm_Print_Show_t_TxRx_flag",
                "00-00-00-00-00-00-00-00-00-00-00-00-00-00-00-00");
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            System.Text.Encoding ae = System.Text.Encoding.ASCII;
            byte[] OriginalBytes, EncodedBytes;
            // Hashes today's local date, written as yyyyMMdd, in ASCII.
            OriginalBytes = ae.GetBytes((DateTime.Now).ToString("yyyyMMdd"));
            EncodedBytes = md5.ComputeHash(OriginalBytes);
            // The transmit/receive view is shown only when the INI switch is non-zero and the
            // stored flag equals today's MD5 as 32 uppercase hex digits. BitConverter output has
            // its dashes removed before the compare, so the dashed default can never match, and a
            // flag set on one day stops working the next day.
            if (v != 0 && sCheck == BitConverter.ToString(EncodedBytes).Replace("-", ""))
                frm_Print.b_Show_t_TxRx = true;
            else
                frm_Print.b_Show_t_TxRx = false;
            //=========語言設定
            string s_JsonFile = sdatPath + "language" + ".Json";
            // The language table must exist and must parse. If either step fails, an error box is
            // shown and the process exits, so every Lang lookup after this point runs with
            // Common.language loaded.
            if (File.Exists(s_JsonFile))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(s_JsonFile);
                    sLanguage = sr.ReadToEnd();
                    sr.Close();
                    Common.language = JsonConvert.DeserializeObject<LanguageMapping[]>(sLanguage);
                }
                catch (Exception)
                {
                    MessageBoxShowError(s_JsonFile + ExtensionMethods.MyExtensions.Lang(" ReadError"));
                    Environment.Exit(0);
                }

            }
            else
            {
                MessageBoxShowError(s_JsonFile + ExtensionMethods.MyExtensions.Lang(" NotExist"));
                Environment.Exit(0);
            }
            //--設定中文和簡寫顯示文字
            sDayofWeek[0] = ExtensionMethods.MyExtensions.Lang("Sunday");
            sDayofWeek[1] = ExtensionMethods.MyExtensions.Lang("Monday");
            sDayofWeek[2] = ExtensionMethods.MyExtensions.Lang("Tuesday");
            sDayofWeek[3] = ExtensionMethods.MyExtensions.Lang("Wednesday");
            sDayofWeek[4] = ExtensionMethods.MyExtensions.Lang("Thursday");
            sDayofWeek[5] = ExtensionMethods.MyExtensions.Lang("Friday");
            sDayofWeek[6] = ExtensionMethods.MyExtensions.Lang("Saturday");
            //============狀態訊息文字===========================
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Reset_Completely)] = new string[] { "Reset Complete" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Reply_Heartbeat)] = new string[] { "Heartbeat" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Action_State)] = new string[] { "0x00空閒", "0x01準備列印", "0x02列印中", "0x03人為暫停", "0x04錯誤暫停" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Ribbon_State)] = new string[] { "0x00正常", "0x01斷帶", "0x02卡帶" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Cassette_State)] = new string[] { "0x00正常安裝", "0x01未安裝", "0x02未知的編號", "0x03編號無法讀取" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Material_State)] = new string[] { "0x00有材料", "0x01未檢知" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.UpperCase_State)] = new string[] { "0x00已蓋妥", "0x01未蓋" };
            Common.sStatus[Convert.ToInt16(Common.CmdMsg.Print_Speed)] = new string[] { "0x00正常 40mm/sec", "0x01低溫 20mm/sec" };

            // Paired with ResumeLayout(false) near the end of Load, so the many controls added in
            // between are not laid out one by one.
            this.SuspendLayout();

            #region 編輯視窗起始

            //=====編輯區======
            flp_Edit = new FlowLayoutPanel()
            {
                AutoScroll = true,
                FlowDirection = FlowDirection.TopDown,
                Name = "flp_Edit"
            };
            flp_Edit.Scroll += new ScrollEventHandler(flp_Edit_Scroll);
            flp_Edit.MouseWheel += new MouseEventHandler(flp_Edit_MouseWheel);
            // Creates the first segment panel; p_Seg[0] is read two lines below, so this call must
            // come first.
            p_Seg_Add();
            this.Controls.Add(flp_Edit);
            // Loads bmp_Material_icon, whose element 0 becomes the background of the first segment
            // panel.
            Load_Material_icon(0);
            p_Seg[0].p_Bgd.Image = bmp_Material_icon[0];
            flp_Edit.Visible = false;
            //===輸入文字框
            t_Input = new RichTextBoxDelayed()
            {
                DetectUrls = false,
                Location = new Point(134, 276),
                Name = "t_Input",
                Size = new Size(143, 50),
                TabIndex = 27,
                Text = null,
                WordWrap = false
            };
            t_Input.Click += new EventHandler(t_Input_Click);
            t_Input.KeyDown += new KeyEventHandler(t_Input_KeyDown);
            // Text changes are handled through the delayed event of RichTextBoxDelayed, not
            // through the usual TextChanged event.
            t_Input.TextChangedDelayed += new EventHandler(t_Input_TextChanged);
            t_Input.KeyPress += new KeyPressEventHandler(t_Input_KeyPress);
            t_Input.KeyUp += new KeyEventHandler(t_Input_KeyUp);
            t_Input.MouseUp += new MouseEventHandler(t_Input_MouseUp);
            this.Controls.Add(t_Input);
            //===輸入提示
            l_InputHint = new Label()
            {
                Name = "l_InputHint",
                Text = ExtensionMethods.MyExtensions.Lang("txt_InputContent"),
                ForeColor = cInputHintGray,
                BackColor = Color.White,
                Visible = false
            };
            l_InputHint.Click += new EventHandler(l_InputHint_Click);
            l_InputHint.MouseUp += new MouseEventHandler(l_InputHint_MouseUp);
            this.Controls.Add(l_InputHint);
            // Keeps the grey hint label on top of the input box it shares the area with.
            l_InputHint.BringToFront();

            #endregion end 編輯視窗起始

            #region 字型起始

            stSetupItemInitial();

            #endregion 字型起始

            //===============================
            if (BGetBatteryLifePercent() == 255)
            {
                bShowBattery = false;
                pic_Battery.Visible = false;
            }
            else
            {
                bShowBattery = true;
                bShowBattery_White = true;
                pic_Battery.BackColor = Color.Transparent;
                pic_Battery.SizeMode = PictureBoxSizeMode.StretchImage;
            }

            l_Status_TR.BackColor = Color.Transparent;
            l_Status_TR.ForeColor = Color.White;
            l_Status_TR.ForeColor = Color.White;

            l_Status_Calc.BackColor = Color.Transparent;
            l_Status_Calc.Text = "";
            l_Ver.BackColor = Color.Transparent;
            l_Ver.Text = "";

            // Called directly with Load's own arguments, so the status labels cleared just above
            // are filled once before the timer first fires.
            timer1_Tick(sender, e); //先要讓 timer1 的 Tick Out
            //===============================
            l_Status_MCU.BackColor = Color.Transparent;
            l_Status_MCU.ForeColor = Color.White;
            l_Status_MCU.ForeColor = Color.White;

            // Places the fixed 1024 by 600 window one third of the way into the free space. On a
            // 1920 by 1080 screen this gives (896 / 3, 480 / 3) = (298, 160).
            Location = new Point((Screen.PrimaryScreen.Bounds.Width - 1024) / 3,
                (Screen.PrimaryScreen.Bounds.Height - 600) / 3);
            Size = new Size(1024, 600);
            this.BackgroundImage = BitmapfromFileStream(sImagePath + "01.png");
            this.BackgroundImageLayout = ImageLayout.Stretch;
            p_Logo.Image = BitmapfromFileStream(sImagePath + "Zenvorix LogoV3.jpg");
            p_Logo.BackColor = Color.Transparent;
            p_Logo.SizeMode = PictureBoxSizeMode.StretchImage;
            p_Logo.Size = new System.Drawing.Size(209, 66);
            p_Prompt.Image = BitmapfromFileStream(sImageLangPath + "08.png");
            p_Prompt.BackColor = Color.Transparent;
            p_Prompt.SizeMode = PictureBoxSizeMode.StretchImage;
            // With p_Prompt as their parent, the continue and new pictures show and hide along
            // with the prompt.
            p_Sel_Cont.Parent = p_Prompt;
            p_Sel_Cont.Image = BitmapfromFileStream(sImageLangPath + "09.png");
            p_Sel_Cont.SizeMode = PictureBoxSizeMode.StretchImage;
            p_Sel_New.Parent = p_Prompt;
            p_Sel_New.Image = BitmapfromFileStream(sImageLangPath + "010.png");
            p_Sel_New.SizeMode = PictureBoxSizeMode.StretchImage;

            CreateBtnAndLabel();
            // Run after CreateBtnAndLabel so the new buttons are positioned for the current size.
            frm_Main_Resize(sender, e);
            // Kept in the static gMeasure; this needs the form's handle, so it runs here and not
            // in the constructor.
            gMeasure = this.CreateGraphics();
            t_Input.Visible = false;
            l_InputErrorMsg.Font = t_Input.Font;
            this.ResumeLayout(false);

            Log.WriteFtp("Start, SW:" + s_Ver.Right(s_Ver.IndexOf("_")));
            MCU_INIT("Start, SW:" + s_Ver.Right(s_Ver.IndexOf("_")));
            AddUsbDectionEvent();
            //-----上次執行的檔案-----------
            if (File.Exists(sAppDataPath + "\\LastRUN.ETB.Json"))
            {
                if (File.Exists(sAppDataPath + "\\LastRUN.ETB"))
                    File.Delete(sAppDataPath + "\\LastRUN.ETB");
                File.Move(sAppDataPath + "\\LastRUN.ETB.Json", sAppDataPath + "\\LastRUN.ETB");
            }
            if (File.Exists(sAppDataPath + "\\LastRUN.ETB"))
            {
                FileInfo t_fi = new FileInfo(sAppDataPath + "\\LastRUN.ETB");
                // An empty last-run file is deleted, so it can never trigger the prompt to
                // continue.
                if (t_fi.Length == 0)
                    File.Delete(sAppDataPath + "\\LastRUN.ETB");
            }
            // The continue/new prompt, and the logo with it, are shown only when a non-empty
            // last-run file remains.
            if (File.Exists(sAppDataPath + "\\LastRUN.ETB"))
                p_Prompt.Visible = true;
            else
                p_Prompt.Visible = false;
            p_Logo.Visible = p_Prompt.Visible;
            for (int i = 0; i < MAX_BUTTON_PRTYPE; i++)
            {
                // The print type buttons stay disabled while the prompt is up; both prompt
                // handlers enable them again.
                p_btn_type[i].Enabled = !p_Prompt.Visible;
            }
            F_Welcome.Close();
        }


        #region 中文檢查 ========================================================================================

        private void CheckComputerInstallFont()
        {
            // Lists the font families installed on this computer.
            InstalledFontCollection fonts = new InstalledFontCollection();
            fontFamilyArray = fonts.Families;
        }

        private void forMakeSureOnly__()
        {
            // Adds up the UTF-8 bytes of each family name, multiplies the sum by four and keeps
            // the largest result. For "Arial" the sum is 65 + 114 + 105 + 97 + 108 = 489, so the
            // key is 1956. A line is logged only when the largest key is over 30000.
            int iMax = 0;
            int iCountFont = 0;
            foreach (FontFamily oneFamily in fontFamilyArray)
            {
                iCountFont += 1;
                int iValue = 0;
                byte[] bName = Encoding.UTF8.GetBytes(oneFamily.Name);
                for (int i = 0; i < bName.Length; i++)
                    iValue += bName[i];
                iValue *= 4;
                //===找最大KI===
                if (iMax < iValue) iMax = iValue;
                //=============
            }
            if (iMax > 30000)
                Log.WriteFtp("電腦字型對應該 Key (不能大於 65536)" + iCountFont + "種 iMaxKey = " + iMax);
        }

        #endregion ================================================================================================

        private void GenCmdOSVersion()
        {
            // Deletes the old output file and starts a hidden cmd that writes the output of ver
            // into it. Start returns without waiting, so the file may be absent or incomplete
            // right after this method ends.
            if (File.Exists(sAppDataPath + "\\$$$.txt"))
            {
                File.Delete(sAppDataPath + "\\$$$.txt");
            }
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo sInfo = new System.Diagnostics.ProcessStartInfo();
            sInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            sInfo.FileName = "cmd.exe";
            sInfo.Arguments = "/C ver > \"" + sAppDataPath + "\\$$$.txt\"";
            p.StartInfo = sInfo;
            p.Start();
        }
        /// <summary>
        /// Starts whatever program or file name obj's ToString gives. The single object parameter
        /// fits the ParameterizedThreadStart delegate.
        /// </summary>
        private void run(object obj)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = obj.ToString();
            p.Start();
        }
        #region 全域函數 =========================================================================================

        /// <summary>
        /// Splits an executable path into base, directory and file name. For
        /// "C:\A\TubePrinter\x.exe" it gives sExe "x.exe", sDir "TubePrinter" and sBase "C:\A".
        /// With only one backslash, as in "C:\x.exe", sDir is "" and sBase is "C:". The path must
        /// contain at least one backslash or slash, or Substring receives -1 and throws.
        /// </summary>
        private static void PartitionPath(string sFullPath, ref string sBase, ref string sDir, ref string sExe)
        {
            int i;
            i = sFullPath.LastIndexOfAny(new char[] { '\\', '/' });
            sExe = sFullPath.Substring(i + 1);
            // j is found inside the prefix before i, so it is also a position in sFullPath, and
            // sBase can be cut from sFullPath at j directly.
            int j = sFullPath.Substring(0, i).LastIndexOfAny(new char[] { '\\', '/' });
            if (j == -1)
            {
                sDir = "";
                sBase = sFullPath.Substring(0, i);
            }
            else
            {
                sDir = sFullPath.Substring(0, i).Substring(j + 1);
                sBase = sFullPath.Substring(0, j);
            }
        }
        #endregion ================================================================================================
        #region 編輯畫面 =========================================================================================
        //=====讀檔畫面
        private void p_Sel_Cont_Click(object sender, EventArgs e)
        {
            // The prompt and the logo are hidden before the last-run file is read.
            p_Prompt.Visible = false;
            p_Logo.Visible = p_Prompt.Visible;
            // When the last-run file loads, the input line count and the input box position are
            // recalculated before edit mode starts. If the file cannot be read, the new-file path
            // runs instead with null event arguments, and that path also enables the print type
            // buttons.
            if (FileReadJson(sAppDataPath + "\\LastRUN.ETB"))
            {
                calc_iLine_t_Input_Show();
                set_t_Input_Location_Size();
                EditMode_StartButtonOffInputOn();
            }
            else
                p_Sel_New_Click(sender, null);
        }
        //=====新建檔畫面
        private void p_Sel_New_Click(object sender, EventArgs e)
        {
            p_Prompt.Visible = false;
            p_Logo.Visible = p_Prompt.Visible;
            // The prompt was just hidden, so this loop enables every print type button.
            for (int i = 0; i < MAX_BUTTON_PRTYPE; i++)
            {
                p_btn_type[i].Enabled = !p_Prompt.Visible;
            }
        }
        #endregion ================================================================================================
    }
}
