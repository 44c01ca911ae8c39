/*
 * Opens the segment-jump dialog frm_SelectSeg through operation 5 on a three-segment label and
 * checks which segment ends up current. A valid number moves the pointer, the input box and the
 * highlight. A number past the last segment is refused and leaves the pointer where it was.
 */
using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>Jump to a segment by its number (frm_SelectSeg).</summary>
    [Collection("App")]
    public class SelectSegTests
    {
        private readonly AppFixture app;
        public SelectSegTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Builds J1 to J3, with the last one current afterwards, as the refused-jump test's
        /// expected pointer of 2 shows.
        /// </summary>
        private void ThreeSegments() => app.NewLabelWithSegments(0, "J1", "J2", "J3");

        [Fact]
        public void JumpMakesTheNumberedSegmentCurrent()
        {
            ThreeSegments();

            app.WithDialog<frm_SelectSeg>("b_btn_op_Click", new object[] { 5 }, f =>
            {
                AppFixture.Find<TextBox>(f, "t_Seg").Text = "1";
                AppFixture.Find<Button>(f, "b_OK").PerformClick();
            });

            // The typed number is 1-based, so "1" selects index 0.
            Assert.Equal(0, frm_Main.iCurrentSegPtr);
            Assert.Equal("J1", app.Ui(() => frm_Main.t_Input.Text));
            // The current segment shows icon 1 as its background and the others show icon 0.
            Assert.Same(frm_Main.bmp_Material_icon[1], frm_Main.p_Seg[0].p_Bgd.Image);
            Assert.Same(frm_Main.bmp_Material_icon[0], frm_Main.p_Seg[2].p_Bgd.Image);
        }

        [Fact]
        public void JumpRefusesNumbersOutsideTheSegments()
        {
            ThreeSegments();

            IAsyncResult r = app.Begin(() => app.Call("b_btn_op_Click", 5));
            frm_SelectSeg f = app.WaitForm<frm_SelectSeg>();
            app.Ui(() => AppFixture.Find<TextBox>(f, "t_Seg").Text = "4");
            IAsyncResult ok = app.Begin(() => AppFixture.Find<Button>(f, "b_OK").PerformClick());
            Assert.Contains("1 和 3", app.AnswerMessageBox(DialogResult.OK));
            app.End(ok);
            app.Ui(() => AppFixture.Find<Button>(f, "b_Cancel").PerformClick());
            app.End(r);

            Assert.Equal(2, frm_Main.iCurrentSegPtr);
        }
    }
}
