using System;
using System.Net.Sockets;
using System.IO.Ports;
using System.Windows;
using System.Windows.Forms;
using System.Threading;
using Microsoft.Win32;
using BriroNix;

namespace BriroNix
{
    public partial class frm_Print
    {
        /// <summary>
        /// Most controls start hidden; timer1 ticks every 1000 ms but starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pic_Back = new System.Windows.Forms.PictureBox();
            this.t_InputNum = new System.Windows.Forms.TextBox();
            this.btn_Print = new System.Windows.Forms.Button();
            this.t_TimeOut = new System.Windows.Forms.TextBox();
            this.LB1 = new System.Windows.Forms.Label();
            this.com_ComPortName = new System.Windows.Forms.ComboBox();
            this.l_Timer = new System.Windows.Forms.Label();
            this.l_TPHTemperature = new System.Windows.Forms.Label();
            this.cb_Space = new System.Windows.Forms.CheckBox();
            this.cb_Log = new System.Windows.Forms.CheckBox();
            this.t_CD = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.l_MTMS = new System.Windows.Forms.Label();
            this.l_Printer_Error_Status = new System.Windows.Forms.Label();
            this.l_Progress = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.cb_Multiple = new System.Windows.Forms.CheckBox();
            this.btn_PreView = new System.Windows.Forms.Button();
            this.l_Motor2 = new System.Windows.Forms.Label();
            this.l_Motor1 = new System.Windows.Forms.Label();
            this.coMotoSpeed2 = new System.Windows.Forms.ComboBox();
            this.coMotoSpeed1 = new System.Windows.Forms.ComboBox();
            this.l_HCStep = new System.Windows.Forms.Label();
            this.l_FCStep = new System.Windows.Forms.Label();
            this.t_HCStep = new System.Windows.Forms.TextBox();
            this.t_FCStep = new System.Windows.Forms.TextBox();
            this.b_SetCutterDepth = new System.Windows.Forms.Button();
            this.t_MotoSpeed2 = new System.Windows.Forms.TextBox();
            this.t_MotoSpeed1 = new System.Windows.Forms.TextBox();
            this.l_MotorTips = new System.Windows.Forms.Label();
            this.l_MotorTips2 = new System.Windows.Forms.Label();
            this.l_pps1 = new System.Windows.Forms.Label();
            this.l_pps2 = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.cb_NoFCBetweenSet = new System.Windows.Forms.CheckBox();
            this.p_Darkness_Test = new System.Windows.Forms.Panel();
            this.t_DarkTest_M3 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_M3 = new System.Windows.Forms.CheckBox();
            this.t_DarkTest_M2 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_M2 = new System.Windows.Forms.CheckBox();
            this.t_DarkTest_M1 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_M1 = new System.Windows.Forms.CheckBox();
            this.t_DarkTest_P1 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_P1 = new System.Windows.Forms.CheckBox();
            this.t_DarkTest_P2 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_P2 = new System.Windows.Forms.CheckBox();
            this.t_DarkTest_P3 = new System.Windows.Forms.TextBox();
            this.cb_DarkTest_P3 = new System.Windows.Forms.CheckBox();
            this.ra_DarkTestOn = new System.Windows.Forms.RadioButton();
            this.ra_DarkTestOff = new System.Windows.Forms.RadioButton();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Back)).BeginInit();
            this.panel1.SuspendLayout();
            this.p_Darkness_Test.SuspendLayout();
            this.SuspendLayout();
            // 
            // pic_Back
            // 
            this.pic_Back.Location = new System.Drawing.Point(2, -1);
            this.pic_Back.Margin = new System.Windows.Forms.Padding(2);
            this.pic_Back.Name = "pic_Back";
            this.pic_Back.Size = new System.Drawing.Size(46, 35);
            this.pic_Back.TabIndex = 5;
            this.pic_Back.TabStop = false;
            this.pic_Back.Visible = false;
            this.pic_Back.Click += new System.EventHandler(this.pic_Back_Click);
            // 
            // t_InputNum
            // 
            this.t_InputNum.Location = new System.Drawing.Point(2, 32);
            this.t_InputNum.Name = "t_InputNum";
            this.t_InputNum.Size = new System.Drawing.Size(35, 22);
            this.t_InputNum.TabIndex = 2;
            this.t_InputNum.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_InputNum.Visible = false;
            this.t_InputNum.TextChanged += new System.EventHandler(this.t_InputNum_TextChanged);
            this.t_InputNum.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.t_InputNum_KeyPress);
            this.t_InputNum.Leave += new System.EventHandler(this.t_InputNum_Leave);
            // 
            // btn_Print
            // 
            this.btn_Print.Location = new System.Drawing.Point(554, 241);
            this.btn_Print.Margin = new System.Windows.Forms.Padding(2);
            this.btn_Print.Name = "btn_Print";
            this.btn_Print.Size = new System.Drawing.Size(61, 17);
            this.btn_Print.TabIndex = 8;
            this.btn_Print.Text = "btn_Print";
            this.btn_Print.UseVisualStyleBackColor = true;
            this.btn_Print.Click += new System.EventHandler(this.btn_Print_Click);
            // 
            // t_TimeOut
            // 
            this.t_TimeOut.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.t_TimeOut.Location = new System.Drawing.Point(419, 9);
            this.t_TimeOut.Name = "t_TimeOut";
            this.t_TimeOut.Size = new System.Drawing.Size(42, 27);
            this.t_TimeOut.TabIndex = 24;
            this.t_TimeOut.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_TimeOut.Visible = false;
            // 
            // LB1
            // 
            this.LB1.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.LB1.Location = new System.Drawing.Point(311, 12);
            this.LB1.Name = "LB1";
            this.LB1.Size = new System.Drawing.Size(102, 21);
            this.LB1.TabIndex = 23;
            this.LB1.Text = "TimeOut(Sec):";
            this.LB1.Visible = false;
            // 
            // com_ComPortName
            // 
            this.com_ComPortName.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.com_ComPortName.FormattingEnabled = true;
            this.com_ComPortName.Location = new System.Drawing.Point(255, 6);
            this.com_ComPortName.Name = "com_ComPortName";
            this.com_ComPortName.Size = new System.Drawing.Size(77, 24);
            this.com_ComPortName.TabIndex = 21;
            this.com_ComPortName.Visible = false;
            // 
            // l_Timer
            // 
            this.l_Timer.AutoSize = true;
            this.l_Timer.Location = new System.Drawing.Point(491, 11);
            this.l_Timer.Name = "l_Timer";
            this.l_Timer.Size = new System.Drawing.Size(42, 12);
            this.l_Timer.TabIndex = 25;
            this.l_Timer.Text = "l_Timer";
            this.l_Timer.Visible = false;
            // 
            // l_TPHTemperature
            // 
            this.l_TPHTemperature.BackColor = System.Drawing.Color.Transparent;
            this.l_TPHTemperature.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.l_TPHTemperature.Location = new System.Drawing.Point(189, 9);
            this.l_TPHTemperature.Name = "l_TPHTemperature";
            this.l_TPHTemperature.Size = new System.Drawing.Size(212, 21);
            this.l_TPHTemperature.TabIndex = 26;
            this.l_TPHTemperature.Text = "印字頭溫度";
            this.l_TPHTemperature.Visible = false;
            // 
            // cb_Space
            // 
            this.cb_Space.AutoSize = true;
            this.cb_Space.Location = new System.Drawing.Point(554, 11);
            this.cb_Space.Name = "cb_Space";
            this.cb_Space.Size = new System.Drawing.Size(201, 16);
            this.cb_Space.TabIndex = 28;
            this.cb_Space.Text = "指定切刀印字頭距離375即37.5mm";
            this.cb_Space.UseVisualStyleBackColor = true;
            this.cb_Space.Visible = false;
            this.cb_Space.CheckedChanged += new System.EventHandler(this.cb_Space_CheckedChanged);
            // 
            // cb_Log
            // 
            this.cb_Log.AutoSize = true;
            this.cb_Log.Location = new System.Drawing.Point(554, 53);
            this.cb_Log.Name = "cb_Log";
            this.cb_Log.Size = new System.Drawing.Size(103, 16);
            this.cb_Log.TabIndex = 30;
            this.cb_Log.Text = "產生列印Log檔";
            this.cb_Log.UseVisualStyleBackColor = true;
            this.cb_Log.Visible = false;
            // 
            // t_CD
            // 
            this.t_CD.Location = new System.Drawing.Point(761, 5);
            this.t_CD.Name = "t_CD";
            this.t_CD.Size = new System.Drawing.Size(45, 22);
            this.t_CD.TabIndex = 31;
            this.t_CD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_CD.Visible = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.l_MTMS);
            this.panel1.Controls.Add(this.l_Printer_Error_Status);
            this.panel1.Controls.Add(this.l_Progress);
            this.panel1.Controls.Add(this.progressBar1);
            this.panel1.Location = new System.Drawing.Point(93, 132);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(440, 293);
            this.panel1.TabIndex = 32;
            this.panel1.Visible = false;
            // 
            // l_MTMS
            // 
            this.l_MTMS.AutoSize = true;
            this.l_MTMS.Location = new System.Drawing.Point(67, 19);
            this.l_MTMS.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_MTMS.Name = "l_MTMS";
            this.l_MTMS.Size = new System.Drawing.Size(47, 12);
            this.l_MTMS.TabIndex = 5;
            this.l_MTMS.Text = "l_MTMS";
            // 
            // l_Printer_Error_Status
            // 
            this.l_Printer_Error_Status.Location = new System.Drawing.Point(12, 235);
            this.l_Printer_Error_Status.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Printer_Error_Status.Name = "l_Printer_Error_Status";
            this.l_Printer_Error_Status.Size = new System.Drawing.Size(417, 39);
            this.l_Printer_Error_Status.TabIndex = 4;
            this.l_Printer_Error_Status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.l_Printer_Error_Status.Visible = false;
            // 
            // l_Progress
            // 
            this.l_Progress.AutoSize = true;
            this.l_Progress.Location = new System.Drawing.Point(12, 109);
            this.l_Progress.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Progress.Name = "l_Progress";
            this.l_Progress.Size = new System.Drawing.Size(53, 12);
            this.l_Progress.TabIndex = 3;
            this.l_Progress.Text = "l_Progress";
            this.l_Progress.Visible = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(70, 109);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(304, 19);
            this.progressBar1.TabIndex = 0;
            this.progressBar1.Visible = false;
            // 
            // cb_Multiple
            // 
            this.cb_Multiple.AutoSize = true;
            this.cb_Multiple.Checked = true;
            this.cb_Multiple.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cb_Multiple.Location = new System.Drawing.Point(554, 75);
            this.cb_Multiple.Name = "cb_Multiple";
            this.cb_Multiple.Size = new System.Drawing.Size(134, 16);
            this.cb_Multiple.TabIndex = 34;
            this.cb_Multiple.Text = "重複數量由MCU執行";
            this.cb_Multiple.UseVisualStyleBackColor = true;
            this.cb_Multiple.Visible = false;
            // 
            // btn_PreView
            // 
            this.btn_PreView.Location = new System.Drawing.Point(554, 217);
            this.btn_PreView.Margin = new System.Windows.Forms.Padding(2);
            this.btn_PreView.Name = "btn_PreView";
            this.btn_PreView.Size = new System.Drawing.Size(61, 17);
            this.btn_PreView.TabIndex = 35;
            this.btn_PreView.Text = "btn_PreView";
            this.btn_PreView.UseVisualStyleBackColor = true;
            this.btn_PreView.Click += new System.EventHandler(this.btn_PreView_Click);
            // 
            // l_Motor2
            // 
            this.l_Motor2.AutoSize = true;
            this.l_Motor2.Location = new System.Drawing.Point(49, 80);
            this.l_Motor2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Motor2.Name = "l_Motor2";
            this.l_Motor2.Size = new System.Drawing.Size(53, 12);
            this.l_Motor2.TabIndex = 110;
            this.l_Motor2.Text = "切刀馬達";
            this.l_Motor2.Visible = false;
            // 
            // l_Motor1
            // 
            this.l_Motor1.AutoSize = true;
            this.l_Motor1.Location = new System.Drawing.Point(48, 56);
            this.l_Motor1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Motor1.Name = "l_Motor1";
            this.l_Motor1.Size = new System.Drawing.Size(53, 12);
            this.l_Motor1.TabIndex = 109;
            this.l_Motor1.Text = "送料馬達";
            this.l_Motor1.Visible = false;
            // 
            // coMotoSpeed2
            // 
            this.coMotoSpeed2.FormattingEnabled = true;
            this.coMotoSpeed2.Location = new System.Drawing.Point(554, 118);
            this.coMotoSpeed2.Margin = new System.Windows.Forms.Padding(2);
            this.coMotoSpeed2.Name = "coMotoSpeed2";
            this.coMotoSpeed2.Size = new System.Drawing.Size(78, 20);
            this.coMotoSpeed2.TabIndex = 108;
            this.coMotoSpeed2.Visible = false;
            // 
            // coMotoSpeed1
            // 
            this.coMotoSpeed1.FormattingEnabled = true;
            this.coMotoSpeed1.Location = new System.Drawing.Point(554, 96);
            this.coMotoSpeed1.Margin = new System.Windows.Forms.Padding(2);
            this.coMotoSpeed1.Name = "coMotoSpeed1";
            this.coMotoSpeed1.Size = new System.Drawing.Size(78, 20);
            this.coMotoSpeed1.TabIndex = 107;
            this.coMotoSpeed1.Visible = false;
            // 
            // l_HCStep
            // 
            this.l_HCStep.AutoSize = true;
            this.l_HCStep.Location = new System.Drawing.Point(51, 9);
            this.l_HCStep.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_HCStep.Name = "l_HCStep";
            this.l_HCStep.Size = new System.Drawing.Size(56, 12);
            this.l_HCStep.TabIndex = 113;
            this.l_HCStep.Text = "半切步數:";
            this.l_HCStep.Visible = false;
            // 
            // l_FCStep
            // 
            this.l_FCStep.AutoSize = true;
            this.l_FCStep.Location = new System.Drawing.Point(51, 29);
            this.l_FCStep.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_FCStep.Name = "l_FCStep";
            this.l_FCStep.Size = new System.Drawing.Size(56, 12);
            this.l_FCStep.TabIndex = 114;
            this.l_FCStep.Text = "全切步數:";
            this.l_FCStep.Visible = false;
            // 
            // t_HCStep
            // 
            this.t_HCStep.Location = new System.Drawing.Point(105, 6);
            this.t_HCStep.Margin = new System.Windows.Forms.Padding(2);
            this.t_HCStep.Name = "t_HCStep";
            this.t_HCStep.Size = new System.Drawing.Size(35, 22);
            this.t_HCStep.TabIndex = 115;
            this.t_HCStep.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_HCStep.Visible = false;
            this.t_HCStep.TextChanged += new System.EventHandler(this.t_HCStep_TextChanged);
            // 
            // t_FCStep
            // 
            this.t_FCStep.Location = new System.Drawing.Point(105, 27);
            this.t_FCStep.Margin = new System.Windows.Forms.Padding(2);
            this.t_FCStep.Name = "t_FCStep";
            this.t_FCStep.Size = new System.Drawing.Size(35, 22);
            this.t_FCStep.TabIndex = 116;
            this.t_FCStep.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_FCStep.Visible = false;
            this.t_FCStep.TextChanged += new System.EventHandler(this.t_FCStep_TextChanged);
            // 
            // b_SetCutterDepth
            // 
            this.b_SetCutterDepth.Location = new System.Drawing.Point(192, 69);
            this.b_SetCutterDepth.Margin = new System.Windows.Forms.Padding(2);
            this.b_SetCutterDepth.Name = "b_SetCutterDepth";
            this.b_SetCutterDepth.Size = new System.Drawing.Size(39, 22);
            this.b_SetCutterDepth.TabIndex = 117;
            this.b_SetCutterDepth.Text = "設定";
            this.b_SetCutterDepth.UseVisualStyleBackColor = true;
            this.b_SetCutterDepth.Visible = false;
            this.b_SetCutterDepth.Click += new System.EventHandler(this.b_SetCutterDepth_Click);
            // 
            // t_MotoSpeed2
            // 
            this.t_MotoSpeed2.Location = new System.Drawing.Point(106, 73);
            this.t_MotoSpeed2.Margin = new System.Windows.Forms.Padding(2);
            this.t_MotoSpeed2.Name = "t_MotoSpeed2";
            this.t_MotoSpeed2.Size = new System.Drawing.Size(34, 22);
            this.t_MotoSpeed2.TabIndex = 120;
            this.t_MotoSpeed2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_MotoSpeed2.Visible = false;
            this.t_MotoSpeed2.TextChanged += new System.EventHandler(this.t_MotoSpeed2_TextChanged);
            // 
            // t_MotoSpeed1
            // 
            this.t_MotoSpeed1.Location = new System.Drawing.Point(106, 51);
            this.t_MotoSpeed1.Margin = new System.Windows.Forms.Padding(2);
            this.t_MotoSpeed1.Name = "t_MotoSpeed1";
            this.t_MotoSpeed1.Size = new System.Drawing.Size(34, 22);
            this.t_MotoSpeed1.TabIndex = 119;
            this.t_MotoSpeed1.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.t_MotoSpeed1.Visible = false;
            this.t_MotoSpeed1.TextChanged += new System.EventHandler(this.t_MotoSpeed1_TextChanged);
            // 
            // l_MotorTips
            // 
            this.l_MotorTips.AutoSize = true;
            this.l_MotorTips.Location = new System.Drawing.Point(48, 96);
            this.l_MotorTips.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_MotorTips.Name = "l_MotorTips";
            this.l_MotorTips.Size = new System.Drawing.Size(166, 12);
            this.l_MotorTips.TabIndex = 121;
            this.l_MotorTips.Text = "(馬達pulse 時間(us), 4pulse=1步)";
            this.l_MotorTips.Visible = false;
            // 
            // l_MotorTips2
            // 
            this.l_MotorTips2.AutoSize = true;
            this.l_MotorTips2.Location = new System.Drawing.Point(48, 108);
            this.l_MotorTips2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_MotorTips2.Name = "l_MotorTips2";
            this.l_MotorTips2.Size = new System.Drawing.Size(145, 12);
            this.l_MotorTips2.TabIndex = 122;
            this.l_MotorTips2.Text = "(400[625pps]~1000[250pps])";
            this.l_MotorTips2.Visible = false;
            // 
            // l_pps1
            // 
            this.l_pps1.AutoSize = true;
            this.l_pps1.Location = new System.Drawing.Point(144, 55);
            this.l_pps1.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_pps1.Name = "l_pps1";
            this.l_pps1.Size = new System.Drawing.Size(21, 12);
            this.l_pps1.TabIndex = 123;
            this.l_pps1.Text = "pps";
            this.l_pps1.Visible = false;
            // 
            // l_pps2
            // 
            this.l_pps2.AutoSize = true;
            this.l_pps2.Location = new System.Drawing.Point(144, 76);
            this.l_pps2.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_pps2.Name = "l_pps2";
            this.l_pps2.Size = new System.Drawing.Size(21, 12);
            this.l_pps2.TabIndex = 124;
            this.l_pps2.Text = "pps";
            this.l_pps2.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // cb_NoFCBetweenSet
            // 
            this.cb_NoFCBetweenSet.AutoSize = true;
            this.cb_NoFCBetweenSet.Location = new System.Drawing.Point(192, 38);
            this.cb_NoFCBetweenSet.Name = "cb_NoFCBetweenSet";
            this.cb_NoFCBetweenSet.Size = new System.Drawing.Size(103, 16);
            this.cb_NoFCBetweenSet.TabIndex = 125;
            this.cb_NoFCBetweenSet.Text = "產生列印Log檔";
            this.cb_NoFCBetweenSet.UseVisualStyleBackColor = true;
            // 
            // p_Darkness_Test
            // 
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_M3);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_M3);
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_M2);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_M2);
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_M1);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_M1);
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_P1);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_P1);
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_P2);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_P2);
            this.p_Darkness_Test.Controls.Add(this.t_DarkTest_P3);
            this.p_Darkness_Test.Controls.Add(this.cb_DarkTest_P3);
            this.p_Darkness_Test.Controls.Add(this.ra_DarkTestOn);
            this.p_Darkness_Test.Controls.Add(this.ra_DarkTestOff);
            this.p_Darkness_Test.Location = new System.Drawing.Point(644, 9);
            this.p_Darkness_Test.Name = "p_Darkness_Test";
            this.p_Darkness_Test.Size = new System.Drawing.Size(291, 228);
            this.p_Darkness_Test.TabIndex = 126;
            this.p_Darkness_Test.Visible = false;
            // 
            // t_DarkTest_M3
            // 
            this.t_DarkTest_M3.Location = new System.Drawing.Point(138, 201);
            this.t_DarkTest_M3.Name = "t_DarkTest_M3";
            this.t_DarkTest_M3.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_M3.TabIndex = 13;
            this.t_DarkTest_M3.Text = "-";
            this.t_DarkTest_M3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_M3.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_M3
            // 
            this.cb_DarkTest_M3.AutoSize = true;
            this.cb_DarkTest_M3.Location = new System.Drawing.Point(35, 204);
            this.cb_DarkTest_M3.Name = "cb_DarkTest_M3";
            this.cb_DarkTest_M3.Size = new System.Drawing.Size(105, 16);
            this.cb_DarkTest_M3.TabIndex = 12;
            this.cb_DarkTest_M3.Text = "cb_DarkTest_M3";
            this.cb_DarkTest_M3.UseVisualStyleBackColor = true;
            this.cb_DarkTest_M3.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // t_DarkTest_M2
            // 
            this.t_DarkTest_M2.Location = new System.Drawing.Point(138, 173);
            this.t_DarkTest_M2.Name = "t_DarkTest_M2";
            this.t_DarkTest_M2.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_M2.TabIndex = 11;
            this.t_DarkTest_M2.Text = "-";
            this.t_DarkTest_M2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_M2.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_M2
            // 
            this.cb_DarkTest_M2.AutoSize = true;
            this.cb_DarkTest_M2.Location = new System.Drawing.Point(35, 176);
            this.cb_DarkTest_M2.Name = "cb_DarkTest_M2";
            this.cb_DarkTest_M2.Size = new System.Drawing.Size(105, 16);
            this.cb_DarkTest_M2.TabIndex = 10;
            this.cb_DarkTest_M2.Text = "cb_DarkTest_M2";
            this.cb_DarkTest_M2.UseVisualStyleBackColor = true;
            this.cb_DarkTest_M2.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // t_DarkTest_M1
            // 
            this.t_DarkTest_M1.Location = new System.Drawing.Point(138, 145);
            this.t_DarkTest_M1.Name = "t_DarkTest_M1";
            this.t_DarkTest_M1.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_M1.TabIndex = 9;
            this.t_DarkTest_M1.Text = "-";
            this.t_DarkTest_M1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_M1.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_M1
            // 
            this.cb_DarkTest_M1.AutoSize = true;
            this.cb_DarkTest_M1.Location = new System.Drawing.Point(35, 148);
            this.cb_DarkTest_M1.Name = "cb_DarkTest_M1";
            this.cb_DarkTest_M1.Size = new System.Drawing.Size(105, 16);
            this.cb_DarkTest_M1.TabIndex = 8;
            this.cb_DarkTest_M1.Text = "cb_DarkTest_M1";
            this.cb_DarkTest_M1.UseVisualStyleBackColor = true;
            this.cb_DarkTest_M1.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // t_DarkTest_P1
            // 
            this.t_DarkTest_P1.Location = new System.Drawing.Point(138, 117);
            this.t_DarkTest_P1.Name = "t_DarkTest_P1";
            this.t_DarkTest_P1.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_P1.TabIndex = 7;
            this.t_DarkTest_P1.Text = "-";
            this.t_DarkTest_P1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_P1.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_P1
            // 
            this.cb_DarkTest_P1.AutoSize = true;
            this.cb_DarkTest_P1.Location = new System.Drawing.Point(35, 120);
            this.cb_DarkTest_P1.Name = "cb_DarkTest_P1";
            this.cb_DarkTest_P1.Size = new System.Drawing.Size(101, 16);
            this.cb_DarkTest_P1.TabIndex = 6;
            this.cb_DarkTest_P1.Text = "cb_DarkTest_P1";
            this.cb_DarkTest_P1.UseVisualStyleBackColor = true;
            this.cb_DarkTest_P1.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // t_DarkTest_P2
            // 
            this.t_DarkTest_P2.Location = new System.Drawing.Point(137, 90);
            this.t_DarkTest_P2.Name = "t_DarkTest_P2";
            this.t_DarkTest_P2.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_P2.TabIndex = 5;
            this.t_DarkTest_P2.Text = "-";
            this.t_DarkTest_P2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_P2.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_P2
            // 
            this.cb_DarkTest_P2.AutoSize = true;
            this.cb_DarkTest_P2.Location = new System.Drawing.Point(34, 93);
            this.cb_DarkTest_P2.Name = "cb_DarkTest_P2";
            this.cb_DarkTest_P2.Size = new System.Drawing.Size(101, 16);
            this.cb_DarkTest_P2.TabIndex = 4;
            this.cb_DarkTest_P2.Text = "cb_DarkTest_P2";
            this.cb_DarkTest_P2.UseVisualStyleBackColor = true;
            this.cb_DarkTest_P2.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // t_DarkTest_P3
            // 
            this.t_DarkTest_P3.Location = new System.Drawing.Point(137, 63);
            this.t_DarkTest_P3.Name = "t_DarkTest_P3";
            this.t_DarkTest_P3.Size = new System.Drawing.Size(36, 22);
            this.t_DarkTest_P3.TabIndex = 3;
            this.t_DarkTest_P3.Text = "-";
            this.t_DarkTest_P3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.t_DarkTest_P3.TextChanged += new System.EventHandler(this.t_DarkTest_TextChanged);
            // 
            // cb_DarkTest_P3
            // 
            this.cb_DarkTest_P3.AutoSize = true;
            this.cb_DarkTest_P3.Location = new System.Drawing.Point(34, 66);
            this.cb_DarkTest_P3.Name = "cb_DarkTest_P3";
            this.cb_DarkTest_P3.Size = new System.Drawing.Size(101, 16);
            this.cb_DarkTest_P3.TabIndex = 2;
            this.cb_DarkTest_P3.Text = "cb_DarkTest_P3";
            this.cb_DarkTest_P3.UseVisualStyleBackColor = true;
            this.cb_DarkTest_P3.CheckedChanged += new System.EventHandler(this.cb_DarkTest_CheckedChanged);
            // 
            // ra_DarkTestOn
            // 
            this.ra_DarkTestOn.AutoSize = true;
            this.ra_DarkTestOn.Location = new System.Drawing.Point(9, 37);
            this.ra_DarkTestOn.Name = "ra_DarkTestOn";
            this.ra_DarkTestOn.Size = new System.Drawing.Size(94, 16);
            this.ra_DarkTestOn.TabIndex = 1;
            this.ra_DarkTestOn.Text = "ra_DarkTestOn";
            this.ra_DarkTestOn.UseVisualStyleBackColor = true;
            this.ra_DarkTestOn.CheckedChanged += new System.EventHandler(this.ra_DarkTestOn_CheckedChanged);
            // 
            // ra_DarkTestOff
            // 
            this.ra_DarkTestOff.AutoSize = true;
            this.ra_DarkTestOff.Checked = true;
            this.ra_DarkTestOff.Location = new System.Drawing.Point(9, 15);
            this.ra_DarkTestOff.Name = "ra_DarkTestOff";
            this.ra_DarkTestOff.Size = new System.Drawing.Size(96, 16);
            this.ra_DarkTestOff.TabIndex = 0;
            this.ra_DarkTestOff.TabStop = true;
            this.ra_DarkTestOff.Text = "ra_DarkTestOff";
            this.ra_DarkTestOff.UseVisualStyleBackColor = true;
            this.ra_DarkTestOff.CheckedChanged += new System.EventHandler(this.ra_DarkTestOff_CheckedChanged);
            // 
            // frm_Print
            // 
            this.AcceptButton = this.btn_Print;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(861, 430);
            this.Controls.Add(this.p_Darkness_Test);
            this.Controls.Add(this.cb_NoFCBetweenSet);
            this.Controls.Add(this.l_pps2);
            this.Controls.Add(this.l_pps1);
            this.Controls.Add(this.l_MotorTips2);
            this.Controls.Add(this.l_MotorTips);
            this.Controls.Add(this.t_MotoSpeed2);
            this.Controls.Add(this.t_MotoSpeed1);
            this.Controls.Add(this.b_SetCutterDepth);
            this.Controls.Add(this.t_FCStep);
            this.Controls.Add(this.t_HCStep);
            this.Controls.Add(this.t_InputNum);
            this.Controls.Add(this.l_FCStep);
            this.Controls.Add(this.l_HCStep);
            this.Controls.Add(this.l_Motor2);
            this.Controls.Add(this.l_Motor1);
            this.Controls.Add(this.coMotoSpeed2);
            this.Controls.Add(this.coMotoSpeed1);
            this.Controls.Add(this.btn_PreView);
            this.Controls.Add(this.cb_Multiple);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.t_CD);
            this.Controls.Add(this.cb_Log);
            this.Controls.Add(this.cb_Space);
            this.Controls.Add(this.l_TPHTemperature);
            this.Controls.Add(this.l_Timer);
            this.Controls.Add(this.t_TimeOut);
            this.Controls.Add(this.LB1);
            this.Controls.Add(this.com_ComPortName);
            this.Controls.Add(this.btn_Print);
            this.Controls.Add(this.pic_Back);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Print";
            this.Text = "frm_Print";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_Print_FormClosing);
            this.Load += new System.EventHandler(this.frm_Print_Load);
            this.Click += new System.EventHandler(this.frm_Print_Click);
            this.Resize += new System.EventHandler(this.frm_Print_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pic_Back)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.p_Darkness_Test.ResumeLayout(false);
            this.p_Darkness_Test.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
