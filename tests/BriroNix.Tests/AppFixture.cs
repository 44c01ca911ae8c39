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
        public bool bPromptAtStart;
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
                Main.Shown += (s, e) => { bPromptAtStart = Get<PictureBox>("p_Prompt").Visible; shown.Set(); };
                Application.Run(Main);
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.IsBackground = true;
            ui.Start();
            Assert.True(shown.WaitOne(TimeSpan.FromSeconds(180)), "frm_Main did not come up");
        }

        /// <summary>Runs f on the UI thread.</summary>
        public T Ui<T>(Func<T> f) => (T)Main.Invoke(f);
        public void Ui(Action a) => Main.Invoke(a);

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

        public T WaitForm<T>() where T : Form
        {
            for (int i = 0; i < 600; i++)
            {
                T f = Ui(() => Application.OpenForms.OfType<T>().FirstOrDefault(x => x.Visible));
                if (f != null)
                    return f;
                Thread.Sleep(100);
            }
            throw new TimeoutException(typeof(T).Name + " did not open");
        }

        public void Dispose()
        {
            try { Ui(() => Main.Close()); } catch (Exception) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
