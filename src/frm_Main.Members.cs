using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows.Forms;

namespace BriroNix
{
    public partial class frm_Main : Form
    {
        /// <summary>
        /// The program's version string as the back-end reporting reads it.
        /// </summary>
        public static readonly string sSoftwareDateVer = s_Ver;

        private void MessageBoxShowError(string sMsg)
        {
            Common.MessageBoxShowError(sMsg);
        }

        /// <summary>
        /// How many copies of this program started before this one, so that copies started
        /// together scan the ports one after another.
        /// </summary>
        private static int nTHPorc()
        {
            Process me = Process.GetCurrentProcess();
            int n = 0;
            foreach (Process p in Process.GetProcessesByName(me.ProcessName))
            {
                try
                {
                    if (p.Id != me.Id && p.StartTime < me.StartTime)
                        n++;
                }
                catch (Exception)
                {
                }
            }
            return n;
        }

        /// <summary>
        /// Whether the serial port sCOMName belongs to a USB device; if so, the MCU's interface
        /// type becomes USB (bit 0).
        /// </summary>
        private static bool bFullComputerDevicesCOMContainsUSB(string sCOMName, MCU mcu)
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity");
            foreach (ManagementObject device in searcher.Get())
            {
                string sName = Convert.ToString(device["Name"]);
                string sPNPDeviceID = Convert.ToString(device["PNPDeviceID"]);
                if (sName.Contains("(" + sCOMName + ")") && sPNPDeviceID.ToUpper().Contains("USB"))
                {
                    mcu.bIFType = frm_Print.bit_mask[0];
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rescans the ports when a device is plugged in or removed.
        /// </summary>
        private void AddUsbDectionEvent()
        {
            scope = new ManagementScope("root\\CIMV2");
            watcherQuery = new WqlEventQuery("SELECT * FROM Win32_DeviceChangeEvent WHERE EventType = 2 OR EventType = 3");
            watchingObect = new ManagementEventWatcher(scope, watcherQuery);
            watchingObect.EventArrived += new EventArrivedEventHandler((sender, e) => MCU_INIT("USB Device Change"));
            watchingObect.Start();
        }

        /// <summary>
        /// The smallest rectangle that holds every dark pixel (red below 0x40) of bmp within sz.
        /// An all-white bitmap gives an empty rectangle.
        /// </summary>
        public static void CalcBitmapBound(Bitmap bmp, Size sz, ref Rectangle rcBound)
        {
            int left = sz.Width, top = sz.Height, right = -1, bottom = -1;
            for (int y = 0; y < sz.Height; y++)
                for (int x = 0; x < sz.Width; x++)
                    if (bmp.GetPixel(x, y).R < 0x40)
                    {
                        if (x < left) left = x;
                        if (x > right) right = x;
                        if (y < top) top = y;
                        if (y > bottom) bottom = y;
                    }
            rcBound = right < 0 ? Rectangle.Empty : Rectangle.FromLTRB(left, top, right + 1, bottom + 1);
        }

        /// <summary>
        /// Draws a text segment into OneSeg.bmp: black ink on a transparent ground (inverse turns
        /// that round), one row per line, each line in its printer or PC font at the height the
        /// violation check chose, with the width factor, the character and line spacing, the
        /// U/D superscript and subscript attributes, the orientation, the alignment and the
        /// frame. The drawn size becomes the segment's measured print size. bScreen draws
        /// anti-aliased for the editor, otherwise one bit per pixel for the printer.
        /// </summary>
        public static void GenSegBitmap_RUN(ref struct_Seg OneSeg, bool bScreen)
        {
            string sText = OneSeg.sText ?? "";
            string sAttrib = (OneSeg.sTextAttrib ?? "").PadRight(sText.Length, '-');
            string[] sLines = sText.Split('\n');
            int nLines = Math.Min(sLines.Length, OneSeg.Line.Length);
            int[] iLineH = new int[nLines];
            int[] iLineW = new int[nLines];
            Bitmap[] bmpLines = new Bitmap[nLines];
            int iPos = 0;
            for (int l = 0; l < nLines; l++)
            {
                string sLine = sLines[l].Replace("\r", "");
                bmpLines[l] = GenLineBitmap(sLine, sAttrib.Substring(iPos, sLine.Length), OneSeg.Line[l], OneSeg.iCharHV, bScreen);
                iPos += sLines[l].Length + 1;
                iLineW[l] = bmpLines[l].Width;
                iLineH[l] = bmpLines[l].Height;
            }
            int iBodyW = Math.Max(1, iLineW.DefaultIfEmpty(0).Max());
            int iBodyH = Math.Max(1, iLineH.Sum() + Math.Max(0, nLines - 1) * OneSeg.iCharVSpace);
            int iExW = OneSeg.iBorder == 0 ? 0 : OneSeg.iW_Ex;
            int iExH = OneSeg.iBorder == 0 ? 0 : OneSeg.iH_Ex;
            Bitmap bmp = new Bitmap(iBodyW + iExW, iBodyH + iExH, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                int y = (OneSeg.iBorder == 1) ? 0 : iExH / 2;
                for (int l = 0; l < nLines; l++)
                {
                    int x = iExW / 2;
                    if (stSet.iAlign == 1)
                        x += (iBodyW - iLineW[l]) / 2;
                    else if (stSet.iAlign == 2)
                        x += iBodyW - iLineW[l];
                    g.DrawImageUnscaled(bmpLines[l], x, y);
                    y += iLineH[l] + OneSeg.iCharVSpace;
                    bmpLines[l].Dispose();
                }
                DrawBorder(g, OneSeg.iBorder, bmp.Width, bmp.Height);
            }
            if (OneSeg.iInverse != 0)
                for (int py = 0; py < bmp.Height; py++)
                    for (int px = 0; px < bmp.Width; px++)
                        bmp.SetPixel(px, py, Color.FromArgb(255 - bmp.GetPixel(px, py).A, Color.Black));
            if (OneSeg.iCharHV == 2)
                bmp.RotateFlip(RotateFlipType.Rotate270FlipNone);

            OneSeg.bmp = bmp;
            OneSeg.iCalc_ActualPrintLength_pixel = Convert.ToUInt16(bmp.Width);
            OneSeg.iCalc_ActualPrintHeight_pixel = Convert.ToUInt16(bmp.Height);
            OneSeg.iCalc_SegLength = Convert.ToUInt16((bmp.Width + iMARGIN_PIXEL_LR * 2) * 254F / Common.iDPI);
            if (OneSeg.iSegLength == 0)
            {
                OneSeg.lCalc_OneSeg_PRLength_mmd10 = Math.Max(OneSeg.iCalc_SegLength, stSet.iSegLength_Min);
                OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_OneSeg_PRLength_mmd10 * OneSeg.iMultiple;
                if (sAttrib.IndexOf("N") != -1)
                    OneSeg.lCalc_TTL_PRLength_mmd10 = OneSeg.lCalc_TTL_PRLength_mmd10 * OneSeg.iCalc_ContMul;
            }
        }

        /// <summary>
        /// One line of a segment, each character in its own cell: printer-font cells are as wide
        /// as the font table says (full height for codes above 126), PC-font cells as wide as the
        /// character measures; the width setting scales them by 0.75, 1 or 1.5. Orientation 1
        /// turns each character a quarter round in a square cell.
        /// </summary>
        private static Bitmap GenLineBitmap(string sLine, string sAttrib, struct_SegLine Line, ushort iCharHV, bool bScreen)
        {
            int iH = Line.iCalc_FontHeight != 0 ? Line.iCalc_FontHeight : (Line.iFontHeight != 0 ? Line.iFontHeight : stFontHeight.iItemValue[N_FONTS - 1]);
            float fWidth = Line.iFontWidth == 0 ? 0.75F : (Line.iFontWidth == 2 ? 1.5F : 1F);
            FontStyle style = (Line.iBold != 0 ? FontStyle.Bold : FontStyle.Regular) | (Line.iItalic != 0 ? FontStyle.Italic : FontStyle.Regular);
            FontFamily family = Line.sFontName != null ? new FontFamily(Line.sFontName) : FontFamily.GenericSansSerif;
            int[] iCharH = new int[sLine.Length];
            int[] iCharW = new int[sLine.Length];
            Font[] fonts = new Font[sLine.Length];
            using (Bitmap bmpMeasure = new Bitmap(1, 1))
            using (Graphics gMeasureLine = Graphics.FromImage(bmpMeasure))
                for (int i = 0; i < sLine.Length; i++)
                {
                    int h = iH;
                    int w = stFontHeight.iItemValue2[iGetstSetupItemSelectedIndex(stFontHeight, Convert.ToUInt16(iH))];
                    if (sAttrib[i] == 'U' || sAttrib[i] == 'D')
                    {
                        int nSub = iSubFont_Number[N_FONTS - iGetstSetupItemSelectedIndex(stFontHeight, Convert.ToUInt16(iH))];
                        h = stFontHeight.iItemValue[N_FONTS - nSub];
                        w = stFontHeight.iItemValue2[N_FONTS - nSub];
                    }
                    fonts[i] = new Font(family, Math.Max(1, h) * 0.85F, style, GraphicsUnit.Pixel);
                    if (Line.sFontName != null)
                        w = (int)Math.Ceiling(gMeasureLine.MeasureString(sLine.Substring(i, 1), fonts[i], PointF.Empty, StringFormat.GenericTypographic).Width);
                    else if (sLine[i] > 126)
                        w = h;
                    iCharH[i] = h;
                    iCharW[i] = iCharHV == 1 ? h : Math.Max(1, (int)(w * fWidth));
                }
            int iWidth = Math.Max(1, iCharW.Sum() + Math.Max(0, sLine.Length - 1) * Line.iCharHSpace);
            Bitmap bmp = new Bitmap(iWidth, Math.Max(1, iH), PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Transparent);
                g.TextRenderingHint = bScreen ? TextRenderingHint.AntiAlias : TextRenderingHint.SingleBitPerPixelGridFit;
                int x = 0;
                for (int i = 0; i < sLine.Length; i++)
                {
                    int y = sAttrib[i] == 'D' ? iH - iCharH[i] : 0;
                    g.ResetTransform();
                    g.TranslateTransform(x, y);
                    if (iCharHV == 1)
                    {
                        g.TranslateTransform(0, iCharH[i]);
                        g.RotateTransform(-90);
                    }
                    else
                        g.ScaleTransform(fWidth, 1);
                    g.DrawString(sLine.Substring(i, 1), fonts[i], Brushes.Black, 0, 0, StringFormat.GenericTypographic);
                    x += iCharW[i] + Line.iCharHSpace;
                    fonts[i].Dispose();
                }
            }
            return bmp;
        }

        /// <summary>
        /// The frame types of stBorder: 1 underline, 2 square, 3 rounded box, 4 cut-corner box,
        /// 5 double arrow, 6 right arrow, 7 left arrow; drawn iFrame_Width thick at the edge.
        /// </summary>
        private static void DrawBorder(Graphics g, ushort iBorder, int w, int h)
        {
            if (iBorder == 0)
                return;
            float t = Math.Max(1, (int)iFrame_Width);
            float l = t / 2, r = w - t / 2, top = t / 2, b = h - t / 2, m = h / 2F, e = Math.Min(h / 2F, w / 4F);
            using (Pen pen = new Pen(Color.Black, t))
            using (GraphicsPath path = new GraphicsPath())
            {
                switch (iBorder)
                {
                    case 1:
                        g.DrawLine(pen, 0, b, w, b);
                        return;
                    case 3:
                        path.AddArc(l, top, b - top, b - top, 90, 180);
                        path.AddArc(r - (b - top), top, b - top, b - top, 270, 180);
                        path.CloseFigure();
                        break;
                    case 4:
                        path.AddPolygon(new[] { new PointF(l + e / 2, top), new PointF(r - e / 2, top), new PointF(r, top + e / 2), new PointF(r, b - e / 2), new PointF(r - e / 2, b), new PointF(l + e / 2, b), new PointF(l, b - e / 2), new PointF(l, top + e / 2) });
                        break;
                    case 5:
                        path.AddPolygon(new[] { new PointF(l + e, top), new PointF(r - e, top), new PointF(r, m), new PointF(r - e, b), new PointF(l + e, b), new PointF(l, m) });
                        break;
                    case 6:
                        path.AddPolygon(new[] { new PointF(l, top), new PointF(r - e, top), new PointF(r, m), new PointF(r - e, b), new PointF(l, b) });
                        break;
                    case 7:
                        path.AddPolygon(new[] { new PointF(l + e, top), new PointF(r, top), new PointF(r, b), new PointF(l + e, b), new PointF(l, m) });
                        break;
                    default:
                        path.AddRectangle(RectangleF.FromLTRB(l, top, r, b));
                        break;
                }
                g.DrawPath(pen, path);
            }
        }
    }
}
