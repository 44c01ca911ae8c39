/*
 * Finds tube printers on the serial ports, connects to one of them or marks the printer offline,
 * and loads the font table used for printing. MCU_INIT rescans only when the port list differs
 * from the cached list in sComPortName_All. It picks the first port that answers a heartbeat as
 * the active printer and then calls MCU_INIT_CONNECT or MCU_INIT_OFFLINE. Both of those paths call
 * Read_Font_File_Information, which fills Font_File_Information, the font heights, the per-code
 * presence bitmap and the sub-font map. State is shared through Common.MCU and static fields, and
 * UI changes go through the Control_UpdateCallBack helpers so that the scan can run off the UI
 * thread.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using System.IO;
using System.IO.Ports;
using System.Threading;
using Newtonsoft.Json;
using ExtensionMethods;

namespace BriroNix
{
    public partial class frm_Main : Form
    {
        #region 初始化 
        // 初始化
        private void MCU_INIT(string sEvent)
        {
            // The wait is 3.5 seconds for each unit that nTHPorc() returns, and it runs before any
            // check.
            Thread.Sleep(nTHPorc() * 3500);

            // The scan replaces Common.MCU.COMport, so it is skipped while a print job is running.
            if (Common.bPrinting) return;

            // Decides whether a rescan is needed by comparing the cached names in sComPortName_All
            // with the current combo items, first by count and then position by position.
            bool bCOMnameChanged = false;

            //Get COM Port
            Common.GetCOMPortName(com_ComPortName);

            // 若COM Port無變化則不進Selectport()
            if (sComPortName_All == null)
            {
                bCOMnameChanged = true;

            }
            else if (sComPortName_All.Length != com_ComPortName.Items.Count)
            {
                bCOMnameChanged = true;

            }
            else
            {
                int n = 0;
                // For example, cached {COM3, COM4} against current {COM3, COM5} breaks at n = 1.
                // Because 1 is not equal to the count of 2, the list counts as changed.
                for (n = 0; n < com_ComPortName.Items.Count; n++)
                {
                    if (sComPortName_All[n] != com_ComPortName.Items[n].ToString())
                    {
                        break; // 偵測到COM Port有變化
                    }
                }
                if (n == com_ComPortName.Items.Count) // 沒有變化的話就不SelectPort()
                {
                    bCOMnameChanged = false;
                }
                else
                {
                    bCOMnameChanged = true;
                }
            }

            if (bCOMnameChanged) // 如果有異動進入測試
            {
                // Keeps the first printer that answers. It is published to
                // TubePrinter_Exist_Active only after the whole scan has finished.
                TubePrinter_Exist TubePrinter_Exist_Active_buf = new TubePrinter_Exist();

                // The list and the combo are both rebuilt from scratch, so their indexes stay
                // aligned for MCU_INIT_CONNECT.
                Array.Resize(ref TubePrinter_Exist_List, 0);

                Control_UpdateCallBack(l_Status_MCU, MyExtensions.Lang("lbl_TBPrinter") + ": " + MyExtensions.Lang("lbl_Identifying"));

                Common.MCU.iErrorNo = 0;
                // The cache is rewritten during the loop below, so the next call skips the scan
                // unless the ports change again, even if no printer answered this time.
                Array.Resize(ref sComPortName_All, com_ComPortName.Items.Count);

                // The clear helper ignores its value, but it returns early on null, so a non-null
                // string has to be passed.
                Control_UpdateCallBack_forCtrlItemClear(cb_TubePrinter, "null");
                Thread.Sleep(1000);

                for (int n = 0; n < com_ComPortName.Items.Count; n++)
                {
                    sComPortName_All[n] = com_ComPortName.Items[n].ToString();

                    // Empty names are skipped, and so are ports that
                    // bFullComputerDevicesCOMContainsUSB rejects for Common.MCU.
                    if (com_ComPortName.Items[n].ToString() != "" &&
                        bFullComputerDevicesCOMContainsUSB(com_ComPortName.Items[n].ToString(), Common.MCU))
                    {
                        // Get_Heartbeat takes no port argument, so each candidate is set on the
                        // shared Common.MCU as a new 115200 baud, 8N1 port before it is probed.
                        Common.MCU.COMport = new SerialPort(com_ComPortName.Items[n].ToString(), 115200, Parity.None, 8, StopBits.One);
                        try
                        {
                            if (Common.Get_Heartbeat(5.0))
                            {
                                //把所有線號機的名稱取回
                                Common.Get_Read_MCU_Information(Common.MCU);
                                Common.Get_Read_Factory_Device_Information(Common.MCU);
                                // Only the first responding port becomes the active printer. Later
                                // ones are only added to the list.
                                if (TubePrinter_Exist_Active_buf.sCOMportName == null)
                                {
                                    TubePrinter_Exist_Active_buf.sCOMportName = com_ComPortName.Items[n].ToString();
                                    TubePrinter_Exist_Active_buf.sPrinterSN = Common.MCU.sPrinterSN;
                                }
                                // The list grows by one slot for each responding printer, so entry
                                // k matches combo item k.
                                Array.Resize(ref TubePrinter_Exist_List, TubePrinter_Exist_List.Length + 1);
                                TubePrinter_Exist_List[TubePrinter_Exist_List.Length - 1] = new TubePrinter_Exist();
                                TubePrinter_Exist_List[TubePrinter_Exist_List.Length - 1].sCOMportName = com_ComPortName.Items[n].ToString();
                                TubePrinter_Exist_List[TubePrinter_Exist_List.Length - 1].sPrinterSN = Common.MCU.sPrinterSN;

                                //把線號機別名取回
                                Control_UpdateCallBack_forCtrlItemAdd(cb_TubePrinter, sCheckandShowAlias(Common.MCU.sPrinterSN));
                            }
                        }
                        catch (InvalidOperationException)
                        {
                            // If the port is already open, this candidate is skipped and the scan
                            // moves on to the next port.
                            Console.WriteLine("端口已打开");
                        }
                        catch (Exception exp)
                        {
                            // Only these two HResult values produce an error box that names the
                            // port. Any other exception skips the port silently.
                            if (exp.HResult == -2147024891 ||
                                exp.HResult == -2146233083)
                            {
                                MessageBoxShowError("通訊埠:" + com_ComPortName.Items[n].ToString() + " P01");
                            }
                        }
                    } //if
                } //for
                TubePrinter_Exist_Active = TubePrinter_Exist_Active_buf;
                // The printer chooser is shown only when at least two printers answered.
                if (cb_TubePrinter.Items.Count >= 2)
                {
                    Control_UpdateCallBack_forCtrlVisible(cb_TubePrinter, "True");
                }
                else
                {
                    Control_UpdateCallBack_forCtrlVisible(cb_TubePrinter, "False");
                }

                // A null port name means that no port answered the heartbeat.
                if (TubePrinter_Exist_Active.sCOMportName != null)
                {
                    MCU_INIT_CONNECT(TubePrinter_Exist_Active, sEvent);
                }
                else
                {
                    MCU_INIT_OFFLINE();
                }
                // Whether printing is allowed is evaluated again after the online state has
                // changed.
                Control_UpdateCallBack_forCtrlEnable(b_btn_op[(int)p_OP.print], bPrintBtnEnable().ToString());

            } //if bCOMnameChanged
        }

        /// <summary>
        /// Clears every identity, firmware and interface field of Common.MCU, so later code sees no
        /// connected printer.
        /// </summary>
        private void MCU_INIT_OFFLINE()
        {
            Control_UpdateCallBack(l_Status_MCU, MyExtensions.Lang("lbl_TBPrinter") + ": " + MyExtensions.Lang("lbl_Offline"));
            Common.MCU.bMCUOnline = false;
            Common.MCU.bASKFWBMPUpdate = false;
            // With sComPortName empty, Read_Font_File_Information skips the printer and uses the
            // local cache or the defaults.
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
            Common.MCU.sPrinterName = null;
            Common.MCU.sPrinterName_db = null;
            Common.MCU.bIFType = 0;
            Common.MCU.bIFType_db = 0;


            // Marks every calibration entry as not read from the printer. Cali is a jagged array,
            // so the inner length can differ for each row.
            for (int j = 0; j < Common.MCU.Cali.Length; j++)
            {
                for (int i = 0; i < Common.MCU.Cali[j].Length; i++)
                {
                    Common.MCU.Cali[j][i].bMCURead = false;
                }
            }

            if (!Common.MCU.bMCUOnline)
            {
                Read_Font_File_Information();
            }
        }

        /// <summary>
        /// Connects to the chosen printer and reads its identity, calibration, motor speed and font
        /// data. bMCU_INIT_CONNECT_Running stays true until one of the two returns.
        /// </summary>
        private void MCU_INIT_CONNECT(TubePrinter_Exist TubePrinter, string sEvent)
        {
            bMCU_INIT_CONNECT_Running = true;

            //校正cb_TubePrinter畫面
            int nTubeSN_Index = 0;
            // Finds the printer's position in TubePrinter_Exist_List by port name. That position
            // is also its combo index, because both were filled in the same order.
            for (nTubeSN_Index = 0; nTubeSN_Index < TubePrinter_Exist_List.Length; nTubeSN_Index++)
            {
                if (TubePrinter_Exist_List[nTubeSN_Index].sCOMportName == TubePrinter.sCOMportName)
                {
                    break;
                }
            }

            // If the port is not found, a message is shown, but the connection still goes ahead
            // with the active printer.
            if (nTubeSN_Index == TubePrinter_Exist_List.Length)
            {
                MessageBox.Show("線號機連線錯誤!");
            }
            else
            {
                Control_UpdateCallBack_forCtrlSetSelectedIndex(cb_TubePrinter, nTubeSN_Index);
            }

            // The port is taken from TubePrinter_Exist_Active, not from the parameter. MCU_INIT
            // passes that same object.
            Common.MCU.sComPortName = TubePrinter_Exist_Active.sCOMportName;
            
            // Blocks until whoever holds the port closes it, because SerialPort does not allow
            // PortName to change while the port is open.
            while (Common.MCU.COMport.IsOpen) // 等待COM Port準備
            {
                Thread.Sleep(100);
            }

           
            // PortName is set again because COMport still holds the SerialPort for the last port
            // scanned in MCU_INIT, which need not be the active one.
            Common.MCU.COMport.PortName = Common.MCU.sComPortName;

            bool bCOMport_Pre_Open = Common.MCU.COMport.IsOpen;

            // bMCUBusy is left set when the SQL thread is started, and is cleared here when the
            // port cannot be opened or there is no database connection.
            Common.MCU.bMCUBusy = true;
           
            if (!bCOMport_Pre_Open)
            {
                // If the port cannot be opened, both busy flags are cleared before returning, so
                // nothing stays locked.
                if (!Common.RetryMCUCOMportOpen())   // 嘗試打開COMPort
                {
                    Common.MCU.bMCUBusy = false;
                    bMCU_INIT_CONNECT_Running = false;
                    return;
                }
            }

            // Identity is read first, because the status text and the alias below depend on
            // sPrinterSN and sMachine_Code.
            Common.Get_Read_MCU_Information(Common.MCU);
            Common.Get_Read_Factory_Device_Information(Common.MCU);


            if (Common.MCU.sPrinterSN.Length != 0)
            {
                Control_UpdateCallBack(l_Status_MCU, MyExtensions.Lang("lbl_TBPrinter") + ": " + sCheckandShowAlias(Common.MCU.sPrinterSN));
            }
            else
            {
                // Without a printer serial number, the status label shows the last 8 characters of
                // sMachine_Code (from character 16 on in its 24), or all of a shorter code.
                Control_UpdateCallBack(l_Status_MCU, MyExtensions.Lang("lbl_TBPrinter") + ": " + Common.MCU.sMachine_Code.Right(8));
            }
            // Calibration is read before bMCURead is cleared below. After that, every entry counts
            // as not read again.
            Common.Get_Read_Factory_Calibration(Common.MCU);
            Common.Get_Read_Motor_Speed(Common.MCU);
            Read_Font_File_Information(); //20210518

            for (int j = 0; j < Common.MCU.Cali.Length; j++)
            {
                for (int i = 0; i < Common.MCU.Cali[j].Length; i++)
                {
                    Common.MCU.Cali[j][i].bMCURead = false;
                }
            }

            // The port is closed only if this method opened it. A port that was already open is
            // left as it was found.
            if (!bCOMport_Pre_Open)
            {
                Common.MCU.COMport.Close();
            }

            Common.MCU.bMCUOnline = true;

            // Common.SQL_MCUID runs on its own thread when there is a database connection.
            // Otherwise the busy flag is released at once.
            if (Common.SQL.bConn_OK)
            {
                Thread thd_SQL_MCUID = new System.Threading.Thread(Common.SQL_MCUID);
                thd_SQL_MCUID.Start();
            }
            else
            {
                Common.MCU.bMCUBusy = false;
            }

            // A nonzero lPrinterID means that a printer was identified. The log line then records
            // its ID, serial numbers, the last two characters of sFWID and the firmware version.
            if (Common.MCU.lPrinterID != 0)
            {
                Common.MCU.bASKFWBMPUpdate = false;
                Log.WriteFtp(sEvent + ", MCU:" + Common.MCU.lPrinterID.ToString() + "(" + Common.MCU.sPrinterSN + ", " + Common.MCU.sMachine_Code + "), (0x" + Common.MCU.sFWID.Right(2) + ")FW:" + Common.MCU.sFirmwareVer);
            }
            else
            {
                Log.WriteFtp(sEvent + ", MCU: No Tube Printer");
            }

            bMCU_INIT_CONNECT_Running = false;
        }

        /// <summary>
        /// Builds the display name for a printer. If the stored sPrinterName begins with "1", the
        /// rest of it is used as an alias. Otherwise the serial number passed in is returned.
        /// </summary>
        private string sCheckandShowAlias(string sName)
        {
            string sNewName = "";
            // A missing or too-short name is replaced by "0" plus sName from index 5 onward, which
            // marks it as having no alias. This writes into Common.MCU.sPrinterName, so it
            // persists.
            if (Common.MCU.sPrinterName == null)
            {
                Common.MCU.sPrinterName = "0" + sName.Substring(5);
            }

            if (Common.MCU.sPrinterName.Length < 2)
            {
                Common.MCU.sPrinterName = "0" + sName.Substring(5);
            }

            // For example, "1Lab" returns "Lab" and puts the raw serial in the tooltip. "0…"
            // returns sName unchanged and puts the set-name hint in the tooltip.
            if (Common.MCU.sPrinterName.Substring(0, 1) == "1")
            {
                sNewName = sNewName + Common.MCU.sPrinterName.Substring(1);
                Control_UpdateCallBack_SetToolTip(l_Status_MCU, sName);
            }
            else
            {
                sNewName = sNewName + sName;
                Control_UpdateCallBack_SetToolTip(l_Status_MCU, MyExtensions.Lang("Tips_SetTPName"));
            }

            return sNewName;
        }

        /// <summary>
        /// Sets a tooltip from any thread. It re-invokes itself on the UI thread through
        /// SetTextCallback, and it ignores a null control or value.
        /// </summary>
        private void Control_UpdateCallBack_SetToolTip(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_SetToolTip);
                // Invoke is synchronous, so the calling worker waits until the UI thread has
                // applied the change.
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                toolTip1.SetToolTip(ctrl, obj.ToString());
            }
        }

        /// <summary>
        /// Sets a control's Text from any thread using the same self-invoking pattern, then
        /// repaints the form so the text shows during long scans.
        /// </summary>
        private void Control_UpdateCallBack(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                ctrl.Text = obj.ToString();
                this.Refresh();
            }
        }

        /// <summary>
        /// Enables or disables a control. obj must be text that Convert.ToBoolean accepts, such as
        /// "True" or "False".
        /// </summary>
        private void Control_UpdateCallBack_forCtrlEnable(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_forCtrlEnable);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                ctrl.Enabled = Convert.ToBoolean(obj.ToString());
                this.Refresh();
            }
        }

        /// <summary>
        /// Shows or hides a control. It takes the same "True"/"False" text as the enable helper.
        /// </summary>
        private void Control_UpdateCallBack_forCtrlVisible(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_forCtrlVisible);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                ctrl.Visible = Convert.ToBoolean(obj.ToString());
                this.Refresh();
            }
        }

        /// <summary>
        /// Clears a ComboBox's items on the UI thread. obj is not used, but it must be non-null.
        /// </summary>
        private void Control_UpdateCallBack_forCtrlItemClear(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_forCtrlItemClear);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                (ctrl as ComboBox).Items.Clear();
                this.Refresh();
            }
        }

        /// <summary>
        /// Appends obj's text to a ComboBox on the UI thread. Items keep the order of the calls.
        /// </summary>
        private void Control_UpdateCallBack_forCtrlItemAdd(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_forCtrlItemAdd);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                (ctrl as ComboBox).Items.Add(obj.ToString());
                this.Refresh();
            }
        }

        /// <summary>
        /// Selects a ComboBox item by index. obj is converted with Convert.ToInt32.
        /// </summary>
        private void Control_UpdateCallBack_forCtrlSetSelectedIndex(Control ctrl, object obj)
        {
            if (ctrl == null)
                return;
            if (obj == null)
                return;
            if (ctrl.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(Control_UpdateCallBack_forCtrlSetSelectedIndex);
                this.Invoke(d, new object[] { ctrl, obj });
            }
            else
            {
                (ctrl as ComboBox).SelectedIndex = Convert.ToInt32(obj);
                this.Refresh();
            }
        }

        #endregion

        #region Font
        /// <summary>
        /// Chooses the source of the font table. The printer's table is used when it differs by
        /// File_Name from the local cache and has no null fields, and it is then also saved to the
        /// cache. Otherwise the local cache is used, and if there is none, the defaults. It then
        /// derives the font heights, the code bitmap and the sub-font map.
        /// </summary>
        private void Read_Font_File_Information()
        {

            FontFileInfo FontFileInfo_fromFontFile = new FontFileInfo();
            bool bFontFile_exist = false;

            string sJsonStrLocalFile = null;
            string sJsonStrFromFontFile = null;

            //Get file from PC's Drive
            bFontFile_exist = bFont_File_Information_ReadLocalFile(ref FontFileInfo_fromFontFile, ref sJsonStrLocalFile);

            // An empty sComPortName means that no printer is connected, as set by
            // MCU_INIT_OFFLINE.
            if (Common.MCU.sComPortName != "")
            {
                //Get file from Tube Pinter
                Common.Get_Read_Font_File_Information(ref Font_File_Information);

                // The full type information is fetched only when the printer's file name differs
                // from the cached one. A matching name reuses the cached JSON.
                if (Font_File_Information.File_Name != FontFileInfo_fromFontFile.File_Name)
                {
                    Common.Get_Read_Font_Type_Information(ref Font_File_Information);

                    sJsonStrFromFontFile = JsonConvert.SerializeObject(Font_File_Information);
                    // Any "null" text in the serialized JSON, in any field, rejects the printer's
                    // data.
                    if (sJsonStrFromFontFile.IndexOf("null") == -1)
                    {
                        if (Font_File_Information.File_Name != null)
                        {
                            StreamWriter outputFile = new StreamWriter(frm_Main.Font_File_Information_FullFileName);
                            outputFile.WriteLine(sJsonStrFromFontFile);
                            outputFile.Close();
                        }
                    }
                    else
                    {
                        if (bFontFile_exist)
                        {
                            Font_File_Information = JsonConvert.DeserializeObject<FontFileInfo>(sJsonStrLocalFile);

                        }
                        else
                        {
                            Font_File_Information_SetDefault();
                        }
                    }
                }
                else
                {
                    if (bFontFile_exist)
                    {
                        Font_File_Information = JsonConvert.DeserializeObject<FontFileInfo>(sJsonStrLocalFile);
                    }
                    else
                    {
                        Font_File_Information_SetDefault();
                    }
                }

            }
            else
            {
                if (bFontFile_exist)
                {
                    Font_File_Information = JsonConvert.DeserializeObject<FontFileInfo>(sJsonStrLocalFile);
                }
                else
                {
                    Font_File_Information_SetDefault();
                }
            }

            // Heights are copied only for a named font file. The defaults have a null name, so the
            // heights from earlier calls are kept.
            if (Font_File_Information.File_Name != null)
            {
                for (int i = 0; i < Font_File_Information.Num_Fonts; i++)
                {
                    // Font number f is stored at index N_FONTS − f, so font 1 is at the last slot.
                    // Numbers outside 1..7 only raise an error box.
                    if (Font_File_Information.Pixel[i].Font_Number >= 1 && Font_File_Information.Pixel[i].Font_Number <= 7)
                    {
                        stFontHeight.iItemValue[N_FONTS - Font_File_Information.Pixel[i].Font_Number] = Font_File_Information.Pixel[i].Font_Height;
                        stFontHeight.iItemValue2[N_FONTS - Font_File_Information.Pixel[i].Font_Number] = Font_File_Information.Pixel[i].Font_Width;
                    }
                    else
                    {
                        MessageBoxShowError("Font_File_Information Error!");
                    }
                }
            }

            // The bitmap and the sub-font map are rebuilt on every path, because the font table
            // may have changed.
            GenbUniCode_Exist();

            GetSubFontSize();

        }

        /// <summary>
        /// Rebuilds a bitmap with one bit for each 16-bit code: 0x2000 bytes × 8 = 65536 bits.
        /// Every code in each inclusive Code_Pair range is set.
        /// </summary>
        public static void GenbUniCode_Exist()
        {
            for (int k = 0; k < 0x2000; k++)
            {
                bUniCode_Exist[k] = 0;
            }
            for (int j = 0; j < Font_File_Information.Code_Pair.Length; j++)
            {
                for (int i = Font_File_Information.Code_Pair[j].Code_Start; i <= Font_File_Information.Code_Pair[j].Code_End; i++)
                {
                    // For example, code 65 sets byte 65 / 8 = 8, using frm_Print.bit_mask entry 65
                    // % 8 = 1.
                    bUniCode_Exist[i / 8] |= frm_Print.bit_mask[i % 8];
                }
            }
        }

        /// <summary>
        /// Returns true only when the cache file exists, has no "null" text, has at most 7 fonts
        /// and has at least one code range. Read or parse errors are caught and give false.
        /// </summary>
        public static bool bFont_File_Information_ReadLocalFile(ref FontFileInfo FontFileInfo_fromLocalFile, ref string sJsonStrLocalFile)
        {
            bool bLoadOK = false;

            if (File.Exists(Font_File_Information_FullFileName))
            {
                StreamReader TxtFileRead = null;
                try
                {
                    TxtFileRead = new StreamReader(Font_File_Information_FullFileName);
                    // sJsonStrLocalFile is filled even when the content is rejected. Callers
                    // deserialize it only when the result is true.
                    sJsonStrLocalFile = TxtFileRead.ReadToEnd();
                    TxtFileRead.Close();

                    if (sJsonStrLocalFile.IndexOf("null") == -1)
                    {
                        FontFileInfo_fromLocalFile = JsonConvert.DeserializeObject<FontFileInfo>(sJsonStrLocalFile);

                        if (FontFileInfo_fromLocalFile.Num_Fonts > 7 || FontFileInfo_fromLocalFile.Code_Pair.Length == 0)
                        {
                            // A rejected file gets an empty File_Name, so the printer's table is
                            // fetched again on connect.
                            FontFileInfo_fromLocalFile.File_Name = "";
                            bLoadOK = false;
                        }
                        else
                        {
                            bLoadOK = true;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            return bLoadOK;
        }

        public static void Font_File_Information_SetLocalFile()
        {

        }

        /// <summary>
        /// Fallback table with no fonts, a null File_Name and nine fixed inclusive code ranges. It
        /// is used only to fill the code bitmap, because the null name skips the height loop.
        /// </summary>
        public static void Font_File_Information_SetDefault()
        {
            Font_File_Information.File_Name = null;
            Font_File_Information.sBuilt_Date = "";
            Font_File_Information.Num_Fonts = 0;
            Font_File_Information.Code_Pair = new Font_Code_Pair[9];
            Font_File_Information.Code_Pair[0] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[0].Code_Start = 0x20;
            Font_File_Information.Code_Pair[0].Code_End = 0x7e;
            Font_File_Information.Code_Pair[1] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[1].Code_Start = 0x391;
            Font_File_Information.Code_Pair[1].Code_End = 0x3a1;
            Font_File_Information.Code_Pair[2] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[2].Code_Start = 0x3a3;
            Font_File_Information.Code_Pair[2].Code_End = 0x3a9;
            Font_File_Information.Code_Pair[3] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[3].Code_Start = 0x3b1;
            Font_File_Information.Code_Pair[3].Code_End = 0x3c9;
            Font_File_Information.Code_Pair[4] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[4].Code_Start = 0x2460;
            Font_File_Information.Code_Pair[4].Code_End = 0x24ff;
            Font_File_Information.Code_Pair[5] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[5].Code_Start = 0x3200;
            Font_File_Information.Code_Pair[5].Code_End = 0x321e;
            Font_File_Information.Code_Pair[6] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[6].Code_Start = 0x3220;
            Font_File_Information.Code_Pair[6].Code_End = 0x32cf;
            Font_File_Information.Code_Pair[7] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[7].Code_Start = 0x4e00;
            Font_File_Information.Code_Pair[7].Code_End = 0x9fef;
            Font_File_Information.Code_Pair[8] = new Font_Code_Pair();
            Font_File_Information.Code_Pair[8].Code_Start = 0xe010;
            Font_File_Information.Code_Pair[8].Code_End = 0xe053;
        }

        /// <summary>
        /// For each font i from 2 to N_FONTS, picks the smaller-numbered font k whose height ratio
        /// height(k) / height(i) is closest to 4/6. Font 1 maps to itself.
        /// </summary>
        public static void GetSubFontSize()
        {
            iSubFont_Number[1] = 1;

            for (ushort i = 2; i <= N_FONTS; i++)
            {
                Double Variance = 99999;
                for (ushort k = 1; k < i; k++)
                {
                    // For example, if font 3 has height 24, font 1 has 12 and font 2 has 16, the
                    // ratios 0.5 and 0.667 differ from 4/6 by 0.167 and 0, so font 2 is chosen.
                    Double dVariance = Math.Abs((Convert.ToDouble(stFontHeight.iItemValue[N_FONTS - k]) / (stFontHeight.iItemValue[N_FONTS - i])) - (Convert.ToDouble(4) / 6));
                    // The strict less-than keeps the lowest k on ties. The starting value of 99999
                    // makes sure the first k is taken.
                    if (dVariance < Variance)
                    {
                        Variance = dVariance;
                        iSubFont_Number[i] = k;
                    }
                }
            }
        }

        /// <summary>
        /// Looks up one code in the bitmap built by GenbUniCode_Exist. It reports true only for
        /// codes inside a loaded range.
        /// </summary>
        public static bool bCode_Exist(UInt16 unicode)
        {

            if ((bUniCode_Exist[unicode / 8] & frm_Print.bit_mask[unicode % 8]) == 0)
                return false;
            else
                return true;

        }
        #endregion

        #region 字串

        /// <summary>
        /// Loads the two icon states for a material index. For example, Index 3 reads
        /// "Material30.png" and "Material31.png" from sImagePath.
        /// </summary>
        public static void Load_Material_icon(int Index)
        {
            bmp_Material_icon[0] = BitmapfromFileStream(sImagePath + "Material" + Index.ToString() + "0.png");
            bmp_Material_icon[1] = BitmapfromFileStream(sImagePath + "Material" + Index.ToString() + "1.png");
        }
        #endregion

        #region 列印
        /// <summary>
        /// Appends a segment at the end. With iPosi equal to the count, the refresh loop in the
        /// overload does not run.
        /// </summary>
        public static void p_Seg_Add()
        {
            p_Seg_Add(p_Seg.Count());
        }
        /// <summary>
        /// Always creates the new controls at the last slot. It then refreshes the image, multiple
        /// and sequence text of slots iPosi+1 to the end from stSeg, which must already hold the
        /// shifted data and have at least n+1 entries.
        /// </summary>
        public static void p_Seg_Add(int iPosi)
        {
            int n = p_Seg.Count();
            int iNewCount = n + 1;

            Array.Resize(ref p_Seg, iNewCount);

            p_Seg[n] = new p_Seg();
            p_Seg[n].Seg = new Panel();
            p_Seg[n].l_Num = new Label();
            p_Seg[n].l_Mul = new Label();
            p_Seg[n].l_Seq = new Label();
            p_Seg[n].p_Mul = new PictureBox();
            p_Seg[n].p_Bgd = new PictureBox();
            p_Seg[n].p_Bmp = new PictureBox();

            // The panel is added to flp_Edit, so the new segment appears last in the flow layout.
            flp_Edit.Controls.Add(p_Seg[n].Seg); //20210520

            p_Seg[n].Seg.Controls.Add(p_Seg[n].l_Num);
            p_Seg[n].Seg.Controls.Add(p_Seg[n].l_Mul);
            p_Seg[n].Seg.Controls.Add(p_Seg[n].l_Seq);
            p_Seg[n].Seg.Controls.Add(p_Seg[n].p_Mul);
            p_Seg[n].Seg.Controls.Add(p_Seg[n].p_Bgd);
            p_Seg[n].Seg.Controls.Add(p_Seg[n].p_Bmp);

            // Moving the bitmap box into the background box lets its transparent areas show the
            // material icon, because WinForms transparency paints the parent's background.
            p_Seg[n].p_Bmp.Parent = p_Seg[n].p_Bgd;



            p_Seg[n].l_Mul.Click += new EventHandler(p_Seg_mul_Click);
            p_Seg[n].p_Mul.Click += new EventHandler(p_Seg_mul_Click);
            p_Seg[n].p_Mul.SizeMode = PictureBoxSizeMode.StretchImage;
            p_Seg[n].p_Mul.BackColor = Color.Transparent;
            p_Seg[n].p_Mul.Image = BitmapfromFileStream(sImagePath + "011.PNG");

            p_Seg[n].p_Bgd.SizeMode = PictureBoxSizeMode.StretchImage;
            p_Seg[n].p_Bgd.BackColor = Color.Transparent;
            p_Seg[n].p_Bgd.Image = bmp_Material_icon[0];
            p_Seg[n].p_Bgd.Click += new EventHandler(Set_p_Seg_CurrentPtr);

            p_Seg[n].p_Bmp.SizeMode = PictureBoxSizeMode.Zoom;
            p_Seg[n].p_Bmp.Click += new EventHandler(Set_p_Seg_CurrentPtr);

            // Each clickable part is named with its segment index as text, so all parts of one
            // segment share the same name.
            p_Seg[n].p_Bgd.Name = n.ToString();
            p_Seg[n].p_Bmp.Name = n.ToString();

            p_Seg[n].l_Num.BackColor = Color.Transparent;
            p_Seg[n].l_Num.TextAlign = ContentAlignment.MiddleRight;
            // The visible number is one-based: slot 0 shows "1".
            p_Seg[n].l_Num.Text = (n + 1).ToString();

            p_Seg[n].l_Mul.Name = n.ToString();
            p_Seg[n].p_Mul.Name = n.ToString();
            p_Seg[n].l_Mul.BackColor = Color.Transparent;
            p_Seg[n].l_Mul.AutoSize = true;
            p_Seg[n].l_Mul.TextAlign = ContentAlignment.MiddleCenter;

            p_Seg[n].l_Seq.BackColor = Color.Transparent;
            p_Seg[n].l_Seq.AutoSize = true;

            
            p_Seg_Resize(n);

            // For example, with 3 segments and iPosi 1, the new count is 4 and slots 3 and 2 are
            // refreshed. Slots 0 and 1 are left unchanged.
            for (int j = iNewCount - 1; j > iPosi; j--)
            {
                p_Seg[j].p_Bmp.Image = stSeg[j].bmp;
                p_Seg[j].l_Mul.Text = stSeg[j].iMultiple.ToString();
                p_Seg[j].l_Seq.Text = sGenSeqString(j);
                p_Seg_ReLength(j);
            }


        }
        #endregion
    }
}
