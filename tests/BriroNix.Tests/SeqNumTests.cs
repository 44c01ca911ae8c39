/*
 * Opens the sequence dialog frm_SeqNum through operation 4 and checks what OK and Cancel leave in
 * the first segment. Fill writes the type, start, stop and step into the dialog. The valid case
 * checks the stored fields, the label text, the computed count and digit width, and the multiplied
 * length, then removes the sequence by clearing the input. The refused cases keep the dialog open
 * after each message box and end with Cancel.
 */
using System;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>Sequence numbering (frm_SeqNum) on a new label (84-pixel font, 20 mm).</summary>
    [Collection("App")]
    public class SeqNumTests
    {
        private readonly AppFixture app;
        public SeqNumTests(AppFixture app) { this.app = app; }

        private static void Fill(frm_SeqNum f, int iType, string sStart, string sStop, string sStep)
        {
            // The combo box is 0-based while the type is 1-based, so type 2 selects index 1.
            AppFixture.Find<ComboBox>(f, "cb_Type").SelectedIndex = iType - 1;
            AppFixture.Find<TextBox>(f, "t_Start").Text = sStart;
            AppFixture.Find<TextBox>(f, "t_Stop").Text = sStop;
            AppFixture.Find<TextBox>(f, "t_Step").Text = sStep;
        }

        [Fact]
        public void SequenceIsSetOnTheSegmentAndMarkedWithAnInvertedN()
        {
            app.NewLabel(1);

            app.WithDialog<frm_SeqNum>("b_btn_op_Click", new object[] { 4 }, f =>
            {
                Fill(f, 2, "1", "20", "3");
                AppFixture.Find<Button>(f, "b_OK").PerformClick();
            });

            struct_Seg seg = frm_Main.stSeg[0];
            Assert.Equal((2, "1", "20", 3), ((int)seg.iContType, seg.sContStart, seg.sContStop, (int)seg.iContStep));
            Assert.Equal("10(1/20)3", frm_Main.p_Seg[0].l_Seq.Text);
            // Setting a sequence replaces both the segment text and its attribute with a single N.
            Assert.Equal("N", seg.sText);
            Assert.Equal("N", seg.sTextAttrib);
            Assert.False(seg.bViolation);
            // 1, 4, ..., 19: seven numbers of at most two digits.
            Assert.Equal((7, 2), ((int)seg.iCalc_ContMul, (int)seg.iCalc_ContMAXDigit));
            // Worked: total = one-segment length × repeat count × 7 numbers.
            Assert.Equal(seg.lCalc_OneSeg_PRLength_mmd10 * seg.iMultiple * 7, seg.lCalc_TTL_PRLength_mmd10);

            // Deleting the number mark drops the sequence.
            app.Type("");
            Assert.Equal(0, frm_Main.stSeg[0].iContType);
            Assert.Equal("", frm_Main.p_Seg[0].l_Seq.Text);
        }

        [Fact]
        public void WrongSequenceInputIsRefusedAndCancelChangesNothing()
        {
            app.NewLabel(1);
            app.Type("A");

            IAsyncResult r = app.Begin(() => app.Call("b_btn_op_Click", 4));
            frm_SeqNum f = app.WaitForm<frm_SeqNum>();
            // Each tuple pairs a full input with the message that refuses it; a step of 0 is
            // refused with the 1 to 65535 range.
            foreach (var (iType, sStart, sStop, sStep, sMsg) in new[] {
                (1, "8", "17", "1", "0 和 777777"),  // not octal
                (2, "1", "9", "0", "1 和 65535") })
            {
                app.Ui(() => Fill(f, iType, sStart, sStop, sStep));
                IAsyncResult ok = app.Begin(() => AppFixture.Find<Button>(f, "b_OK").PerformClick());
                Assert.Contains(sMsg, app.AnswerMessageBox(DialogResult.OK));
                app.End(ok);
                // A refused input leaves the dialog open for another try.
                Assert.True(app.Ui(() => f.Visible));
            }
            app.Ui(() => AppFixture.Find<Button>(f, "b_Cancel").PerformClick());
            app.End(r);

            // Cancel after refusals sets no update flag, leaves no sequence and keeps the typed
            // "A".
            Assert.False(frm_Main.Seq_bUpdate);
            Assert.Equal(0, frm_Main.stSeg[0].iContType);
            Assert.Equal("A", frm_Main.stSeg[0].sText);
        }
    }
}
