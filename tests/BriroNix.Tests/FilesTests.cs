/*
 * Exercises the File menu of the shared app. InFiles opens frm_Files through b_btn_menu_Click 2
 * without blocking and passes the form to the test. Afterwards it closes the form if it is still
 * open and waits for the menu call to return. Inside each action, a button is clicked with Click,
 * and the file chooser and message boxes are answered in the order the program raises them before
 * waiting on that click. The tests then inspect frm_Main's static segments and use Drawn to tell a
 * rendered bitmap from any other picture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The File menu (frm_Files).</summary>
    [Collection("App")]
    public class FilesTests
    {
        private readonly AppFixture app;
        public FilesTests(AppFixture app) { this.app = app; }

        /// <summary>
        /// A random name keeps the files of separate runs apart, and sExt chooses the format that
        /// Open is given.
        /// </summary>
        private static string TempFile(string sExt) => Path.Combine(Path.GetTempPath(), "brironix-" + Path.GetRandomFileName() + sExt);

        /// <summary>Opens the File menu, runs act on it (from this thread) and waits until the menu has closed.</summary>
        private void InFiles(Action<frm_Files> act)
        {
            IAsyncResult r = app.Begin(() => app.Call("b_btn_menu_Click", 2));
            frm_Files f = app.WaitForm<frm_Files>();
            act(f);
            // The action may already have closed the menu, so Close is called only while it is
            // visible. End comes last so that the menu call is over before the test checks the
            // job.
            app.Ui(() => { if (f.Visible) f.Close(); });
            app.End(r);
        }

        /// <summary>
        /// Begin returns at once, so the caller can answer the dialogs the click opens and then
        /// call End.
        /// </summary>
        private IAsyncResult Click(Form f, string sButton) => app.Begin(() => AppFixture.Find<Button>(f, sButton).PerformClick());

        private static string[] Texts() => Array.ConvertAll(frm_Main.stSeg, s => s.sText);

        /// <summary>A segment drawn by the renderer (not the violation picture).</summary>
        private static bool Drawn(int i) => frm_Main.stSeg[i].bmp.Width == frm_Main.stSeg[i].iCalc_ActualPrintLength_pixel && frm_Main.stSeg[i].bmp.Height == frm_Main.stSeg[i].iCalc_ActualPrintHeight_pixel;

        /// <summary>
        /// The import button shows the file chooser and then a Yes/No box. Yes replaces the
        /// segments and No appends after them, as ImportedRowsReplaceOrFollowTheSegments checks.
        /// </summary>
        private void Import(string sButton, string sFile, DialogResult dr)
        {
            InFiles(f =>
            {
                IAsyncResult r = Click(f, sButton);
                app.ChooseFile(sFile);
                app.AnswerMessageBox(dr);
                app.End(r);
            });
        }

        [Fact]
        public void SavedJobOpensAgain()
        {
            // A two-segment label job is saved and then replaced by a tube job. Open must bring
            // back the label type, both texts and the second segment as current.
            string sFile = TempFile(".ETB");
            app.NewLabel(1);
            app.Type("S1");
            app.Call("b_btn_in_Click", 2);
            app.Type("S2");
            InFiles(f =>
            {
                IAsyncResult r = Click(f, "b_Save");
                app.ChooseFile(sFile);
                app.End(r);
            });
            Assert.True(File.Exists(sFile));

            app.NewLabel(0);
            InFiles(f =>
            {
                IAsyncResult r = Click(f, "b_Load");
                app.ChooseFile(sFile);
                app.End(r);
            });

            Assert.Equal(1, frm_Main.stSet.iPrintType);
            Assert.Equal(new[] { "S1", "S2" }, Texts());
            Assert.Equal(1, frm_Main.iCurrentSegPtr);
            Assert.True(Drawn(0) && Drawn(1));
            Assert.Equal("S2", app.Ui(() => frm_Main.t_Input.Text));
        }

        /// <summary>A one-segment .EMWD file: label 12 mm, text sText, repeat 3, automatic size.</summary>
        private static byte[] Emwd(string sText)
        {
            // The fixed words surround sText; only the text words and the two length values depend
            // on the input.
            var seg = new List<ushort> { 0xF862, 0x8003, 0x8000, 0x8010, 0x8000, 0x8003, 0x8003, 0x8000, 0x8000, 0x8000, 0x8000, 0xF863,
                                         0xF866, 0xF868, 0xF8A0, 0x8000, 0x8001, 0x8000, 0x8003, 0x8000, 0xF8A1, 0xF8A2 };
            seg.AddRange(sText.Select(c => (ushort)c));
            seg.AddRange(new ushort[] { 0xF8A3, 0xF867 });
            // The value after 0xF860 is 0x8000 + 1 + seg.Count. For "EM1", seg holds 22 + 3 + 2 =
            // 27 words, so that value is 0x8000 + 28.
            var words = new List<ushort> { 0x1000, 0, 28, 0, 28, 0, 28, 0, 48, 0, 1, 2, 1, 0, 3, 0, 1, 0, 0, 1, 0xF860, (ushort)(0x8000 + 1 + seg.Count) };
            words.AddRange(seg);
            words.Add(0xF861);
            var b = new List<byte>(Encoding.ASCII.GetBytes("EMWD"));
            // The byte count of the words follows "EMWD" as a 4-byte int in machine byte order,
            // with two bytes per word. For "EM1" there are 22 + 27 + 1 = 50 words, which is 100
            // bytes.
            b.AddRange(BitConverter.GetBytes(words.Count * 2));
            foreach (ushort w in words)
                b.AddRange(BitConverter.GetBytes(w));
            return b.ToArray();
        }

        [Fact]
        public void OpenReadsAFileNotEndingInEtbAsEmwd()
        {
            // The extension is not .ETB, so Open reads the bytes as EMWD. The file must give print
            // type 1, size index 2 and repeat count 3.
            string sFile = TempFile(".EMWD");
            File.WriteAllBytes(sFile, Emwd("EM1"));
            app.NewLabel(0);

            InFiles(f =>
            {
                IAsyncResult r = Click(f, "b_Load");
                app.ChooseFile(sFile);
                app.End(r);
            });

            Assert.Equal((1, 2), ((int)frm_Main.stSet.iPrintType, (int)frm_Main.stSet.MS));
            Assert.Equal(new[] { "EM1" }, Texts());
            Assert.Equal(3, frm_Main.stSeg[0].iMultiple);
            Assert.True(Drawn(0));
        }

        [Fact]
        public void ImportedRowsReplaceOrFollowTheSegments()
        {
            string sFile = TempFile(".csv");
            // Each CSV row becomes one segment, and the commas inside a row become line breaks, so
            // "B2,C3" gives "B2\nC3".
            File.WriteAllText(sFile, "A1\r\nB2,C3\r\n");
            app.NewLabel(1);
            app.Type("Z9");

            Import("b_Import", sFile, DialogResult.Yes);
            Assert.Equal(new[] { "A1", "B2\nC3" }, Texts());
            Assert.True(Drawn(0));
            // Two 84-pixel lines do not fit on a 9 mm label.
            Assert.True(frm_Main.stSeg[1].bViolation);

            // Answering No appends the rows after the existing segments and builds a panel for
            // each one, making four panels.
            Import("b_Import", sFile, DialogResult.No);
            Assert.Equal(new[] { "A1", "B2\nC3", "A1", "B2\nC3" }, Texts());
            Assert.True(Drawn(2));
            Assert.Equal(4, frm_Main.p_Seg.Length);
        }

        [Fact]
        public void MaxImportTakesRepeatAndLengthFromTheRowAndRefusesShortRows()
        {
            string sFile = TempFile(".csv");
            // In the MAX format, the fifth field is the repeat count and the sixth is the length
            // in millimetres. The length is kept in tenths, so 25.4 becomes 254.
            File.WriteAllText(sFile, "X1,,,,3,25.4\r\n");
            app.NewLabel(0);

            Import("b_Import_MAX", sFile, DialogResult.Yes);
            Assert.Equal(new[] { "X1" }, Texts());
            Assert.Equal((3, 254), ((int)frm_Main.stSeg[0].iMultiple, (int)frm_Main.stSeg[0].iSegLength));
            Assert.True(Drawn(0));

            // The second row has too few fields. After the Yes box, a second box reports this, and
            // nothing is imported, so only X1 remains.
            File.WriteAllText(sFile, "Y1,,,,2,12\r\nY2,2\r\n");
            InFiles(f =>
            {
                IAsyncResult r = Click(f, "b_Import_MAX");
                app.ChooseFile(sFile);
                app.AnswerMessageBox(DialogResult.Yes);
                Assert.Contains("沒有字號和段落長度", app.AnswerMessageBox(DialogResult.OK));
                app.End(r);
            });
            Assert.Equal(new[] { "X1" }, Texts());
        }

        [Fact]
        public void SampleOpensWithItsPcFonts()
        {
            app.NewLabel(0);
            InFiles(f =>
            {
                // The sample is chosen by its name in the list before Load Sample is clicked.
                // PCFONT gives three segments in a PC font, the second bold and the third italic.
                ListBox list = AppFixture.Find<ListBox>(f, "listBox1");
                app.Ui(() => list.SelectedIndex = list.Items.IndexOf("PCFONT"));
                app.End(Click(f, "b_LoadSample"));
            });

            Assert.Equal(new[] { "PC FONT\nDejaVu Sans", "Bold", "Italic" }, Texts());
            Assert.Equal(new[] { "DejaVu Sans", "DejaVu Sans" }, Array.ConvertAll(frm_Main.stSeg[0].Line, l => l.sFontName));
            Assert.Equal((1, 1), ((int)frm_Main.stSeg[1].Line[0].iBold, (int)frm_Main.stSeg[2].Line[0].iItalic));
            Assert.True(Drawn(0) && Drawn(1) && Drawn(2));
        }
    }
}
