/*
 * A modal dialog that asks for a segment number and fills it in with the current segment. Load
 * places and scales the window the same way as the other small dialogs. OK checks the text against
 * the current length of frm_Main.stSeg before it sets DialogResult.OK, and the caller reads the
 * accepted number through GetMsg once the dialog has closed. Cancel closes through its own
 * DialogResult and checks nothing.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Asks for a segment number to jump to (frm_Main, operation button 5). OK only closes the
    /// window when the number lies in 1..stSeg.Length; GetMsg() then returns it, still 1-based.
    /// </summary>
    public class frm_SelectSeg : Form
    {
        private Label l_Msg;
        private TextBox t_Seg;
        private Button b_OK;
        private Button b_Cancel;

        private System.ComponentModel.IContainer components = null;

        public frm_SelectSeg()
        {
            InitializeComponent();
        }

        public string GetMsg()
        {
            // The text is trimmed here, so the value the caller reads is the same string
            // b_OK_Click parsed.
            return t_Seg.Text.Trim();
        }

        void frm_SelectSeg_Load(object sender, EventArgs e)
        {
            // Same placement as the windows frm_Main opens: 96 % of its size, 2 % in from its
            // corner.
            if (frm_Main.frm_Main_Size.Width > 0)
            {
                // Example: frm_Main at 0,0 and 1200x900 gives a 1152x864 window at 24,18.
                Size = new Size(frm_Main.frm_Main_Size.Width * 96 / 100, frm_Main.frm_Main_Size.Height * 96 / 100);
                Location = new Point(frm_Main.frm_Main_Location.X + frm_Main.frm_Main_Size.Width * 2 / 100,
                                     frm_Main.frm_Main_Location.Y + frm_Main.frm_Main_Size.Height * 2 / 100);
            }
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));

            Text = "btn_SelectSegment".Lang();
            // The range is read from stSeg each time the window loads, so it follows the segment
            // list as it is now.
            l_Msg.Text = "btn_SelectSegment".Lang() + " (1 - " + frm_Main.stSeg.Length + ")";
            // iCurrentSegPtr is 0-based, hence the +1, so the box shows the number the user would
            // type.
            t_Seg.Text = (frm_Main.iCurrentSegPtr + 1).ToString();
            t_Seg.SelectAll();
            b_OK.Text = "OK".Lang();
            b_Cancel.Text = "Cancel".Lang();

            l_Msg.Location = Point_Calc(100, 250);
            l_Msg.Size = Size_Calc(780, 80);
            t_Seg.Location = Point_Calc(100, 350);
            t_Seg.Size = Size_Calc(780, 60);
            b_OK.Location = Point_Calc(100, 600);
            b_OK.Size = Size_Calc(350, 100);
            b_Cancel.Location = Point_Calc(530, 600);
            b_Cancel.Size = Size_Calc(350, 100);
        }

        void b_OK_Click(object sender, EventArgs e)
        {
            // The caller indexes stSeg with the number minus 1 without checking it, so only a
            // number inside the segment list closes the window with OK.
            int iVal;
            // With 3 segments, "0", "4" and "x" are refused while "3" is accepted. A refusal shows
            // a message and the window stays open.
            if (!int.TryParse(GetMsg(), out iVal) || iVal < 1 || iVal > frm_Main.stSeg.Length)
            {
                MessageBox.Show("請輸入介於 1 和 " + frm_Main.stSeg.Length + " 的值");
                return;
            }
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
            // Example: in a 510x520 window a 350x100 button becomes 350*490/980 = 175 by
            // 100*480/960 = 50.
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
            this.t_Seg = new TextBox();
            this.b_OK = new Button();
            this.b_Cancel = new Button();
            this.SuspendLayout();
            this.l_Msg.Name = "l_Msg";
            this.t_Seg.MaxLength = 5;
            this.t_Seg.Name = "t_Seg";
            this.t_Seg.TabIndex = 0;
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
            this.Controls.Add(this.t_Seg);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SelectSeg";
            this.Text = "frm_SelectSeg";
            this.Load += new EventHandler(this.frm_SelectSeg_Load);
            this.ResumeLayout(false);
        }
    }
}
