/*
 * A WinForms test panel that sends single MCU protocol commands over the shared serial port in
 * Common.MCU.COMport and shows both the raw bytes and a decoded reply. Each button handler builds
 * a small payload byte array from form controls and passes it with a command code to RunCommand.
 * RunCommand frames the payload, clears stale input, writes the frame, polls until a reply starts
 * or the t_TimeOut seconds run out, then reads the reply into bRecv. It decodes the reply by the
 * command byte at index 4 into l_RecvMsg. Several handlers and decoders also write shared state in
 * Common.MCU and Common.RFID, and some replies refill input boxes so a read can be followed by a
 * matching set. A port that RunCommand had to open itself is closed again before it returns.
 */
namespace BriroNix
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;

    public class frm_ProtocolTest : Form
    {
        /// <summary>
        /// Receive buffer for one reply. RunCommand grows it back to 1024 bytes before each read
        /// and then trims it to the byte count actually read, so after a reply its Length is the
        /// reply length; the MCU information, factory information, RFID and used cassette decoders
        /// depend on that.
        /// </summary>
        private byte[] bRecv = new byte[0x400];
        /// <summary>
        /// Starts empty; Common.SetFrameData refills it by ref with the framed command, and its
        /// whole length is written to the port.
        /// </summary>
        private byte[] bSend = new byte[0];
        /// <summary>
        /// True only while Load copies frm_Print.b_Show_t_TxRx into the checkbox, so that the
        /// CheckedChanged handler does not write the ini file during that copy.
        /// </summary>
        private bool b_frmLoading;
        private IContainer components;
        private Label l_Timer;
        private TextBox t_TimeOut;
        private Label LB1;
        private ComboBox com_ComPortName;
        private Label lRecv;
        private TextBox t_Recv;
        private Label lSend;
        private TextBox t_Send;
        private Label l_RecvMsg;
        private Button b_Machine_Reset;
        private Button b_Heartbeat;
        private Button b_Read_Machine_Status;
        private Button b_Set_System_Parameters;
        private Button b_Motor_Move_Control;
        private Button b_Read_MCU_Information;
        private Button b_Read_Font_File_Information;
        private Button b_Read_Font_Type_Information;
        private Button b_Read_Unique_Code_of_Ribbon_Cassette;
        private Button b_Read_System_Parameters;
        private Button b_Read_Statistics;
        private Button b_Set_BT_State;
        private Button b_Set_Date_and_Time;
        private RadioButton ra_Forward;
        private RadioButton ra_Backward;
        private TextBox t_MovePluse;
        private Label l_MovePluse;
        private Label l_FT;
        private TextBox t_FT;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private RadioButton ra_BLEOff;
        private RadioButton ra_BLEOn;
        private TextBox t_HB;
        private Label lHB;
        private TextBox t_Temp;
        private Label lTemp;
        private TextBox t_CD;
        private Label lCD;
        private TextBox t_Comp;
        private Label lComp;
        private Label lPS;
        private Label lFC;
        private Label lHC;
        private ComboBox coHC;
        private ComboBox coFC;
        private ComboBox coPS;
        private Label label1;
        private TextBox t_FS;
        private Label l_Ver;
        private Button b_Set_Calibration_Data;
        private Button b_Read_Calibration_Data;
        private TextBox t_SetCali;
        private TextBox t_ReadCali;
        private TextBox t_SetCaliH;
        private TextBox t_SetCaliV;
        private Button b_EditPrintSize;
        private Button b_Motor_Speed_Control;
        private Label l_Motor1;
        private Label label2;
        private Button b_Read_Motor_Speed;
        private CheckBox cb_Show_Print_TxRx;
        private ComboBox cb_Material;
        private Button b_Read_Cutter_Depth;
        private Button b_Set_Cutter_Depth;
        private Label l_FCStep;
        private Label l_HCStep;
        private TextBox t_HCStep;
        private TextBox t_FCStep;
        private ComboBox cb_MaterialSize;
        private TextBox t_MotoSpeed1;
        private TextBox t_MotoSpeed2;
        private Button b_Connection_Request;
        private GroupBox Connection;
        private RadioButton ra_conn_On;
        private RadioButton ra_conn_Off;
        private Button b_Read_RFID_Content;
        private Button b_Read_Date_and_Time;
        private Label l_BitMapFactor;
        private TextBox t_BitMapFactor;
        private Label label3;
        private Button b_Used_Cassette_List;
        private TextBox t_MotoSpeed3;
        private Label label4;
        private Button b_Read_BT_State;
        private Button bRead_Factory_Device_Infomation;
        private Button b_Read_Hardware_Status;
        private Button b_Read_BLE_Display_State;
        private Button b_Set_BLE_Display_State;
        /// <summary>
        /// Labels indexed by the three-bit cassette type taken from RFID byte 0x2d; the type can be
        /// 0 to 7 but only four entries exist, so the RFID decoder prints higher types as a number.
        /// </summary>
        public string[] sCassette_Type_Name = new string[] { "0,未指定", "1,替換式(灰)", "2,一次性+灰軸", "3,一次性+黑軸" };

        public frm_ProtocolTest()
        {
            // The LostFocus handler is attached here rather than in InitializeComponent, which
            // wires only Click, CheckedChanged, SelectedIndexChanged and Load events.
            this.InitializeComponent();
            this.t_BitMapFactor.LostFocus += new EventHandler(this.t_BitMapFactor_LostFocus);
        }

        /// <summary>
        /// The one-byte payload is 1 when the start radio button is checked and 0 otherwise; the
        /// MCU's answer is decoded under Ack_Connection_Request.
        /// </summary>
        private void b_Connection_Request_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[1];
            if (this.ra_conn_On.Checked)
            {
                bPayLoad[0] = 1;
            }
            else
            {
                bPayLoad[0] = 0;
            }
            this.RunCommand(MCUCMD.Connection_Request, bPayLoad);
        }

        private void b_Heartbeat_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Heartbeat, bPayLoad);
        }

        private void b_Machine_Reset_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Machine_Reset, bPayLoad);
        }

        /// <summary>
        /// Payload is an action code followed by a 16-bit step count, high byte first. For example,
        /// the default text "118" forward gives 0x11, 0x00, 0x76. Text that is not a number from 0
        /// to 65535 makes Convert.ToUInt16 throw before anything is sent.
        /// </summary>
        private void b_Motor_Move_Control_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[3];
            int iPulse = Convert.ToUInt16(this.t_MovePluse.Text);
            // 0x11 and 0x12 are the same codes that the Ack_Action_Control decoder prints as
            // forward and backward.
            bPayLoad[0] = Convert.ToByte(this.ra_Forward.Checked ? 0x11 : 0x12);
            bPayLoad[1] = Convert.ToByte(iPulse / 0x100);
            bPayLoad[2] = Convert.ToByte(iPulse % 0x100);
            this.RunCommand(MCUCMD.Motor_Move_ControlAction_Control, bPayLoad);
        }

        private void b_Motor_Speed_Control_Click(object sender, EventArgs e)
        {
            // If any of the three speed boxes is empty, a speed read is sent instead; its reply
            // fills all three boxes, so a second click can send them back.
            if ((this.t_MotoSpeed1.Text.Length == 0) || (this.t_MotoSpeed2.Text.Length == 0) || (this.t_MotoSpeed3.Text.Length == 0))
            {
                this.b_Read_Motor_Speed.PerformClick();
            }
            else
            {
                byte[] bPayLoad = new byte[8];
                // ushort.Parse throws on empty, negative or non-numeric text or on values above
                // 65535, so nothing is stored or sent in that case.
                ushort iSpeed1 = ushort.Parse(this.t_MotoSpeed1.Text);
                ushort iSpeed2 = ushort.Parse(this.t_MotoSpeed2.Text);
                ushort iSpeed3 = ushort.Parse(this.t_MotoSpeed3.Text);
                // The parsed speeds are stored in Common.MCU first, and the payload bytes are
                // taken from those stored values.
                Common.MCU.iMotor1 = iSpeed1;
                Common.MCU.iMotor2 = iSpeed2;
                Common.MCU.iMotor3 = iSpeed3;
                // Payload layout is material index, size index, then three speeds each split high
                // byte then low byte; for example 1000 becomes 0x03, 0xE8. A combo with no
                // selection has index -1, which Convert.ToByte rejects.
                bPayLoad[0] = Convert.ToByte(this.cb_Material.SelectedIndex);
                bPayLoad[1] = Convert.ToByte(this.cb_MaterialSize.SelectedIndex);
                bPayLoad[2] = Convert.ToByte(Common.MCU.iMotor1 / 0x100);
                bPayLoad[3] = Convert.ToByte(Common.MCU.iMotor1 % 0x100);
                bPayLoad[4] = Convert.ToByte(Common.MCU.iMotor2 / 0x100);
                bPayLoad[5] = Convert.ToByte(Common.MCU.iMotor2 % 0x100);
                bPayLoad[6] = Convert.ToByte(Common.MCU.iMotor3 / 0x100);
                bPayLoad[7] = Convert.ToByte(Common.MCU.iMotor3 % 0x100);
                string sTimeOut = this.t_TimeOut.Text;
                // With a timeout of "0", the wait loop in RunCommand runs one sleep and stops as
                // soon as any time has elapsed, so this command waits only about one poll interval
                // for a reply. The user's timeout text is put back afterwards.
                this.t_TimeOut.Text = "0";
                this.RunCommand(MCUCMD.Motor_Speed_Control, bPayLoad);
                this.t_TimeOut.Text = sTimeOut;
            }
        }

        private void b_Read_BLE_Display_State_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_BLE_Display_State, bPayLoad);
        }

        /// <summary>
        /// Sends Read_BLE_Module_State; the reply is decoded under Reply_BLE_Module_State.
        /// </summary>
        private void b_Read_BT_State_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_BLE_Module_State, bPayLoad);
        }

        private void b_Read_Cutter_Depth_Click(object sender, EventArgs e)
        {
            // Material and size indexes select which cutter depth record the MCU reports; the
            // reply fills t_HCStep and t_FCStep.
            byte[] bPayLoad = new byte[2];
            bPayLoad[0] = Convert.ToByte(this.cb_Material.SelectedIndex);
            bPayLoad[1] = Convert.ToByte(this.cb_MaterialSize.SelectedIndex);
            this.RunCommand(MCUCMD.Read_Cutter_Depth, bPayLoad);
        }

        private void b_Read_Date_and_Time_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Date_and_Time, bPayLoad);
        }

        private void b_Read_Font_File_Information_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Font_File_Information, bPayLoad);
        }

        /// <summary>
        /// The font type number comes from t_FT and must parse as a byte from 0 to 255.
        /// </summary>
        private void b_Read_Font_Type_Information_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[1];
            bPayLoad[0] = Convert.ToByte(this.t_FT.Text);
            this.RunCommand(MCUCMD.Read_Font_Type_Information, bPayLoad);
        }

        private void b_Read_Hardware_Status_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Hardware_Status, bPayLoad);
        }

        private void b_Read_Machine_Status_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Machine_Status, bPayLoad);
        }

        private void b_Read_MCU_Information_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_MCU_Information, bPayLoad);
        }

        private void b_Read_Motor_Speed_Click(object sender, EventArgs e)
        {
            // Same material and size payload as the cutter depth read; the reply is decoded under
            // Reply_Motor_Speed and refills the speed boxes.
            byte[] bPayLoad = new byte[2];
            bPayLoad[0] = Convert.ToByte(this.cb_Material.SelectedIndex);
            bPayLoad[1] = Convert.ToByte(this.cb_MaterialSize.SelectedIndex);
            this.RunCommand(MCUCMD.Read_Motor_Speed, bPayLoad);
        }

        private void b_Read_RFID_Content_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[1];
            // The RFID read always sends the fixed selector byte 1.
            bPayLoad[0] = 1;
            this.RunCommand(MCUCMD.Read_RFID_Content, bPayLoad);
        }

        private void b_Read_Statistics_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Statistics_Summary, bPayLoad);
        }

        /// <summary>
        /// This button sends Read_Factory_Calibration, and its reply is decoded under the case of
        /// the same name.
        /// </summary>
        private void b_Read_System_Parameters_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Factory_Calibration, bPayLoad);
        }

        private void b_Read_Unique_Code_of_Ribbon_Cassette_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Unique_Code_of_Ribbon_Cassette, bPayLoad);
        }

        /// <summary>
        /// Wired to b_Read_Calibration_Data. Each of the first two characters of t_ReadCali is
        /// parsed as its own byte, so the default "03" asks for material 0, size 3. Text shorter
        /// than two characters makes Substring throw.
        /// </summary>
        private void b_Read_Read_Material_Printing_Parameters_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[2];
            bPayLoad[0] = Convert.ToByte(this.t_ReadCali.Text.Substring(0, 1));
            bPayLoad[1] = Convert.ToByte(this.t_ReadCali.Text.Substring(1, 1));
            this.RunCommand(MCUCMD.Read_Material_Printing_Parameters, bPayLoad);
        }

        private void bRead_Factory_Device_Infomation_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Factory_Device_Information, bPayLoad);
        }

        private void b_Set_BLE_Display_State_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[1];
            // This handler and b_Set_BT_State_Click read the same ra_BLEOn radio button, so both
            // commands send 1 when it is checked and 0 otherwise.
            bPayLoad[0] = Convert.ToByte(this.ra_BLEOn.Checked ? 1 : 0);
            this.RunCommand(MCUCMD.Set_BLE_Display_State, bPayLoad);
        }

        private void b_Set_BT_State_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[1];
            bPayLoad[0] = Convert.ToByte(this.ra_BLEOn.Checked ? 1 : 0);
            this.RunCommand(MCUCMD.Enable_BLE_Module, bPayLoad);
        }

        private void b_Set_Cutter_Depth_Click(object sender, EventArgs e)
        {
            // Both step values must parse as ushort, so negative text throws before anything is
            // stored or sent; note that the cutter depth reply can write negative numbers into
            // these boxes.
            ushort iHCStep = ushort.Parse(this.t_HCStep.Text);
            ushort iFCStep = ushort.Parse(this.t_FCStep.Text);
            Common.MCU.iHCStep = iHCStep;
            Common.MCU.iFCStep = iFCStep;
            // Payload is material index, size index, then half-cut and full-cut steps each as high
            // byte then low byte; for example 300 becomes 0x01, 0x2C.
            byte[] bPayLoad = new byte[6];
            bPayLoad[0] = Convert.ToByte(this.cb_Material.SelectedIndex);
            bPayLoad[1] = Convert.ToByte(this.cb_MaterialSize.SelectedIndex);
            bPayLoad[2] = Convert.ToByte(Common.MCU.iHCStep / 0x100);
            bPayLoad[3] = Convert.ToByte(Common.MCU.iHCStep % 0x100);
            bPayLoad[4] = Convert.ToByte(Common.MCU.iFCStep / 0x100);
            bPayLoad[5] = Convert.ToByte(Common.MCU.iFCStep % 0x100);
            this.RunCommand(MCUCMD.Set_Cutter_Depth, bPayLoad);
        }

        private void b_Set_Date_and_Time_Click(object sender, EventArgs e)
        {
            DateTime now = DateTime.Now;
            // Local time is packed as year high byte, year low byte, month, day, hour, minute and
            // second; the Ack_DateTime_Setting decoder reads the reply back in the same order from
            // byte 5.
            byte[] bPayLoad = new byte[] { Convert.ToByte(now.Year / 0x100), Convert.ToByte(now.Year % 0x100), Convert.ToByte(now.Month), Convert.ToByte(now.Day), Convert.ToByte(now.Hour), Convert.ToByte(now.Minute), Convert.ToByte(now.Second) };
            this.RunCommand(MCUCMD.Set_Date_and_Time, bPayLoad);
        }

        private void b_Set_Material_Printing_Parameters_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            // Resizing the empty array to 6 gives six zero bytes, which are then all overwritten.
            Array.Resize<byte>(ref bPayLoad, 6);
            // The first two characters of t_SetCali are the material and size digits, as in the
            // read handler. The four adjustments pass through Common.ConvertSignedStringtoByte, so
            // they are entered as signed text.
            bPayLoad[0] = Convert.ToByte(this.t_SetCali.Text.Substring(0, 1));
            bPayLoad[1] = Convert.ToByte(this.t_SetCali.Text.Substring(1, 1));
            bPayLoad[2] = Common.ConvertSignedStringtoByte(this.t_SetCaliH.Text);
            bPayLoad[3] = Common.ConvertSignedStringtoByte(this.t_SetCaliV.Text);
            bPayLoad[4] = Common.ConvertSignedStringtoByte(this.t_HCStep.Text);
            bPayLoad[5] = Common.ConvertSignedStringtoByte(this.t_FCStep.Text);
            this.RunCommand(MCUCMD.Set_Material_Printing_Parameters, bPayLoad);
            // After sending, the cached calibration entry for this material and size has bMCURead
            // cleared. The indexes come from the payload digits, so digits outside the Cali array
            // throw here after the frame was already written.
            Common.MCU.Cali[bPayLoad[0]][bPayLoad[1]].bMCURead = false;
        }

        private void b_Set_System_Parameters_Click(object sender, EventArgs e)
        {
            // Shows a message box only; no frame is built or sent.
            MessageBox.Show("這個 Command 已經改成 Set_Factory_Calibration, 這裡沒有做");
        }

        private void b_Used_Cassette_List_Click(object sender, EventArgs e)
        {
            byte[] bPayLoad = new byte[0];
            this.RunCommand(MCUCMD.Read_Used_Cassette_List, bPayLoad);
        }

        private void b_EditPrintSize_Click(object sender, EventArgs e)
        {
            // Opens the print size file from frm_Main in Notepad, quoting the path so spaces
            // survive. The form does not wait for the editor or reload the file afterwards.
            new Process { 
                StartInfo = { FileName = "notepad.exe", Arguments = "\"" + frm_Main.sFullPathPrintSize + "\"" }
            }.Start();
        }

        /// <summary>
        /// Rebuilds the size list for the selected material from frm_Main.stPrintSize, replacing
        /// the placeholder items set in InitializeComponent. frm_Main.stPrintSize needs an entry
        /// for every material index.
        /// </summary>
        private void cb_Material_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.cb_MaterialSize.Items.Clear();
            for (int i = 0; i < frm_Main.stPrintSize[this.cb_Material.SelectedIndex].sItemName.Length; i++)
            {
                this.cb_MaterialSize.Items.Add(frm_Main.stPrintSize[this.cb_Material.SelectedIndex].sItemName[i]);
            }
            // Always selects the first size, which throws if that material's item list is empty.
            this.cb_MaterialSize.SelectedIndex = 0;
        }

        private void cb_Show_Print_TxRx_CheckedChanged(object sender, EventArgs e)
        {
            // Skipped while Load is setting the checkbox, so only a user change updates frm_Print
            // and the ini file.
            if (!this.b_frmLoading)
            {
                frm_Print.b_Show_t_TxRx = this.cb_Show_Print_TxRx.Checked;
                // The setting is stored in TP20.ini under the application data path, in section
                // "Print", as "1" or "0".
                IniManager manager = new IniManager(frm_Main.sAppDataPath + @"\TP20.ini");
                manager.WriteIniFile("Print", "frm_Print_Show_t_TxRx", this.cb_Show_Print_TxRx.Checked ? "1" : "0");
                // A companion flag is written as the MD5 of today's local date in yyyyMMdd ASCII
                // form, shown as 32 uppercase hex digits with the hyphens removed.
                byte[] inputBytes = Encoding.ASCII.GetBytes(DateTime.Now.ToString("yyyyMMdd"));
                byte[] bHash = MD5.Create().ComputeHash(inputBytes);
                manager.WriteIniFile("Print", "frm_Print_Show_t_TxRx_flag", BitConverter.ToString(bHash).Replace("-", ""));
            }
        }

        private void t_BitMapFactor_LostFocus(object sender, EventArgs e)
        {
            try
            {
                Common.dBitmapFactor = Convert.ToDouble(this.t_BitMapFactor.Text);
                // The factor is clamped to the range 0.5 to 2.0; for example "3" becomes 2.0 and
                // "0.1" becomes 0.5.
                if (Common.dBitmapFactor > 2.0)
                {
                    Common.dBitmapFactor = 2.0;
                }
                if (Common.dBitmapFactor < 0.5)
                {
                    Common.dBitmapFactor = 0.5;
                }
            }
            catch (Exception)
            {
            }
            // The box is always rewritten from the stored factor with three decimals, so rejected
            // text is replaced, for example "abc" by the previous value such as "1.000".
            this.t_BitMapFactor.Text = Common.dBitmapFactor.ToString("0.000");
        }

        /// <summary>
        /// Reads four bytes at Start as one unsigned value, most significant byte first. For
        /// example, bytes 00 01 00 02 give lHigh 1 and lLow 2, so the result is 65538. The
        /// statistics decoder uses it for its eight counters.
        /// </summary>
        private uint lGetLong(byte[] bByte, int Start)
        {
            uint lHigh = (Convert.ToUInt32(bByte[Start]) * 0x100) + bByte[Start + 1];
            uint lLow = (Convert.ToUInt32(bByte[Start + 2]) * 0x100) + bByte[Start + 3];
            return ((lHigh * 0x10000) + lLow);
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits followed by a space, so {0x0A, 0xFF} gives
        /// "0A FF " with a trailing space. An empty length gives "".
        /// </summary>
        private string sHexString(byte[] bIn, int iStart, int iLen)
        {
            string sHex = "";
            for (int i = 0; i < iLen; i++)
            {
                sHex = sHex + bIn[iStart + i].ToString("X02") + " ";
            }
            return sHex;
        }

        /// <summary>
        /// Only the low two bits of the byte choose the label, so for example 0x2D % 4 is 1; the
        /// RFID decoder passes byte 0x2d, whose bits 2 to 4 separately hold the cassette type.
        /// </summary>
        private string sRibbonType(byte bP9B3)
        {
            string sType = "未知";
            switch ((bP9B3 % 4))
            {
                case 0:
                    sType = "霧KURZ";
                    break;

                case 1:
                    sType = "亮DNP";
                    break;

                case 2:
                    sType = "熱收縮";
                    break;

                case 3:
                    sType = "保留";
                    break;
            }
            return sType;
        }

        /// <summary>
        /// Right-aligns a number with group separators in a field of iFieldWidth characters. For
        /// example, 12345 with width 9 gives "   12,345". The pad and overflow strings are 29
        /// characters long, so the width must not exceed 29.
        /// </summary>
        private string sWidth(uint iVal, int iFieldWidth)
        {
            string sNumber = iVal.ToString("N0");
            if (sNumber.Length > iFieldWidth)
            {
                // A number wider than the field is replaced by asterisks of the field width; for
                // example 1234567890 ("1,234,567,890", 13 characters) in width 9 shows
                // "*********".
                return new string('*', 0x1d).Substring(0, iFieldWidth);
            }
            if (sNumber.Length == iFieldWidth)
            {
                return sNumber;
            }
            return (new string(' ', 0x1d).Substring(0, iFieldWidth - sNumber.Length) + sNumber);
        }

        private void frm_ProtocolTest_Load(object sender, EventArgs e)
        {
            // The title shows the port name and printer serial already held in Common.MCU.
            this.Text = "ProtocolTest: " + Common.MCU.COMport.PortName + @"/" + Common.MCU.sPrinterSN;
            this.b_frmLoading = true;
            this.cb_Show_Print_TxRx.Checked = frm_Print.b_Show_t_TxRx;
            this.b_frmLoading = false;
            this.l_Ver.Text = "20250313_V1.02.00R";
            // Common.GetCOMPortName fills the hidden port combo. If its selected item is the empty
            // string, the listed command buttons are disabled. Buttons not in this list stay
            // enabled. A null selected item would throw on ToString.
            Common.GetCOMPortName(this.com_ComPortName);
            if (this.com_ComPortName.SelectedItem.ToString() == "")
            {
                this.b_Machine_Reset.Enabled = false;
                this.b_Heartbeat.Enabled = false;
                this.b_Read_Machine_Status.Enabled = false;
                this.b_Set_System_Parameters.Enabled = false;
                this.b_Motor_Move_Control.Enabled = false;
                this.b_Read_MCU_Information.Enabled = false;
                this.b_Read_Font_File_Information.Enabled = false;
                this.b_Read_Font_Type_Information.Enabled = false;
                this.b_Read_Unique_Code_of_Ribbon_Cassette.Enabled = false;
                this.b_Read_System_Parameters.Enabled = false;
                this.b_Read_Statistics.Enabled = false;
                this.b_Set_BT_State.Enabled = false;
                this.b_Set_Date_and_Time.Enabled = false;
                this.b_Set_Calibration_Data.Enabled = false;
                this.b_Read_Calibration_Data.Enabled = false;
            }
            // The material combo is refilled from frm_Main.stPrintType, replacing the items set in
            // InitializeComponent.
            this.cb_Material.Items.Clear();
            for (int i = 0; i < frm_Main.stPrintType.sItemName.Length; i++)
            {
                this.cb_Material.Items.Add(frm_Main.stPrintType.sItemName[i]);
            }
            this.cb_Material.SelectedIndex = 0;
            // The size list is rebuilt directly as well, so it matches material 0 whether or not
            // setting SelectedIndex raised the change event.
            this.cb_Material_SelectedIndexChanged(null, null);
            this.t_BitMapFactor.Text = Common.dBitmapFactor.ToString("0.000");
            // When the MCU is online, the form opens by reading calibration data for the
            // t_ReadCali default "03". That reply fills the H, V and cutter step boxes.
            if (Common.MCU.bMCUOnline)
            {
                this.b_Read_Calibration_Data.PerformClick();
            }
        }

        /// <summary>
        /// Sends one command and decodes its reply into l_RecvMsg. The raw frames go to t_Send and
        /// t_Recv with 16 bytes per line. Both boxes and the message label are cleared first, so a
        /// reply code with no case below leaves l_RecvMsg empty while t_Recv still shows the bytes.
        /// </summary>
        private void RunCommand(MCUCMD Command, byte[] PayLoad)
        {
            int idRecv;
            this.t_Recv.Text = "";
            this.l_RecvMsg.Text = "";
            Common.SetFrameData(Command, PayLoad, ref this.bSend);
            string sOut = null;
            Common.ShowBinaryLabel(ref sOut, this.bSend, this.bSend.Length, 0x10);
            this.t_Send.Text = sOut;
            // Remembers whether the port was already open, so that a port opened here by
            // Common.RetryMCUCOMportOpen is closed again at the end and a port that was already
            // open stays open.
            bool isOpen = Common.MCU.COMport.IsOpen;
            if (Common.MCU.COMport.IsOpen || Common.RetryMCUCOMportOpen())
            {
                // Reads and discards anything already waiting on the port so that leftover bytes
                // are not taken as this command's reply.
                while (Common.MCU.COMport.BytesToRead != 0)
                {
                    Common.MCU.COMport.Read(this.bRecv, 0, this.bRecv.Length);
                }
            }
            else
            {
                // If the port is closed and cannot be reopened, the whole form closes and no frame
                // is written.
                this.Close();
                return;
            }
            Common.MCU.COMport.Write(this.bSend, 0, this.bSend.Length);
            DateTime now = DateTime.Now;
            double totalMilliseconds = 0.0;
            // Polls until the first reply byte arrives or the elapsed time passes the t_TimeOut
            // seconds, for example "10" allows 10000 ms. The timeout text is parsed on every pass,
            // so non-numeric text throws. DoEvents keeps the timer label updating and also lets
            // other clicks on this form run during the wait.
            while ((Common.MCU.COMport.BytesToRead == 0) && (totalMilliseconds <= (Convert.ToDouble(this.t_TimeOut.Text) * 1000.0)))
            {
                Thread.Sleep(Common.iDelay_bRunCommand_One);
                Application.DoEvents();
                totalMilliseconds = (DateTime.Now - now).TotalMilliseconds;
                // Shows elapsed seconds over the timeout text, for example 1500 ms with "10" gives
                // "1.500/10".
                this.l_Timer.Text = (Convert.ToInt32(totalMilliseconds) / 1000f).ToString("0.000/") + this.t_TimeOut.Text.ToString();
            }
            // Only the arrival of the first byte ends the wait. The extra iDelay_bRunCommand_Last
            // sleep gives the rest of the frame time to arrive before a single Read takes up to
            // 1024 bytes.
            if (totalMilliseconds <= (Convert.ToDouble(this.t_TimeOut.Text) * 1000.0))
            {
                Array.Resize<byte>(ref this.bRecv, 0x400);
                Thread.Sleep(Common.iDelay_bRunCommand_Last);
                int count = Common.MCU.COMport.Read(this.bRecv, 0, this.bRecv.Length);
                // Trimming to count makes bRecv.Length the reply length that the decoders below
                // test.
                Array.Resize<byte>(ref this.bRecv, count);
                string sIn = null;
                Common.ShowBinaryLabel(ref sIn, this.bRecv, count, 0x10);
                this.t_Recv.Text = sIn;
                // A nonzero result from Common.CalculateCheckSum only increments
                // Common.MCU.iCheckSumErrorCount; the reply is still decoded.
                if (Common.CalculateCheckSum(this.bRecv, this.bRecv.Length + 1) != 0)
                {
                    Common.MCU.iCheckSumErrorCount++;
                }
                // Byte 4 of the reply is the reply command code and payload fields start at byte
                // 5, so a reply needs at least five bytes to be decoded.
                switch (((MCUCMD)this.bRecv[4]))
                {
                    case MCUCMD.Reset_Completely:
                        this.l_RecvMsg.Text = Common.sStatus[Convert.ToInt16(Common.CmdMsg.Reset_Completely)][0];
                        break;

                    case MCUCMD.Reply_Heartbeat:
                        this.l_RecvMsg.Text = Common.sStatus[Convert.ToInt16(Common.CmdMsg.Reply_Heartbeat)][0];
                        break;

                    case MCUCMD.Report_Machine_Status:
                        // Each status byte from 5 to 9 is looked up in its Common.sStatus row. A
                        // value at or past the row's length is shown as two-digit hex instead, for
                        // example "0x0A".
                        this.l_RecvMsg.Text = "動作狀態: " + ((this.bRecv[5] >= Common.sStatus[Convert.ToInt16(Common.CmdMsg.Action_State)].Length) ? ("0x" + Convert.ToString(this.bRecv[5], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.Action_State)][this.bRecv[5]]);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n色帶狀態: " + ((this.bRecv[6] >= Common.sStatus[Convert.ToInt16(Common.CmdMsg.Ribbon_State)].Length) ? ("0x" + Convert.ToString(this.bRecv[6], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.Ribbon_State)][this.bRecv[6]]);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n色帶卡匣狀態: " + ((this.bRecv[7] >= Common.sStatus[Convert.ToInt16(Common.CmdMsg.Cassette_State)].Length) ? ("0x" + Convert.ToString(this.bRecv[7], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.Cassette_State)][this.bRecv[7]]);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n被印材料狀態: " + ((this.bRecv[8] >= Common.sStatus[Convert.ToInt16(Common.CmdMsg.Material_State)].Length) ? ("0x" + Convert.ToString(this.bRecv[8], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.Material_State)][this.bRecv[8]]);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n上蓋狀態: " + ((this.bRecv[9] >= Common.sStatus[Convert.ToInt16(Common.CmdMsg.UpperCase_State)].Length) ? ("0x" + Convert.ToString(this.bRecv[9], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.UpperCase_State)][this.bRecv[9]]);
                        // The head temperature is bytes 10 and 11, high byte first, in tenths of a
                        // degree; for example 0x01, 0x2C is 300 and shows "30.0℃". Byte 12 is
                        // shown only when Common.MCU.bFWGE0106 is set.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n目前印字頭溫度: " + (((this.bRecv[10] * 0x100) + this.bRecv[11]) / 10f).ToString("0.0") + "℃";
                        if (Common.MCU.bFWGE0106)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n開機測試結果錯誤: " + this.bRecv[12].ToString();
                        }
                        break;

                    case MCUCMD.Ack_Action_Control:
                        this.l_RecvMsg.Text = "動作編號: ";
                        // Byte 5 echoes the action code sent by the motor move handler; values
                        // other than 0x11 and 0x12 are printed in hex.
                        if (this.bRecv[5] == 0x11)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x11：前進";
                        }
                        else if (this.bRecv[5] == 0x12)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x12：後退";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x" + Convert.ToString(this.bRecv[5], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        break;

                    case MCUCMD.Reply_MCU_Information:
                        // For a 36-byte reply, the buffer grows by four bytes and bytes 18 to 35
                        // are copied up to 22 to 39. The copy runs from the top down so that no
                        // byte is overwritten before it has moved. Bytes 18 to 21 keep their old
                        // values. This puts the later fields at the same offsets that the decoding
                        // below uses for longer replies.
                        if (this.bRecv.Length == 0x24)
                        {
                            Array.Resize<byte>(ref this.bRecv, count + 4);
                            idRecv = 0x27;
                            while (idRecv > 21)
                            {
                                this.bRecv[idRecv] = this.bRecv[idRecv - 4];
                                idRecv -= 1;
                            }
                        }
                        this.l_RecvMsg.Text = "MCU Information: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n序號: ";
                        // Field offsets are a 12-byte serial at 5, an 8-byte sales area at 0x11, a
                        // two-byte firmware version at 0x19, and a build time at 0x1b as a
                        // two-byte year followed by month, day, hour, minute and second.
                        for (idRecv = 0; idRecv < 12; idRecv = (idRecv + 1))
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + Convert.ToString(this.bRecv[idRecv + 5], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n銷售區域編號: ";
                        for (idRecv = 0; idRecv < 8; idRecv = (idRecv + 1))
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + Convert.ToString(this.bRecv[idRecv + 0x11], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n韌體版本: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + Convert.ToString(this.bRecv[0x19], 0x10).ToUpper().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"." + Convert.ToString(this.bRecv[0x1a], 0x10).ToUpper().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n編譯日期: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ((this.bRecv[0x1b] * 0x100) + this.bRecv[0x1c]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[0x1d].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[30].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + this.bRecv[0x1f].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[0x20].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[0x21].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n機型: ";
                        // count is the byte count actually read, not the grown length, so a
                        // 36-byte reply still reports the model byte at 0x22 and the "no record"
                        // text for the image version. Longer replies show four UTF-8 bytes at
                        // 0x23.
                        if (count == 0x23)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "無記錄";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + Convert.ToString(this.bRecv[0x22], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n圖檔版本: ";
                        if (count == 0x24)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "無記錄(韌體00.23之後才提供)";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + Encoding.UTF8.GetString(this.bRecv, 0x23, 4);
                        }
                        break;

                    case MCUCMD.Reply_Font_File_Information:
                        {
                            // The file name is ASCII from byte 5, up to the first zero byte or 128
                            // bytes. The date text starts 128 bytes later at 0x85, up to a zero or
                            // 32 bytes, and is decoded with the system default code page.
                            this.l_RecvMsg.Text = "字型檔案版本訊息: ";
                            idRecv = 0;
                            while (true)
                            {
                                if ((idRecv) >= 0x80)
                                {
                                    break;
                                }
                                if (this.bRecv[idRecv + 5] == 0)
                                {
                                    break;
                                }
                                idRecv += 1;
                            }
                            string sFileName = Encoding.ASCII.GetString(this.bRecv, 5, idRecv);
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n檔名: " + sFileName;
                            idRecv = 0;
                            while (true)
                            {
                                if ((idRecv) >= 0x20)
                                {
                                    break;
                                }
                                if (this.bRecv[idRecv + 5 + 0x80] == 0)
                                {
                                    break;
                                }
                                idRecv += 1;
                            }
                            string sDateTime = Encoding.Default.GetString(this.bRecv, 0x85, idRecv);
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n日期時間: " + sDateTime;
                            // The font count is at 0xa5, right after both fixed-size text fields,
                            // and that many one-byte font IDs follow from 0xa6.
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n字型種類: " + this.bRecv[0xa5].ToString();
                            string sFontID = "";
                            for (int i = 0; i < this.bRecv[0xa5]; i++)
                            {
                                sFontID = sFontID + "0x" + Convert.ToString(this.bRecv[0xa6 + i], 0x10).ToUpper().PadLeft(2, '0') + " ";
                            }
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n字型編號Font_ID: " + sFontID;
                            break;
                        }
                    case MCUCMD.Reply_Font_Type_Information:
                        {
                            // Byte 5 is the font type and byte 6 the parameter count N, followed
                            // by N three-byte entries of ID, width and height. Each ID is shown
                            // minus the font type byte.
                            this.l_RecvMsg.Text = "字型種類Font_Type: 0x" + Convert.ToString(this.bRecv[5], 0x10).ToUpper().PadLeft(2, '0');
                            int index = 6;
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n參數數目: " + this.bRecv[index].ToString();
                            idRecv = 0;
                            while (true)
                            {
                                if (idRecv >= this.bRecv[index])
                                {
                                    // Skipping the count byte and N triples lands on the code pair
                                    // count M, followed by M four-byte entries. For example, with
                                    // N = 2 the triples occupy 7 to 12, index becomes 13, and the
                                    // pairs start at 14.
                                    index += (this.bRecv[index] * 3) + 1;
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n有效字碼對數目: " + this.bRecv[index].ToString();
                                    idRecv = 0;
                                    while (idRecv < this.bRecv[index])
                                    {
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n字碼對[" + idRecv + "]: ";
                                        for (int j = 0; j < 4; j++)
                                        {
                                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + Convert.ToString(this.bRecv[(index + 1) + ((idRecv * 4) + j)], 0x10).ToUpper().PadLeft(2, '0');
                                        }
                                        idRecv += 1;
                                    }
                                    break;
                                }
                                this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  " + (this.bRecv[index + 1 + (idRecv * 3)] - this.bRecv[5]) + "號字:" + this.bRecv[index + 2 + (idRecv * 3)] + "x" + this.bRecv[index + 3 + (idRecv * 3)];
                                idRecv += 1;
                            }
                            break;
                        }
                    case MCUCMD.Reply_Ribbon_Cassette_Unique_Code:
                        this.l_RecvMsg.Text = "色帶卡匣編號:\n";
                        // The 24 code bytes from offset 5 are printed in hex, with a line break
                        // after every eighth byte.
                        for (idRecv = 0; idRecv < 0x18; idRecv = (idRecv + 1))
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + Convert.ToString(this.bRecv[5 + idRecv], 0x10).ToUpper().PadLeft(2, '0');
                            if (((idRecv + 1) % 8) == 0)
                            {
                                this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n";
                            }
                        }
                        break;

                    case MCUCMD.Read_Factory_Calibration:
                        // Byte 5 is the half-cut depth and byte 6 the full-cut depth. Byte 7 is
                        // looked up in the print speed row of Common.sStatus, and a value past the
                        // row's length is shown in hex.
                        this.l_RecvMsg.Text = "半切深度調整: " + this.bRecv[5].ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n全切深度調整: " + this.bRecv[6].ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n列印速度: " + ((this.bRecv[7] > Common.sStatus[Convert.ToInt16(Common.CmdMsg.Print_Speed)].Length) ? ("0x" + Convert.ToString(this.bRecv[7], 0x10).ToUpper().PadLeft(2, '0')) : Common.sStatus[Convert.ToInt16(Common.CmdMsg.Print_Speed)][this.bRecv[7]]);
                        // Bytes 8 and 9, high byte first, are divided by 1000 and shown as a
                        // percentage, for example 1055 gives "1.055%". Bytes 10 and 11 are tenths
                        // of a millimetre, for example 312 gives "31.2mm". Byte 13 is multiplied
                        // by 10 for microseconds.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n全長補正參數: " + Convert.ToDouble(((this.bRecv[8] * 0x100) + this.bRecv[9]) / 1000f).ToString("0.##0") + "%";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n切刀到印字頭距離(mm): " + (((this.bRecv[10] * 0x100) + this.bRecv[11]) / 10f).ToString("0.0") + "mm";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n印字頭溫度限制: " + this.bRecv[12].ToString() + "℃";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n印字頭加熱最短時間: " + (this.bRecv[13] * 10).ToString() + "µs";
                        break;

                    case MCUCMD.Reply_Statistics_Summary:
                        this.l_RecvMsg.Text = "回應統計資料: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n本次開機時間: ";
                        // Bytes 5 to 11 hold a date and time as a two-byte year followed by month,
                        // day, hour, minute and second. Eight four-byte counters follow at 12, 16,
                        // 20 and so on up to 40, read by lGetLong.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ((this.bRecv[5] * 0x100) + this.bRecv[6]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[7].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[8].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + this.bRecv[9].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[10].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[11].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n列印總長度(mm): " + this.lGetLong(this.bRecv, 12);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n累計工作時間(秒): " + this.lGetLong(this.bRecv, 0x10);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n套管總長度(mm): " + this.lGetLong(this.bRecv, 20);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n標籤總長度(mm): " + this.lGetLong(this.bRecv, 0x18);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n銘板總長度(mm): " + this.lGetLong(this.bRecv, 0x1c);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n熱縮套管總長度(mm): " + this.lGetLong(this.bRecv, 0x20);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n半切累計次數: " + this.lGetLong(this.bRecv, 0x24);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n全切累計次數: " + this.lGetLong(this.bRecv, 40);
                        break;

                    case MCUCMD.Reply_Enable_BLE_Module:
                        this.l_RecvMsg.Text = "藍牙模組狀態: ";
                        // 0 and 1 get fixed labels; any other value is printed in decimal.
                        if (this.bRecv[5] == 0)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x00：關閉";
                        }
                        else if (this.bRecv[5] == 1)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x01：啟動";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + this.bRecv[5].ToString();
                        }
                        break;

                    case MCUCMD.Ack_DateTime_Setting:
                        // Uses the same seven-byte date layout from byte 5 as the statistics
                        // reply. Appending is safe because RunCommand cleared the label before
                        // sending.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "回應日期時間設定: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ((this.bRecv[5] * 0x100) + this.bRecv[6]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[7].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[8].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + this.bRecv[9].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[10].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[11].ToString().PadLeft(2, '0');
                        break;

                    case MCUCMD.Reply_Date_Time:
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "回應讀取日期時間: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ((this.bRecv[5] * 0x100) + this.bRecv[6]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[7].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + @"/" + this.bRecv[8].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + " " + this.bRecv[9].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[10].ToString().PadLeft(2, '0');
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + ":" + this.bRecv[11].ToString().PadLeft(2, '0');
                        break;

                    case MCUCMD.Reply_Material_Printing_Parameters:
                        this.l_RecvMsg.Text = "回應調整資料: ";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  材料: " + this.bRecv[5].ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "  尺寸: " + this.bRecv[6].ToString();
                        // The four adjustments in bytes 7 to 10 go through
                        // Common.ConvertSignedBytetoInt16. They are also copied into the H, V and
                        // cutter step boxes, so the Set Calibration button resends what was just
                        // read.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  水平: " + Common.ConvertSignedBytetoInt16(this.bRecv[7]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "  垂直: " + Common.ConvertSignedBytetoInt16(this.bRecv[8]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  半切調整: " + Common.ConvertSignedBytetoInt16(this.bRecv[9]).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "  全切調整: " + Common.ConvertSignedBytetoInt16(this.bRecv[10]).ToString();
                        this.t_SetCaliH.Text = Common.ConvertSignedBytetoInt16(this.bRecv[7]).ToString();
                        this.t_SetCaliV.Text = Common.ConvertSignedBytetoInt16(this.bRecv[8]).ToString();
                        this.t_HCStep.Text = Common.ConvertSignedBytetoInt16(this.bRecv[9]).ToString();
                        this.t_FCStep.Text = Common.ConvertSignedBytetoInt16(this.bRecv[10]).ToString();
                        break;

                    case MCUCMD.Reply_Factory_Device_Information:
                        this.l_RecvMsg.Text = "本機出廠訊息:";
                        // PrinterID is read from the four bytes at 5 by
                        // Common.lBytetoUInt32_HB1st. PrinterSN is ASCII from 9, up to a zero byte
                        // or 16 bytes.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  PrinterID: " + Common.lBytetoUInt32_HB1st(this.bRecv, 5).ToString();
                        idRecv = 0;
                        while (true)
                        {
                            if ((idRecv) >= 0x10)
                            {
                                break;
                            }
                            if (this.bRecv[9 + idRecv] == 0)
                            {
                                break;
                            }
                            idRecv += 1;
                        }
                        string sPrinterSN = Encoding.ASCII.GetString(this.bRecv, 9, idRecv);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  PrinterSN: " + sPrinterSN;
                        string sPrinterName = "";
                        // PrinterName is 32 bytes from 0x19 and SalesArea 8 bytes from 0x39, both
                        // shown as hex digits without spaces. MechnismSN is ASCII from 0x41, up to
                        // a zero byte or 16 bytes.
                        for (int i = 0; i < 0x20; i++)
                        {
                            sPrinterName = sPrinterName + Convert.ToString(this.bRecv[(i + 0x19)], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  PrinterName: " + sPrinterName;
                        string sSalesArea = "";
                        for (int i = 0; i < 8; i++)
                        {
                            sSalesArea = sSalesArea + Convert.ToString(this.bRecv[i + 0x39], 0x10).ToUpper().PadLeft(2, '0');
                        }
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  SalesArea: " + sSalesArea;
                        idRecv = 0;
                        while (true)
                        {
                            if ((idRecv) >= 0x10)
                            {
                                break;
                            }
                            if (this.bRecv[0x41 + idRecv] == 0)
                            {
                                break;
                            }
                            idRecv += 1;
                        }
                        string sMechnismSN = Encoding.ASCII.GetString(this.bRecv, 0x41, idRecv);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  MechnismSN: " + sMechnismSN;
                        // Only an 85-byte reply with Common.MCU.bFWGE0106 set carries the extra
                        // fields: a two-byte factory state at 0x51, high byte first, and a
                        // one-byte module type at 0x53.
                        if ((this.bRecv.Length == 0x55) && Common.MCU.bFWGE0106)
                        {
                            int iStart = 0x51;
                            ushort iFactoryState = Convert.ToUInt16((this.bRecv[iStart] * 0x100) + this.bRecv[iStart + 1]);
                            byte bBLEModuleType = this.bRecv[iStart + 2];
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  FactoryState: " + iFactoryState.ToString();
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  BLEModuleType: " + bBLEModuleType.ToString();
                        }
                        break;

                    case MCUCMD.Reply_BLE_Module_State:
                        // Prints the raw state byte followed by a fixed legend of state codes,
                        // rather than looking the value up.
                        this.l_RecvMsg.Text = "藍牙模組狀態: " + this.bRecv[5].ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n\nBLE模組狀態:";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x01:初始化";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x02:模組錯誤";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x03:模組初始化完成,可以连線";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x04:BLE啟用,等待连線";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x05:等待用戶名稱";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x06:確認用戶名稱";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x07:等待入碼";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x08:認接入碼";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x09:等待手機確認";
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n0x0A:连線使用";
                        break;

                    case MCUCMD.Reply_Motor_Speed:
                        this.l_RecvMsg.Text = "馬達速度: ";
                        // Each motor value is two bytes, high byte first, at 7, 9 and 11; bytes 5
                        // and 6 are not used. Each value refills its speed box. The rate is
                        // 1000000 / (value × 4) in integer division, so 500 gives 500 pps, and a
                        // zero value throws DivideByZeroException.
                        idRecv = (this.bRecv[7] * 0x100) + this.bRecv[8];
                        this.t_MotoSpeed1.Text = Convert.ToUInt16(idRecv).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n送料馬達: " + idRecv.ToString() + " us = " + (1000000 / (idRecv * 4)) + " pps";
                        idRecv = (this.bRecv[9] * 0x100) + this.bRecv[10];
                        this.t_MotoSpeed2.Text = Convert.ToUInt16(idRecv).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n半切馬達: " + idRecv.ToString() + " us = " + (1000000 / (idRecv * 4)) + " pps";
                        idRecv = (this.bRecv[11] * 0x100) + this.bRecv[12];
                        this.t_MotoSpeed3.Text = Convert.ToUInt16(idRecv).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n全切馬達: " + idRecv.ToString() + " us = " + (1000000 / (idRecv * 4)) + " pps";
                        break;

                    case MCUCMD.Reply_Cutter_Depth:
                        this.l_RecvMsg.Text = "切刀步數";
                        // The raw bytes 7 and 8 are stored in Common.MCU. The boxes show them
                        // after Common.ConvertSignedBytetoInt16, so the displayed text may differ
                        // from the stored number.
                        Common.MCU.iHCStep = this.bRecv[7];
                        Common.MCU.iFCStep = this.bRecv[8];
                        this.t_HCStep.Text = Common.ConvertSignedBytetoInt16(Convert.ToByte(Common.MCU.iHCStep)).ToString();
                        this.t_FCStep.Text = Common.ConvertSignedBytetoInt16(Convert.ToByte(Common.MCU.iFCStep)).ToString();
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n半切步數調整: " + this.t_HCStep.Text;
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n全切步數調整: " + this.t_FCStep.Text;
                        break;

                    case MCUCMD.Ack_Connection_Request:
                        this.l_RecvMsg.Text = "回應PC連接設定:\n設定狀態:";
                        // 0 and 1 get fixed texts, and any other value is marked unknown.
                        if (this.bRecv[5] == 0)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x00：不同意連線(只會在開始連線要求時回應)";
                        }
                        else if (this.bRecv[5] == 1)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x01：同意開始連線或停止連線";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "(未知)";
                        }
                        break;

                    case MCUCMD.Reply_RFID_Content:
                        {
                            this.l_RecvMsg.Text = "RFID:";
                            for (idRecv = 6; idRecv < (this.bRecv.Length - 1); idRecv = (idRecv + 1))
                            {
                                // Every byte from 6 up to, but not including, the last byte is
                                // XORed with Common.MCU.bModel in place, so all offsets below read
                                // the decoded bytes.
                                this.bRecv[idRecv] = (byte)(this.bRecv[idRecv] ^ Common.MCU.bModel);
                            }
                            int iPage0Sum = 0;
                            for (int k = 6; k < 10; k++)
                            {
                                iPage0Sum += this.bRecv[k];
                            }
                            // If the first four decoded bytes (6 to 9) add up to zero, the read is
                            // treated as no ribbon and Common.RFID.lRSN is reset. A page 10 value
                            // of zero is handled the same way.
                            if (iPage0Sum == 0)
                            {
                                this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n無色帶 或 讀取錯誤";
                                Common.RFID.lRSN = 0;
                            }
                            else
                            {
                                Common.RFID.lRSN = Common.lPage(10, this.bRecv);
                                if (Common.RFID.lRSN == 0)
                                {
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n(無色帶或讀取錯誤)";
                                }
                                else
                                {
                                    // Pages 11 to 15 are read with Common.lPage into the
                                    // Common.RFID fields. Page n starts at byte 6 + n×4, so byte
                                    // 40 is page 8 and byte 42 is page 9.
                                    Common.RFID.lDTM = Common.lPage(11, this.bRecv);
                                    Common.RFID.lLENC = Common.lPage(12, this.bRecv);
                                    Common.RFID.lLENU = Common.lPage(13, this.bRecv);
                                    Common.RFID.lDTF = Common.lPage(14, this.bRecv);
                                    Common.RFID.lDTL = Common.lPage(15, this.bRecv);
                                    // Byte 42 minus 11 indexes the two-character strings "12" and
                                    // "繁簡" below, so only 11 or 12 give a valid index. A value
                                    // below 11 is logged before it is used.
                                    if ((this.bRecv[6 + (9 * 4) + 0] - 11) < 0)
                                    {
                                        Log.WriteFtp("frm_ProtocolTest, bRecv[6 + 9 * 4 + 0] =" + this.bRecv[6 + (9 * 4) + 0].ToString());
                                    }
                                    if (Common.RFID.lRSN > 100001445)
                                    {
                                        // Above the threshold, the code is byte 40 in decimal, one
                                        // character chosen by byte 41 from "0123456789ABC", one
                                        // character chosen by byte 42, and four UTF-8 bytes at
                                        // 0x46. Otherwise it is byte 40, byte 41 padded to two
                                        // digits, and the same four bytes.
                                        Common.RFID.sRSNPR = this.bRecv[40].ToString() + "0123456789ABC".Substring(this.bRecv[(6 + (8 * 4)) + 3], 1) + "12".Substring(this.bRecv[(6 + (9 * 4)) + 0] - 11, 1) + Encoding.UTF8.GetString(this.bRecv, 0x46, 4);
                                    }
                                    else
                                    {
                                        Common.RFID.sRSNPR = this.bRecv[0x28].ToString() + this.bRecv[0x29].ToString().PadLeft(2, '0') + Encoding.UTF8.GetString(this.bRecv, 70, 4);
                                    }
                                    // The cassette type is bits 2 to 4 of byte 0x2d; for example
                                    // 0x09 & 0x1C = 0x08, shifted right by two gives 2. Type 0
                                    // adds a default label chosen by whether byte 6 is 0x1D.
                                    int iCassetteType = (this.bRecv[0x2d] & 0x1c) >> 2;
                                    string sCassette = "卡匣:" + ((iCassetteType < this.sCassette_Type_Name.Length) ? this.sCassette_Type_Name[iCassetteType] : iCassetteType.ToString());
                                    if (iCassetteType == 0)
                                    {
                                        if (this.bRecv[6] == 0x1d)
                                        {
                                            sCassette = sCassette + ", (預設" + this.sCassette_Type_Name[2] + ")";
                                        }
                                        else
                                        {
                                            sCassette = sCassette + ", (預設" + this.sCassette_Type_Name[1] + ")";
                                        }
                                    }
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n色帶編號: " + Common.RFID.sRSNPR + " [" + this.sRibbonType(this.bRecv[0x2d]) + "][" + "繁簡".Substring(this.bRecv[(6 + (9 * 4)) + 0] - 11, 1) + "]";
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n" + sCassette;
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nSN:" + Common.RFID.lRSN.ToString();
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n製造時間: " + Common.dtSN2DT(Common.RFID.lDTM).ToString("yyyy/MM/dd HH:mm:ss");
                                    // Lengths in pixels are converted at 300 pixels per inch and
                                    // 0.0254 m per inch, and 0.00499 is added before rounding to
                                    // two decimals. For example, 118110 pixels gives 10.00497,
                                    // shown as "10.00".
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n色帶長度: " + Common.RFID.lLENC.ToString("N0") + "Pixels (約" + (((Common.RFID.lLENC / 300f) * 0.0254) + 0.00499).ToString("N2") + "米)";
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n使用長度: " + Common.RFID.lLENU.ToString("N0") + "Pixels (約" + (((Common.RFID.lLENU / 300f) * 0.0254) + 0.00499).ToString("N2") + "米)";
                                    this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n-------------------";
                                    // Common.SQLorNot_CheckRibbionMachineID fills
                                    // Common.RFID.Machine from the decoded bytes. The loop lists
                                    // every slot with a nonzero ID or usage and marks the one
                                    // whose ID matches this machine's Common.MCU.lMCUIDSN.
                                    Common.SQLorNot_CheckRibbionMachineID(this.bRecv);
                                    bool bThisMachine = false;
                                    for (idRecv = 0; idRecv < Common.RFID.MAX_Machine; idRecv++)
                                    {
                                        if ((Common.RFID.Machine[idRecv].lMCUIDSN != 0) || (Common.RFID.Machine[idRecv].lLENU != 0))
                                        {
                                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  線號機:" + Common.RFID.Machine[idRecv].sMCUIDSN;
                                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + " 使用長度:" + Common.RFID.Machine[idRecv].lLENU.ToString("N0");
                                            if (Common.RFID.Machine[idRecv].lMCUIDSN == Common.MCU.lMCUIDSN)
                                            {
                                                this.l_RecvMsg.Text = this.l_RecvMsg.Text + "*";
                                                bThisMachine = true;
                                            }
                                        }
                                    }
                                    if (bThisMachine)
                                    {
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  (*目前線號機)";
                                    }
                                    else
                                    {
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\n  (目前線號機尚未使用此色帶)";
                                    }
                                    // After the display is built, the usage is passed on through
                                    // Common.SQL_UpdateRFIDUsage(false).
                                    Common.SQL_UpdateRFIDUsage(false);
                                }
                            }
                            break;
                        }
                    case MCUCMD.Reply_Used_Cassette_List:
                        {
                            this.l_RecvMsg.Text = "線號機:" + Common.MCU.lMCUIDSN + "\n";
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "色帶編號     總用量  本機用量\u3000    日期時間\n";
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "--------- --------- --------- -------------------\n";
                            // Records are 16 bytes after a five-byte header plus one trailing
                            // byte, so the list is decoded only when Length − 6 is a multiple of
                            // 16. For example, Length 38 gives two records at 5 and 21.
                            int iRecords = (this.bRecv.Length - 6) / 0x10;
                            if (((this.bRecv.Length - 6) % 0x10) == 0)
                            {
                                MCUCMD bP = (MCUCMD)this.bRecv[4];
                                if (bP == MCUCMD.Reply_Used_Cassette_List)
                                {
                                    for (int i = 0; i < iRecords; i++)
                                    {
                                        // Each record holds four four-byte values: ribbon code,
                                        // total usage, usage on this machine, and a time converted
                                        // by Common.dtSN2DT. A row whose code equals
                                        // Common.RFID.lRSN from the last RFID read is marked "*".
                                        uint lRSN = Common.lBytetoUInt32_HB1st(this.bRecv, 5 + (i * 4) * 4);
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + lRSN + " ";
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + this.sWidth(Common.lBytetoUInt32_HB1st(this.bRecv, 5 + ((i * 4) + 1) * 4), 9) + " ";
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + this.sWidth(Common.lBytetoUInt32_HB1st(this.bRecv, 5 + ((i * 4) + 2) * 4), 9) + " ";
                                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + Common.dtSN2DT(Common.lBytetoUInt32_HB1st(this.bRecv, 5 + ((i * 4) + 3) * 4)).ToString("yyyy/MM/dd HH:mm:ss") + ((Common.RFID.lRSN == lRSN) ? "*" : "") + "\n";
                                    }
                                }
                            }
                            break;
                        }
                    case MCUCMD.Reply_Hardware_Status:
                        this.l_RecvMsg.Text = "硬體狀態:";
                        // Bytes 5 to 8 are presence flags where zero means not detected. Byte 9,
                        // byte 10 and the four bytes from 11 are printed in hex with sHexString.
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nSDRAMStatus : " + ((this.bRecv[5] == 0) ? "未偵測到" : "正常");
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nNANDStatus: " + ((this.bRecv[6] == 0) ? "未偵測到" : "正常");
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nUSBDiskIn: " + ((this.bRecv[7] == 0) ? "未偵測到" : "正常");
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nRFIDReaderStatus: " + ((this.bRecv[8] == 0) ? "未偵測到" : "正常");
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nRFIDReaderVersion: " + this.sHexString(this.bRecv, 9, 1);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nFRAMChipType : " + this.sHexString(this.bRecv, 10, 1);
                        this.l_RecvMsg.Text = this.l_RecvMsg.Text + "\nSDRAMSize: " + this.sHexString(this.bRecv, 11, 4);
                        break;

                    case MCUCMD.Reply_BLE_Display_State:
                        this.l_RecvMsg.Text = "藍牙模組狀態: ";
                        if (this.bRecv[5] == 0)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x00：關閉";
                        }
                        else if (this.bRecv[5] == 1)
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + "0x01：啟動";
                        }
                        else
                        {
                            this.l_RecvMsg.Text = this.l_RecvMsg.Text + this.bRecv[5].ToString();
                        }
                        break;
                }
            }
            else
            {
                this.l_RecvMsg.Text = "等候逾時";
            }
            // Closes the port only if it was closed when this call began.
            if (!isOpen)
            {
                Common.MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Disposes the designer component container, when one exists, before the base form
        /// cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out all the controls and sets their default values, such as the
        /// 10-second timeout and "03" for both calibration selectors. It wires most handlers; the
        /// calibration set and read buttons are attached to the material printing parameter
        /// handlers, and the t_MotoSpeed2 and t_MotoSpeed3 defaults come from the form's resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frm_ProtocolTest));
            this.l_Timer = new Label();
            this.t_TimeOut = new TextBox();
            this.LB1 = new Label();
            this.com_ComPortName = new ComboBox();
            this.b_Machine_Reset = new Button();
            this.b_Heartbeat = new Button();
            this.lRecv = new Label();
            this.t_Recv = new TextBox();
            this.lSend = new Label();
            this.t_Send = new TextBox();
            this.l_RecvMsg = new Label();
            this.b_Read_Machine_Status = new Button();
            this.b_Set_System_Parameters = new Button();
            this.b_Motor_Move_Control = new Button();
            this.b_Read_MCU_Information = new Button();
            this.b_Read_Font_File_Information = new Button();
            this.b_Read_Font_Type_Information = new Button();
            this.b_Read_Unique_Code_of_Ribbon_Cassette = new Button();
            this.b_Read_System_Parameters = new Button();
            this.b_Read_Statistics = new Button();
            this.b_Set_BT_State = new Button();
            this.b_Set_Date_and_Time = new Button();
            this.ra_Forward = new RadioButton();
            this.ra_Backward = new RadioButton();
            this.t_MovePluse = new TextBox();
            this.l_MovePluse = new Label();
            this.l_FT = new Label();
            this.t_FT = new TextBox();
            this.groupBox1 = new GroupBox();
            this.groupBox2 = new GroupBox();
            this.ra_BLEOff = new RadioButton();
            this.ra_BLEOn = new RadioButton();
            this.t_HB = new TextBox();
            this.lHB = new Label();
            this.t_Temp = new TextBox();
            this.lTemp = new Label();
            this.t_CD = new TextBox();
            this.lCD = new Label();
            this.t_Comp = new TextBox();
            this.lComp = new Label();
            this.lPS = new Label();
            this.lFC = new Label();
            this.lHC = new Label();
            this.coHC = new ComboBox();
            this.coFC = new ComboBox();
            this.coPS = new ComboBox();
            this.label1 = new Label();
            this.t_FS = new TextBox();
            this.l_Ver = new Label();
            this.b_Set_Calibration_Data = new Button();
            this.b_Read_Calibration_Data = new Button();
            this.t_SetCali = new TextBox();
            this.t_ReadCali = new TextBox();
            this.t_SetCaliH = new TextBox();
            this.t_SetCaliV = new TextBox();
            this.b_EditPrintSize = new Button();
            this.b_Motor_Speed_Control = new Button();
            this.l_Motor1 = new Label();
            this.label2 = new Label();
            this.b_Read_Motor_Speed = new Button();
            this.cb_Show_Print_TxRx = new CheckBox();
            this.cb_Material = new ComboBox();
            this.b_Read_Cutter_Depth = new Button();
            this.b_Set_Cutter_Depth = new Button();
            this.l_FCStep = new Label();
            this.l_HCStep = new Label();
            this.t_HCStep = new TextBox();
            this.t_FCStep = new TextBox();
            this.cb_MaterialSize = new ComboBox();
            this.t_MotoSpeed1 = new TextBox();
            this.t_MotoSpeed2 = new TextBox();
            this.b_Connection_Request = new Button();
            this.Connection = new GroupBox();
            this.ra_conn_On = new RadioButton();
            this.ra_conn_Off = new RadioButton();
            this.b_Read_RFID_Content = new Button();
            this.b_Read_Date_and_Time = new Button();
            this.l_BitMapFactor = new Label();
            this.t_BitMapFactor = new TextBox();
            this.label3 = new Label();
            this.b_Used_Cassette_List = new Button();
            this.t_MotoSpeed3 = new TextBox();
            this.label4 = new Label();
            this.b_Read_BT_State = new Button();
            this.bRead_Factory_Device_Infomation = new Button();
            this.b_Read_Hardware_Status = new Button();
            this.b_Read_BLE_Display_State = new Button();
            this.b_Set_BLE_Display_State = new Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.Connection.SuspendLayout();
            base.SuspendLayout();
            this.l_Timer.AutoSize = true;
            this.l_Timer.Location = new Point(0x6f, 6);
            this.l_Timer.Name = "l_Timer";
            this.l_Timer.Size = new Size(0x2a, 12);
            this.l_Timer.TabIndex = 0x1d;
            this.l_Timer.Text = "l_Timer";
            this.t_TimeOut.Font = new Font("新細明體", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_TimeOut.Location = new Point(0x53, 1);
            this.t_TimeOut.Name = "t_TimeOut";
            this.t_TimeOut.Size = new Size(0x18, 0x1b);
            this.t_TimeOut.TabIndex = 0x1c;
            this.t_TimeOut.Text = "10";
            this.t_TimeOut.TextAlign = HorizontalAlignment.Right;
            this.LB1.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.LB1.Location = new Point(9, 6);
            this.LB1.Name = "LB1";
            this.LB1.Size = new Size(0x4f, 0x15);
            this.LB1.TabIndex = 0x1b;
            this.LB1.Text = "TimeOut(Sec):";
            this.com_ComPortName.Font = new Font("新細明體", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.com_ComPortName.FormattingEnabled = true;
            this.com_ComPortName.Location = new Point(8, 0x245);
            this.com_ComPortName.Name = "com_ComPortName";
            this.com_ComPortName.Size = new Size(0x4d, 0x18);
            this.com_ComPortName.TabIndex = 0x1a;
            this.com_ComPortName.Visible = false;
            this.b_Machine_Reset.Location = new Point(8, 0x35);
            this.b_Machine_Reset.Margin = new Padding(2);
            this.b_Machine_Reset.Name = "b_Machine_Reset";
            this.b_Machine_Reset.Size = new Size(0xb5, 0x1b);
            this.b_Machine_Reset.TabIndex = 30;
            this.b_Machine_Reset.Text = "(0x10)Machine Reset ";
            this.b_Machine_Reset.UseVisualStyleBackColor = true;
            this.b_Machine_Reset.Click += new EventHandler(this.b_Machine_Reset_Click);
            this.b_Heartbeat.Location = new Point(8, 0x53);
            this.b_Heartbeat.Margin = new Padding(2);
            this.b_Heartbeat.Name = "b_Heartbeat";
            this.b_Heartbeat.Size = new Size(0xb5, 0x1b);
            this.b_Heartbeat.TabIndex = 0x1f;
            this.b_Heartbeat.Text = "(0x11)Heartbeat";
            this.b_Heartbeat.UseVisualStyleBackColor = true;
            this.b_Heartbeat.Click += new EventHandler(this.b_Heartbeat_Click);
            this.lRecv.AutoSize = true;
            this.lRecv.Location = new Point(0x259, 0x7f);
            this.lRecv.Margin = new Padding(2, 0, 2, 0);
            this.lRecv.Name = "lRecv";
            this.lRecv.Size = new Size(0x1d, 12);
            this.lRecv.TabIndex = 0x33;
            this.lRecv.Text = "Recv";
            this.t_Recv.Font = new Font("細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_Recv.Location = new Point(0x257, 0x92);
            this.t_Recv.Margin = new Padding(2);
            this.t_Recv.Multiline = true;
            this.t_Recv.Name = "t_Recv";
            this.t_Recv.ReadOnly = true;
            this.t_Recv.ScrollBars = ScrollBars.Vertical;
            this.t_Recv.Size = new Size(0x155, 0x44);
            this.t_Recv.TabIndex = 50;
            this.t_Recv.WordWrap = false;
            this.lSend.AutoSize = true;
            this.lSend.Location = new Point(0x255, 0x2b);
            this.lSend.Margin = new Padding(2, 0, 2, 0);
            this.lSend.Name = "lSend";
            this.lSend.Size = new Size(0x1c, 12);
            this.lSend.TabIndex = 0x35;
            this.lSend.Text = "Send";
            this.t_Send.Font = new Font("細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_Send.Location = new Point(0x257, 0x39);
            this.t_Send.Margin = new Padding(2);
            this.t_Send.Multiline = true;
            this.t_Send.Name = "t_Send";
            this.t_Send.ReadOnly = true;
            this.t_Send.ScrollBars = ScrollBars.Vertical;
            this.t_Send.Size = new Size(0x155, 0x44);
            this.t_Send.TabIndex = 0x34;
            this.t_Send.WordWrap = false;
            this.l_RecvMsg.AutoSize = true;
            this.l_RecvMsg.Font = new Font("細明體-ExtB", 12f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.l_RecvMsg.Location = new Point(0x258, 220);
            this.l_RecvMsg.Margin = new Padding(2, 0, 2, 0);
            this.l_RecvMsg.Name = "l_RecvMsg";
            this.l_RecvMsg.Size = new Size(0x38, 0x10);
            this.l_RecvMsg.TabIndex = 0x36;
            this.l_RecvMsg.Text = "label1";
            this.b_Read_Machine_Status.Location = new Point(8, 0x73);
            this.b_Read_Machine_Status.Margin = new Padding(2);
            this.b_Read_Machine_Status.Name = "b_Read_Machine_Status";
            this.b_Read_Machine_Status.Size = new Size(0xb5, 0x1b);
            this.b_Read_Machine_Status.TabIndex = 0x37;
            this.b_Read_Machine_Status.Text = "(0x12)Read Machine Status ";
            this.b_Read_Machine_Status.UseVisualStyleBackColor = true;
            this.b_Read_Machine_Status.Click += new EventHandler(this.b_Read_Machine_Status_Click);
            this.b_Set_System_Parameters.Location = new Point(8, 0x91);
            this.b_Set_System_Parameters.Margin = new Padding(2);
            this.b_Set_System_Parameters.Name = "b_Set_System_Parameters";
            this.b_Set_System_Parameters.Size = new Size(0xb5, 0x1b);
            this.b_Set_System_Parameters.TabIndex = 0x38;
            this.b_Set_System_Parameters.Text = "(0x13)Set System Parameters";
            this.b_Set_System_Parameters.UseVisualStyleBackColor = true;
            this.b_Set_System_Parameters.Click += new EventHandler(this.b_Set_System_Parameters_Click);
            this.b_Motor_Move_Control.Location = new Point(8, 270);
            this.b_Motor_Move_Control.Margin = new Padding(2);
            this.b_Motor_Move_Control.Name = "b_Motor_Move_Control";
            this.b_Motor_Move_Control.Size = new Size(0xb5, 0x1b);
            this.b_Motor_Move_Control.TabIndex = 0x39;
            this.b_Motor_Move_Control.Text = "(0x14)Motor Move Control";
            this.b_Motor_Move_Control.UseVisualStyleBackColor = true;
            this.b_Motor_Move_Control.Click += new EventHandler(this.b_Motor_Move_Control_Click);
            this.b_Read_MCU_Information.Location = new Point(8, 0x18b);
            this.b_Read_MCU_Information.Margin = new Padding(2);
            this.b_Read_MCU_Information.Name = "b_Read_MCU_Information";
            this.b_Read_MCU_Information.Size = new Size(0xb5, 0x1b);
            this.b_Read_MCU_Information.TabIndex = 0x3a;
            this.b_Read_MCU_Information.Text = "(0x15)Read MCU Information";
            this.b_Read_MCU_Information.UseVisualStyleBackColor = true;
            this.b_Read_MCU_Information.Click += new EventHandler(this.b_Read_MCU_Information_Click);
            this.b_Read_Font_File_Information.Location = new Point(8, 0x1a9);
            this.b_Read_Font_File_Information.Margin = new Padding(2);
            this.b_Read_Font_File_Information.Name = "b_Read_Font_File_Information";
            this.b_Read_Font_File_Information.Size = new Size(0xb5, 0x1b);
            this.b_Read_Font_File_Information.TabIndex = 0x3b;
            this.b_Read_Font_File_Information.Text = "(0x16)Read Font File Information";
            this.b_Read_Font_File_Information.UseVisualStyleBackColor = true;
            this.b_Read_Font_File_Information.Click += new EventHandler(this.b_Read_Font_File_Information_Click);
            this.b_Read_Font_Type_Information.Location = new Point(8, 0x1c8);
            this.b_Read_Font_Type_Information.Margin = new Padding(2);
            this.b_Read_Font_Type_Information.Name = "b_Read_Font_Type_Information";
            this.b_Read_Font_Type_Information.Size = new Size(0xb5, 0x1b);
            this.b_Read_Font_Type_Information.TabIndex = 60;
            this.b_Read_Font_Type_Information.Text = "(0x17)Read Font Type Info.";
            this.b_Read_Font_Type_Information.UseVisualStyleBackColor = true;
            this.b_Read_Font_Type_Information.Click += new EventHandler(this.b_Read_Font_Type_Information_Click);
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Location = new Point(0xcd, 0x35);
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Margin = new Padding(2);
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Name = "b_Read_Unique_Code_of_Ribbon_Cassette";
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Size = new Size(0xb5, 0x1b);
            this.b_Read_Unique_Code_of_Ribbon_Cassette.TabIndex = 0x3d;
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Text = "(0x18)Rd. Unique Code of Ribbon";
            this.b_Read_Unique_Code_of_Ribbon_Cassette.UseVisualStyleBackColor = true;
            this.b_Read_Unique_Code_of_Ribbon_Cassette.Click += new EventHandler(this.b_Read_Unique_Code_of_Ribbon_Cassette_Click);
            this.b_Read_System_Parameters.Location = new Point(0xcd, 0x53);
            this.b_Read_System_Parameters.Margin = new Padding(2);
            this.b_Read_System_Parameters.Name = "b_Read_System_Parameters";
            this.b_Read_System_Parameters.Size = new Size(0xb5, 0x1b);
            this.b_Read_System_Parameters.TabIndex = 0x3e;
            this.b_Read_System_Parameters.Text = "(0x19)Read System Parameters";
            this.b_Read_System_Parameters.UseVisualStyleBackColor = true;
            this.b_Read_System_Parameters.Click += new EventHandler(this.b_Read_System_Parameters_Click);
            this.b_Read_Statistics.Location = new Point(0xcd, 0x73);
            this.b_Read_Statistics.Margin = new Padding(2);
            this.b_Read_Statistics.Name = "b_Read_Statistics";
            this.b_Read_Statistics.Size = new Size(0xb5, 0x1b);
            this.b_Read_Statistics.TabIndex = 0x3f;
            this.b_Read_Statistics.Text = "(0x1A)Read Statistics Summary";
            this.b_Read_Statistics.UseVisualStyleBackColor = true;
            this.b_Read_Statistics.Click += new EventHandler(this.b_Read_Statistics_Click);
            this.b_Set_BT_State.Location = new Point(0x18f, 0xf4);
            this.b_Set_BT_State.Margin = new Padding(2);
            this.b_Set_BT_State.Name = "b_Set_BT_State";
            this.b_Set_BT_State.Size = new Size(0xb5, 0x1b);
            this.b_Set_BT_State.TabIndex = 0x40;
            this.b_Set_BT_State.Text = "(0x1B)Set BT State";
            this.b_Set_BT_State.UseVisualStyleBackColor = true;
            this.b_Set_BT_State.Click += new EventHandler(this.b_Set_BT_State_Click);
            this.b_Set_Date_and_Time.Location = new Point(0x18d, 11);
            this.b_Set_Date_and_Time.Margin = new Padding(2);
            this.b_Set_Date_and_Time.Name = "b_Set_Date_and_Time";
            this.b_Set_Date_and_Time.Size = new Size(0xb5, 0x1b);
            this.b_Set_Date_and_Time.TabIndex = 0x41;
            this.b_Set_Date_and_Time.Text = "(0x1C)Set Date and Time";
            this.b_Set_Date_and_Time.UseVisualStyleBackColor = true;
            this.b_Set_Date_and_Time.Click += new EventHandler(this.b_Set_Date_and_Time_Click);
            this.ra_Forward.AutoSize = true;
            this.ra_Forward.Checked = true;
            this.ra_Forward.Location = new Point(9, 0x13);
            this.ra_Forward.Margin = new Padding(2);
            this.ra_Forward.Name = "ra_Forward";
            this.ra_Forward.Size = new Size(0x23, 0x10);
            this.ra_Forward.TabIndex = 0x42;
            this.ra_Forward.TabStop = true;
            this.ra_Forward.Text = "進";
            this.ra_Forward.UseVisualStyleBackColor = true;
            this.ra_Backward.AutoSize = true;
            this.ra_Backward.Location = new Point(0x2f, 0x13);
            this.ra_Backward.Margin = new Padding(2);
            this.ra_Backward.Name = "ra_Backward";
            this.ra_Backward.Size = new Size(0x23, 0x10);
            this.ra_Backward.TabIndex = 0x43;
            this.ra_Backward.Text = "退";
            this.ra_Backward.UseVisualStyleBackColor = true;
            this.t_MovePluse.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_MovePluse.Location = new Point(9, 0x26);
            this.t_MovePluse.Name = "t_MovePluse";
            this.t_MovePluse.Size = new Size(0x2a, 0x16);
            this.t_MovePluse.TabIndex = 0x44;
            this.t_MovePluse.Text = "118";
            this.t_MovePluse.TextAlign = HorizontalAlignment.Right;
            this.l_MovePluse.AutoSize = true;
            this.l_MovePluse.Location = new Point(0x37, 0x29);
            this.l_MovePluse.Margin = new Padding(2, 0, 2, 0);
            this.l_MovePluse.Name = "l_MovePluse";
            this.l_MovePluse.Size = new Size(0x54, 12);
            this.l_MovePluse.TabIndex = 0x45;
            this.l_MovePluse.Text = "步(118.11=1cm)";
            this.l_FT.AutoSize = true;
            this.l_FT.Location = new Point(15, 0x1ed);
            this.l_FT.Margin = new Padding(2, 0, 2, 0);
            this.l_FT.Name = "l_FT";
            this.l_FT.Size = new Size(0x1d, 12);
            this.l_FT.TabIndex = 0x47;
            this.l_FT.Text = "字型";
            this.t_FT.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_FT.Location = new Point(0x2d, 0x1e7);
            this.t_FT.Name = "t_FT";
            this.t_FT.Size = new Size(0x1f, 0x16);
            this.t_FT.TabIndex = 0x46;
            this.t_FT.Text = "0";
            this.t_FT.TextAlign = HorizontalAlignment.Right;
            this.groupBox1.Controls.Add(this.l_MovePluse);
            this.groupBox1.Controls.Add(this.ra_Forward);
            this.groupBox1.Controls.Add(this.ra_Backward);
            this.groupBox1.Controls.Add(this.t_MovePluse);
            this.groupBox1.Location = new Point(9, 0x12d);
            this.groupBox1.Margin = new Padding(2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new Padding(2);
            this.groupBox1.Size = new Size(0xb3, 0x45);
            this.groupBox1.TabIndex = 0x48;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Motor";
            this.groupBox2.Controls.Add(this.ra_BLEOff);
            this.groupBox2.Controls.Add(this.ra_BLEOn);
            this.groupBox2.Location = new Point(0x191, 0x10f);
            this.groupBox2.Margin = new Padding(2);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new Padding(2);
            this.groupBox2.Size = new Size(0xb3, 0x29);
            this.groupBox2.TabIndex = 0x49;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "BLE";
            this.ra_BLEOff.AutoSize = true;
            this.ra_BLEOff.Checked = true;
            this.ra_BLEOff.Location = new Point(0x4f, 0x10);
            this.ra_BLEOff.Margin = new Padding(2);
            this.ra_BLEOff.Name = "ra_BLEOff";
            this.ra_BLEOff.Size = new Size(0x2f, 0x10);
            this.ra_BLEOff.TabIndex = 1;
            this.ra_BLEOff.TabStop = true;
            this.ra_BLEOff.Text = "關閉";
            this.ra_BLEOff.UseVisualStyleBackColor = true;
            this.ra_BLEOn.AutoSize = true;
            this.ra_BLEOn.Location = new Point(0x1d, 0x10);
            this.ra_BLEOn.Margin = new Padding(2);
            this.ra_BLEOn.Name = "ra_BLEOn";
            this.ra_BLEOn.Size = new Size(0x2f, 0x10);
            this.ra_BLEOn.TabIndex = 0;
            this.ra_BLEOn.Text = "啟動";
            this.ra_BLEOn.UseVisualStyleBackColor = true;
            this.t_HB.Location = new Point(80, 0xda);
            this.t_HB.Margin = new Padding(2);
            this.t_HB.Name = "t_HB";
            this.t_HB.Size = new Size(0x12, 0x16);
            this.t_HB.TabIndex = 0x57;
            this.t_HB.Text = "25";
            this.t_HB.TextAlign = HorizontalAlignment.Right;
            this.lHB.AutoSize = true;
            this.lHB.Location = new Point(0x37, 0xdc);
            this.lHB.Margin = new Padding(2, 0, 2, 0);
            this.lHB.Name = "lHB";
            this.lHB.Size = new Size(0x15, 12);
            this.lHB.TabIndex = 0x56;
            this.lHB.Text = "HB";
            this.t_Temp.Location = new Point(0x22, 0xda);
            this.t_Temp.Margin = new Padding(2);
            this.t_Temp.Name = "t_Temp";
            this.t_Temp.Size = new Size(0x12, 0x16);
            this.t_Temp.TabIndex = 0x55;
            this.t_Temp.Text = "70";
            this.t_Temp.TextAlign = HorizontalAlignment.Right;
            this.lTemp.AutoSize = true;
            this.lTemp.Location = new Point(9, 220);
            this.lTemp.Margin = new Padding(2, 0, 2, 0);
            this.lTemp.Name = "lTemp";
            this.lTemp.Size = new Size(0x1d, 12);
            this.lTemp.TabIndex = 0x54;
            this.lTemp.Text = "溫限";
            this.t_CD.Location = new Point(0xa1, 0xc3);
            this.t_CD.Margin = new Padding(2);
            this.t_CD.Name = "t_CD";
            this.t_CD.Size = new Size(0x1d, 0x16);
            this.t_CD.TabIndex = 0x53;
            this.t_CD.Text = "312";
            this.t_CD.TextAlign = HorizontalAlignment.Right;
            this.lCD.AutoSize = true;
            this.lCD.Location = new Point(120, 0xc5);
            this.lCD.Margin = new Padding(2, 0, 2, 0);
            this.lCD.Name = "lCD";
            this.lCD.Size = new Size(0x29, 12);
            this.lCD.TabIndex = 0x52;
            this.lCD.Text = "刀頭距";
            this.t_Comp.Location = new Point(0x5e, 0xc3);
            this.t_Comp.Margin = new Padding(2);
            this.t_Comp.Name = "t_Comp";
            this.t_Comp.Size = new Size(0x1d, 0x16);
            this.t_Comp.TabIndex = 0x51;
            this.t_Comp.Text = "55";
            this.t_Comp.TextAlign = HorizontalAlignment.Right;
            this.lComp.AutoSize = true;
            this.lComp.Location = new Point(0x43, 0xc5);
            this.lComp.Margin = new Padding(2, 0, 2, 0);
            this.lComp.Name = "lComp";
            this.lComp.Size = new Size(0x1d, 12);
            this.lComp.TabIndex = 80;
            this.lComp.Text = "補正";
            this.lPS.AutoSize = true;
            this.lPS.Location = new Point(9, 0xc5);
            this.lPS.Margin = new Padding(2, 0, 2, 0);
            this.lPS.Name = "lPS";
            this.lPS.Size = new Size(0x1d, 12);
            this.lPS.TabIndex = 0x4e;
            this.lPS.Text = "印速";
            this.lFC.AutoSize = true;
            this.lFC.Location = new Point(0x63, 0xaf);
            this.lFC.Margin = new Padding(2, 0, 2, 0);
            this.lFC.Name = "lFC";
            this.lFC.Size = new Size(0x29, 12);
            this.lFC.TabIndex = 0x4c;
            this.lFC.Text = "全切深";
            this.lHC.AutoSize = true;
            this.lHC.Location = new Point(0x10, 0xaf);
            this.lHC.Margin = new Padding(2, 0, 2, 0);
            this.lHC.Name = "lHC";
            this.lHC.Size = new Size(0x29, 12);
            this.lHC.TabIndex = 0x4a;
            this.lHC.Text = "半切深";
            this.coHC.FormattingEnabled = true;
            this.coHC.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6" });
            this.coHC.Location = new Point(0x38, 0xac);
            this.coHC.Margin = new Padding(2);
            this.coHC.Name = "coHC";
            this.coHC.Size = new Size(30, 20);
            this.coHC.TabIndex = 0x58;
            this.coHC.Text = "3";
            this.coFC.FormattingEnabled = true;
            this.coFC.Items.AddRange(new object[] { "0", "1", "2", "3", "4", "5", "6" });
            this.coFC.Location = new Point(0x85, 0xad);
            this.coFC.Margin = new Padding(2);
            this.coFC.Name = "coFC";
            this.coFC.Size = new Size(30, 20);
            this.coFC.TabIndex = 0x59;
            this.coFC.Text = "3";
            this.coPS.FormattingEnabled = true;
            this.coPS.Items.AddRange(new object[] { "0", "1" });
            this.coPS.Location = new Point(0x24, 0xc3);
            this.coPS.Margin = new Padding(2);
            this.coPS.Name = "coPS";
            this.coPS.Size = new Size(30, 20);
            this.coPS.TabIndex = 90;
            this.coPS.Text = "0";
            this.label1.AutoSize = true;
            this.label1.Location = new Point(80, 0x1ed);
            this.label1.Margin = new Padding(2, 0, 2, 0);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x1d, 12);
            this.label1.TabIndex = 0x5d;
            this.label1.Text = "大小";
            this.label1.Visible = false;
            this.t_FS.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_FS.Location = new Point(0x6f, 0x1e7);
            this.t_FS.Name = "t_FS";
            this.t_FS.Size = new Size(0x1f, 0x16);
            this.t_FS.TabIndex = 0x5c;
            this.t_FS.Text = "0";
            this.t_FS.TextAlign = HorizontalAlignment.Right;
            this.t_FS.Visible = false;
            this.l_Ver.AutoSize = true;
            this.l_Ver.Location = new Point(0x252, 0x11);
            this.l_Ver.Name = "l_Ver";
            this.l_Ver.Size = new Size(0x1f, 12);
            this.l_Ver.TabIndex = 0x5e;
            this.l_Ver.Text = "l_Ver";
            this.b_Set_Calibration_Data.Location = new Point(0xcf, 0xbb);
            this.b_Set_Calibration_Data.Margin = new Padding(2);
            this.b_Set_Calibration_Data.Name = "b_Set_Calibration_Data";
            this.b_Set_Calibration_Data.Size = new Size(0xb5, 0x1b);
            this.b_Set_Calibration_Data.TabIndex = 0x5f;
            this.b_Set_Calibration_Data.Text = "(0x1E)Set Calibration Data";
            this.b_Set_Calibration_Data.UseVisualStyleBackColor = true;
            this.b_Set_Calibration_Data.Click += new EventHandler(this.b_Set_Material_Printing_Parameters_Click);
            this.b_Read_Calibration_Data.Location = new Point(0xcf, 0xf4);
            this.b_Read_Calibration_Data.Margin = new Padding(2);
            this.b_Read_Calibration_Data.Name = "b_Read_Calibration_Data";
            this.b_Read_Calibration_Data.Size = new Size(0xb5, 0x1b);
            this.b_Read_Calibration_Data.TabIndex = 0x60;
            this.b_Read_Calibration_Data.Text = "(0x1F)Read Calibration Data";
            this.b_Read_Calibration_Data.UseVisualStyleBackColor = true;
            this.b_Read_Calibration_Data.Click += new EventHandler(this.b_Read_Read_Material_Printing_Parameters_Click);
            this.t_SetCali.Location = new Point(0xcf, 0xda);
            this.t_SetCali.Margin = new Padding(2);
            this.t_SetCali.Name = "t_SetCali";
            this.t_SetCali.Size = new Size(0x1d, 0x16);
            this.t_SetCali.TabIndex = 0x61;
            this.t_SetCali.Text = "03";
            this.t_SetCali.TextAlign = HorizontalAlignment.Right;
            this.t_ReadCali.Location = new Point(0xcf, 0x112);
            this.t_ReadCali.Margin = new Padding(2);
            this.t_ReadCali.Name = "t_ReadCali";
            this.t_ReadCali.Size = new Size(0x1d, 0x16);
            this.t_ReadCali.TabIndex = 0x62;
            this.t_ReadCali.Text = "03";
            this.t_ReadCali.TextAlign = HorizontalAlignment.Right;
            this.t_SetCaliH.Location = new Point(0xfe, 0xda);
            this.t_SetCaliH.Margin = new Padding(2);
            this.t_SetCaliH.Name = "t_SetCaliH";
            this.t_SetCaliH.Size = new Size(0x1d, 0x16);
            this.t_SetCaliH.TabIndex = 0x63;
            this.t_SetCaliH.Text = "64";
            this.t_SetCaliH.TextAlign = HorizontalAlignment.Right;
            this.t_SetCaliV.Location = new Point(0x11f, 0xda);
            this.t_SetCaliV.Margin = new Padding(2);
            this.t_SetCaliV.Name = "t_SetCaliV";
            this.t_SetCaliV.Size = new Size(0x1d, 0x16);
            this.t_SetCaliV.TabIndex = 100;
            this.t_SetCaliV.Text = "64";
            this.t_SetCaliV.TextAlign = HorizontalAlignment.Right;
            this.b_EditPrintSize.Location = new Point(9, 0x17);
            this.b_EditPrintSize.Margin = new Padding(2);
            this.b_EditPrintSize.Name = "b_EditPrintSize";
            this.b_EditPrintSize.Size = new Size(120, 0x1b);
            this.b_EditPrintSize.TabIndex = 0x65;
            this.b_EditPrintSize.Text = "編輯列印範圍";
            this.b_EditPrintSize.UseVisualStyleBackColor = true;
            this.b_EditPrintSize.Click += new EventHandler(this.b_EditPrintSize_Click);
            this.b_Motor_Speed_Control.Location = new Point(204, 0x1ed);
            this.b_Motor_Speed_Control.Margin = new Padding(2);
            this.b_Motor_Speed_Control.Name = "b_Motor_Speed_Control";
            this.b_Motor_Speed_Control.Size = new Size(0xb5, 0x1b);
            this.b_Motor_Speed_Control.TabIndex = 0x66;
            this.b_Motor_Speed_Control.Text = "(0x42)Motor Speed Ctrl(400-1000)";
            this.b_Motor_Speed_Control.UseVisualStyleBackColor = true;
            this.b_Motor_Speed_Control.Click += new EventHandler(this.b_Motor_Speed_Control_Click);
            this.l_Motor1.AutoSize = true;
            this.l_Motor1.Location = new Point(0xc9, 0x20b);
            this.l_Motor1.Margin = new Padding(2, 0, 2, 0);
            this.l_Motor1.Name = "l_Motor1";
            this.l_Motor1.Size = new Size(0x35, 12);
            this.l_Motor1.TabIndex = 0x69;
            this.l_Motor1.Text = "送料馬達";
            this.label2.AutoSize = true;
            this.label2.Location = new Point(0x124, 524);
            this.label2.Margin = new Padding(2, 0, 2, 0);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x35, 12);
            this.label2.TabIndex = 0x6a;
            this.label2.Text = "半切馬達";
            this.b_Read_Motor_Speed.Location = new Point(204, 0x1ce);
            this.b_Read_Motor_Speed.Margin = new Padding(2);
            this.b_Read_Motor_Speed.Name = "b_Read_Motor_Speed";
            this.b_Read_Motor_Speed.Size = new Size(0xb5, 0x1b);
            this.b_Read_Motor_Speed.TabIndex = 0x6b;
            this.b_Read_Motor_Speed.Text = "(0x43)Read Motor Speed";
            this.b_Read_Motor_Speed.UseVisualStyleBackColor = true;
            this.b_Read_Motor_Speed.Click += new EventHandler(this.b_Read_Motor_Speed_Click);
            this.cb_Show_Print_TxRx.AutoSize = true;
            this.cb_Show_Print_TxRx.Location = new Point(0xa4, 3);
            this.cb_Show_Print_TxRx.Name = "cb_Show_Print_TxRx";
            this.cb_Show_Print_TxRx.Size = new Size(0x6f, 0x10);
            this.cb_Show_Print_TxRx.TabIndex = 0x6c;
            this.cb_Show_Print_TxRx.Text = "Show_Print_TxRx";
            this.cb_Show_Print_TxRx.UseVisualStyleBackColor = true;
            this.cb_Show_Print_TxRx.CheckedChanged += new EventHandler(this.cb_Show_Print_TxRx_CheckedChanged);
            this.cb_Material.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.cb_Material.FormattingEnabled = true;
            this.cb_Material.Items.AddRange(new object[] { "0.套管", "1.貼紙", "2.銘板", "3.熱縮" });
            this.cb_Material.Location = new Point(210, 320);
            this.cb_Material.Name = "cb_Material";
            this.cb_Material.Size = new Size(60, 20);
            this.cb_Material.TabIndex = 0x6d;
            this.cb_Material.Text = "0.套管";
            this.cb_Material.SelectedIndexChanged += new EventHandler(this.cb_Material_SelectedIndexChanged);
            this.b_Read_Cutter_Depth.Location = new Point(0xca, 0x159);
            this.b_Read_Cutter_Depth.Margin = new Padding(2);
            this.b_Read_Cutter_Depth.Name = "b_Read_Cutter_Depth";
            this.b_Read_Cutter_Depth.Size = new Size(0xb5, 0x1b);
            this.b_Read_Cutter_Depth.TabIndex = 110;
            this.b_Read_Cutter_Depth.Text = "(0x44)Read Cutter Depth";
            this.b_Read_Cutter_Depth.UseVisualStyleBackColor = true;
            this.b_Read_Cutter_Depth.Click += new EventHandler(this.b_Read_Cutter_Depth_Click);
            this.b_Set_Cutter_Depth.Location = new Point(0xca, 0x175);
            this.b_Set_Cutter_Depth.Margin = new Padding(2);
            this.b_Set_Cutter_Depth.Name = "b_Set_Cutter_Depth";
            this.b_Set_Cutter_Depth.Size = new Size(0xb5, 0x1b);
            this.b_Set_Cutter_Depth.TabIndex = 0x6f;
            this.b_Set_Cutter_Depth.Text = "(0x45)Set Cutter Depth";
            this.b_Set_Cutter_Depth.UseVisualStyleBackColor = true;
            this.b_Set_Cutter_Depth.Click += new EventHandler(this.b_Set_Cutter_Depth_Click);
            this.l_FCStep.AutoSize = true;
            this.l_FCStep.Location = new Point(0x10a, 410);
            this.l_FCStep.Margin = new Padding(2, 0, 2, 0);
            this.l_FCStep.Name = "l_FCStep";
            this.l_FCStep.Size = new Size(0x11, 12);
            this.l_FCStep.TabIndex = 0x71;
            this.l_FCStep.Text = "全";
            this.l_HCStep.AutoSize = true;
            this.l_HCStep.Location = new Point(0xd3, 410);
            this.l_HCStep.Margin = new Padding(2, 0, 2, 0);
            this.l_HCStep.Name = "l_HCStep";
            this.l_HCStep.Size = new Size(0x11, 12);
            this.l_HCStep.TabIndex = 0x70;
            this.l_HCStep.Text = "半";
            this.t_HCStep.Location = new Point(0xe8, 0x194);
            this.t_HCStep.Margin = new Padding(2);
            this.t_HCStep.Name = "t_HCStep";
            this.t_HCStep.Size = new Size(0x1d, 0x16);
            this.t_HCStep.TabIndex = 0x72;
            this.t_HCStep.TextAlign = HorizontalAlignment.Right;
            this.t_FCStep.Location = new Point(0x11f, 0x194);
            this.t_FCStep.Margin = new Padding(2);
            this.t_FCStep.Name = "t_FCStep";
            this.t_FCStep.Size = new Size(0x1d, 0x16);
            this.t_FCStep.TabIndex = 0x73;
            this.t_FCStep.TextAlign = HorizontalAlignment.Right;
            this.cb_MaterialSize.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.cb_MaterialSize.FormattingEnabled = true;
            this.cb_MaterialSize.Items.AddRange(new object[] { "0.套管", "1.貼紙", "2.銘板", "3.熱縮" });
            this.cb_MaterialSize.Location = new Point(0x114, 320);
            this.cb_MaterialSize.Name = "cb_MaterialSize";
            this.cb_MaterialSize.Size = new Size(0x45, 20);
            this.cb_MaterialSize.TabIndex = 0x74;
            this.cb_MaterialSize.Text = "0.套管";
            this.t_MotoSpeed1.Location = new Point(0x102, 0x208);
            this.t_MotoSpeed1.Margin = new Padding(2);
            this.t_MotoSpeed1.Name = "t_MotoSpeed1";
            this.t_MotoSpeed1.Size = new Size(0x1c, 0x16);
            this.t_MotoSpeed1.TabIndex = 0x75;
            this.t_MotoSpeed1.TextAlign = HorizontalAlignment.Right;
            this.t_MotoSpeed2.Location = new Point(0x157, 0x207);
            this.t_MotoSpeed2.Margin = new Padding(2);
            this.t_MotoSpeed2.Name = "t_MotoSpeed2";
            this.t_MotoSpeed2.Size = new Size(0x1c, 0x16);
            this.t_MotoSpeed2.TabIndex = 0x76;
            this.t_MotoSpeed2.Text = resources.GetString("t_MotoSpeed2.Text");
            this.t_MotoSpeed2.TextAlign = HorizontalAlignment.Right;
            this.b_Connection_Request.Location = new Point(4, 12);
            this.b_Connection_Request.Margin = new Padding(2);
            this.b_Connection_Request.Name = "b_Connection_Request";
            this.b_Connection_Request.Size = new Size(0xa9, 0x1b);
            this.b_Connection_Request.TabIndex = 0x77;
            this.b_Connection_Request.Text = "(0x23)Connection Request";
            this.b_Connection_Request.UseVisualStyleBackColor = true;
            this.b_Connection_Request.Click += new EventHandler(this.b_Connection_Request_Click);
            this.Connection.Controls.Add(this.ra_conn_On);
            this.Connection.Controls.Add(this.ra_conn_Off);
            this.Connection.Controls.Add(this.b_Connection_Request);
            this.Connection.Location = new Point(0x192, 0x61);
            this.Connection.Margin = new Padding(2);
            this.Connection.Name = "Connection";
            this.Connection.Padding = new Padding(2);
            this.Connection.Size = new Size(0xb1, 0x49);
            this.Connection.TabIndex = 120;
            this.Connection.TabStop = false;
            this.Connection.Text = "Connection";
            this.ra_conn_On.AutoSize = true;
            this.ra_conn_On.Checked = true;
            this.ra_conn_On.Location = new Point(0x53, 0x2a);
            this.ra_conn_On.Margin = new Padding(2);
            this.ra_conn_On.Name = "ra_conn_On";
            this.ra_conn_On.Size = new Size(0x47, 0x10);
            this.ra_conn_On.TabIndex = 0x79;
            this.ra_conn_On.TabStop = true;
            this.ra_conn_On.Text = "開始連線";
            this.ra_conn_On.UseVisualStyleBackColor = true;
            this.ra_conn_Off.AutoSize = true;
            this.ra_conn_Off.Location = new Point(0x11, 0x2a);
            this.ra_conn_Off.Margin = new Padding(2);
            this.ra_conn_Off.Name = "ra_conn_Off";
            this.ra_conn_Off.Size = new Size(0x47, 0x10);
            this.ra_conn_Off.TabIndex = 120;
            this.ra_conn_Off.Text = "停止連線";
            this.ra_conn_Off.UseVisualStyleBackColor = true;
            this.b_Read_RFID_Content.Location = new Point(0x18d, 0xaf);
            this.b_Read_RFID_Content.Margin = new Padding(2);
            this.b_Read_RFID_Content.Name = "b_Read_RFID_Content";
            this.b_Read_RFID_Content.Size = new Size(0xb5, 0x1b);
            this.b_Read_RFID_Content.TabIndex = 0x79;
            this.b_Read_RFID_Content.Text = "(0x24)Read RFID Content";
            this.b_Read_RFID_Content.UseVisualStyleBackColor = true;
            this.b_Read_RFID_Content.Click += new EventHandler(this.b_Read_RFID_Content_Click);
            this.b_Read_Date_and_Time.Location = new Point(0x18d, 0x2b);
            this.b_Read_Date_and_Time.Margin = new Padding(2);
            this.b_Read_Date_and_Time.Name = "b_Read_Date_and_Time";
            this.b_Read_Date_and_Time.Size = new Size(0xb5, 0x1b);
            this.b_Read_Date_and_Time.TabIndex = 0x7a;
            this.b_Read_Date_and_Time.Text = "(0x1D)Read Date and Time";
            this.b_Read_Date_and_Time.UseVisualStyleBackColor = true;
            this.b_Read_Date_and_Time.Click += new EventHandler(this.b_Read_Date_and_Time_Click);
            this.l_BitMapFactor.AutoSize = true;
            this.l_BitMapFactor.Location = new Point(9, 0x20c);
            this.l_BitMapFactor.Margin = new Padding(2, 0, 2, 0);
            this.l_BitMapFactor.Name = "l_BitMapFactor";
            this.l_BitMapFactor.Size = new Size(0x45, 12);
            this.l_BitMapFactor.TabIndex = 0x7b;
            this.l_BitMapFactor.Text = "BitMapFactor";
            this.t_BitMapFactor.Font = new Font("新細明體", 9f, FontStyle.Regular, GraphicsUnit.Point, 0x88);
            this.t_BitMapFactor.Location = new Point(0x53, 0x207);
            this.t_BitMapFactor.Name = "t_BitMapFactor";
            this.t_BitMapFactor.Size = new Size(0x2a, 0x16);
            this.t_BitMapFactor.TabIndex = 70;
            this.t_BitMapFactor.Text = "x";
            this.t_BitMapFactor.TextAlign = HorizontalAlignment.Right;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(0xc9, 0xac);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0xc5, 12);
            this.label3.TabIndex = 0x7c;
            this.label3.Text = "FW0044之後，Cali連切刀深度一起設";
            this.b_Used_Cassette_List.Location = new Point(0x18e, 0xce);
            this.b_Used_Cassette_List.Margin = new Padding(2);
            this.b_Used_Cassette_List.Name = "b_Used_Cassette_List";
            this.b_Used_Cassette_List.Size = new Size(0xb5, 0x1b);
            this.b_Used_Cassette_List.TabIndex = 0x7d;
            this.b_Used_Cassette_List.Text = "(0x29)Used Cassette List";
            this.b_Used_Cassette_List.UseVisualStyleBackColor = true;
            this.b_Used_Cassette_List.Click += new EventHandler(this.b_Used_Cassette_List_Click);
            this.t_MotoSpeed3.Location = new Point(0x1b1, 0x207);
            this.t_MotoSpeed3.Margin = new Padding(2);
            this.t_MotoSpeed3.Name = "t_MotoSpeed3";
            this.t_MotoSpeed3.Size = new Size(0x1c, 0x16);
            this.t_MotoSpeed3.TabIndex = 0x7f;
            this.t_MotoSpeed3.Text = resources.GetString("t_MotoSpeed3.Text");
            this.t_MotoSpeed3.TextAlign = HorizontalAlignment.Right;
            this.label4.AutoSize = true;
            this.label4.Location = new Point(0x17d, 0x20b);
            this.label4.Margin = new Padding(2, 0, 2, 0);
            this.label4.Name = "label4";
            this.label4.Size = new Size(0x35, 12);
            this.label4.TabIndex = 0x7e;
            this.label4.Text = "全切馬達";
            this.b_Read_BT_State.Location = new Point(0x18f, 0x13c);
            this.b_Read_BT_State.Margin = new Padding(2);
            this.b_Read_BT_State.Name = "b_Read_BT_State";
            this.b_Read_BT_State.Size = new Size(0xb5, 0x1b);
            this.b_Read_BT_State.TabIndex = 0x80;
            this.b_Read_BT_State.Text = "(0x20)Read BLE Module State";
            this.b_Read_BT_State.UseVisualStyleBackColor = true;
            this.b_Read_BT_State.Click += new EventHandler(this.b_Read_BT_State_Click);
            this.bRead_Factory_Device_Infomation.Location = new Point(0x18f, 0x1c8);
            this.bRead_Factory_Device_Infomation.Margin = new Padding(2);
            this.bRead_Factory_Device_Infomation.Name = "bRead_Factory_Device_Infomation";
            this.bRead_Factory_Device_Infomation.Size = new Size(0xb5, 0x1b);
            this.bRead_Factory_Device_Infomation.TabIndex = 0x81;
            this.bRead_Factory_Device_Infomation.Text = "(0x28)Read Factory Device Info.";
            this.bRead_Factory_Device_Infomation.UseVisualStyleBackColor = true;
            this.bRead_Factory_Device_Infomation.Click += new EventHandler(this.bRead_Factory_Device_Infomation_Click);
            this.b_Read_Hardware_Status.Location = new Point(0x18f, 0x1e7);
            this.b_Read_Hardware_Status.Margin = new Padding(2);
            this.b_Read_Hardware_Status.Name = "b_Read_Hardware_Status";
            this.b_Read_Hardware_Status.Size = new Size(0xb5, 0x1b);
            this.b_Read_Hardware_Status.TabIndex = 130;
            this.b_Read_Hardware_Status.Text = "(0x2C)Read Hardware Status";
            this.b_Read_Hardware_Status.UseVisualStyleBackColor = true;
            this.b_Read_Hardware_Status.Click += new EventHandler(this.b_Read_Hardware_Status_Click);
            this.b_Read_BLE_Display_State.Location = new Point(0x18f, 0x15b);
            this.b_Read_BLE_Display_State.Margin = new Padding(2);
            this.b_Read_BLE_Display_State.Name = "b_Read_BLE_Display_State";
            this.b_Read_BLE_Display_State.Size = new Size(0xb5, 0x1b);
            this.b_Read_BLE_Display_State.TabIndex = 0x83;
            this.b_Read_BLE_Display_State.Text = "(0x2E)Read BLE Display State";
            this.b_Read_BLE_Display_State.UseVisualStyleBackColor = true;
            this.b_Read_BLE_Display_State.Click += new EventHandler(this.b_Read_BLE_Display_State_Click);
            this.b_Set_BLE_Display_State.Location = new Point(0x18f, 0x17a);
            this.b_Set_BLE_Display_State.Margin = new Padding(2);
            this.b_Set_BLE_Display_State.Name = "b_Set_BLE_Display_State";
            this.b_Set_BLE_Display_State.Size = new Size(0xb5, 0x1b);
            this.b_Set_BLE_Display_State.TabIndex = 0x84;
            this.b_Set_BLE_Display_State.Text = "(0x2F)Set BLE Display State";
            this.b_Set_BLE_Display_State.UseVisualStyleBackColor = true;
            this.b_Set_BLE_Display_State.Click += new EventHandler(this.b_Set_BLE_Display_State_Click);
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x3c9, 0x27a);
            base.Controls.Add(this.b_Set_BLE_Display_State);
            base.Controls.Add(this.b_Read_BLE_Display_State);
            base.Controls.Add(this.b_Read_Hardware_Status);
            base.Controls.Add(this.bRead_Factory_Device_Infomation);
            base.Controls.Add(this.b_Read_BT_State);
            base.Controls.Add(this.t_MotoSpeed3);
            base.Controls.Add(this.label4);
            base.Controls.Add(this.b_Used_Cassette_List);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.t_BitMapFactor);
            base.Controls.Add(this.l_BitMapFactor);
            base.Controls.Add(this.b_Read_Date_and_Time);
            base.Controls.Add(this.b_Read_RFID_Content);
            base.Controls.Add(this.Connection);
            base.Controls.Add(this.t_MotoSpeed2);
            base.Controls.Add(this.t_MotoSpeed1);
            base.Controls.Add(this.cb_MaterialSize);
            base.Controls.Add(this.t_FCStep);
            base.Controls.Add(this.t_HCStep);
            base.Controls.Add(this.l_FCStep);
            base.Controls.Add(this.l_HCStep);
            base.Controls.Add(this.b_Set_Cutter_Depth);
            base.Controls.Add(this.b_Read_Cutter_Depth);
            base.Controls.Add(this.cb_Material);
            base.Controls.Add(this.cb_Show_Print_TxRx);
            base.Controls.Add(this.b_Read_Motor_Speed);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.l_Motor1);
            base.Controls.Add(this.b_Motor_Speed_Control);
            base.Controls.Add(this.b_EditPrintSize);
            base.Controls.Add(this.t_SetCaliV);
            base.Controls.Add(this.t_SetCaliH);
            base.Controls.Add(this.t_ReadCali);
            base.Controls.Add(this.t_SetCali);
            base.Controls.Add(this.b_Read_Calibration_Data);
            base.Controls.Add(this.b_Set_Calibration_Data);
            base.Controls.Add(this.l_Ver);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.t_FS);
            base.Controls.Add(this.coPS);
            base.Controls.Add(this.coFC);
            base.Controls.Add(this.coHC);
            base.Controls.Add(this.t_HB);
            base.Controls.Add(this.lHB);
            base.Controls.Add(this.t_Temp);
            base.Controls.Add(this.lTemp);
            base.Controls.Add(this.t_CD);
            base.Controls.Add(this.lCD);
            base.Controls.Add(this.t_Comp);
            base.Controls.Add(this.lComp);
            base.Controls.Add(this.lPS);
            base.Controls.Add(this.lFC);
            base.Controls.Add(this.lHC);
            base.Controls.Add(this.groupBox2);
            base.Controls.Add(this.groupBox1);
            base.Controls.Add(this.l_FT);
            base.Controls.Add(this.t_FT);
            base.Controls.Add(this.b_Set_Date_and_Time);
            base.Controls.Add(this.b_Set_BT_State);
            base.Controls.Add(this.b_Read_Statistics);
            base.Controls.Add(this.b_Read_System_Parameters);
            base.Controls.Add(this.b_Read_Unique_Code_of_Ribbon_Cassette);
            base.Controls.Add(this.b_Read_Font_Type_Information);
            base.Controls.Add(this.b_Read_Font_File_Information);
            base.Controls.Add(this.b_Read_MCU_Information);
            base.Controls.Add(this.b_Motor_Move_Control);
            base.Controls.Add(this.b_Set_System_Parameters);
            base.Controls.Add(this.b_Read_Machine_Status);
            base.Controls.Add(this.l_RecvMsg);
            base.Controls.Add(this.lSend);
            base.Controls.Add(this.t_Send);
            base.Controls.Add(this.lRecv);
            base.Controls.Add(this.t_Recv);
            base.Controls.Add(this.b_Heartbeat);
            base.Controls.Add(this.b_Machine_Reset);
            base.Controls.Add(this.l_Timer);
            base.Controls.Add(this.t_TimeOut);
            base.Controls.Add(this.LB1);
            base.Controls.Add(this.com_ComPortName);
            base.Margin = new Padding(2, 2, 2, 2);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "frm_ProtocolTest";
            this.Text = "frm_ProtocolTest";
            base.Load += new EventHandler(this.frm_ProtocolTest_Load);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.Connection.ResumeLayout(false);
            this.Connection.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
