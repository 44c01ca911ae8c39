/*
 * Checks the autosave of the open job. The tests call frm_Main's timer1_Tick handler directly,
 * read LastRUN.ETB in the fixture's app-data folder, and press the continue picture to reload the
 * job. The second test writes unparsable text to that file and expects an error box and a fresh
 * job instead.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The job is saved to LastRUN.ETB as the timer ticks; continue the last job.</summary>
    [Collection("App")]
    public class AutosaveTests
    {
        private readonly AppFixture app;
        public AutosaveTests(AppFixture app) { this.app = app; }

        private string LastRun => Path.Combine(app.sAppData, "LastRUN.ETB");

        /// <summary>
        /// Calls the tick handler n times through app.Call with no sender. Six calls are the budget
        /// the first test gives the save.
        /// </summary>
        private void Ticks(int n)
        {
            for (int i = 0; i < n; i++)
                app.Call("timer1_Tick", null, EventArgs.Empty);
        }

        [Fact]
        public void JobIsSavedWithinSixTicksAndContinuesFromThere()
        {
            app.NewLabel(1);
            app.Type("K9");
            // The file is deleted first, so the assert can only pass on a file written by the six
            // ticks.
            File.Delete(LastRun);
            Ticks(6);
            // The typed text is expected to appear in quotes in the saved file.
            Assert.Contains("\"K9\"", File.ReadAllText(LastRun));

            // A job of one empty segment is not saved over it.
            app.NewLabel(0);
            // After six more ticks, continuing still brings back K9, which shows the empty job
            // left the file alone.
            Ticks(6);

            app.Call("p_Sel_Cont_Click", null, EventArgs.Empty);
            // Continuing restores the print type that NewLabel was given (1), the segment text and
            // the input box.
            Assert.Equal(1, frm_Main.stSet.iPrintType);
            Assert.Equal("K9", frm_Main.stSeg[0].sText);
            Assert.Equal("K9", app.Ui(() => frm_Main.t_Input.Text));
        }

        [Fact]
        public void UnreadableLastJobStartsANewOneInstead()
        {
            File.WriteAllText(LastRun, "{ not a job");

            // Started through Begin because the click waits on a modal error box. AnswerMessageBox
            // closes that box with OK and returns its text.
            IAsyncResult r = app.Begin(() => app.Call("p_Sel_Cont_Click", null, EventArgs.Empty));
            Assert.StartsWith("ReadFileError".Lang(), app.AnswerMessageBox(DialogResult.OK));
            app.End(r);

            // After the error the program is expected to be in a new job, with the continue/new
            // prompt hidden and every type button enabled.
            Assert.False(app.Ui(() => app.Get<PictureBox>("p_Prompt").Visible));
            Assert.True(app.Ui(() => Array.TrueForAll(app.Get<PictureBox[]>("p_btn_type"), p => p.Enabled)));
        }
    }
}
