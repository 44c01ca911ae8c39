/*
 * Provides the machine setup form, with three pages (Basic, Advance, Others) that share one set of
 * row labels and option labels. Load first backs up the current segment setup held in frm_Main,
 * then builds the menu buttons and panels and works out how many line buttons to show. If the MCU
 * is online it reads the device configuration, and it closes the form when that read fails. It
 * then lays out the controls and opens a first page through b_Setup_Click. b_Setup_Click fills the
 * shared labels from that page's item table, greys items that need the MCU when it is offline, and
 * adds live values on the Advance and Others pages. The byte constants describe serial command
 * frames: two start bytes, two length bytes, a command id, then parameters.
 */
namespace BriroNix
{
    using ExtensionMethods;
    using MySql.Data.MySqlClient;
    using Newtonsoft.Json.Linq;
    using System;
    using System.ComponentModel;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.IO;
    using System.IO.Ports;
    using System.Security.Cryptography;
    using System.Threading;
    using System.Windows.Forms;
    using ZXing;
    using ZXing.QrCode;
    using ZXing.QrCode.Internal;

    /// <summary>机器独特设置</summary>
    public partial class frm_Setup : Form
    {
        #region Interface size of setups.

        /// <summary>
        /// Number of setup menu buttons and page panels; Load gives indexes 0, 1 and 2 the Basic,
        /// Advance and Others texts.
        /// </summary>
        private const int MAX_SETUP_PANEL = 3;
        /// <summary>设置菜单页</summary>
        private const int MAX_SETUP_PAGE = 3;
        /// <summary>
        /// Number of item category panels that Load creates, suspends and later resumes.
        /// </summary>
        private const int MAX_ITEM_PANEL = 12;
        /// <summary>提示栏项目</summary>
        private const int MAX_ITEMMSG_PANEL = 3;
        /// <summary>项目面板（左）的宽度</summary>
        private const int ITEM_PANEL_WIDTH = 539;
        /// <summary>设置面板（右）的宽度</summary>
        private const int SETUP_PANEL_WIDTH = 724;
        private const int LBL_HEIGHT = 60;
        #endregion

        #region Constant variables for calibration.

        /// <summary>
        /// Size of each of the b_PHC_H and b_PHC_V button arrays.
        /// </summary>
        private const int MAX_PHC = 7;
        /// <summary>物理校正水平上限</summary>
        private const int Cali_Horizontal_UPPER = 50;
        /// <summary>物理校正水平下限</summary>
        private const int Cali_Horizontal_LOWER = -50;
        /// <summary>物理校正垂直上限</summary>
        private const int Cali_Vertical_UPPER = 15;
        /// <summary>物理校正垂直下限</summary>
        private const int Cali_Vertical_LOWER = -15;
        /// <summary>半剪量上限</summary>
        private const int CUT_UPPER = 3;
        /// <summary>半剪量下限</summary>
        private const int CUT_LOWER = -5;
        #endregion

        #region Private constants for the type of Tube Printer sold.

        /// <summary>印管机设备资讯</summary>
        private const int n_TubePrinterInfo = 8;
        #endregion

        #region Variables for printer information and general settings.

        /// <summary>条目数（印管机设定条目数 + 1）</summary>
        private const int MAX_LABEL_ITEM = 11;
        /// <summary>选择项目数</summary>
        private const int MAX_SELECT_ITEM = 10;
        #endregion

        #region Variable for switching Line.

        /// <summary>条形图面板：按钮</summary>
        private const int MAX_LineBTN = 7;
        #endregion

        /// <summary>宏面板：段选择选项</summary>
        private const int SEGLENGTH_INDEX = 1;

        /// <summary>
        /// Sizes of the item tables for the three pages. b_Setup_Click shows only as many rows as
        /// the chosen table holds, and the MAX_LABEL_ITEM rows (11) are enough for every one of
        /// these sizes.
        /// </summary>
        private const int MAX_BASIC_LABEL_ITEM = 10;
        private const int MAX_ADVANCE_LABEL_ITEM = 10;
        private const int MAX_OTHERS_LABEL_ITEM = 4;

        private const string appVersion = "V0.01";
        private const int MachineType_ID_MTest = 0;

        /// <summary>Start of an instruction.</summary>
        private const byte COMMAND_START_CODE_1 = 0xFE;
        /// <summary>
        /// Second start byte; together with COMMAND_START_CODE_1 it opens every frame laid out by
        /// the position constants below.
        /// </summary>
        private const byte COMMAND_START_CODE_2 = 0x55;
        /// <summary>
        /// Command ids written at COMMAND_POS_COMMAND_ID; firmware and bitmap updates each use a
        /// parallel six-step sequence (request, storage check, file info, packets, check, write
        /// flash).
        /// </summary>
        private const byte COMMAND_ID_READ_MCU_INFO = 0x15;
        private const byte COMMAND_ID_FW_UPDATE_REQUEST = 0x30;
        private const byte COMMAND_ID_FW_CHECK_STORAGE = 0x31;
        private const byte COMMAND_ID_FW_SEND_FILE_INFO = 0x32;
        private const byte COMMAND_ID_FW_SEND_FILE_PACKET = 0x33;
        private const byte COMMAND_ID_FW_CHECK_CORRECT = 0x34;
        private const byte COMMAND_ID_FW_WRITE_FLASH = 0x35;
        private const byte COMMAND_ID_BMP_UPDATE_REQUEST = 0x38;
        private const byte COMMAND_ID_BMP_CHECK_STORAGE = 0x39;
        private const byte COMMAND_ID_BMP_SEND_FILE_INFO = 0x3A;
        private const byte COMMAND_ID_BMP_SEND_FILE_PACKET = 0x3B;
        private const byte COMMAND_ID_BMP_CHECK_CORRECT = 0x3C;
        private const byte COMMAND_ID_BMP_WRITE_FLASH = 0x3D;
        /// <summary>
        /// Heartbeat id and the ids named as its acknowledgement, a reset, an MCU info reply and an
        /// update acknowledgement.
        /// </summary>
        private const byte COMMAND_ID_HEARTBEAT = 0x11;
        private const byte COMMAND_ID_ACK_HEARTBEAT = 0x81;
        private const byte COMMAND_ID_RESET_COMPLETELY = 0x80;
        private const byte COMMAND_ID_REPLY_MCU_INFO = 0x85;
        private const byte COMMAND_ID_ACK_UPDATE = 0xA0;
        /// <summary>資料TOTALLENGTH = (x2, x3) =2字組，由x4開始計算。</summary>
        private const int COMMAND_POS_LENGTH_1 = 2;
        /// <summary>
        /// Second length byte, paired with the one at index 2.
        /// </summary>
        private const int COMMAND_POS_LENGTH_2 = 3;
        /// <summary>
        /// The command id comes right after the length bytes, so the length counts the id byte plus
        /// all parameter bytes.
        /// </summary>
        private const int COMMAND_POS_COMMAND_ID = 4;
        /// <summary>
        /// Parameters start directly after the command id, at index 5.
        /// </summary>
        private const int COMMAND_POS_PARAMETER = 5;

        #region Setup panel.
        /// <summary>设定选单按钮</summary>
        private Button[] b_Setup = new Button[MAX_SETUP_PANEL];
        /// <summary>设定选单面板</summary>
        private Panel[] p_S = new Panel[MAX_SETUP_PANEL];
        /// <summary>项目分类面板</summary>
        private Panel[] p_I = new Panel[MAX_ITEM_PANEL];
        /// <summary>提示栏面板</summary>
        private Panel[] p_IMSG = new Panel[MAX_ITEMMSG_PANEL];
        /// <summary>提示栏二要素合一</summary>
        private PictureBox p_IMSG_0a = new PictureBox();
        /// <summary>提示栏二要素合一</summary>
        private PictureBox p_IMSG_1a = new PictureBox();
        /// <summary>提示栏二要素合一</summary>
        private PictureBox p_IMSG_1b = new PictureBox();
        /// <summary>提示栏二要素合一</summary>
        private PictureBox p_IMSG_2a = new PictureBox();
        /// <summary>提示栏二要素合一</summary>
        private PictureBox p_IMSG_2b = new PictureBox();
        /// <summary>进阶页：版面设置：项目选择区：浅色框框</summary>
        private System.Drawing.Color CL_ActiveFore = System.Drawing.Color.White;
        /// <summary>进阶页：版面设置：项目选择区：浅色框框</summary>
        private System.Drawing.Color CL_ActiveBack = System.Drawing.Color.FromArgb(0x80, 0x80, 0xff);
        /// <summary>进阶页：版面设置：项目选择区：白色框框</summary>
        private System.Drawing.Color CL_NormalFore = System.Drawing.Color.Black;
        /// <summary>进阶页：版面设置：项目选择区：白色框框</summary>
        private System.Drawing.Color CL_NormalBack = System.Drawing.Color.FromArgb(0xf0, 0xf0, 0xf0);
        /// <summary>进阶页：版面设置：项目选择区：浅色框框</summary>
        private System.Drawing.Color CL_NeedMCUOnLineGray = System.Drawing.Color.FromArgb(0xa0, 0xa0, 0xa0);
        /// <summary>如果为 false，则 FormClosing 事件将被禁止。 （不允许使用者按ALT + F4等方式关闭窗体。</summary>
        private bool bFormCloseDisable = true;
        #region -- SETUP 10-MAIN-BASIC --
        /// <summary>设置条的结构-基本</summary>
        private struct_SetupItemUI[] sSetupBasic = new struct_SetupItemUI[MAX_BASIC_LABEL_ITEM];
        /// <summary>
        /// Item UI tables for the Advance and Others pages, sized by the constants above.
        /// </summary>
        private struct_SetupItemUI[] sSetupAdvance = new struct_SetupItemUI[MAX_ADVANCE_LABEL_ITEM];
        private struct_SetupItemUI[] sSetupOthers = new struct_SetupItemUI[MAX_OTHERS_LABEL_ITEM];
        /// <summary>
        /// Horizontal and vertical calibration button rows, MAX_PHC buttons each.
        /// </summary>
        private Button[] b_PHC_H = new System.Windows.Forms.Button[MAX_PHC];
        private Button[] b_PHC_V = new System.Windows.Forms.Button[MAX_PHC];
        private Button b_PRCALI = new Button();
        private Label l_CALI1 = new Label();
        private Label l_CALI2 = new Label();
        private Label l_CALI3 = new Label();
        private ListBox lb_Fonts = new ListBox();
        private RadioButton[] rb_Fonts = new RadioButton[2];
        private CheckBox[] cb_Fonts = new CheckBox[3];
        private Label l_Fonts = new Label();
        private Button b_Horizontal_Plus = new Button();
        private Button b_Vertical_Plus = new Button();
        private Button b_Horizontal_Minus = new Button();
        private Button b_Vertical_Minus = new Button();
        private Label l_Calibration_Title_MTMS = new Label();
        private Label l_Horizontal_Title = new Label();
        private Label l_Vertical_Title = new Label();
        private Label l_Horizontal = new Label();
        private Label l_Vertical = new Label();
        private Label l_Horizontal_MEMO = new Label();
        private Label l_Vertical_MEMO = new Label();
        private Label l_InfoLine1 = new Label();
        private Label l_InfoLine2 = new Label();
        private Button b_HalfCut_Plus = new Button();
        private Button b_HalfCut_Minus = new Button();
        private Label l_HalfCut_Title_MTMS = new Label();
        private Label l_HalfCut_Title = new Label();
        private Label l_HalfCut = new Label();
        private Button b_FullCut_Plus = new Button();
        private Button b_FullCut_Minus = new Button();
        private Label l_FullCut_Title_MTMS = new Label();
        private Label l_FullCut_Title = new Label();
        private Label l_FullCut = new Label();
        private Button b_RestoreSetUp_SW = new Button();
        private Button b_RestoreSetUp_FW = new Button();
        #endregion

        #region -- 打印机管理软体 --

        /// <summary>
        /// One label per tube printer information entry, n_TubePrinterInfo (8) in all.
        /// </summary>
        private Label[] l_TubePrinterInfo = new Label[n_TubePrinterInfo];

        /// <summary>印管机换名</summary>
        private RadioButton[] rb_TP_Alias = new RadioButton[2];
        /// <summary>印管机换名</summary>
        private TextBox t_TP_Alias = new TextBox();
        #endregion

        #region -- COMMON PARAMETER 12-附加 --
        /// <summary>条目名称标签数组，最大条目数。</summary>
        private Label[] l_lbl_item = new Label[MAX_LABEL_ITEM];
        /// <summary>条目值标签数组，最大条目数。</summary>
        private Label[] l_lbl_val = new Label[MAX_LABEL_ITEM];
        /// <summary>潜在选择项目名的标签数组，最大选择项目数。－</summary>
        private Label[] l_lbl_selectitem = new Label[MAX_SELECT_ITEM];
        #endregion
        #endregion

        /// <summary>
        /// Line selection buttons; Load limits how many are used through iMax_LineBTN.
        /// </summary>
        private Button[] b_L = new Button[MAX_LineBTN];

        private bool b_FontsSetupUpdateEnable;
        /// <summary>
        /// Print type and MS copied from frm_Main.stSet when the Advance page opens; together they
        /// pick the calibration entry Common.MCU.Cali[MT][MS].
        /// </summary>
        private ushort MT;
        private ushort MS;
        private int iLineSelectedIndex;
        /// <summary>
        /// Number of line buttons in use, derived in Load from the segment's line count and capped
        /// at MAX_LineBTN.
        /// </summary>
        private int iMax_LineBTN;
        private bool b_L_Click_Disable;

        /// <summary>水平偏移量的左边界坐标</summary>
        private int[] iselectitem_H_Offset = new int[] { 0, 60, 120 };
        /// <summary>粷正正中心坐标水平左边界</summary>
        private int iH_Offset_Left;
        /// <summary>粷正正中心坐标水平右边界</summary>
        private int iH_Offset_Right = 40;
        /// <summary>三点剪各按键间隔像素</summary>
        private int iH_Pitch = 60;
        /// <summary>
        /// Fonts that Load applies to the segment-length controls; they need to be set before Load
        /// reaches those lines.
        /// </summary>
        private Font fFontSuperSmall;
        private Font fFontSmall;
        private Font fFontNormal;
        private Font fFontLarge;
        /// <summary>宏控制用控件修改标志</summary>
        private bool bt_SegLength_LeaveNeedUpdate;
        /// <summary>宏控制用控件修改标志</summary>
        private bool bt_SegLength_Min_LeaveNeedUpdate;

        /// <summary>FW文件串流</summary>
        private FileStream FWStream;
        /// <summary>FW記憶體閱讀器</summary>
        private BinaryReader FWBReader;
        /// <summary>记忆体读取区间计数器 </summary>
        private int iReadResult_Ctr;
        /// <summary>硬体参数共16笔清单</summary>
        private T_MachineParameters[] MachineParameter = new T_MachineParameters[16];

        /// <summary>
        /// Receive state for the serial link used by the command frames.
        /// </summary>
        private T_SerialRxControlBlock SerialRxCB;
        /// <summary>命令使用的序列端口物件</summary>
        private SerialPort mySerialPort = new SerialPort();
        /// <summary>資料格式</summary>
        private T_DataFormat[] DataFormat = new T_DataFormat[4];
        /// <summary>下载资料阵列</summary>
        private byte[] downloadData = new byte[256];
        /// <summary>下载控制区块</summary>
        private T_DownloadControlBlock DownloadCB = new T_DownloadControlBlock();
        /// <summary>在韌體模式中下載已完成為true</summary>
        private bool UpdateSuccessful;
        /// <summary>0:bFW, 1: bBMP</summary>
        private int iUpdateType_FW_BMP;
        /// <summary>韌體整個檔名</summary>
        private string sFirmwareFullName = "";
        /// <summary>
        /// Filled by Common.Get_Read_Device_Configuration in Load, but only while the MCU is
        /// online.
        /// </summary>
        private Device_Configuration stDevConfig = new Device_Configuration();

        private int totalDataLength;
        /// <summary>檔案大小，單位Byte</summary>
        private int fileLength;

        private int packetSize; // 檔案區段大小，單位Byte

        private int totalPacket; // 檔案分割後的區段總數
        /// <summary>A boot command.</summary>
        private byte[] UPDATE_REQUEST = new byte[2];

        /// <summary>
        /// Two-byte buffers, one per boot step, alongside UPDATE_REQUEST.
        /// </summary>
        private byte[] CHECK_STORAGE = new byte[2];

        private byte[] SEND_FILE_INFO = new byte[2];

        private byte[] SEND_FILE_PACKET = new byte[2];

        private byte[] CHECK_CORRECT = new byte[2];

        private byte[] WRITE_FLASH = new byte[2];
        /// <summary>Boot命令的下载起始时间。</summary>
        private DateTime dtStartDownload;

        /// <summary>
        /// Its text is set from the language table as the last step of Load.
        /// </summary>
        private Label l_UnderConstruction;

        /// <summary>
        ///   This is a separate command line argument.
        /// </summary>
        private string sRunArg;

        private System.Windows.Forms.Timer timer_T10mSecond;

        private int iMAXFontHeightSelectedIndex;

        private bool flagIsSending = false;
        private bool flagManualStop = false;

        /// <summary>
        /// Firmware update controls; Load calls InitializeComponent_Firmware after
        /// SetupDataBinding.
        /// </summary>
        private Button button_Active;
        private Button button_SelectFile;
        private ProgressBar progressBar_Download;
        private Label l_FirmwareFileName;
        private Label l_FirmwareUpdateStatus;
        private Label l_FirmwareDontPowerOffMessage;

        private IContainer components;
        /// <summary>
        /// Segment-length controls; Load sets their texts, fonts and colours.
        /// </summary>
        private Button b_SegLengthAuto;
        private TextBox t_SegLength;
        private TextBox t_SegLength_Min;
        private Label l_SegLength;
        private Label l_SegLength_Min;
        private Label l_SegLengthmm;
        private Label l_SegLengthmm_Min;
        private Label l_SegLengthRange;
        /// <summary>
        /// Background picture, loaded in Load from the image folder with a transparent back colour.
        /// </summary>
        private PictureBox pic_Back;
        private Label l_Range;
        private Button b_Range;
        private Label l_Line;

        /// <summary>
        /// Runs only the designer initialisation; all runtime controls and data are built in
        /// frm_Setup_Load.
        /// </summary>
        public frm_Setup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the form at load time, in this order: segment backup, menu buttons and panels,
        /// line count, item tables, device read, bindings, layout, then the first page. The panels
        /// stay suspended until the end so that each one lays out only once.
        /// </summary>
        private void frm_Setup_Load(object sender, EventArgs e)
        {
            // The window title shows the printer serial number.
            this.Text = "Setup: " + Common.MCU.sPrinterSN;

            // 备份当前段落设定
            frm_Main.stSegSetupBackup = frm_Main.stSeg[frm_Main.iCurrentSegPtr];
            // Gives the backup a new Line array of the same length, filled entry by entry by the
            // loop below, in place of the array reference taken by the assignment above.
            frm_Main.stSegSetupBackup.Line = new struct_SegLine[frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line.Length];
            for (int i = 0; i < frm_Main.stSegSetupBackup.Line.Length; i++)
            {
                frm_Main.stSegSetupBackup.Line[i] = frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[i];
            }

            this.BackColor = Color.FromArgb(232, 232, 232);

            for (int m = 0; m < MAX_SETUP_PANEL; m++)
            {
                // Copies m into a variable scoped to each pass. The lambda captures index, and
                // capturing m would make every button pass the loop's final value (3) instead of
                // its own page number.
                int index = m;
                b_Setup[m] = new Button();
                this.Controls.Add(b_Setup[m]);
                b_Setup[m].Click += (sender1, ex) => b_Setup_Click(index);

                p_S[m] = new Panel();
                // Layout is suspended while children are added; the loops near the end of Load
                // resume it.
                p_S[m].SuspendLayout();
                this.Controls.Add(p_S[m]);
            }
            b_Setup[0].Text = MyExtensions.Lang("btn_Basic");
            b_Setup[1].Text = MyExtensions.Lang("btn_Advance");
            b_Setup[2].Text = MyExtensions.Lang("btn_Others");

            for (int s = 0; s < MAX_ITEM_PANEL; s++)
            {
                p_I[s] = new Panel();
                p_I[s].SuspendLayout();
                this.Controls.Add(p_I[s]);
            }

            // Derives the line button count. For example, 9 lines gives 7 (the cap), 3 gives 4
            // (one extra button when there is more than one line), 1 gives 1 and 0 gives 0.
            iMax_LineBTN = frm_Main.stSeg[frm_Main.iCurrentSegPtr].iCalc_nLine;
            if (iMax_LineBTN >= MAX_LineBTN)
                iMax_LineBTN = MAX_LineBTN;
            else if (iMax_LineBTN > 1)
                iMax_LineBTN++;

            // A zero line count only shows a message; Load carries on afterwards.
            if (iMax_LineBTN == 0)
                MessageBox.Show("行數不應為0");

            pic_Back.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040.png");
            pic_Back.BackColor = Color.Transparent;

            // Each page needs its item table before b_Setup_Click reads stS[index].stIT.
            stS[0].stIT = new struct_SetupItemUI[MAX_BASIC_LABEL_ITEM];
            stS[1].stIT = new struct_SetupItemUI[MAX_ADVANCE_LABEL_ITEM];
            stS[2].stIT = new struct_SetupItemUI[MAX_OTHERS_LABEL_ITEM];

            CreateBtnAndLabel();

            // When the MCU is online and the configuration read fails, the form closes and Load
            // returns before any binding or layout. When the MCU is offline the read is skipped
            // entirely.
            if (Common.MCU.bMCUOnline && !Common.Get_Read_Device_Configuration(ref stDevConfig))
            {
                Close();
                return;
            }

            SetupDataBinding();
            InitializeComponent_Firmware();

            l_Range.Text = MyExtensions.Lang("Set_Length_Seg");
            b_Range.Text = MyExtensions.Lang("Set_Length_Range");

            // Runs the resize handler once so the controls get their positions before they are
            // shown.
            frm_Setup_Resize(sender, e);

            // Looks up the item at the current page's selected index in the Basic table; if it is
            // a SELECT item, it highlights that row and its chosen option.
            if (sSetupBasic[stS[iSetupPage].iSelectIndex].iType == SetupItem.SELECT)
            {
                SetLabelActive(stS[iSetupPage].iSelectIndex);
                SetLabelSelectItemActive(sSetupBasic[stS[iSetupPage].iSelectIndex].iSelectedIndex);
            }

            l_SegLength.Text = MyExtensions.Lang("Set_Length");
            l_SegLength.ForeColor = frm_Main.cForceColor;
            l_SegLength.BackColor = Color.Transparent;
            t_SegLength.ForeColor = Color.White;
            t_SegLength.BackColor = frm_Main.cForceColor;

            l_SegLength_Min.Text = MyExtensions.Lang("Set_Length_Min");
            t_SegLength_Min.ForeColor = Color.White;
            t_SegLength_Min.BackColor = frm_Main.cForceColor;

            b_SegLengthAuto.Font = fFontLarge;
            b_SegLengthAuto.Text = MyExtensions.Lang("Set_Length_Auto");

            l_SegLengthmm.Font = fFontNormal;
            l_SegLengthmm.Text = "mm";
            l_SegLengthmm_Min.Font = fFontNormal;
            l_SegLengthmm_Min.Text = "mm";

            l_SegLengthRange.Font = fFontNormal;
            // The range text comes from the language table under its own key.
            l_SegLengthRange.Text = MyExtensions.Lang("Set_Length_Range_5-300");

            // Resumes layout for the message, setup and item panels. ResumeLayout(false) skips the
            // immediate pass, and PerformLayout then runs a single pass.
            for (int x = 0; x < MAX_ITEMMSG_PANEL; x++)
            {
                p_IMSG[x].ResumeLayout(false);
                p_IMSG[x].PerformLayout();
            }
            for (int y = 0; y < MAX_SETUP_PANEL; y++)
            {
                p_S[y].ResumeLayout(false);
                p_S[y].PerformLayout();
            }
            for (int z = 0; z < MAX_ITEM_PANEL; z++)
            {
                p_I[z].ResumeLayout(false);
                p_I[z].PerformLayout();
            }

            // An active automatic firmware update opens the Others page with item 1 selected;
            // otherwise the Basic page opens.
            if (frm_Main.stAutoUpdateFirmware.bActive)
            {
                iSetupPage = 2;
                stS[iSetupPage].iSelectIndex = 1;
            }
            else
            {
                iSetupPage = 0;
            }
            // Fills the shared labels for the chosen page.
            b_Setup_Click(iSetupPage);

            l_UnderConstruction.Text = MyExtensions.Lang("lbl_UnderConstruction");
        }

        /// <summary>
        /// Shows page index (0 Basic, 1 Advance, 2 Others) by refilling the shared labels from
        /// stS[index], then selecting that page's current item. The Advance and Others pages add
        /// values read from the MCU state.
        /// </summary>
        private void b_Setup_Click(int index)
        {
            iSetupPage = index;

            // Walks all 11 rows. Rows inside the page's table are filled, reset to inactive and
            // shown, and the rest are hidden. For example, the Others table of 4 shows rows 0 to 3
            // and hides rows 4 to 10.
            for (int e = 0; e < MAX_LABEL_ITEM; e++)
            {
                if (e < stS[index].stIT.Length)
                {
                    l_lbl_item[e].Text = stS[index].stIT[e].sName;
                    // The row label's Name holds the item's bNeedMCUOnLine flag as the text "True"
                    // or "False", which the colour test below reads back.
                    l_lbl_item[e].Name = stS[index].stIT[e].bNeedMCUOnLine.ToString();
                    l_lbl_val[e].Text = stS[index].stIT[e].sVal;
                    l_lbl_item[e].Visible = true;
                    l_lbl_val[e].Visible = true;
                    SetLabelDeActive(e);

                    // A row is drawn in black when the MCU is online or the item does not need it;
                    // otherwise it is greyed.
                    if (Common.MCU.bMCUOnline || l_lbl_item[e].Name == "False")
                    {
                        l_lbl_item[e].ForeColor = Color.Black;
                        l_lbl_val[e].ForeColor = Color.Black;
                    }
                    else
                    {
                        l_lbl_item[e].ForeColor = CL_NeedMCUOnLineGray;
                        l_lbl_val[e].ForeColor = CL_NeedMCUOnLineGray;
                    }
                }
                else
                {
                    l_lbl_item[e].Visible = false;
                    l_lbl_val[e].Visible = false;
                }
            }

            // Fills the 10 option labels from the selected item's options and blanks any past the
            // last one. With 3 options, labels 0 to 2 get text and 3 to 9 become empty.
            string[] sItems = stS[index].stIT[stS[iSetupPage].iSelectIndex].sItems;
            for (int i = 0; i < MAX_SELECT_ITEM; i++)
            {
                l_lbl_selectitem[i].Text = i <= sItems.GetUpperBound(0) ? sItems[i] : "";
            }

            // Selects the current item through the same handler as a user click.
            l_lbl_item_Click(stS[iSetupPage].iSelectIndex);

            // On the Advance page with the MCU online, reads the adjustment data for the current
            // print type and MS, then replaces row 0's value with "(horizontal, vertical)" built
            // from the signed calibration bytes.
            if (iSetupPage == 1 && Common.MCU.bMCUOnline)
            {
                MT = frm_Main.stSet.iPrintType;
                MS = frm_Main.stSet.MS;
                Common.Get_Read_Adjustment_Data(MT, MS, Common.MCU.Cali[MT][MS]);
                l_lbl_val[0].Text = "(" + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bHorizontal)
                    + ", " + Common.ConvertSignedBytetoString(Common.MCU.Cali[MT][MS].bVertical) + ")";
            }

            // On the Others page, an unset sTPSNPR defaults to the serial number. Row 3 then shows
            // sTPSNPR when the first alias option is checked, or otherwise the printer name
            // without its first character.
            if (iSetupPage == 2 && Common.MCU.sPrinterName != null)
            {
                if (Common.MCU.sTPSNPR == null)
                    Common.MCU.sTPSNPR = Common.MCU.sPrinterSN;

                if (rb_TP_Alias[0].Checked)
                {
                    l_lbl_val[3].Text = Common.MCU.sTPSNPR;
                    return;
                }
                l_lbl_val[3].Text = Common.MCU.sPrinterName.Substring(1);
            }
        }
    }
}
