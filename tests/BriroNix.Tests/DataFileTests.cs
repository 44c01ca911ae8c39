using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// The label files: .ETB (the JSON of FI_Set) written and read back by frm_Main, and the
    /// .EMWD reader.
    /// </summary>
    [Collection("App")]
    public class DataFileTests
    {
        private readonly AppFixture app;
        public DataFileTests(AppFixture app) { this.app = app; }

        private static string Segments() => string.Join("|", frm_Main.stSeg.Select(s =>
            s.sText + "/" + s.sTextAttrib + "/" + s.iMultiple + "/" + s.iBorder + "/" +
            string.Join(",", s.Line.Select(l => l.CSFS + ":" + l.iFontWidth + ":" + l.sFontName + ":" + l.iBold))));

        [Fact]
        public void LabelSavedAsEtbReadsBackTheSame()
        {
            string sFile = Path.Combine(app.sAppData, "RoundTrip.ETB");
            Assert.True((bool)app.Call("FileReadJson", Path.Combine(Environment.CurrentDirectory, "sample", "FONTWIDTH.ETB")));
            string sBefore = Segments();
            ushort iType = frm_Main.stSet.iPrintType, iSize = frm_Main.stSet.MS;
            Assert.Contains("U", sBefore);

            app.Call("FileWriteJson", sFile, frm_Main.stSeg.Length, false);
            Assert.True((bool)app.Call("FileReadJson", Path.Combine(Environment.CurrentDirectory, "sample", "PCFONT.ETB")));
            Assert.NotEqual(sBefore, Segments());
            Assert.True((bool)app.Call("FileReadJson", sFile));

            Assert.Equal(sBefore, Segments());
            Assert.Equal(iType, frm_Main.stSet.iPrintType);
            Assert.Equal(iSize, frm_Main.stSet.MS);
        }

        private static void Word(List<byte> b, int w) { b.Add((byte)(w & 0xFF)); b.Add((byte)(w >> 8)); }

        [Fact]
        public void EmwdFileIsReadIntoSegments()
        {
            List<byte> seg = new List<byte>();
            Word(seg, 0xF860);
            List<byte> para = new List<byte>();
            Word(para, 0xF862);
            foreach (int v in new[] { 3, 0, 0, 0, 0, 0, 2, 0, 0, 0 })
                Word(para, v + 0x8000);
            Word(para, 0xF863);
            Word(para, 0xF866);
            Word(para, 0xF868);
            Word(para, 0xF8A0);
            foreach (int v in new[] { 5, 2, 0, 0, 0 })
                Word(para, v + 0x8000);
            Word(para, 0xF8A1);
            Word(para, 0xF8A2); Word(para, 'H'); Word(para, 0xF8A3);
            Word(para, 0xF8A6); Word(para, '2'); Word(para, 0xF8A7);
            Word(para, 0xF8A2); Word(para, 'O'); Word(para, 0xF8A3);
            Word(para, 0xF867);
            Word(seg, 0x8000 + para.Count / 2 + 1);
            seg.AddRange(para);
            Word(seg, 0xF861);

            List<byte> data = new List<byte>();
            foreach (int v in new[] { 0x1000, 28, 28, 28, 48 })
            {
                Word(data, v); Word(data, 0);
            }
            foreach (int v in new[] { 1, 2, 0, 0, 3, 0, 1, 0, 0, 1 })
                Word(data, v);
            data.AddRange(seg);
            List<byte> file = new List<byte>(new byte[] { (byte)'E', (byte)'M', (byte)'W', (byte)'D' });
            Word(file, data.Count); Word(file, 0);
            file.AddRange(data);
            string sFile = Path.Combine(app.sAppData, "Test.EMWD");
            File.WriteAllBytes(sFile, file.ToArray());

            Assert.True((bool)app.Call("FileReadEMWD", sFile));

            Assert.Single(frm_Main.stSeg);
            Assert.Equal("H2O", frm_Main.stSeg[0].sText);
            Assert.Equal("-D-", frm_Main.stSeg[0].sTextAttrib);
            Assert.Equal(3, frm_Main.stSeg[0].iMultiple);
            Assert.Equal(2, frm_Main.stSeg[0].iBorder);
            Assert.Equal(5, frm_Main.stSeg[0].Line[0].CSFS);
            Assert.Equal(2, frm_Main.stSeg[0].Line[0].iFontWidth);
            Assert.Equal(1, frm_Main.stSet.iPrintType);
            Assert.Equal(128, frm_Main.stSet.iPrintHeight);
            Assert.NotNull(frm_Main.stSeg[0].bmp);
        }
    }
}
