/*
 * Updates the desktop program itself, pushes firmware and second-part (BMP) images to the
 * connected printer, and saves or loads print-layout files as JSON. Program_Download_Self_Update
 * moves the running executable and its library DLLs aside, unpacks the downloaded zip over the
 * working folder, then starts the new executable through cmd after a one-second wait and closes
 * this form. FirmWare_Update_RUN compares the device's versions with the database versions and,
 * after a Yes/No prompt, calls the BMP and/or FW detail methods. Each detail method downloads its
 * image, checks its MD5 against the database, fills stAutoUpdateFirmware and starts the transfer
 * through b_btn_menu_Click(1). FileWriteJson copies stSet and stSeg into an FI_Set with short
 * keys, and FileReadJson reverses this, rebuilding the segment panels, normalising values and
 * drawing each segment's bitmap.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using ExtensionMethods;
using static BriroNix.frm_Progress;

namespace BriroNix
{
    //------------ 底下這個 FirmWare_Update_RUN 屬此档案========
    //======================================================
    //======================================================
    public partial class frm_Main : Form
    {
        #region 自動尋找更新韌體
        //----------------------================
        // 1.         啟動程式會自動呼叫 自動尋找更新韌體
        void Program_Download_Self_Update()
        {
            // The update goes ahead only when this download check returns true; otherwise an error
            // is shown and logged, and nothing on disk is touched.
            if (Common.SQL_CheckPROGNewVer_Download() == true)
            {
                // 先建 後續 .ZIP解縮變更rename的目錄
                if (!Directory.Exists(Common.CheckPROGNewVer.sPathProgBak))
                {
                    // The backup folder holds the renamed executable and DLLs, so it must exist
                    // before any MoveFileEx call below.
                    Directory.CreateDirectory(Common.CheckPROGNewVer.sPathProgBak);
                }

                string sNewName;
                string sZipPath;

                // Moving the running executable into the backup folder as "a" frees its original
                // path, so the zip can later write the new executable there; REPLACE_EXISTING
                // overwrites the backup from an earlier update.
                string sEXE_FullPathName = Application.ExecutablePath;
                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "a";
                MoveFileEx(sEXE_FullPathName, sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);

                // This is the bin folder under the working folder, where the five library DLLs
                // live; each one is moved aside under a one-letter name so its path is free before
                // extraction.
                sZipPath = Common.CheckPROGNewVer.sPathBase + "\\" + Common.CheckPROGNewVer.sShortPathWorking + "\\" + "bin" + "\\";
                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "c";
                MoveFileEx(sZipPath + "MySql.Data.DLL", sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);  // 後續解縮後 再刪除

                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "d";
                MoveFileEx(sZipPath + "Newtonsoft.Json.dll", sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);  // 後續解縮後 再刪除

                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "e";
                MoveFileEx(sZipPath + "Renci.SshNet.dll", sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);  // 後續解縮後 再刪除

                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "f";
                MoveFileEx(sZipPath + "zxing.dll", sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);  // 後續解縮後 再刪除

                sNewName = Common.CheckPROGNewVer.sPathProgBak + "\\" + "g";
                MoveFileEx(sZipPath + "zxing.presentation.dll", sNewName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING);  // 後續解縮後 再刪除

                //------------------------------------
                sZipPath = Common.CheckPROGNewVer.sPathBase + "\\" + Common.CheckPROGNewVer.sShortPathWorking;
                if (Directory.Exists(sZipPath))
                {
                    try
                    {
                        // The recursive delete clears the old working folder; a failure (for
                        // example a file still in use) is ignored, and the files it leaves are
                        // overwritten during extraction.
                        Directory.Delete(sZipPath, true);
                    }
                    catch
                    {
                        //
                    }
                }
                
                // The downloaded zip must be on disk; if it is missing, the old files have already
                // been moved away but no new program is unpacked.
                if (File.Exists(Common.CheckPROGNewVer.sLocalFullName))
                {
                    sZipPath = Common.CheckPROGNewVer.sPathBase;
                    // For a bare drive such as "C:", a backslash is added so Path.Combine yields
                    // "C:\entry" at the drive root and not the drive-relative "C:entry".
                    if (sZipPath.Right(1) == ":")
                    {
                        sZipPath = sZipPath + "\\";
                    }
                    
                    // Files the delete above could not remove are overwritten, so the new program
                    // is still unpacked whole; entries are kept inside sZipPath.
                    using (ZipArchive zip = ZipFile.OpenRead(Common.CheckPROGNewVer.sLocalFullName))
                        foreach (ZipArchiveEntry entry in zip.Entries)
                        {
                            // Each entry path is resolved to a full path; one that resolves
                            // outside sZipPath stops the whole extraction with an IOException that
                            // is not caught here.
                            string sEntryPath = Path.GetFullPath(Path.Combine(sZipPath, entry.FullName));
                            if (!sEntryPath.StartsWith(Path.GetFullPath(sZipPath)))
                                throw new IOException(entry.FullName);
                            Directory.CreateDirectory(Path.GetDirectoryName(sEntryPath));
                            // Entries with an empty Name are folder entries, so only their
                            // directory is created; file entries are written with overwrite set to
                            // true.
                            if (entry.Name != "")
                                entry.ExtractToFile(sEntryPath, true);
                        }
                    // The downloaded zip is deleted unless the PCID group flag is set, in which
                    // case it is kept.
                    if (!Common.PCID.bZenvorixGroup)
                    {
                        File.Delete(Common.CheckPROGNewVer.sLocalFullName);
                    }

                    // The text records the version step for a later write-back, for example "Prog.
                    // Update: ID=P1-1.0 => 1.1".
                    Common.MCU.sFWBMPUpdateMsgWriteBack = "Prog. Update: ID=" +
                        Common.CheckPROGNewVer.sPROGID + "-" + Common.CheckPROGNewVer.sVerLocal + " => " +
                        Common.CheckPROGNewVer.sVerDB;

                    Process myProcess = new Process();
                    // cmd runs choice, which waits one second and defaults to Y, and then starts
                    // the new executable; the quotes keep a path with spaces intact, and the wait
                    // gives this process time to exit first.
                    myProcess.StartInfo = new ProcessStartInfo("cmd.exe", @"/C choice /C Y /N /D Y /T 1 & " + "\"" + Common.CheckPROGNewVer.sFullPathEXE + "\"");

                    myProcess.StartInfo.WorkingDirectory = Common.CheckPROGNewVer.sPathBase + "\\" + Common.CheckPROGNewVer.sShortPathWorking;
                    myProcess.StartInfo.CreateNoWindow = true;
                    myProcess.StartInfo.UseShellExecute = false;
                    myProcess.Start();

                    // Closing the main form ends this instance so that the newly started
                    // executable takes over.
                    this.Close();
                }
                else
                {
                    MessageBoxShowError("自動下載更新程式未成功!");
                    Common.SQL_MSGLOG("自動下載更新程式未成功!");
                }
            }
            else
            {
                MessageBoxShowError("新版程式下載錯誤！");
                Common.SQL_MSGLOG("新版程式下載錯誤！");
            }
        }


        //----------------------================
        // 1.         啟動程式會自動呼叫比對版號
        void FirmWare_Update_RUN()
        {
            //----------------------------------------------
            Common.MCU.sFWFileName = "Zenvorix-" + Common.MCU.sFWID + "-FW" + Common.MCU.FWDB_sFirmwareVer + ".bin";
            // Downloaded images are kept in a folder per printer serial number under the
            // application data path, and each file name carries the database version.
            Common.MCU.sFWFileFullName = sAppDataPath + "\\" + Common.MCU.sPrinterSN + "\\" + Common.MCU.sFWFileName;
            
            Common.MCU.sBMPFileName = "Zenvorix-" + Common.MCU.sFWID + "-BM" + Common.MCU.BMPDB_sFirmwareVer + ".bin";
            Common.MCU.sBMPFileFullName = sAppDataPath + "\\" + Common.MCU.sPrinterSN + "\\" + Common.MCU.sBMPFileName;
            //----------------------------------------------
            if (File.Exists(Common.MCU.sFWFileFullName))
            {
                // Old copies are removed first, so a file left from an earlier run cannot stand in
                // for this download.
                File.Delete(Common.MCU.sFWFileFullName);
            }
            if (File.Exists(Common.MCU.sBMPFileFullName))
            {
                File.Delete(Common.MCU.sBMPFileFullName);
            }
            //------------------------------------------------------
            string sMCU_FW_Hex = Common.MCU.sFirmwareVer.Replace(".", "");
            // Removing the dots gives a four-digit string, such as "00.23" to "0023"; the string
            // comparison orders versions correctly only while both sides have the same number of
            // zero-padded digits, so "0022" counts as old and "0023" does not.
            bool b_FWVerOld = (string.Compare(sMCU_FW_Hex, "0023") < 0); // publish_date:2018-11-16, version 23, 是分段位置在韌體段可透過上位機正確紀錄為分界
            
            // The database version is held without a dot (it is shown as two digits, a dot and the
            // rest), so "0025" against the device's "0023" compares greater and an update is
            // offered.
            bool bUPDA_FW = (string.Compare(Common.MCU.FWDB_sFirmwareVer, sMCU_FW_Hex) > 0);
            bool bUPDA_BMP = (string.Compare(Common.MCU.BMPDB_sFirmwareVer, Common.MCU.sBMP_Version) > 0);

            string sMsg;
            if (bUPDA_FW || bUPDA_BMP)
            {
                // Firmware older than "0023" takes the last branch, which offers only the FW part
                // even when the BMP part is also newer, and its message tells the user the update
                // comes in two parts.
                if(!b_FWVerOld)
                {
                    if (bUPDA_BMP)
                    {
                        // When both parts are newer, a single prompt lists both version steps.
                        if (bUPDA_FW)
                        {
                            sMsg = MyExtensions.Lang("FW_Update_12") + Environment.NewLine + Environment.NewLine + MyExtensions.Lang("FW_Update_Q") + System.Environment.NewLine +
                                "(Part #1: V" + Common.MCU.sFirmwareVer + " => V" + Common.MCU.FWDB_sFirmwareVer.Substring(0, 2) + "." + Common.MCU.FWDB_sFirmwareVer.Substring(2) + ")" + System.Environment.NewLine +
                                "(Part #2: V" + Common.MCU.sBMP_Version.Substring(0, 2) + "." + Common.MCU.sBMP_Version.Substring(2) + " => V" + Common.MCU.BMPDB_sFirmwareVer.Substring(0, 2) + "." + Common.MCU.BMPDB_sFirmwareVer.Substring(2) + ")";
                            
                            // The main form is brought to the front so the question is not hidden
                            // behind other windows; Button2 makes No the default answer.
                            Application.OpenForms[this.Name].Activate();
                            if (MessageBox.Show(sMsg, "NewVer:" + Common.MCU.sPrinterSN, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                                // The BMP part goes first with false, so no MCU reset is requested
                                // after it, because the FW part follows at once.
                                FirmWare_Update_RUN_Detail_BMP(false);
                                FirmWare_Update_RUN_Detail_FW();
                            }
                        }
                        else
                        {
                            sMsg = MyExtensions.Lang("FW_Update_06") + Environment.NewLine + Environment.NewLine + MyExtensions.Lang("FW_Update_Q") + System.Environment.NewLine +
                                "(Part #2: V" + Common.MCU.sBMP_Version.Substring(0, 2) + "." + Common.MCU.sBMP_Version.Substring(2) + " => V" + Common.MCU.BMPDB_sFirmwareVer.Substring(0, 2) + "." + Common.MCU.BMPDB_sFirmwareVer.Substring(2) + ")";
                            Application.OpenForms[this.Name].Activate();
                            if (MessageBox.Show(sMsg, "NewVer:" + Common.MCU.sPrinterSN, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                            {
                                // With only the BMP part to update, true asks for an MCU reset
                                // once it is written.
                                FirmWare_Update_RUN_Detail_BMP(true);
                            }
                        }
                    }
                    else
                    {
                        // Only the firmware part is newer here; the BMP download is skipped.
                        sMsg = MyExtensions.Lang("FW_Update_06") + Environment.NewLine + Environment.NewLine + MyExtensions.Lang("FW_Update_Q") + "(V" + Common.MCU.sFirmwareVer + " => V" + Common.MCU.FWDB_sFirmwareVer.Substring(0, 2) + "." + Common.MCU.FWDB_sFirmwareVer.Substring(2) + ")";
                        Application.OpenForms[this.Name].Activate();
                        if (MessageBox.Show(sMsg, "NewVer:" + Common.MCU.sPrinterSN, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                        {
                            FirmWare_Update_RUN_Detail_FW();
                        }
                    }
                }
                else
                {
                    sMsg = MyExtensions.Lang("FW_Update_12") + Environment.NewLine + Environment.NewLine +
                        "過程分兩部份，第一部份更新完，線號機重新啟動後再更新第二部份" + Environment.NewLine + Environment.NewLine +
                        MyExtensions.Lang("FW_Update_Q") + "(V" + Common.MCU.sFirmwareVer + " => V" + Common.MCU.FWDB_sFirmwareVer.Substring(0, 2) + "." + Common.MCU.FWDB_sFirmwareVer.Substring(2) + ")";
                    Application.OpenForms[this.Name].Activate();
                    if (MessageBox.Show(sMsg, "NewVer:" + Common.MCU.sPrinterSN, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
                    {
                        // On old firmware only part one is sent; part two is left for a later run
                        // once the device restarts and reports its new version.
                        FirmWare_Update_RUN_Detail_FW();
                    }
                }
            }
        }

        /// <summary>
        /// Downloads the firmware part, checks it and starts the transfer; download or extraction
        /// exceptions are not caught here and pass to the caller.
        /// </summary>
        void FirmWare_Update_RUN_Detail_FW()
        {
            //==================================================
            // 因為是 HTTPS, 底下必需要加上這一段:
            // 否則會讀取錯誤, 因為: The send connection was terminated abnormally whlie reading response header (-2146232800)
            // Installation Windows HTTP Services Certificate Update or choose public NTP server address
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                ((sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; });

            //---------底是 C#.NET 要求的安全性加密設定
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;

            //---------------------------------------------
            String sPrinterDir = sAppDataPath + "\\" + Common.MCU.sPrinterSN;

            if (!Directory.Exists(sPrinterDir))
            {
                Directory.CreateDirectory(sPrinterDir);
            }
            //--------------------------------------------

            WebClient wc = new WebClient();
            string sFTPMd5;

            //---------------------------------------------
            if (Common.MCU.FWDB_sURL.Right(3).ToUpper() == "ZIP")
            {
                string sZipFullName = Common.MCU.sFWFileFullName.Substring(0, Common.MCU.sFWFileFullName.Length - 3) + "zip";

                if (File.Exists(Common.MCU.sFWFileFullName))
                {
                    // ZipFile.ExtractToDirectory throws if a file it would write already exists,
                    // so both the bin and the zip are removed before the download.
                    File.Delete(Common.MCU.sFWFileFullName);
                }
                if (File.Exists(sZipFullName))
                {
                    File.Delete(sZipFullName);
                }

                wc.DownloadFile(Common.MCU.FWDB_sURL, sZipFullName);
                string sZipPath = sAppDataPath + "\\" + Common.MCU.sPrinterSN;

                // For a zip the MD5 is taken over the zip, not the extracted image; the database
                // value must match CalculateFileMD5's text exactly, including case.
                sFTPMd5 = CalculateFileMD5(sZipFullName);
                if (string.Compare(Common.MCU.FWDB_sMDB5, sFTPMd5) == 0)
                {
                    // The zip is expected to contain a file named sFWFileName, because that name
                    // is what the transfer is given below.
                    ZipFile.ExtractToDirectory(sZipFullName, sZipPath);
                }
                if (File.Exists(sZipFullName))
                {
                    File.Delete(sZipFullName);
                }
            }
            else
            {
                // A plain image is downloaded straight to its final name, and its own MD5 is
                // checked.
                wc.DownloadFile(Common.MCU.FWDB_sURL, Common.MCU.sFWFileFullName);
                sFTPMd5 = CalculateFileMD5(Common.MCU.sFWFileFullName);
            }
            //---------------------------------------------

            stAutoUpdateFirmware.bActive = false;
            // bActive is cleared first, so a failed check never leaves an earlier request active;
            // only on a match are the path and file name filled in before b_btn_menu_Click(1)
            // reads them.
            if (string.Compare(Common.MCU.FWDB_sMDB5, sFTPMd5) == 0)
            {
                stAutoUpdateFirmware.bActive = true;
                stAutoUpdateFirmware.sPath = sAppDataPath + "\\" + Common.MCU.sPrinterSN;
                stAutoUpdateFirmware.sFileName = Common.MCU.sFWFileName;
                b_btn_menu_Click(1);
            }
            else
            {
                // On a mismatch the file is not sent; the message goes to the FTP log, the
                // database log and the user.
                string strMessage = "韌體下載(Part #1)檢核錯誤，不予更新";
                Log.WriteFtp(strMessage);
                Common.SQL_MSGLOG(strMessage);

                MessageBoxShowError(strMessage);
            }
        }
        /// <summary>
        /// Works like the FW method for the BMP part, but catches every exception and also stores
        /// whether the MCU should reset after this part.
        /// </summary>
        void FirmWare_Update_RUN_Detail_BMP(bool bMCUReset)
        {
            //==================================================
            // 因為是 HTTPS, 底下必需要加上這一段:
            // 否則會讀取錯誤, 因為: The send connection was terminated abnormally whlie reading response header (-2146232800)
            // Installation Windows HTTP Services Certificate Update or choose public NTP server address
            ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback)
                ((sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; });

            //---------底是 C#.NET 要求的安全性加密設定
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls12;

            //---------------------------------------------
            WebClient wc = new WebClient();
            string sFTPMd5;

            //---------------------------------------------
            String sPrinterDir = sAppDataPath + "\\" + Common.MCU.sPrinterSN;
            if (!Directory.Exists(sPrinterDir))
            {
                Directory.CreateDirectory(sPrinterDir);
            }

            try
            {
                //---------------------------------------------
                if (Common.MCU.BMPDB_sURL.Right(3).ToUpper() == "ZIP")
                {
                    // The zip name swaps the last three characters of the .bin name, as in the FW
                    // method.
                    string sZipFullName = Common.MCU.sBMPFileFullName.Substring(0, Common.MCU.sBMPFileFullName.Length - 3) + "zip";

                    if (File.Exists(Common.MCU.sBMPFileFullName))
                    {
                        File.Delete(Common.MCU.sBMPFileFullName);
                    }
                    if (File.Exists(sZipFullName))
                    {
                        // Existing files are removed first, since extraction fails when the target
                        // file already exists.
                        File.Delete(sZipFullName);
                    }

                    wc.DownloadFile(Common.MCU.BMPDB_sURL, sZipFullName);
                    String sZipPath = sAppDataPath + "\\" + Common.MCU.sPrinterSN;

                    sFTPMd5 = CalculateFileMD5(sZipFullName);
                    // Only a zip whose MD5 matches the database value is unpacked; the zip is
                    // deleted afterwards either way.
                    if (string.Compare(Common.MCU.BMPDB_sMDB5, sFTPMd5) == 0)
                    {
                        ZipFile.ExtractToDirectory(sZipFullName, sZipPath);
                    }
                    if (File.Exists(sZipFullName))
                    {
                        File.Delete(sZipFullName);
                    }
                }
                else
                {
                    wc.DownloadFile(Common.MCU.BMPDB_sURL, Common.MCU.sBMPFileFullName);
                    sFTPMd5 = CalculateFileMD5(Common.MCU.sBMPFileFullName);
                }
                //---------------------------------------------

                stAutoUpdateFirmware.bActive = false;
                // The same MD5 decides whether the transfer starts; for a zip this is the zip's
                // hash.
                if (string.Compare(Common.MCU.BMPDB_sMDB5, sFTPMd5) == 0)
                {
                    stAutoUpdateFirmware.bActive = true;
                    stAutoUpdateFirmware.sPath = sAppDataPath + "\\" + Common.MCU.sPrinterSN;
                    stAutoUpdateFirmware.sFileName = Common.MCU.sBMPFileName;
                    // The reset flag has to be set before b_btn_menu_Click(1) starts the transfer.
                    stAutoUpdateFirmware.bAfterBMPUPDA_ResetMCU = bMCUReset;
                    b_btn_menu_Click(1);
                }
                else
                {
                    string strMessage = "韌體下載(Part #2)檢核錯誤，不予更新";
                    Log.WriteFtp(strMessage);
                    Common.SQL_MSGLOG(strMessage);

                    MessageBoxShowError(strMessage);
                }
            }
            catch(Exception ex)
            {
                // The user sees a fixed message, while the logs also get the exception text after
                // a colon.
                string strMessage = "下載韌體(Part #2)發生錯誤，無法更新";
                MessageBoxShowError("下載韌體(Part #2)發生錯誤，無法更新");                
                strMessage += ":" + ex.Message;
                Log.WriteFtp(strMessage);
                Common.SQL_MSGLOG(strMessage);
            }
        }
        #endregion 自動尋找更新韌體 ==========

        #region 印表檔, 讀寫功能
        /// <summary>
        /// Builds an FI_Set from the static stSet and the first n_Segment entries of stSeg and
        /// writes it as indented UTF-8 JSON; stSeg must hold at least n_Segment entries.
        /// </summary>
        public static void FileWriteJson(string sFileName, int n_Segment, bool bShowErrMsg)
        {
            FileStream fs = null;

            FI_Set SaveFile = new FI_Set();
            SaveFile.MT = frm_Main.stSet.iPrintType;
            SaveFile.MS = frm_Main.stSet.MS;
            SaveFile.ED = frm_Main.stSet.iHCutMethod;
            SaveFile.DM = frm_Main.stSet.iDuplMethod;
            SaveFile.CS69 = frm_Main.stSet.i69Mode;
            SaveFile.AL = frm_Main.stSet.iAlign;
            SaveFile.SLMIN = frm_Main.stSet.iSegLength_Min;

            // The pointer is clamped to the last saved segment, so with n_Segment 3 and
            // iCurrentSegPtr 5 the file stores 2; an n_Segment of 0 would give -1, and
            // Convert.ToUInt16 throws outside the try.
            SaveFile.PTR = Convert.ToUInt16(frm_Main.iCurrentSegPtr >= n_Segment ? n_Segment - 1 : frm_Main.iCurrentSegPtr);
            SaveFile.NSG = Convert.ToUInt16(n_Segment);
            SaveFile.SG = new FI_Segment[n_Segment];

            //-------------------------------------
            for (int i = 0; i < n_Segment; i++)
            {
                SaveFile.SG[i] = new FI_Segment();
                //-------------------------------
                SaveFile.SG[i].TX = frm_Main.stSeg[i].sText;
                SaveFile.SG[i].TA = frm_Main.stSeg[i].sTextAttrib;
                SaveFile.SG[i].MU = frm_Main.stSeg[i].iMultiple;
                SaveFile.SG[i].SL = frm_Main.stSeg[i].iSegLength;
                SaveFile.SG[i].CN = frm_Main.stSeg[i].iContType;
                SaveFile.SG[i].CA = frm_Main.stSeg[i].sContStart;
                SaveFile.SG[i].CZ = frm_Main.stSeg[i].sContStop;
                SaveFile.SG[i].CSTP = frm_Main.stSeg[i].iContStep;

                SaveFile.SG[i].BFT = frm_Main.stSeg[i].iBorder;
                SaveFile.SG[i].LS = frm_Main.stSeg[i].iCharVSpace;
                SaveFile.SG[i].CSLO = frm_Main.stSeg[i].iCharHV;
                // The line count comes from the text, not from Line.Length, so each segment's Line
                // array must have at least that many entries.
                Int32 nLine = iCalc_nLine(frm_Main.stSeg[i].sText);
                SaveFile.SG[i].L = new FI_SegmentLine[nLine];

                SaveFile.SG[i].INV = frm_Main.stSeg[i].iInverse;
                for (Int32 j = 0; j < nLine; j++)
                {
                    SaveFile.SG[i].L[j] = new FI_SegmentLine();
                    SaveFile.SG[i].L[j].CSFT = frm_Main.stSeg[i].Line[j].iFontName;
                    SaveFile.SG[i].L[j].CSFS = frm_Main.stSeg[i].Line[j].CSFS;
                    SaveFile.SG[i].L[j].CSCW = frm_Main.stSeg[i].Line[j].iFontWidth;
                    SaveFile.SG[i].L[j].CSLS = frm_Main.stSeg[i].Line[j].iCharHSpace;
                    SaveFile.SG[i].L[j].FNSTR = frm_Main.stSeg[i].Line[j].sFontName;
                    SaveFile.SG[i].L[j].BOLD = frm_Main.stSeg[i].Line[j].iBold;
                    SaveFile.SG[i].L[j].ITALIC = frm_Main.stSeg[i].Line[j].iItalic;
                }
            }
            //--------------------------------------------------
            try
            {
                // FileMode.Create truncates an existing file; a failure here is shown only when
                // bShowErrMsg is true and is otherwise ignored.
                fs = new FileStream(sFileName, FileMode.Create, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.UTF8);

                // The JSON keys are FI_Set's short property names, which FileReadJson reads back.
                string json = JsonConvert.SerializeObject(SaveFile, Formatting.Indented);

                sw.WriteLine(json);
                sw.Close();

                fs.Close();
            }
            catch(Exception e)
            {
                if (bShowErrMsg)
                {
                    MessageBox.Show(e.Message);
                }
            }
        }

        /// <summary>
        /// Loads a layout file into stSet, stSeg and the segment panels; it returns false when any
        /// exception occurs while reading or applying the file.
        /// </summary>
        private bool FileReadJson(string sFilename)
        {
            StreamReader sr = null;
            int nLossFont = 0;
            bool b_FileExisted = true;

            if (stSeg.Length != 0)
            {
                // The current segments are cleared before loading, so nothing from the old layout
                // stays behind.
                delete_All_Segment();
            }

            frm_Progress Progress = new frm_Progress();

            frm_Main_Size = base.Size;
            frm_Main_Location = base.Location;

            // The progress form is shown and the print progress bar and stop button are hidden
            // during the load; its label is updated per segment below.
            Progress.Show();
            progressBar1.Visible = false;
            b_ForceStopPrinting.Visible = false;

            try
            {
                sr = new StreamReader(sFilename);
                String input = sr.ReadToEnd();
                sr.Close();

                FI_Set LoadFile = JsonConvert.DeserializeObject<FI_Set>(input);
                //---------------------------------
                stSet.iPrintType = LoadFile.MT;    //  標籤類型
                Load_Material_icon(stSet.iPrintType);
                p_Seg[0].p_Bgd.Image = bmp_Material_icon[0];

                stSet.MS = LoadFile.MS;
                // The print height comes from the table for the loaded label type, indexed by MS.
                stSet.iPrintHeight = stPrintSize[stSet.iPrintType].iItemValue[stSet.MS];  //  印 字高

                stSet.iHCutMethod = LoadFile.ED;
                stSet.iDuplMethod = LoadFile.DM;
                stSet.i69Mode = LoadFile.CS69;  // 印字方向
                stSet.iAlign = LoadFile.AL;     // 靠邊

                // The minimum segment length is raised to at least 50, so a stored 30 loads as 50.
                stSet.iSegLength_Min = Convert.ToUInt16(LoadFile.SLMIN < 50 ? 50 : LoadFile.SLMIN);
                //----------------目前段落------------
                iCurrentSegPtr = LoadFile.PTR;

                int nArraySegs = LoadFile.SG.Length;
                // A mismatch between NSG and the array length only warns; the array length is what
                // is used from here on.
                if (LoadFile.NSG != nArraySegs)
                {
                    MessageBoxShowError("段落數資料不一致，資料可能有毁損");
                }

                Array.Resize(ref stSeg, nArraySegs);

                //----------------段落內容設定------------
                this.SuspendLayout();
                flp_Edit.SuspendLayout();
                // Panels are added until there is one per loaded segment; surplus panels are not
                // removed here, and layout is suspended while adding.
                while (p_Seg.Length < nArraySegs)
                {
                    p_Seg_Add();
                }
                flp_Edit.ResumeLayout(false);
                this.ResumeLayout(false);

                // PTR from the file indexes p_Seg directly to mark the current segment.
                p_Seg[iCurrentSegPtr].p_Bgd.Image = bmp_Material_icon[1];
                //--------------------------------
                int nErrSeg = 0;
                for (int i = 0; i < nArraySegs; i++)
                {
                    // A null segment is skipped and counted, and n shifts later segments down, so
                    // if SG[1] is null then SG[2] loads into slot 1.
                    if (LoadFile.SG[i] == null)
                    {
                        nErrSeg++;
                        continue;
                    }

                    int n = i - nErrSeg;
                    //------------
                    string sPrint = LoadFile.SG[i].TX.Replace("\n", " ");
                    // The progress text shows at most 20 characters of the segment, with line
                    // breaks turned into spaces and "..." added when cut.
                    sPrint = sPrint.Length > 20 ? sPrint.Substring(0, 20) + "..." : sPrint;
                    frm_Progress.l_Progress.Text = "資料載入中: " + (i + 1).ToString() + "/" + nArraySegs.ToString() + " " + sPrint;
                    frm_Progress.l_Progress.Refresh();
                    //------------
                    p_Seg[n].l_Mul.Text = LoadFile.SG[i].MU.ToString();
                    stSeg[n].sText = LoadFile.SG[i].TX;

                    stSeg[n].sTextAttrib = LoadFile.SG[i].TA;
                    stSeg[n].iMultiple = LoadFile.SG[i].MU;

                    stSeg[n].iSegLength = LoadFile.SG[i].SL;    // 長度
                    stSeg[n].iContType = LoadFile.SG[i].CN;
                    stSeg[n].sContStart = LoadFile.SG[i].CA;
                    stSeg[n].sContStop = LoadFile.SG[i].CZ;
                    stSeg[n].iContStep = LoadFile.SG[i].CSTP;

                    // A counter setting is kept only when the attributes contain "N"; otherwise
                    // the type is reset to 0 and the start and stop values are cleared.
                    if (stSeg[n].iContType != 0 && stSeg[n].sTextAttrib.IndexOf("N") == -1)
                    {
                        stSeg[n].iContType = 0;
                        stSeg[n].sContStart = "";
                        stSeg[n].sContStop = "";
                    }
                    p_Seg[n].l_Seq.Text = sGenSeqString(n);

                    stSeg[n].iBorder = LoadFile.SG[i].BFT;

                    stSeg[n].iCharVSpace = LoadFile.SG[i].LS;   //  行距
                    stSeg[n].iCharHV = LoadFile.SG[i].CSLO;     // 字距改間距模式

                    if (stSeg[n].sTextAttrib.IndexOf("N") != -1)
                    {
                        // Counter segments have their maximum digit count recomputed from the
                        // start and stop values.
                        iCalc_Cont_MUL_MAXDigit(ref stSeg[n]);   // 依起訖碼重新統一計算最大位數
                    }

                    UInt16 nLine = iCalc_nLine(stSeg[n].sText);
                    stSeg[n].iCalc_nLine = nLine;
                    stSeg[n].Line = new struct_SegLine[nLine];
                    //------------------装入Line特性------------------
                    stSeg[n].iInverse = LoadFile.SG[i].INV; // 反白列印

                    for (int j = 0; j < nLine; j++)
                    {
                        if (LoadFile.SG[i].L[0].CSFS == 0 && LoadFile.SG[i].L[j].CSFS != 0)
                        {
                            LoadFile.SG[i].L[j].CSFS = 0;
                        }
                        if (LoadFile.SG[i].L[0].CSFS != 0 && LoadFile.SG[i].L[j].CSFS == 0)
                        {
                            LoadFile.SG[i].L[j].CSFS = 1;
                        }
                        // A stored font code of 8 is loaded as 16.
                        if (LoadFile.SG[i].L[j].CSFT == 8)
                        {
                            LoadFile.SG[i].L[j].CSFT = 16;
                        }
                        stSeg[n].Line[j].iFontName = LoadFile.SG[i].L[j].CSFT;
                        stSeg[n].Line[j].CSFS = LoadFile.SG[i].L[j].CSFS;
                        // The font height index counts down from N_FONTS, so CSFS 0 uses entry
                        // N_FONTS and CSFS 1 uses entry N_FONTS - 1.
                        stSeg[n].Line[j].iFontHeight = stFontHeight.iItemValue[N_FONTS - LoadFile.SG[i].L[j].CSFS];
                        stSeg[n].Line[j].iFontWidth = LoadFile.SG[i].L[j].CSCW;
                        stSeg[n].Line[j].iCharHSpace = LoadFile.SG[i].L[j].CSLS;

                        // 這是萬一檔案存的是其它電腦的合法點陣的線號機字型時:
                        bool b_FontNotExist = false;
                        // A null font name means the line uses no computer font, and it is kept as
                        // null.
                        if(LoadFile.SG[i].L[j].FNSTR == null)
                        {
                            b_FontNotExist = false;
                        }
                        else if(bFontsExist(LoadFile.SG[i].L[j].FNSTR))
                        {
                            b_FontNotExist = false;
                        }
                        else
                        {
                            nLossFont++;
                            // The missing-font warning is shown only for the first missing font in
                            // a load; each such line falls back with bold and italic cleared.
                            if (nLossFont == 1)
                            {
                                MessageBoxShowError("電腦字型不存在，用線號機字型取代，字型設定將遺失");
                            }

                            b_FontNotExist = true;
                        }
                        //-------------------------------
                        if (b_FontNotExist)
                        {
                            stSeg[n].Line[j].sFontName = null;
                            stSeg[n].Line[j].iBold = 0;
                            stSeg[n].Line[j].iItalic = 0;
                        }
                        else
                        {
                            stSeg[n].Line[j].sFontName = LoadFile.SG[i].L[j].FNSTR;
                            stSeg[n].Line[j].iBold = LoadFile.SG[i].L[j].BOLD;
                            stSeg[n].Line[j].iItalic = LoadFile.SG[i].L[j].ITALIC;
                        }
                    }

                    bTestViolation_and_CalcLength(ref stSeg[n]);
                    if (stSeg[n].bViolation)
                    {
                        // Length in tenths of a millimetre is turned into pixels over 254 per
                        // inch, so 100 at 300 DPI gives 118; a segment that breaks the rules gets
                        // this length and a placeholder image instead of a drawn bitmap.
                        stSeg[n].iCalc_ActualPrintLength_pixel = Convert.ToUInt16(stSeg[n].iSegLength * Common.iDPI / 254);
                        p_Seg_ReLength(n);
                        stSeg[n].bmp = BitmapfromFileStream(sImagePath + "Violation.png");
                    }
                    else
                    {
                        // 非違規
                        GenSegBitmap(n);
                    }

                    p_Seg[n].p_Bmp.Image = stSeg[n].bmp;
                }

                // 刪掉無法載入段落
                if (nErrSeg != 0)
                {
                    // Because valid segments were packed to the front, the last nErrSeg slots are
                    // unused; they are cut from stSeg, and the same number of trailing panels are
                    // removed from flp_Edit and from p_Seg.
                    Array.Resize(ref stSeg, stSeg.Length - nErrSeg);
                    for (int i = 0; i < nErrSeg; i++)
                    {
                        flp_Edit.Controls.RemoveAt(p_Seg.Length - nErrSeg);
                    }
                    Array.Resize(ref p_Seg, p_Seg.Length - nErrSeg);
                    
                    MessageBoxShowError("段落內容有誤，已刪除 " + nErrSeg + " 個無法載入的段斷");
                }
            }
            catch (Exception e)
            {
                // One HResult shows "EOF", another is passed over with no message, and any other
                // error shows the localised read-error text; in all three cases the method returns
                // false.
                if(e.HResult == -2147024858)
                {
                    MessageBoxShowError("EOF");
                }
                if (e.HResult != -2147024894 && e.HResult != -2147024858)
                {
                    MessageBoxShowError(MyExtensions.Lang("ReadFileError") + e.Message);
                }
                b_FileExisted = false;
            }

            // The print button is enabled by bPrintBtnEnable, and b_btn_in[0] is shown exactly
            // when printing is disabled.
            b_btn_op[(int)p_OP.print].Enabled = bPrintBtnEnable();
            b_btn_in[0].Visible = !(b_btn_op[(int)p_OP.print].Enabled);

            // The progress form is closed on success and on a caught error, since exceptions
            // inside the try do not leave the method.
            Progress.Close();

            return b_FileExisted;
        }
        #endregion    印表檔, 讀寫功能=================
    }
}
