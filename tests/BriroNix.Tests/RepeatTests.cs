/*
 * Drives the repeat-count dialog frm_Multiple through the main form's handlers and checks the
 * segment data it writes back. One test sets a count on a segment that is not the current one. The
 * other enters an out-of-range count, answers the refusal, cancels, and checks that nothing
 * changed.
 */
using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The repeat count of a segment (frm_Multiple).</summary>
    [Collection("App")]
    public class RepeatTests
    {
        private readonly AppFixture app;
        public RepeatTests(AppFixture app) { this.app = app; }

        [Fact]
        public void CountLabelSetsTheRepeatOfItsSegmentAndMultipliesItsLength()
        {
            app.NewLabel(0);
            app.Type("R1");
            // Adds a second segment, which becomes current, so the dialog below is opened for a
            // segment that is not current.
            app.Call("b_btn_in_Click", 2);

            // The first segment's count label, while the second is current.
            app.WithDialog<frm_Multiple>("p_Seg_mul_Click", new object[] { frm_Main.p_Seg[0].l_Mul, EventArgs.Empty }, f =>
            {
                AppFixture.Find<TextBox>(f, "t_Multiple").Text = "5";
                AppFixture.Find<Button>(f, "b_OK").PerformClick();
            });

            Assert.Equal(5, frm_Main.stSeg[0].iMultiple);
            Assert.Equal("5", frm_Main.p_Seg[0].l_Mul.Text);
            // With a count of 5, the total length is the single-segment length times 5.
            Assert.Equal(frm_Main.stSeg[0].lCalc_OneSeg_PRLength_mmd10 * 5, frm_Main.stSeg[0].lCalc_TTL_PRLength_mmd10);
            Assert.Equal(2, frm_Main.stSeg[1].iMultiple);
        }

        [Fact]
        public void RepeatOutsideOneTo999IsRefused()
        {
            app.NewLabel(0);

            // Begin is needed because the dialog is modal: the handler does not return until
            // Cancel closes it, and End(r) then waits for it.
            IAsyncResult r = app.Begin(() => app.Call("b_btn_op_Click", 6));
            frm_Multiple f = app.WaitForm<frm_Multiple>();
            app.Ui(() => AppFixture.Find<TextBox>(f, "t_Multiple").Text = "1000");
            IAsyncResult ok = app.Begin(() => AppFixture.Find<Button>(f, "b_OK").PerformClick());
            Assert.Contains("1 和 999", app.AnswerMessageBox(DialogResult.OK));
            app.End(ok);
            app.Ui(() => AppFixture.Find<Button>(f, "b_Cancel").PerformClick());
            app.End(r);

            // 2 is the count of an untouched segment, as the first test also expects, so the
            // refused 1000 left it unchanged.
            Assert.Equal(2, frm_Main.stSeg[0].iMultiple);
        }
    }
}
