/*
 * Lets the user give a 1-based range of segments and, on OK, writes one Setup item from the
 * current segment into each other segment in that range. Load sizes the window from frm_Main's
 * stored size and location, fills the texts through Lang(), and then places the controls with
 * Point_Calc and Size_Calc, which read the window Size set just before. b_OK_Click checks the
 * range and then calls CopyItem for each target, passing frm_Setup's current page and selected
 * index. CopyItem writes straight into frm_Main.stSeg through ref.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Opened by the Range button in Setup (frm_Setup.b_Range_Click) for the per-segment items.
    /// Setup's handlers change the current segment only; OK here copies the value of the item
    /// selected on the Setup page from the current segment to every segment from the first to the
    /// last number asked for (1-based). frm_Main rechecks all segments after Setup closes.
    /// </summary>
    public class frm_SetupRange : Form
    {
        private Label l_Msg;
        private TextBox t_From;
        private Label l_To;
        private TextBox t_To;
        private Button b_OK;
        private Button b_Cancel;

        private System.ComponentModel.IContainer components = null;

        public frm_SetupRange()
        {
            InitializeComponent();
        }

        void frm_SetupRange_Load(object sender, EventArgs e)
        {
            // Same placement as the windows frm_Main opens: 96 % of its size, 2 % in from its
            // corner.
            if (frm_Main.frm_Main_Size.Width > 0)
            {
                // When the stored width is 0, the window keeps its designer size. For example, a
                // 1000x800 main window gives a 960x768 window placed 20 and 16 pixels in from its
                // corner.
                Size = new Size(frm_Main.frm_Main_Size.Width * 96 / 100, frm_Main.frm_Main_Size.Height * 96 / 100);
                Location = new Point(frm_Main.frm_Main_Location.X + frm_Main.frm_Main_Size.Width * 2 / 100,
                                     frm_Main.frm_Main_Location.Y + frm_Main.frm_Main_Size.Height * 2 / 100);
            }
            // The font follows the window height, so it must come after Size is set. A height of
            // 700 gives 20 pt.
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));

            Text = "Set_Length_Range".Lang();
            l_Msg.Text = "Set_Length_Seg".Lang() + " (1 - " + frm_Main.stSeg.Length + ")";
            // iCurrentSegPtr is 0-based, so segment index 0 shows as 1 in both boxes.
            t_From.Text = t_To.Text = (frm_Main.iCurrentSegPtr + 1).ToString();
            t_From.SelectAll();
            l_To.Text = "-";
            b_OK.Text = "OK".Lang();
            b_Cancel.Text = "Cancel".Lang();

            // The layout comes last because Point_Calc and Size_Calc scale by the current Size.
            l_Msg.Location = Point_Calc(100, 250);
            l_Msg.Size = Size_Calc(780, 80);
            t_From.Location = Point_Calc(100, 350);
            t_From.Size = Size_Calc(350, 60);
            l_To.Location = Point_Calc(450, 350);
            l_To.Size = Size_Calc(80, 60);
            t_To.Location = Point_Calc(530, 350);
            t_To.Size = Size_Calc(350, 60);
            b_OK.Location = Point_Calc(100, 600);
            b_OK.Size = Size_Calc(350, 100);
            b_Cancel.Location = Point_Calc(530, 600);
            b_Cancel.Size = Size_Calc(350, 100);
        }

        void b_OK_Click(object sender, EventArgs e)
        {
            int iFrom, iTo;
            // Non-numbers, a first value below 1, a last value above the segment count, or a
            // reversed range such as 3 to 2 are all rejected. The dialog then stays open because
            // DialogResult is not set.
            if (!int.TryParse(t_From.Text.Trim(), out iFrom) || !int.TryParse(t_To.Text.Trim(), out iTo)
                || iFrom < 1 || iTo > frm_Main.stSeg.Length || iFrom > iTo)
            {
                MessageBox.Show("請輸入介於 1 和 " + frm_Main.stSeg.Length + " 的值");
                return;
            }
            struct_Seg stCurrent = frm_Main.stSeg[frm_Main.iCurrentSegPtr];
            // j is 0-based: a range of 2 to 4 visits j = 1, 2 and 3. The current segment is
            // skipped because it is the source.
            for (int j = iFrom - 1; j < iTo; j++)
                if (j != frm_Main.iCurrentSegPtr)
                    CopyItem(frm_Setup.iSetupPage, frm_Setup.stS[frm_Setup.iSetupPage].iSelectIndex, stCurrent, ref frm_Main.stSeg[j]);
            // Setting DialogResult closes the modal dialog and reports OK to the caller.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Copies the fields that the Setup handler of item iItem on page iPage writes for the
        /// current segment. A segment with more lines than the source takes its last line's values.
        /// </summary>
        static void CopyItem(int iPage, int iItem, struct_Seg stFrom, ref struct_Seg stTo)
        {
            // Item and page pairs not named here change no segment-level field. Page 1 item 5 also
            // copies line fields in the loop below.
            if (iPage == 0 && iItem == 1)
                stTo.iSegLength = stFrom.iSegLength;
            else if (iPage == 0 && iItem == 7)
                stTo.iCharVSpace = stFrom.iCharVSpace;
            else if (iPage == 0 && iItem == 8)
                stTo.iCharHV = stFrom.iCharHV;
            else if (iPage == 0 && iItem == 9)
                stTo.iBorder = stFrom.iBorder;
            else if (iPage == 1 && iItem == 5)
                stTo.iInverse = stFrom.iInverse;

            // The loop runs over the target's lines, so the target keeps its own line count.
            for (int i = 0; i < stTo.Line.Length; i++)
            {
                struct_SegLine stLine = stFrom.Line[Math.Min(i, stFrom.Line.Length - 1)];
                if (iPage == 0 && iItem == 2)
                {
                    stTo.Line[i].iFontHeight = stLine.iFontHeight;
                    stTo.Line[i].CSFS = stLine.CSFS;
                }
                else if (iPage == 0 && iItem == 3)
                    stTo.Line[i].iFontWidth = stLine.iFontWidth;
                else if (iPage == 0 && iItem == 6)
                    stTo.Line[i].iCharHSpace = stLine.iCharHSpace;
                else if (iPage == 1 && iItem == 5)
                {
                    stTo.Line[i].sFontName = stLine.sFontName;
                    stTo.Line[i].iBold = stLine.iBold;
                    stTo.Line[i].iItalic = stLine.iItalic;
                }
            }
        }

        /// <summary>
        /// With a 1000x1000 window, design point (100, 250) maps to (100, 250).
        /// </summary>
        Point Point_Calc(int X, int Y)
        {
            // Maps a point on a 980x960 design grid onto the window, as frm_PreView does.
            return new Point(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        Size Size_Calc(int X, int Y)
        {
            return new Size(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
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
        /// AcceptButton makes Enter run the range check. CancelButton makes Esc close the dialog
        /// with DialogResult.Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.l_Msg = new Label();
            this.t_From = new TextBox();
            this.l_To = new Label();
            this.t_To = new TextBox();
            this.b_OK = new Button();
            this.b_Cancel = new Button();
            this.SuspendLayout();
            this.l_Msg.Name = "l_Msg";
            this.t_From.MaxLength = 5;
            this.t_From.Name = "t_From";
            this.t_From.TabIndex = 0;
            this.l_To.Name = "l_To";
            this.l_To.TextAlign = ContentAlignment.MiddleCenter;
            this.t_To.MaxLength = 5;
            this.t_To.Name = "t_To";
            this.t_To.TabIndex = 1;
            this.b_OK.Name = "b_OK";
            this.b_OK.TabIndex = 2;
            this.b_OK.UseVisualStyleBackColor = true;
            this.b_OK.Click += new EventHandler(this.b_OK_Click);
            this.b_Cancel.DialogResult = DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.TabIndex = 3;
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.b_OK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new Size(600, 350);
            this.Controls.Add(this.l_Msg);
            this.Controls.Add(this.t_From);
            this.Controls.Add(this.l_To);
            this.Controls.Add(this.t_To);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SetupRange";
            this.Text = "frm_SetupRange";
            this.Load += new EventHandler(this.frm_SetupRange_Load);
            this.ResumeLayout(false);
        }
    }
}
