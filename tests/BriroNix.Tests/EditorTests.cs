/*
 * Drives the editor of the shared running app through AppFixture. Each test first calls NewLabel
 * to start a job of one material, then types text or calls frm_Main's handlers by name. It then
 * reads the static segment state (stSeg, iCurrentSegPtr, p_Seg) and the form's controls back
 * through app.Ui. All classes in the "App" collection share that one fixture, so every test starts
 * with NewLabel instead of taking over what another test left. TypeRefused handles input that the
 * editor turns down with a modal box, and Ink finds where a segment bitmap has drawn pixels, so
 * that glyph positions can be compared.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// Editing segments. Defaults of a new tube: 1.25 mm² (65 pixels high), 20 mm long,
    /// 48-pixel printer font; of a new label: 9 mm (104 pixels), 20 mm, 84-pixel font.
    /// </summary>
    [Collection("App")]
    public class EditorTests
    {
        /// <summary>
        /// xUnit injects this fixture because of the collection attribute, and every class in the
        /// same collection receives the same instance.
        /// </summary>
        private readonly AppFixture app;
        public EditorTests(AppFixture app) { this.app = app; }

        /// <summary>Types s, which the editor refuses with a message box; gives the message.</summary>
        private string TypeRefused(string s)
        {
            // Setting t_Input.Text runs the editor's handler, which opens a modal box. Begin
            // returns without waiting, so this thread can answer the box, and End then waits until
            // the assignment has finished.
            IAsyncResult r = app.Begin(() => frm_Main.t_Input.Text = s);
            string sMsg = app.AnswerMessageBox(DialogResult.OK);
            app.End(r);
            return sMsg;
        }

        /// <summary>Top and bottom row with ink in the columns x0..x1-1 of bmp.</summary>
        private static (int top, int bottom) Ink(Bitmap bmp, int x0, int x1)
        {
            // -1 means no ink was found, so a blank bitmap returns (-1, -1). The first test uses
            // that value to show that the preview is not empty.
            int top = -1, bottom = -1;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = x0; x < x1; x++)
                    if (bmp.GetPixel(x, y).A > 128)
                    {
                        if (top < 0) top = y;
                        bottom = y;
                    }
            return (top, bottom);
        }

        [Fact]
        public void TypedTextBecomesTheSegmentWithItsPreview()
        {
            // Material 0 is the tube, with the defaults that the class summary gives.
            app.NewLabel(0);
            app.Type("AB12");

            struct_Seg seg = frm_Main.stSeg[0];
            Assert.Equal("AB12", seg.sText);
            // sTextAttrib holds one attribute character for each text character, and '-' is the
            // plain one. The last test writes "D" and "U" into it.
            Assert.Equal("----", seg.sTextAttrib);
            Assert.False(seg.bViolation);
            Assert.Equal(48, seg.Line[0].iCalc_FontHeight);
            // Four 28-pixel printer-font cells, 3 pixels apart.
            Assert.Equal(new Size(121, 48), seg.bmp.Size);
            // 4 × 28 + 3 × 3 = 121. The computed print length equals the bitmap width.
            Assert.Equal(121, seg.iCalc_ActualPrintLength_pixel);
            Assert.NotEqual((-1, -1), Ink(seg.bmp, 0, seg.bmp.Width));
            // The segment panel shows the same Bitmap instance that the segment holds.
            Assert.Same(seg.bmp, frm_Main.p_Seg[0].p_Bmp.Image);
            Assert.Equal("", app.Ui(() => app.Get<Label>("l_InputErrorMsg").Text));
        }

        [Fact]
        public void TextThatNoLongerFitsIsTakenBackWithTheReason()
        {
            app.NewLabel(0);
            app.Type("AB");

            // A second line is refused on the tube. The message ends with the localized "MAX.Line"
            // text followed by 1.
            Assert.EndsWith("MAX.Line".Lang() + "1", TypeRefused("AB\nCD"));
            Assert.Equal("AB", frm_Main.stSeg[0].sText);
            // Seven characters are too long for the segment, so the OverLength reason is given.
            Assert.EndsWith("OverLength".Lang(), TypeRefused("ABCDEFG"));
            // After each refusal, both the input box and the segment keep the last accepted text,
            // and no violation is flagged.
            Assert.Equal("AB", app.Ui(() => frm_Main.t_Input.Text));
            Assert.Equal("AB", frm_Main.stSeg[0].sText);
            Assert.False(frm_Main.stSeg[0].bViolation);
        }

        [Fact]
        public void SegmentsAreInsertedSelectedAndDeleted()
        {
            app.NewLabel(0);
            app.Type("A1");
            // Argument 2 inserts a new segment after the current one and makes it current, so the
            // next Type fills that new segment.
            app.Call("b_btn_in_Click", 2);
            app.Type("B2");

            Assert.Equal(new[] { "A1", "B2" }, Array.ConvertAll(frm_Main.stSeg, s => s.sText));
            Assert.Equal(1, frm_Main.iCurrentSegPtr);
            // Each segment owns its Line array. If the array were shared, a font change in one
            // segment would change the other as well.
            Assert.NotSame(frm_Main.stSeg[0].Line, frm_Main.stSeg[1].Line);

            // Clicking a segment's bitmap selects it and reloads its text into the input box. The
            // background icon at index 1 then marks the current segment, and the icon at index 0
            // marks the others.
            app.Ui(() => frm_Main.Set_p_Seg_CurrentPtr(frm_Main.p_Seg[0].p_Bmp, EventArgs.Empty));
            Assert.Equal(0, frm_Main.iCurrentSegPtr);
            Assert.Equal("A1", app.Ui(() => frm_Main.t_Input.Text));
            Assert.Same(frm_Main.bmp_Material_icon[1], frm_Main.p_Seg[0].p_Bgd.Image);
            Assert.Same(frm_Main.bmp_Material_icon[0], frm_Main.p_Seg[1].p_Bgd.Image);

            // Argument 1 deletes the current segment after a Yes/No question that ends with the
            // segment's number. Begin lets this thread answer that question before End waits.
            IAsyncResult r = app.Begin(() => app.Call("b_btn_in_Click", 1));
            Assert.EndsWith(" 1 ?", app.AnswerMessageBox(DialogResult.Yes));
            app.End(r);
            Assert.Equal(new[] { "B2" }, Array.ConvertAll(frm_Main.stSeg, s => s.sText));
            Assert.Equal("B2", app.Ui(() => frm_Main.t_Input.Text));
            // The remaining panel is renumbered: it shows 1, and its bitmap control is named 0.
            Assert.Equal("1", frm_Main.p_Seg[0].l_Num.Text);
            Assert.Equal("0", frm_Main.p_Seg[0].p_Bmp.Name);
        }

        [Fact]
        public void ScrollingTheCurrentSegmentOutOfSightMovesTheCursorAlong()
        {
            app.NewLabel(0);
            // This builds eight segments, S0 to S7, and leaves index 7 current.
            for (int i = 0; i < 7; i++)
            {
                app.Type("S" + i);
                app.Call("b_btn_in_Click", 2);
            }
            app.Type("S7");
            Assert.Equal(7, frm_Main.iCurrentSegPtr);

            // Scrolling to the top puts the current segment out of sight. The Scroll handler then
            // moves the cursor to index 6 and loads that segment's text.
            app.Ui(() => frm_Main.flp_Edit.AutoScrollPosition = new Point(0, 0));
            app.Call("flp_Edit_Scroll", frm_Main.flp_Edit, new ScrollEventArgs(ScrollEventType.First, 0));
            Assert.Equal(6, frm_Main.iCurrentSegPtr);
            Assert.Equal("S6", app.Ui(() => frm_Main.t_Input.Text));
        }

        [Fact]
        public void ViolationsOnlyHidesTheFittingSegmentsAndGoesToAViolatingOne()
        {
            // This builds a label job with text AB and an empty second segment. It then switches
            // the job to the tube through the Func menu dialog, which b_btn_menu_Click opens with
            // argument 0.
            app.NewLabel(1);
            app.Type("AB");
            app.Call("b_btn_in_Click", 2);
            // On a tube the label's 84-pixel letters no longer fit; the empty segment does.
            app.WithDialog<frm_Material>("b_btn_menu_Click", new object[] { 0 }, f =>
                Array.Find(f.Controls.OfType<Button>().ToArray(), b => b.Text == frm_Main.stPrintType.sItemName[0]).PerformClick());
            Assert.True(frm_Main.stSeg[0].bViolation);
            Assert.False(frm_Main.stSeg[1].bViolation);
            try
            {
                // Argument 0 toggles the violation-only view. The first press hides segment 1,
                // which fits, and makes violating segment 0 current. The second press shows all
                // segments again.
                app.Call("b_btn_in_Click", 0);
                Assert.Equal(0, frm_Main.iCurrentSegPtr);
                Assert.Equal("AB", app.Ui(() => frm_Main.t_Input.Text));
                Assert.Equal((true, false), app.Ui(() => (frm_Main.p_Seg[0].Seg.Visible, frm_Main.p_Seg[1].Seg.Visible)));

                app.Call("b_btn_in_Click", 0);
                Assert.True(app.Ui(() => frm_Main.p_Seg[1].Seg.Visible));
            }
            finally
            {
                // bShowViolationOnly is static, so it is reset here. Otherwise later tests in the
                // shared app would start in violation-only view.
                frm_Main.bShowViolationOnly = false;
            }
        }

        [Fact]
        public void SuperscriptAndSubscriptAreEitherOr()
        {
            app.NewLabel(1);
            Button[] op = app.Get<Button[]>("b_btn_op");

            // Buttons 1 and 2 are superscript and subscript. Turning one on turns the other off,
            // and the active button is drawn in red.
            app.Call("b_btn_op_Click", 1);
            Assert.True(app.Get<bool>("b_Input_Font_Sup"));
            Assert.Equal(Color.Red, op[1].ForeColor);
            app.Call("b_btn_op_Click", 2);
            Assert.False(app.Get<bool>("b_Input_Font_Sup"));
            Assert.True(app.Get<bool>("b_Input_Font_Sub"));
            Assert.Equal((Color.Black, Color.Red), (op[1].ForeColor, op[2].ForeColor));
            // Pressing the active button again turns it off and resets its colour to black.
            app.Call("b_btn_op_Click", 2);
            Assert.False(app.Get<bool>("b_Input_Font_Sub"));
            Assert.Equal(Color.Black, op[2].ForeColor);
        }

        [Fact]
        public void SubscriptIsDrawnSmallAndLowSuperscriptSmallAndHigh()
        {
            app.NewLabel(1);
            app.Type("H2O");
            // With all three characters normal, each cell is 52 pixels wide and cells are 3 apart.
            // So columns 55 to 106 hold the 2: 52 + 3 = 55 and 55 + 52 = 107.
            var normal = Ink(frm_Main.stSeg[0].bmp, 55, 107);

            // Cells: H 52 pixels, a 60-pixel-high sub font 32 pixels wide, O 52; 3 apart.
            frm_Main.stSeg[0].sTextAttrib = "-D-";
            // ReCheckOneSeg rebuilds the segment's bitmap from the edited attribute string.
            app.Call("ReCheckOneSeg", 0);
            Bitmap bmp = frm_Main.stSeg[0].bmp;
            Assert.Equal(52 + 3 + 32 + 3 + 52, bmp.Width);
            var sub = Ink(bmp, 55, 87);
            // The subscript digit starts lower than the normal one and ends at or below it. The
            // superscript below starts at or above the normal top and ends higher.
            Assert.True(sub.top > normal.top && sub.bottom >= normal.bottom, sub + " against " + normal);

            frm_Main.stSeg[0].sTextAttrib = "-U-";
            app.Call("ReCheckOneSeg", 0);
            var sup = Ink(frm_Main.stSeg[0].bmp, 55, 87);
            Assert.True(sup.top <= normal.top && sup.bottom < normal.bottom, sup + " against " + normal);
        }
    }
}
