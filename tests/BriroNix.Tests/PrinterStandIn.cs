using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// An own instance of the printer stand-in (stubs/printer/printer.py behind socat, as
    /// stubs/printer/start.sh starts it), linked at a path under /tmp unless a link is given, so the
    /// program's port scan never probes it. It logs every request (-v) to LogFile.
    /// </summary>
    public sealed class PrinterStandIn : IDisposable
    {
        public readonly string Link, ErrorFile, LogFile;
        private readonly string sDir, sArgs;
        private Process socat;

        public PrinterStandIn(string sLink = null, double dSpeed = 400)
        {
            sDir = Path.Combine(Path.GetTempPath(), "brironix-printer-" + Path.GetRandomFileName());
            Directory.CreateDirectory(sDir);
            Link = sLink ?? Path.Combine(sDir, "tty");
            ErrorFile = Path.Combine(sDir, "error");
            LogFile = Path.Combine(sDir, "log");
            sArgs = "--error-file " + ErrorFile + " --speed " + dSpeed.ToString(System.Globalization.CultureInfo.InvariantCulture) + " -v";
            Plug();
        }

        public static string RepoFile(string sRelative)
        {
            string d = Path.GetDirectoryName(new Uri(typeof(PrinterStandIn).Assembly.CodeBase).LocalPath);
            for (; d != null; d = Path.GetDirectoryName(d))
                if (File.Exists(Path.Combine(d, sRelative)))
                    return Path.Combine(d, sRelative);
            throw new FileNotFoundException(sRelative);
        }

        /// <summary>Starts socat and the stand-in; the link appears.</summary>
        private void Plug()
        {
            string sScript = RepoFile("stubs/printer/printer.py");
            socat = Sh("exec socat \"pty,link=" + Link + ",raw,echo=0\" \"EXEC:python3 " + sScript + " " + sArgs + "\" >>" + LogFile + " 2>&1");
            for (int i = 0; i < 100 && !File.Exists(Link); i++)
                Thread.Sleep(50);
            Assert.True(File.Exists(Link), "socat did not create " + Link + ": " + File.ReadAllText(LogFile));
        }

        /// <summary>Stops socat and the stand-in; the link goes.</summary>
        public void Unplug()
        {
            if (socat == null)
                return;
            if (!socat.HasExited)
                Sh("kill " + socat.Id).WaitForExit();
            socat.WaitForExit(5000);
            socat = null;
            Sh("rm -f " + Link).WaitForExit();
        }

        public static Process Sh(string sCommand)
        {
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh") { UseShellExecute = false };
            psi.Arguments = "-c '" + sCommand.Replace("'", "'\\''") + "'";
            return Process.Start(psi);
        }

        /// <summary>How many requests with this command code the stand-in has logged.</summary>
        public int Requests(byte bCmd)
        {
            return File.ReadAllLines(LogFile).Count(l => l.StartsWith(string.Format("printer: request 0x{0:X2},", bCmd)));
        }

        public void Dispose()
        {
            Unplug();
            try { Directory.Delete(sDir, true); } catch (Exception) { }
        }
    }

    /// <summary>
    /// Points the program's Common.MCU at a printer on sLink for the time of a test: a copy of the
    /// program's MCU, read the way MCU_INIT_CONNECT reads a printer and marked online (bMCUOnline,
    /// bMCUBusy cleared) as SQL_MCUID leaves a registered printer. The program's own MCU object,
    /// the segments, the settings and the settings file TP20.ini are put back on Dispose.
    /// </summary>
    public sealed class OnlinePrinter : IDisposable
    {
        private readonly AppFixture app;
        private readonly MCU saved;
        private readonly struct_Seg[] savedSeg;
        private readonly struct_Set savedSet;
        private readonly ushort savedSegPtr;
        private readonly bool savedPrinting;
        private readonly string sIni;
        private readonly byte[] savedIni;
        public readonly MCU Mcu;

        public OnlinePrinter(AppFixture app, string sLink, bool bRead = true)
        {
            this.app = app;
            // The program's own connect (MCU_INIT_CONNECT, then SQL_MCUID on a thread, which ends
            // by setting M0005) writes Common.MCU until it is done: wait for that first.
            PrinterKit.Until(app, () => !app.Main.bMCU_INIT_CONNECT_Running && (Common.MCU.iErrorNo != 0 || !Common.MCU.bMCUOnline), 60);
            saved = Common.MCU;
            savedSeg = frm_Main.stSeg;
            savedSet = frm_Main.stSet;
            savedSegPtr = frm_Main.iCurrentSegPtr;
            savedPrinting = Common.bPrinting;
            sIni = Path.Combine(app.sAppData, "TP20.ini");
            savedIni = File.Exists(sIni) ? File.ReadAllBytes(sIni) : null;
            Mcu = (MCU)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(saved, null);
            Mcu.Cali = saved.Cali.Select(a => a.Select(c => new MCU_Calibration_Data()).ToArray()).ToArray();
            Mcu.COMport = new SerialPort(sLink, 115200, Parity.None, 8, StopBits.One);
            Mcu.sComPortName = sLink;
            Mcu.iCheckSumErrorCount = 0;
            Mcu.bMCUBusy = false;
            app.Ui(() =>
            {
                Common.MCU = Mcu;
                if (bRead && !Common.Get_Heartbeat(5.0))
                    Common.MCU = saved;
                else if (bRead)
                {
                    Common.Get_Read_MCU_Information(Mcu);
                    Common.Get_Read_Factory_Device_Information(Mcu);
                    Common.Get_Read_Factory_Calibration(Mcu);
                    Common.Get_Read_Motor_Speed(Mcu);
                    Mcu.bMCUOnline = true;
                }
            });
            Assert.True(Common.MCU == Mcu, "no heartbeat from " + sLink);
        }

        public void Dispose()
        {
            app.Ui(() =>
            {
                if (Mcu.COMport.IsOpen)
                    Mcu.COMport.Close();
                Common.MCU = saved;
                frm_Main.stSeg = savedSeg;
                frm_Main.stSet = savedSet;
                frm_Main.iCurrentSegPtr = savedSegPtr;
                Common.bPrinting = savedPrinting;
            });
            if (savedIni != null)
                File.WriteAllBytes(sIni, savedIni);
            else
                File.Delete(sIni);
        }
    }

    /// <summary>
    /// Answers every message box the program shows while it lives with OK and keeps their texts;
    /// fails on Dispose if an exception reached the UI thread's loop meanwhile.
    /// </summary>
    public sealed class AnsweredMessageBoxes : IDisposable
    {
        private readonly List<string> Texts = new List<string>();
        private readonly List<Exception> Exceptions = new List<Exception>();
        private readonly Thread thread;
        private volatile bool stop;

        public AnsweredMessageBoxes(AppFixture app)
        {
            Application.ThreadException += OnThreadException;
            thread = new Thread(() =>
            {
                while (!stop)
                {
                    Thread.Sleep(100);
                    try
                    {
                        app.Main.BeginInvoke((Action)CloseOpen);
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        private void CloseOpen()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm" && x.Visible).ToList())
            {
                FieldInfo fi = f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                lock (Texts)
                    Texts.Add(fi != null ? (string)fi.GetValue(f) : f.Text);
                f.DialogResult = DialogResult.OK;
            }
        }

        public string[] Seen
        {
            get { lock (Texts) return Texts.ToArray(); }
        }

        private void OnThreadException(object sender, ThreadExceptionEventArgs e)
        {
            lock (Texts)
                Exceptions.Add(e.Exception);
        }

        public void Dispose()
        {
            stop = true;
            thread.Join();
            Application.ThreadException -= OnThreadException;
            lock (Texts)
                Assert.True(Exceptions.Count == 0, string.Join("\n", Exceptions));
        }
    }

    /// <summary>Reaching into the program's windows and waiting on them, for the printer tests.</summary>
    public static class PrinterKit
    {
        private const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

        public static T Get<T>(object o, string sName)
        {
            return (T)o.GetType().GetField(sName, All).GetValue(o);
        }

        public static object Call(object o, string sName, params object[] args)
        {
            MethodInfo m = o.GetType().GetMethods(All).First(x => x.Name == sName && x.GetParameters().Length == args.Length);
            try
            {
                return m.Invoke(o, args);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        /// <summary>Clicks a control as a mouse click does (its Click handlers run).</summary>
        public static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Tube 3.5 mm² (as the editor leaves it) with printer-font text segments, measured as the
        /// editor measures them. OnlinePrinter puts the program's own segments back.
        /// </summary>
        public static void Segments(AppFixture app, params string[] sTexts)
        {
            app.Ui(() =>
            {
                frm_Main.stSet = new struct_Set { iPrintType = 0, MS = 4, iPrintHeight = frm_Main.stPrintSize[0].iItemValue[4], iHCutMethod = 1, iAlign = 1, iSegLength_Min = 50 };
                frm_Main.iCurrentSegPtr = 0;
                frm_Main.stSeg = sTexts.Select(s =>
                {
                    struct_Seg seg = new struct_Seg
                    {
                        sText = s, sTextAttrib = new string('-', s.Length), sContStart = "", sContStop = "", iMultiple = 1, iContStep = 1,
                        iCharVSpace = 3, iCalc_nLine = 1,
                        Line = new[] { new struct_SegLine { iFontName = 16, iFontHeight = frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS], iFontWidth = 1, iCharHSpace = 3 } }
                    };
                    frm_Main.bTestViolation_and_CalcLength(ref seg);
                    return seg;
                }).ToArray();
            });
        }

        /// <summary>
        /// Shows a window modally over frm_Main as the program does, runs act on it once it is
        /// shown, then closes it.
        /// </summary>
        public static void WithForm<T>(AppFixture app, Func<T> make, Action<T> act) where T : Form
        {
            T form = null;
            ManualResetEvent shown = new ManualResetEvent(false);
            IAsyncResult r = app.Main.BeginInvoke((Action)(() =>
            {
                using (form = make())
                {
                    form.StartPosition = FormStartPosition.Manual;
                    form.Size = new System.Drawing.Size(983, 576);
                    form.Shown += (s, e) => shown.Set();
                    form.ShowDialog(app.Main);
                }
            }));
            Assert.True(shown.WaitOne(TimeSpan.FromSeconds(60)), typeof(T).Name + " did not come up");
            try
            {
                act(form);
            }
            finally
            {
                app.Ui(() => { if (!form.IsDisposed) form.Close(); });
                Assert.True(r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), typeof(T).Name + " did not close");
            }
        }

        /// <summary>Waits for Mono's open-file dialog, enters sPath and confirms it.</summary>
        public static void ChooseFile(AppFixture app, string sPath)
        {
            Form f = null;
            Assert.True(Until(app, () => (f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.GetType().Name == "DialogForm" && x.Visible)) != null, 30), "no file dialog");
            app.Ui(() =>
            {
                object dlg = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                ((ComboBox)typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).Text = sPath;
                ((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dlg)).PerformClick();
            });
        }

        /// <summary>Waits up to dSeconds for f to hold, asking it on the UI thread.</summary>
        public static bool Until(AppFixture app, Func<bool> f, double dSeconds)
        {
            DateTime end = DateTime.Now.AddSeconds(dSeconds);
            while (DateTime.Now < end)
            {
                if (app.Ui(f))
                    return true;
                Thread.Sleep(100);
            }
            return app.Ui(f);
        }
    }
}
