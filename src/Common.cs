/*
 * Holds the program's shared static state plus helpers that talk to the printer's MCU over a
 * serial port and to a MySQL database. Each MCU method frames a command with SetFrameData, sends
 * it through bRunCommand, then parses the static bRecv buffer, which holds exactly the received
 * reply; a port found closed is opened for the call and closed again. SQL_INIT runs Get_IPInfo
 * first to choose connection strings and serial range, registers the PC, and lets SQL_MCUID sync
 * identity, ribbon usage, statistics, clock and calibration. Usage logs insert a new row when the
 * last is old, growth is large or no row exists, else update it.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Management;
using System.Linq;
using MySql.Data.MySqlClient;
using ZXing.Common;
using System.Reflection;
using System.IO.Compression;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;
using System.IO;
using System.Threading;
using ExtensionMethods;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Net;
using System.Data;

namespace BriroNix
{
    /// <summary>
    /// Every member except YMDHMS2SN is static, so the class works as one global module; the MCU,
    /// SQL, PCID and RFID fields must be assigned before any helper that reads them is called.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// Its member count sizes sStatus, one status-string row per entry, so adding or removing a
        /// member changes that row count.
        /// </summary>
        public enum CmdMsg
        {
            Reset_Completely,
            Reply_Heartbeat,
            Action_State,
            Ribbon_State,
            Cassette_State,
            Material_State,
            UpperCase_State,
            Thermal_Head_T,
            Print_Speed
        }


        /// <summary>
        /// The MCU object that the parameterless MCU helpers and every SQL method read and write.
        /// Several methods take a parameter also named MCU, which hides this field inside them,
        /// while bRunCommand and RetryMCUCOMportOpen still use this field's port.
        /// </summary>
        public static MCU MCU;
        /// <summary>
        /// Connection strings, serial-number range and session values; Get_IPInfo must fill connStr
        /// before any database method opens a connection.
        /// </summary>
        public static SQL SQL;
        /// <summary>
        /// This PC's database identity and permission flags, filled by SQL_Read_SQL_Variable and
        /// SQL_GetPCIDData.
        /// </summary>
        public static PCID PCID;
        /// <summary>
        /// Filled by Get_Read_RFID_Content and SQLorNot_CheckRibbionMachineID and compared with
        /// database values by the ribbon log methods; an lRSN of 0 means no cassette is known and
        /// stops every ribbon database update.
        /// </summary>
        public static struct_RFID RFID;
        /// <summary>
        /// MCU counters from Get_Read_Statistics_Summary and Get_Read_Device_Statistics, beside the
        /// matching db values read back from the database; bTotal_Length_Read_OK gates
        /// SQL_Update_Statistics_Summary.
        /// </summary>
        public static struct_Statistics_Summary stStatistics_Summary;
        /// <summary>
        /// Public IP details from Get_IPInfo; its country also selects the TPRB serial range in
        /// SQL_Update_TPRB_GetDB.
        /// </summary>
        public static IpInfo PCipInfo;
        /// <summary>
        /// Cache grown by MCUCode_2_MCUIDSN, one entry per code looked up, so each code reaches the
        /// database at most once per run, including codes that resolved to the not-found value 999.
        /// </summary>
        public static struct_MCUCode_MCUIDSN_Table[] MCUCode_MCUIDSN_Table;
        /// <summary>
        /// Count of valid records in stUsed_Cassette_List from the last
        /// Get_Read_Used_Cassette_List; it is 0 after an invalid reply even if the array still
        /// holds older entries.
        /// </summary>
        public static int n_Used_Cassette_List = 0;
        /// <summary>
        /// Starts empty; Get_Read_Used_Cassette_List resizes it to the reported record count.
        /// </summary>
        public static struct_Used_Cassette_List[] stUsed_Cassette_List = new struct_Used_Cassette_List[] { };
        /// <summary>
        /// Update state: bUpdatefromCN chooses server and URL columns, and the version, MD5, URL
        /// and path fields carry results from SQL_CheckPROGNewVer to SQL_CheckPROGNewVer_Download.
        /// </summary>
        public static CheckPROGNewVer CheckPROGNewVer;
        /// <summary>
        /// Shared reply buffer. bRunCommand resizes it to exactly the bytes received, so
        /// bRecv.Length is the reply length callers test, and lPage reads from it; each command
        /// overwrites it, so a reply must be parsed before the next command is sent.
        /// </summary>
        static byte[] bRecv = new byte[1024];
        /// <summary>
        /// Reused request frame, resized by SetFrameData to payload length plus 6 on every command.
        /// </summary>
        static byte[] bSend = new byte[] { };
        /// <summary>
        /// bRunCommand polls every this many milliseconds while no reply byte has arrived.
        /// </summary>
        public static int iDelay_bRunCommand_One = 10;
        /// <summary>
        /// Once bytes are waiting, bRunCommand sleeps this long before reading so more of the frame
        /// arrives in the same read.
        /// </summary>
        public static int iDelay_bRunCommand_Last = 25;
        /// <summary>
        /// Poll interval used by bGetReply while the port has no data.
        /// </summary>
        static int iDelay_GetReply_One = 1;
        /// <summary>
        /// Pause in bGetReply between seeing data and reading it.
        /// </summary>
        static int iDelay_GetReply_Last = 3;
        /// <summary>
        /// Write timeout in milliseconds, applied by Get_Heartbeat before it opens a closed port.
        /// </summary>
        public static int iCOMportWriteTimeout = 3000;

        /* Do Printing stop at need */
        public static bool bPrinting = false;

        /* about Manual Language */
        public static int MAX_Language = 3;
        /// <summary>
        /// Index into each LanguageMapping.sLanguage row and into SQL.MANUALSIZE; it must stay
        /// below MAX_Language, since sLang creates rows of exactly MAX_Language entries.
        /// </summary>
        public static ushort iLanguage = 0;
        /// <summary>
        /// Translation table searched by sKey in sLanguageBinarySearch, so it must stay sorted by
        /// sKey; sLang re-sorts it after each append.
        /// </summary>
        public static LanguageMapping[] language = new LanguageMapping[5];
        /* about Manual Language */

        public static ushort iDPI = 300;
        public static double dBitmapFactor = 1;

        /// <summary>
        /// One row of status strings per CmdMsg member; the rows themselves start out null.
        /// </summary>
        public static string[][] sStatus = new string[Enum.GetNames(typeof(CmdMsg)).Count()][];

        /// <summary>
        /// Waits up to dTimeOut seconds for one complete framed reply, appending serial bytes to
        /// the caller's bRecv after iRecvLength and copying the first full packet into bReply.
        /// Returns true on timeout and false once a packet is found; iReplyLength must be 0 on
        /// entry for the wait loop to run. When sw is given, the packet is written to it as hex.
        /// </summary>
        public static bool bGetReply(
            SerialPort COMport,
            ref byte[] bRecv,
            ref int iRecvLength,
            ref byte[] bReply,
            ref int iReplyLength,
            double dTimeOut,
            StreamWriter sw,
            Label l_Timer
            )
        {
            bool bTimeOut = false;
            double dNowTicks = 0;

            // Leftover bytes from an earlier call are checked first; a complete packet already
            // buffered skips the wait loop without touching the port.
            GetOneReplyPacket(ref bRecv, ref iRecvLength, ref bReply, ref iReplyLength);

            DateTime dtStart = DateTime.Now;
            int iRevByte;
            while ((iReplyLength == 0) && !bTimeOut)
            {
                // Waits for serial data while tracking elapsed time; DoEvents keeps the UI
                // responsive and l_Timer shows elapsed seconds with three decimals.
                while ((COMport.BytesToRead == 0) && (dNowTicks <= dTimeOut * 1000))
                {
                    Thread.Sleep(iDelay_GetReply_One);
                    Application.DoEvents();
                    dNowTicks = (DateTime.Now - dtStart).TotalMilliseconds;
                    if (l_Timer != null) l_Timer.Text = (Convert.ToInt32(dNowTicks) / 1000.0f).ToString("0.000");
                }
                if (dNowTicks > dTimeOut * 1000)
                {
                    bTimeOut = true;
                    break;
                }
                // Gives the rest of the frame time to arrive before reading.
                Thread.Sleep(iDelay_GetReply_Last);
                // Appends after what is already buffered, reading no more than the free space left
                // in bRecv.
                iRevByte = COMport.Read(bRecv, iRecvLength, bRecv.Length - iRecvLength);
                iRecvLength += iRevByte;
                // If the bytes so far still hold no full packet, iReplyLength stays 0 and the loop
                // waits again from the same start time, so the total wait stays capped at
                // dTimeOut.
                GetOneReplyPacket(ref bRecv, ref iRecvLength, ref bReply, ref iReplyLength);
                dNowTicks = (DateTime.Now - dtStart).TotalMilliseconds;
            }

            if ((sw != null) && (iReplyLength > 0))
            {
                string lBin = null;
                // Groups of 4 bytes, 32 bytes per line.
                Common.ShowBinaryLabel(ref lBin, bReply, iReplyLength, 32);
                sw.WriteLine("Recv:");
                sw.WriteLine(lBin);
            }

            return bTimeOut;
        }


        /// <summary>
        /// Extracts the first complete frame from the front of bRecv. A frame is FE 55, a
        /// big-endian length counting the command byte plus payload, the command, the payload and
        /// one checksum byte, so its total size is length + 5; a length of 00 03 means 8 bytes. The
        /// packet is copied to bReply and removed from bRecv; when incomplete, iReplyLength is 0
        /// and bRecv keeps the aligned partial data.
        /// </summary>
        private static void GetOneReplyPacket(ref byte[] bRecv, ref int iRecvLength, ref byte[] bReply, ref int iReplyLength)
        {
            int i = 0;
            // Searches for the FE 55 start marker; when none is found, i ends at iRecvLength - 1.
            for (; i < iRecvLength - 1; i++)
            {
                if ((bRecv[i] == 0xfe) && (bRecv[i + 1] == 0x55)) break;
            }
            if (i != 0)
            {
                // No marker anywhere, so every buffered byte is dropped, including a last byte
                // that could be an FE.
                if (i == iRecvLength - 1)
                {
                    iRecvLength = 0;
                }
                else
                {
                    // Shifts the marker to index 0 so the header fields below sit at fixed
                    // positions.
                    for (int j = 0; j < iRecvLength - i; j++) bRecv[j] = bRecv[j + i];
                    iRecvLength -= i;
                }
            }

            // Six bytes is the smallest frame: marker, length, command and checksum with no
            // payload.
            if (iRecvLength >= 6)
            {
                iReplyLength = bRecv[2] * 256 + bRecv[3] + 5;
                // The header promises more bytes than are buffered, so nothing is reported yet and
                // the partial frame is kept.
                if (iReplyLength > iRecvLength)
                {
                    iReplyLength = 0;
                    return;
                }

                //複製封包
                for (i = 0; i < iReplyLength; i++)
                {
                    bReply[i] = bRecv[i];
                }

                // Moves any bytes after this packet to the front, ready for the next call.
                for (i = 0; i < iRecvLength - iReplyLength; i++)
                {
                    bRecv[i] = bRecv[iReplyLength + i];
                }

                iRecvLength = iRecvLength - iReplyLength;

                byte bCheckSum;
                // Passing length + 1 makes CalculateCheckSum XOR every byte from the length field
                // through the checksum itself, which gives 0 for an intact frame; a nonzero result
                // only raises the error count and the packet is still returned.
                bCheckSum = CalculateCheckSum(bReply, iReplyLength + 1);
                if (bCheckSum != 0) MCU.iCheckSumErrorCount++;
            }
        }

        /// <summary>
        /// Builds a request frame in bSendData: FE 55, big-endian length of command plus payload,
        /// the command byte, the payload and an XOR checksum. An empty payload gives the 6-byte
        /// frame FE 55 00 01 cmd cs with cs = 00 ^ 01 ^ cmd. Convert.ToByte throws for payloads of
        /// 65535 bytes or more, because the high length byte would exceed 255.
        /// </summary>
        public static void SetFrameData(MCUCMD Command, byte[] PayLoad, ref byte[] bSendData)
        {
            Array.Resize(ref bSendData, PayLoad.Length + 6);
            bSendData[0] = 0xfe;
            bSendData[1] = 0x55;
            bSendData[2] = Convert.ToByte((PayLoad.Length + 1) / 256);
            bSendData[3] = Convert.ToByte((PayLoad.Length + 1) % 256);
            bSendData[4] = (byte)Command;
            for (int i = 0; i < PayLoad.Length; i++)
            {
                bSendData[i + 5] = PayLoad[i];
            }

            // The checksum slot is still 0 here and CalculateCheckSum stops one byte short of
            // Length, so the sum covers bytes 2 through Length - 2.
            bSendData[PayLoad.Length + 5] = CalculateCheckSum(bSendData, bSendData.Length);
        }

        /// <summary>
        /// XORs byteData from index 2 up to Length - 2, skipping the FE 55 marker and the last
        /// position. Senders pass the full frame length to leave out the checksum slot; receivers
        /// pass frame length + 1 so the checksum is included and an intact frame yields 0.
        /// </summary>
        public static byte CalculateCheckSum(byte[] byteData, int Length)
        {
            byte bCheckSum = 0;
            for (int i = 2; i < Length - 1; i++)
            {
                bCheckSum ^= byteData[i];
            }

            return bCheckSum;
        }

        /// <summary>
        /// Formats the first Length bytes as uppercase two-digit hex. Each byte is followed by one
        /// space, every fourth byte by two spaces, and a byte whose 1-based position is a multiple
        /// of both 4 and iNewLine by CRLF; FE 55 00 01 with iNewLine 16 gives those four pairs then
        /// two spaces. A line break can only fall on positions that are multiples of 4.
        /// </summary>
        public static void ShowBinaryLabel(ref string lBin, byte[] bBin, int Length, int iNewLine)
        {
            lBin = "";
            for (int i = 0; i < Length; i++)
            {
                lBin += Convert.ToString(bBin[i], 16).ToUpper().PadLeft(2, '0');
                if ((i + 1) % 2 == 0)
                {
                    if ((i + 1) % 4 == 0)
                    {
                        if ((i + 1) % iNewLine == 0)
                        {
                            lBin += "\r\n";
                        }
                        else
                        {
                            lBin += "  ";
                        }
                    }
                    else
                    {
                        lBin += " ";
                    }
                }
                else
                {
                    lBin += " ";
                }
            }
        }

        /// <summary>
        /// Sends one framed command on MCU.COMport and waits up to dTimeOut seconds, leaving the
        /// reply in the static bRecv sized to the bytes received. Returns true on timeout, on a
        /// reply not starting with FE 55, or on any exception, which is logged. False only means a
        /// complete frame arrived; the checksum result goes to MCU.iCheckSumErrorCount, not the
        /// return value, so callers check bRecv themselves.
        /// </summary>
        static bool bRunCommand(MCUCMD Command, byte[] PayLoad, double dTimeOut)
        {
            int j;
            bool bTimeOut = false;
            SetFrameData(Command, PayLoad, ref bSend);

            string lBin = null;
            ShowBinaryLabel(ref lBin, bSend, bSend.Length, 16);
            try
            {
                // Stale bytes are drained into a 1024-byte buffer first, so the reply read later
                // cannot mix with leftovers from an earlier command.
                Array.Resize(ref bRecv, 1024);
                // Read
                while (MCU.COMport.BytesToRead != 0)
                    j = MCU.COMport.Read(bRecv, 0, bRecv.Length);

                // Request
                MCU.COMport.Write(bSend, 0, bSend.Length);

                // Reply
                DateTime dtStart = DateTime.Now;
                double dNowTicks = 0;
                bool bbReplyComplete = false;
                int iRecvLength = 0;
                int iRevByte;
                // The reply buffer starts empty and each read grows it by exactly the bytes read,
                // which keeps bRecv.Length equal to the bytes received.
                Array.Resize(ref bRecv, iRecvLength);
                // With a timeout of 0, as Set_Motor_Speed_Control uses, waiting ends as soon as
                // the elapsed time exceeds zero, so the result is true unless reply bytes were
                // already waiting.
                while (!bbReplyComplete && (dNowTicks <= dTimeOut * 1000))
                {
                    while ((MCU.COMport.BytesToRead == 0) && (dNowTicks <= dTimeOut * 1000))
                    {
                        Thread.Sleep(iDelay_bRunCommand_One);
                        Application.DoEvents();
                        dNowTicks = (DateTime.Now - dtStart).TotalMilliseconds;
                    }
                    if (MCU.COMport.BytesToRead != 0)
                    {
                        byte[] bTemp = new byte[1024];
                        // Pauses so more of the frame is waiting before the read.
                        Thread.Sleep(iDelay_bRunCommand_Last);
                        iRevByte = MCU.COMport.Read(bTemp, 0, bTemp.Length);
                        Array.Resize(ref bRecv, bRecv.Length + iRevByte);
                        for (int i = 0; i < iRevByte; i++) { bRecv[iRecvLength + i] = bTemp[i]; }
                        iRecvLength += iRevByte;

                        // Check First Two Bytes (SOP)
                        if (bRecv[0] == 0xfe && bRecv[1] == 0x55) // is SOP
                        {
                            // Length field from the header; the whole frame needs that many bytes
                            // plus 5.
                            int iReplyValueBytesLength = bRecv[2] * 256 + bRecv[3];
                            // Complete once the buffer holds at least header length + 5 bytes;
                            // otherwise the wait clock restarts so a slowly arriving frame gets a
                            // fresh timeout.
                            if (bRecv.Length >= iReplyValueBytesLength + 5)
                                bbReplyComplete = true;
                            else
                                dtStart = DateTime.Now; // Not Complete, Extend Wait Time, Search From Here
                        }
                        else
                        {
                            // A reply without the start marker is counted as a checksum error and
                            // returned as a failure at once, leaving the received bytes in bRecv.
                            MCU.iCheckSumErrorCount++;
                            bTimeOut = true;
                            return bTimeOut;
                        }
                    }
                }

                // Only a reply that finished inside the timeout has its checksum checked.
                if (!(dNowTicks > dTimeOut * 1000))
                {
                    byte bCheckSum;
                    // Length + 1 makes the sum include the last received byte, the checksum, so an
                    // intact frame XORs to 0.
                    bCheckSum = CalculateCheckSum(bRecv, bRecv.Length + 1);
                    if (bCheckSum != 0) MCU.iCheckSumErrorCount++;
                }
                else
                    bTimeOut = true;
            }
            catch (Exception ex)
            {
                // The exception message is logged with the command name and the call is reported
                // like a timeout.
                Log.WriteFtp("Command: " + Command.ToString() + ": " + ex.Message);
                bTimeOut = true;
            }

            return bTimeOut;
        }

        /// <summary>
        /// Fills the combo box with a blank first item followed by every serial port name and
        /// selects the last item, so the blank entry is selected only when no port exists.
        /// </summary>
        public static void GetCOMPortName(ComboBox com_ComPortName)
        {
            string[] sPortName;

            sPortName = SerialPort.GetPortNames();
            com_ComPortName.Items.Clear();
            com_ComPortName.Items.Add("");
            foreach (string port in sPortName)
            {
                com_ComPortName.Items.Add(port);
            }
            com_ComPortName.SelectedIndex = com_ComPortName.Items.Count - 1;
        }

        /// <summary>
        /// Reads the machine status and returns the thermal head temperature from reply bytes 10
        /// and 11 as tenths of a degree; 0x01 0x2C is 300, so 30.0. Returns 0 when the MCU is
        /// offline, the port cannot be opened, the reply is 11 bytes or shorter or its code byte is
        /// not 0x82, or any exception occurs.
        /// </summary>
        public static double GetTPHTemperature()
        {
            bool bAlreadyOpen;
            double dTPHTemperature = 0;

            try
            {
                if (MCU.bMCUOnline && MCU.COMport != null)
                {
                    // Port ownership rule shared by the MCU helpers here: a port found closed is
                    // opened for this call and closed again at the end, while a port already open
                    // is left open for its owner.
                    bAlreadyOpen = MCU.COMport.IsOpen;
                    if (!bAlreadyOpen)
                    {
                        try
                        {
                            if (!RetryMCUCOMportOpen())
                                return 0;
                        }
                        catch
                        {
                            return dTPHTemperature;
                        }
                    }
                    byte[] bData = new byte[] { }; // 0 Bytes
                    // Waits up to 5 seconds for the reply.
                    bRunCommand(MCUCMD.Read_Machine_Status, bData, 5);
                    // bRecv holds whatever came back even after a timeout, so the length and the
                    // reply code at byte 4 are checked before parsing.
                    if (bRecv.Length > 11 && bRecv[4] == 0x82)
                    {
                        dTPHTemperature = (bRecv[10] * 256 + bRecv[11]) / 10.0f;
                    }
                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
            }
            catch (Exception ex)
            {
                var i = ex.HResult;
            }
            return dTPHTemperature;
        }

        /// <summary>
        /// Sends Machine_Reset with an empty payload and ignores the reply. Unlike the other
        /// helpers it opens a closed port directly, so an open failure throws to the caller instead
        /// of offering a retry.
        /// </summary>
        public static void Set_MachineReset()
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen) MCU.COMport.Open();
                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Machine_Reset, bData, 5);
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Returns true only when Heartbeat gets a complete reply with code byte 0x80 or 0x81
        /// within dTimeOut seconds. An exception escaping RetryMCUCOMportOpen is swallowed and the
        /// command is still attempted, so the failure then shows up as a false result.
        /// </summary>
        public static bool Get_Heartbeat(double dTimeOut)
        {
            byte[] bData;
            bool bAlreadyOpen;
            bool bOK = false;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    // The write timeout is applied only when this call opens the port, before the
                    // open.
                    MCU.COMport.WriteTimeout = iCOMportWriteTimeout;
                    try
                    {
                        if (!RetryMCUCOMportOpen())
                            return false;
                    }
                    catch
                    {
                    }
                }

                bData = new byte[] { }; // 0 Bytes
                if (bRunCommand(MCUCMD.Heartbeat, bData, dTimeOut))
                    bOK = false;
                else
                {
                    // Reading byte 4 is within range here, because a false result from bRunCommand
                    // means a frame of at least 5 bytes arrived.
                    if (bRecv[4] == 0x81)
                        bOK = true;
                    else if (bRecv[4] == 0x80)
                        bOK = true;
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
            return bOK;
        }

        /// <summary>
        /// Writes the calibration bytes held in the given MCU to the device. ME_2 models, and ME_1
        /// models with firmware 01.36 or later, get a sixth byte, Calib_H_Tube; the rest get five.
        /// A 6-byte reply with code 0x83 is the acknowledgement, anything else has its byte 4
        /// logged. The call in this file passes Common.MCU, whose port bRunCommand uses.
        /// </summary>
        public static void Set_Set_Factory_Calibration(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                // This split must match the reply length Get_Read_Factory_Calibration accepts: 12
                // bytes for six values, 11 for five.
                if (((MCU.iFWIDClass == FWIDClass.ME_1_Series) && MCU.bFWGE0136) || (MCU.iFWIDClass == FWIDClass.ME_2_Series))
                {
                    bData = new byte[] { (MCU.Calib_H), (MCU.Calib_V), MCU.Calib_Cutter_Half, MCU.Calib_Cutter_Full, MCU.Calib_Darkness, MCU.Calib_H_Tube };
                    bRunCommand(MCUCMD.Set_Factory_Calibration, bData, 5);
                    if (bRecv.Length == 6 && bRecv[4] == 0x83)
                        { } // Ack
                    else
                    {
                        String sLog_SLEEP_TIMEOUT_Recv = "●Ack_Factory_Calibration: bRecv[4]~[4]=";
                        for (int y = 4; y <= 4; y++) sLog_SLEEP_TIMEOUT_Recv = sLog_SLEEP_TIMEOUT_Recv + bRecv[y].ToString("X2") + " ";

                        Log.WriteFtp(sLog_SLEEP_TIMEOUT_Recv);
                    }
                }
                else
                {
                    bData = new byte[] { (MCU.Calib_H), (MCU.Calib_V), MCU.Calib_Cutter_Half, MCU.Calib_Cutter_Full, MCU.Calib_Darkness };
                    bRunCommand(MCUCMD.Set_Factory_Calibration, bData, 5);
                    if (bRecv.Length == 6 && bRecv[4] == 0x83)
                    { } // Ack
                    else
                    {
                        String sLog_SLEEP_TIMEOUT_Recv = "●Ack_Factory_Calibration: bRecv[4]~[4]=";
                        for (int y = 4; y <= 4; y++) sLog_SLEEP_TIMEOUT_Recv = sLog_SLEEP_TIMEOUT_Recv + bRecv[y].ToString("X2") + " ";

                        Log.WriteFtp(sLog_SLEEP_TIMEOUT_Recv);
                    }
                }

                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Reads the 0x85 identity reply into the given MCU: bytes 5-16 as a 24-character hex
        /// machine code, byte 17 as device location, 25-26 as firmware version, 27-33 as build date
        /// and time, 34 as model, and on 40-byte replies 35-38 as BMP version. It then sets the
        /// firmware-version flags other helpers use to pick reply layouts, so it must run before
        /// them.
        /// </summary>
        public static void Get_Read_MCU_Information(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_MCU_Information, bData, 5);
                int iReplyLength = bRecv.Length;
                if (bRecv.Length > 4 && bRecv[4] == 0x85)
                {

                    // A 36-byte reply is an older layout four bytes shorter. Growing the array to
                    // 40 and shifting bytes 18 onward up by four moves them to their 40-byte
                    // positions so the offsets below fit; bytes 18-21 keep stale copies.
                    // iReplyLength was taken before the resize, so the BMP version stays 0000 for
                    // such replies.
                    if (bRecv.Length == 36)
                    {
                        Array.Resize(ref bRecv, 40);
                        for (int i = bRecv.Length - 1; i > 21; i--) bRecv[i] = bRecv[i - 4];
                    }

                    MCU.sMachine_Code = "";
                    // Each of the 12 bytes becomes two uppercase hex digits; SQL_MCUID logs codes
                    // that do not come out at 24 characters.
                    for (int j = 0; j < 12; j++)
                    {
                        MCU.sMachine_Code += Convert.ToString(bRecv[j + 5], 16).ToUpper().PadLeft(2, '0');
                    }
                    MCU.iDeviceLocation = bRecv[17];

                    MCU.sFirmwareVer = "";
                    // Major and minor bytes are shown in hex, so 0x01 and 0x36 give 01.36, the
                    // text the version flags below compare against.
                    MCU.sFirmwareVer += Convert.ToString(bRecv[25], 16).ToUpper().PadLeft(2, '0');
                    MCU.sFirmwareVer += "." + Convert.ToString(bRecv[26], 16).ToUpper().PadLeft(2, '0');

                    MCU.sBuilt_Date = "";
                    // Year is big-endian in bytes 27-28, followed by single bytes for month, day,
                    // hour, minute and second.
                    MCU.sBuilt_Date += (bRecv[27] * 256 + bRecv[28]).ToString();
                    MCU.sBuilt_Date += "/" + bRecv[29].ToString().PadLeft(2, '0');
                    MCU.sBuilt_Date += "/" + bRecv[30].ToString().PadLeft(2, '0');
                    MCU.sBuilt_Date += " " + bRecv[31].ToString().PadLeft(2, '0');
                    MCU.sBuilt_Date += ":" + bRecv[32].ToString().PadLeft(2, '0');
                    MCU.sBuilt_Date += ":" + bRecv[33].ToString().PadLeft(2, '0');

                    // A 35-byte reply ends before the model byte, so the program shows an
                    // incompatibility message and exits.
                    if (bRecv.Length == 35)
                    {
                        Common.MessageBoxShowError("韌體版本太舊，不相容，無法使用");
                        Environment.Exit(0);
                    }
                    MCU.bModel = (bRecv[34]);
                    // Model byte 0x85, for example, gives ET85, which i_GetModelClass maps to
                    // ME_2_Series.
                    MCU.sFWID = "ET" + Convert.ToString(MCU.bModel, 16).ToUpper().PadLeft(2, '0');
                    MCU.iFWIDClass=i_GetModelClass(MCU.sFWID);

                    MCU.sBMP_Version = "0000";
                    if (iReplyLength == 40)
                    {
                        // Any zero among the four BMP bytes is reported as 0001 instead of
                        // decoding the bytes as text.
                        if(bRecv[35]==0 || bRecv[36]==0 || bRecv[37]==0 || bRecv[38]==0)
                        {
                            MCU.sBMP_Version = "0001";
                        }
                        else
                        {
                            MCU.sBMP_Version = System.Text.Encoding.UTF8.GetString(bRecv, 35, 4);
                        }
                    }
                }
                if (!bAlreadyOpen) MCU.COMport.Close();

                // String.Compare on fixed-width XX.YY text orders versions like numbers, so 01.36
                // sets all three flags and 01.10 only the first. These lines run even when the
                // reply was rejected, using whatever sFirmwareVer already held.
                if ((String.Compare(MCU.sFirmwareVer, "01.06") >= 0) ) MCU.bFWGE0106 = true; else MCU.bFWGE0106 = false;
                if ((String.Compare(MCU.sFirmwareVer, "01.20") >= 0) ) MCU.bFWGE0120 = true; else MCU.bFWGE0120 = false;
                if ((String.Compare(MCU.sFirmwareVer, "01.36") >= 0) ) MCU.bFWGE0136 = true; else MCU.bFWGE0136 = false;
            }
        }

        /// <summary>
        /// Takes the font file name from up to 128 NUL-terminated ASCII bytes at offset 5 and the
        /// built date from up to 32 bytes at offset 133 in the system default encoding. The reply
        /// code and length are not checked; an exception from indexing or decoding is logged.
        /// </summary>
        public static void Get_Read_Font_File_Information(ref FontFileInfo Font_File_Information)
        {
            bool bAlreadyOpen;
            byte[] bData;

            try
            {
                if (MCU.COMport != null)
                {

                    bAlreadyOpen = MCU.COMport.IsOpen;
                    if (!bAlreadyOpen)
                    {
                        if (!RetryMCUCOMportOpen())
                            return;
                    }

                    bData = new byte[] { }; // 0 Bytes
                    bRunCommand(MCUCMD.Read_Font_File_Information, bData, 5);

                    int i;
                    for (i = 0; i < 128; i++)
                    {
                        if (bRecv[i + 5] == 0) break;
                    }
                    Font_File_Information.File_Name = System.Text.Encoding.ASCII.GetString(bRecv, 5, i);

                    for (i = 0; i < 32; i++)
                    {
                        if (bRecv[i + 5 + 128] == 0) break;
                    }
                    Font_File_Information.sBuilt_Date = System.Text.Encoding.Default.GetString(bRecv, 5 + 128, i);

                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
            }
            catch (Exception e)
            {
                Log.WriteFtp(e.Message + " Get_Read_Font_File_Information");
            }
        }

        /// <summary>
        /// Queries the font sections and fills Font_File_Information with the font size table and
        /// the merged code ranges. Files built at or before a fixed cutoff date get only section
        /// 0x10, newer ones also 0x20. It needs sBuilt_Date from Get_Read_Font_File_Information,
        /// and text that is not a date throws into the logging catch.
        /// </summary>
        public static void Get_Read_Font_Type_Information(ref FontFileInfo Font_File_Information)
        {
            bool bAlreadyOpen;
            byte[] bData;

            try
            {
                if (MCU.COMport != null)
                {

                    bAlreadyOpen = MCU.COMport.IsOpen;
                    if (!bAlreadyOpen)
                    {
                        if (!RetryMCUCOMportOpen())
                            return;
                    }

                    // Reformatting to yyyy/MM/dd HH:mm:ss makes the string comparison with the
                    // cutoff chronological.
                    String sBuilt_Date = System.Convert.ToDateTime(Font_File_Information.sBuilt_Date).ToString("yyyy/MM/dd HH:mm:ss");
                    // Font_Type_Start; Font_SubType_1_Start; Font_SubType_2_Start; Font_MAX = 0xff
                    int iSectionTypeMax = 0;
                    byte[] bSectionType = new byte[2] { 0x10, 0x20 };
                    // A String.Compare result below 1 means the date is earlier than or equal to
                    // the cutoff.
                    if (String.Compare(sBuilt_Date, "2022/07/06 00:00:00") < 1)
                        iSectionTypeMax = 1;
                    else
                        iSectionTypeMax = 2;
                    Font_File_Information.Code_Pair = new Font_Code_Pair[] { };
                    Font_Code_Pair[] Code_Pair_Temp = new Font_Code_Pair[] { };

                    for (int iSectionLoop = 0; iSectionLoop < iSectionTypeMax; iSectionLoop++)
                    {
                        bData = new byte[] { bSectionType[iSectionLoop] }; // 0x10 Font_Type_Start; 0x20 Font_SubType_1_Start; 0x30 Font_SubType_2_Start;

                        bRunCommand(MCUCMD.Read_Font_Type_Information, bData, 5);

                        int iOffset = 6;
                        // Only the first section's reply defines the fonts: byte 6 is the count N,
                        // then N triplets of number, height and width from byte 7, each font
                        // number stored relative to byte 5.
                        if (iSectionLoop == 0)
                        {
                            Font_File_Information.Num_Fonts = bRecv[iOffset];
                            Font_File_Information.Pixel = new Font_Pixel[bRecv[iOffset]];
                            for (int i = 0; i < bRecv[iOffset]; i++)
                            {
                                Font_File_Information.Pixel[i] = new Font_Pixel();
                                Font_File_Information.Pixel[i].Font_Number = Convert.ToUInt16(bRecv[iOffset + 1 + i * 3] - bRecv[5]);
                                Font_File_Information.Pixel[i].Font_Height = Convert.ToUInt16(bRecv[iOffset + 2 + i * 3]);
                                Font_File_Information.Pixel[i].Font_Width = Convert.ToUInt16(bRecv[iOffset + 3 + i * 3]);
                            }
                        }

                        // Read Section
                        iOffset = iOffset + bRecv[iOffset] * 3 + 1;
                        // The code-range count sits just after each reply's font table, at byte 7
                        // + 3N, so N = 2 puts it at byte 13 and the ranges from 14; each range is
                        // four bytes, big-endian start then end.
                        int iStart = Code_Pair_Temp.Length;
                        int iLength = bRecv[iOffset];
                        Font_File_Information.Num_Code_Pair = iStart + iLength;
                        // Ranges from every section are appended, so Num_Code_Pair ends as the
                        // total across sections.
                        Array.Resize(ref Code_Pair_Temp, Font_File_Information.Num_Code_Pair);
                        for (int i = 0; i < bRecv[iOffset]; i++)
                        {
                            Code_Pair_Temp[iStart + i] = new Font_Code_Pair();
                            Code_Pair_Temp[iStart + i].Code_Start = Convert.ToUInt16(bRecv[iOffset + 1 + i * 4] * 256 + bRecv[iOffset + 1 + i * 4 + 1]);
                            Code_Pair_Temp[iStart + i].Code_End = Convert.ToUInt16(bRecv[iOffset + 1 + i * 4 + 2] * 256 + bRecv[iOffset + 1 + i * 4 + 3]);
                        }
                        iStart += iLength;
                    }
                    Font_File_Information.Code_Pair = Code_Pair_Temp;

                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
            }
            catch (Exception e)
            {
                Log.WriteFtp(e.Message + " Get_Read_Type_File_Information");
            }
        }

        /// <summary>
        /// Reads calibration into the given MCU, choosing the accepted reply by model class: ME_1
        /// takes 11 bytes with five values, or 12 bytes with Calib_H_Tube when firmware is 01.36 or
        /// later; ME_2 needs the 12-byte form. Any other class shows a message and changes nothing.
        /// iFWIDClass and bFWGE0136 come from Get_Read_MCU_Information, which must run first.
        /// </summary>
        public static void Get_Read_Factory_Calibration(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_Factory_Calibration, bData, 5);

                if (MCU.iFWIDClass == FWIDClass.ME_1_Series)
                {
                    if (bRecv.Length == 11 && bRecv[4] == 0x89)
                    {
                        MCU.Calib_H = bRecv[5];
                        MCU.Calib_V = bRecv[6];
                        MCU.Calib_Cutter_Half = bRecv[7];
                        MCU.Calib_Cutter_Full = bRecv[8];
                        MCU.Calib_Darkness = bRecv[9];
                    }
                    else if ((MCU.bFWGE0136) && bRecv.Length == 12 && bRecv[4] == 0x89)
                    {
                        MCU.Calib_H = bRecv[5];
                        MCU.Calib_V = bRecv[6];
                        MCU.Calib_Cutter_Half = bRecv[7];
                        MCU.Calib_Cutter_Full = bRecv[8];
                        MCU.Calib_Darkness = bRecv[9];
                        MCU.Calib_H_Tube = bRecv[10];
                    }
                    else
                    {
                        // Logs reply bytes 4 to 9 of the rejected reply for diagnosis.
                        string sLog_SLEEP_Recv = "●Get_Read_Factory_Calibration: bRecv[4]~[9]=";
                        for (int i = 4; i <= 9; i++) sLog_SLEEP_Recv = sLog_SLEEP_Recv+ bRecv[i].ToString("X2") + " ";

                        Log.WriteFtp(sLog_SLEEP_Recv);
                    }
                }
                else if (MCU.iFWIDClass == FWIDClass.ME_2_Series)
                {
                    if (bRecv.Length == 12 && bRecv[4] == 0x89)
                    {
                        MCU.Calib_H = bRecv[5];
                        MCU.Calib_V = bRecv[6];
                        MCU.Calib_Cutter_Half = bRecv[7];
                        MCU.Calib_Cutter_Full = bRecv[8];
                        MCU.Calib_Darkness = bRecv[9];
                        MCU.Calib_H_Tube = bRecv[10];
                    }
                    else
                    {
                        string sLog_SLEEP_Recv = "●Get_Read_Factory_Calibration: bRecv[4]~[9]=";
                        // This branch logs bytes 4 to 10.
                        for (int i = 4; i <= 10; i++) sLog_SLEEP_Recv = sLog_SLEEP_Recv + bRecv[i].ToString("X2") + " ";

                        Log.WriteFtp(sLog_SLEEP_Recv);
                    }
                }
                else
                {
                    MessageBox.Show("Unknown FWIDClass");
                }
                

                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Fills stStatistics_Summary from a 45-byte 0x8A reply: power-on date and time in bytes
        /// 5-11, then eight big-endian 32-bit counters at offsets 12 to 40 in four-byte steps. On
        /// success the device statistics follow on the same open port. A bad reply clears
        /// bTotal_Length_Read_OK, which blocks SQL_Update_Statistics_Summary until
        /// SQL_Read_Statistics_Summary sets it again.
        /// </summary>
        public static void Get_Read_Statistics_Summary()
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_Statistics_Summary, bData, 5);
                if (bRecv.Length == 45 && bRecv[4] == 0x8A)
                {
                    stStatistics_Summary.sPowerOn_Time = (bRecv[5] * 256 + bRecv[6]).ToString();
                    stStatistics_Summary.sPowerOn_Time += "/" + bRecv[7].ToString().PadLeft(2, '0');
                    stStatistics_Summary.sPowerOn_Time += "/" + bRecv[8].ToString().PadLeft(2, '0');
                    stStatistics_Summary.sPowerOn_Time += " " + bRecv[9].ToString().PadLeft(2, '0');
                    stStatistics_Summary.sPowerOn_Time += ":" + bRecv[10].ToString().PadLeft(2, '0');
                    stStatistics_Summary.sPowerOn_Time += ":" + bRecv[11].ToString().PadLeft(2, '0');

                    stStatistics_Summary.lTotal_Length = Common.lBytetoUInt32_HB1st(bRecv, 12);
                    if (stStatistics_Summary.lTotal_Length == 0)
                    {
                        Log.WriteFtp("●正常封包 Total_Length 讀出來就是 0, , MCU:" + MCU.lMCUIDSN.ToString());
                    }
                    stStatistics_Summary.lOperation_Hour = Common.lBytetoUInt32_HB1st(bRecv, 16);
                    stStatistics_Summary.lLength_Tube = Common.lBytetoUInt32_HB1st(bRecv, 20);
                    stStatistics_Summary.lLength_Label = Common.lBytetoUInt32_HB1st(bRecv, 24);
                    stStatistics_Summary.lLength_Plate = Common.lBytetoUInt32_HB1st(bRecv, 28);
                    stStatistics_Summary.lLength_Shrinkable = Common.lBytetoUInt32_HB1st(bRecv, 32);
                    stStatistics_Summary.lHalfCut_Count = Common.lBytetoUInt32_HB1st(bRecv, 36);
                    stStatistics_Summary.lFullCut_Count = Common.lBytetoUInt32_HB1st(bRecv, 40);

                    // The port is open at this point, so the nested call neither reopens nor
                    // closes it.
                    Get_Read_Device_Statistics();
                }
                else
                {
                    stStatistics_Summary.bTotal_Length_Read_OK = false;
                    stStatistics_Summary.lTotal_Length = 0;
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Sets the MCU clock to dtSend and returns the time echoed in the 0x8C reply. Without that
        /// reply it returns the PC's current time, and a fixed fallback date when the port cannot
        /// be opened. The year goes out as two big-endian bytes, so 2048 is sent as 8 then 0.
        /// </summary>
        public static DateTime Set_Set_Date_and_Time(DateTime dtSend)
        {
            bool bAlreadyOpen;
            byte[] bData;

            string sDT = "";
            DateTime dtTemp = DateTime.Now;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return dtTemp = System.Convert.ToDateTime("2019/01/01 00:00:00");
                }

                bData = new byte[] { Convert.ToByte(dtSend.Year / 256), Convert.ToByte(dtSend.Year % 256), 
                    Convert.ToByte(dtSend.Month), Convert.ToByte(dtSend.Day), Convert.ToByte(dtSend.Hour),
                    Convert.ToByte(dtSend.Minute), Convert.ToByte(dtSend.Second)};
                bRunCommand(MCUCMD.Set_Date_and_Time, bData, 5);
                if (bRecv.Length > 4 && bRecv[4] == 0x8C)
                {
                    // The echo uses the sent layout shifted to start at byte 5 and is parsed back
                    // through a yyyy/MM/dd HH:mm:ss string.
                    sDT += (bRecv[5] * 256 + bRecv[6]).ToString();
                    sDT += "/" + bRecv[7].ToString().PadLeft(2, '0');
                    sDT += "/" + bRecv[8].ToString().PadLeft(2, '0');
                    sDT += " " + bRecv[9].ToString().PadLeft(2, '0');
                    sDT += ":" + bRecv[10].ToString().PadLeft(2, '0');
                    sDT += ":" + bRecv[11].ToString().PadLeft(2, '0');
                    dtTemp = Convert.ToDateTime(sDT);
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
            return dtTemp;
        }

        /// <summary>
        /// Returns the MCU clock from a 0x8D reply with the same byte layout as
        /// Set_Set_Date_and_Time's echo; falls back to the PC's current time on a bad reply and to
        /// a fixed date when the port cannot be opened.
        /// </summary>
        public static DateTime Get_Read_Date_and_Time()
        {
            bool bAlreadyOpen;
            byte[] bData;

            DateTime dtResult = DateTime.Now;
            String sDT = "";

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return dtResult = System.Convert.ToDateTime("2019/01/01 00:00:00");
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_Date_and_Time, bData, 5);
                if (bRecv.Length > 4 && bRecv[4] == 0x8D)
                {
                    sDT += (bRecv[5] * 256 + bRecv[6]).ToString();
                    sDT += "/" + bRecv[7].ToString().PadLeft(2, '0');
                    sDT += "/" + bRecv[8].ToString().PadLeft(2, '0');
                    sDT += " " + bRecv[9].ToString().PadLeft(2, '0');
                    sDT += ":" + bRecv[10].ToString().PadLeft(2, '0');
                    sDT += ":" + bRecv[11].ToString().PadLeft(2, '0');
                    dtResult = Convert.ToDateTime(sDT);
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
            return dtResult;
        }

        /// <summary>
        /// Sends material type MT, material size MS and the four adjustment bytes in Cali to the
        /// MCU, ignoring the reply. Convert.ToByte throws OverflowException for any value outside 0
        /// to 255 before anything is sent.
        /// </summary>
        public static void Set_Set_Adjustment_Data(int MT, int MS, MCU_Calibration_Data Cali)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { Convert.ToByte(MT), Convert.ToByte(MS), Convert.ToByte(Cali.bHorizontal),
                    Convert.ToByte(Cali.bVertical), Convert.ToByte(Cali.bHalf_Cut), Convert.ToByte(Cali.bFull_Cut)};
                bRunCommand(MCUCMD.Set_Material_Printing_Parameters, bData, 5);
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Requests adjustment values for material type MT and size MS; on a 0x8F reply bytes 7 to
        /// 10 go into Cali and bMCURead is set, with bytes 5 and 6 skipped. Any other reply leaves
        /// Cali untouched.
        /// </summary>
        public static void Get_Read_Adjustment_Data(int MT, int MS, MCU_Calibration_Data Cali)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { Convert.ToByte(MT), Convert.ToByte(MS) };
                bRunCommand(MCUCMD.Read_Material_Printing_Parameters, bData, 5);
                if (bRecv.Length > 4 && bRecv[4] == 0x8F)
                {
                    Cali.bHorizontal = bRecv[7];
                    Cali.bVertical = bRecv[8];
                    Cali.bHalf_Cut = bRecv[9];
                    Cali.bFull_Cut = bRecv[10];
                    Cali.bMCURead = true;
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Sends Connection_Request with the single State byte. Returns true when no exception
        /// occurred, without looking at the reply or timeout result, and false with an error box on
        /// an exception; it also returns false when the port cannot be opened.
        /// </summary>
        public static bool Set_Connection_Request(byte State)
        {
            bool bAlreadyOpen;
            byte[] bData;
            bool bOK = false;

            if (MCU.COMport != null)
            {
                try
                {
                    bAlreadyOpen = MCU.COMport.IsOpen;
                    if (!bAlreadyOpen)
                    {
                        if (!RetryMCUCOMportOpen())
                            return false;
                    }

                    bData = new byte[] { State };
                    bRunCommand(MCUCMD.Connection_Request, bData, 5);
                    if (!bAlreadyOpen) MCU.COMport.Close();

                    bOK = true;
                }
                catch (Exception ex)
                {
                    Common.MessageBoxShowError("無法與線號機連線");
                    bOK = false;
                }
            }
            return bOK;
        }

        /// <summary>
        /// Reads the ribbon cassette tag through the MCU into the given RFID. True only when the
        /// tag holds a nonzero serial at page 10; a blank tag, short reply, offline MCU or
        /// exception gives false. Each 0x94 reply also refreshes the machine-usage slots through
        /// SQLorNot_CheckRibbionMachineID, which may query the database.
        /// </summary>
        public static bool Get_Read_RFID_Content(ref struct_RFID RFID)
        {
            bool bAlreadyOpen;
            byte[] bData;
            bool bReadOK = false;

            if (MCU.bMCUOnline)
            {
                try
                {
                    if (MCU.COMport != null)
                    {
                        bAlreadyOpen = MCU.COMport.IsOpen;
                        if (!bAlreadyOpen)
                        {
                            if (!RetryMCUCOMportOpen())
                                return false;
                            bReadOK = false;
                        }

                        bData = new byte[] { 1 }; // 1
                        bRunCommand(MCUCMD.Read_RFID_Content, bData, 5);
                        if (bRecv[4] == 0x94)
                        {
                            // A reply under 20 bytes is shown as a cassette error and clears the
                            // serial.
                            if (bRecv.Length < 20)
                            {
                                Common.MessageBoxShowError("●色帶卡匣錯誤，請再試一次●");
                                Log.WriteFtp(" Get_Read_RFID_Content() ●色帶卡匣錯誤，請再試一次●bRecv.Length = " + bRecv.Length.ToString());
                                RFID.sRSNPR = "";
                                RFID.lRSN = 0;
                            }
                            else
                            {
                                // Every byte from index 6 up to the checksum is XORed in place
                                // with the model byte from Get_Read_MCU_Information before any
                                // field is read, so that call must come first; later lPage reads
                                // see the XORed values.
                                for (int i = 6; i < bRecv.Length - 1; i++) bRecv[i] ^= MCU.bModel;
                                int iIsItInit = 0;
                                // A tag whose first page, bytes 6-9, sums to 0 is treated as
                                // uninitialised, and every field and machine slot is cleared.
                                for (int i = 6; i < 10; i++) iIsItInit = iIsItInit + bRecv[i];
                                if (iIsItInit == 0)
                                {
                                    RFID.sRSNPR = "";
                                    RFID.lRSN = 0;
                                    for (int i = 0; i < Common.RFID.MAX_Machine; i++)
                                    {
                                        RFID.Machine[i].lMCUIDSN = 0;
                                        RFID.Machine[i].lLENU = 0;
                                        RFID.Machine[i].sMCUIDSN = "";
                                    }
                                }
                                else
                                {
                                    if (bRecv[6 + 8 * 4 + 3] < 0) Log.WriteFtp("Get_Read_RFID_Content, bRecv[6 + 8 * 4 + 3] =" + bRecv[6 + 8 * 4 + 3].ToString());
                                    if (bRecv[6 + 9 * 4 + 0] - 11 < 0) Log.WriteFtp("Get_Read_RFID_Content, bRecv[6 + 9 * 4 + 0] =" + bRecv[6 + 9 * 4 + 0].ToString());

                                    // sRSNPR joins byte 40 as a number, a character picked by byte
                                    // 41 from 0-9 and A-C, a character picked by byte 42 minus 11
                                    // from 1 and 2, and four UTF-8 bytes from 70. An index outside
                                    // those strings makes Substring throw, which the catch turns
                                    // into a false result.
                                    RFID.sRSNPR = bRecv[6 + 8 * 4 + 2].ToString() + "0123456789ABC".Substring(bRecv[6 + 8 * 4 + 3], 1) + "12".Substring(bRecv[6 + 9 * 4 + 0] - 11, 1) + System.Text.Encoding.UTF8.GetString(bRecv, 6 + 16 * 4 + 0, 4);
                                    // Pages 10 to 15 are big-endian 32-bit values at byte 6 + 4 ×
                                    // page, so page 10 is bytes 46-49; a zero serial leaves the
                                    // other pages unread and the result false.
                                    RFID.lRSN = lPage(10);
                                    if (RFID.lRSN != 0)
                                    {
                                        RFID.lDTM = lPage(11);
                                        RFID.lLENC = lPage(12);
                                        RFID.lLENU = lPage(13);
                                        RFID.lDTF = lPage(14);
                                        RFID.lDTL = lPage(15);
                                        bReadOK = true;
                                    }
                                }
                            }
                            // Runs for every 0x94 reply, blank or not, on the already XORed
                            // buffer.
                            SQLorNot_CheckRibbionMachineID(bRecv);
                        }
                        if (!bAlreadyOpen) MCU.COMport.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " Get_Read_RFID_Content()");
                    bReadOK = false;
                }
            }
            else
            {
                // Offline MCU: the serial is cleared so database updates that test lRSN are
                // skipped.
                RFID.sRSNPR = "";
                RFID.lRSN = 0;
                bReadOK = false;
            }
            return bReadOK;
        }

        /// <summary>
        /// Reads per-size counters for one material type; the parameter named MS is used as the
        /// material-type index into frm_Main.stPrintSize and stMatStatistic. A valid 0x95 reply is
        /// 7 + 16 × size-count bytes, 55 for three sizes, with four big-endian counters per size
        /// from byte 6. Any other reply zeroes that type's counters.
        /// </summary>
        public static void Get_Read_Material_Statistics(UInt16 MS)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                // Convert.ToByte throws for an index above 255.
                bData = new byte[] { Convert.ToByte(MS) };
                bRunCommand(MCUCMD.Read_Material_Statistics, bData, 5);
                // The expected size comes from frm_Main.stPrintSize, so that table must be set up
                // before this is called.
                if (bRecv.Length == 7 + frm_Main.stPrintSize[MS].iItemValue.Length * 16 && bRecv[4] == 0x95)
                {
                    for (int i = 0; i < frm_Main.stPrintSize[MS].iItemValue.Length; i++)
                    {
                        frm_Main.stMatStatistic[MS][i].lHalfCut_Count = Common.lBytetoUInt32_HB1st(bRecv, 6 + (i * 4 + 0) * 4);
                        frm_Main.stMatStatistic[MS][i].lFullCut_Count = Common.lBytetoUInt32_HB1st(bRecv, 6 + (i * 4 + 1) * 4);
                        frm_Main.stMatStatistic[MS][i].lPrinting_Times = Common.lBytetoUInt32_HB1st(bRecv, 6 + (i * 4 + 2) * 4);
                        frm_Main.stMatStatistic[MS][i].lPrinting_Length = Common.lBytetoUInt32_HB1st(bRecv, 6 + (i * 4 + 3) * 4);
                    }
                }
                else
                {
                    for (int i = 0; i < frm_Main.stPrintSize[MS].iItemValue.Length; i++)
                    {
                        frm_Main.stMatStatistic[MS][i].lHalfCut_Count = 0;
                        frm_Main.stMatStatistic[MS][i].lFullCut_Count = 0;
                        frm_Main.stMatStatistic[MS][i].lPrinting_Times = 0;
                        frm_Main.stMatStatistic[MS][i].lPrinting_Length = 0;
                    }
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Fills the 16 device counters from a 70-byte 0x96 reply: 5 header bytes, 16 big-endian
        /// 4-byte values, and the checksum. Any other reply sets all 16 to 0.
        /// </summary>
        public static void Get_Read_Device_Statistics()
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_Device_Statistics, bData, 5);
                if (bRecv.Length == 70 && bRecv[4] == 0x96)
                {
                    for (int i = 0; i < 16; i++)
                    {
                        // Counter i occupies bytes 5 + 4i to 8 + 4i.
                        stStatistics_Summary.lDevice_Statistics[i] = Common.lBytetoUInt32_HB1st(bRecv, 5 + i * 4);
                    }
                }
                else
                {
                    for (int i = 0; i < 16; i++)
                    {
                        stStatistics_Summary.lDevice_Statistics[i] = 0;
                    }
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Writes identity data to the MCU in a 76-byte payload: printer ID big-endian in bytes
        /// 0-3, printer serial ASCII in 4-19, printer name UTF-16 in 20-51, zeros in 52-59 and core
        /// serial ASCII in 60-75. Each text is cut or zero-padded to its width, so at most 16 name
        /// characters fit. A nonzero lMCUIDSN overrides lPrinterID.
        /// </summary>
        public static void Set_Set_Factory_Device_Information(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                // 4 + 16 + 32 + 8 + 16 gives 76 bytes.
                bData = new byte[4 + 16 + 32 + 8 + 16];

                // With neither ID known an error box is shown and nothing is sent.
                if (MCU.lMCUIDSN == 0 && MCU.lPrinterID == 0)
                {
                    MessageBox.Show("M0007 Error");
                    return;
                }
                
                if (MCU.lMCUIDSN != 0)
                    MCU.lPrinterID = MCU.lMCUIDSN;
                
                SetUInt32ByteArrayHB1st(bData, 0, MCU.lPrinterID);
                // sTPSNPR comes from the database; when it was never loaded, the serial read from
                // the MCU is written back unchanged.
                if (Common.MCU.sTPSNPR == null)
                    Common.MCU.sTPSNPR = Common.MCU.sPrinterSN;
                
                byte[] tempPrinterSN = System.Text.Encoding.ASCII.GetBytes(Common.MCU.sTPSNPR);
                for (int i = 0; i < 16; i++)
                {
                    if (i < tempPrinterSN.Length)
                        bData[4 + i] = tempPrinterSN[i];
                    else
                        bData[4 + i] = 0x00;
                }
                
                // Unicode is UTF-16 little-endian, two bytes per character, matching how
                // Get_Read_Factory_Device_Information decodes bytes 25-56.
                byte[] tempPrinterName = System.Text.Encoding.Unicode.GetBytes(MCU.sPrinterName);
                for (int i = 0; i < 32; i++)
                {
                    if (i < tempPrinterName.Length)
                        bData[4 + 16 + i] = tempPrinterName[i];
                    else
                        bData[4 + 16 + i] = 0x00;
                }
                
                for (int i = 52; i < 60; i++)
                    bData[i] = 0;

                byte[] tempMechnismSN = System.Text.Encoding.ASCII.GetBytes(Common.MCU.sCORESN);
                for (int i = 0; i < 16; i++)
                {
                    if (i < tempMechnismSN.Length)
                        bData[60 + i] = tempMechnismSN[i];
                    else
                        bData[60 + i] = 0x00;
                }
                bRunCommand(MCUCMD.Set_Factory_Device_Information, bData, 5);
                if (bRecv.Length > 4 && bRecv[4] == 0x97)
                    Log.WriteFtp("Print, MCU:" + Common.MCU.lMCUIDSN.ToString() + " Set_Factory_Device_Information");

                if (!bAlreadyOpen) MCU.COMport.Close();

            }
        }

        /// <summary>
        /// Parses the 0x98 reply into the given MCU. It accepts 85 bytes on ME_1 with firmware
        /// 01.06 or later, or 86 bytes with firmware 01.20 or later or on ME_2. Layout: printer ID
        /// 5-8, serial 9-24, UTF-16 name 25-56, sales area 57-64, mechanism serial 65-80, then
        /// factory state, BLE type and, in 86 bytes, language version. Other lengths ask for a
        /// firmware update.
        /// </summary>
        public static void Get_Read_Factory_Device_Information(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;
            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes
                bRunCommand(MCUCMD.Read_Factory_Device_Information, bData, 5);

                int iBufferLength_80 = 85;
                int iBufferLength_86 = 86;

                if (bRecv.Length > 4 && bRecv[4] == 0x98)
                {
                    if (((MCU.iFWIDClass == FWIDClass.ME_1_Series) && bRecv.Length == iBufferLength_80 && MCU.bFWGE0106) ||
                        (bRecv.Length == iBufferLength_86 && MCU.bFWGE0120 ||
                        (MCU.iFWIDClass == FWIDClass.ME_2_Series) && bRecv.Length == iBufferLength_86))
                    {
                        MCU.lPrinterID = Common.lBytetoUInt32_HB1st(bRecv, 5);
                        int i = 0;
                        for (; i < 16; i++)
                        {
                            if (bRecv[9 + i] == 0) break;
                        }
                        // The serial ends at the first NUL or after 16 bytes.
                        MCU.sPrinterSN = System.Text.Encoding.ASCII.GetString(bRecv, 9, i);
                        MCU.sPrinterName = "";
                        // 32 bytes of UTF-16 hold 16 characters; trailing NULs of shorter names
                        // are trimmed.
                        MCU.sPrinterName = System.Text.Encoding.Unicode.GetString(bRecv, 25, 32).TrimEnd(new char[] { (char)0x00 });

                        // An empty name becomes 0 plus the serial from its sixth character on, so
                        // AB1230042 gives 030042; serials shorter than 5 characters give 000000.
                        if(MCU.sPrinterName.Length == 0)
                        {
                            if(MCU.sPrinterSN.Length < 5)
                            {
                                MCU.sPrinterName = "000000";
                            }    
                            else
                            {
                                MCU.sPrinterName = "0" + MCU.sPrinterSN.Substring(5);
                            }
                        }

                        MCU.sSalesArea = "";
                        for (i = 0; i < 8; i++)
                        {
                            // The 8 sales-area bytes become 16 uppercase hex digits.
                            MCU.sSalesArea += Convert.ToString(bRecv[i + 57], 16).ToUpper().PadLeft(2, '0');
                        }

                        for (i = 0; i < 16; i++)
                        {
                            if (bRecv[57 + 8 + i] == 0) break;
                        }
                        MCU.sMechnismSN = System.Text.Encoding.ASCII.GetString(bRecv, 57 + 8, i);

                        // Factory state is big-endian in bytes 81-82 and BLE type is byte 83, read
                        // for 85 bytes with firmware 01.06 or later or 86 bytes with 01.20 or
                        // later.
                        if ((bRecv.Length == iBufferLength_80 && MCU.bFWGE0106) ||
                            (bRecv.Length == iBufferLength_86 && MCU.bFWGE0120))
                        {
                            int iOffset = 81;
                            MCU.iFactoryState = System.Convert.ToUInt16(bRecv[iOffset] * 256 + bRecv[iOffset + 1]);
                            MCU.BLEModuleType = bRecv[iOffset + 2];
                        }

                        if ((bRecv.Length == iBufferLength_86) && MCU.bFWGE0120)
                        {
                            int iOffset = 84;
                            MCU.LanguageVersion = bRecv[iOffset];
                        }
                    }
                    else
                    {
                        MessageBoxShowError("Read_Factory_Device_Information Error, 請更新韌體至最新版本！");
                    }
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Maps the ET-prefixed model text to a class: ET80 is TEST, ET81-ET84 and ET41-ET44 are
        /// ME_1_Series, ET85 and ET45 are ME_2_Series, anything else is UNKNOWN, which makes
        /// Get_Read_Factory_Calibration show a message.
        /// </summary>
        private static FWIDClass i_GetModelClass(string sFWID)
        {
            FWIDClass iClass;

            iClass = FWIDClass.UNKNOWN;
            switch(sFWID)
            {
                case "ET80":
                    iClass = FWIDClass.TEST;
                    break;
                case "ET81":
                case "ET82":
                case "ET83":
                case "ET84":
                case "ET41":
                case "ET42":
                case "ET43":
                case "ET44":
                    iClass = FWIDClass.ME_1_Series;
                    break;
                case "ET85":
                case "ET45":
                    iClass = FWIDClass.ME_2_Series;
                    break;
                default:
                    break;
            }

            return iClass;
        }
        /// <summary>
        /// Reads the cassettes used in this MCU, only for firmware 00.74 or later by string
        /// comparison. A 0x99 reply holds (length - 6) / 16 records of four big-endian 32-bit
        /// values from byte 5: cassette ID, total used, used in this device and time stamp; 38
        /// bytes give 2 records.
        /// </summary>
        public static void Get_Read_Used_Cassette_List()
        {
            if (String.Compare(MCU.sFirmwareVer, "00.74") >= 0)
            {
                if (MCU.COMport != null)
                {
                    bool bAlreadyOpen;
                    byte[] bData;
                    bAlreadyOpen = MCU.COMport.IsOpen;
                    if (!bAlreadyOpen)
                    {
                        if (!RetryMCUCOMportOpen())
                            return;
                    }
                    bData = new byte[] { }; // 0 Bytes
                    bRunCommand(MCUCMD.Read_Used_Cassette_List, bData, 5);


                    // The count is computed before the reply is validated; the else branch resets
                    // it to 0 when the length does not fit whole records.
                    n_Used_Cassette_List = (bRecv.Length - 6) / 16;
                    if (((bRecv.Length - 6) % 16) == 0 && bRecv[4] == 0x99)
                    {
                        // The array is reallocated only when the count changes, and Array.Resize
                        // keeps existing elements.
                        if (stUsed_Cassette_List.Length != n_Used_Cassette_List) Array.Resize(ref stUsed_Cassette_List, n_Used_Cassette_List);
                        for (int i = 0; i < n_Used_Cassette_List; i++)
                        {
                            // Record i's four values start at byte 5 + 16i.
                            stUsed_Cassette_List[i].CassetteID = Common.lBytetoUInt32_HB1st(bRecv, 5 + (i * 4 + 0) * 4);
                            stUsed_Cassette_List[i].UsedTotal = Common.lBytetoUInt32_HB1st(bRecv, 5 + (i * 4 + 1) * 4);
                            stUsed_Cassette_List[i].UsedInDevice = Common.lBytetoUInt32_HB1st(bRecv, 5 + (i * 4 + 2) * 4);
                            stUsed_Cassette_List[i].TimeStamp = Common.lBytetoUInt32_HB1st(bRecv, 5 + (i * 4 + 3) * 4);
                        }
                    }
                    else
                    {
                        n_Used_Cassette_List = 0;
                    }
                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
            }
        }

        /// <summary>
        /// Sends the six configuration bytes in the same order Get_Read_Device_Configuration reads
        /// them back; the reply is not used.
        /// </summary>
        public static void Set_Set_Device_Configuration(Device_Configuration DevConfig)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[]{
                    DevConfig.OffsetDarkness,
                    DevConfig.LCDBrightness,
                    DevConfig.Language,
                    DevConfig.EnableLowSpeed,
                    DevConfig.EnableBeeper,
                    DevConfig.PowerSavingMode
                };
                bRunCommand(MCUCMD.Set_Device_Configuration, bData, 5);
                if (bRecv.Length == 6)
                {
                    byte bResult = bRecv[4];
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Waits up to 100 × 100 ms, about 10 s, for MCU.bMCUBusy to clear, then reads six
        /// configuration bytes from a 12-byte 0x9B reply into DevConfig. Returns false only when
        /// the port cannot be opened; a busy timeout shows an error box and a bad reply is logged,
        /// both still returning true with DevConfig unchanged.
        /// </summary>
        public static bool Get_Read_Device_Configuration(ref Device_Configuration DevConfig)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {
                bAlreadyOpen = MCU.COMport.IsOpen;

                int iTryCount = 0;
                // Thread.Sleep blocks without DoEvents, so only code on another thread can clear
                // the flag during this wait.
                while ((MCU.bMCUBusy) && iTryCount < 100)
                {
                    iTryCount++; Thread.Sleep(100);
                }
                if (iTryCount < 100)
                {
                    if (!bAlreadyOpen)
                        if (!RetryMCUCOMportOpen())
                            return false;

                    bData = new byte[] { }; // 0 Bytes
                    bRunCommand(MCUCMD.Read_Device_Configuration, bData, 5);
                    if (bRecv.Length == 12 && bRecv[4] == 0x9B)
                    {
                        DevConfig.OffsetDarkness = bRecv[5];
                        DevConfig.LCDBrightness = bRecv[6];
                        DevConfig.Language = bRecv[7];
                        DevConfig.EnableLowSpeed = bRecv[8];
                        DevConfig.EnableBeeper = bRecv[9];
                        DevConfig.PowerSavingMode = bRecv[10];
                    }
                    else
                    {
                        Log.WriteFtp("Get_Read_Device_Configuration Error");
                    }
                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
                else
                {
                    MessageBoxShowError("與線號機連線錯誤！(Read_Device_Configuration)");
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the current print type and material size from frm_Main.stSet with both motor
        /// speeds as big-endian 16-bit values; the timeout of 0 means the reply is barely waited
        /// for.
        /// </summary>
        public static void Set_Motor_Speed_Control(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { Convert.ToByte(frm_Main.stSet.iPrintType), Convert.ToByte(frm_Main.stSet.MS), 
                    Convert.ToByte(MCU.iMotor1 / 256), Convert.ToByte(MCU.iMotor1 % 256), 
                    Convert.ToByte(MCU.iMotor2 / 256), Convert.ToByte(MCU.iMotor2 % 256) };
                bRunCommand(MCUCMD.Motor_Speed_Control, bData, 0);
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Reads both motor speeds for the current print type and size from a 0xB3 reply, bytes 7-8
        /// and 9-10 big-endian. A 0xB3 reply under 10 bytes shows a firmware-update warning; other
        /// replies are logged and leave the speeds unchanged.
        /// </summary>
        public static void Get_Read_Motor_Speed(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { Convert.ToByte(frm_Main.stSet.iPrintType), Convert.ToByte(frm_Main.stSet.MS) };
                bRunCommand(MCUCMD.Read_Motor_Speed, bData, 5);
                if (bRecv.Length > 4 && bRecv[4] == 0xB3)
                {
                    if (bRecv.Length < 10)
                    {
                        Common.MessageBoxShowError("●●●注意：請更新韌體，否則不相容●●●");
                    }
                    else
                    {
                        MCU.iMotor1 = Convert.ToUInt16(bRecv[7] * 256 + bRecv[8]);
                        MCU.iMotor2 = Convert.ToUInt16(bRecv[9] * 256 + bRecv[10]);
                    }
                }
                else
                {
                    Log.WriteFtp("Reply_Motor_Speed Error");
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Uses the same busy wait as Get_Read_Device_Configuration, then reads half-cut and
        /// full-cut steps from reply bytes 7 and 8 for the current print type and size. Only a
        /// length over 8 bytes is checked, not the reply code.
        /// </summary>
        public static bool Get_Read_Cutter_Depth(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;
            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;

                int iTryCount = 0;
                while ((MCU.bMCUBusy) && iTryCount < 100)
                {
                    iTryCount++; Thread.Sleep(100);
                }
                if (iTryCount < 100)
                {
                    if (!bAlreadyOpen)
                        if (!RetryMCUCOMportOpen())
                            return false;

                    bData = new byte[] { Convert.ToByte(frm_Main.stSet.iPrintType), Convert.ToByte(frm_Main.stSet.MS) };
                    bRunCommand(MCUCMD.Read_Cutter_Depth, bData, 5);

                    if (bRecv.Length > 8)
                    {
                        MCU.iHCStep = Convert.ToUInt16(bRecv[7]);
                        MCU.iFCStep = Convert.ToUInt16(bRecv[8]);
                    }
                    if (!bAlreadyOpen) MCU.COMport.Close();
                }
                else
                {
                    MessageBoxShowError("與線號機連線錯誤！(Read_Cutter_Depth)");
                }
            }
            return true;
        }
        /// <summary>
        /// Opens Common.MCU.COMport, retrying while the user picks Retry. Only HResult -2147024891,
        /// 0x80070005 as unsigned, the access-denied code SerialPort raises when another handle
        /// holds the port, leads to the Retry/Cancel prompt; Cancel or any other error returns
        /// false, success returns true.
        /// </summary>
        public static bool RetryMCUCOMportOpen()
        {
            while (true)
            {
                try
                {
                    MCU.COMport.Open();
                    break;
                }
                catch (Exception ex)
                {
                    if (ex.HResult == -2147024891)
                    {
                        Thread.Sleep(100);
                        Application.DoEvents();
                        if (MessageBox.Show("線號機使用中...(重試/放棄)", "確認", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                            return false;
                    }
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Sends the current print type and size with half-cut and full-cut steps as big-endian
        /// 16-bit values, ignoring the reply.
        /// </summary>
        public static void Set_Set_Cutter_Depth(MCU MCU)
        {
            bool bAlreadyOpen;
            byte[] bData;

            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { Convert.ToByte(frm_Main.stSet.iPrintType), Convert.ToByte(frm_Main.stSet.MS),
                    Convert.ToByte(MCU.iHCStep / 256), Convert.ToByte(MCU.iHCStep % 256), 
                    Convert.ToByte(MCU.iFCStep / 256), Convert.ToByte(MCU.iFCStep % 256) };
                bRunCommand(MCUCMD.Set_Cutter_Depth, bData, 5);
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// From a 10-byte 0xB5 reply, stores the sensor byte, the ribbon byte and the thermal head
        /// temperature times ten from big-endian bytes 7-8, so 0x01 0x2C means 30.0 degrees. Other
        /// replies leave the values unchanged.
        /// </summary>
        public static void Get_Read_Sensor_State()
        {
            bool bAlreadyOpen;
            byte[] bData;
            if (MCU.COMport != null)
            {

                bAlreadyOpen = MCU.COMport.IsOpen;
                if (!bAlreadyOpen)
                {
                    if (!RetryMCUCOMportOpen())
                        return;
                }

                bData = new byte[] { }; // 0 Bytes

                bRunCommand(MCUCMD.Read_Sensor_State, bData, 5);

                if (bRecv.Length == 10 && bRecv[4] == 0xB5)
                {
                    MCU.Sensor_State = bRecv[5];
                    MCU.Ribbon_State = bRecv[6];
                    MCU.Thermal_Head_T_Mul10 = bRecv[7] * 256 + bRecv[8];
                }
                if (!bAlreadyOpen) MCU.COMport.Close();
            }
        }

        /// <summary>
        /// Returns the UTF-16 code of the first character, or 0 for an empty string; characters
        /// beyond ASCII return values above 127.
        /// </summary>
        public static int RetAsciiCode(string MyString)
        {
            if (MyString.Length == 0) return 0;
            if (MyString.Length > 1)
                MyString = MyString[0].ToString();
            int iRetCode = System.Convert.ToChar(MyString);
            var iret = System.Text.Encoding.ASCII.GetBytes(MyString); // Byte Array
            return iRetCode;
        }
        /// <summary>
        /// Returns the one-character string for a UTF-16 code; Convert.ToChar throws
        /// OverflowException outside 0 to 65535.
        /// </summary>
        public static string RetAsciiChar(int AsciiCode)
        {
            string sRet = System.Convert.ToChar(AsciiCode).ToString();
            return sRet;
        }

        /// <summary>
        /// Returns target's text in the current language. On a miss it appends a placeholder row
        /// holding target with a per-language prefix, re-sorts the table by key, rewrites
        /// language.Json under sdatPath with the whole table, and returns target itself for this
        /// call.
        /// </summary>
        public static string sLang(string target)//返回語系後的值
        {
            string sResult = sLanguageBinarySearch(target);
            if (sResult == null)
            {
                Array.Resize(ref language, language.Length + 1);
                language[language.Length - 1] = new LanguageMapping();
                language[language.Length - 1].sLanguage= new string[MAX_Language];
                language[language.Length - 1].sKey = target;
                language[language.Length - 1].sLanguage[0] = "繁" + target;
                language[language.Length - 1].sLanguage[1] = "简" + target;
                language[language.Length - 1].sLanguage[2] = "En_" + target;
                // Sorting after each append keeps the order sLanguageBinarySearch relies on; it
                // uses the same culture-sensitive CompareTo as the search.
                Array.Sort(language, delegate (LanguageMapping x, LanguageMapping y)
                { return x.sKey.CompareTo(y.sKey); }
                );

                string sLoad = JsonConvert.SerializeObject(language, Newtonsoft.Json.Formatting.Indented);
                string sFileFullName = frm_Main.sdatPath + "language.Json";
                // The whole file is rewritten on every miss.
                StreamWriter sw = new StreamWriter(sFileFullName);
                sw.WriteLine(sLoad);
                sw.Close();
                return target;
            }
            else
                return sResult;
        }

        /// <summary>
        /// Binary search over language by sKey with culture-sensitive CompareTo, returning the
        /// iLanguage entry of the matching row or null. The loop narrows left and right and a final
        /// check tests language[left]; with keys a, c, e and target e, mid 1 holds c, left becomes
        /// 2, the loop ends and row 2 matches. An empty table makes the final index throw.
        /// </summary>
        public static string sLanguageBinarySearch(string target)  //二分法尋找key值
        {
            int left = 0;
            int right = language.Length - 1;

            // 确保target值在left-right范围内
            while (left < right)
            {
                // 切半，获得中间那个数
                int mid = (left + right) / 2;

                // 如果中间数大于目标，右侧切断
                if (language[mid].sKey.CompareTo(target) > 0)
                {
                    // right can fall below left here, for example left 0, right 1, mid 0; the loop
                    // then stops and only language[left] is checked.
                    right = mid - 1;
                }
                // 如果中间数小于目标，左侧切断
                else if (language[mid].sKey.CompareTo(target) < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    return language[mid].sLanguage[iLanguage];
                }
            }
            if (language[left].sKey == target)
            {
                return language[left].sLanguage[iLanguage];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Registers this PC in the database at startup. Get_IPInfo must run before the connection
        /// is built because it chooses SQL.connStr and the serial range; SQL_Read_SQL_Variable
        /// fills the PCID fields and manual sizes used later; SQL_PCID must precede SQL_PC_ADDNew,
        /// which writes PCID.lPCIDSN. Any exception sets bConn_OK false, after which SQL_MSGLOG and
        /// the closing methods skip the database.
        /// </summary>
        public static void SQL_INIT()
        {
            string sCPUMBID;

            // Restores a library DLL from its underscore-suffixed copy when only the copy exists.
            if (File.Exists("Renci.SshNet.dll") == false && File.Exists("Renci.SshNet.dll_") == true)
            {
                File.Copy("Renci.SshNet.dll_", "Renci.SshNet.dll");
                Log.WriteFtp("Restore Renci.SshNet.dll");
            }

            sCPUMBID = sGet_CPUMBID();
            PCipInfo = Get_IPInfo();
            MySqlConnection conn = new MySqlConnection(Common.SQL.connStr);
            try
            {

                conn.Open();
                // DB Preparing
                SQL_CheckExistIPandAdd(PCipInfo, conn);

                // DB Preparing
                SQL_Read_SQL_Variable(conn, sCPUMBID, PCipInfo.iip);

                //  for PC_ADDNew()
                Common.SQL.lPCSN = lNewSN("PC", "PCSN", conn);
                Thread.Sleep(1000);
                // Reads the OS version from the temporary file that is deleted at the end of this
                // method.
                Common.PCID.OS = GET_OSVersion();

                //  DB add Record
                SQL_PCID(conn);
                SQL_PC_ADDNew(conn, PCipInfo);


                // A print-segment file left from an earlier print is uploaded now and deleted on
                // success.
                if (File.Exists(frm_Print.sPR_PRSLFileName))
                {
                    SQLPRSLLOG();
                }
                Check_and_DownloadManual();

                // The MCU is identified only when it is online and not yet matched to a database
                // row.
                if (MCU.bMCUOnline && MCU.lMCUIDSN == 0)
                    SQL_MCUID(conn);
                conn.Close();
                SQL.bConn_OK = true;
            }
            catch (Exception ex)
            {
                SQL.bConn_OK = false;
                Log.WriteFtp(ex.Message + " SQL_INIT()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                conn.Close();
            }

            // The temp file is deleted whether or not the database steps succeeded, so later
            // GET_OSVersion calls return NoTempFile.
            if (File.Exists(frm_Main.sAppDataPath + "\\$$$.txt"))
                File.Delete(frm_Main.sAppDataPath + "\\$$$.txt");
        }

        /// <summary>
        /// Keeps the manual PDF for the current language in the app data folder. A local file is
        /// kept only when its size equals this language's MANUALSIZE from the database; otherwise
        /// it is deleted and downloaded again, from a host variant chosen by bUpdatefromCN. An
        /// empty or non-numeric MANUALSIZE makes Convert.ToInt64 throw to the caller.
        /// </summary>
        public static void Check_and_DownloadManual()
        {
            string sManualFile = frm_Main.sAppDataPath + "\\" + "Manual" + iLanguage.ToString() + ".pdf";
            string sUrl = "http://www.vendor";
            if (Common.CheckPROGNewVer.bUpdatefromCN) sUrl += "-cn";
            sUrl += ".example/service/Manual" + iLanguage.ToString() + ".pdf";
            bool bDownload = false;

            // Manual Exist in AppData
            if (File.Exists(sManualFile))
            {
                long lFileSize = new System.IO.FileInfo(sManualFile).Length;
                long lmanualsize = System.Convert.ToInt64(SQL.MANUALSIZE[iLanguage]);
                if (lFileSize != lmanualsize)
                {
                    File.Delete(sManualFile);
                    bDownload = true;
                }
            }
            // Manual Not Exist, Download
            else
                bDownload = true;

            if (bDownload)
            {
                // The certificate callback accepts only connections with no SSL policy errors;
                // both settings are process-wide in ServicePointManager.
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls12; // SecurityProtocolType.Tls12; 

                // For PCID.OS starting with 6., the service path is rewritten to a different host
                // and port.
                if(Common.PCID.OS.Substring(0, 2) == "6.")
                {
                    sUrl = sUrl.Replace("http://www.vendor.example/service/", "http://files.vendor.example:8295/PROG/");
                }

                //Download File
                WebClient webclient = new WebClient();
                // Download errors are not caught here; in SQL_INIT they reach its catch and mark
                // the database connection as failed.
                webclient.DownloadFile(sUrl, sManualFile);
                Common.SQL_MSGLOG("DL Manual: FileSize=" + SQL.MANUALSIZE[iLanguage]);
            }
        }

        /// <summary>
        /// Builds a machine fingerprint from the ProcessorId of the last processor returned, the
        /// serial of the drive whose object path contains PHYSICALDRIVE0, and every baseboard
        /// serial, concatenated and hashed with MD5 into 32 uppercase hex digits. Missing values
        /// are skipped.
        /// </summary>
        public static string sGet_CPUMBID()
        {
            string sCPUMBID;

            sCPUMBID = "";

            ManagementObjectSearcher myCPUSearcher = new ManagementObjectSearcher("SELECT * FROM Win32_Processor");
            foreach (ManagementObject myCPU in myCPUSearcher.Get())
            {
                if (myCPU["ProcessorId"] != null)
                {
                    // Assignment, not append, so with several processors only the last one's ID is
                    // kept.
                    sCPUMBID = myCPU["ProcessorId"].ToString();
                }
            }

            ManagementObjectSearcher myHDidSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PhysicalMedia");
            int iLoop = 0;
            foreach (ManagementObject Hdid in myHDidSearcher.Get())
            {
                if (Hdid["SerialNumber"] != null)
                {
                    if (Hdid.ToString().IndexOf("PHYSICALDRIVE0") != -1)
                        sCPUMBID += Hdid["SerialNumber"].ToString();
                    iLoop++;
                }
            }
            ManagementObjectSearcher myMBSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");
            foreach (ManagementObject MB in myMBSearcher.Get())
            {
                if (MB["SerialNumber"] != null)
                {
                    sCPUMBID += MB["SerialNumber"].ToString();
                }
            }

            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] input = System.Text.Encoding.ASCII.GetBytes(sCPUMBID);
            byte[] output = md5.ComputeHash(input);
            // BitConverter joins bytes with dashes; removing them leaves 32 hex characters.
            sCPUMBID = BitConverter.ToString(output).Replace("-", "");

            return sCPUMBID;
        }

        /// <summary>
        /// Picks the database and serial-number range for this PC and returns its public IP details
        /// from a JSON lookup. Defaults are the primary server with serial base and range
        /// 100000000; when status is 0 and the country is CN, or the lookup failed while the UI
        /// language index is 1, the CN server with base and range 200000000 is used. connStrT5 gets
        /// a 3-second and connStrT1 a 1-second connection timeout.
        /// </summary>
        public static IpInfo Get_IPInfo()
        {
            string sConnODP = "db.vendor.example";
            SQL.connStr = "Server=" + sConnODP + ";Port=3307;Database=ETB;Connection Timeout=5;Uid=<DB_USER>;Pwd=<DB_PASSWORD>";
            SQL.connStrT5 = "Server=" + sConnODP + ";Port=3307;Database=ETB;Connection Timeout=3;Uid=<DB_USER>;Pwd=<DB_PASSWORD>";
            SQL.connStrT1 = "Server=" + sConnODP + ";Port=3307;Database=ETB;Connection Timeout=1;Uid=<DB_USER>;Pwd=<DB_PASSWORD>";
            SQL.lSNBase = 100000000;
            SQL.lSNRange = 100000000;
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls12; // SecurityProtocolType.Tls12; 
            System.Net.WebClient webClient = new System.Net.WebClient();
            IpInfo myIPinfo = new IpInfo();
            try
            {
                webClient.Encoding = System.Text.Encoding.UTF8;
                string sURL = new string(new char[] { });
                DateTime dNow = DateTime.Now;

                switch (System.Convert.ToInt16(dNow.Millisecond) % 1)
                {
                    case 0:
                        sURL = "https://ipinfo.io?token=<IPINFO_TOKEN_1>";
                        break;
                    case 1:
                        sURL = "https://ipinfo.io?token=<IPINFO_TOKEN_2>";
                        break;
                    default:
                        sURL = "https://ipinfo.io?token=<IPINFO_TOKEN_3>";
                        break;
                }

                string sResult = webClient.DownloadString(sURL);
                myIPinfo = JsonConvert.DeserializeObject<IpInfo>(sResult);
            }
            catch (Exception ex)
            {
                // for any PC without Internet connection after install
                Log.WriteFtp(ex.Message + " ipinfo.io", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                myIPinfo.ip = "0.0.0.0";
                if (Common.iLanguage == 1)
                    Common.CheckPROGNewVer.bUpdatefromCN = true;
                else
                    Common.CheckPROGNewVer.bUpdatefromCN = false;
            }

            if (myIPinfo.status == 0)
            {
                myIPinfo.iip = (UInt32)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(IPAddress.Parse(myIPinfo.ip).GetAddressBytes(), 0));
                // org must start with AS, a number and a space; AS123 X gives 123, and an org
                // without a space makes Substring throw to the caller.
                if (myIPinfo.org != null)
                    myIPinfo.asn = System.Convert.ToUInt32(myIPinfo.org.Substring(2, (myIPinfo.org.IndexOf(" ") - 2)));

                if (myIPinfo.country == "CN")
                    Common.CheckPROGNewVer.bUpdatefromCN = true;
                // for any PC without Internet connection after install
                else if (myIPinfo.ip == "0.0.0.0" || myIPinfo.country == null)
                {
                    if (Common.iLanguage == 1)
                        Common.CheckPROGNewVer.bUpdatefromCN = true;
                    else
                        Common.CheckPROGNewVer.bUpdatefromCN = false;
                }

                if (Common.CheckPROGNewVer.bUpdatefromCN)
                {
                    sConnODP = "db-cn.vendor.example";
                    SQL.connStr = "Server=" + sConnODP + ";Port=3306;Database=etb;SslMode=Required;Connection Timeout=5;Uid=<DB_USER_CN>;Pwd=<DB_PASSWORD_CN>";
                    SQL.connStrT5 = "Server=" + sConnODP + ";Port=3306;Database=etb;SslMode=Required;Connection Timeout=3;Uid=<DB_USER_CN>;Pwd=<DB_PASSWORD_CN>";
                    SQL.connStrT1 = "Server=" + sConnODP + ";Port=3306;Database=etb;SslMode=Required;Connection Timeout=1;Uid=<DB_USER_CN>;Pwd=<DB_PASSWORD_CN>";

                    // CN serials start from 200000000, apart from the 100000000 range, which
                    // SQL_Update_TPRB_GetDB relies on when filtering by country.
                    SQL.lSNBase = 200000000;
                    SQL.lSNRange = 200000000;
                }
            }
            return myIPinfo;

        }

        /// <summary>
        /// Reads the OS version from $$$.txt in the app data folder: the text after the last space,
        /// up to the first ]. Content ending in Version 6.1.7601] gives 6.1.7601. A read or parse
        /// error returns the first 20 characters of the exception text and a missing file returns
        /// NoTempFile; callers test the first two characters for 6.
        /// </summary>
        public static string GET_OSVersion()
        {
            string sOSVersion = "unknown";

            if (File.Exists(frm_Main.sAppDataPath + "\\$$$.txt"))
            {
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(frm_Main.sAppDataPath + "\\$$$.txt");
                    string sAllString = sr.ReadToEnd();
                    sr.Close();
                    sAllString = sAllString.Substring(sAllString.LastIndexOf(" ") + 1);
                    sOSVersion = sAllString.Substring(0, sAllString.IndexOf("]"));
                }
                catch (Exception ex)
                {
                    sOSVersion = ex.ToString();
                    if (sOSVersion.Length >= 20)
                        sOSVersion = sOSVersion.Substring(0, 20);
                }
            }
            else
                sOSVersion = "NoTempFile";
            return sOSVersion;
        }

        /// <summary>
        /// Inserts the PC session row keyed by SQL.lPCSN and linked to PCID.lPCIDSN; software,
        /// machine ID, OS and name go in as parameters and the IP as its integer form.
        /// </summary>
        public static void SQL_PC_ADDNew(MySqlConnection conn, IpInfo PCipInfo)
        {
            MySqlCommand conn_cmd = conn.CreateCommand();
            conn_cmd.CommandText = "Insert into PC (PCSN, SW, PCIDSN, ID, OS, NA, IP) " +
                "VALUES (" + SQL.lPCSN.ToString() + ", @SW, " + Common.PCID.lPCIDSN.ToString() + ", @ID" +
                ", @OS, @NA, '" + PCipInfo.iip.ToString() + "')";
            conn_cmd.Parameters.AddWithValue("@SW", Common.PCID.SW);
            conn_cmd.Parameters.AddWithValue("@ID", Common.PCID.sPCID);
            conn_cmd.Parameters.AddWithValue("@OS", Common.PCID.OS);
            conn_cmd.Parameters.AddWithValue("@NA", Common.PCID.NA);
            conn_cmd.ExecuteNonQuery();
        }


        /// <summary>
        /// Loads server settings from the Variable table (update interval, newest program version
        /// and URL, ribbon log thresholds, per-language manual sizes, a test PCID serial) and fills
        /// this PC's identity fields. Convert.ToInt32 and ToUInt32 throw on missing or non-numeric
        /// values, which aborts SQL_INIT's database steps.
        /// </summary>
        public static void SQL_Read_SQL_Variable(MySqlConnection conn, string sCPUMBID, UInt32 iip)
        {
            MySqlCommand conn_cmd = conn.CreateCommand();
            SQL.iPC_Update_Interval_Sec_ORG = Convert.ToInt32(SQL_READ_VAR(conn, "PCUPDA"));
            SQL.iPC_Update_Interval_Sec = SQL.iPC_Update_Interval_Sec_ORG;
            SQL.sServer_NewProgVER = SQL_READ_VAR(conn, "LVER");
            SQL.sServer_NewProgURL = SQL_READ_VAR(conn, "LURL");
            RFID.lRBUPD_PX = Convert.ToUInt32(SQL_READ_VAR(conn, "RBUPD_PX"));
            RFID.lRBUPD_SEC = Convert.ToUInt32(SQL_READ_VAR(conn, "RBUPD_SEC"));
            // One MANUALSIZE entry per language index, read from MANUALSIZE0 up to
            // MANUALSIZE(MAX_Language - 1).
            for (int i = 0; i < MAX_Language; i++) SQL.MANUALSIZE[i] = SQL_READ_VAR(conn, "MANUALSIZE" + i.ToString());
            PCID.sPCIDSN_TEST = SQL_READ_VAR(conn, "PCIDSN_TEST");

            PCID.NA = Environment.MachineName;
            // Names longer than 50 characters are cut to 49 plus @, 50 in all, the same rule as
            // sFixStringLen.
            if (PCID.NA.Length > 50) PCID.NA = PCID.NA.Substring(0, 49) + "@";
            PCID.sPCID = sCPUMBID;
            PCID.IP = iip;
            // SW is TP followed by Right(8) of the software date-version string; SQL_GetPCIDData
            // matches existing rows on that TP prefix.
            PCID.SW = "TP" + frm_Main.sSoftwareDateVer.Right(8); ;

        }

        /// <summary>
        /// Logs a connection that took over 500 ms, marking those over 10 s with ●, to a per-day
        /// conn log; faster connections are not logged.
        /// </summary>
        public static void SQL_CONNLOG(DateTime dtStartConn, string sFuncName)
        {
            double dConnMS = (DateTime.Now - dtStartConn).TotalMilliseconds;
            if (dConnMS > 500)
            {
                string lMsg = "Conn:" + dtStartConn.ToString("HH:mm:ss.fff") + ", Span:" + (dConnMS > 10000 ? "●": "")+dConnMS.ToString() + "ms, " + sFuncName;
                Log.WriteFtp(lMsg, System.DateTime.Now.ToString("yyyyMMdd") + "conn");
            }
        }

        /// <summary>
        /// Inserts an IP row for this public address unless one exists. Text fields are cut to
        /// column widths with sFixStringLen, null values become empty strings, and an ASN of 0 is
        /// stored as NULL. Errors clear bConn_OK and are logged without stopping SQL_INIT.
        /// </summary>
        public static void SQL_CheckExistIPandAdd(IpInfo PCipInfo, MySqlConnection conn)
        {
            try
            {
                String sSQL = "SELECT IP FROM IP Where IP = " + PCipInfo.iip.ToString();
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                bool bFound = conn_reader.Read();
                conn_reader.Close();
                if (!bFound)
                {
                    PCipInfo.city = sFixStringLen(PCipInfo.city, 20);
                    PCipInfo.region = sFixStringLen(PCipInfo.region, 20);
                    PCipInfo.loc = sFixStringLen(PCipInfo.loc, 20);
                    PCipInfo.timezone = sFixStringLen(PCipInfo.timezone, 25);
                    conn_command.CommandText = "Insert into IP (IP, CO, CI, RE, LO, AN, TZ) " +
                        "VALUES (" + PCipInfo.iip.ToString() + ", @CO, @CI, @RE, @LO"
                        + ", " + ((PCipInfo.asn != 0) ? PCipInfo.asn.ToString(): "null") + ", @TZ)";
                    conn_command.Parameters.AddWithValue("@CO", PCipInfo.country ?? "");
                    conn_command.Parameters.AddWithValue("@CI", PCipInfo.city ?? "");
                    conn_command.Parameters.AddWithValue("@RE", PCipInfo.region ?? "");
                    conn_command.Parameters.AddWithValue("@LO", PCipInfo.loc ?? "");
                    conn_command.Parameters.AddWithValue("@TZ", PCipInfo.timezone ?? "");
                    conn_command.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                SQL.bConn_OK = false;
                Log.WriteFtp(ex.Message + " SQL_CheckExistIPandAdd()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Writes the MCU's current FWID to its MCUID row and logs the change. sFWID_db is set
        /// afterwards even when the update failed, so SQL_MCUID will not try again during this run.
        /// </summary>
        public static void SQL_UpdateFWID(MySqlConnection conn)
        {
            string sMSG = "Update DB FWID: MCU(" + MCU.lMCUIDSN.ToString() + "), " + MCU.sFWID_db + " -> " + MCU.sFWID;
            Log.WriteFtp("●●●" + sMSG);
            SQL_MSGLOG(sMSG);
            try
            {
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE MCUID Set FWID ='" + MCU.sFWID + "' WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL__UpdateFWID()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
            MCU.sFWID_db = MCU.sFWID;
        }

        /// <summary>
        /// Keeps the MCU clock within 5 seconds of the database server's NOW(). A difference of 5 s
        /// or more either way sets the MCU to server time and logs the signed difference, so an MCU
        /// 8 s ahead is reported as +8 Sec; smaller differences are only logged. If the server
        /// query fails, the PC's own time is used instead.
        /// </summary>
        public static void SQL_Calibration_DateTime(MySqlConnection conn)
        {
            DateTime dtPC = System.DateTime.Now;
            DateTime dtMCU = System.DateTime.Now;

            String sSQL;
            sSQL = "SELECT NOW() as NOW FROM DUAL";
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    dtPC = Convert.ToDateTime(conn_reader["NOW"]);
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_Calibration_DateTime()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
            // Both MCU date helpers open and close the port themselves when it is closed.
            dtMCU = Get_Read_Date_and_Time();
            double dTimeDif = (dtMCU - dtPC).TotalSeconds;
            if (System.Math.Abs(dTimeDif) >= 5)
            {
                Set_Set_Date_and_Time(dtPC);
                Log.WriteFtp("Do_CaliDateTime MCU(" + Common.MCU.lMCUIDSN.ToString() + "): " + (dTimeDif > 0 ? "+" : "") + dTimeDif.ToString("N0") + " Sec");
                Log.WriteFtp("Do_CaliDateTime MCU(" + Common.MCU.lMCUIDSN.ToString() + "): " + (dTimeDif > 0 ? "+" : "") + dTimeDif.ToString("N0") + " Sec", System.DateTime.Now.ToString("yyyyMM") + "Clock");
                SQL.bConn_OK = true;
                SQL_MSGLOG("Calibration RTC: " + (dTimeDif > 0 ? "+" : "") + dTimeDif.ToString() + " Sec");
            }
            else
            {
                Log.WriteFtp("No_CaliDateTime MCU(" + Common.MCU.lMCUIDSN.ToString() + "): " + (dTimeDif > 0 ? "+" : "") + dTimeDif.ToString() + " Sec");
            }
        }

        /// <summary>
        /// Limits s to n characters: a longer string keeps its first n - 1 characters plus @, so 25
        /// characters with n = 20 become 19 plus @. Null and short strings come back unchanged; n
        /// must be at least 1.
        /// </summary>
        public static string sFixStringLen(string s, int n)
        {
            if (s != null)
            {
                if (s.Length > n)
                {
                    s = s.Substring(0, n - 1) + "@";
                }
            }
            return s;
        }

        public static void SQL_PCID(MySqlConnection conn)
        {
            DateTime dtNow = System.DateTime.Now;
            // The timestamp is formatted as text and placed directly in the SQL.
            String sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");

            try
            {
                SQL_GetPCIDData(conn);

                MySqlCommand conn_cmd = conn.CreateCommand();
                if (PCID.lPCIDSN == 0)
                {
                    PCID.lPCIDSN = lNewSN("PCID", "PCIDSN", conn);
                    PCID.lCTR = 1;
                    conn_cmd.CommandText = "Insert into PCID (PCIDSN, NA, OS, PCID, SW, CTR, IP, TSF, TSL) " +
                        "VALUES (" + PCID.lPCIDSN.ToString() + ", @NA, @OS, @PCID" +
                        ", @SW, " + PCID.lCTR.ToString() + ", " + PCID.IP.ToString() + ", '" + sNow + "', '" + sNow + "')";
                }
                else
                {
                    conn_cmd.CommandText = "UPDATE PCID Set SW = @SW, IP = '" + PCID.IP.ToString() + "', OS = @OS, CTR = " + PCID.lCTR.ToString() +
                        ", TSL = '" + sNow + "' WHERE PCIDSN = " + PCID.lPCIDSN.ToString();
                }
                conn_cmd.Parameters.AddWithValue("@NA", PCID.NA);
                conn_cmd.Parameters.AddWithValue("@OS", PCID.OS);
                conn_cmd.Parameters.AddWithValue("@PCID", PCID.sPCID);
                conn_cmd.Parameters.AddWithValue("@SW", PCID.SW);
                conn_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_PCID()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Looks up this PC by machine name and fingerprint among rows whose SW starts with TP. A
        /// match loads serial, privilege byte and interface type, splits PRIV into five permission
        /// flags, and increments the counter for the next write; no match sets lPCIDSN to 0. On an
        /// exception lPCIDSN keeps its previous value.
        /// </summary>
        public static void SQL_GetPCIDData(MySqlConnection conn)
        {
            String sSQL = "SELECT * FROM PCID Where NA = @NA AND PCID = @PCID AND LEFT(SW, 2)='TP'";
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                conn_command.Parameters.AddWithValue("@NA", PCID.NA);
                conn_command.Parameters.AddWithValue("@PCID", PCID.sPCID);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    PCID.lPCIDSN = Convert.ToUInt32(conn_reader["PCIDSN"]);
                    PCID.bPRIV = Convert.ToByte(conn_reader["PRIV"]);
                    PCID.bIFType_db = Convert.ToByte(conn_reader["IFType"]);
                    // Each flag is PRIV ANDed with one mask from frm_Print.bit_mask, indices 7
                    // down to 3.
                    PCID.bZenvorixGroup = Convert.ToBoolean(PCID.bPRIV & frm_Print.bit_mask[7]);
                    PCID.bFirmwareUpdateEnable = Convert.ToBoolean(PCID.bPRIV & frm_Print.bit_mask[6]);
                    PCID.bSoftwareUpdateEnable = Convert.ToBoolean(PCID.bPRIV & frm_Print.bit_mask[5]);
                    PCID.bSetCORESNEnable = Convert.ToBoolean(PCID.bPRIV & frm_Print.bit_mask[4]);
                    PCID.bSetDeviceLocationEnable = Convert.ToBoolean(PCID.bPRIV & frm_Print.bit_mask[3]);
                    PCID.lCTR = Convert.ToUInt32(conn_reader["CTR"]);
                    PCID.lCTR++;
                }
                else
                {
                    PCID.lPCIDSN = 0;
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_GetPCIDData()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Counts how often this PC has connected this MCU: the first time inserts a PCMCUCTR row
        /// with counter 1, later times update it with the counter SQL_GetPCMCUIDData already
        /// incremented. PCID.lPCIDSN and MCU.lMCUIDSN must be set first.
        /// </summary>
        public static void SQL_PCMCUCTR(MySqlConnection conn)
        {
            DateTime dtNow = System.DateTime.Now;
            String sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");

            try
            {
                SQL_GetPCMCUIDData(conn);

                MySqlCommand conn_cmd = conn.CreateCommand();
                if (PCID.lPCMCUSN == 0)
                {
                    PCID.lPCMCUSN = lNewSN("PCMCUCTR", "PCMCUSN", conn);
                    PCID.lPCMCUCTR = 1;
                    conn_cmd.CommandText = "Insert into PCMCUCTR (PCIDSN, MCUIDSN, PCMCUCTR, PCMCUSN, TSF, TSL) " +
                        "VALUES (" + PCID.lPCIDSN.ToString() + ", " + MCU.lMCUIDSN.ToString() + ", " + PCID.lPCMCUCTR.ToString() + ", " + PCID.lPCMCUSN.ToString() +
                        ", '" + sNow + "', '" + sNow + "')";
                }
                else
                {
                    conn_cmd.CommandText = "UPDATE PCMCUCTR Set PCMCUCTR =" + PCID.lPCMCUCTR.ToString() +
                        ", TSL = '" + sNow + "' WHERE PCMCUSN = " + PCID.lPCMCUSN.ToString();
                }
                conn_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_PCMCUCTR()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Loads the pair's counter plus one and its serial, or sets lPCMCUSN to 0 when the pair
        /// has no row.
        /// </summary>
        public static void SQL_GetPCMCUIDData(MySqlConnection conn)
        {
            String sSQL = "SELECT * FROM PCMCUCTR Where PCIDSN=" + PCID.lPCIDSN.ToString() + " AND MCUIDSN=" + MCU.lMCUIDSN.ToString();
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    PCID.lPCMCUCTR = Convert.ToUInt32(conn_reader["PCMCUCTR"]);
                    PCID.lPCMCUCTR++;
                    PCID.lPCMCUSN = Convert.ToUInt32(conn_reader["PCMCUSN"]);
                }
                else
                {
                    PCID.lPCMCUSN = 0;
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + "  SQL_GetPCMCUIDData()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        // 單獨使用時，與 SW 的 全網 聯機
        public static void SQL_MCUID()
        {
            // bMCUBusy makes Get_Read_Device_Configuration and Get_Read_Cutter_Depth wait while
            // this standalone sync runs on its own 1-second-timeout connection; it is cleared
            // again after an exception too.
            MCU.bMCUBusy = true;
            try
            {
                using (var conn = new MySqlConnection(Common.SQL.connStrT1))
                {
                    conn.Open();
                    SQL_MCUID(conn);
                }
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_MCUID()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
            MCU.bMCUBusy = false;
        }

        // 利用 SW開啟的固定連線聯機
        public static void SQL_MCUID(MySqlConnection conn)
        {
            // Syncs the MCU with its database record over an open connection. A failed match by
            // machine code and printer ID can be repaired for two printer-ID ranges; otherwise the
            // MCU goes offline with error 5, no row, or 6, row without MCUIDSN. A matched MCU then
            // has its row, PCID link, serials, ribbon usage, statistics, FWID, clock, counter,
            // firmware and BMP versions and calibration updated in that order.
            if (MCU.sMachine_Code.Length != 24)
            {
                // A valid code is 12 bytes as 24 hex characters; other lengths are logged for
                // diagnosis but still used.
                Log.WriteFtp("for debug: Machine_Code = 【" + MCU.sMachine_Code + "】", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }

            // The literal text null counts as no machine code.
            if (MCU.bMCUOnline && MCU.sMachine_Code != "null")
            {
                DateTime dtNow = System.DateTime.Now;
                String sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");
                try
                {
                    SQL_GetMCUIDData(conn);

                    // for 盒號解決 Issue
                    if (MCU.lMCUIDSN == 0)
                    {
                        // Printer IDs 170000001-170000431 and 180000001-180000431 get one repair
                        // try: a PCBID row with the same last 8 code characters is rewritten to
                        // the current code and the lookup repeated.
                        if ((MCU.lPrinterID >= 180000001 && MCU.lPrinterID <= 180000431) || (MCU.lPrinterID >= 170000001 && MCU.lPrinterID <= 170000431))
                        {
                            if (SQL_CheckExistMCUID_001_431_03EF(conn))
                            {
                                SQL_ReplaceMCUID_001_431(conn);
                                SQL_GetMCUIDData(conn);
                            }
                        }
                    }

                    MySqlCommand conn_cmd = conn.CreateCommand();
                    // 9999 comes from SQL_GetMCUIDData when the row's MCUIDSN is empty.
                    if (MCU.lMCUIDSN == 0 || MCU.lMCUIDSN == 9999)      // 機器號碼等 0 異常或 無號碼
                    {
                        // The MCU is marked offline and its port name cleared; iErrorNo records
                        // which case occurred.
                        MCU.bMCUOnline = false;
                        MCU.sComPortName = "";
                        if (MCU.lMCUIDSN == 0)
                        {
                            string sMsg;
                            sMsg = "●●●線號機主板錯誤: M0005, " + MCU.lPrinterID.ToString() + ", " + MCU.sTPSNPR + "(from MCU), " + MCU.sMachine_Code + "(資料庫沒有這個 MAC 資料)";
                            Log.WriteFtp(sMsg);
                            SQL_MSGLOG(sMsg);
                            MCU.iErrorNo = 5;
                        }
                        if (MCU.lMCUIDSN == 9999)
                        {
                            string sMsg;
                            sMsg = "線號機主板錯誤: M0006, " + MCU.sMachine_Code + "(資料庫有這個 MAC 資料，但還沒有機器號碼)";
                            Log.WriteFtp(sMsg);
                            SQL_MSGLOG(sMsg);
                            MCU.iErrorNo = 6;
                        }

                    }
                    else
                    {
                        // IFType is rewritten only when it differs from the stored value; the CTR
                        // written is the one SQL_GetMCUIDData already incremented.
                        if (MCU.bIFType != MCU.bIFType_db)
                        {
                            MCU.bIFType_db = MCU.bIFType;
                            conn_cmd.CommandText = "UPDATE MCUID Set FWVER ='" + MCU.sFirmwareVer + "', CTR = " + MCU.lCTR.ToString() +
                                ", IFType = " + MCU.bIFType.ToString() + ", PCIDSN = " + PCID.lPCIDSN.ToString() + ", TSL = '" + sNow + "' WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                        }
                        else
                        {
                            conn_cmd.CommandText = "UPDATE MCUID Set FWVER ='" + MCU.sFirmwareVer + "', CTR = " + MCU.lCTR.ToString() +
                                ", PCIDSN = " + PCID.lPCIDSN.ToString() + ", TSL = '" + sNow + "' WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                        }
                    }
                    conn_cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_MCUID()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }

                // This block runs for any nonzero lMCUIDSN, including 9999.
                if (MCU.lMCUIDSN != 0)
                {
                    try
                    {
                        bool bModify;
                        MySqlCommand conn_cmd = conn.CreateCommand();
                        bModify = false;
                        // Sets the PCID interface-type bit matching this MCU's bIFType when that
                        // bit is not yet stored, so a PC that has used both interface types ends
                        // with both bits set.
                        if (MCU.bIFType == frm_Print.bit_mask[0] && (PCID.bIFType_db & frm_Print.bit_mask[0]) == 0)
                        {
                            bModify = true;
                            PCID.bIFType_db |= frm_Print.bit_mask[0];
                        }
                        if (MCU.bIFType == frm_Print.bit_mask[1] && (PCID.bIFType_db & frm_Print.bit_mask[1]) == 0)
                        {
                            bModify = true;
                            PCID.bIFType_db |= frm_Print.bit_mask[1];
                        }
                        if (bModify)
                            conn_cmd.CommandText = "UPDATE PCID Set MCUIDSN = " + MCU.lMCUIDSN.ToString() + ", IFType = " + PCID.bIFType_db.ToString() + " WHERE PCIDSN = " + PCID.lPCIDSN.ToString();
                        else
                            conn_cmd.CommandText = "UPDATE PCID Set MCUIDSN = " + MCU.lMCUIDSN.ToString() + " WHERE PCIDSN = " + PCID.lPCIDSN.ToString();

                        conn_cmd.ExecuteNonQuery();
                    }
                    catch (Exception ex)
                    {
                        Log.WriteFtp(ex.Message + " SQL_SetPCID's MCUIDSN Field()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                    }

                    // A database ID that differs from the ID stored in the MCU ends the program
                    // after an error box.
                    if (MCU.lMCUIDSN != MCU.lPrinterID)
                    {
                        Log.WriteFtp("●●●系統資料不一致: M0004" + MCU.sMachine_Code + "(MCU.lMCUIDSN != MCU.lPrinterID)" + MCU.lMCUIDSN.ToString() + ", " + MCU.lPrinterID.ToString());
                        MessageBoxShowError("系統資料不一致: M0004, 程式即將結束!");
                        Environment.Exit(0);
                    }

                    // Serials that differ between database and MCU are written to the MCU, the
                    // database values winning.
                    if (MCU.lMCUIDSN != 0)
                        if (MCU.sTPSNPR != MCU.sPrinterSN || MCU.sCORESN != MCU.sMechnismSN)
                            Set_Set_Factory_Device_Information(MCU);

                    // If the first tag read fails, one more attempt follows after 5 seconds.
                    if (Get_Read_RFID_Content(ref RFID))
                    {
                        SQL_UpdateRFIDUsage(conn);
                    }
                    else
                    {
                        Thread.Sleep(5 * 1000);
                        if (Get_Read_RFID_Content(ref RFID)) SQL_UpdateRFIDUsage(conn);
                    }

                    if (MCU.lMCUIDSN != 0)
                    {
                        // The database values load first because SQL_Update_Statistics_Summary
                        // compares against them and needs the bTotal_Length_Read_OK flag this
                        // sets.
                        SQL_Read_Statistics_Summary(conn);  // DB 初值

                        SQL_Update_Statistics_Summary(conn); // If New BIG, DB收集 TOP 量的記錄 base MCU Update
                    }

                    if (MCU.sFWID != MCU.sFWID_db) SQL_UpdateFWID(conn);
                    SQL_Calibration_DateTime(conn);

                    SQL_PCMCUCTR(conn);
                    SQL_CheckFWVer_New(conn);
                    SQL_CheckBMPVer_New(conn);
                    // Calibration is pushed from MCU to database only when both IDs agree.
                    if(MCU.lMCUIDSN == MCU.lPrinterID && MCU.lMCUIDSN != 0)
                    {
                        SQL_Check_Calib_db_MCU_Diff(conn);
                    }
                    // Each call applies at most one pending remote calibration request and returns
                    // true when it found one, so this loop drains them one at a time until none
                    // remain.
                    do { } while (bSQL_Check_Calib_Remote(conn));
                    // bMCUBusy is cleared here only on the matched path; an unmatched MCU leaves
                    // it as the caller set it.
                    MCU.bMCUBusy = false;
                }
            }
        }

        /// <summary>
        /// Looks for a PCBID row in serials 170000001-170000431 whose MCUID starts with 03EF and
        /// ends with the same last 8 characters as the current machine code. A match stores its
        /// PCBIDSN and returns true; no match sets lMCUIDSN to 0 and returns false; an exception
        /// returns false and changes nothing.
        /// </summary>
        public static bool SQL_CheckExistMCUID_001_431_03EF(MySqlConnection conn)
        {
            bool bResult = false;

            String sSQL = "SELECT * FROM PCBID WhERE RIGHT(MCUID, 8) = '" + MCU.sMachine_Code.Right(8) + "' AND PCBIDSN >= 170000001 AND PCBIDSN <= 170000431 AND LEFT(MCUID, 4) = '03EF'";
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    MCU.lPCBIDSN = Convert.ToUInt32(conn_reader["PCBIDSN"]);
                    bResult = true;
                }
                else 
                { 
                    MCU.lMCUIDSN = 0;
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            { 
                Log.WriteFtp(ex.Message + " SQL_CheckExistMCUID_001_431_03EF()", System.DateTime.Now.ToString("yyyyMM") + "MySQL"); 
            }

            return bResult;
        }

        /// <summary>
        /// Replaces the MCUID of the PCBID row found by SQL_CheckExistMCUID_001_431_03EF with the
        /// full current machine code, so the following SQL_GetMCUIDData can match it.
        /// </summary>
        public static void SQL_ReplaceMCUID_001_431(MySqlConnection conn)
        {
            try
            {
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE PCBID Set MCUID = '" + MCU.sMachine_Code + "' WHERE PCBIDSN = " + MCU.lPCBIDSN.ToString();

                cmd.ExecuteNonQuery();
                Log.WriteFtp("●●●ReplaceMCUID, PrinterID:" + MCU.lPrinterID.ToString() +", New MCUID:" + MCU.sMachine_Code);
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_ReplaceMCUID_001_240()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }
        /// <summary>
        /// Checks for a newer published build of this program: active rows for sPROGID, forced or
        /// not per bForce, beta rows hidden unless software updates are enabled. A newer version
        /// stores MD5, download URL and local path, and returns true only when the program runs
        /// from the expected folder name, showing a message otherwise. Opening the connection is
        /// outside the try, so connection errors reach the caller.
        /// </summary>
        public static bool SQL_CheckPROGNewVer(bool bForce)
        {
            bool bNewVerExist = false;
            var conn = new MySqlConnection(Common.SQL.connStr);
            conn.Open();

            String sSQL = new string(new char[] { });
            string sSQL_A1 = new string(new char[] { });
            if (bForce)
                sSQL_A1 = "AND FORC != 0 ";
            else
                sSQL_A1 = "AND FORC = 0 ";

            if (!Common.PCID.bSoftwareUpdateEnable)
                sSQL_A1 += "AND BETA = 0 ";

            sSQL = "SELECT * FROM PROG Where PROGID = '" + Common.CheckPROGNewVer.sPROGID + "' " + sSQL_A1 + "AND ACT = 1 ORDER BY PROGVER DESC";

            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    Common.CheckPROGNewVer.sVerDB = conn_reader["PROGVER"].ToString();
                    // Version texts are compared as strings, so both must share the same
                    // fixed-width format to order correctly.
                    if (String.Compare(Common.CheckPROGNewVer.sVerDB, Common.CheckPROGNewVer.sVerLocal) > 0)
                    {
                        Common.CheckPROGNewVer.sMD5 = conn_reader["MD5"].ToString();
                        if (Common.CheckPROGNewVer.bUpdatefromCN)
                            Common.CheckPROGNewVer.sURL = conn_reader["URLcn"].ToString();
                        else
                        {
                            Common.CheckPROGNewVer.sURL = conn_reader["URL"].ToString();
                            // Windows 6.x can not get value from the service URL
                            if (Common.PCID.OS.Substring(0, 2) == "6.")
                            {
                                Common.CheckPROGNewVer.sURL = Common.CheckPROGNewVer.sURL.Replace("http://www.vendor.example/service/", "http://files.vendor.example:8295/PROG/");
                            }
                        }


                        // The download keeps a zip extension when the URL ends in zip in any
                        // letter case, and bin otherwise.
                        string sExt = Common.CheckPROGNewVer.sURL.Right(3).ToUpper() == "ZIP" ? "zip" : "bin";
                        Common.CheckPROGNewVer.sAppDataLocalZenvorix = System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Zenvorix";
                        if (!Directory.Exists(Common.CheckPROGNewVer.sAppDataLocalZenvorix))
                        {
                            Directory.CreateDirectory(Common.CheckPROGNewVer.sAppDataLocalZenvorix);
                        }
                        // The file name embeds program ID and database version, so each version
                        // downloads to its own file.
                        Common.CheckPROGNewVer.sLocalFullName = Common.CheckPROGNewVer.sAppDataLocalZenvorix
                            + "\\Zenvorix-" + Common.CheckPROGNewVer.sPROGID + "-"
                            + Common.CheckPROGNewVer.sVerDB + "." + sExt;
                        bNewVerExist = true;
                    }
                }
                else
                {
                    conn_reader.Close();
                }
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_CheckPROGNewVer()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
            conn.Close();

            if(bNewVerExist)
            {
                // sShortPathWorking names the folder the program runs from; build-output folder
                // names and an empty name block self-update.
                if (Common.CheckPROGNewVer.sShortPathWorking == "Debug" || Common.CheckPROGNewVer.sShortPathWorking == "Release" )
                {
                    Common.MessageBoxShowError("有新版本, IDE Environment, 不執行自我更新");
                    bNewVerExist = false;
                }
                else if (Common.CheckPROGNewVer.sShortPathWorking.Length == 0)
                {
                    Common.MessageBoxShowError("有新版本, 執行檔在根目錄，無法自我更新");
                    bNewVerExist = false;
                }
                else if (Common.CheckPROGNewVer.sShortPathWorking != "TubePrinter")
                {
                    Common.MessageBoxShowError("有新版本, 程式不在 TubePrinter 目錄下，無法自我更新");
                    bNewVerExist = false;
                }
                else
                    bNewVerExist = true;
            }

            return bNewVerExist;
        }
        /// <summary>
        /// Downloads the build found by SQL_CheckPROGNewVer to sLocalFullName, replacing any
        /// earlier file, and returns true only when the file's MD5 equals the database value under
        /// String.Compare, so letter case must agree too. Both outcomes go to MSGLOG; an exception
        /// shows an error and returns false.
        /// </summary>
        public static bool SQL_CheckPROGNewVer_Download()
        {
            bool bDownloadOK = false;


            if (File.Exists(Common.CheckPROGNewVer.sLocalFullName))
                File.Delete(Common.CheckPROGNewVer.sLocalFullName);
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(delegate (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; });
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls12; // SecurityProtocolType.Tls12; 
                WebClient webclient = new WebClient();
                webclient.DownloadFile(Common.CheckPROGNewVer.sURL, Common.CheckPROGNewVer.sLocalFullName);
                string sMD5 = frm_Main.CalculateFileMD5(Common.CheckPROGNewVer.sLocalFullName);
                if (String.Compare(Common.CheckPROGNewVer.sMD5, sMD5) != 0)
                {
                    bDownloadOK = false;
                    SQL_MSGLOG("PROG Download(MD5 Error): ID=" + Common.CheckPROGNewVer.sPROGID + "-" + Common.CheckPROGNewVer.sVerLocal + " => " + Common.CheckPROGNewVer.sVerDB);
                }
                else
                {
                    bDownloadOK = true;
                    Common.SQL_MSGLOG("Prog. Download: ID=" + Common.CheckPROGNewVer.sPROGID + "-" + Common.CheckPROGNewVer.sVerLocal + " => " + Common.CheckPROGNewVer.sVerDB);
                }
            }
            catch (Exception ex)
            {

                String sMessage = "下載軟體發生錯誤，無法更新";
                MessageBoxShowError(sMessage);
                sMessage = sMessage + ":" + ex.Message;
                Log.WriteFtp(sMessage);
                SQL_MSGLOG(sMessage);
                bDownloadOK = false;
            }
            return bDownloadOK;
        }

        /// <summary>
        /// Loads the newest active firmware row for this model's FWID into the FWDB fields, hiding
        /// beta rows unless firmware updates are enabled; the URL column and rewrite follow the
        /// program-update rules. No row sets FWDB_sFirmwareVer to empty.
        /// </summary>
        public static void SQL_CheckFWVer_New(MySqlConnection conn)
        {
            String sSQL = new string(new char[] { });
            String sSQL_A1 = new string(new char[] { });
            if (!Common.PCID.bFirmwareUpdateEnable)
                sSQL_A1 += "AND BETA = 0 ";
            sSQL = "SELECT * FROM PROG Where PROGID = '" + MCU.sFWID + "' " + sSQL_A1 + "AND ACT = 1 ORDER BY PROGVER DESC";
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    MCU.FWDB_sFirmwareVer = conn_reader["PROGVER"].ToString();
                    MCU.FWDB_sMDB5 = conn_reader["MD5"].ToString();
                    if (Common.CheckPROGNewVer.bUpdatefromCN)
                        MCU.FWDB_sURL = conn_reader["URLcn"].ToString();
                    else
                    {
                        MCU.FWDB_sURL = conn_reader["URL"].ToString();
                        if (Common.PCID.OS.Substring(0, 2) == "6.")
                        {
                            MCU.FWDB_sURL = MCU.FWDB_sURL.Replace("http://www.vendor.example/service/", "http://files.vendor.example:8295/PROG/");
                        }
                    }
                }
                else
                {
                    MCU.FWDB_sFirmwareVer = "";
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_CheckFWVer_New()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Same lookup for the BMP package, whose program ID is the FWID with ET replaced by EP, so
        /// ET85 is looked up as EP85.
        /// </summary>
        public static void SQL_CheckBMPVer_New(MySqlConnection conn)
        {
            String sSQL = new string(new char[] { });
            String sSQL_A1 = new string(new char[] { });
            String sTemp = MCU.sFWID.Replace("ET", "EP");

            if (!Common.PCID.bFirmwareUpdateEnable)
                sSQL_A1 += "AND BETA = 0 ";
            sSQL = "SELECT * FROM PROG Where PROGID = '" + sTemp + "' " + sSQL_A1 + "AND ACT = 1 ORDER BY PROGVER DESC";
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    MCU.BMPDB_sFirmwareVer = conn_reader["PROGVER"].ToString();
                    MCU.BMPDB_sMDB5 = conn_reader["MD5"].ToString();
                    if (Common.CheckPROGNewVer.bUpdatefromCN)
                        MCU.BMPDB_sURL = conn_reader["URLcn"].ToString();
                    else
                    {
                        MCU.BMPDB_sURL = conn_reader["URL"].ToString();
                        if (Common.PCID.OS.Substring(0, 2) == "6.")
                        {
                            MCU.BMPDB_sURL = MCU.BMPDB_sURL.Replace("http://www.vendor.example/service/", "http://files.vendor.example:8295/PROG/");
                        }
                    }
                }
                else
                {
                    MCU.BMPDB_sFirmwareVer = "";
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_CheckBMPVer_New()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }
        /// <summary>
        /// Makes the database follow the MCU: the alias is updated when it differs, and when any of
        /// the five calibration values differ, each differing one is written and logged.
        /// Calib_H_Tube is not compared.
        /// </summary>
        public static void SQL_Check_Calib_db_MCU_Diff(MySqlConnection conn)
        {
            if (MCU.sPrinterName_db != MCU.sPrinterName) SQL_Update_sPrinterName_db(conn);

            // DB not follow MCU issue.
            if (MCU.Calib_H_db != MCU.Calib_H || MCU.Calib_V_db != MCU.Calib_V ||
                MCU.Calib_Cutter_Half_db != MCU.Calib_Cutter_Half ||
                MCU.Calib_Cutter_Full_db != MCU.Calib_Cutter_Full ||
                MCU.Calib_Darkness_db != MCU.Calib_Darkness)
            {
                SQL_Update_Cali_db(conn, "Calib_H", MCU.Calib_H_db, MCU.Calib_H);
                SQL_Update_Cali_db(conn, "Calib_V", MCU.Calib_V_db, MCU.Calib_V);
                SQL_Update_Cali_db(conn, "Calib_Cutter_Half", MCU.Calib_Cutter_Half_db, MCU.Calib_Cutter_Half);
                SQL_Update_Cali_db(conn, "Calib_Cutter_Full", MCU.Calib_Cutter_Full_db, MCU.Calib_Cutter_Full);
                SQL_Update_Cali_db(conn, "Calib_Darkness", MCU.Calib_Darkness_db, MCU.Calib_Darkness);
            }
        }

        /// <summary>
        /// Fetches one active CALIB_REMOTE request for this MCU and applies it when database and
        /// MCU IDs agree. Returns true when a request was found, telling SQL_MCUID to call again;
        /// no request or a query error returns false and ends the loop.
        /// </summary>
        public static bool bSQL_Check_Calib_Remote(MySqlConnection conn)
        {
            UInt32 lCALIB_RESN = 0;
            string sCalib_Item = "";
            byte bCalib_Value = 0;
            bool bDone = true;
            if (MCU.lMCUIDSN != 0)
            {
                string strSQL = "SELECT * FROM CALIB_REMOTE Where MCUIDSN = " + MCU.lMCUIDSN + " AND ACT = 1";
                try
                {
                    MySqlCommand conn_command = new MySqlCommand(strSQL, conn);
                    MySqlDataReader conn_reader = conn_command.ExecuteReader();
                    if (conn_reader.Read())
                    {
                        lCALIB_RESN = Convert.ToUInt32(conn_reader["CALIB_RESN"]);
                        sCalib_Item = conn_reader["CALIB_ITEM"].ToString();
                        bCalib_Value = Convert.ToByte(conn_reader["VALUE"]);
                        bDone = false;
                    }
                    else
                    {
                        bDone = true;
                    }
                    conn_reader.Close();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_Check_Calib_Remote()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }

            if (!bDone && MCU.lMCUIDSN == MCU.lPrinterID && MCU.lMCUIDSN != 0)
                SQL_Check_Calib_Remote_Update(conn, lCALIB_RESN, sCalib_Item, bCalib_Value);

            return !bDone;
        }

        /// <summary>
        /// Applies one remote calibration request. Items H, V, HALF, FULL and DARK set the matching
        /// MCU field and build two statements: one writes the value to MCUID, the other deactivates
        /// the request and stores the previous value in VALUE_PRIV. Each SQL string is built before
        /// the field is overwritten, which captures the old value. An unknown item only deactivates
        /// the request and skips the device write.
        /// </summary>
        public static void SQL_Check_Calib_Remote_Update(MySqlConnection conn, UInt32 lCALIB_RESN, string sCalib_Item, byte bCalib_Value)
        {
            bool bExpection = false;
            String sSQL = new string(new char[] { });
            String sSQL2 = new string(new char[] { });
            String sMsg = new string(new char[] { });
            switch (sCalib_Item)
            {
                case "H":
                    sSQL = "UPDATE MCUID Set Calib_H = " + bCalib_Value + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, VALUE_PRIV = " + MCU.Calib_H.ToString() + ", DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Calib_H: " + MCU.Calib_H.ToString() + " -> " + bCalib_Value.ToString();
                    MCU.Calib_H = bCalib_Value;
                    break;
                case "V":
                    sSQL = "UPDATE MCUID Set Calib_V = " + bCalib_Value + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, VALUE_PRIV = " + MCU.Calib_V.ToString() + ", DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Calib_V: " + MCU.Calib_V.ToString() + " -> " + bCalib_Value.ToString();
                    MCU.Calib_V = bCalib_Value;
                    break;
                case "HALF":
                    sSQL = "UPDATE MCUID Set Calib_Cutter_Half = " + bCalib_Value + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, VALUE_PRIV = " + MCU.Calib_Cutter_Half.ToString() + ", DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Calib_Cutter_Half: " + MCU.Calib_Cutter_Half.ToString() + " -> " + bCalib_Value.ToString();
                    MCU.Calib_Cutter_Half = bCalib_Value;
                    break;
                case "FULL":
                    sSQL = "UPDATE MCUID Set Calib_Cutter_Full = " + bCalib_Value + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, VALUE_PRIV = " + MCU.Calib_Cutter_Full.ToString() + ", DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Calib_Cutter_Full: " + MCU.Calib_Cutter_Full.ToString() + " -> " + bCalib_Value.ToString();
                    MCU.Calib_Cutter_Full = bCalib_Value;
                    break;
                case "DARK":
                    sSQL = "UPDATE MCUID Set Calib_Darkness = " + bCalib_Value + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, VALUE_PRIV = " + MCU.Calib_Darkness.ToString() + ", DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Calib_Darkness: " + MCU.Calib_Darkness.ToString() + " -> " + bCalib_Value.ToString();
                    MCU.Calib_Darkness = bCalib_Value;
                    break;
                default:
                    sSQL = "";
                    sSQL2 = "UPDATE CALIB_REMOTE Set ACT = 0, DT = CURRENT_TIMESTAMP(6) WHERE CALIB_RESN = " + lCALIB_RESN.ToString();
                    sMsg = ", Unknown Parmeter: " + sCalib_Item;
                    bExpection = true;
                    break;
            }

            if (!bExpection)
                Common.Set_Set_Factory_Calibration(Common.MCU);

            if (sSQL.Length != 0)
            {
                try
                {
                    MySqlCommand conn_cmd = conn.CreateCommand();
                    conn_cmd.CommandText = sSQL;
                    conn_cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_Check_Calib_Remote_Update SQL:" + sSQL, System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
            // The request is deactivated even if the MCUID update failed, so it is not retried.
            if (sSQL2.Length != 0)
            {
                try
                {
                    MySqlCommand conn_cmd = conn.CreateCommand();
                    conn_cmd.CommandText = sSQL2;
                    conn_cmd.ExecuteNonQuery();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_Check_Calib_Remote_Update SQL:" + sSQL2, System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }

                Log.WriteFtp("UpdateMCUIDPARM_remote, MCUID=" + MCU.lMCUIDSN.ToString() + sMsg);
                SQL_MSGLOG("UpdateMCUIDPARM_remote" + sMsg, conn);
            }
        }

        /// <summary>
        /// Writes Calib_MCU into the MCUID column named by Calib when it differs from Calib_db and
        /// logs the change; the column name goes into the SQL as given, and the callers here pass
        /// fixed names.
        /// </summary>
        public static void SQL_Update_Cali_db(MySqlConnection conn, String Calib, byte Calib_db, byte Calib_MCU)
        {
            if (Calib_db != Calib_MCU)
            {
                MySqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = "UPDATE MCUID Set " + Calib + "  = " + Calib_MCU + " WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
                cmd.ExecuteNonQuery();
                string sMsg = ", " + Calib + ": " + Calib_db.ToString() + " -> " + Calib_MCU.ToString();
                Log.WriteFtp("UpdateMCUIDPARM_db, MCUID=" + MCU.lMCUIDSN.ToString() + sMsg);
                SQL_MSGLOG("UpdateMCUIDPARM_db" + sMsg, conn);
            }
        }

        /// <summary>
        /// Writes the MCU's printer name to ALIAS and records it as sPrinterName_db, so the next
        /// diff check sees them equal.
        /// </summary>
        public static void SQL_Update_sPrinterName_db(MySqlConnection conn)
        {
            MySqlCommand cmd = conn.CreateCommand();
            cmd.CommandText = "UPDATE MCUID Set ALIAS = @ALIAS WHERE MCUIDSN = " + MCU.lMCUIDSN.ToString();
            cmd.Parameters.AddWithValue("@ALIAS", MCU.sPrinterName ?? "");
            cmd.ExecuteNonQuery();
            string sMsg = ", ALIAS: " + (MCU.sPrinterName_db) + " -> " + MCU.sPrinterName;
            MCU.sPrinterName_db = MCU.sPrinterName;
            Log.WriteFtp("UpdateALIAS_db, MCUID=" + MCU.lMCUIDSN.ToString() + sMsg);
            SQL_MSGLOG("UpdateALIAS_db" + sMsg, conn);
        }

        /// <summary>
        /// Returns five random decimal digits not already used by any MCUID TPSNPR that starts with
        /// sYYM and ends in those digits, per the LIKE pattern sYYM%digits. A taken number clears
        /// sTemp so the loop draws again; a query error keeps the current digits and returns them
        /// unchecked.
        /// </summary>
        public static string sGenRandNumberRD(MySqlConnection conn, string sYYM)
        {

            Random RandNum = new Random();
            Byte[] ArrayByte = new Byte[5];
            string sTemp = "";

            while (sTemp.Length < 5)
            {
                for (int i = 0; i < 5; i++)
                {
                    int iDigit = RandNum.Next(0, 10);
                    // 48 is the ASCII code of 0, so each byte is a digit character.
                    ArrayByte[i] = Convert.ToByte(iDigit + 48);
                }
                sTemp = System.Text.Encoding.Default.GetString(ArrayByte);
                String sSQL = "SELECT * from MCUID Where TPSNPR LIKE @TPSNPR";
                try
                {
                    MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                    conn_command.Parameters.AddWithValue("@TPSNPR", sYYM + "%" + sTemp);
                    MySqlDataReader conn_reader = conn_command.ExecuteReader();
                    if (conn_reader.Read())
                    {
                        sTemp = "";
                    }
                    conn_reader.Close();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " sGenRandNumberRD(conn, string sYYM)", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }

            return sTemp;
        }

        /// <summary>
        /// Finds this MCU in PCBIDMCU by full machine code and printer ID and loads its identity,
        /// serials, FWID, note, counter, calibration values, interface type and alias, incrementing
        /// CTR for the next write. An empty MCUIDSN gives 9999, no row gives 0 with an empty core
        /// serial, and an exception leaves every field as it was.
        /// </summary>
        public static void SQL_GetMCUIDData(MySqlConnection conn)
        {
            String sSQL;
            sSQL = "SELECT * FROM PCBIDMCU Where MCUID = '" + MCU.sMachine_Code + "' AND MCUIDSN = " + MCU.lPrinterID.ToString();
            try
            {
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    MCU.lMCUIDSN = (conn_reader["MCUIDSN"].ToString().Length == 0) ? 9999: Convert.ToUInt32(conn_reader["MCUIDSN"]);
                    MCU.lPCBIDSN = Convert.ToUInt32(conn_reader["PCBIDSN"]);
                    MCU.sTPSNPR = conn_reader["TPSNPR"].ToString();
                    MCU.sCORESN = conn_reader["CORESN"].ToString();
                    MCU.sFWID_db = conn_reader["FWID"].ToString();
                    MCU.sNOTEdb = conn_reader["NOTE"].ToString();
                    MCU.lCTR = Convert.ToUInt32(conn_reader["CTR"]);
                    MCU.Calib_H_db = Convert.ToByte(conn_reader["Calib_H"]);
                    MCU.Calib_V_db = Convert.ToByte(conn_reader["Calib_V"]);
                    MCU.Calib_Cutter_Half_db = Convert.ToByte(conn_reader["Calib_Cutter_Half"]);
                    MCU.Calib_Cutter_Full_db = Convert.ToByte(conn_reader["Calib_Cutter_Full"]);
                    MCU.Calib_Darkness_db = Convert.ToByte(conn_reader["Calib_Darkness"]);
                    MCU.bIFType_db = Convert.ToByte(conn_reader["IFType"]);
                    MCU.sPrinterName_db = conn_reader["ALIAS"].ToString();
                    MCU.lCTR++;
                }
                else
                {
                    Log.WriteFtp("EOF: (" + MCU.sMachine_Code + " AND " + MCU.lPrinterID.ToString() + ")");
                    MCU.lMCUIDSN = 0;
                    MCU.sCORESN = "";
                }
                conn_reader.Close();
            }
            catch (Exception ex)
            {
                System.Reflection.MethodBase m = System.Reflection.MethodInfo.GetCurrentMethod();
                Log.WriteFtp(ex.Message + " " + m.Name, System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Records a program download for this PC session with a fixed original-version literal and
        /// the server's newest version, logs it to MSGLOG, and sets bConn_OK by the outcome.
        /// </summary>
        public static void SQLSWDownload()
        {
            MySqlConnection conn = new MySqlConnection(Common.SQL.connStr);
            String sSQL = "Insert into PC_SWDL (PCSN, SW_ORG, SW_DL) " +
                "VALUES (" + Common.SQL.lPCSN.ToString() + ", '20250313_V1.02.00R', @SW_DL)";
            try
            {
                conn.Open();
                MySqlCommand conn_cmd = conn.CreateCommand();
                conn_cmd.CommandText = sSQL;
                conn_cmd.Parameters.AddWithValue("@SW_DL", Common.SQL.sServer_NewProgVER ?? "");
                conn_cmd.ExecuteNonQuery();
                SQL_MSGLOG("DL Prog: 20250313_V1.02.00R => " + Common.SQL.sServer_NewProgVER, conn);
                conn.Close();
                SQL.bConn_OK = true;

            }
            catch (Exception ex)
            {
                SQL.bConn_OK = false;
                Log.WriteFtp(ex.Message + " SQLSWDownload()" + sSQL, System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Updates this session's last-seen time on a 1-second connection and adapts the interval:
        /// a failure doubles iPC_Update_Interval_Sec, a success halves it but never below the
        /// original. From 60, two failures give 240, then successes give 120, 60 and stay at 60.
        /// </summary>
        public static void SQL_TIMESTAMP()
        {
            MySqlConnection conn = new MySqlConnection(Common.SQL.connStrT1);
            try
            {
                conn.Open();
                MySqlCommand conn_cmd = conn.CreateCommand();
                conn_cmd.CommandText = "UPDATE PC SET TSL=CURRENT_TIMESTAMP(6) WHERE PCSN = " + Common.SQL.lPCSN.ToString();
                conn_cmd.ExecuteNonQuery();
                conn.Close();

                Common.SQL.iPC_Update_Interval_Sec /= 2;
                if (Common.SQL.iPC_Update_Interval_Sec < Common.SQL.iPC_Update_Interval_Sec_ORG) Common.SQL.iPC_Update_Interval_Sec = Common.SQL.iPC_Update_Interval_Sec_ORG;
                SQL.bConn_OK = true;

            }
            catch (Exception ex)
            {
                SQL.bConn_OK = false;
                Common.SQL.iPC_Update_Interval_Sec *= 2;
                Log.WriteFtp(ex.Message + " SQLTIMESTAMP():SQL_iPC_Update_Interval=" + Common.SQL.iPC_Update_Interval_Sec.ToString(), System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// While bConn_OK is set, saves any pending firmware or BMP update message and hands the
        /// end-of-session update to ExecuteNonQueryClas.
        /// </summary>
        public static void SQLClosing_OK()
        {
            if (Common.SQL.bConn_OK && Common.MCU.sFWBMPUpdateMsgWriteBack != null) SQL_MSGLOG(Common.MCU.sFWBMPUpdateMsgWriteBack);

            if (Common.SQL.bConn_OK)
            {
                String sSQL;
                sSQL = "UPDATE PC SET EX = 'E', TSL=CURRENT_TIMESTAMP(6) WHERE PCSN = " + Common.SQL.lPCSN.ToString();
                ExecuteNonQueryClas.ExecuteNonQuery(sSQL, 3, "SQLClosing()");
            }
        }

        /// <summary>
        /// Shutdown sync: deletes the downloaded firmware and BMP files, saves any pending update
        /// message, marks the session ended and, when a cassette is known, rereads its tag and
        /// updates ribbon usage, then statistics, all on one 3-second connection. Nothing is
        /// written while bConn_OK is false.
        /// </summary>
        public static void SQLClosing()
        {
            if (File.Exists(Common.MCU.sFWFileFullName)) File.Delete(Common.MCU.sFWFileFullName);
            if (File.Exists(Common.MCU.sBMPFileFullName)) File.Delete(Common.MCU.sBMPFileFullName);
            if (Common.SQL.bConn_OK && Common.MCU.sFWBMPUpdateMsgWriteBack != null) SQL_MSGLOG(Common.MCU.sFWBMPUpdateMsgWriteBack);

            if (Common.SQL.bConn_OK)
            {
                String sSQL;

                sSQL = "UPDATE PC SET EX = 'E', TSL=CURRENT_TIMESTAMP(6) WHERE PCSN = " + Common.SQL.lPCSN.ToString();
                try
                {
                    using (var conn = new MySqlConnection(Common.SQL.connStrT5))
                    {
                        conn.Open();
                        using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }

                        if (RFID.lRSN != 0)
                        {
                            Get_Read_RFID_Content(ref RFID);
                            SQL_UpdateRFIDUsage(conn);
                        }
                        SQL_Update_Statistics_Summary(conn);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(sSQL + " SQLClosing()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                    Log.WriteFtp(ex.Message + " SQLClosing()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Lighter shutdown that only saves the pending update message and marks the session ended,
        /// without deleting files or syncing usage.
        /// </summary>
        public static void SQLClosing2()
        {
            if (Common.SQL.bConn_OK && Common.MCU.sFWBMPUpdateMsgWriteBack != null) SQL_MSGLOG(Common.MCU.sFWBMPUpdateMsgWriteBack);

            if (Common.SQL.bConn_OK)
            {
                String sSQL;
                var conn = new MySqlConnection(Common.SQL.connStrT5);
                sSQL = "UPDATE PC SET EX = 'E', TSL=CURRENT_TIMESTAMP(6) WHERE PCSN = " + Common.SQL.lPCSN.ToString();
                try
                {
                    conn.Open();
                    MySqlCommand conn_cmd = conn.CreateCommand();
                    conn_cmd.CommandText = sSQL;
                    conn_cmd.ExecuteNonQuery();
                    conn.Close();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(sSQL + " SQLClosing()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                    Log.WriteFtp(ex.Message + " SQLClosing()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Opens a connection for one MSGLOG insert while bConn_OK is set; otherwise the message is
        /// dropped.
        /// </summary>
        public static void SQL_MSGLOG(object oMsg)
        {
            if (SQL.bConn_OK)
            {
                var conn = new MySqlConnection(Common.SQL.connStr);
                try
                {
                    conn.Open();
                    SQL_MSGLOG(oMsg, conn);
                    conn.Close();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_MSGLOG_conn()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Inserts one MSGLOG row with a new serial and the current PC and MCU serials. Messages of
        /// 100 characters or more are cut to 99 plus @, 100 in all; errors are logged with the SQL
        /// text.
        /// </summary>
        public static void SQL_MSGLOG(object oMsg, MySqlConnection conn)
        {
            String sSQL = "";
            String sMsg = oMsg.ToString();
            if (sMsg.Length >= 100) sMsg = sMsg.Substring(0, 99) + "@";
            try
            {
                MySqlCommand conn_cmd = conn.CreateCommand();
                UInt32 lMSGLOGSN = lNewSN("MSGLOG", "MSGLOGID", conn);
                sSQL = "INSERT INTO MSGLOG (MSGLOGID, PCIDSN, MCUIDSN, MSGLOG) VALUES (" +
                    lMSGLOGSN.ToString() + ", " + Common.PCID.lPCIDSN + ", " + Common.MCU.lMCUIDSN + ", @MSGLOG)";
                conn_cmd.CommandText = sSQL;
                conn_cmd.Parameters.AddWithValue("@MSGLOG", sMsg);
                conn_cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                Log.WriteFtp(sSQL + " SQL_MSGLOG()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                Log.WriteFtp(ex.Message + " SQL_MSGLOG()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Logs one print job. parm's text holds three 10-character decimal fields, length, segment
        /// length and print count, so 0000000120, 0000000010 and 0000000003 run together give 120,
        /// 10 and 3; a shorter text throws before any database work. The PR row also records
        /// session, MCU, firmware version, NULL when empty, and the current print settings;
        /// SQL.lPRSN keeps the new serial.
        /// </summary>
        public static void SQLPRLOG(Object parm)
        {
            int length;
            int seglength;
            int prtimes;
            // Convert.ToInt32 accepts leading and trailing spaces, so space-padded fields parse as
            // well.
            length = System.Convert.ToInt32(parm.ToString().Substring(0, 10));
            seglength = System.Convert.ToInt32(parm.ToString().Substring(10, 10));
            prtimes = System.Convert.ToInt32(parm.ToString().Substring(20, 10));

            MySqlConnection conn = new MySqlConnection(Common.SQL.connStrT5); 
            try
            {
                conn.Open();
                Common.SQL.lPRSN = lNewSN("PR", "PRSN", conn);
                MySqlCommand conn_cmd = conn.CreateCommand();
                conn_cmd.CommandText = "Insert into PR (PRSN, PCSN, MCUIDSN, FW, MT, MS, ED, ST, SG, STLN, PS) VALUES (" +
                    Common.SQL.lPRSN.ToString() + ", " +
                    Common.SQL.lPCSN.ToString() + ", " +
                    Common.MCU.lMCUIDSN.ToString() + ", " +
                    ((Common.MCU.sFirmwareVer.Length == 0) ? "null, " : ("'" + Common.MCU.sFirmwareVer + "', ")) +
                    frm_Main.stSet.iPrintType + ", " +
                    frm_Main.stSet.MS + ", " + frm_Main.stSet.iHCutMethod + ", " +
                    length.ToString() + ", " + seglength.ToString() + ", " + prtimes.ToString() + ", " + frm_Main.stSet.iPrintSpeed +
                    ")";
            
                conn_cmd.ExecuteNonQuery();
                conn.Close();
                SQL.bConn_OK = true;
            }
            catch (Exception ex)
            {
                SQL.bConn_OK = false;
                String sSQL ;
                sSQL = ex.Message + " SQLPRLOG(" + parm + ")";
                Log.WriteFtp(sSQL, System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
            // Runs whenever a PR serial has been assigned during this run and the region is not
            // CN.
            if (Common.SQL.lPRSN != 0 && !CheckPROGNewVer.bUpdatefromCN)
                Log.WriteFtpLastRUNFile();
        }
        
        public static void SQLPRSLLOG()
        {
            UInt32 PRSN=0;
            UInt16 MAXSG=0;
            UInt32 MAXSTLN=0;
            UInt16[] PRSGTLN=new UInt16[frm_Print.iSegLength.Length];

            if (File.Exists(frm_Print.sPR_PRSLFileName))
            {
                StreamReader sPRSL=null;
                try
                {
                    sPRSL = new StreamReader(frm_Print.sPR_PRSLFileName);
                    PRSN = System.Convert.ToUInt32(sPRSL.ReadLine());
                    MAXSG = System.Convert.ToUInt16(sPRSL.ReadLine());
                    MAXSTLN = System.Convert.ToUInt32(sPRSL.ReadLine());
                    for (int i = 0; i < PRSGTLN.Length; i++)
                    {
                        PRSGTLN[i] = System.Convert.ToUInt16(sPRSL.ReadLine());
                    }
                    sPRSL.Close();
                }
                catch (Exception ex)
                {
                    Log.WriteFtp("SQLPRSLLOG Error: " + ex.Message);
                    if (sPRSL != null) sPRSL.Close();
                }

                int iSum = 0;
                for (int i = 0; i < PRSGTLN.Length; i++) { iSum += PRSGTLN[i]; }

                // With every count zero nothing is uploaded and the file is kept.
                if (iSum > 0)
                {
                    MySqlConnection conn = new MySqlConnection(Common.SQL.connStr);
                    try
                    {
                        conn.Open();
 
                        // One serial is fetched and then incremented locally for each row.
                        UInt32 PRSLSN = lNewSN("PRSL", "PRSLSN", conn);
                        MySqlCommand conn_cmd = conn.CreateCommand();
                        conn_cmd.CommandText = "Insert into PRSL (PRSLSN, PRSN, SL, CTR) VALUES ";

                        bool bIsFisrt = true;
                        for (int i = 0; i < PRSGTLN.Length; i++)
                        {
                            if (PRSGTLN[i] != 0 )
                            {
                                conn_cmd.CommandText += ((bIsFisrt) ? "(" : ", (") + PRSLSN.ToString() + ", " + PRSN.ToString() + ", " + i.ToString() + ", " + PRSGTLN[i].ToString() + ")";
                                PRSLSN++;
                                bIsFisrt = false;
                            }
                        }
                        conn_cmd.ExecuteNonQuery();
                        SQL.bConn_OK = true;
                    }
                    catch (Exception ex)
                    {
                        SQL.bConn_OK = false;
                        Log.WriteFtp(ex.Message + " SQLPRSLLOG(), Insert into PRSL", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                    }

                    if (SQL.bConn_OK)
                    {
                        try
                        {
                            MySqlCommand conn_cmd = conn.CreateCommand();
                            string sSQL = "UPDATE PR SET PTSG = " + MAXSG.ToString() + ", PTLN = " + MAXSTLN.ToString() + " WHERE PRSN = " + PRSN.ToString();
                            conn_cmd.CommandText = sSQL;
                            conn_cmd.ExecuteNonQuery();
                            conn.Close();
                            File.Delete(frm_Print.sPR_PRSLFileName);
                            SQL.bConn_OK = true;
                        }
                        catch (Exception ex)
                        {
                            SQL.bConn_OK = false;
                            Log.WriteFtp(ex.Message + " SQLPRSLLOG() UPDATE PR", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Loads the database view of the current ribbon: stored LENU, the newest RBLOG row's
        /// serial and first-seen time and the second-newest row's LENU as lLENUdb2, then the same
        /// from RBMLOG per machine slot. Missing rows give 0 and a fixed old date, which makes the
        /// next log write an insert. Returns bLENUdb_Read_OK, true only when every query succeeded.
        /// </summary>
        public static bool SQL_Read_lLENUdb(MySqlConnection conn)
        {
            RFID.bLENUdb_Read_OK = false;
            try
            {
                String sSQL = "SELECT * FROM RIBBON Where RSN = " + RFID.lRSN;
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    RFID.lLENUdb = Convert.ToUInt32(conn_reader["LENU"]);
                }
                else
                {
                    RFID.lLENUdb = 0;
                }
                conn_reader.Close();

                sSQL = "SELECT * FROM RBLOG Where RSN = " + RFID.lRSN + " ORDER BY TSL DESC";
                conn_command = new MySqlCommand(sSQL, conn);
                conn_reader = conn_command.ExecuteReader();
                // The newest row's own LENU is not read; the second-newest supplies lLENUdb2, the
                // baseline the log methods measure growth from.
                if (conn_reader.Read())
                {
                    RFID.lRBLOGSN = Convert.ToUInt32(conn_reader["RBLOGSN"]);
                    RFID.dTSF1 = Convert.ToDateTime(conn_reader["TSF"]);
                    if (conn_reader.Read())
                    {
                        RFID.lLENUdb2 = Convert.ToUInt32(conn_reader["LENU"]);
                    }
                    else
                    {
                        RFID.lLENUdb2 = 0;
                    }
                }
                else
                {
                    RFID.dTSF1 = Convert.ToDateTime("2000/01/01 00:00:00");
                    RFID.lLENUdb2 = 0;
                }
                conn_reader.Close();

                // Only slots given a nonzero MCU ID by SQLorNot_CheckRibbionMachineID are queried.
                for (int i = 0; i < RFID.MAX_Machine; i++)
                {
                    if (RFID.Machine[i].lMCUIDSN != 0)
                    {
                        sSQL = "SELECT * FROM RBMLOG Where RSN = " + RFID.lRSN + " AND MCUIDSN = " + RFID.Machine[i].lMCUIDSN + " ORDER BY TSL DESC";
                        conn_command = new MySqlCommand(sSQL, conn);
                        conn_reader = conn_command.ExecuteReader();
                        if (conn_reader.Read())
                        {
                            RFID.Machine[i].lRBMLOGSN = Convert.ToUInt32(conn_reader["RBMLOGSN"]);
                            RFID.Machine[i].lLENUdb = Convert.ToUInt32(conn_reader["LENU"]);
                            RFID.Machine[i].dTSF1 = Convert.ToDateTime(conn_reader["TSF"]);
                            if (conn_reader.Read())
                            {
                                RFID.Machine[i].lLENUdb2 = Convert.ToUInt32(conn_reader["LENU"]);
                            }
                            else
                            {
                                RFID.Machine[i].lLENUdb2 = 0;
                            }
                        }
                        else
                        {
                            RFID.Machine[i].dTSF1 = Convert.ToDateTime("2000/01/01 00:00:00");
                            RFID.Machine[i].lLENUdb = 0;
                            RFID.Machine[i].lLENUdb2 = 0;
                        }
                        conn_reader.Close();
                    }
                }
                RFID.bLENUdb_Read_OK = true;
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_Read_lLENUdb()");
            }
            return RFID.bLENUdb_Read_OK;
        }

        /// <summary>
        /// Loads the newest TPSTSUM row for this MCU (serial, total, first-seen time, four material
        /// lengths) and the second-newest total as lTotal_Lengthdb2, then the per-material
        /// statistics. bTotal_Length_Read_OK, the gate for SQL_Update_Statistics_Summary, is set
        /// once the summary read succeeds.
        /// </summary>
        public static bool SQL_Read_Statistics_Summary(MySqlConnection conn)
        {
            Common.stStatistics_Summary.bTotal_Length_Read_OK = false;

            try
            {
                String sSQL = "SELECT * FROM TPSTSUM Where MCUIDSN = " + Common.MCU.lMCUIDSN.ToString() + " ORDER BY TSL DESC";
                MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                MySqlDataReader conn_reader = conn_command.ExecuteReader();
                if (conn_reader.Read())
                {
                    Common.stStatistics_Summary.lTPSTSUMLOGSN = Convert.ToUInt32(conn_reader["TPSTSUMLOGSN"]);
                    Common.stStatistics_Summary.lTotal_Lengthdb = Convert.ToUInt32(conn_reader["Total_Length"]);
                    Common.stStatistics_Summary.dTSF1 = Convert.ToDateTime(conn_reader["TSF"]);

                    Common.stStatistics_Summary.lLength_Tubedb = Convert.ToUInt32(conn_reader["Length_Tube"]);
                    Common.stStatistics_Summary.lLength_Labeldb = Convert.ToUInt32(conn_reader["Length_Label"]);
                    Common.stStatistics_Summary.lLength_Platedb = Convert.ToUInt32(conn_reader["Length_Plate"]);
                    Common.stStatistics_Summary.lLength_Shrinkabledb = Convert.ToUInt32(conn_reader["Length_Shrinkable"]);

                    if (conn_reader.Read())
                    {
                        Common.stStatistics_Summary.lTotal_Lengthdb2 = Convert.ToUInt32(conn_reader["Total_Length"]);
                    }
                    else
                    {
                        Common.stStatistics_Summary.lTotal_Lengthdb2 = 0;
                    }
                }
                else
                {
                    Common.stStatistics_Summary.lTotal_Lengthdb = 0;
                    Common.stStatistics_Summary.lTotal_Lengthdb2 = 0;
                    Common.stStatistics_Summary.dTSF1 = Convert.ToDateTime("2000/01/01 00:00:00");
                }
                conn_reader.Close();
                Common.stStatistics_Summary.bTotal_Length_Read_OK = true;
                SQL_Read_Material_Statistics(conn);
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_Read_lLENUdb()");
            }
            return Common.stStatistics_Summary.bTotal_Length_Read_OK;
        }

        /// <summary>
        /// For each material type and size, loads the newest TPSTMTMS row and the second-newest
        /// length, or zeros and a fixed old date; each pair is read on its own, and a failure skips
        /// only that pair.
        /// </summary>
        public static void SQL_Read_Material_Statistics(MySqlConnection conn)
        {
            for (int i = 0; i < frm_Main.stPrintSize.Length; i++)
            {
                for (int j = 0; j < frm_Main.stPrintSize[i].iItemValue.Length; j++)
                {
                    try
                    {
                        string sSQL = "SELECT * FROM TPSTMTMS Where MCUIDSN = " + Common.MCU.lMCUIDSN.ToString() + " AND MT = " + i + " AND MS = " + j + " ORDER BY TSL DESC";
                        MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
                        MySqlDataReader conn_reader = conn_command.ExecuteReader();
                        if (conn_reader.Read())
                        {
                            frm_Main.stMatStatistic[i][j].lMSLOGSN = Convert.ToUInt32(conn_reader["MSLOGSN"]);
                            frm_Main.stMatStatistic[i][j].lPrinting_Lengthdb = Convert.ToUInt32(conn_reader["Printing_Length"]);
                            frm_Main.stMatStatistic[i][j].dTSF1 = Convert.ToDateTime(conn_reader["TSF"]);
                            if (conn_reader.Read())
                            {
                                frm_Main.stMatStatistic[i][j].lPrinting_Lengthdb2 = Convert.ToUInt32(conn_reader["Printing_Length"]);
                            }
                            else
                            {
                                frm_Main.stMatStatistic[i][j].lPrinting_Lengthdb2 = 0;
                            }
                        }
                        else
                        {
                            frm_Main.stMatStatistic[i][j].lPrinting_Lengthdb = 0;
                            frm_Main.stMatStatistic[i][j].lPrinting_Lengthdb2 = 0;
                            frm_Main.stMatStatistic[i][j].dTSF1 = Convert.ToDateTime("2000/01/01 00:00:00");
                        }
                        conn_reader.Close();
                        frm_Main.stMatStatistic[i][j].bPrinting_Length_Read_OK = true;
                    }
                    catch (Exception ex)
                    {
                        Log.WriteFtp(ex.Message + " SQL_Read_Material_Statistics()");
                    }
                }
            }
        }

        /// <summary>
        /// Opens a 1-second connection to sync ribbon usage and, when bWithSQL_Static is true, the
        /// MCU statistics; does nothing when no cassette is known.
        /// </summary>
        public static void SQL_UpdateRFIDUsage(bool bWithSQL_Static)
        {
            if (RFID.lRSN != 0)
            {
                try
                {
                    using (var conn = new MySqlConnection(Common.SQL.connStrT1))
                    {
                        conn.Open();
                        SQL_UpdateRFIDUsage(conn);
                        if (bWithSQL_Static)
                            SQL_Update_Statistics_Summary(conn);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_UpdateRFIDUsage()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Writes the tag's ribbon usage to RIBBON and both usage logs when the database value was
        /// read and differs from a nonzero tag value. A tag value below the stored one is logged as
        /// a decrease but still written.
        /// </summary>
        public static void SQL_UpdateRFIDUsage(MySqlConnection conn)
        {
            if (RFID.lRSN != 0)
            {
                if (SQL_Read_lLENUdb(conn))
                {
                    string sMsg = "●RIBBON(" + RFID.lRSN.ToString() + "[" + RFID.sRSNPR + "]) LENU DEC: ";
                    if (RFID.lLENU < RFID.lLENUdb)
                    {
                        Log.WriteFtp(sMsg + RFID.lLENUdb.ToString() + " -> " + RFID.lLENU.ToString());
                    }
                    if (RFID.lLENU != RFID.lLENUdb && RFID.lLENU != 0)
                    {
                        string sSQL = "UPDATE RIBBON SET LENU=" + RFID.lLENU.ToString() + " WHERE RSN = " + RFID.lRSN.ToString();
                        using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                        SQL_RBLOG(conn);
                        SQL_RBMLOG(conn);
                        RFID.lLENUdb = RFID.lLENU;
                    }
                }
                // Reports that nothing was written because the database read failed.
                if (!RFID.bLENUdb_Read_OK) Log.WriteFtp("SQL_UpdateRFIDUsage(conn)[conn版], RIBBON(" + RFID.lRSN.ToString() + "[" + RFID.sRSNPR + " !RFID.bLENUdb_Read_OK DB Not Update");
            }
        }

        /// <summary>
        /// Rereads MCU statistics and, when the total changed and is nonzero, writes TPSTSUM: a new
        /// row when the newest is older than lRBUPD_SEC seconds, the total grew over lRBUPD_PX past
        /// lTotal_Lengthdb2, or no earlier row exists; otherwise the newest row is updated. With
        /// 3600 s, 1000, a 10-minute-old row, total 5500 and baseline 5000, growth 500 updates in
        /// place. Per-material stats follow, and the cassette table always syncs.
        /// </summary>
        public static void SQL_Update_Statistics_Summary(MySqlConnection conn)
        {
            if ((Common.MCU.lMCUIDSN != 0) && Common.stStatistics_Summary.bTotal_Length_Read_OK)
            {
                Get_Read_Statistics_Summary();
                if (Common.stStatistics_Summary.lTotal_Length < Common.stStatistics_Summary.lTotal_Lengthdb)
                {
                    Log.WriteFtp("●Total_Length, db:" + Common.MCU.lMCUIDSN.ToString() + ":" + Common.stStatistics_Summary.lTotal_Lengthdb.ToString()+" -> Read form MCU:" + Common.stStatistics_Summary.lTotal_Length.ToString());
                }

                if (Common.stStatistics_Summary.lTotal_Length != Common.stStatistics_Summary.lTotal_Lengthdb && Common.stStatistics_Summary.lTotal_Length != 0)
                {
                    try
                    {
                        DateTime dtNow = System.DateTime.Now;
                        string sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");

                        // The UInt32 subtraction in the next test wraps when the total is below
                        // the baseline, giving a huge value that forces an insert.
                        System.TimeSpan diffResult = System.DateTime.Now - Common.stStatistics_Summary.dTSF1;

                        // Insert or Update a Log Recoed
                        if (diffResult.TotalSeconds > RFID.lRBUPD_SEC ||
                                (Common.stStatistics_Summary.lTotal_Length - Common.stStatistics_Summary.lTotal_Lengthdb2) > RFID.lRBUPD_PX ||
                                Common.stStatistics_Summary.lTotal_Lengthdb2 == 0)
                        {
                            // Insert record into TPSTSUM
                            Common.stStatistics_Summary.lTPSTSUMLOGSN = lNewSN("TPSTSUM", "TPSTSUMLOGSN", conn);
                            string sDeviceName;
                            string sDeviceValue;
                            sDeviceName = "";
                            sDeviceValue = "";
                            for (int i = 0; i < 16; i++)
                            {
                                sDeviceName += "DS" + i.ToString("00") + ", ";
                                sDeviceValue += Common.stStatistics_Summary.lDevice_Statistics[i].ToString() + ", ";
                            }
                            string sSQL;
                            sSQL = "INSERT INTO TPSTSUM (TPSTSUMLOGSN, MCUIDSN, Total_Length, Operation_Hour, Length_Tube, Length_Label, Length_Plate, Length_Shrinkable, HalfCut_Count, FullCut_Count, " +
                                sDeviceName + "TSF, TSL) VALUES (" + 
                                Common.stStatistics_Summary.lTPSTSUMLOGSN.ToString() + ", " + Common.MCU.lMCUIDSN.ToString() + ", "
                                + Common.stStatistics_Summary.lTotal_Length.ToString() + ", " + Common.stStatistics_Summary.lOperation_Hour.ToString() + ", "
                                + Common.stStatistics_Summary.lLength_Tube.ToString() + ", " + Common.stStatistics_Summary.lLength_Label.ToString() + ", "
                                + Common.stStatistics_Summary.lLength_Plate.ToString() + ", " + Common.stStatistics_Summary.lLength_Shrinkable.ToString() + ", "
                                + Common.stStatistics_Summary.lHalfCut_Count.ToString() + ", " + Common.stStatistics_Summary.lFullCut_Count.ToString() + ", "
                                + sDeviceValue + "'" + sNow + "', '" + sNow + "')";

                            // After an insert the previous newest total becomes the baseline,
                            // matching what SQL_Read_Statistics_Summary would load as the
                            // second-newest row.
                            Common.stStatistics_Summary.lTotal_Lengthdb2 = Common.stStatistics_Summary.lTotal_Lengthdb;
                            Common.stStatistics_Summary.dTSF1 = Convert.ToDateTime(sNow);
                            using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        else // Update record into TPSTSUM
                        {
                            string sDevice = "";
                            for (int i = 0; i < 16; i++)
                            {
                                sDevice += ", DS" + i.ToString("00") + "=" + Common.stStatistics_Summary.lDevice_Statistics[i].ToString();
                            }
                            String sSQL = "UPDATE TPSTSUM Set "
                                + "Total_Length = " + Common.stStatistics_Summary.lTotal_Length.ToString()
                                + ", Operation_Hour=" + Common.stStatistics_Summary.lOperation_Hour.ToString()
                                + ", Length_Tube=" + Common.stStatistics_Summary.lLength_Tube.ToString()
                                + ", Length_Label=" + Common.stStatistics_Summary.lLength_Label.ToString()
                                + ", Length_Plate=" + Common.stStatistics_Summary.lLength_Plate.ToString()
                                + ", Length_Shrinkable=" + Common.stStatistics_Summary.lLength_Shrinkable.ToString()
                                + ", HalfCut_Count=" + Common.stStatistics_Summary.lHalfCut_Count.ToString()
                                + ", FullCut_Count=" + Common.stStatistics_Summary.lFullCut_Count.ToString()
                                + sDevice
                                + ", TSL='" + sNow + "' WHERE TPSTSUMLOGSN = " + Common.stStatistics_Summary.lTPSTSUMLOGSN;
                            using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }
                        }
                        // Recording the written total makes the next call skip the write until the
                        // MCU total changes again.
                        Common.stStatistics_Summary.lTotal_Lengthdb = Common.stStatistics_Summary.lTotal_Length;
                        Update_Material_Statistics(conn);
                    }
                    catch (Exception ex)
                    {
                        Log.WriteFtp(ex.Message + " SQL_Update_Statistics_Summary()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                    }
                }
                SQL_Update_TPRB(conn);
            }
        }

        /// <summary>
        /// Syncs the MCU's used-cassette list with TPRB: cassettes without a row in this region's
        /// serial range are inserted, and existing rows are updated only when the MCU time stamp
        /// differs. Matching is a linear search by cassette ID.
        /// </summary>
        public static void SQL_Update_TPRB(MySqlConnection conn)
        {
            Get_Read_Used_Cassette_List();
            if (n_Used_Cassette_List != 0)
            {
                uint[] lDB_TPRBSN = new uint[n_Used_Cassette_List];
                uint[] lDB_RSN = new uint[n_Used_Cassette_List];
                uint[] lDB_TimeStamp = new uint[n_Used_Cassette_List];
                int iTPRB_Max = SQL_Update_TPRB_GetDB(conn, lDB_TPRBSN, lDB_RSN, lDB_TimeStamp);

                for (int i = 0; i < n_Used_Cassette_List; i++)
                {
                    int j = 0;
                    for (j = 0; j < iTPRB_Max; j++)
                    {
                        if (stUsed_Cassette_List[i].CassetteID == lDB_RSN[j]) break;
                    }
                    // j reaching iTPRB_Max means no database row matched this cassette.
                    if (j == iTPRB_Max)
                    {
                        uint lTPRBSN = lNewSN("TPRB", "TPRBSN", conn);
                        string sSQL = "INSERT INTO TPRB (TPRBSN, MCUIDSN, RSN, LENU_TTL, LENU_TP, TimeStamp) VALUES ("
                            + lTPRBSN.ToString() + ", " + Common.MCU.lMCUIDSN.ToString() + ", "
                            + stUsed_Cassette_List[i].CassetteID.ToString() + ", "
                            + stUsed_Cassette_List[i].UsedTotal.ToString() + ", "
                            + stUsed_Cassette_List[i].UsedInDevice.ToString() + ", "
                            + stUsed_Cassette_List[i].TimeStamp.ToString()
                            + ")";
                        using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else
                    {
                        // An unchanged time stamp means the MCU record for that cassette has not
                        // changed, so the row is left alone.
                        if (stUsed_Cassette_List[i].TimeStamp != lDB_TimeStamp[j])
                        {
                            string sSQL = "UPDATE TPRB Set LENU_TTL = " + stUsed_Cassette_List[i].UsedTotal.ToString()
                                + ", LENU_TP=" + stUsed_Cassette_List[i].UsedInDevice.ToString()
                                + ", TimeStamp=" + stUsed_Cassette_List[i].TimeStamp.ToString()
                                + " WHERE TPRBSN = " + lDB_TPRBSN[j].ToString();
                            using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                            {
                                cmd.CommandType = CommandType.Text;
                                cmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the three arrays with TPRB rows for this MCU whose RSN is any listed cassette ID
        /// and whose serial lies in this region's range: 200000000-299999999 for country CN, else
        /// 100000000-199999999. Returns the row count; the arrays have one slot per listed
        /// cassette, and at least one cassette must be listed.
        /// </summary>
        public static int SQL_Update_TPRB_GetDB(MySqlConnection conn, uint[] lDB_TPRBSN, uint[] lDB_RSN, uint[] lDB_TimeStamp)
        {
            string sWhere;
            if (Common.PCipInfo.country == "CN")
            {
                sWhere = " AND (TPRBSN >= 200000000 AND TPRBSN < 300000000)";
            }
            else
            {
                sWhere = " AND (TPRBSN >= 100000000 AND TPRBSN < 200000000)";
            }
            string sSQL = "SELECT TPRBSN, RSN, TimeStamp from TPRB WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString() +
                " AND (RSN = " + stUsed_Cassette_List[0].CassetteID.ToString();
            for (int i = 1; i < n_Used_Cassette_List; i++)
            {
                sSQL += " OR RSN = " + stUsed_Cassette_List[i].CassetteID.ToString();
            }
            sSQL += ")" + sWhere + " ORDER by RSN";

            MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
            MySqlDataReader conn_reader = conn_command.ExecuteReader();
            int iCount = 0;
            while (conn_reader.Read())
            {
                lDB_TPRBSN[iCount] = Convert.ToUInt32(conn_reader["TPRBSN"]);
                lDB_RSN[iCount] = Convert.ToUInt32(conn_reader["RSN"]);
                lDB_TimeStamp[iCount] = Convert.ToUInt32(conn_reader["TimeStamp"]);
                iCount++;
            }
            conn_reader.Close();
            return iCount;
        }

        /// <summary>
        /// Runs the per-material update for types 0 to 3, pairing each with its MCU and stored
        /// length: tube, label, plate and shrinkable.
        /// </summary>
        public static void Update_Material_Statistics(MySqlConnection conn)
        {
            Update_Material_Statistics_Mat(conn, 0, ref Common.stStatistics_Summary.lLength_Tube, ref Common.stStatistics_Summary.lLength_Tubedb);
            Update_Material_Statistics_Mat(conn, 1, ref Common.stStatistics_Summary.lLength_Label, ref Common.stStatistics_Summary.lLength_Labeldb);
            Update_Material_Statistics_Mat(conn, 2, ref Common.stStatistics_Summary.lLength_Plate, ref Common.stStatistics_Summary.lLength_Platedb);
            Update_Material_Statistics_Mat(conn, 3, ref Common.stStatistics_Summary.lLength_Shrinkable, ref Common.stStatistics_Summary.lLength_Shrinkabledb);
        }

        /// <summary>
        /// Only when the MCU length for this type has grown past the stored one are the per-size
        /// counters reread and each size written, after which the stored length is advanced. A
        /// shorter MCU length is logged and nothing is written. iMat and iMatdb are refs into the
        /// static summary, so the update lands there.
        /// </summary>
        public static void Update_Material_Statistics_Mat(MySqlConnection conn, UInt16 MT, ref UInt32 iMat, ref UInt32 iMatdb)
        {
            if (iMat > iMatdb)
            {
                Get_Read_Material_Statistics(MT);
                for (UInt16 i = 0; i < frm_Main.stPrintSize[MT].iItemValue.Length; i++)
                {
                    Update_Material_Statistics_Mat_Size(conn, MT, i);
                }
                iMatdb = iMat;
            }
            else
            {
                if (iMat < iMatdb)
                {
                    Log.WriteFtp("●MCU 記錄[MT:" + MT.ToString() + "][" + frm_Main.stPrintType.sItemName[MT] + "]長度變短" + iMatdb.ToString() + " -> " + iMat.ToString());
                }
            }
        }

        /// <summary>
        /// Writes one material size's counters to TPSTMTMS with the same insert-or-update rule as
        /// the summary, when its length changed and is nonzero.
        /// </summary>
        public static void Update_Material_Statistics_Mat_Size(MySqlConnection conn, UInt16 MT, UInt16 MS)
        {
            if ((frm_Main.stMatStatistic[MT][MS].lPrinting_Length != frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb) && (frm_Main.stMatStatistic[MT][MS].lPrinting_Length != 0))
            {
                try
                {
                    DateTime dtNow = System.DateTime.Now;
                    string sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");
                    System.TimeSpan diffResult = System.DateTime.Now - frm_Main.stMatStatistic[MT][MS].dTSF1;
                    if (diffResult.TotalSeconds > RFID.lRBUPD_SEC ||
                            (frm_Main.stMatStatistic[MT][MS].lPrinting_Length - frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb2) > RFID.lRBUPD_PX ||
                            frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb2 == 0
                    )
                    {
                        frm_Main.stMatStatistic[MT][MS].lMSLOGSN = lNewSN("TPSTMTMS", "MSLOGSN", conn);
                        string sSQL = "INSERT INTO TPSTMTMS (MSLOGSN, MCUIDSN, MT, MS, HalfCut_Count, FullCut_Count, Printing_Times, Printing_Length, TSF, TSL) VALUES ("
                            + frm_Main.stMatStatistic[MT][MS].lMSLOGSN.ToString() + ", " + Common.MCU.lMCUIDSN.ToString() + ", "
                            + MT.ToString() + ", " + MS.ToString() + ", "
                            + frm_Main.stMatStatistic[MT][MS].lHalfCut_Count.ToString() + ", " + frm_Main.stMatStatistic[MT][MS].lFullCut_Count.ToString() + ", "
                            + frm_Main.stMatStatistic[MT][MS].lPrinting_Times.ToString() + ", " + frm_Main.stMatStatistic[MT][MS].lPrinting_Length.ToString() + ", "
                            + "'" + sNow + "', '" + sNow + "')";
                        frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb2 = frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb;
                        frm_Main.stMatStatistic[MT][MS].dTSF1 = Convert.ToDateTime(sNow);
                        using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    else // Update record into TPSTMTMS
                    {
                        string sSQL = "UPDATE TPSTMTMS Set " +
                            "HalfCut_Count = " + frm_Main.stMatStatistic[MT][MS].lHalfCut_Count.ToString()
                            + ", FullCut_Count=" + frm_Main.stMatStatistic[MT][MS].lFullCut_Count.ToString()
                            + ", Printing_Times=" + frm_Main.stMatStatistic[MT][MS].lPrinting_Times.ToString()
                            + ", Printing_Length=" + frm_Main.stMatStatistic[MT][MS].lPrinting_Length.ToString()
                            + ", TSL='" + sNow + "' WHERE MSLOGSN = " + frm_Main.stMatStatistic[MT][MS].lMSLOGSN;
                        using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.ExecuteNonQuery();
                        }
                    }
                    frm_Main.stMatStatistic[MT][MS].lPrinting_Lengthdb = frm_Main.stMatStatistic[MT][MS].lPrinting_Length;
                    // This re-enters Update_Material_Statistics before the caller advances its
                    // iMatdb, so the current type is reread from the MCU and its remaining sizes
                    // may be written in the nested call; the recursion ends because written sizes
                    // now have equal current and stored lengths and the nested call advances
                    // iMatdb.
                    Update_Material_Statistics(conn);
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_Update_Statistics_Summary()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Skips a CORESN update when the core serial is empty; every other type runs on a 1-second
        /// connection.
        /// </summary>
        public static void SQL_UpdateMCUIDPARM(string sType, string sMsg)
        {
            if (sType == "CORESN" && Common.MCU.sCORESN.Length != 0 || sType != "CORESN")
            {
                try
                {
                    using (var conn = new MySqlConnection(Common.SQL.connStrT1))
                    {
                        conn.Open();
                        SQL_UpdateMCUIDPARM(conn, sType, sMsg);
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_UpdateMCUIDPARM()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }
        public static void SQL_UpdateMCUIDPARM(MySqlConnection conn, string sType, string sMsg)
        {
            string sSQL = "";

            switch (sType)
            {
                case "CORESN":
                    sSQL = "UPDATE MCUID SET CORESN=@CORESN WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
                case "NOTE":
                    sSQL = "UPDATE PCBID SET NOTE=@NOTE WHERE PCBIDSN = " + Common.MCU.lPCBIDSN.ToString();
                    break;
                case "Calib_H":
                    sSQL = "UPDATE MCUID SET Calib_H=" + Common.MCU.Calib_H.ToString() + " WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
                case "Calib_V":
                    sSQL = "UPDATE MCUID SET Calib_V=" + Common.MCU.Calib_V.ToString() + " WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
                case "Calib_Cutter_Half":
                    sSQL = "UPDATE MCUID SET Calib_Cutter_Half=" + Common.MCU.Calib_Cutter_Half.ToString() + " WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
                case "Calib_Cutter_Full":
                    sSQL = "UPDATE MCUID SET Calib_Cutter_Full=" + Common.MCU.Calib_Cutter_Full.ToString() + " WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
                case "Calib_Darkness":
                    sSQL = "UPDATE MCUID SET Calib_Darkness=" + Common.MCU.Calib_Darkness.ToString() + " WHERE MCUIDSN = " + Common.MCU.lMCUIDSN.ToString();
                    break;
            }
            using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
            {
                cmd.CommandType = CommandType.Text;
                cmd.Parameters.AddWithValue("@CORESN", Common.MCU.sCORESN ?? "");
                cmd.Parameters.AddWithValue("@NOTE", Common.MCU.sNOTEdb ?? "");
                cmd.ExecuteNonQuery();
            }

            Log.WriteFtp("UpdateMCUIDPARM, MCUID=" + Common.MCU.lMCUIDSN.ToString() + sMsg);
            SQL_MSGLOG("UpdateMCUIDPARM" + sMsg, conn);
        }

        /// <summary>
        /// Logs ribbon usage in RBLOG by the shared rule: insert when the newest row is older than
        /// lRBUPD_SEC, usage grew more than lRBUPD_PX past lLENUdb2, or no baseline exists;
        /// otherwise update the newest row. After an insert the previous stored usage becomes the
        /// baseline.
        /// </summary>
        public static void SQL_RBLOG(MySqlConnection conn)
        {
            DateTime dtNow = System.DateTime.Now;
            string sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");
            try
            {
                System.TimeSpan diffResult = System.DateTime.Now - RFID.dTSF1;

                // Insert or Update a Log Recoed
                if (diffResult.TotalSeconds > RFID.lRBUPD_SEC ||
                        (RFID.lLENU - RFID.lLENUdb2) > RFID.lRBUPD_PX ||
                        RFID.lLENUdb2 == 0
                )
                {
                    // Insert record into RBLOG (Every LPERIOD)
                    RFID.lRBLOGSN = lNewSN("RBLOG", "RBLOGSN", conn);
                    string sSQL = "INSERT INTO RBLOG (RBLOGSN, RSN, LENU, TSF, TSL) VALUES (" + RFID.lRBLOGSN.ToString() + ", " + RFID.lRSN.ToString() + ", " + RFID.lLENU.ToString() + ", '" + sNow + "', '" + sNow + "')";
                    RFID.lLENUdb2 = RFID.lLENUdb;
                    RFID.dTSF1 = Convert.ToDateTime(sNow);
                    using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                else // Update record into RBLOG
                {
                    String sSQL = "UPDATE RBLOG Set LENU = " + RFID.lLENU +
                        ", TSL='" + sNow + "' WHERE RBLOGSN = " + RFID.lRBLOGSN;
                    using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                    {
                        cmd.CommandType = CommandType.Text;
                        cmd.ExecuteNonQuery();
                    }
                }
                RFID.lLENUdb = RFID.lLENU;
            }
            catch (Exception ex)
            {
                Log.WriteFtp(ex.Message + " SQL_RBLOG()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
            }
        }

        /// <summary>
        /// Applies the same rule per machine slot in RBMLOG, for slots with a nonzero MCU ID whose
        /// usage differs from the stored value, logging decreases first; an exception stops the
        /// remaining slots.
        /// </summary>
        public static void SQL_RBMLOG(MySqlConnection conn)
        {
            {
                DateTime dtNow = System.DateTime.Now;
                string sMsg;
                string sNow = dtNow.ToString("yyyy/MM/dd HH:mm:ss");
                sMsg = "●RIBBON_Machine(" + RFID.lRSN.ToString() + "[" + RFID.sRSNPR + "]) LENU DEC: ";
                int i;
                try
                {
                    for (i = 0; i < RFID.MAX_Machine; i++)
                    {
                        if (RFID.Machine[i].lMCUIDSN != 0 && RFID.Machine[i].lLENU < RFID.Machine[i].lLENUdb)
                        {
                            Log.WriteFtp(sMsg + "(" + RFID.Machine[i].lMCUIDSN.ToString() + ")" + RFID.Machine[i].lLENUdb.ToString() + " -> " + RFID.Machine[i].lLENU.ToString());
                        }
                        if (RFID.Machine[i].lMCUIDSN != 0 && RFID.Machine[i].lLENUdb != RFID.Machine[i].lLENU)
                        {

                            System.TimeSpan diffResult = System.DateTime.Now - RFID.Machine[i].dTSF1;

                            // Insert or Update a Log Recoed
                            if (diffResult.TotalSeconds > RFID.lRBUPD_SEC ||
                                (RFID.Machine[i].lLENU - RFID.Machine[i].lLENUdb2) > RFID.lRBUPD_PX ||
                                RFID.Machine[i].lLENUdb2 == 0
                            )
                            {
                                // Insert record into RBMLOG (Every LPERIOD)
                                RFID.Machine[i].lRBMLOGSN = lNewSN("RBMLOG", "RBMLOGSN", conn);
                                string sSQL = "INSERT INTO RBMLOG (RBMLOGSN, RSN, MCUIDSN, LENU, TSF, TSL) VALUES (" +
                                    RFID.Machine[i].lRBMLOGSN.ToString() + ", " + RFID.lRSN.ToString() + ", " + RFID.Machine[i].lMCUIDSN.ToString() + ", " +
                                    RFID.Machine[i].lLENU.ToString() + ", '" + sNow + "', '" + sNow + "')";
                                RFID.Machine[i].lLENUdb2 = RFID.Machine[i].lLENUdb;
                                RFID.Machine[i].dTSF1 = Convert.ToDateTime(sNow);
                                using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                                {
                                    cmd.CommandType = CommandType.Text;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            else // Update record into RBMLOG
                            {
                                String sSQL = "UPDATE RBMLOG Set LENU = " + RFID.Machine[i].lLENU +
                                    ", TSL='" + sNow + "' WHERE RBMLOGSN = " + RFID.Machine[i].lRBMLOGSN;
                                using (MySqlCommand cmd = new MySqlCommand(sSQL, conn))
                                {
                                    cmd.CommandType = CommandType.Text;
                                    cmd.ExecuteNonQuery();
                                }
                            }
                            RFID.Machine[i].lLENUdb = RFID.Machine[i].lLENU;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.WriteFtp(ex.Message + " SQL_RBMLOG()", System.DateTime.Now.ToString("yyyyMM") + "MySQL");
                }
            }
        }

        /// <summary>
        /// Fills the tag's machine slots from the reply: slot i takes its ID from page 18 + 2i and
        /// usage from page 19 + 2i, so slot 0 reads bytes 78-81 and 82-85. A slot repeating an
        /// earlier ID adds its usage to that slot and is zeroed, so 50 and 20 under one ID become
        /// 70 and 0. The connection opens only when a translation needs the database.
        /// </summary>
        public static void SQLorNot_CheckRibbionMachineID(byte[] bRecv)
        {
            var conn = new MySqlConnection(Common.SQL.connStrT1);

            for (int i = 0; i < RFID.MAX_Machine; i++)
            {
                UInt32 lofn;
                lofn = lPage(i * 2 + 18, bRecv);
                RFID.Machine[i].lLENU = lPage(i * 2 + 18 + 1, bRecv);
                // A slot with both values 0 is empty and is cleared.
                if (lofn != 0 || RFID.Machine[i].lLENU != 0)
                {
                    // Nonzero values below 180000000 are short MCU codes to translate; values from
                    // 180000000 up are used as they are.
                    if (lofn < 180000000)
                    {
                        if (lofn != 0)
                        {
                            lofn = MCUCode_2_MCUIDSN(lofn, conn);

                        }
                        else
                        {
                            RFID.Machine[i].lMCUIDSN = 0;
                            Log.WriteFtp("[異常狀態: 無編號有用量]");
                        }
                    }
                    int j;
                    for (j = 0; j < i; j++)
                        if (lofn == RFID.Machine[j].lMCUIDSN)
                        {
                            RFID.Machine[j].lLENU += RFID.Machine[i].lLENU;
                            RFID.Machine[i].lLENU = 0;
                            break;
                        }
                    if (j == i)
                    {
                        RFID.Machine[i].lMCUIDSN = lofn;
                        RFID.Machine[i].sMCUIDSN = lofn.ToString();
                    }
                }
                else
                {
                    RFID.Machine[i].lMCUIDSN = 0;
                    RFID.Machine[i].lLENU = 0;
                    RFID.Machine[i].sMCUIDSN = "";
                }
            }
            // Closes the connection only if MCUCode_2_MCUIDSN opened it.
            if (String.Compare(conn.State.ToString(), "Open") == 0) conn.Close();
        }

        /// <summary>
        /// Translates a short MCU code to an MCUIDSN, checking the in-memory table first and the
        /// database on a miss; every database result, including 999 for no match, is appended to
        /// the table, so each code costs at most one query per run.
        /// </summary>
        public static UInt32 MCUCode_2_MCUIDSN(UInt32 MCUCode, MySqlConnection conn)
        {
            UInt32 lofn = 2;
            int i = 0;
            for (i = 0; i < MCUCode_MCUIDSN_Table.Length; i++)
            {
                if (MCUCode == MCUCode_MCUIDSN_Table[i].lMCUID_MCUCode)
                {
                    lofn = MCUCode_MCUIDSN_Table[i].lMCUIDSN;
                    break;
                }
            }
            if (i == MCUCode_MCUIDSN_Table.Length)
            {
                // The shared connection is opened lazily on the first miss.
                if (String.Compare(conn.State.ToString(), "Closed") == 0) conn.Open();
                lofn = SQL_CheckRibbionMachineIDx(MCUCode, conn);
                Array.Resize(ref MCUCode_MCUIDSN_Table, MCUCode_MCUIDSN_Table.Length + 1);
                MCUCode_MCUIDSN_Table[MCUCode_MCUIDSN_Table.Length - 1].lMCUID_MCUCode = MCUCode;
                MCUCode_MCUIDSN_Table[MCUCode_MCUIDSN_Table.Length - 1].lMCUIDSN = lofn;
            }
            return lofn;
        }

        /// <summary>
        /// Finds the MCUID whose last 8 characters equal the code as 8 uppercase hex digits, so
        /// code 0x00ABCDEF matches an MCUID ending in 00ABCDEF; returns 999 when none does.
        /// </summary>
        public static UInt32 SQL_CheckRibbionMachineIDx(UInt32 iMachineID, MySqlConnection conn)
        {
            UInt32 lid = 999;
            String sSQL = "SELECT * FROM MCUID Where RIGHT(MCUID, 8) = '" + iMachineID.ToString("X8") + "'";
            MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
            MySqlDataReader conn_reader = conn_command.ExecuteReader();
            if (conn_reader.Read())
            {
                lid = Convert.ToUInt32(conn_reader["MCUIDSN"]);
            }
            conn_reader.Close();
            return lid;
        }

        /// <summary>
        /// Returns the Val column of the named Variable row as text, or an empty string when there
        /// is no row.
        /// </summary>
        public static string SQL_READ_VAR(MySqlConnection conn, string sName)
        {
            string sResult = "";

            string sSQL = "SELECT * FROM Variable Where Name = '" + sName + "'";
            MySqlCommand conn_command = new MySqlCommand(sSQL, conn);
            MySqlDataReader conn_reader = conn_command.ExecuteReader();
            if (conn_reader.Read())
            {
                sResult = conn_reader["Val"].ToString();
            }
            conn_reader.Close();
            return sResult;
        }

        /// <summary>
        /// Returns the next serial for a table inside this region's range: the largest value
        /// strictly between lSNBase and lSNBase + lSNRange, plus 1, or lSNBase + 1 when the range
        /// is empty. With base 100000000 and a largest serial of 100000041 the result is 100000042.
        /// The value is read, not reserved.
        /// </summary>
        private static UInt32 lNewSN(string sTable, string sSNField, MySqlConnection connNewSN)
        {
            UInt32 lNewSN = 0;
            String sSQL = "SELECT * from " + sTable + " Where " + sSNField + " > " + SQL.lSNBase.ToString() + " AND " + sSNField + " < " + (SQL.lSNBase + SQL.lSNRange).ToString() + " order by " + sSNField + " desc";
            MySqlCommand conn_command = new MySqlCommand(sSQL, connNewSN);
            MySqlDataReader conn_reader = conn_command.ExecuteReader();
            if (conn_reader.Read())
            {
                lNewSN = Convert.ToUInt32(conn_reader[sSNField]) + 1;
            }
            else
            {
                lNewSN = SQL.lSNBase + 1;
            }
            conn_reader.Close();
            return lNewSN;
        }
        /// <summary>
        /// Reads tag page nPage from the static bRecv as a big-endian 32-bit value at byte 6 + 4 ×
        /// nPage; page 10 is bytes 46-49.
        /// </summary>
        public static UInt32 lPage(int nPage)
        {
            byte[] lByte = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                lByte[i] = bRecv[nPage * 4 + 6 + i];
            }
            return Common.lBytetoUInt32_HB1st(lByte);
        }
        
        /// <summary>
        /// Same as lPage(int) but reads from the given buffer.
        /// </summary>
        public static UInt32 lPage(int nPage, byte[]bRecv)
        {
            byte[] lByte = new byte[4];
            for (int i = 0; i < 4; i++)
            {
                lByte[i] = bRecv[nPage * 4 + 6 + i];
            }
            return Common.lBytetoUInt32_HB1st(lByte);
        }
        
        public static UInt32 lBytetoUInt32_HB1st(byte[] bData)
        {
            return Common.lBytetoUInt32_HB1st(bData, 0);
        }

        /// <summary>
        /// Big-endian: bytes 00 01 02 03 give 66051, which is 0x00010203.
        /// </summary>
        public static UInt32 lBytetoUInt32_HB1st(byte[] bData, int iStartByte)
        {
            UInt32 l = 0;
            l += (UInt32)bData[iStartByte + 0] << 24;
            l += (UInt32)bData[iStartByte + 1] << 16;
            l += (UInt32)bData[iStartByte + 2] << 8;
            l += bData[iStartByte + 3];
            return l;
        }

        /// <summary>
        /// Inverse of lBytetoUInt32_HB1st, writing lVal most significant byte first.
        /// </summary>
        public static void SetUInt32ByteArrayHB1st(byte[] bData, int iStartByte, UInt32 lVal)
        {
            bData[iStartByte + 3] = (byte)((lVal & 0xFF));
            bData[iStartByte + 2] = (byte)((lVal & 0xFF00) >> 8);
            bData[iStartByte + 1] = (byte)((lVal & 0xFF0000) >> 16);
            bData[iStartByte + 0] = (byte)((lVal & 0xFF000000) >> 24);
        }

        /// <summary>
        /// Little-endian: bytes 03 02 01 00 give 66051.
        /// </summary>
        public static UInt32 lBytetoUInt32_LB1st(byte[] bData, int iStartByte)
        {
            UInt32 l = 0;
            l += (UInt32)bData[iStartByte + 3] << 24;
            l += (UInt32)bData[iStartByte + 2] << 16;
            l += (UInt32)bData[iStartByte + 1] << 8;
            l += bData[iStartByte];
            return l;
        }

        /// <summary>
        /// Little-endian 16-bit: bytes 34 12 give 0x1234.
        /// </summary>
        public static UInt16 iBytetoUInt16_LB1st(byte[] bData, int iStartByte)
        {
            UInt16 l = 0;
            l += (UInt16)(bData[iStartByte + 1] << 8);
            l += bData[iStartByte];
            return l;
        }

        /// <summary>
        /// Packs date parts into seconds from year 2000 assuming 12 months of 31 days, so values
        /// order like the dates but are not exact elapsed times. It is the only instance member;
        /// SN2YMDHMS and dtSN2DT reverse it.
        /// </summary>
        private UInt32 YMDHMS2SN(UInt32 yyyy, UInt32 MM, UInt32 dd, UInt32 hh, UInt32 mm, UInt32 ss)
        {
            return System.Convert.ToUInt32((((((yyyy - 2000) * 12 + (MM - 1)) * 31 + (dd - 1)) * 24 + hh) * 60 + mm) * 60 + ss);
        }

        /// <summary>
        /// Unpacks a value made by YMDHMS2SN; 90061 gives ss 1, mm 1, hh 1, dd 2, MM 1 and yyyy
        /// 2000.
        /// </summary>
        public static void SN2YMDHMS(UInt32 SN, ref UInt32 yyyy, ref UInt32 MM, ref UInt32 dd, ref UInt32 hh, ref UInt32 mm, ref UInt32 ss)
        {
            ss = SN % 60;
            SN = SN / 60;
            mm = SN % 60;
            SN = SN / 60;
            hh = SN % 24;
            SN = SN / 24;
            dd = SN % 31 + 1;
            SN = SN / 31;
            MM = SN % 12 + 1;
            yyyy = SN / 12 + 2000;
        }

        /// <summary>
        /// Same unpacking returned as a DateTime; a day that does not exist in its month, such as
        /// dd 31 with MM 2, makes Convert.ToDateTime throw.
        /// </summary>
        public static DateTime dtSN2DT(UInt32 SN)
        {
            UInt32 ss, mm, hh, dd, MM, yyyy;
            ss = SN % 60;
            SN = SN / 60;
            mm = SN % 60;
            SN = SN / 60;
            hh = SN % 24;
            SN = SN / 24;
            dd = SN % 31 + 1;
            SN = SN / 31;
            MM = SN % 12 + 1;
            yyyy = SN / 12 + 2000;
            return Convert.ToDateTime(yyyy.ToString() + "/" + MM.ToString() + "/" + dd.ToString() + " " + hh.ToString() + ":" + mm.ToString() + ":" + ss.ToString());
        }
        
        /// <summary>
        /// Reads the byte as two's complement, so 0xFE gives -2.
        /// </summary>
        public static short ConvertSignedBytetoInt16(byte bData)
        {
            Int16 iData = System.Convert.ToInt16(bData);
            if (iData >= 128) iData -= 256;
            return iData;
        }
        /// <summary>
        /// Same conversion as text with a + sign on positive values; 0x05 gives +5 and 0 gives 0.
        /// </summary>
        public static String ConvertSignedBytetoString(byte bData)
        {
            Int16 iData = System.Convert.ToInt16(bData);
            if (iData >= 128) iData -= 256;
            return (iData > 0 ? "+" : "") + iData.ToString();
        }
        /// <summary>
        /// Parses -128 to 127 and stores it as a two's-complement byte, so -2 becomes 254; text out
        /// of that range makes ToSByte throw.
        /// </summary>
        public static byte ConvertSignedStringtoByte(String sText)
        {
            int iRet;

            iRet = System.Convert.ToSByte(sText);
            if (iRet < 0)
                iRet += 256;
            byte bRet = (byte)iRet;

            return bRet;
        }

        /// <summary>
        /// Adds 256 to negative values, so -2 becomes 254.
        /// </summary>
        public static byte ConvertSignedInttoByte(int iRet)
        {
            if (iRet < 0)
                iRet += 256;
            byte bRet = (byte)iRet;

            return bRet;
        }

        /// <summary>
        /// Shows an error box titled with the result of Lang() on Error!.
        /// </summary>
        public static void MessageBoxShowError(string sMsg)
        {
            MessageBoxShowError(sMsg, "Error!".Lang());
        }

        /// <summary>
        /// The box appears on the default desktop, and afterwards the open form named frm_Main is
        /// activated, so that form must exist.
        /// </summary>
        public static void MessageBoxShowError(string sMsg, string sTitle)
        {
            System.Windows.Forms.MessageBox.Show(sMsg, sTitle, System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Error, System.Windows.Forms.MessageBoxDefaultButton.Button1, System.Windows.Forms.MessageBoxOptions.DefaultDesktopOnly);
            Application.OpenForms["frm_Main"].Activate();
        }



    }
}
