/*
 * Shows a scrollable, top-down list of cards, one per entry in frm_Main.stSeg. Each card shows its
 * position number, its iMultiple value, a text from frm_Main.sGenSeqString and its bitmap on a
 * white backing. On Load the form first takes a 1024:600 shape, then places the flow panel, then
 * builds the cards. Every location and size goes through Point_Calc and Size_Calc, which map a 980
 * by 960 design grid onto the current form size.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace BriroNix
{
    public class frm_PreView : Form
    {
        /// <summary>
        /// Parallel arrays that p_Seg_Add resizes together; entry i of every array belongs to card
        /// i, and pp_Bgd and pp_Bmp are named with that index.
        /// </summary>
        Panel [] p_Seg = new Panel [0];
        Label [] pl_Num = new Label[0];
        Label[] pl_Seq = new Label[0];
        Label[] pl_Mul = new Label[0];
        PictureBox[] pp_Bgd = new PictureBox [0];
        PictureBox [] pp_Bmp = new PictureBox[0];
        Font fLabelFont;

        private FlowLayoutPanel flp_PreView;

        private System.ComponentModel.IContainer components = null;

        public frm_PreView()
        {
            InitializeComponent();
        }
        void frm_PreView_Load(object sender, EventArgs e)
        {
            this.SuspendLayout();
            flp_PreView = new FlowLayoutPanel();
            flp_PreView.AutoScroll = true;
            flp_PreView.FlowDirection = FlowDirection.TopDown;
            flp_PreView.Name = "flp_PreView";
            this.Controls.Add(flp_PreView);
            // Sizing the form must come before the flow panel and card layout, since Point_Calc
            // and Size_Calc read this.Size.
            frm_Print_PreView(sender, e);

            // Created before the card loop because each new number and multiple label takes this
            // font.
            fLabelFont = new Font(this.Font.Name, 16);

            for (int i = 0; i < frm_Main.stSeg.Length; i++)
            {
                p_Seg_Add();
            }
            this.ResumeLayout(false);
        }
        void p_Seg_Add()
        {
            // Appends at the end, so iPosi equals the new index and the image loop in the overload
            // runs zero times.
            p_Seg_Add(p_Seg.Count());
        }
        void p_Seg_Add(int iPosi)
        {
            int iCount = p_Seg.Count();
            int iNewCount;

            Array.Resize(ref p_Seg, iCount + 1);
            Array.Resize(ref pl_Num, iCount + 1);
            Array.Resize(ref pl_Mul, iCount + 1);
            Array.Resize(ref pl_Seq, iCount + 1);
            Array.Resize(ref pp_Bgd, iCount + 1);
            Array.Resize(ref pp_Bmp, iCount + 1);
            iNewCount = p_Seg.Count();

            p_Seg[iCount] = new Panel();
            pl_Num[iCount] = new Label();
            pl_Mul[iCount] = new Label();
            pl_Seq[iCount] = new Label();
            pp_Bgd[iCount] = new PictureBox();
            pp_Bmp[iCount] = new PictureBox();

            this.flp_PreView.Controls.Add(this.p_Seg[iCount]);
            this.p_Seg[iCount].Controls.Add(this.pl_Num[iCount]);
            this.p_Seg[iCount].Controls.Add(this.pl_Mul[iCount]);
            this.p_Seg[iCount].Controls.Add(this.pl_Seq[iCount]);
            this.p_Seg[iCount].Controls.Add(this.pp_Bgd[iCount]);
            this.p_Seg[iCount].Controls.Add(this.pp_Bmp[iCount]);
            // Setting Parent moves the bitmap box from the panel into the white box, so its
            // Location from p_Seg_Resize is measured inside that box.
            pp_Bmp[iCount].Parent = pp_Bgd[iCount];

            pp_Bgd[iCount].BackColor = Color.White;
            pp_Bmp[iCount].SizeMode = PictureBoxSizeMode.Zoom;
            pp_Bgd[iCount].Name = iCount.ToString();
            pp_Bmp[iCount].Name = iCount.ToString();

            pl_Num[iCount].BackColor = Color.Transparent;
            pl_Num[iCount].TextAlign = ContentAlignment.MiddleRight;
            pl_Num[iCount].Text = (iCount + 1).ToString();
            pl_Num[iCount].Font = fLabelFont;
            pl_Mul[iCount].BackColor = Color.Transparent;
            pl_Mul[iCount].AutoSize = true;
            pl_Mul[iCount].TextAlign = ContentAlignment.MiddleCenter;
            pl_Mul[iCount].Text = frm_Main.stSeg[iCount].iMultiple.ToString();
            pl_Mul[iCount].Font = fLabelFont;
            pl_Seq[iCount].BackColor = Color.Transparent;
            pl_Seq[iCount].Text = frm_Main.sGenSeqString(iCount);
            pl_Seq[iCount].AutoSize = true;

            p_Seg_Resize(iCount);

            // Gives card iPosi its bitmap, then reassigns images for every later index counting
            // down; with iCount 2, iNewCount is 3 and iPosi 2, so m starts at 2 and the loop stops
            // at once.
            pp_Bmp[iPosi].BackColor = Color.White;
            pp_Bmp[iPosi].Image = frm_Main.stSeg[iPosi].bmp;
            for (int m = iNewCount - 1; m > iPosi; m--)
            {
                pp_Bmp[m].Image = frm_Main.stSeg[m].bmp;
            }

        }

        void frm_Print_PreView(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Normal)
            {
                // Width follows height at 1024:600, so a 600-pixel height gives a width of 1024; a
                // maximized form keeps its size.
                this.Size = new Size(this.Size.Height * 1024 / 600, this.Size.Height);
            }

            this.flp_PreView.Location = Point_Calc(10, 0);
            this.flp_PreView.Size = Size_Calc(980, 960);
        }

        void p_Seg_Resize(int i)
        {
            // FlowLayoutPanel places its children itself, so this location is superseded by the
            // flow order; the sizes set here decide each card's footprint.
            this.p_Seg[i].Location = Point_Calc(0, 0);
            this.p_Seg[i].Size = Size_Calc(320, 175);
            this.pp_Bgd[i].Location = Point_Calc(60, 30);
            this.pp_Bgd[i].Size = Size_Calc(240, 115);
            this.pp_Bmp[i].Location = Point_Calc(20, 10);
            this.pp_Bmp[i].Size = Size_Calc(210, 95);
            this.pl_Num[i].Location = Point_Calc(0, 70);
            this.pl_Num[i].Size = Size_Calc(60, 50);
            this.pl_Mul[i].Location = Point_Calc(300, 70);
            this.pl_Mul[i].Size = Size_Calc(40, 50);
            this.pl_Seq[i].Location = Point_Calc(50, 150);
            this.pl_Seq[i].Size = Size_Calc(320, 50);
        }
        /// <summary>
        /// Wired to Resize in InitializeComponent but empty, so cards keep the sizes computed
        /// during Load.
        /// </summary>
        void frm_PreView_Resize(object sender, EventArgs e)
        {
        }

        Point Point_Calc(int X, int Y)
        {
            // Scales X by (Width-20)/980 and Y by (Height-40)/960, multiplying before the integer
            // division; at a 1000 by 1000 form both factors are 1, so (60,30) stays (60,30), and
            // at 1980 wide X doubles to 120.
            return new Point(X * (this.Size.Width - 20) / 980, Y * (this.Size.Height - 40) / 960);
        }

        Size Size_Calc(int X, int Y)
        {
            // Uses the same scale as Point_Calc, so sizes stay in proportion with positions.
            return new Size(X * (this.Size.Width - 20) / 980, Y * (this.Size.Height - 40) / 960);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the base form properties and hooks the Load and Resize handlers; all child controls
        /// are built later in frm_PreView_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 261);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_PreView";
            this.Text = "frm_PreView";
            this.Load += new EventHandler(this.frm_PreView_Load);
            this.Resize += new EventHandler(this.frm_PreView_Resize);
            this.ResumeLayout(false);
        }
    }
}
