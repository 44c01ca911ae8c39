/*
 * Sets up and runs the print setup form. On load it builds progress, pause/stop and TX/RX controls
 * at runtime, reads cutter depth and calibration data from the controller when a COM port is set,
 * and prepares the darkness test panel. Seven pairs of runtime labels show a start segment, stop
 * segment, set count, length adjustment, ribbon level and two computed lengths. Clicking one of
 * the first four opens the shared t_InputNum editor over it. Each edit is filtered per key and per
 * text change, committed by t_InputNum_SetVal after a range check, and then
 * Calc_Set_Range_TTL_Length_and_Show recomputes the segment count and lengths from frm_Main.stSeg.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Linq;

namespace BriroNix
{
    public partial class frm_Print : Form
    {
        /// <summary>
        /// Number of label/value pairs built by CreateBtnAndLabel; must match the seven entries of
        /// slbl_item, which is indexed by the same loop.
        /// </summary>
        const int MAX_LABEL_ITEM = 7;

        const int MAX_SEG_LENGTH = 21;

        /// <summary>
        /// Runtime-created controls held in static fields, so they reference the controls of
        /// whichever instance ran frm_Print_Load last.
        /// </summary>
        public static Label l_Progress2;
        public static ProgressBar progressBar2;

        public static TextBox t_TxRx;
        public static Button btn_Stop;
        public static Button btn_Pause;

        /// <summary>
        /// Segment count for all sets: iPR_OneSet_Seg times the set count in value label 2.
        /// </summary>
        private uint iPR_TTL_Seg;
        /// <summary>
        /// Segment count for one set: the sum, over the selected range, of each segment's
        /// iMultiple, further multiplied by iCalc_ContMul when iContType is non-zero.
        /// </summary>
        public static ushort iPR_OneSet_Seg;
        private int iTimer1Ctr = 0;

        public static ushort iPTSG; //v0.17.0
        public static uint iPTLN;   //v0.17.0
        public static string sPR_PRSLFileName;

        public static bool bMCUReportPrintErrorStop_and_Contflag; //v2.2.8.3

        public static ushort iMCUReplySegCtrFinish, iMCUPRSegCtrFinish, iSetPRing;
        public static Double dCalc_TTL_PRLength_mmd10_Acc, dCalc_TTL_PRLength_mmd10_Acc_Comp;
        public static uint lCalc_TTL_PRLength_px_Acc_Comp_Priv, lCalc_TTL_PRLength_px_Acc_Comp;

        private struct_Seg ForceBreakSeg = new struct_Seg();

        public static int iYBias_Offset;    //v2.2.7.4
        /// <summary>
        /// Length of one set in tenths of a millimetre, summed from each selected segment's
        /// lCalc_TTL_PRLength_mmd10.
        /// </summary>
        private uint lSegLength_OneSet;

        private int iComp_mm;
        private byte bDarkness_Backup;
        /// <summary>
        /// Last text accepted by t_InputNum_TextChanged; restored when a new text breaks its length
        /// or minus-sign rule.
        /// </summary>
        private string s_InputNumPrev;

        private static uint lDEBUG_RESN, lDEBUG_LENU_TTL, lDEBUG_LENU_TTL_M, lDEBUG_LENU_Diff; //v2.3.1.5

        /// <summary>
        /// Caption labels and value labels share an index; value labels 0 to 3 are editable, and 4
        /// to 6 are display-only.
        /// </summary>
        private Label[] l_lbl_item = new Label[MAX_LABEL_ITEM];
        private Label[] l_lbl_val = new Label[MAX_LABEL_ITEM];

        private string[] slbl_item = new string[] {
            ExtensionMethods.MyExtensions.Lang("PR_StartSeg"),
            ExtensionMethods.MyExtensions.Lang("PR_StopSeg"),
            ExtensionMethods.MyExtensions.Lang("PR_#Set(1-99)"),
            ExtensionMethods.MyExtensions.Lang("PR_LengthAdjust"),
            ExtensionMethods.MyExtensions.Lang("PR_InkRibbonRemaining"),
            ExtensionMethods.MyExtensions.Lang("PR_OneSetLength"),
            ExtensionMethods.MyExtensions.Lang("PR_AllPRLength")
        };

        /// <summary>
        /// Index of the value label being edited; -1 means no edit is open, and t_InputNum_SetVal
        /// then does nothing.
        /// </summary>
        private int iEditItem = -1;

        public static bool bPrinting_Pause = false;
        public static bool bPrinting_ForceStop = false;
        public static int iPrintingStateB2ctrOnOff = 0;

        private System.ComponentModel.IContainer components;
        private PictureBox pic_Back;
        private TextBox t_InputNum;
        private Button btn_Print;
        private TextBox t_TimeOut;
        private Label LB1;
        private ComboBox com_ComPortName;
        private Label l_Timer;
        private Label l_TPHTemperature;
        private CheckBox cb_Space;
        private CheckBox cb_Log;
        private TextBox t_CD;
        private Panel panel1;
        private ProgressBar progressBar1;
        private CheckBox cb_Multiple;
        private Button btn_PreView;
        private Label l_Progress;
        private Label l_Motor2;
        private Label l_Motor1;
        private ComboBox coMotoSpeed2;
        private ComboBox coMotoSpeed1;
        private Label l_HCStep;
        private Label l_FCStep;
        private TextBox t_HCStep;
        private TextBox t_FCStep;
        private Button b_SetCutterDepth;
        private TextBox t_MotoSpeed2;
        private TextBox t_MotoSpeed1;
        private Label l_MotorTips;
        private Label l_MotorTips2;
        private Label l_pps1;
        private Label l_pps2;
        private System.Windows.Forms.Timer timer1;
        private Label l_Printer_Error_Status;
        private Label l_MTMS;
        private CheckBox cb_NoFCBetweenSet;
        private Panel p_Darkness_Test;
        private TextBox t_DarkTest_M3;
        private CheckBox cb_DarkTest_M3;
        private TextBox t_DarkTest_M2;
        private CheckBox cb_DarkTest_M2;
        private TextBox t_DarkTest_M1;
        private CheckBox cb_DarkTest_M1;
        private TextBox t_DarkTest_P1;
        private CheckBox cb_DarkTest_P1;
        private TextBox t_DarkTest_P2;
        private CheckBox cb_DarkTest_P2;
        private TextBox t_DarkTest_P3;
        private CheckBox cb_DarkTest_P3;
        private RadioButton ra_DarkTestOn;
        private RadioButton ra_DarkTestOff;

        /// <summary>
        /// Routes all six darkness test text boxes to one LostFocus handler, which uses the
        /// sender's Name to tell them apart.
        /// </summary>
        public frm_Print() //v0.15.0
        {
            InitializeComponent();

            t_DarkTest_P1.LostFocus += t_DarkTest_LostFocus;
            t_DarkTest_P2.LostFocus += t_DarkTest_LostFocus;
            t_DarkTest_P3.LostFocus += t_DarkTest_LostFocus;
            t_DarkTest_M1.LostFocus += t_DarkTest_LostFocus;
            t_DarkTest_M2.LostFocus += t_DarkTest_LostFocus;
            t_DarkTest_M3.LostFocus += t_DarkTest_LostFocus;
        }

        private void frm_Print_Load(object sender, EventArgs e)
        {
            Text = "Print: " + Common.MCU.sPrinterSN; 

            //v2.2.8.5  ++
            if (System.IO.File.Exists(sPR_PRSLFileName) && Common.SQL.bConn_OK)
            {
                Thread t = new Thread(Common.SQLPRSLLOG);
                t.Start();
            }
            //v2.2.8.5  --

            if (Common.PCID.bZenvorixGroup)       //v2.2.3.9
            {           
                l_TPHTemperature.Visible = true;
                timer1.Enabled = false;

                if (frm_Main.TubePrinter_Exist_List.Length == 1)
                {
                    timer1.Enabled = true;
                }
                iTimer1Ctr = 0;
            }

            #region t_TxRx
            // The TX/RX log box is created in code and shown only when b_Show_t_TxRx is set; the
            // preview button gets the opposite visibility, so only one of the two appears.
            t_TxRx = new TextBox();
            t_TxRx.Font = new System.Drawing.Font("細明體", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            t_TxRx.Location = new System.Drawing.Point(550, 0);   //v2.2.8.8  ++
            t_TxRx.Multiline = true;
            t_TxRx.Name = "t_Recv";
            t_TxRx.ReadOnly = true;
            t_TxRx.ScrollBars = ScrollBars.Vertical;
            t_TxRx.Size = new System.Drawing.Size(460, 420);  //v2.2.8.8  ++
            t_TxRx.TabIndex = 111;
            t_TxRx.WordWrap = false;
            t_TxRx.BringToFront(); //v1.0.0
            Controls.Add(t_TxRx);
            t_TxRx.Visible = b_Show_t_TxRx;
            btn_PreView.Visible = !b_Show_t_TxRx; //v1.2.6.0
            #endregion

            #region l_Progress2
            l_Progress2 = new Label();
            panel1.Controls.Add(l_Progress2);
            l_Progress2.AutoSize = true;
            l_Progress2.Location = new System.Drawing.Point(10, 75); //v1.1.8.8  ++
            l_Progress2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            l_Progress2.Name = "l_Progress";
            l_Progress2.Size = new System.Drawing.Size(420, 32);   //v1.1.8.8  ++
            l_Progress2.AutoSize = false;
            l_Progress2.TextAlign = ContentAlignment.MiddleCenter;
            l_Progress2.Font = new Font("微軟正黑體", 18, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            l_Progress2.TabIndex = 3;
            l_Progress2.Text = "重複:";
            #endregion

            #region progressBar2
            // Position and width are taken as 10% and 80% of panel1's current width, so the bar is
            // centred in the panel as it is sized at load.
            progressBar2 = new ProgressBar();
            panel1.Controls.Add(progressBar2);
            progressBar2.Location = new System.Drawing.Point(panel1.Size.Width * 10 / 100, 120);   //v1.1.8.8  ++
            progressBar2.Margin = new System.Windows.Forms.Padding(4);
            progressBar2.Name = "progressBar2";
            progressBar2.Size = new System.Drawing.Size(panel1.Size.Width * 80 / 100, 30);   //v1.1.8.8  ++
            progressBar2.TabIndex = 0;
            #endregion

            #region btn
            btn_Stop = new Button();
            btn_Pause = new Button();

            btn_Pause.Location = new Point(43, 235);      //v2.2.4.5  ++
            btn_Pause.Name = "btn_Pause";
            btn_Pause.Size = new Size(166, 35);
            btn_Pause.TabIndex = 1;
            btn_Pause.Text = ExtensionMethods.MyExtensions.Lang("btn_Pause");
            btn_Pause.UseVisualStyleBackColor = true;
            btn_Pause.Click += new System.EventHandler(btn_Pause_Click);
            panel1.Controls.Add(btn_Pause);         //v2.2.4.5

            //v2.2.2.0++
            btn_Stop.Location = new Point(231, 235);      //v2.2.4.5  ++
            btn_Stop.Margin = new Padding(4);
            btn_Stop.Name = "btn_Stop";
            btn_Stop.Size = new Size(166, 34);
            btn_Stop.TabIndex = 2;
            btn_Stop.Text = ExtensionMethods.MyExtensions.Lang("btn_Stop");
            btn_Stop.UseVisualStyleBackColor = true;
            // Stop starts hidden; only Pause is visible at first.
            btn_Stop.Visible = false;    //v2.2.4.5    ++
            btn_Stop.Click += new System.EventHandler(btn_Stop_Click);
            panel1.Controls.Add(btn_Stop);
            //v2.2.2.0--

            btn_Pause.Font = l_Progress2.Font;  //v2.2.4.5
            btn_Stop.Font = l_Progress2.Font;  //v2.2.4.5
            #endregion

            //新增錯誤訊息****************************************************
            l_Printer_Error_Status.Location = new Point(12, 170);
            l_Printer_Error_Status.Font = new Font("微軟正黑體", 16, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            l_Printer_Error_Status.BackColor = Color.Orange;
            //********************************************************************************

            l_MTMS.Location = new Point(45, 22);
            l_MTMS.Size = new Size(350, 40);
            l_MTMS.TextAlign = ContentAlignment.MiddleCenter;
            l_MTMS.AutoSize = false;
            l_MTMS.BackColor = Color.LightGreen;
            l_MTMS.Font = new Font("微軟正黑體", 25, FontStyle.Regular, GraphicsUnit.Point, ((byte)(136)));
            // Shows the current print type name followed by the size name; both arrays are indexed
            // by frm_Main.stSet.
            l_MTMS.Text = frm_Main.stPrintType.sItemName[(int)frm_Main.stSet.iPrintType] + " " + frm_Main.stPrintSize[(int)frm_Main.stSet.iPrintType].sItemName[(int)frm_Main.stSet.MS];

            Common.GetCOMPortName(com_ComPortName);
            t_TimeOut.Text = t_TimeOutText;

            AcceptButton = btn_Print;
            BackgroundImage = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "01.png");
            BackgroundImageLayout = ImageLayout.Stretch;

            pic_Back.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040.png");
            pic_Back.BackColor = Color.Transparent;

            t_InputNum.ForeColor = Color.White;
            t_InputNum.BackColor = frm_Main.cForceColor;

            CreateBtnAndLabel();
            frm_Print_Resize(sender, e);

            #region Cutter Position 將其傳輸到主介面v1.2.4.7
            // With no COM port name, spacing and log options are disabled and logging is forced
            // on; otherwise logging starts off and the controller is queried.
            if (Common.MCU.sComPortName == "")
            {
                cb_Space.Enabled = false;
                cb_Log.Enabled = false;
                cb_Log.Checked = true;
            }
            else
            {
                cb_Log.Enabled = true;          //v1.2.7.8
                cb_Log.Checked = false;         //v1.2.7.8

                if (Common.MCU.bMCUOnline)
                {
                    // If the cutter depth read fails while the controller is online, the form
                    // closes and returns at once, so no later setup step runs.
                    if (!Common.Get_Read_Cutter_Depth(Common.MCU))
                    {
                        this.Close();
                        return;
                    }
                }

                // Loads adjustment data into the calibration entry selected by the current print
                // type and size.
                Common.Get_Read_Adjustment_Data(
                    frm_Main.stSet.iPrintType,
                    frm_Main.stSet.MS,
                    Common.MCU.Cali[(int)frm_Main.stSet.iPrintType][(int)frm_Main.stSet.MS]
                );
            }

            //v2.2.8.4  ++
            cb_Space.Text = "指定切刀印字頭距離" + ", MCU預設值是:" + Common.MCU.iCD.ToString() + " (375即37.5mm)";
            t_CD.Text = Common.MCU.iCD.ToString();
            t_CD.Enabled = false;
            // Places the read-only cutter distance box just to the right of the cb_Space check
            // box.
            t_CD.Location = new Point(cb_Space.Left + cb_Space.Width, cb_Space.Height - 8);
            //v2.2.8.4  --

            #endregion Cutter Position 將其傳輸到主介面v1.2.4.7

            #region 切段文字
            ForceBreakSeg.sText = "";
            ForceBreakSeg.sTextAttrib = "";
            ForceBreakSeg.iSegLength = 20;
            ForceBreakSeg.Line = new struct_SegLine[1];
            ForceBreakSeg.Line[0].sFontName = null;
            #endregion

            //v2.3.1.5  ++
            btn_PreView.Text = ExtensionMethods.MyExtensions.Lang("btn_PR_Preview");
            btn_Print.Text = ExtensionMethods.MyExtensions.Lang("btn_PR_Print");
            //v2.3.1.5  --

            Check_Ribbon(false);

            // 溫度計顯示v1.2.3.7
            dTPHTemperature = Common.GetTPHTemperature();
            if(l_TPHTemperature.Visible)
            {
                l_TPHTemperature.Text = dTPHTemperature.ToString("N1") + "℃";
                // Lets the label repaint at once while the load handler keeps running.
                Application.DoEvents();
            }

            // The density setting in frm_Main.stSet is reset to 0 each time this form loads.
            frm_Main.stSet.iDensity = 0;
            
            #region v2.3.3.19
            cb_NoFCBetweenSet.Text = ExtensionMethods.MyExtensions.Lang("cb_NoFCBetweenSet");
            // Looks for a fixed marker text in any segment; the first match hides
            // cb_NoFCBetweenSet and ends the search.
            for (int i = 0; i < frm_Main.stSeg.Length; i++)
            {
                if (frm_Main.stSeg[i].sText.Contains("濃度:##/## 溫度##.#℃"))
                {
                    cb_NoFCBetweenSet.Visible = false;
                    break;
                }
            }

            // Prepares the darkness test panel: captions are localised and both the check boxes
            // and text boxes start disabled, to be enabled through ra_DarkTestOn and each check
            // box.
            if (cb_NoFCBetweenSet.Visible == false)
            {
                p_Darkness_Test.Visible = true;
                ra_DarkTestOff.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_ra_DarkTestOff");
                ra_DarkTestOn.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_ra_DarkTestOn");
                cb_DarkTest_P1.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_P1");
                cb_DarkTest_P2.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_P2");
                cb_DarkTest_P3.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_P3");
                cb_DarkTest_M1.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_M1");
                cb_DarkTest_M2.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_M2");
                cb_DarkTest_M3.Text = ExtensionMethods.MyExtensions.Lang("DarkTest_cb_DarkTest_M3");
                DarkTest_cbEnable(false);
                DarkTest_tEnable(false);
            }
            #endregion
           
        }

        #region v2.3.3.19
        /// <summary>
        /// Validates a darkness test temperature box when it loses focus. The first conversion
        /// throws on a non-number or a value outside the Int16 range, and the catch then puts back
        /// the value saved in iSetupTemp. Otherwise every pair of checked boxes is compared in
        /// array order, and the new value is stored.
        /// </summary>
        private void t_DarkTest_LostFocus(object sender, EventArgs e)
        {
            try
            {
                Convert.ToInt16(((TextBox)sender).Text);
                // Both arrays run in the order P3, P2, P1, M1, M2, M3, which is also the index
                // order of iSetupTemp and bSetupChecked (0 to 5).
                CheckBox[] cb = { cb_DarkTest_P3, cb_DarkTest_P2, cb_DarkTest_P1, cb_DarkTest_M1, cb_DarkTest_M2, cb_DarkTest_M3 };
                TextBox[] t = { t_DarkTest_P3, t_DarkTest_P2, t_DarkTest_P1, t_DarkTest_M1, t_DarkTest_M2, t_DarkTest_M3 };
                for (int i = 0; i < cb.Length - 1; i++)
                {
                    for (int j = i + 1; j < cb.Length; j++)
                    {
                        // Compares only checked pairs; the && short-circuit keeps the "-" shown in
                        // unchecked boxes from being converted. One message appears per pair whose
                        // earlier value is not below the later, e.g. P3=40 and P1=35 warns once.
                        if (cb[i].Checked && cb[j].Checked && Convert.ToInt16(t[i].Text) >= Convert.ToInt16(t[j].Text))
                            MessageBox.Show("前面的溫度不能比後面大！");
                    }
                }

                switch (((TextBox)sender).Name)
                {
                    case "t_DarkTest_P3":
                        iSetupTemp[0] = Convert.ToInt16(t_DarkTest_P3.Text);
                        break;
                    case "t_DarkTest_P2":
                        iSetupTemp[1] = Convert.ToInt16(t_DarkTest_P2.Text);
                        break;
                    case "t_DarkTest_P1":
                        iSetupTemp[2] = Convert.ToInt16(t_DarkTest_P1.Text);
                        break;
                    case "t_DarkTest_M1":
                        iSetupTemp[3] = Convert.ToInt16(t_DarkTest_M1.Text);
                        break;
                    case "t_DarkTest_M2":
                        iSetupTemp[4] = Convert.ToInt16(t_DarkTest_M2.Text);
                        break;
                    case "t_DarkTest_M3":
                        iSetupTemp[5] = Convert.ToInt16(t_DarkTest_M3.Text);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                switch (((TextBox)sender).Name)
                {
                    case "t_DarkTest_P3":
                        t_DarkTest_P3.Text = iSetupTemp[0].ToString();
                        break;
                    case "t_DarkTest_P2":
                        t_DarkTest_P2.Text = iSetupTemp[1].ToString();
                        break;
                    case "t_DarkTest_P1":
                        t_DarkTest_P1.Text = iSetupTemp[2].ToString();
                        break;
                    case "t_DarkTest_M1":
                        t_DarkTest_M1.Text = iSetupTemp[3].ToString();
                        break;
                    case "t_DarkTest_M2":
                        t_DarkTest_M2.Text = iSetupTemp[4].ToString();
                        break;
                    case "t_DarkTest_M3":
                        t_DarkTest_M3.Text = iSetupTemp[5].ToString();
                        break;
                    default:
                        break;
                }
            }
        }

        private void t_DarkTest_TextChanged(object sender, EventArgs e)
        {
            int i;
            // Warns only for an enabled box, so the "-" written into a box after it is disabled
            // shows no message.
            if (((TextBox)sender).Enabled == true && int.TryParse(((TextBox)sender).Text, out i) == false)
            {
                MessageBox.Show("請輸入數字");
            }
        }

        private void ra_DarkTestOff_CheckedChanged(object sender, EventArgs e)
        {
            if (ra_DarkTestOff.Checked)
            {
                DarkTest_cbEnable(false);
                DarkTest_tEnable(false);
            }
        }

        private void ra_DarkTestOn_CheckedChanged(object sender, EventArgs e)
        {
            // Enables only the check boxes; each text box is enabled through
            // cb_DarkTest_CheckedChanged when its own check box changes.
            if (ra_DarkTestOn.Checked)
            {
                DarkTest_cbEnable(true);
            }
        }

        /// <summary>
        /// Finds the text box paired with a check box by swapping the "cb_" prefix of its Name for
        /// "t_", e.g. cb_DarkTest_M2 becomes t_DarkTest_M2, searching child controls recursively.
        /// </summary>
        private void cb_DarkTest_CheckedChanged(object sender, EventArgs e)
        {
            TextBox tIstemp = Controls.Find(((CheckBox)sender).Name.Replace("cb_", "t_"), true).FirstOrDefault() as TextBox;
            // Enabled is set before the text is changed, so t_DarkTest_TextChanged sees the box in
            // its new state.
            tIstemp.Enabled = ((CheckBox)sender).Checked;
            if (tIstemp.Enabled)
            {
                // On check, the box shows the value last saved for that index, and the index is
                // marked as used.
                switch (((CheckBox)sender).Name)
                {
                    case "cb_DarkTest_P3":
                        t_DarkTest_P3.Text = iSetupTemp[0].ToString();
                        bSetupChecked[0] = true;
                        break;
                    case "cb_DarkTest_P2":
                        t_DarkTest_P2.Text = iSetupTemp[1].ToString();
                        bSetupChecked[1] = true;
                        break;
                    case "cb_DarkTest_P1":
                        t_DarkTest_P1.Text = iSetupTemp[2].ToString();
                        bSetupChecked[2] = true;
                        break;
                    case "cb_DarkTest_M1":
                        t_DarkTest_M1.Text = iSetupTemp[3].ToString();
                        bSetupChecked[3] = true;
                        break;
                    case "cb_DarkTest_M2":
                        t_DarkTest_M2.Text = iSetupTemp[4].ToString();
                        bSetupChecked[4] = true;
                        break;
                    case "cb_DarkTest_M3":
                        t_DarkTest_M3.Text = iSetupTemp[5].ToString();
                        bSetupChecked[5] = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // On uncheck, the typed value is saved to iSetupTemp before the text is replaced
                // with "-", so a later recheck restores it.
                switch (((CheckBox)sender).Name)
                {
                    case "cb_DarkTest_P3":
                        iSetupTemp[0] = Convert.ToInt16(t_DarkTest_P3.Text);
                        bSetupChecked[0] = false;
                        break;
                    case "cb_DarkTest_P2":
                        iSetupTemp[1] = Convert.ToInt16(t_DarkTest_P2.Text);
                        bSetupChecked[1] = false;
                        break;
                    case "cb_DarkTest_P1":
                        iSetupTemp[2] = Convert.ToInt16(t_DarkTest_P1.Text);
                        bSetupChecked[2] = false;
                        break;
                    case "cb_DarkTest_M1":
                        iSetupTemp[3] = Convert.ToInt16(t_DarkTest_M1.Text);
                        bSetupChecked[3] = false;
                        break;
                    case "cb_DarkTest_M2":
                        iSetupTemp[4] = Convert.ToInt16(t_DarkTest_M2.Text);
                        bSetupChecked[4] = false;
                        break;
                    case "cb_DarkTest_M3":
                        iSetupTemp[5] = Convert.ToInt16(t_DarkTest_M3.Text);
                        bSetupChecked[5] = false;
                        break;
                    default:
                        break;
                }
                tIstemp.Text = "-";
            }
        }

        private void DarkTest_cbEnable(bool Enable)
        {
            cb_DarkTest_P1.Enabled = Enable;
            cb_DarkTest_P2.Enabled = Enable;
            cb_DarkTest_P3.Enabled = Enable;
            cb_DarkTest_M1.Enabled = Enable;
            cb_DarkTest_M2.Enabled = Enable;
            cb_DarkTest_M3.Enabled = Enable;
        }

        private void DarkTest_tEnable(bool Enable)
        {
            t_DarkTest_P1.Enabled = Enable;
            t_DarkTest_P2.Enabled = Enable;
            t_DarkTest_P3.Enabled = Enable;
            t_DarkTest_M1.Enabled = Enable;
            t_DarkTest_M2.Enabled = Enable;
            t_DarkTest_M3.Enabled = Enable;
        }
        #endregion

        /// <summary>
        /// Saves the timeout text into t_TimeOutText, which frm_Print_Load copies back into
        /// t_TimeOut on the next load, and stops timer1.
        /// </summary>
        private void frm_Print_FormClosing(object sender, FormClosingEventArgs e)
        {
            t_TimeOutText = t_TimeOut.Text;  //v2.3.1.9

            timer1.Enabled = false;
        }

        private void CreateBtnAndLabel()
        {
            for (int i = 0; i < MAX_LABEL_ITEM; i++)    //v2.9.3.9
            {
                // A per-iteration copy of i, so each click handler keeps its own index instead of
                // sharing the loop variable.
                int idx = i;
                l_lbl_item[i] = new Label();
                l_lbl_item[i].BackColor = Color.Transparent;
                l_lbl_item[i].Margin = new System.Windows.Forms.Padding(0);
                l_lbl_item[i].TextAlign = ContentAlignment.MiddleLeft;
                l_lbl_item[i].Text = slbl_item[i];
                Controls.Add(l_lbl_item[i]);
                // Clicking either the caption or the value label of a pair opens the same editor
                // for that index.
                l_lbl_item[i].Click += (sender1, ex) => l_lbl_item_Click(idx);

                l_lbl_val[i] = new Label();
                l_lbl_val[i].BackColor = Color.Transparent;
                l_lbl_val[i].Margin = new System.Windows.Forms.Padding(0);
                l_lbl_val[i].TextAlign = ContentAlignment.MiddleRight;
                Controls.Add(l_lbl_val[i]);
                l_lbl_val[i].Click += (sender1, ex) => l_lbl_item_Click(idx);
            }

            // Defaults: start segment 1, stop at the last segment from frm_Main.iGetTrimSeg, one
            // set, 0mm adjustment, unknown ribbon level; labels 5 and 6 are filled by the call
            // below.
            l_lbl_val[0].Text = "1";
            l_lbl_val[1].Text = frm_Main.iGetTrimSeg().ToString();
            l_lbl_val[2].Text = "1";
            l_lbl_val[3].Text = "0mm";
            l_lbl_val[4].Text = "--%";

            Calc_Set_Range_TTL_Length_and_Show();
        }

        /// <summary>
        /// Recomputes one-set and total segment counts and lengths from the start, stop and set
        /// count shown in value labels 0, 1 and 2, and writes the lengths into labels 5 and 6.
        /// </summary>
        private void Calc_Set_Range_TTL_Length_and_Show()
        {
            iPR_OneSet_Seg = 0;
            lSegLength_OneSet = 0;

            // The labels are 1-based and the bounds inclusive: start 2 and stop 4 sum
            // frm_Main.stSeg[1] to stSeg[3].
            for (int i = Convert.ToUInt16(l_lbl_val[0].Text) - 1; i <= Convert.ToUInt16(l_lbl_val[1].Text)- 1; i++)
            {
                lSegLength_OneSet += frm_Main.stSeg[i].lCalc_TTL_PRLength_mmd10;

                //bug fix for SCR0062 2.3.1.5 ++
                ushort Multiple_Calc = frm_Main.stSeg[i].iMultiple;
                // With iMultiple 2 and iCalc_ContMul 3 on a segment whose iContType is non-zero,
                // that segment adds 6 instead of 2.
                if(frm_Main.stSeg[i].iContType != 0)
                {
                    Multiple_Calc *= frm_Main.stSeg[i].iCalc_ContMul;
                }
                iPR_OneSet_Seg += Multiple_Calc; 
            }

            //v2.3.0.9 both increase range
            if (lSegLength_OneSet < 1000000)
                l_lbl_val[5].Text = ((float)lSegLength_OneSet / 10f).ToString("N0") + "mm";
            else
                l_lbl_val[5].Text = ((float)lSegLength_OneSet / 10000f).ToString("N0") + "m";
            
            iPR_TTL_Seg = Convert.ToUInt32(iPR_OneSet_Seg * Convert.ToUInt32(l_lbl_val[2].Text));
            // The total-length label uses the same mm/m threshold, applied to one-set length times
            // the set count.
            if(lSegLength_OneSet * Convert.ToUInt32(l_lbl_val[2].Text) < 1000000)
                l_lbl_val[6].Text = ((float)(lSegLength_OneSet * Convert.ToUInt32(l_lbl_val[2].Text)) / 10f).ToString("N0") + "mm";
            else
                l_lbl_val[6].Text = ((float)(lSegLength_OneSet * Convert.ToUInt32(l_lbl_val[2].Text)) / 10000f).ToString("N0") + "m";
        }

        /// <summary>
        /// Commits any open edit before moving the editor; only indices 0 to 3 open it, so clicks
        /// on labels 4 to 6 only commit.
        /// </summary>
        private void l_lbl_item_Click(int index)
        {
            if (t_InputNum.Visible) //如果正在編輯，就設定數值 for SQL bug 003
            {
                t_InputNum_SetVal();
            }

            if (index >= 0 && index <= 3)
            {
                iEditItem = index;
                t_InputNum.Visible = true;
                // Each row is 120 units below the one before, passed to Point_Calc as base
                // coordinates.
                t_InputNum.Location = Point_Calc(390, 60 + (120 * index));
                t_InputNum.Size = Size_Calc(210, 100);
                t_InputNum.Text = l_lbl_val[index].Text.ToString();
                t_InputNum.Focus();
                t_InputNum.SelectAll();
            }
        }

        private void t_InputNum_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The length adjustment (item 3) also accepts '-' (code 45); all items accept digits
            // and backspace (code 8), and other keys are dropped.
            if (iEditItem == 3)
            {
                if (((e.KeyChar < '0') || (e.KeyChar > '9')) &&
                        (e.KeyChar != 8) &&
                        (e.KeyChar != 45))
                {
                    e.Handled = true;
                }
            }
            else
            {
                if (((e.KeyChar < '0') || (e.KeyChar > '9')) &&
                        (e.KeyChar != 8))
                {
                    e.Handled = true;
                }
            }
        }

        private void t_InputNum_Leave(object sender, EventArgs e)
        {
            t_InputNum_SetVal();

            // Only start, stop and set count affect the totals, so the length adjustment does not
            // trigger a recalculation.
            if (iEditItem == 0 || iEditItem == 1 || iEditItem == 2)
                Calc_Set_Range_TTL_Length_and_Show();
        }

        private void frm_Print_Click(object sender, EventArgs e)
        {
            t_InputNum_SetVal();
        }

        /// <summary>
        /// Converts the editor text to a number, checks it against the range for the edited item
        /// and writes it into the value label. An out-of-range value shows a message and returns
        /// with the editor still open and the label unchanged.
        /// </summary>
        private void t_InputNum_SetVal()
        {
            int iMin = 0, iMax = 0, iVal = 0;

            if (iEditItem >= 0)
            {
                try
                {
                    // Removing every "m" turns "-5mm" into "-5"; text that cannot be converted
                    // leaves iVal at 0, which then goes through the same range check.
                    iVal = Convert.ToInt16(t_InputNum.Text.Replace("m", ""));
                }
                catch (Exception)
                {
                }

                switch (iEditItem)
                {
                    // Start may run from 1 to the current stop; stop from the current start to the
                    // last segment; sets from 1 to 99; adjustment from -30 to 30. E.g. with stop
                    // 5, a start of 7 is refused.
                    case 0:
                        iMin = 1;
                        iMax = Convert.ToInt16(l_lbl_val[1].Text);
                        break;
                    case 1:
                        iMin = Convert.ToInt16(l_lbl_val[0].Text);
                        iMax = frm_Main.iGetTrimSeg();
                        break;
                    case 2:
                        iMin = 1;
                        iMax = 99;  //原為 frm_Main.iGetTrimSeg() 改為99 v0.17.0
                        break;
                    case 3:
                        iMin = -30;
                        iMax = 30;
                        break;
                    default:
                        break;
                }

                if (iVal < iMin || iVal > iMax)
                {
                    MessageBox.Show("請輸入介於 " + iMin + " 和 " + iMax + " 的值");
                    return;
                }

                l_lbl_val[iEditItem].Text = iVal.ToString();
                // Only the length adjustment is stored with a unit suffix; t_InputNum_SetVal
                // removes it again when the value is edited.
                if (iEditItem == 3)
                    l_lbl_val[iEditItem].Text += "mm";

                t_InputNum.Visible = false;
            }
        }

        private void t_InputNum_TextChanged(object sender, EventArgs e)
        {
            // Any text longer than four characters reverts to the last accepted text.
            if (t_InputNum.Text.Length > 4)   // -9999+終止符
            {
                t_InputNum.Text = s_InputNumPrev;
                return;
            }

            if (t_InputNum.Text.Length > 1)
            {
                // A '-' found at index 1 or later is refused, so "-12" is kept and "1-2" reverts.
                if (t_InputNum.Text.IndexOf("-", 1) != -1)    //root 防止"-"只能出現在第一個字
                {
                    t_InputNum.Text = s_InputNumPrev;
                    return;
                }
                else
                {
                    s_InputNumPrev = t_InputNum.Text;
                }
            }
            else
            {
                s_InputNumPrev = t_InputNum.Text;    //for length == 0
            }
        }

        /// <summary>
        /// Clicking the back image closes the form, which also runs frm_Print_FormClosing.
        /// </summary>
        private void pic_Back_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
