using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriroNix;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BriroNix.Tests
{
    /// <summary>
    /// Starts the program as Program.Main does (frm_Main in Application.Run) on its own UI thread,
    /// from the build folder (which holds dat\ and sample\), with a fresh settings folder that
    /// holds a last job, so the continue / new prompt comes up. One program per test run.
    /// </summary>
    public class AppFixture : IDisposable
    {
        public frm_Main Main;
        public bool bPromptAtStart, bTimerAtStart;
        public string sAppData;
        private readonly Thread ui;

        public AppFixture()
        {
            string sHome = Path.Combine(Path.GetTempPath(), "brironix-test-" + Path.GetRandomFileName());
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", sHome);
            sAppData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Zenvorix");
            Directory.CreateDirectory(sAppData);
            string sDir = Path.GetDirectoryName(new Uri(typeof(AppFixture).Assembly.CodeBase).LocalPath);
            Environment.CurrentDirectory = sDir;
            File.Copy(Path.Combine(sDir, "sample", "CODE128.ETB"), Path.Combine(sAppData, "LastRUN.ETB"));

            ManualResetEvent shown = new ManualResetEvent(false);
            ui = new Thread(() =>
            {
                Main = new frm_Main();
                Main.Shown += (s, e) =>
                {
                    bPromptAtStart = Get<PictureBox>("p_Prompt").Visible;
                    bTimerAtStart = Get<System.Windows.Forms.Timer>("timer1").Enabled;
                    shown.Set();
                };
                Application.Run(Main);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(TimeSpan.FromSeconds(180)), "frm_Main did not come up");
        }

        /// <summary>
        /// Runs f on the UI thread. When message boxes hold it for 30 s, they are closed (so that
        /// later tests are not held too) and the test fails with their text.
        /// </summary>
        public T Ui<T>(Func<T> f)
        {
            if (!Main.InvokeRequired)
                return f();
            IAsyncResult r = Main.BeginInvoke(f);
            while (!r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)))
            {
                string sBoxes = "";
                bool bLate = false;
                IAsyncResult c = Main.BeginInvoke((Action)(() =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => !bLate && x.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        sBoxes += " \"" + box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box) + "\"";
                        box.DialogResult = DialogResult.Cancel;
                    }
                }));
                bLate = !c.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(5));
                if (sBoxes != "")
                    throw new TimeoutException("the UI thread was held by message boxes:" + sBoxes);
            }
            return (T)Main.EndInvoke(r);
        }
        public void Ui(Action a) => Ui(() => { a(); return 0; });

        /// <summary>A private field of frm_Main.</summary>
        public T Get<T>(string sName) => (T)typeof(frm_Main).GetField(sName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Main);

        /// <summary>Calls a (private) method of frm_Main on the UI thread.</summary>
        public object Call(string sName, params object[] args)
        {
            MethodInfo m = typeof(frm_Main).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == sName && x.GetParameters().Length == args.Length);
            return Ui(() => m.Invoke(m.IsStatic ? null : Main, args));
        }

        /// <summary>
        /// Starts a (private) method that opens a modal window, waits for the window of type T,
        /// runs act on it on the UI thread, and waits until the method has returned.
        /// </summary>
        public void WithDialog<T>(string sName, object[] args, Action<T> act) where T : Form
        {
            MethodInfo m = typeof(frm_Main).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .First(x => x.Name == sName && x.GetParameters().Length == args.Length);
            IAsyncResult r = Main.BeginInvoke((Action)(() => m.Invoke(m.IsStatic ? null : Main, args)));
            T form = WaitForm<T>();
            Ui(() => act(form));
            Assert.True(r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), sName + " did not return");
            Main.EndInvoke(r);
        }

        public T WaitForm<T>(Func<T, bool> which = null) where T : Form
        {
            for (int i = 0; i < 600; i++)
            {
                T f = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible && (which == null || which(x))));
                if (f != null)
                    return f;
                Thread.Sleep(100);
            }
            throw new TimeoutException(typeof(T).Name + " did not open");
        }

        /// <summary>
        /// Runs a on the UI thread without waiting for it, for steps that open modal windows or
        /// message boxes one after another; End waits until it has returned.
        /// </summary>
        public IAsyncResult Begin(Action a) => Main.BeginInvoke(a);

        public void End(IAsyncResult r)
        {
            Assert.True(r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(60)), "the call did not return");
            Main.EndInvoke(r);
        }

        /// <summary>The control named sName inside parent (e.g. a private field of a window).</summary>
        public static T Find<T>(Control parent, string sName) where T : Control => (T)parent.Controls.Find(sName, true).Single();

        /// <summary>Waits for a message box, answers it with dr and returns its text.</summary>
        public string AnswerMessageBox(DialogResult dr)
        {
            Form f = WaitForm<Form>(x => x.GetType().Name == "MessageBoxForm");
            return Ui(() =>
            {
                string s = (string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                f.DialogResult = dr;
                return s;
            });
        }

        /// <summary>Waits for an open or save file dialog (Mono's), enters sPath and confirms it.</summary>
        public void ChooseFile(string sPath)
        {
            Form f = WaitForm<Form>(x => x.GetType().Name == "DialogForm");
            Ui(() =>
            {
                object dlg = f.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f);
                FieldInfo Field(string s) => typeof(FileDialog).GetField(s, BindingFlags.Instance | BindingFlags.NonPublic);
                ((ComboBox)Field("fileNameComboBox").GetValue(dlg)).Text = sPath;
                ((Button)Field("openSaveButton").GetValue(dlg)).PerformClick();
            });
        }

        /// <summary>
        /// Starts a new label of material iType from the program's defaults (no TP20.ini), as the
        /// New choice and a material picture on the start screen do (that screen has one segment).
        /// </summary>
        public void NewLabel(int iType)
        {
            File.Delete(Path.Combine(sAppData, "TP20.ini"));
            if (frm_Main.stSeg.Length > 1)
                Call("delete_All_Segment");
            Call("p_Sel_New_Click", null, null);
            Call("p_btn_type_Click", iType);
        }

        /// <summary>
        /// A new label of material iType with one segment per text, each typed and the next one
        /// inserted after it as the editor's insert button does; the last segment is current.
        /// </summary>
        public void NewLabelWithSegments(int iType, params string[] sTexts)
        {
            NewLabel(iType);
            for (int i = 0; i < sTexts.Length; i++)
            {
                if (i > 0)
                    Call("b_btn_in_Click", 2);
                Type(sTexts[i]);
            }
        }

        /// <summary>Puts s in the input box with the cursor at its end, as typing it leaves them.</summary>
        public void Type(string s) => Ui(() => { frm_Main.t_Input.Text = s; frm_Main.t_Input.Select(s.Length, 0); });

        public void Dispose()
        {
            try { Ui(() => Main.Close()); } catch (Exception) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
