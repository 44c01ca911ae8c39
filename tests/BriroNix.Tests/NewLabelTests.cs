/*
 * Covers starting a new job from a material and the manual button, checking frm_Main's static
 * state afterwards. The manual test puts a folder with its own xdg-open script first on PATH. The
 * script writes the argument it receives to a file, and the test polls until that file exists.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>A new label of a chosen material, and the manual button.</summary>
    [Collection("App")]
    public class NewLabelTests
    {
        private readonly AppFixture app;
        public NewLabelTests(AppFixture app) { this.app = app; }

        [Fact]
        public void PickingAMaterialStartsEditModeWithOneEmptySegmentOfIt()
        {
            app.NewLabel(1);

            Assert.Equal(1, frm_Main.stSet.iPrintType);
            Assert.Equal(frm_Main.stPrintSize[1].iDefaultSelectedIndex, frm_Main.stSet.MS);
            Assert.Equal(104, frm_Main.stSet.iPrintHeight);
            Assert.Single(frm_Main.stSeg);
            Assert.Equal("", frm_Main.stSeg[0].sText);
            Assert.Equal(84, frm_Main.stSeg[0].Line[0].iFontHeight);
            Assert.Equal(200, frm_Main.stSeg[0].iSegLength);
            Assert.Same(frm_Main.bmp_Material_icon[1], frm_Main.p_Seg[0].p_Bgd.Image);
            Assert.True(app.Ui(() => frm_Main.t_Input.Visible && frm_Main.flp_Edit.Visible));
            // In edit mode the type picture at index 1 is hidden, while operation button 3 is
            // shown.
            Assert.False(app.Ui(() => app.Get<PictureBox[]>("p_btn_type")[1].Visible));
            Assert.True(app.Ui(() => app.Get<Button[]>("b_btn_op")[3].Visible));
        }

        [Fact]
        public void ManualButtonOpensTheManualOfTheProgramLanguage()
        {
            // A recording opener in place of the desktop's PDF viewer (xdg-open).
            string sBin = Path.Combine(Path.GetTempPath(), "brironix-open-" + Path.GetRandomFileName());
            Directory.CreateDirectory(sBin);
            // The script writes to a temporary name and renames it afterwards, so the polling loop
            // never reads a half-written file.
            File.WriteAllText(Path.Combine(sBin, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"$(dirname \"$0\")/opened.tmp\"\nmv \"$(dirname \"$0\")/opened.tmp\" \"$(dirname \"$0\")/opened\"\n");
            // A file without the execute bit would not run as a command.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(sBin, "xdg-open")).WaitForExit();
            // The manual's name includes Common.iLanguage, so the expected path follows the
            // current language. A minimal file is written so that this path exists.
            string sManual = Path.Combine(app.sAppData, "Manual" + Common.iLanguage + ".pdf");
            File.WriteAllText(sManual, "%PDF-1.4");
            string sPath = Environment.GetEnvironmentVariable("PATH");
            // The folder goes first on PATH, so its xdg-open is found before any other. The
            // finally block restores the old PATH for the other tests.
            Environment.SetEnvironmentVariable("PATH", sBin + ":" + sPath);
            try
            {
                app.Call("p_btn_type_Click", 4);
                string sOpened = Path.Combine(sBin, "opened");
                // The loop polls up to 100 times, 100 ms apart, for about 10 seconds, because the
                // opener runs in a separate process.
                for (int i = 0; i < 100 && !File.Exists(sOpened); i++)
                    Thread.Sleep(100);
                Assert.Equal(sManual, File.ReadAllText(sOpened).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", sPath);
            }
        }
    }
}
