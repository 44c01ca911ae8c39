using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Opened by the Range button in Setup (frm_Setup.b_Range_Click). Setup applies every change
    /// to the current segment only and reads nothing back from this window, so it only says so
    /// ("lbl_UnderConstruction") and closes.
    /// </summary>
    public class frm_SetupRange : Form
    {
        private Label l_Msg;
        private Button b_OK;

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
                Size = new Size(frm_Main.frm_Main_Size.Width * 96 / 100, frm_Main.frm_Main_Size.Height * 96 / 100);
                Location = new Point(frm_Main.frm_Main_Location.X + frm_Main.frm_Main_Size.Width * 2 / 100,
                                     frm_Main.frm_Main_Location.Y + frm_Main.frm_Main_Size.Height * 2 / 100);
            }
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));

            Text = "Set_Length_Range".Lang();
            l_Msg.Text = "lbl_UnderConstruction".Lang();
            b_OK.Text = "OK".Lang();

            l_Msg.Location = Point_Calc(100, 250);
            l_Msg.Size = Size_Calc(780, 80);
            b_OK.Location = Point_Calc(315, 600);
            b_OK.Size = Size_Calc(350, 100);
        }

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

        private void InitializeComponent()
        {
            this.l_Msg = new Label();
            this.b_OK = new Button();
            this.SuspendLayout();
            this.l_Msg.Name = "l_Msg";
            this.l_Msg.TextAlign = ContentAlignment.MiddleCenter;
            this.b_OK.DialogResult = DialogResult.OK;
            this.b_OK.Name = "b_OK";
            this.b_OK.TabIndex = 0;
            this.b_OK.UseVisualStyleBackColor = true;
            this.AcceptButton = this.b_OK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.b_OK;
            this.ClientSize = new Size(600, 350);
            this.Controls.Add(this.l_Msg);
            this.Controls.Add(this.b_OK);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SetupRange";
            this.Text = "frm_SetupRange";
            this.Load += new EventHandler(this.frm_SetupRange_Load);
            this.ResumeLayout(false);
        }
    }
}
