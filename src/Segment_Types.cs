using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// One label segment as the editor keeps it: its text with one attribute character per
    /// character, its lines, and the sizes that the renderer and the violation checks work out.
    /// </summary>
    public struct struct_Seg
    {
        public string sText;
        public string sTextAttrib;
        public string sContStart;
        public string sContStop;
        public struct_SegLine[] Line;
        public bool bViolation;
        public Bitmap bmp;
        public ushort iBorder;
        public ushort iCharHV;
        public ushort iCharVSpace;
        public ushort iContStep;
        public ushort iContType;
        public ushort iInverse;
        public ushort iMultiple;
        public ushort iSegLength;
        public ushort iH_Ex;
        public ushort iW_Ex;
        public ushort iCalc_nLine;
        public ushort iCalc_nLineMAX;
        public ushort iCalc_ContMAXDigit;
        public ushort iCalc_ContMul;
        public ushort iCalc_SegLength;
        public ushort iCalc_ActualPrintHeight_pixel;
        public ushort iCalc_ActualPrintLength_pixel;
        public uint lCalc_OneSeg_PRLength_mmd10;
        public uint lCalc_TTL_PRLength_mmd10;
    }

    /// <summary>
    /// One line of a segment. sFontName null means the printer's own font.
    /// </summary>
    public struct struct_SegLine
    {
        public ushort CSFS;
        public ushort iFontName;
        public ushort iFontHeight;
        public ushort iFontWidth;
        public ushort iCharHSpace;
        public ushort iCalc_FontHeight;
        public ushort iCalc_LineLength_pixel;
        public ushort iBold;
        public ushort iItalic;
        public string sFontName;
    }

    /// <summary>
    /// The settings of the whole label set.
    /// </summary>
    public struct struct_Set
    {
        public ushort iPrintType;
        public ushort MS;
        public ushort iPrintHeight;
        public ushort iHCutMethod;
        public ushort iDuplMethod;
        public ushort i69Mode;
        public ushort iDensity;
        public ushort iAlign;
        public ushort iPrintSpeed;
        public ushort iSegLength_Min;
    }

    /// <summary>
    /// The controls of one segment in the editor list.
    /// </summary>
    public class p_Seg
    {
        public Panel Seg;
        public Label l_Num;
        public Label l_Mul;
        public Label l_Seq;
        public PictureBox p_Mul;
        public PictureBox p_Bgd;
        public PictureBox p_Bmp;
    }

    public enum p_OP
    {
        print = 0
    }

    public delegate void SetTextCallback(Control control, object value);
}
