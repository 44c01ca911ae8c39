/*
 * Builds a frm_Print without showing it and invokes its private preview handler by reflection. It
 * then waits for the frm_PreView that opens and reads the preview's private picture and label
 * arrays through Field. The finally block closes the preview, waits for the handler to return and
 * disposes the print form.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The print preview that the print window's preview button opens.</summary>
    [Collection("App")]
    public class PreviewTests
    {
        private readonly AppFixture app;
        public PreviewTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null, and the
        /// call then throws.
        /// </summary>
        private static T Field<T>(object o, string s) => (T)o.GetType().GetField(s, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);

        [Fact]
        public void PreviewShowsEverySegmentWithItsPictureCountAndSequence()
        {
            app.NewLabel(1);
            app.Type("P1");
            app.Call("b_btn_in_Click", 2);
            app.Type("P2");
            // The count label of the second segment must read 3 after this assignment, while the
            // first reads 2.
            frm_Main.stSeg[1].iMultiple = 3;

            // The print window is not shown: its Load talks to the printer.
            frm_Print fPrint = app.Ui(() => new frm_Print { Size = new Size(1000, 600) });
            // Begin returns while the handler still waits on the modal preview, so this thread can
            // reach the preview form.
            IAsyncResult r = app.Begin(() => typeof(frm_Print).GetMethod("btn_PreView_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fPrint, new object[] { null, EventArgs.Empty }));
            frm_PreView f = app.WaitForm<frm_PreView>();
            try
            {
                PictureBox[] pictures = Field<PictureBox[]>(f, "pp_Bmp");
                Assert.Equal(2, pictures.Length);
                Assert.Same(frm_Main.stSeg[0].bmp, pictures[0].Image);
                Assert.Same(frm_Main.stSeg[1].bmp, pictures[1].Image);
                // pl_Num holds the sequence numbers 1 and 2, and pl_Mul holds the per-segment
                // counts.
                Assert.Equal(new[] { "1", "2" }, Array.ConvertAll(Field<Label[]>(f, "pl_Num"), l => l.Text));
                Assert.Equal(new[] { "2", "3" }, Array.ConvertAll(Field<Label[]>(f, "pl_Mul"), l => l.Text));
            }
            finally
            {
                app.Ui(() => f.Close());
                app.End(r);
                app.Ui(() => fPrint.Dispose());
            }
        }
    }
}
