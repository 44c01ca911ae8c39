/*
 * A modal dialog that edits the repeat count of one segment, the one frm_Main.iSetMultiSeg points
 * at when it opens. Load takes its size and position from the size and location stored in
 * frm_Main, shows the current count with the text selected, and lays the controls out on a 980x960
 * design grid through Point_Calc and Size_Calc. OK checks the entry against 1..MAX_MULTIPLE before
 * it writes shared state and closes with DialogResult.OK. Cancel closes through its own
 * DialogResult and touches nothing.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Edits the repeat count (iMultiple) of segment frm_Main.iSetMultiSeg. The callers do nothing
    /// after it closes, so OK writes the count, the segment's count label and its total length
    /// itself.
    /// </summary>
    public class frm_Multiple : Form
    {
        /// <summary>
        /// Upper bound of the count. The text box's MaxLength of 3 already keeps typed input to
        /// three digits.
        /// </summary>
        private const int MAX_MULTIPLE = 999;

        private Label l_Msg;
        private TextBox t_Multiple;
        private Button b_OK;
        private Button b_Cancel;

        private System.ComponentModel.IContainer components = null;

        public frm_Multiple()
        {
            InitializeComponent();
        }

        void frm_Multiple_Load(object sender, EventArgs e)
        {
            // Same placement as the windows frm_Main opens: 96 % of its size, 2 % in from its
            // corner.
            if (frm_Main.frm_Main_Size.Width > 0)
            {
                // When frm_Main has not stored a width yet, the designer size is kept. Example: a
                // 1000x800 main window at 0,0 gives a 960x768 window at 20,16.
                Size = new Size(frm_Main.frm_Main_Size.Width * 96 / 100, frm_Main.frm_Main_Size.Height * 96 / 100);
                Location = new Point(frm_Main.frm_Main_Location.X + frm_Main.frm_Main_Size.Width * 2 / 100,
                                     frm_Main.frm_Main_Location.Y + frm_Main.frm_Main_Size.Height * 2 / 100);
            }
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));

            Text = "btn_RepeatNumber".Lang();
            // The segment number is shown 1-based, while iSetMultiSeg itself is 0-based.
            l_Msg.Text = "btn_RepeatNumber".Lang() + " #" + (frm_Main.iSetMultiSeg + 1) + " (1 - " + MAX_MULTIPLE + ")";
            t_Multiple.Text = frm_Main.stSeg[frm_Main.iSetMultiSeg].iMultiple.ToString();
            // With the old count selected, the first key typed replaces it.
            t_Multiple.SelectAll();
            b_OK.Text = "OK".Lang();
            b_Cancel.Text = "Cancel".Lang();

            // Layout comes after Size is set above, because Point_Calc and Size_Calc scale by the
            // current Size.
            l_Msg.Location = Point_Calc(100, 250);
            l_Msg.Size = Size_Calc(780, 80);
            t_Multiple.Location = Point_Calc(100, 350);
            t_Multiple.Size = Size_Calc(780, 60);
            b_OK.Location = Point_Calc(100, 600);
            b_OK.Size = Size_Calc(350, 100);
            b_Cancel.Location = Point_Calc(530, 600);
            b_Cancel.Size = Size_Calc(350, 100);
        }

        void b_OK_Click(object sender, EventArgs e)
        {
            int iVal;
            // Text that is not a number, zero, a negative or anything above MAX_MULTIPLE shows a
            // message and returns, so the window stays open for a new entry.
            if (!int.TryParse(t_Multiple.Text.Trim(), out iVal) || iVal < 1 || iVal > MAX_MULTIPLE)
            {
                MessageBox.Show("請輸入介於 1 和 " + MAX_MULTIPLE + " 的值");
                return;
            }

            int i = frm_Main.iSetMultiSeg;
            // The check above limits iVal to 1..999, so the conversion to ushort cannot overflow.
            frm_Main.stSeg[i].iMultiple = Convert.ToUInt16(iVal);
            frm_Main.p_Seg[i].l_Mul.Text = frm_Main.stSeg[i].iMultiple.ToString();
            // lCalc_TTL_PRLength_mmd10 (one segment times iMultiple) is what frm_Print adds up.
            frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[i]);
            // b_OK has no DialogResult of its own, so this assignment is what closes the modal
            // window.
            DialogResult = DialogResult.OK;
        }

        Point Point_Calc(int X, int Y)
        {
            // Maps a point on a 980x960 design grid onto the window, as frm_PreView does.
            return new Point(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        Size Size_Calc(int X, int Y)
        {
            // Example: in a 510x520 window a 780x80 design size becomes 780*490/980 = 390 by
            // 80*480/960 = 40.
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

        private void InitializeComponent()
        {
            this.l_Msg = new Label();
            this.t_Multiple = new TextBox();
            this.b_OK = new Button();
            this.b_Cancel = new Button();
            this.SuspendLayout();
            this.l_Msg.Name = "l_Msg";
            this.t_Multiple.MaxLength = 3;
            this.t_Multiple.Name = "t_Multiple";
            this.t_Multiple.TabIndex = 0;
            this.b_OK.Name = "b_OK";
            this.b_OK.TabIndex = 1;
            this.b_OK.UseVisualStyleBackColor = true;
            this.b_OK.Click += new EventHandler(this.b_OK_Click);
            this.b_Cancel.DialogResult = DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.TabIndex = 2;
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.b_OK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new Size(600, 350);
            this.Controls.Add(this.l_Msg);
            this.Controls.Add(this.t_Multiple);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Multiple";
            this.Text = "frm_Multiple";
            this.Load += new EventHandler(this.frm_Multiple_Load);
            this.ResumeLayout(false);
        }
    }
}
