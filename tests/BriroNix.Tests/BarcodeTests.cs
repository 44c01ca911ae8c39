/*
 * Types barcode-prefixed texts into a one-segment label and decodes the drawn bitmaps with ZXing
 * to check they read back as the payload. A code too long for its segment is expected to raise an
 * over-length box and keep the previous text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>QR:, CODE128: and CODE39: segments, on a new tube (20 mm long).</summary>
    [Collection("App")]
    public class BarcodeTests
    {
        private readonly AppFixture app;
        public BarcodeTests(AppFixture app) { this.app = app; }

        [Fact]
        public void BarcodeSegmentsAreDrawnAsCodesThatReadBack()
        {
            app.NewLabel(0);
            // In the last case the S18 part is not payload, so only ABCD is expected to decode.
            foreach (var (sText, sCode) in new[] { ("QR:A1", "A1"), ("CODE128:AB-12", "AB-12"), ("CODE39:AB12", "AB12"), ("CODE128:S18:ABCD", "ABCD") })
            {
                app.Type(sText);
                Assert.False(frm_Main.stSeg[0].bViolation, sText);
                Bitmap bmp = frm_Main.stSeg[0].bmp;
                // The segment's bitmap must be the very image shown in its picture box.
                Assert.Same(bmp, frm_Main.p_Seg[0].p_Bmp.Image);
                Assert.Equal(sCode, new ZXing.BarcodeReader().Decode(bmp)?.Text);
            }
        }

        [Fact]
        public void BarcodeLongerThanTheSegmentIsTakenBack()
        {
            app.NewLabel(0);
            app.Type("CODE128:AB");

            // Set through Begin because the change opens a modal box that must be answered before
            // the call returns.
            IAsyncResult r = app.Begin(() => frm_Main.t_Input.Text = "CODE128:ABCDEFGH");
            Assert.EndsWith("OverLength".Lang(), app.AnswerMessageBox(DialogResult.OK));
            app.End(r);
            Assert.Equal("CODE128:AB", frm_Main.stSeg[0].sText);
        }
    }
}
