/*
 * Exercises the program's database and web back end. Each test first waits for the start-up
 * registration, then calls Common's SQL and update routines or frm_Main's handlers. It checks the
 * rows they leave through Row, which uses the program's own connection string. Tests add rows
 * through AddProg and do clean-up that needs DELETE through RootSql as root. OnUi runs calls that
 * may open message boxes or frm_Setup on the UI thread and answers them from the test thread.
 * Because the tests share static state in Common and frm_Main, several put back what they change
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using BriroNix;
using MySql.Data.MySqlClient;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// The back-end jobs against the database and web stand-ins (stubs/db, stubs/web), through the
    /// program's own code as frm_Main's start, timer and update paths call it.
    /// </summary>
    [Collection("App")]
    public class BackendTests
    {
        private readonly AppFixture app;
        public BackendTests(AppFixture app) { this.app = app; }

        // ---- Back-end reporting ------------------------------------------------------

        [Fact]
        public void StartRegistersThePcAndTheTimerKeepsItAlive()
        {
            WaitStarted();
            // The PC row registered at start must carry the ids in Common.PCID, the program
            // version string, the OS text and a NULL EX column, which GetValues returns as
            // DBNull.Value.
            object[] pc = Row("SELECT PCIDSN, ID, SW, OS, EX FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN);
            Assert.Equal(new object[] { Common.PCID.lPCIDSN, Common.PCID.sPCID, "TP1.02.00R", Common.PCID.OS, DBNull.Value }, pc);
            Assert.Matches(@"^\d+\.\d+", Common.PCID.OS);
            // The PCID row carries the machine name and a zero PRIV byte. That zero privilege is
            // why no beta version is offered in the update-rules test.
            Assert.Equal(new object[] { Environment.MachineName, (byte)0 }, Row("SELECT NA, PRIV FROM PCID WHERE PCIDSN = @p0", Common.PCID.lPCIDSN));
            Assert.NotNull(Row("SELECT IP FROM IP WHERE IP = @p0", Common.PCipInfo.iip));
            // A tick on which no counter rule hits is expected to show the connected version text
            // s_Ver.
            Tick(0);
            Assert.Equal(frm_Main.s_Ver, app.Ui(() => app.Get<Label>("l_Ver").Text));

            // TSL is the keep-alive timestamp. After one tick placed at the interval counted in 10
            // s ticks (for example 60 s gives Tick(6)), it must pass its old value within 10 s.
            DateTime dtBefore = (DateTime)Row("SELECT TSL FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN)[0];
            Tick(Common.SQL.iPC_Update_Interval_Sec / 10);
            Assert.True(Until(() => (DateTime)Row("SELECT TSL FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN)[0] > dtBefore, 10), "no keep-alive");

            // An interval under the 10 s tick, as the database may give it, keeps it alive on every tick.
            int iSaved = Common.SQL.iPC_Update_Interval_Sec_ORG;
            try
            {
                // Both the original and the working interval are set, because a reconnection puts
                // the working one back to the original (asserted in the next test). 5 / 10 would
                // be 0, so Tick(1) is used; it leaves the counter as it is, since (i / 1 + 1) * 1
                // - 1 = i.
                Common.SQL.iPC_Update_Interval_Sec_ORG = Common.SQL.iPC_Update_Interval_Sec = 5;
                dtBefore = (DateTime)Row("SELECT TSL FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN)[0];
                Tick(1);
                Assert.True(Until(() => (DateTime)Row("SELECT TSL FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN)[0] > dtBefore, 10), "no keep-alive at 5 s");
            }
            finally
            {
                // Restores both intervals, even when an assert above fails.
                Common.SQL.iPC_Update_Interval_Sec_ORG = Common.SQL.iPC_Update_Interval_Sec = iSaved;
            }
        }

        [Fact]
        public void LostConnectionIsFlaggedAndTheTimerRegistersAgain()
        {
            WaitStarted();
            uint lPCSN = Common.SQL.lPCSN;
            string sGood = Common.SQL.connStrT1;
            // Port 1 makes SQL_TIMESTAMP's connection fail. The good string goes back straight
            // after, so the timer's later reconnection can succeed.
            Common.SQL.connStrT1 = sGood.Replace("Port=3307", "Port=1");
            Common.SQL_TIMESTAMP();
            Common.SQL.connStrT1 = sGood;
            Assert.False(Common.SQL.bConn_OK);
            // A failure is expected to flag the connection as down and double the working
            // keep-alive interval.
            Assert.Equal(2 * Common.SQL.iPC_Update_Interval_Sec_ORG, Common.SQL.iPC_Update_Interval_Sec);

            // A tick placed at 60 is expected to show the disconnected version text s_Verm1.
            // Within 60 s the connection must be back, with a larger PCSN tied to the same PCIDSN
            // and the interval back at the original.
            Tick(60);
            Assert.Equal(app.Main.s_Verm1, app.Ui(() => app.Get<Label>("l_Ver").Text));
            Assert.True(Until(() => Common.SQL.bConn_OK, 60), "no reconnection");
            Assert.True(Common.SQL.lPCSN > lPCSN);
            Assert.Equal(Common.PCID.lPCIDSN, Row("SELECT PCIDSN FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN)[0]);
            Assert.Equal(Common.SQL.iPC_Update_Interval_Sec_ORG, Common.SQL.iPC_Update_Interval_Sec);
            Tick(0);
            Assert.Equal(frm_Main.s_Ver, app.Ui(() => app.Get<Label>("l_Ver").Text));
        }

        [Fact]
        public void PrintLogAndSegmentLengthStatisticsAreUploaded()
        {
            WaitStarted();
            // Three 10-digit fields, 0000000002, 0000000003 and 0000001524, are expected to land
            // in ST, SG and STLN, next to the current print type and MS setting.
            Common.SQLPRLOG(2.ToString("D10") + 3.ToString("D10") + 1524.ToString("D10"));
            uint lPRSN = Common.SQL.lPRSN;
            Assert.Equal(new object[] { Common.SQL.lPCSN, 2, 3, 1524, (ushort)frm_Main.stSet.iPrintType, (ushort)frm_Main.stSet.MS },
                Row("SELECT PCSN, ST, SG, STLN, MT, MS FROM PR WHERE PRSN = @p0", lPRSN));

            // as frm_Print does per printed segment: 3 segments of 600 px (50.8 mm, bucket 9)
            frm_Print.iPTSG = 0;
            frm_Print.iPTLN = 0;
            Array.Clear(frm_Print.iSegLength, 0, frm_Print.iSegLength.Length);
            frm_Print.SegLengthClassificationAndIncrease(600, 3);
            // The upload is expected to write one PRSL row (bucket and count) under the PRSN just
            // logged and to update PTSG and PTLN on the PR row. Its buffer file should be gone
            // afterwards.
            Common.SQLPRSLLOG();
            Assert.Equal(new object[] { (ushort)9, (ushort)3 }, Row("SELECT SL, CTR FROM PRSL WHERE PRSN = @p0", lPRSN));
            Assert.Equal(new object[] { (ushort)3, 1524u }, Row("SELECT PTSG, PTLN FROM PR WHERE PRSN = @p0", lPRSN));
            Assert.False(File.Exists(frm_Print.sPR_PRSLFileName));
        }

        [Fact]
        public void RibbonUsageIsLoggedForTheCassetteAndEachPrinter()
        {
            WaitStarted();
            const uint lRSN = 100009999, lPrinter = 180000500;   // a test cassette; the stand-in printer's id
            struct_RFID saved = Common.RFID;
            try
            {
                // Sets the RSN, product code and total length for the upload. The machine list is
                // a fresh array of the saved MAX_Machine length with only slot 0 filled, so the
                // per-printer log is checked for that one printer id.
                Common.RFID.lRSN = lRSN;
                Common.RFID.sRSNPR = "1A1TEST";
                Common.RFID.lLENU = 501234;
                Common.RFID.Machine = new struct_Machane_Ribbon_Usage[saved.MAX_Machine];
                Common.RFID.Machine[0].lMCUIDSN = lPrinter;
                Common.RFID.Machine[0].lLENU = 1234;
                Common.SQL_UpdateRFIDUsage(false);
                // ORDER BY … DESC reads the newest log row for the cassette in case more than one
                // exists.
                Assert.Equal(501234u, Row("SELECT LENU FROM RBLOG WHERE RSN = @p0 ORDER BY RBLOGSN DESC", lRSN)[0]);
                Assert.Equal(1234u, Row("SELECT LENU FROM RBMLOG WHERE RSN = @p0 AND MCUIDSN = @p1 ORDER BY RBMLOGSN DESC", lRSN, lPrinter)[0]);
            }
            finally
            {
                // Puts back the saved RFID value and removes the log rows for the cassette number
                // used here.
                Common.RFID = saved;
                RootSql("DELETE FROM RBLOG WHERE RSN = @p0; DELETE FROM RBMLOG WHERE RSN = @p0", lRSN);
            }
        }

        [Fact]
        public void RegistrationCheckSetsTheUnregisteredPrinterOffline()
        {
            WaitRefusedPrinter();
            Assert.False(Common.MCU.bMCUOnline);
            // A refused printer is expected to keep no port name.
            Assert.Equal("", Common.MCU.sComPortName);
            Tick(0);
            Assert.EndsWith("M0005", app.Ui(() => app.Get<Label>("l_Status_MCU").Text));

            // the same check once more, as MCU_INIT_CONNECT starts it for a printer it has read
            uint lMsg = LastMsg();
            // The printer is set online again so the check has something to undo.
            Common.MCU.bMCUOnline = true;
            Common.SQL_MCUID();
            Assert.False(Common.MCU.bMCUOnline);
            Assert.False(Common.MCU.bMCUBusy);
            Assert.Equal(5, Common.MCU.iErrorNo);
            // No PCBIDMCU link row may exist for the refused machine code.
            Assert.Null(Row("SELECT PCBIDSN FROM PCBIDMCU WHERE MCUID = @p0", Common.MCU.sMachine_Code));
            // The message must name M0005, the printer id and the machine code, matched in that
            // order by LIKE.
            Assert.NotNull(Row("SELECT MSGLOGID FROM MSGLOG WHERE MSGLOGID > @p0 AND PCIDSN = @p1 AND MSGLOG LIKE @p2", lMsg, Common.PCID.lPCIDSN,
                "%M0005, " + Common.MCU.lPrinterID + "%" + Common.MCU.sMachine_Code + "%"));
        }

        [Fact]
        public void InSimplifiedChineseWithoutInternetTheStartRegistersWithTheChinaServer()
        {
            WaitRefusedPrinter();
            // The language is put back in finally, and SQL_INIT runs again there so later tests
            // reconnect under the restored language.
            ushort iLanguage = Common.iLanguage;
            try
            {
                using (PrinterStandIn printer = new PrinterStandIn())
                using (OnlinePrinter online = new OnlinePrinter(app, printer.Link))
                {
                    // The printer's error number is cleared, so the 5 asserted below comes from
                    // this SQL_INIT run.
                    online.Mcu.iErrorNo = 0;
                    Common.iLanguage = 1;
                    // With iLanguage 1, SQL_INIT is expected to register on a server whose
                    // database is named etb, with a PCSN in the range 200000001 to 399999999.
                    Common.SQL_INIT();
                    Assert.True(Common.SQL.bConn_OK, "no registration with the China server");
                    Assert.Contains("Database=etb;", Common.SQL.connStr);
                    Assert.InRange(Common.SQL.lPCSN, 200000001u, 399999999u);
                    Assert.NotNull(Row("SELECT PCSN FROM PC WHERE PCSN = @p0", Common.SQL.lPCSN));
                    // SHOW SESSION STATUS returns the name and the value; a non-empty Ssl_cipher
                    // value shows the session runs over TLS.
                    Assert.NotEqual("", Row("SHOW SESSION STATUS LIKE 'Ssl_cipher'")[1]);
                    Assert.Equal(5, Common.MCU.iErrorNo);
                    // A keep-alive on its own connection must also succeed against that server.
                    Common.SQL_TIMESTAMP();
                    Assert.True(Common.SQL.bConn_OK, "no keep-alive beside the start's connection");
                }
            }
            finally
            {
                Common.iLanguage = iLanguage;
                Common.SQL_INIT();
            }
        }

        // ---- Program self-update (check, offer, download; the restart is checked by hand)

        [Fact]
        public void NewerProgramIsOfferedAndDownloaded()
        {
            WaitStarted();
            string sZip = WebFile("Zenvorix-8295-010300.zip");
            string sDir = Common.CheckPROGNewVer.sShortPathWorking;
            try
            {
                // Offers 010300 with the correct checksum. The folder name is set to TubePrinter
                // because, as the update-rules test shows, self-update is refused outside such a
                // folder.
                AddProg("8295", "010300", Md5(sZip), sZip);
                Common.CheckPROGNewVer.sShortPathWorking = "TubePrinter";
                // The offer is declined with No. Exactly one box is expected, ending with the old
                // and new version.
                List<string> boxes = OnUi("Program_Self_Update_Check", DialogResult.No);
                Assert.Single(boxes);
                Assert.EndsWith(" (V1.02.00 -> V1.03.00)", boxes[0]);
                // The download runs on the UI thread, as the program runs it, and must fetch a
                // file whose MD5 matches the served one.
                Assert.True(OnUi(() => Common.SQL_CheckPROGNewVer_Download()));
                Assert.EndsWith("Zenvorix-8295-010300.zip", Common.CheckPROGNewVer.sLocalFullName);
                Assert.Equal(Md5(sZip), Md5(Common.CheckPROGNewVer.sLocalFullName));
            }
            finally
            {
                Common.CheckPROGNewVer.sShortPathWorking = sDir;
                RootSql("DELETE FROM PROG WHERE PROGID = @p0", "8295");
                // The program's path may contain '\\'. Turning it into '/' lets File.Delete find
                // the file where '/' separates folders.
                if (!string.IsNullOrEmpty(Common.CheckPROGNewVer.sLocalFullName))
                    File.Delete(Common.CheckPROGNewVer.sLocalFullName.Replace('\\', '/'));
            }
        }

        // ---- Firmware / bitmap update offer and download (flashing: frm_Setup) ----------

        [Fact]
        public void NewerFirmwareAndBitmapAreOfferedAndDownloaded()
        {
            WaitRefusedPrinter();
            string sFW = WebFile("Zenvorix-ET81-FW0137.bin"), sBM = WebFile("Zenvorix-ET81-BM0108.bin");
            // The refused printer reports firmware 01.36 and bitmap 0107, one step below the rows
            // added next.
            Assert.Equal(new[] { "ET81", "01.36", "0107" }, new[] { Common.MCU.sFWID, Common.MCU.sFirmwareVer, Common.MCU.sBMP_Version });
            try
            {
                // The bitmap is offered under EP81, while the printer's firmware id is ET81.
                AddProg("ET81", "0137", Md5(sFW), sFW);
                AddProg("EP81", "0108", Md5(sBM), sBM);
                using (MySqlConnection conn = new MySqlConnection(Common.SQL.connStr))
                {
                    conn.Open();
                    // Both checks take an already open connection and are expected to record the
                    // newer versions for the update run.
                    Common.SQL_CheckFWVer_New(conn);
                    Common.SQL_CheckBMPVer_New(conn);
                }
                List<string> setups = new List<string>();
                // Yes accepts the combined offer. Each frm_Setup it opens is logged by the file
                // name it was set up to flash and is closed at once, so nothing is flashed.
                List<string> boxes = OnUi("FirmWare_Update_RUN", DialogResult.Yes, f =>
                {
                    setups.Add(frm_Main.stAutoUpdateFirmware.sFileName);
                    f.Close();
                });
                Assert.Single(boxes);
                Assert.Contains("(Part #1: V01.36 => V01.37)", boxes[0]);
                Assert.Contains("(Part #2: V01.07 => V01.08)", boxes[0]);
                // The bitmap setup is expected before the firmware setup.
                Assert.Equal(new[] { "Zenvorix-ET81-BM0108.bin", "Zenvorix-ET81-FW0137.bin" }, setups);
                Assert.Equal(Md5(sBM), Md5(Common.MCU.sBMPFileFullName.Replace('\\', '/')));
                Assert.Equal(Md5(sFW), Md5(Common.MCU.sFWFileFullName.Replace('\\', '/')));
            }
            finally
            {
                RootSql("DELETE FROM PROG WHERE PROGID IN (@p0, @p1)", "ET81", "EP81");
                // Clears the versions the checks recorded and the auto-update flag, then removes
                // the files downloaded under the printer's serial-number folder.
                Common.MCU.FWDB_sFirmwareVer = Common.MCU.BMPDB_sFirmwareVer = "";
                frm_Main.stAutoUpdateFirmware.bActive = false;
                string sDir = Path.Combine(app.sAppData, Common.MCU.sPrinterSN);
                if (Directory.Exists(sDir))
                    Directory.Delete(sDir, true);
            }
        }

        // ---- Manual download ------------------------------------------------------------

        [Fact]
        public void StartDownloadsTheManualAndReplacesADamagedOne()
        {
            WaitStarted();
            // Manual<language>.pdf in app-data must match the served file byte for byte. Its
            // length must equal the size the database lists for that language, which is held as
            // text.
            string sManual = Path.Combine(app.sAppData, "Manual" + Common.iLanguage + ".pdf");
            string sServed = WebFile("Manual" + Common.iLanguage + ".pdf");
            Assert.Equal(File.ReadAllBytes(sServed), File.ReadAllBytes(sManual));
            Assert.Equal(Common.SQL.MANUALSIZE[Common.iLanguage], new FileInfo(sManual).Length.ToString());

            // A file with the wrong content and length must be replaced by a fresh download.
            File.WriteAllText(sManual, "damaged");
            Common.Check_and_DownloadManual();
            Assert.Equal(File.ReadAllBytes(sServed), File.ReadAllBytes(sManual));
        }

        // ---- rules the update jobs rest on ---------------------------------------------------------

        [Fact]
        public void UpdateCheckOffersOnlyReleasedVersionsInTheProgramFolderAndRefusesABadChecksum()
        {
            WaitStarted();
            string sZip = WebFile("Zenvorix-8295-010300.zip");
            string sDir = Common.CheckPROGNewVer.sShortPathWorking;
            try
            {
                // Adds three versions: 010300 released but with a checksum that is not the file's,
                // 010400 marked beta, and 010500 marked inactive.
                AddProg("8295", "010300", "0123456789ABCDEF0123456789ABCDEF", sZip);
                AddProg("8295", "010400", Md5(sZip), sZip, iBeta: 1);
                AddProg("8295", "010500", Md5(sZip), sZip, iAct: 0);
                // a copy outside a "TubePrinter" folder (here: the test's build folder) is not replaced
                Assert.NotEqual("TubePrinter", sDir);
                List<string> boxes = new List<string>();
                // The check must return false and raise exactly this one box.
                Assert.False(OnUi(() => Common.SQL_CheckPROGNewVer(false), boxes));
                Assert.Equal(new[] { "有新版本, 程式不在 TubePrinter 目錄下，無法自我更新" }, boxes);

                // neither the beta (this PC has no privilege bits) nor the withdrawn version is offered
                Common.CheckPROGNewVer.sShortPathWorking = "TubePrinter";
                Assert.True(OnUi(() => Common.SQL_CheckPROGNewVer(false)));
                // Only 010300 is taken, even though 010400 and 010500 are higher.
                Assert.Equal("010300", Common.CheckPROGNewVer.sVerDB);

                // a download whose checksum differs from the database's is refused and reported
                uint lMsg = LastMsg();
                // A refused download writes an MSGLOG line naming the current and the offered
                // version, and its exact text is matched.
                Assert.False(OnUi(() => Common.SQL_CheckPROGNewVer_Download()));
                Assert.NotNull(Row("SELECT MSGLOGID FROM MSGLOG WHERE MSGLOGID > @p0 AND PCIDSN = @p1 AND MSGLOG = @p2", lMsg, Common.PCID.lPCIDSN,
                    "PROG Download(MD5 Error): ID=8295-010200 => 010300"));
            }
            finally
            {
                Common.CheckPROGNewVer.sShortPathWorking = sDir;
                RootSql("DELETE FROM PROG WHERE PROGID = @p0", "8295");
                if (!string.IsNullOrEmpty(Common.CheckPROGNewVer.sLocalFullName))
                    File.Delete(Common.CheckPROGNewVer.sLocalFullName.Replace('\\', '/'));
            }
        }

        // ---- helpers --------------------------------------------------------------------------------

        /// <summary>
        /// Leaves the continue / new prompt as a user does (the timer runs once a job is open), then
        /// waits until the start's SQL_INIT has registered and the first timer tick has checked for
        /// a program update.
        /// </summary>
        private void WaitStarted()
        {
            // The timer only runs once a job is open, so a visible prompt is dismissed by
            // continuing.
            if (app.Ui(() => app.Get<PictureBox>("p_Prompt").Visible))
                app.Call("p_Sel_Cont_Click", null, EventArgs.Empty);
            // Waits up to 90 s. Common.SQL is tested for null first because start-up may not have
            // set it yet.
            Assert.True(Until(() => Common.SQL != null && Common.SQL.bConn_OK && Common.CheckPROGNewVer.bNotAskProgUpdate, 90), "no registration at start");
            app.Ui(() => 0);
        }

        /// <summary>Waits until the printer found at start (the stand-in on /dev/ttyUSB9) has been refused as unregistered.</summary>
        private void WaitRefusedPrinter()
        {
            WaitStarted();
            // Error number 5 is the refusal that shows as M0005.
            Assert.True(Until(() => Common.MCU.iErrorNo == 5, 90), "the stand-in printer was not refused (M0005)");
        }

        /// <summary>One timer tick, as frm_Main's timer1 runs it, with the tick counter set so this tick is the n-th (n = 0: no counter rule hits).</summary>
        private void Tick(int n)
        {
            // The tick counter is a private static field, so it is read and set through
            // reflection.
            FieldInfo f = typeof(frm_Main).GetField("iTimerCtr", BindingFlags.NonPublic | BindingFlags.Static);
            app.Ui(() =>
            {
                int i = (int)f.GetValue(null);
                // Example with i = 125: n = 0 gives (2 + 1) * 60 + 1 = 181, one past a multiple of
                // 60. n = 6 gives (20 + 1) * 6 - 1 = 125, and n = 10 gives 129, one below a
                // multiple of 10. Setting the counter and ticking happen inside one app.Ui call.
                f.SetValue(null, n == 0 ? (i / 60 + 1) * 60 + 1 : (i / n + 1) * n - 1);
                app.Call("timer1_Tick", null, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Runs a frm_Main method on the UI thread as the program does; answers its message boxes with
        /// dr and hands any frm_Setup it opens to setup. Returns the message boxes' texts.
        /// </summary>
        private List<string> OnUi(string sMethod, DialogResult dr, Action<Form> setup = null)
        {
            List<string> boxes = new List<string>();
            // The method is wrapped to return 0 so the generic overload can run it.
            OnUi(() => { app.Call(sMethod); return 0; }, boxes, dr, setup);
            return boxes;
        }

        private T OnUi<T>(Func<T> f, List<string> boxes = null, DialogResult dr = DialogResult.OK, Action<Form> setup = null)
        {
            // BeginInvoke queues f on the main form's thread and returns at once. This leaves the
            // test thread free to answer dialogs that f waits on.
            IAsyncResult r = app.Main.BeginInvoke(f);
            // Each form is handled only once, because HashSet.Add returns false for a form already
            // seen. A box that closes slowly is therefore not answered twice.
            HashSet<Form> seen = new HashSet<Form>();
            DateTime dtEnd = DateTime.Now.AddSeconds(60);
            // Polls every 100 ms; if the call has not finished after 60 s, the test fails.
            while (!r.AsyncWaitHandle.WaitOne(100))
            {
                Assert.True(DateTime.Now < dtEnd, "the call did not return");
                app.Ui(() =>
                {
                    // ToList takes a snapshot, because answering or closing forms changes
                    // OpenForms while the loop walks it.
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(x => x.Visible && seen.Add(x)).ToList())
                    {
                        // Message boxes are found by their type name, and their text is read from
                        // the private msgbox_text field.
                        if (form.GetType().Name == "MessageBoxForm")
                        {
                            string s = (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                            // When no list was given to collect into, any box fails the test.
                            if (boxes == null)
                                Assert.Fail("unexpected message box: " + s);
                            boxes.Add(s);
                            // Setting DialogResult on a modal form closes it with that answer.
                            form.DialogResult = dr;
                        }
                        else if (form is frm_Setup && setup != null)
                            setup(form);
                    }
                });
            }
            // EndInvoke returns f's result, cast back to T.
            return (T)app.Main.EndInvoke(r);
        }

        private static uint LastMsg()
        {
            object[] r = Row("SELECT MAX(MSGLOGID) FROM MSGLOG");
            // MAX over an empty table gives NULL, which is read as DBNull. In that case 0 is
            // returned, so every later row counts as newer.
            return r[0] is DBNull ? 0 : Convert.ToUInt32(r[0]);
        }

        private static bool Until(Func<bool> f, int iSeconds)
        {
            // The condition is tried before the clock, so one that already holds returns true at
            // once. Otherwise it is retried every 100 ms until the deadline and then gives false.
            for (DateTime dtEnd = DateTime.Now.AddSeconds(iSeconds); !f(); Thread.Sleep(100))
                if (DateTime.Now > dtEnd)
                    return false;
            return true;
        }

        /// <summary>A command on conn with the values as parameters @p0, @p1, ...</summary>
        private static MySqlCommand Command(MySqlConnection conn, string sSQL, object[] values)
        {
            MySqlCommand cmd = new MySqlCommand(sSQL, conn);
            // Values bind in order: the first to @p0, the second to @p1, and so on.
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            return cmd;
        }

        /// <summary>The first row of a query, read as the program's database user; null when there is none.</summary>
        private static object[] Row(string sSQL, params object[] values)
        {
            // Uses the program's current connection string, so it reads from whichever server
            // SQL_INIT last chose.
            using (MySqlConnection conn = new MySqlConnection(Common.SQL.connStr))
            {
                conn.Open();
                using (MySqlDataReader r = Command(conn, sSQL, values).ExecuteReader())
                {
                    if (!r.Read())
                        return null;
                    object[] row = new object[r.FieldCount];
                    // GetValues fills the array, with NULL columns as DBNull.Value.
                    r.GetValues(row);
                    return row;
                }
            }
        }

        /// <summary>Offers a version as the update server's PROG table does, with the URL the file is served at.</summary>
        private static void AddProg(string sID, string sVer, string sMD5, string sServedFile, int iBeta = 0, int iAct = 1)
        {
            // The served file's name goes on the service path, and URLcn gets the same address
            // with the host changed. BETA 0 and ACT 1 describe a released, active version unless
            // the caller overrides them.
            string sURL = "http://www.vendor.example/service/" + Path.GetFileName(sServedFile);
            using (MySqlConnection conn = new MySqlConnection(Common.SQL.connStr))
            {
                conn.Open();
                Command(conn, "INSERT INTO PROG (PROGID, PROGVER, MD5, URL, URLcn, BETA, ACT) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                    new object[] { sID, sVer, sMD5, sURL, sURL.Replace("www.vendor.", "www.vendor-cn."), iBeta, iAct }).ExecuteNonQuery();
            }
        }

        /// <summary>Clean-up the program's database user may not do (DELETE), as root through the socket.</summary>
        private static void RootSql(string sSQL, params object[] values)
        {
            // The socket folder comes from BRIRONIX_DB_DIR, or else a fixed default.
            string sDir = Environment.GetEnvironmentVariable("BRIRONIX_DB_DIR") ?? "/var/tmp/brironix-mariadb";
            using (MySqlConnection conn = new MySqlConnection("Server=" + sDir + "/mysqld.sock;Protocol=unix;Uid=root;Database=ETB"))
            {
                conn.Open();
                Command(conn, sSQL, values).ExecuteNonQuery();
            }
        }

        private static string WebFile(string sName)
        {
            // Walks up from the test assembly's folder until a folder contains stubs/web/root. If
            // none does, GetDirectoryName reaches null and Path.Combine throws.
            string d = Path.GetDirectoryName(new Uri(typeof(BackendTests).Assembly.CodeBase).LocalPath);
            for (; !Directory.Exists(Path.Combine(d, "stubs", "web", "root")); d = Path.GetDirectoryName(d)) { }
            return Path.Combine(d, "stubs", "web", "root", "service", sName);
        }

        private static string Md5(string sFile)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(sFile))).Replace("-", "");
        }
    }
}
