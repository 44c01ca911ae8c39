/*
 * Exercises the serial frame layer the printer jobs rest on, with the test itself playing the
 * printer on the far end of a socat pseudo-terminal pair. Each test builds a Line and points
 * Common.MCU at its Link through OnlinePrinter without reading the printer. It then starts a
 * program call on the UI thread with BeginInvoke, so the test thread stays free to take the
 * request with Request and answer with Send. Expected frames are built by Reply through
 * Common.SetFrameData, so requests and replies compare byte for byte.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using BriroNix;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>
    /// The frame rules every printer job rests on, played against a bare pseudo-terminal pair whose
    /// far end the test answers byte by byte.
    /// </summary>
    [Collection("App")]
    public class PrinterFrameTests
    {
        private readonly AppFixture app;
        public PrinterFrameTests(AppFixture app) { this.app = app; }

        /// <summary>A socat pty pair: the program opens Link, the test plays the printer on Device.</summary>
        internal sealed class Line : IDisposable
        {
            /// <summary>
            /// The path the program opens as its serial port.
            /// </summary>
            public readonly string Link;
            /// <summary>
            /// The printer's end of the pair, opened by the test at the same 115200 8N1 settings
            /// OnlinePrinter gives the program's port.
            /// </summary>
            public readonly SerialPort Device;
            private readonly string sDir;
            private readonly Process socat;

            public Line()
            {
                // A random directory per Line keeps its two links apart from those of any other
                // Line.
                sDir = Path.Combine(Path.GetTempPath(), "brironix-line-" + Path.GetRandomFileName());
                Directory.CreateDirectory(sDir);
                Link = Path.Combine(sDir, "pc");
                string sDevice = Path.Combine(sDir, "printer");
                // Both ends are raw with echo=0, so bytes pass unchanged and lengths and checksums
                // arrive as sent.
                socat = PrinterStandIn.Sh("exec socat pty,link=" + Link + ",raw,echo=0 pty,link=" + sDevice + ",raw,echo=0");
                // socat makes the links on its own time; this polls up to 100 times at 50 ms,
                // about 5 s, and goes on either way.
                for (int i = 0; i < 100 && !(File.Exists(Link) && File.Exists(sDevice)); i++)
                    Thread.Sleep(50);
                Device = new SerialPort(sDevice, 115200, Parity.None, 8, StopBits.One);
                Device.Open();
            }

            /// <summary>Waits for one whole request frame and returns it.</summary>
            public byte[] Request()
            {
                // The 5 s deadline ends the wait with whatever arrived, possibly nothing, which
                // then fails the caller's comparison.
                byte[] b = new byte[0];
                DateTime end = DateTime.Now.AddSeconds(5);
                // A frame is FE 55, a big-endian length, that many bytes of command and payload,
                // then one checksum, so its size is length + 5; a heartbeat with length 1 is 6
                // bytes. Checking Length < 6 first also keeps b[2] and b[3] from being read before
                // they arrive.
                while (DateTime.Now < end && (b.Length < 6 || b.Length < b[2] * 256 + b[3] + 5))
                {
                    // Polling every 5 ms instead of blocking in Read keeps the deadline checked.
                    if (Device.BytesToRead == 0) { Thread.Sleep(5); continue; }
                    byte[] t = new byte[Device.BytesToRead];
                    int n = Device.Read(t, 0, t.Length);
                    b = b.Concat(t.Take(n)).ToArray();
                }
                return b;
            }

            public void Send(params byte[] b) { Device.Write(b, 0, b.Length); }

            public void Dispose()
            {
                Device.Close();
                // socat is killed through the shell and the kill is waited on; a failure to delete
                // the directory is ignored.
                PrinterStandIn.Sh("kill " + socat.Id).WaitForExit();
                try { Directory.Delete(sDir, true); } catch (Exception) { }
            }
        }

        /// <summary>
        /// Builds a whole frame for a raw command byte the way the program frames its own, so the
        /// test can cut, corrupt or join it.
        /// </summary>
        private static byte[] Reply(byte bCmd, params byte[] payload)
        {
            byte[] f = null;
            Common.SetFrameData((MCUCMD)bCmd, payload, ref f);
            return f;
        }

        [Fact]
        public void ChecksumIsTheXorFromTheLengthToThePayload_AndABadOneInAReplyIsCounted()
        {
            byte[] f = null;
            Common.SetFrameData(MCUCMD.Read_Material_Printing_Parameters, new byte[] { 1, 2 }, ref f);
            // Worked: command 0x1F with payload 01 02 gives length 00 03 (command plus two bytes),
            // and the checksum 00^03^1F^01^02 = 0x1F covers everything after FE 55.
            Assert.Equal(new byte[] { 0xFE, 0x55, 0x00, 0x03, 0x1F, 0x01, 0x02, 0x00 ^ 0x03 ^ 0x1F ^ 0x01 ^ 0x02 }, f);

            using (Line line = new Line())
            using (OnlinePrinter p = new OnlinePrinter(app, line.Link, false))
            {
                // The heartbeat is expected to succeed with both the good and the corrupted reply;
                // only the error counter tells them apart.
                foreach (bool bGood in new[] { true, false })
                {
                    // Get_Heartbeat waits on the UI thread for the reply, so it is started with
                    // BeginInvoke and answered from this thread.
                    IAsyncResult r = app.Main.BeginInvoke((Func<bool>)(() => Common.Get_Heartbeat(5)));
                    Assert.Equal(Reply(0x11), line.Request());
                    byte[] reply = Reply(0x81);
                    if (!bGood)
                        reply[reply.Length - 1] ^= 0x5A;
                    line.Send(reply);
                    Assert.True((bool)app.Main.EndInvoke(r));
                    // The counter lives on the MCU copy across both passes, so it reads 1 after
                    // the bad reply.
                    Assert.Equal(bGood ? 0 : 1, p.Mcu.iCheckSumErrorCount);
                }

                // In the print loop's stream, a bad frame is counted too and the next one is read.
                byte[] bad = Reply(0x62, 2);
                // Only this frame's checksum is spoiled; the good frame follows in the same write.
                bad[bad.Length - 1] ^= 0x01;
                byte[] get = new byte[1024], buf = new byte[1024];
                int iBuf = 0, iGet = 0;
                // OnlinePrinter with bRead false does no read, so the port is opened here.
                app.Ui(() => p.Mcu.COMport.Open());
                line.Send(bad.Concat(Reply(0x62, 3)).ToArray());
                // The frame is copied into get from index 0, so get[5] is its first payload byte;
                // false comes back for a frame read, true only for a timeout.
                Assert.False(app.Ui(() => Common.bGetReply(p.Mcu.COMport, ref buf, ref iBuf, ref get, ref iGet, 2, null, null)));
                Assert.Equal(2, get[5]);
                // Only iGet is reset, so the next frame starts at index 0; buf and iBuf keep the
                // bytes read past the first frame.
                iGet = 0;
                Assert.False(app.Ui(() => Common.bGetReply(p.Mcu.COMport, ref buf, ref iBuf, ref get, ref iGet, 2, null, null)));
                Assert.Equal(3, get[5]);
                // One from the bad heartbeat reply, one from the bad stream frame.
                Assert.Equal(2, p.Mcu.iCheckSumErrorCount);
            }
        }

        [Fact]
        public void AReplySplitOverTwoReadsIsJoined()
        {
            using (Line line = new Line())
            using (OnlinePrinter p = new OnlinePrinter(app, line.Link, false))
            {
                // A command reply (Common.bRunCommand): the rest comes after the first read.
                p.Mcu.iFWIDClass = FWIDClass.ME_1_Series;
                // The firmware class was set by hand since no information read ran on this MCU
                // copy.
                IAsyncResult r = app.Main.BeginInvoke((Action)(() => Common.Get_Read_Factory_Calibration(p.Mcu)));
                // Index 4 of a request is its command byte.
                Assert.Equal(0x19, line.Request()[4]);
                // The payload 02 01 FF FE 03 lands in order in Calib_H, Calib_V,
                // Calib_Cutter_Half, Calib_Cutter_Full and Calib_Darkness.
                byte[] cali = Reply(0x89, 2, 1, 0xFF, 0xFE, 3);
                // The first write holds only FE 55 and the length 00 06, so the reader knows the
                // size but has none of the body for 300 ms.
                line.Send(cali.Take(4).ToArray());
                Thread.Sleep(300);
                line.Send(cali.Skip(4).ToArray());
                app.Main.EndInvoke(r);
                Assert.Equal(new byte[] { 2, 1, 0xFF, 0xFE, 3 },
                    new[] { p.Mcu.Calib_H, p.Mcu.Calib_V, p.Mcu.Calib_Cutter_Half, p.Mcu.Calib_Cutter_Full, p.Mcu.Calib_Darkness });
                Assert.Equal(0, p.Mcu.iCheckSumErrorCount);

                // The print loop's stream (Common.bGetReply): stray bytes, a whole frame and the head
                // of the next in one read, its tail in the next read.
                byte[] get = new byte[1024], buf = new byte[1024];
                int iBuf = 0, iGet = 0;
                byte[] schedule = Reply(0x63, 0, 7);
                app.Ui(() => p.Mcu.COMport.Open());
                // The stray FE is followed by another FE, not 55, so the reader must find the
                // frame at the second FE; the assert below expects no checksum error from this.
                line.Send(new byte[] { 0x00, 0xFE }.Concat(Reply(0x62, 2)).Concat(schedule.Take(3)).ToArray());
                // This call returns the 0x62 frame and keeps the first three bytes of the 0x63
                // frame for the next call.
                Assert.False(app.Ui(() => Common.bGetReply(p.Mcu.COMport, ref buf, ref iBuf, ref get, ref iGet, 2, null, null)));
                Assert.Equal(new byte[] { 0x62, 2 }, get.Skip(4).Take(2).ToArray());
                iGet = 0;
                // This call must wait for the tail, so it runs through BeginInvoke while the tail
                // is sent.
                IAsyncResult r2 = app.Main.BeginInvoke((Func<bool>)(() => Common.bGetReply(p.Mcu.COMport, ref buf, ref iBuf, ref get, ref iGet, 2, null, null)));
                Thread.Sleep(300);
                line.Send(schedule.Skip(3).ToArray());
                Assert.False((bool)app.Main.EndInvoke(r2));
                // The 0x63 frame comes out whole, its head from the earlier read and its tail from
                // this one.
                Assert.Equal(schedule, get.Take(schedule.Length).ToArray());
                Assert.Equal(0, p.Mcu.iCheckSumErrorCount);
            }
        }

        [Fact]
        public void InThePrintLoop_AHotHeadInTheSensorReplyIsReadWithoutADialog()
        {
            using (Line line = new Line())
            using (OnlinePrinter p = new OnlinePrinter(app, line.Link, false))
            using (AnsweredMessageBoxes boxes = new AnsweredMessageBoxes(app))
            {
                // ST 0: the wait for this segment ends at the full-cut finish.
                PR_Segment seg = new PR_Segment { BK = new[] { new PR_Block() } };
                app.Ui(() => p.Mcu.COMport.Open());
                // The first frame the segment send writes carries command 0x61.
                IAsyncResult r = app.Main.BeginInvoke((Action)(() => frm_Print.SendMCUOneSegment(seg, null, false, 5, null, null, null)));
                Assert.Equal(0x61, line.Request()[4]);
                // The 0xB5 sensor reply and the 0x62 finish frame come in one write, so the wait
                // must read past the first to reach the second.
                line.Send(Reply(0xB5, 0x08, 0, 0x03, 0x20).Concat(Reply(0x62, 5)).ToArray());
                // Waiting on the handle with a limit, instead of EndInvoke, fails the test rather
                // than hanging it.
                Assert.True(r.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)), "the segment's wait did not end");
                Assert.Equal(80.0, frm_Print.dTPHTemperature, 1);
                // With AnsweredMessageBoxes in place, an empty Seen shows no message box came up
                // for the hot head.
                Assert.Empty(boxes.Seen);
            }
        }

        [Fact]
        public void AReplyThatNeverCompletesEndsInATimeout()
        {
            using (Line line = new Line())
            using (OnlinePrinter p = new OnlinePrinter(app, line.Link, false))
            {
                // A command reply (Common.bRunCommand) that does not come: the reader goes on.
                IAsyncResult r = app.Main.BeginInvoke((Action)(() => Common.Get_Read_MCU_Information(p.Mcu)));
                Assert.Equal(0x15, line.Request()[4]);
                // EndInvoke returning shows the read gave up without an answer and raised nothing.
                app.Main.EndInvoke(r);

                // The print loop's stream (Common.bGetReply): a length field the bytes never fill.
                byte[] get = new byte[1024], buf = new byte[1024];
                int iBuf = 0, iGet = 0;
                app.Ui(() => p.Mcu.COMport.Open());
                // Length FF FF asks for 65535 + 5 bytes, more than the 1100 zeros sent and more
                // than the 1024-byte buffers, so this frame never completes.
                line.Send(new byte[] { 0xFE, 0x55, 0xFF, 0xFF }.Concat(new byte[1100]).ToArray());
                IAsyncResult r2 = app.Main.BeginInvoke((Func<bool>)(() => Common.bGetReply(p.Mcu.COMport, ref buf, ref iBuf, ref get, ref iGet, 1, null, null)));
                Assert.True(r2.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(10)), "bGetReply did not time out");
                // true marks the timeout, against false for each frame read in the other tests.
                Assert.True((bool)app.Main.EndInvoke(r2));
            }
        }
    }
}
