/*
 * Checks that picking a symbol from the special-character dialog, opened by operation 3, inserts
 * it at the input cursor and updates the segment.
 */
using System.Linq;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>Special characters from dat\SpecChar.Json.</summary>
    [Collection("App")]
    public class SpecCharTests
    {
        private readonly AppFixture app;
        public SpecCharTests(AppFixture app) { this.app = app; }

        [Fact]
        public void PickedSymbolIsInsertedAtTheCursor()
        {
            app.NewLabel(0);
            // The cursor sits between "A" and "1".
            app.Ui(() => { frm_Main.t_Input.Text = "A1"; frm_Main.t_Input.Select(1, 0); });

            app.WithDialog<frm_SpecChar>("b_btn_op_Click", new object[] { 3 }, f =>
                f.Controls[0].Controls.OfType<Button>().Single(b => b.Text.StartsWith("Ω")).PerformClick());

            Assert.Equal("AΩ1", frm_Main.stSeg[0].sText);
            // Each of the three characters gets one "-" attribute, and the cursor ends up right
            // after the inserted symbol.
            Assert.Equal("---", frm_Main.stSeg[0].sTextAttrib);
            Assert.False(frm_Main.stSeg[0].bViolation);
            Assert.Equal(2, app.Ui(() => frm_Main.t_Input.SelectionStart));
        }
    }
}
