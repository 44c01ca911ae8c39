/*
 * Sends an update file to a connected machine through a state machine kept in DownloadCB, advanced
 * by one handler per timer tick. Most handlers send a command in sub-state 0 and poll for the
 * reply in sub-state 1. An acknowledgment with status 0 moves on, status 23 resends the command,
 * other statuses or replies go to an exception or error state, and ten silent ticks time out. The
 * run opens the file, requests the update, checks storage, sends the 128-byte header, sends the
 * body packet by packet, then checks, writes and waits for the restart before quitting. Quit stops
 * the timer and releases the file and the serial port.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace BriroNix
{
    public partial class frm_Setup : Form
    {
        /// <summary>
        /// Lets the user pick the update file. Its full path goes to sFirmwareFullName, which
        /// DealDCBStateOpenFile reads later, and the start button is enabled only after the dialog
        /// is confirmed with OK.
        /// </summary>
        private void button_SelectFile_Click(object sender, EventArgs e)
        {
            // 選擇要下傳的檔案
            OpenFileDialog openFileDialog1 = new OpenFileDialog();

            openFileDialog1.Title = "Select file";
            openFileDialog1.InitialDirectory = @".\";
            // The filter string is taken as is from the first machine parameter set, so it must be
            // in the description|pattern form or setting Filter throws.
            openFileDialog1.Filter = MachineParameter[0].mmpSourceFileName;
            if (openFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // SafeFileName holds only the name, for display; the full path kept in the next
                // line is the one opened.
                l_FirmwareFileName.Text = openFileDialog1.SafeFileName;
                sFirmwareFullName = openFileDialog1.FileName;
                button_Active.Enabled = true;
            }
        }

        /// <summary>
        /// Starting the timer while DownloadCB is in Idle begins a full run: the first tick clears
        /// the manual stop flag and the next tick opens the file.
        /// </summary>
        public void StartTimer()
        {
            timer_T10mSecond.Start();
        }

        /// <summary>
        /// Before stopping, waits for flagIsSending to go false, pumping Windows messages with
        /// DoEvents so the form keeps handling events meanwhile; the loop ends only once the flag
        /// clears.
        /// </summary>
        public void StopTimer()
        {
            while (flagIsSending == true)
            {
                Thread.Sleep(1);
                Application.DoEvents();
            }
            timer_T10mSecond.Stop();
        }

        /// <summary>
        /// Runs one step of the download per tick. Each handler does a bounded amount of work and
        /// stores where to continue in dcbState and dcbSubState, so the UI thread is free between
        /// steps. The status label is set before the handler runs, so a handler can replace it with
        /// a more specific message.
        /// </summary>
        private void timer_T10mSecond_Tick(object sender, EventArgs e)
        {
            switch (DownloadCB.dcbState)
            {
                // Idle clears any earlier manual stop and the timeout counter, so a run started
                // after a stop does not quit at once; the file is opened on the next tick.
                case DCBState.DCBStateIdle:
                    flagManualStop = false;
                    DownloadCB.dcbT10mCounter = 0;
                    DownloadCB.dcbState = DCBState.DCBStateOpenFile;
                    DownloadCB.dcbSubState = 0;
                    break;

                case DCBState.DCBStateOpenFile:
                    l_FirmwareUpdateStatus.Text = "OpenFile";
                    DealDCBStateOpenFile();
                    break;

                case DCBState.DCBStateUpdateRequest:
                    l_FirmwareUpdateStatus.Text = "RequestUpdate";
                    DealDCBStateRequestUpdate();
                    break;

                case DCBState.DCBStateWaitEraseStorage:
                    l_FirmwareUpdateStatus.Text = "StorageErased";
                    DealDCBStateWaitStorageErased();
                    break;

                case DCBState.DCBStateSendFileInfo:
                    l_FirmwareUpdateStatus.Text = "SendFileInfo";
                    DealDCBStateSendFileInfo();
                    break;

                // SendPacket writes its own status text, with the percentage done, after each
                // acknowledged packet.
                case DCBState.DCBStateSendPacket:
                    DealDCBStateSendPacket();
                    break;

                // The start button is greyed and disabled on every tick spent on the result check,
                // so it cannot be pressed while the result is awaited.
                case DCBState.DCBStateReadResult:
                    button_Active.BackColor = Color.Gray;
                    button_Active.Enabled = false;
                    button_Active.Text = "waiting...";
                    DealDCBStateReadResult();
                    break;

                case DCBState.DCBStateDoWrite:
                    l_FirmwareUpdateStatus.Text = "DoWrite";
                    DealDCBStateDoWrite();
                    break;

                case DCBState.DCBStateHeartbeat:
                    DealDCBStateHeartbeat();
                    break;

                // Ticks in this state do nothing.
                case DCBState.DCBStateWaitMachineRestart:
                    break;

                case DCBState.DCBStateQuit:
                    DealDCBStateQuit();
                    break;

                case DCBState.DCBStateReceiveException:
                    l_FirmwareUpdateStatus.Text = "ReceiveException";
                    DealDCBStateReceiveException();
                    break;

                case DCBState.DCBStateError:
                    l_FirmwareUpdateStatus.Text = "Error";
                    DealDCBStateError();
                    break;

                case DCBState.DCBStateStop:
                    l_FirmwareUpdateStatus.Text = "Stop";
                    DealDCBStateStop();
                    break;
            }
        }

        /// <summary>
        /// Chooses the update type from the file ending and sets the entry sequence the request
        /// step will send. It then opens the file, reads its 128-byte header and checks the packet
        /// size. Success moves to UpdateRequest; any failure moves to Error. The stream and reader
        /// opened here stay open across ticks and are closed after the last packet, on a
        /// SendFileInfo timeout, or in Quit.
        /// </summary>
        public void DealDCBStateOpenFile()
        {
            bool FileExist;
            string mName;
            string FullFileName;

            FullFileName = sFirmwareFullName;
            FileExist = false;
            mName = "";

            // A .bin file takes its type not from the selected path but from
            // stAutoUpdateFirmware.sFileName, which must not be null here. Right compares the last
            // n characters, so each count must equal the length of the ending including its dot;
            // for example, ".mebls" needs 6.
            if (MyExtensions.Right(sFirmwareFullName, 4) == ".bin")
            {
                // A name with "BM" anywhere in it, its start included, gives type 1.
                if (frm_Main.stAutoUpdateFirmware.sFileName.IndexOf("BM") >= 0)
                    iUpdateType_FW_BMP = 1;
                else
                    iUpdateType_FW_BMP = 0;
            }
            else if ((MyExtensions.Right(sFirmwareFullName, 4) == ".me1") ||
                     (MyExtensions.Right(sFirmwareFullName, 7) == ".scme1H") ||
                     (MyExtensions.Right(sFirmwareFullName, 8) == ".scme1sH") ||
                     (MyExtensions.Right(sFirmwareFullName, 4) == ".me1") ||
                     (MyExtensions.Right(sFirmwareFullName, 5) == ".me2T"))
            {
                // Type 0 selects the first entry of each command table (UPDATE_REQUEST,
                // SEND_FILE_PACKET and the others) for the rest of the run.
                iUpdateType_FW_BMP = 0;
            }
            else if ((MyExtensions.Right(sFirmwareFullName, 5) == ".mebl") ||
                     (MyExtensions.Right(sFirmwareFullName, 6) == ".mebls")) 
            {
                // Type 1 from these endings also sets bAfterBMPUPDA_ResetMCU in the shared
                // auto-update settings; a type 1 .bin file does not set it.
                iUpdateType_FW_BMP = 1;
                frm_Main.stAutoUpdateFirmware.bAfterBMPUPDA_ResetMCU = true;
            }
            else
            {
                // An unknown ending leaves iUpdateType_FW_BMP as an earlier run left it and swaps
                // the path for a fixed name, so File.Exists is normally false and the run goes to
                // Error.
                MessageBox.Show("無法處理的副檔名");
                FullFileName = "oooxxx.xxx";
            }

            // The entry sequence is four 16-bit values. Only element 2, and for type 1 element 3,
            // are set here; the others keep whatever MachineParameter[0] already holds.
            if (iUpdateType_FW_BMP == 0)
            {
                MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
            }
            else
            {
                MachineParameter[0].mmpUpdateEntrySequence[2] = 34420;

                // Element 3 changes only for the machine IDs listed in these two tests; for any
                // other ID it keeps its earlier value.
                if (
                    (Common.MCU.sFWID == "ET81") || (Common.MCU.sFWID == "ET83") ||
                    (Common.MCU.sFWID == "ET41") || (Common.MCU.sFWID == "ET43") 
                )
                {
                    MachineParameter[0].mmpUpdateEntrySequence[3] = 2082;
                }

                if (
                    (Common.MCU.sFWID == "ET82") || (Common.MCU.sFWID == "ET84") ||
                    (Common.MCU.sFWID == "ET42") || (Common.MCU.sFWID == "ET44") 
                )
                {
                    MachineParameter[0].mmpUpdateEntrySequence[3] = 2083;
                }
            }

            // If the file is missing, FileExist stays false, nothing is opened and the run goes to
            // Error.
            if (File.Exists(FullFileName))
            {
                FWStream = File.Open(FullFileName, FileMode.Open, FileAccess.Read);
                totalDataLength = (int)FWStream.Length;
                FWBReader = new System.IO.BinaryReader(FWStream);
                FWBReader.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
                // The first 128 bytes are the header: a big-endian 32-bit length at offset 0, a
                // 16-bit packet size at 4, a 16-bit packet count at 6, and a zero-terminated name
                // from offset 32. The same bytes are sent unchanged by SendFileInfo.
                FWBReader.Read(downloadData, 0, 128);

                // Example: header bytes 00 01 86 A0 give 0*16777216 + 1*65536 + 134*256 + 160 =
                // 100000.
                fileLength = downloadData[0] * 16777216 + (downloadData[1] << 16) + (downloadData[2] << 8) + downloadData[3];
                packetSize = downloadData[4] * 256 + downloadData[5];
                // Example: bytes 4 to 7 of 01 00 00 14 give a packetSize of 256 and a totalPacket
                // of 20.
                totalPacket = downloadData[6] * 256 + downloadData[7];

                // A packet is read whole, with its 4 extra bytes, into downloadData, so a packetSize
                // in the header that leaves no room for them in that buffer is rejected.
                if (packetSize + 4 > downloadData.Length)
                {
                    MessageBox.Show("packetSize > downloadData.Length Error!");
                    FileExist = false;
                }
                else
                {
                    // Collects the name bytes from offset 32 up to the first zero byte, one
                    // character per byte.
                    for (int i = 0; downloadData[32 + i] != 0; i++)
                    {
                        mName += Convert.ToChar(downloadData[32 + i]);
                    }
                    FileExist = true;
                }
            }

            // On success the sub-state and retry counter are reset, so the request step starts by
            // sending.
            if (FileExist == true)
            {
                DownloadCB.dcbSubState = 0;
                DownloadCB.dcbRetryCounter = 0;
                DownloadCB.dcbState = DCBState.DCBStateUpdateRequest;
            }
            else
            {
                DownloadCB.dcbState = DCBState.DCBStateError;
                DownloadCB.dcbState = DCBState.DCBStateError;
            }
        }

        /// <summary>
        /// Sends the entry sequence as an update request and waits for the acknowledgment. Unlike
        /// the later steps, any non-zero status here, 23 included, goes to ReceiveException instead
        /// of resending.
        /// </summary>
        public void DealDCBStateRequestUpdate()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0: // 要求機台進入下載模式
                    {
                        int i, j;
                        byte[] sendBuffer = new byte[512];

                        // A manual stop is checked only in sub-state 0, before a command goes out,
                        // so a stop made during a wait takes effect at the next sub-state 0.
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        // Packs each 16-bit entry high byte first, so four entries give j = 8
                        // bytes; for example, 258 becomes the bytes 1 and 2.
                        j = 0;
                        for (i = 0; i < 4; i++)
                        {
                            sendBuffer[j++] = (byte)((MachineParameter[0].mmpUpdateEntrySequence[i] >> 8) & 0xff);
                            sendBuffer[j++] = (byte)(MachineParameter[0].mmpUpdateEntrySequence[i] & 0xff);
                        }
                        // UPDATE_REQUEST is indexed by the update type, so type 0 and type 1 send
                        // different request commands with the same 8-byte payload.
                        AndroidSendCommand(UPDATE_REQUEST[iUpdateType_FW_BMP], j, sendBuffer);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    // The reply's command ID is read from index 4 and its status from index 5. A
                    // false return counts as no reply for this tick.
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbState = DCBState.DCBStateWaitEraseStorage;
                            }
                            else
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        // Each empty poll uses one tick, and ten in a row without a reply end the
                        // run in Error.
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends CHECK_STORAGE, with no payload, and waits for the acknowledgment. A status of 23
        /// sends the check again on the next tick, and this repeats until status 0 or another
        /// status arrives.
        /// </summary>
        public void DealDCBStateWaitStorageErased()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        AndroidSendCommand(CHECK_STORAGE[iUpdateType_FW_BMP], 0, null);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                DownloadCB.dcbState = DCBState.DCBStateSendFileInfo;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                            else if (rxBuffer[5] == 23)
                            {
                                // Status 23 only goes back to sub-state 0, so the same command is
                                // sent again on the next tick with a fresh timeout.
                                // dcbRetryCounter is not raised, so these resends are not counted.
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbSubState = 0;
                                Thread.Sleep(1);
                            }
                            else
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbPacketID = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the 128-byte header that is still in downloadData from OpenFile. This step must
        /// come before any packet is read, because SendPacket reuses downloadData for packet bytes.
        /// </summary>
        public void DealDCBStateSendFileInfo()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        int i, j;
                        byte[] sendBuffer = new byte[512];

                        j = 0;
                        // Copies the header byte for byte, so j ends at 128.
                        for (i = 0; i < 128; i++)
                        {
                            sendBuffer[j++] = downloadData[i];
                        }
                        AndroidSendCommand(SEND_FILE_INFO[iUpdateType_FW_BMP], j, sendBuffer);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                // The start time is taken when the header is accepted and is the
                                // base of the remaining-time estimate in SendPacket.
                                dtStartDownload = System.DateTime.Now;
                                DownloadCB.dcbPacketID = 0;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbState = DCBState.DCBStateSendPacket;
                            }
                            else if (rxBuffer[5] == 23)
                            {
                                // A resend on status 23 still sends the header, since no packet
                                // has been read into downloadData yet.
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbSubState = 0;
                                Thread.Sleep(1);
                            }
                            else
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbRetryCounter = 0;
                            // A timeout here goes back to Idle, which restarts the whole sequence
                            // from OpenFile instead of reporting an error. OpenFile opens the file
                            // again, so it is closed first.
                            FWBReader.Close();
                            FWStream.Close();
                            DownloadCB.dcbState = DCBState.DCBStateIdle;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends one packet for each acknowledgment. Sub-state 0 reads packet dcbPacketID from the
        /// file and sends it. Sub-state 1 waits for the reply, updates the progress display, and
        /// then either returns to sub-state 0 for the next packet or, after the last packet, closes
        /// the file and moves to ReadResult.
        /// </summary>
        public void DealDCBStateSendPacket()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        int i, j, sizeToSend;
                        int offset;
                        byte[] sendBuffer = new byte[512];

                        j = 0;

                        // Packets follow the 128-byte header back to back, each packetSize + 4
                        // bytes long. Example: a packetSize of 256 gives a stride of 260, so
                        // packet 2 starts at 2*260+128 = 648.
                        offset = DownloadCB.dcbPacketID * (packetSize + 4) + 128;
                        if ((totalDataLength) >= (offset + (packetSize + 4)))
                        {
                            sizeToSend = (packetSize + 4);
                        }
                        else
                        {
                            // Only a short final packet takes whatever remains of the file. For
                            // example, a 1000-byte file with a stride of 260 has packet 3 at
                            // offset 908, so 92 bytes are sent.
                            sizeToSend = (totalDataLength) - offset;
                        }

                        // The payload starts with a 4-byte prefix: the packet ID, then sizeToSend
                        // - 4, each as a big-endian 16-bit value. For the 92-byte packet above,
                        // the second field is 88.
                        sendBuffer[j++] = (byte)((DownloadCB.dcbPacketID >> 8) & 0xff);
                        sendBuffer[j++] = (byte)(DownloadCB.dcbPacketID & 0xff);
                        sendBuffer[j++] = (byte)(((sizeToSend - 4) >> 8) & 0xff);
                        sendBuffer[j++] = (byte)((sizeToSend - 4) & 0xff);

                        FWBReader.BaseStream.Seek(offset, System.IO.SeekOrigin.Begin);
                        // The read fills downloadData from index 0; the size check in OpenFile
                        // ensures that packetSize + 4 bytes fit in it.
                        FWBReader.Read(downloadData, 0, sizeToSend);
                                
                        for (i = 0; i < sizeToSend; i++)
                        {
                            sendBuffer[j++] = downloadData[i];
                        }
                        // When the command goes out, j is 4 + sizeToSend.
                        AndroidSendCommand(SEND_FILE_PACKET[iUpdateType_FW_BMP], j, sendBuffer);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                DownloadCB.dcbRetryCounter = 0;
                                // The ID is raised only on status 0, so a resend on status 23
                                // sends the same packet again.
                                DownloadCB.dcbPacketID++;
                                //
                                // to avoid progressBar_Download.Value is larger than proressBar_Downloa.Maximum
                                //
                                int progressValue = DownloadCB.dcbPacketID * progressBar_Download.Maximum / totalPacket;

                                if (progressValue >= progressBar_Download.Maximum)
                                {
                                    progressValue = progressBar_Download.Maximum;
                                }
                                l_FirmwareUpdateStatus.Text = "SendPacket (" + ((float)progressValue / 10).ToString("##.0") + "%)";
                                progressBar_Download.Value = progressValue;
                                // A value of 0 can occur when Maximum is smaller than totalPacket.
                                // For example, a Maximum of 1000 and a totalPacket of 2000 give 0
                                // after the first packet, and the start time is then taken again.
                                if (progressValue == 0)
                                {
                                    dtStartDownload = System.DateTime.Now;
                                }
                                else if (progressValue == progressBar_Download.Maximum)
                                {
                                    l_FirmwareDontPowerOffMessage.Text = "";
                                }
                                else if ((progressValue > progressBar_Download.Maximum * 2 / 3) || (progressValue % 10) == 2)
                                {
                                    // The remaining time is estimated only past two thirds of the
                                    // bar, or when the value ends in 2. It is the elapsed seconds
                                    // per bar unit multiplied by the units left.
                                    TimeSpan ts = DateTime.Now - dtStartDownload;
                                    int iRemainSecond = (int)((ts.TotalSeconds / progressValue) * (progressBar_Download.Maximum - progressValue));
                                    int iRemainMinute;

                                    // Below a third of the bar the estimate is rounded to 10
                                    // seconds, between a third and a half to 5 seconds, and above
                                    // half it is not rounded. Example: 30 s elapsed at 102 of 1000
                                    // gives 264 s, rounded to 260 and shown as 4:20.
                                    if (progressValue < progressBar_Download.Maximum / 2)
                                    {
                                        if (progressValue < progressBar_Download.Maximum / 3)
                                        {
                                            iRemainSecond = (iRemainSecond + 5) / 10 * 10;
                                        }
                                        else
                                        {
                                            iRemainSecond = (iRemainSecond + 3) / 5 * 5;
                                        }
                                    }
                                    iRemainMinute = iRemainSecond / 60;
                                    iRemainSecond = iRemainSecond % 60;
                                    // Seconds under 10 get a leading zero, so 65 s shows as 1:05.
                                    l_FirmwareDontPowerOffMessage.Text = MyExtensions.Lang("SendPacketRemain") + " " + iRemainMinute.ToString() + ":" +  ( (iRemainSecond < 10) ? ("0"):("")) + iRemainSecond.ToString();
                                    l_FirmwareDontPowerOffMessage.Refresh();
                                }

                                // After the last packet the file is closed here. The CanSeek check
                                // skips a stream that is already closed, since a closed FileStream
                                // reports false.
                                if (DownloadCB.dcbPacketID >= totalPacket)
                                {
                                    if (FWStream != null)
                                    {
                                        if (FWStream.CanSeek)
                                        {
                                            FWBReader.Close();
                                            FWStream.Close();
                                        }
                                    }
                                    DownloadCB.dcbState = DCBState.DCBStateReadResult;
                                    DownloadCB.dcbT10mCounter = 0;
                                    DownloadCB.dcbSubState = 0;
                                    DownloadCB.dcbRetryCounter = 0;
                                }
                                else
                                {
                                    DownloadCB.dcbSubState = 0;
                                    DownloadCB.dcbState = DCBState.DCBStateSendPacket;
                                }
                            }
                            else if (rxBuffer[5] == 23)
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbSubState = 0;
                                Thread.Sleep(1);
                            }
                            else
                            {
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            // Any reply other than the update acknowledgment ends the run in
                            // Error.
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            // The failing packet ID is appended directly to the text, for example
                            // "Send packets fail12".
                            l_FirmwareUpdateStatus.Text = "Send packets fail" + DownloadCB.dcbPacketID;
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }


        /// <summary>
        /// Asks the machine to check what it received and waits for status 0 before moving to
        /// DoWrite. Each tick also counts iReadResult_Ctr up and shows it in the status text and on
        /// the progress bar.
        /// </summary>
        public void DealDCBStateReadResult()
        {
            l_FirmwareUpdateStatus.Text = "ReadResult (" + (++iReadResult_Ctr).ToString("###") + ")";
            // The bar's range is recomputed from totalPacket on every tick; for example, a
            // totalPacket of 4949 gives a Maximum of 1580. The counter value is clamped to that
            // range.
            progressBar_Download.Maximum = totalPacket * 1580 / 4949;
            {
                int progressValue = iReadResult_Ctr;

                if (progressValue >= progressBar_Download.Maximum)
                {
                    progressValue = progressBar_Download.Maximum;
                }
                progressBar_Download.Value = progressValue;
            }

            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        // CHECK_CORRECT carries no payload, so a length of 0 and a null buffer are
                        // passed.
                        AndroidSendCommand(CHECK_CORRECT[iUpdateType_FW_BMP], 0, null);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                DownloadCB.dcbState = DCBState.DCBStateDoWrite;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                            else if (rxBuffer[5] == 23)
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbSubState = 0;
                                Thread.Sleep(1);
                            }
                            else
                            {
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            l_FirmwareUpdateStatus.Text = "unknown replay command";
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            l_FirmwareUpdateStatus.Text = "Can not get the download result";
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends the write command with the two-byte code from mmpCodeDoWrite, and on status 0
        /// moves to Heartbeat to wait for the machine to restart.
        /// </summary>
        public void DealDCBStateDoWrite()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        // The code is stored in MachineParameter[0] before sending, so it stays
                        // set there after this step.
                        MachineParameter[0].mmpCodeDoWrite = 43690;

                        int i, j;
                        byte[] sendBuffer = new byte[512];

                        j = 0;
                        // High byte first, like every other 16-bit field in this exchange.
                        sendBuffer[j++] = (byte)((MachineParameter[0].mmpCodeDoWrite >> 8) & 0xff);
                        sendBuffer[j++] = (byte)(MachineParameter[0].mmpCodeDoWrite & 0xff);

                        AndroidSendCommand(WRITE_FLASH[iUpdateType_FW_BMP], j, sendBuffer);
                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        if (rxBuffer[4] == COMMAND_ID_ACK_UPDATE)
                        {
                            if (rxBuffer[5] == 0)
                            {
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbState = DCBState.DCBStateHeartbeat;
                            }
                            else if (rxBuffer[5] == 23)
                            {
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbSubState = 0;
                                Thread.Sleep(1);
                            }
                            else
                            {
                                DownloadCB.dcbRetryCounter = 0;
                                DownloadCB.dcbErrorCode = rxBuffer[5];
                                DownloadCB.dcbState = DCBState.DCBStateReceiveException;
                                DownloadCB.dcbSubState = 0;
                                DownloadCB.dcbPacketID = 0;
                            }
                        }
                        else
                        {
                            l_FirmwareUpdateStatus.Text = "unknown replay command";
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;

                        if (DownloadCB.dcbT10mCounter >= 10)
                        {
                            l_FirmwareUpdateStatus.Text = "Can not write to flash";
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Sends nothing. Sub-state 0 only starts the wait, and sub-state 1 counts ticks until one
        /// of three things happens: a RESET_COMPLETELY message arrives (success), another message
        /// arrives (Error), or 300 silent ticks pass (Error).
        /// </summary>
        public void DealDCBStateHeartbeat()
        {
            byte[] rxBuffer = new byte[128];

            switch (DownloadCB.dcbSubState)
            {
                case 0:
                    {
                        if (flagManualStop == true)
                        {
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                            break;
                        }

                        DownloadCB.dcbT10mCounter = 0;
                        DownloadCB.dcbSubState++;
                    }
                    break;

                case 1:
                    if (AndroidRxMessage(ref rxBuffer))
                    {
                        // Only the reset message counts as success; any other message received
                        // here ends the run in Error.
                        if (rxBuffer[4] == COMMAND_ID_RESET_COMPLETELY)
                        {
                            UpdateSuccessful = true;
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbRetryCounter = 0;
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                        }
                        else
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    else
                    {
                        DownloadCB.dcbT10mCounter++;
                        // While waiting, the tick count is shown in the status text and the
                        // power-off warning is shown on a yellow background.
                        l_FirmwareUpdateStatus.Text = MyExtensions.Lang("lbl_TBPrinter") + MyExtensions.Lang("lbl_Restart") + DownloadCB.dcbT10mCounter.ToString("###");
                        l_FirmwareDontPowerOffMessage.BackColor = System.Drawing.Color.Yellow;
                        l_FirmwareDontPowerOffMessage.Text = MyExtensions.Lang("lbl_DontTurnPowerOff");

                        // For IDs whose characters from index 2 on match one of these eight values
                        // (for example, "ET81" gives "81"), the first tick without a message
                        // counts as success and the run quits without waiting for the reset.
                        // Substring(2) needs sFWID to have at least 2 characters.
                        if ((Common.MCU.sFWID.Substring(2) == "81") ||
                            (Common.MCU.sFWID.Substring(2) == "82") ||
                            (Common.MCU.sFWID.Substring(2) == "83") ||
                            (Common.MCU.sFWID.Substring(2) == "84") ||
                            (Common.MCU.sFWID.Substring(2) == "41") ||
                            (Common.MCU.sFWID.Substring(2) == "42") ||
                            (Common.MCU.sFWID.Substring(2) == "43") ||
                            (Common.MCU.sFWID.Substring(2) == "44")
                           )
                        {
                            l_FirmwareUpdateStatus.Text = MyExtensions.Lang("lbl_TBPrinter") + MyExtensions.Lang("lbl_Restart");
                            UpdateSuccessful = true;
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbRetryCounter = 0;
                            DownloadCB.dcbState = DCBState.DCBStateQuit;
                        }

                        // For other IDs the wait lasts at most 300 ticks, thirty times the reply
                        // timeout of the other steps.
                        if (DownloadCB.dcbT10mCounter >= 300)
                        {
                            DownloadCB.dcbSubState = 0;
                            DownloadCB.dcbState = DCBState.DCBStateError;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Ends a run. It stops the timer, closes the file if it is still open, resets the start
        /// button, and sets Idle so the next StartTimer begins a fresh run. It then re-enables the
        /// form and handles the serial port and logging according to UpdateSuccessful.
        /// </summary>
        public void DealDCBStateQuit()
        {
            // Called from inside a tick, StopTimer returns only once flagIsSending is false.
            StopTimer();
            if (FWStream != null)
            {
                if (FWStream.CanSeek)
                {
                    FWBReader.Close();
                    FWStream.Close();
                }
            }
            button_Active.Text = MyExtensions.Lang("StartFirmwareUpdate");
            button_Active.BackColor = System.Drawing.SystemColors.Control;

            DownloadCB.dcbState = DCBState.DCBStateIdle;
            EnableComponentWhenNotActive();

            if (UpdateSuccessful)
            {
                // Only the eight listed ID suffixes take the close, wait and reopen path followed
                // by RUN_Restart_and_ShowMsg. Other successful runs and all failed ones just
                // dispose the port.
                if(
                    (Common.MCU.sFWID.Substring(2) == "81") ||
                    (Common.MCU.sFWID.Substring(2) == "82") ||
                    (Common.MCU.sFWID.Substring(2) == "83") ||
                    (Common.MCU.sFWID.Substring(2) == "84") ||
                    (Common.MCU.sFWID.Substring(2) == "41") ||
                    (Common.MCU.sFWID.Substring(2) == "42") ||
                    (Common.MCU.sFWID.Substring(2) == "43") ||
                    (Common.MCU.sFWID.Substring(2) == "44")
                    )
                {
                    // The port is closed before the countdown, which then reopens it once the wait
                    // is over.
                    while (mySerialPort.IsOpen)
                    {
                        mySerialPort.Close();
                    }

                    Get_UpdateVersionMessage();
                    if (iUpdateType_FW_BMP == 0)
                    {
                        // Type 0 waits 100 steps of 100 ms, about 10 seconds; type 1 waits 30
                        // steps, about 3 seconds.
                        countdown(100);
                    }
                    else
                    {
                        countdown(30);
                    }
                    RUN_Restart_and_ShowMsg();
                }
                else
                {
                    // SerialPort.Dispose closes the port, so IsOpen turns false and the loop
                    // normally ends after one pass; the buffers are discarded first.
                    while (mySerialPort.IsOpen)
                    {
                        mySerialPort.DiscardInBuffer();
                        mySerialPort.DiscardOutBuffer();
                        mySerialPort.Dispose();
                        System.Threading.Thread.Sleep(10);
                    }
                }
            }
            else
            {
                while (mySerialPort.IsOpen)
                {
                    mySerialPort.DiscardInBuffer();
                    mySerialPort.DiscardOutBuffer();
                    mySerialPort.Dispose();
                    System.Threading.Thread.Sleep(10);
                }
            }

            // A failed run turns off stAutoUpdateFirmware.bActive, appends "(Fail)" to the version
            // message, and writes that message to the SQL log only when the connection is up. The
            // message is then cleared, so it is not written twice.
            if (UpdateSuccessful == false)
            {
                l_FirmwareUpdateStatus.Text = "更新失敗";
                frm_Main.stAutoUpdateFirmware.bActive = false;

                Get_UpdateVersionMessage();
                Common.MCU.sFWBMPUpdateMsgWriteBack += "(Fail)";

                if (Common.SQL.bConn_OK)
                {
                    if (Common.MCU.sFWBMPUpdateMsgWriteBack != null)
                    {
                        Common.SQL_MSGLOG(Common.MCU.sFWBMPUpdateMsgWriteBack);
                        Common.MCU.sFWBMPUpdateMsgWriteBack = null;
                    }
                }
            }
        }

        /// <summary>
        /// Counts down ims steps of 100 ms while pumping messages, showing the seconds left beside
        /// the warning. It then tries once a second to open the serial port until it opens, and
        /// finally discards the port's buffers and disposes it.
        /// </summary>
        private void countdown(int ims)
        {
            progressBar_Download.Maximum = ims;
            for (int i = progressBar_Download.Maximum; i >= 0; i--)
            {
                // i / 10.0 turns steps into seconds. Convert.ToInt16 rounds to the nearest whole
                // number with halves going to even, so step 25 shows 2 and step 35 shows 4.
                l_FirmwareDontPowerOffMessage.Text = MyExtensions.Lang("lbl_DontTurnPowerOff") + " " + Convert.ToInt16(i / 10.0);
                // Value counts down from Maximum to 0, so the bar empties as the time runs out.
                progressBar_Download.Value = i;
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
            l_FirmwareUpdateStatus.Text = "try open COM Port";
            Application.DoEvents();

            int ctr = 0;
            // A failed Open is swallowed and tried again a second later, with no limit on
            // attempts, so this loop lasts until the port can be opened.
            while (mySerialPort.IsOpen == false)
            {
                try
                {
                    mySerialPort.Open();
                    ctr++;
                    l_FirmwareUpdateStatus.Text = "Timer Ctr: " + ctr.ToString();
                    Application.DoEvents();
                }
                catch
                { }
                Thread.Sleep(1000);
            }
            l_FirmwareUpdateStatus.Text = "COM Port Open";
            Application.DoEvents();

            // The port is opened only to confirm it is available again, then disposed, so it is
            // closed when this method returns.
            while (mySerialPort.IsOpen)
            {
                mySerialPort.DiscardInBuffer();
                mySerialPort.DiscardOutBuffer();
                mySerialPort.Dispose();
                System.Threading.Thread.Sleep(10);
            }
            l_FirmwareUpdateStatus.Text = "COM Port Dispose";
        }
    }
}
