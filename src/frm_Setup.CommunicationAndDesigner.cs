/*
 * Finishes a firmware update on the form, talks to a device over mySerialPort using framed
 * packets, runs a test print and lays out the form. After an update, RUN_Restart_and_ShowMsg
 * reports the result, removes auto-update files and logs the message that Get_UpdateVersionMessage
 * built in Common.MCU.sFWBMPUpdateMsgWriteBack. It then restarts the program, closes the form or
 * does nothing, depending on sFWID and the update type. Outgoing frames come from
 * AndroidSendCommand and incoming ones are assembled byte by byte by AndroidRxMessage in
 * SerialRxCB, which persists across calls. ReadDeviceVersion opens the port, sends one query,
 * polls for the reply and then disposes the port, so mySerialPort is only open for that exchange.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.IO;
using System.IO.Compression;
using ExtensionMethods;

namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        /// <summary>
        /// Static, so every frm_Setup instance shares the page index and the page array; elements
        /// start as default structs whose stIT arrays are null.
        /// </summary>
        public static int iSetupPage = 0;
        public static struct_SetupPage[] stS = new struct_SetupPage[MAX_SETUP_PAGE];

        private static int slaveAddr = 1;

        /// <summary>
        /// States of the receive parser in AndroidRxMessage, in the order a frame arrives: first
        /// start code, second start code, length high byte, length low byte, body, then the
        /// checksum byte.
        /// </summary>
        public enum SRCBState                       // mySerialPort 狀態
        {
            SRCBStateIdle = 0,
            SRCBStateWaitStart2,
            SRCBStateWaitLength1,
            SRCBStateWaitLength2,
            SRCBStateRxPacket,
            SRCBStateRxChecksum
        }

        /// <summary>
        /// Parser state kept between AndroidRxMessage calls, so a frame split over several Read
        /// calls is still assembled; srcbRxLength counts bytes stored including the two start
        /// codes, and srcbDesigredLength holds the length field.
        /// </summary>
        public struct T_SerialRxControlBlock        // mySerialPort 接收緩衝
        {
            public SRCBState srcbState;
            public int srcbRxLength;
            public int srcbDesigredLength;
            public byte[] srcbRxPacket;
        }

        /// <summary>
        /// The Deal* methods below move between these states: ReceiveException goes to Error, and
        /// both Error and Stop go to Quit.
        /// </summary>
        public enum DCBState   // 非M188FW更新狀態
        {
            DCBStateIdle = 0,
            DCBStateOpenFile,
            DCBStateUpdateRequest,
            DCBStateWaitEraseStorage,
            DCBStateSendFileInfo,
            DCBStateSendPacket,
            DCBStateReadResult,
            DCBStateDoWrite,
            DCBStateWaitMachineRestart,
            DCBStateQuit,
            DCBStateReceiveException,
            DCBStateError,
            DCBStateStop,
            DCBStateHeartbeat
        }

        public struct T_DataFormat
        {
            public System.IO.Ports.Parity dfParity;
            public System.IO.Ports.StopBits dfStopBits;
        }

        public struct T_MachineParameters    // 存放於M188的更新參數
        {
            public string mmpSourceFileName;
            public int[] mmpUpdateEntrySequence;
            public int mmpCodeDoWrite;
            public int mmpTimerInterval;
        }


        // timmer中使用的資料
        public struct T_DownloadControlBlock   // 非M188FW更新狀態寫入結構
        {
            public DCBState dcbState;
            public int dcbSubState;
            public int dcbT10mCounter;
            public int dcbPacketID;
            public int dcbErrorCode;
            public int dcbRetryCounter;
        }

        public struct struct_SetupPage
        {
            public int iSelectIndex;
            public struct_SetupItemUI[] stIT;
        }

        #region Restart and ShowMsg
        /// <summary>
        /// 機台重開, 顯示訊息
        /// </summary>
        private void RUN_Restart_and_ShowMsg()
        {
            // Refresh repaints at once because the rest of this method blocks the UI thread with
            // Sleep calls and modal message boxes.
            l_FirmwareUpdateStatus.Text = "UpdateOK".Lang();
            l_FirmwareUpdateStatus.Refresh();
            l_FirmwareDontPowerOffMessage.Text = "";
            l_FirmwareDontPowerOffMessage.Refresh();

            // 刪除autoupate的檔案
            if (frm_Main.stAutoUpdateFirmware.bActive == true)
            {
                // The file is deleted first and then the whole folder recursively; clearing
                // bActive stops a second call from deleting again or appending to the write-back
                // message.
                File.Delete(frm_Main.stAutoUpdateFirmware.sPath + @"\" + frm_Main.stAutoUpdateFirmware.sFileName);

                if (Directory.Exists(frm_Main.stAutoUpdateFirmware.sPath) == true)
                    Directory.Delete(frm_Main.stAutoUpdateFirmware.sPath, true);

                frm_Main.stAutoUpdateFirmware.bActive = false;
            }

            // The message is logged only while SQL is connected, then set to null, which makes the
            // next Get_UpdateVersionMessage start a fresh message instead of appending.
            if ((Common.SQL.bConn_OK == true) && (Common.MCU.sFWBMPUpdateMsgWriteBack != null))
            {
                Common.SQL_MSGLOG(Common.MCU.sFWBMPUpdateMsgWriteBack);
                Common.MCU.sFWBMPUpdateMsgWriteBack = null;
            }

            // Under a Debug or Release working path the method reports success and returns, so
            // none of the restart or close branches below run.
            if ((Common.CheckPROGNewVer.sShortPathWorking == "Debug") || (Common.CheckPROGNewVer.sShortPathWorking == "Release"))
            {
                Application.OpenForms[Name].Activate();
                MessageBox.Show("韌體更新成功，IDE Environment, 手動自行啟動", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                Application.OpenForms[Name].Activate();
                return;
            }
            // 升級M188 系統韌體成功後，自動 restart app.
            if ((Common.MCU.sFWID.Substring(2) == "80") && (UpdateSuccessful == true))
            {
                Application.OpenForms[Name].Activate();
                MessageBox.Show("韌體更新成功，重啟動程式", "Message", MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                Application.OpenForms[Name].Activate();
                Restart("");
                Application.Exit();
            }
            // 升級Printer/Cutter FW
            else if ((Common.MCU.sFWID.Substring(2) == "81") || (Common.MCU.sFWID.Substring(2) == "82") ||
                    (Common.MCU.sFWID.Substring(2) == "83") || (Common.MCU.sFWID.Substring(2) == "84") ||
                    (Common.MCU.sFWID.Substring(2) == "41") || (Common.MCU.sFWID.Substring(2) == "42") ||
                    (Common.MCU.sFWID.Substring(2) == "43") || (Common.MCU.sFWID.Substring(2) == "44"))
            {
                // For these IDs nothing happens when the update failed, and the form stays open.
                if (UpdateSuccessful == true)
                {
                    // Type 0 is the firmware part ("Part #1" in the write-back message): the COM
                    // port is disposed and the 3-second wait comes before the message box.
                    if (iUpdateType_FW_BMP == 0)    // 只更新FW. 機台不重新啟動.
                    {
                        Common.MCU.COMport.Dispose();
                        Thread.Sleep(3000);

                        Application.OpenForms[Name].Activate();
                        MessageBox.Show("FWUpdateOKTPRestart".Lang(), Common.MCU.sPrinterSN, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        Application.OpenForms[Name].Activate();

                        Close();
                    }
                    else if (frm_Main.stAutoUpdateFirmware.bAfterBMPUPDA_ResetMCU == true)
                    {
                        Common.Set_MachineReset();
                        Thread.Sleep(3000);

                        Application.OpenForms[Name].Activate();
                        MessageBox.Show("FWUpdateOKTPRestart".Lang(), Common.MCU.sPrinterSN, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        Application.OpenForms[Name].Activate();

                        Close();
                    }
                    else
                    {
                        // 沒autoBMP, 提前update, 不重開MCU, 不用子視窗restart
                        Close();
                    }
                }
            }
        }

       /// <summary>
       /// 取 Device update version and Write Back message.
       /// </summary>
        private void Get_UpdateVersionMessage()
        {
            // In automatic mode the text is appended, so the firmware and BMP parts of one update
            // share a line joined by ", ". For example, FWDB_sFirmwareVer "0102" is split into
            // "01" and "02" and appears as "V01.02".
            if (frm_Main.stAutoUpdateFirmware.bActive == true)
            {
                if (Common.MCU.sFWBMPUpdateMsgWriteBack == null)
                    Common.MCU.sFWBMPUpdateMsgWriteBack = "FW Update:[A](0x" + Common.MCU.sFWID.Right(2) + ")";
                else
                    Common.MCU.sFWBMPUpdateMsgWriteBack += ", ";

                if (iUpdateType_FW_BMP == 0)
                    Common.MCU.sFWBMPUpdateMsgWriteBack += "(Part #1: V" + Common.MCU.sFirmwareVer + " => V"
                                                               + Common.MCU.FWDB_sFirmwareVer.Substring(0, 2) + "."
                                                               + Common.MCU.FWDB_sFirmwareVer.Substring(2) + ")";
                else
                    Common.MCU.sFWBMPUpdateMsgWriteBack += "(Part #2: V" + Common.MCU.sBMP_Version.Substring(0, 2) + "."
                                                               + Common.MCU.sBMP_Version.Substring(2) + " => V"
                                                               + Common.MCU.BMPDB_sFirmwareVer.Substring(0, 2) + "."
                                                               + Common.MCU.BMPDB_sFirmwareVer.Substring(2) + ")";
            }
            else
            {
                // In manual mode the message is always overwritten, and the target is the selected
                // file's name after its last backslash; with no backslash, LastIndexOf gives -1
                // and the whole name is used.
                Common.MCU.sFWBMPUpdateMsgWriteBack = "FW Update:[M](0x" + Common.MCU.sFWID.Right(2) + ")";

                if (iUpdateType_FW_BMP == 0)
                    Common.MCU.sFWBMPUpdateMsgWriteBack += "(Part #1: V" + Common.MCU.sFirmwareVer;
                else
                    Common.MCU.sFWBMPUpdateMsgWriteBack += "(Part #2: V" + Common.MCU.sBMP_Version.Substring(0, 2) + "."
                                                               + Common.MCU.sBMP_Version.Substring(2);

                Common.MCU.sFWBMPUpdateMsgWriteBack += " => " + sFirmwareFullName.Substring(sFirmwareFullName.LastIndexOf(@"\") + 1) + ")";
            }
        }

        /// <summary>
        /// 程式重啟
        /// </summary>
        private void Restart(string sArg)
        {
            // The argument goes through a field because the thread start passes only one object,
            // the executable path, and run reads sRunArg from there.
            sRunArg = sArg;
            Thread runThread = new Thread(run);
            // This sleep runs on the caller's thread, so the UI blocks for one second before the
            // new process is started.
            Thread.Sleep(1000);
            runThread.Start(Application.ExecutablePath);
        }
        /// <summary>
        /// 執行程式檔
        /// </summary>
        /// <param name="exePath"></param>
        private void run(object exePath)
        {
            // Starts the executable given by exePath with sRunArg as its arguments and does not
            // wait for it.
            Process proc = new Process();
            proc.StartInfo.FileName = exePath.ToString();
            proc.StartInfo.Arguments = sRunArg;
            proc.Start();
        }
        #endregion

        #region Communication
        public void DealDCBStateReceiveException()
        {
            PrintErrorCode();
            DownloadCB.dcbState = DCBState.DCBStateError;
        }
        /// <summary>
        /// Error and Stop both reset the sub-state and retry counter before moving to Quit, so a
        /// later run starts from sub-state 0 with no retries counted.
        /// </summary>
        public void DealDCBStateError()
        {
            DownloadCB.dcbSubState = 0;
            DownloadCB.dcbRetryCounter = 0;
            DownloadCB.dcbState = DCBState.DCBStateQuit;
        }
        public void DealDCBStateStop()
        {
            DownloadCB.dcbSubState = 0;
            DownloadCB.dcbRetryCounter = 0;
            DownloadCB.dcbState = DCBState.DCBStateQuit;
        }

        /// <summary>
        /// 印出錯誤
        /// </summary>
        public void PrintErrorCode()
        {
            switch (DownloadCB.dcbErrorCode)
            {
                case 0x10:
                    
                    break;
                case 0x11:
                    
                    break;
                case 0x12:
                    
                    break;
                case 0x13:
                    
                    break;
                case 0x14:
                    
                    break;
                case 0x15:
                    
                    break;
                case 0x16:
                    
                    break;
                default:
                    string s = "unknow error: " + DownloadCB.dcbErrorCode.ToString();
                    
                    break;
            }
        }

        /// <summary>
        /// 禁用介面
        /// </summary>
        public void DisableComponentWhenActive() // 禁用介面
        {
            // Mirror image of EnableComponentWhenNotActive. The loops index b_Setup up to
            // MAX_SETUP_PANEL and the label arrays up to MAX_LABEL_ITEM, so those arrays must be
            // at least that long.
            bFormCloseDisable = false;

            // 選取韌體
            button_SelectFile.Enabled = false;

            for (int i = 0; i < MAX_SETUP_PANEL; i++)
                b_Setup[i].Enabled = false;

            for (int i = 0; i < MAX_LABEL_ITEM; i++)
            {
                l_lbl_item[i].Enabled = false;
                l_lbl_val[i].Enabled = false;
            }
        }
        /// <summary>
        /// 啟用介面
        /// </summary>
        public void EnableComponentWhenNotActive() // 啟用介面
        {
            bFormCloseDisable = true;

            // 選取韌體
            button_SelectFile.Enabled = true;

            for (int i = 0; i < MAX_SETUP_PANEL; i++)
                b_Setup[i].Enabled = true;

            for (int i = 0; i < MAX_LABEL_ITEM; i++)
            {
                l_lbl_item[i].Enabled = true;
                l_lbl_val[i].Enabled = true;
            }
        }

        /// <summary>
        /// 傳送Command給Android
        /// </summary>
        /// <param name="commandId"></param>
        /// <param name="dLength"></param>
        /// <param name="dataBuffer"></param>
        public void AndroidSendCommand(byte commandId, int dLength, byte[] dataBuffer)
        {
            byte[] packet;
            int index = 0;
            byte checksum = 0;

            // The 512-byte buffer holds 5 header bytes, the data and 1 checksum byte, so dLength
            // can be at most 506. A larger value throws outside the try, and the exception reaches
            // the caller.
            packet = new byte[0x200];

            packet[index++] = COMMAND_START_CODE_1;
            packet[index++] = COMMAND_START_CODE_2;
            // The length bytes are placeholders until the data has been copied and the final index
            // is known.
            packet[index++] = 0x00; // data length
            packet[index++] = 0x00;
            packet[index++] = commandId;

            if (dLength > 0)
            {
                for (int i = 0; i < dLength; i++)
                    packet[index++] = dataBuffer[i];
            }

            // Length counts the command id plus the data and excludes the start codes and the
            // length bytes. For example, dLength 3 leaves index at 8, so the length is 4 and is
            // written as 0x00, 0x04.
            packet[2] = (byte)(((index - 4) >> 8) & 0xFF);
            packet[3] = (byte)((index - 4) & 0xFF);

            // The XOR covers everything after the two start codes; AndroidRxMessage checks the
            // same range starting at index 2.
            for (int i = 2; i < index; i++) checksum ^= packet[i]; // + data length + command id + data array

            packet[index++] = checksum;

            // If Write throws, the exception is swallowed and flagIsSending is left true, because
            // the reset line is skipped.
            try
            {
                flagIsSending = true;
                mySerialPort.Write(packet, 0, index);
                flagIsSending = false;
            }
            catch { }
        }

        /// <summary>
        /// 接收Android回傳的Command
        /// </summary>
        /// <param name="receivePacket"></param>
        /// <returns>如果RC1281(Android)有Response, 則為true</returns>
        public bool AndroidRxMessage(ref byte[] receivePacket)
        {

            // Each call makes one Read and returns true at the first valid frame. Bytes after that
            // frame in the same read are not kept, because readBuffer is local.
            int i, j, k = 0;
            int iReceiveCount = 0;
            byte[] readBuffer = new byte[0x200];
            bool returnFlag = false;

            try
            {
                // SerialPort.Read blocks until data arrives or the read timeout expires; a timeout
                // throws, the catch swallows it and the method returns false.
                iReceiveCount = mySerialPort.Read(readBuffer, 0, readBuffer.Length);

                if (iReceiveCount > 0)
                {
                    while ((k < iReceiveCount) && (returnFlag == false))
                    {
                        byte data = readBuffer[k++];
                        switch (SerialRxCB.srcbState)
                        {
                            case SRCBState.SRCBStateIdle:         // 檢查起始碼為 0xFE
                                if (data == COMMAND_START_CODE_1)     // M188 header
                                    SerialRxCB.srcbState = SRCBState.SRCBStateWaitStart2;
                                break;
                            case SRCBState.SRCBStateWaitStart2:   // 檢查起始碼為 0x55
                                if (data == COMMAND_START_CODE_2)
                                {
                                    SerialRxCB.srcbState = SRCBState.SRCBStateWaitLength1;
                                    SerialRxCB.srcbRxLength = 0;
                                }
                                else
                                    SerialRxCB.srcbState = SRCBState.SRCBStateIdle;
                                break;
                            case SRCBState.SRCBStateWaitLength1:  // 檢查高位數長度
                                // The receive buffer is allocated on the first frame and reused
                                // after that. The start codes are written back so that
                                // receivePacket holds the whole frame from index 0, with the
                                // command id at index 4.
                                SerialRxCB.srcbDesigredLength = data;
                                if (SerialRxCB.srcbRxPacket == null)
                                    SerialRxCB.srcbRxPacket = new byte[0x200];
                                SerialRxCB.srcbRxPacket[0] = COMMAND_START_CODE_1;
                                SerialRxCB.srcbRxPacket[1] = COMMAND_START_CODE_2;
                                SerialRxCB.srcbRxLength = 2;
                                SerialRxCB.srcbRxPacket[SerialRxCB.srcbRxLength++] = data;
                                SerialRxCB.srcbState = SRCBState.SRCBStateWaitLength2;
                                break;
                            case SRCBState.SRCBStateWaitLength2:   // 檢查低位數長度
                                SerialRxCB.srcbDesigredLength = SerialRxCB.srcbDesigredLength * 256 + data;
                                // A length whose body, after the 4 header and length bytes, would
                                // not fit the 512-byte buffer is dropped and the parser goes back
                                // to hunting for 0xFE.
                                if (SerialRxCB.srcbDesigredLength + 4 > 512)   // the maximum buffer size is 512 bytes 
                                { SerialRxCB.srcbState = SRCBState.SRCBStateIdle; }
                                else
                                {
                                    SerialRxCB.srcbRxPacket[SerialRxCB.srcbRxLength++] = data;
                                    SerialRxCB.srcbState = SRCBState.SRCBStateRxPacket;
                                }
                                break;
                            case SRCBState.SRCBStateRxPacket:   // 將rx數值放到srcbRxPacket
                                // A frame is complete when the stored count reaches length + 4.
                                // For example, length 1 needs 2 start bytes, 2 length bytes and 1
                                // command byte, 5 in all, before the checksum.
                                SerialRxCB.srcbRxPacket[SerialRxCB.srcbRxLength++] = data;

                                if (SerialRxCB.srcbRxLength >= SerialRxCB.srcbDesigredLength + 4)
                                    SerialRxCB.srcbState = SRCBState.SRCBStateRxChecksum;
                                break;
                            case SRCBState.SRCBStateRxChecksum:  // 檢查checksum
                                byte chksum = 0;
                                // The XOR runs from index 2 to the last stored byte, matching the
                                // sender; the checksum byte itself is never stored. On a mismatch
                                // the frame is dropped and the parser waits for a new start code.
                                for (i = 2; i < SerialRxCB.srcbRxLength; i++)
                                    chksum ^= SerialRxCB.srcbRxPacket[i];

                                if (chksum == data)
                                {
                                    // receivePacket must hold srcbRxLength bytes;
                                    // ReadDeviceVersion passes a 128-byte buffer.
                                    for (j = 0; j < SerialRxCB.srcbRxLength; j++)
                                        receivePacket[j] = SerialRxCB.srcbRxPacket[j];
                                    returnFlag = true; // use flag for return statement
                                    SerialRxCB.srcbState = SRCBState.SRCBStateIdle;
                                }
                                else
                                    SerialRxCB.srcbState = SRCBState.SRCBStateIdle;
                                break;
                        }
                    }
                }
            }
            catch { }

            return returnFlag;
        }

        private bool ReadDeviceVersion(EventArgs e)
        {
            byte[] myRxBuffer = new byte[128];
            int delayCounter = 0;
            bool retValue = false;

            InitialSerialPort();  //Android    
            try
            {
                // If Open fails, a message box is shown but the polling below still runs; every
                // Read then throws, so the method reports a link error.
                mySerialPort.Open();
                AndroidSendCommand(COMMAND_ID_READ_MCU_INFO, 0, null);
            }
            catch (Exception ex) { MessageBox.Show("This port has been occupied, please check it again.\r\n" + ex.ToString(), "Error"); }

            Thread.Sleep(1);

            delayCounter = 0;
            // Each pass is one Read call, so the wait depends on the port read timeout, and
            // the limit of 50 only caps the number of attempts. If Open failed, every Read
            // throws into the catch and the loop just counts down.
            while (delayCounter < 50)
            {
                if (AndroidRxMessage(ref myRxBuffer) == true)
                {
                    // Only the reply command id is accepted. For example, bytes 25 to 30 of 1, 5,
                    // 0, 200, 3, 9 produce "V01.05 - 0200/03/09".
                    if (myRxBuffer[4] == COMMAND_ID_REPLY_MCU_INFO)
                    {
                        string sTemp = "V" + myRxBuffer[25].ToString("D2") + "." + myRxBuffer[26].ToString("D2");
                        sTemp += " - " + (myRxBuffer[27] * 256 + myRxBuffer[28]).ToString("D4") + "/" + myRxBuffer[29].ToString("D2") + "/" + myRxBuffer[30].ToString("D2");
                        l_FirmwareUpdateStatus.Text = sTemp;
                        retValue = true;
                        break;
                    }
                    else
                        l_FirmwareUpdateStatus.Text = "Device link error!";
                }
                delayCounter++;
            }
            // A successful reply leaves the loop by break with the counter below 50, so this text
            // only appears after all 50 attempts fail.
            if (delayCounter >= 50)
                l_FirmwareUpdateStatus.Text = "Device link error! (timeDelay >= 50)";

            // Dispose closes the port, so this loop normally makes one pass; the body is skipped
            // if the port was never opened.
            while (mySerialPort.IsOpen)
            {
                mySerialPort.DiscardInBuffer();
                mySerialPort.DiscardOutBuffer();
                mySerialPort.Dispose();
                Thread.Sleep(1);
            }
            return retValue;
        }
		#endregion

		#region 試印方法
		private void b_PRCALI_Click(object sender, EventArgs e) // Test Print
        {
            PR_Segment tempseg = new PR_Segment();
            struct_Seg stTemp = new struct_Seg();

            // The calibration file name is built from the print type and MS settings, with the
            // "^F:" prefix, as a single-line segment.
            stTemp.sText = @"^F:dat/CALI/CALI" + frm_Main.stSet.iPrintType + frm_Main.stSet.MS + ".Json";
            stTemp.iCalc_nLine = 1;
            stTemp.Line = new struct_SegLine[stTemp.iCalc_nLine];

            // The test print runs only when a COM port name is set; the port is opened if needed
            // and closed afterwards. "Finish" is shown in every case.
            if (Common.MCU.sComPortName != "")
            {
                if (!Common.MCU.COMport.IsOpen) Common.MCU.COMport.Open();
                frm_Print.PR_One_Seg(stTemp, tempseg, null, 0, 0, true, false, 10.0, null, null, null);

                Common.MCU.COMport.Close();
            }


            MessageBox.Show("Finish");
        }
		#endregion
		#region UI

		// Form調整
		protected override void Dispose(bool disposing)
        {
            // Disposes the designer container that owns components such as timer_T10mSecond, then
            // lets the base form dispose the rest.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }


		/// <summary>
		/// Only l_UnderConstruction and pic_Back are added to the form's Controls here; the other
		/// controls are created and wired to handlers but not placed on the form. timer_T10mSecond
		/// gets a 10 ms interval and is left disabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.b_SegLengthAuto = new System.Windows.Forms.Button();
			this.t_SegLength = new System.Windows.Forms.TextBox();
			this.t_SegLength_Min = new System.Windows.Forms.TextBox();
			this.l_SegLength = new System.Windows.Forms.Label();
			this.l_SegLength_Min = new System.Windows.Forms.Label();
			this.l_SegLengthmm = new System.Windows.Forms.Label();
			this.l_SegLengthmm_Min = new System.Windows.Forms.Label();
			this.l_SegLengthRange = new System.Windows.Forms.Label();
			this.pic_Back = new System.Windows.Forms.PictureBox();
			this.l_Range = new System.Windows.Forms.Label();
			this.b_Range = new System.Windows.Forms.Button();
			this.l_Line = new System.Windows.Forms.Label();
			this.l_UnderConstruction = new System.Windows.Forms.Label();
			this.timer_T10mSecond = new System.Windows.Forms.Timer(this.components);
			((System.ComponentModel.ISupportInitialize)(this.pic_Back)).BeginInit();
			this.SuspendLayout();
			// 
			// b_SegLengthAuto
			// 
			this.b_SegLengthAuto.Location = new System.Drawing.Point(72, 70);
			this.b_SegLengthAuto.Name = "b_SegLengthAuto";
			this.b_SegLengthAuto.Size = new System.Drawing.Size(38, 22);
			this.b_SegLengthAuto.TabIndex = 7;
			this.b_SegLengthAuto.Text = "b_SegLengthAuto";
			this.b_SegLengthAuto.UseVisualStyleBackColor = true;
			this.b_SegLengthAuto.Visible = false;
			this.b_SegLengthAuto.Click += new System.EventHandler(this.b_SegLengthAuto_Click);
			// 
			// t_SegLength
			// 
			this.t_SegLength.Location = new System.Drawing.Point(19, 71);
			this.t_SegLength.Name = "t_SegLength";
			this.t_SegLength.Size = new System.Drawing.Size(45, 22);
			this.t_SegLength.TabIndex = 6;
			this.t_SegLength.Text = "20";
			this.t_SegLength.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.t_SegLength.MouseClick += new System.Windows.Forms.MouseEventHandler(this.t_SegLength_MouseClick);
			this.t_SegLength.TextChanged += new System.EventHandler(this.t_SegLength_TextChanged);
			this.t_SegLength.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.t_SegLength_KeyPress);
			this.t_SegLength.Leave += new System.EventHandler(this.t_SegLength_Leave);
			// 
			// t_SegLength_Min
			// 
			this.t_SegLength_Min.Location = new System.Drawing.Point(19, 71);
			this.t_SegLength_Min.Name = "t_SegLength_Min";
			this.t_SegLength_Min.Size = new System.Drawing.Size(45, 22);
			this.t_SegLength_Min.TabIndex = 6;
			this.t_SegLength_Min.Text = "20";
			this.t_SegLength_Min.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.t_SegLength_Min.TextChanged += new System.EventHandler(this.t_SegLength_Min_TextChanged);
			this.t_SegLength_Min.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.t_SegLength_Min_KeyPress);
			this.t_SegLength_Min.Leave += new System.EventHandler(this.t_SegLength_Min_Leave);
			// 
			// l_SegLength
			// 
			this.l_SegLength.AutoSize = true;
			this.l_SegLength.Location = new System.Drawing.Point(21, 50);
			this.l_SegLength.Name = "l_SegLength";
			this.l_SegLength.Size = new System.Drawing.Size(33, 12);
			this.l_SegLength.TabIndex = 5;
			this.l_SegLength.Text = "label1";
			this.l_SegLength.Visible = false;
			// 
			// l_SegLength_Min
			// 
			this.l_SegLength_Min.AutoSize = true;
			this.l_SegLength_Min.Location = new System.Drawing.Point(21, 50);
			this.l_SegLength_Min.Name = "l_SegLength";
			this.l_SegLength_Min.Size = new System.Drawing.Size(33, 12);
			this.l_SegLength_Min.TabIndex = 5;
			this.l_SegLength_Min.Text = "label1";
			this.l_SegLength_Min.Visible = false;
			// 
			// l_SegLengthmm
			// 
			this.l_SegLengthmm.AutoSize = true;
			this.l_SegLengthmm.Location = new System.Drawing.Point(21, 50);
			this.l_SegLengthmm.Name = "l_SegLengthmm";
			this.l_SegLengthmm.Size = new System.Drawing.Size(33, 12);
			this.l_SegLengthmm.TabIndex = 5;
			this.l_SegLengthmm.Text = "label1";
			this.l_SegLengthmm.Visible = false;
			// 
			// l_SegLengthmm_Min
			// 
			this.l_SegLengthmm_Min.AutoSize = true;
			this.l_SegLengthmm_Min.Location = new System.Drawing.Point(21, 50);
			this.l_SegLengthmm_Min.Name = "l_SegLengthmm";
			this.l_SegLengthmm_Min.Size = new System.Drawing.Size(33, 12);
			this.l_SegLengthmm_Min.TabIndex = 5;
			this.l_SegLengthmm_Min.Text = "label1";
			this.l_SegLengthmm_Min.Visible = false;
			// 
			// l_SegLengthRange
			// 
			this.l_SegLengthRange.AutoSize = true;
			this.l_SegLengthRange.Location = new System.Drawing.Point(21, 50);
			this.l_SegLengthRange.Name = "l_SegLengthRange";
			this.l_SegLengthRange.Size = new System.Drawing.Size(33, 12);
			this.l_SegLengthRange.TabIndex = 5;
			this.l_SegLengthRange.Text = "label1";
			this.l_SegLengthRange.Visible = false;
			// 
			// pic_Back
			// 
			this.pic_Back.Location = new System.Drawing.Point(82, 105);
			this.pic_Back.Margin = new System.Windows.Forms.Padding(2);
			this.pic_Back.Name = "pic_Back";
			this.pic_Back.Size = new System.Drawing.Size(41, 29);
			this.pic_Back.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pic_Back.TabIndex = 4;
			this.pic_Back.TabStop = false;
			this.pic_Back.Visible = false;
			this.pic_Back.Click += new System.EventHandler(this.pic_Back_Click);
			// 
			// l_Range
			// 
			this.l_Range.AutoSize = true;
			this.l_Range.BackColor = System.Drawing.Color.Transparent;
			this.l_Range.Location = new System.Drawing.Point(215, 50);
			this.l_Range.Name = "l_Range";
			this.l_Range.Size = new System.Drawing.Size(33, 12);
			this.l_Range.TabIndex = 8;
			this.l_Range.Text = "label1";
			// 
			// b_Range
			// 
			this.b_Range.Location = new System.Drawing.Point(254, 45);
			this.b_Range.Name = "b_Range";
			this.b_Range.Size = new System.Drawing.Size(38, 22);
			this.b_Range.TabIndex = 9;
			this.b_Range.Text = "button1";
			this.b_Range.UseVisualStyleBackColor = true;
			this.b_Range.Click += new System.EventHandler(this.b_Range_Click);
			// 
			// l_Line
			// 
			this.l_Line.AutoSize = true;
			this.l_Line.BackColor = System.Drawing.Color.Transparent;
			this.l_Line.Location = new System.Drawing.Point(215, 76);
			this.l_Line.Name = "l_Line";
			this.l_Line.Size = new System.Drawing.Size(33, 12);
			this.l_Line.TabIndex = 11;
			this.l_Line.Text = "label1";
			// 
			// l_UnderConstruction
			// 
			this.l_UnderConstruction.AutoSize = true;
			this.l_UnderConstruction.Location = new System.Drawing.Point(64, 45);
			this.l_UnderConstruction.Name = "l_UnderConstruction";
			this.l_UnderConstruction.Size = new System.Drawing.Size(50, 12);
			this.l_UnderConstruction.TabIndex = 5;
			this.l_UnderConstruction.Text = "建構中...";
			// 
			// timer_T10mSecond
			// 
			this.timer_T10mSecond.Interval = 10;
			this.timer_T10mSecond.Tick += new System.EventHandler(this.timer_T10mSecond_Tick);
			// 
			// frm_Setup
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(444, 215);
			this.Controls.Add(this.l_UnderConstruction);
			this.Controls.Add(this.pic_Back);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frm_Setup";
			this.Text = "frm_Setup";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_Setup_FormClosing);
			this.Load += new System.EventHandler(this.frm_Setup_Load);
			this.Resize += new System.EventHandler(this.frm_Setup_Resize);
			((System.ComponentModel.ISupportInitialize)(this.pic_Back)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
