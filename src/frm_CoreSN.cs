using ExtensionMethods;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Sets the printer's core (mechanism) serial, opened from the printer label in frm_Main's
    /// status bar (only with bSetCORESNEnable and a registered printer). OK stores it in
    /// Common.MCU.sCORESN, in the database (MCUID.CORESN) and in the printer
    /// (Set_Factory_Device_Information 0x27), then reads the printer back (0x28) so
    /// sMechnismSN shows the new serial. The caller colours its label from sCORESN after OK.
    /// </summary>
    public class frm_CoreSN : Form
    {
        // The printer keeps the core serial in a 16-byte ASCII field.
        private const int MAX_CORESN = 16;

        private Label l_Msg;
        private TextBox t_CoreSN;
        private Button b_OK;
        private Button b_Cancel;

        private System.ComponentModel.IContainer components = null;

        public frm_CoreSN()
        {
            InitializeComponent();
        }

        void frm_CoreSN_Load(object sender, EventArgs e)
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

            // The status label this window belongs to says "機芯序號" without translation.
            Text = "機芯序號";
            l_Msg.Text = "機芯序號";
            t_CoreSN.Text = Common.MCU.sCORESN ?? "";
            t_CoreSN.SelectAll();
            b_OK.Text = "OK".Lang();
            b_Cancel.Text = "Cancel".Lang();

            l_Msg.Location = Point_Calc(100, 250);
            l_Msg.Size = Size_Calc(780, 80);
            t_CoreSN.Location = Point_Calc(100, 350);
            t_CoreSN.Size = Size_Calc(780, 60);
            b_OK.Location = Point_Calc(100, 600);
            b_OK.Size = Size_Calc(350, 100);
            b_Cancel.Location = Point_Calc(530, 600);
            b_Cancel.Size = Size_Calc(350, 100);
        }

        void b_OK_Click(object sender, EventArgs e)
        {
            string sCoreSN = t_CoreSN.Text.Trim();
            // Printable ASCII only: the serial is sent with Encoding.ASCII.
            if (sCoreSN.Any(c => c < 0x20 || c > 0x7E))
            {
                MessageBox.Show("請輸入英數字");
                return;
            }

            Common.MCU.sCORESN = sCoreSN;
            // Skipped by SQL_UpdateMCUIDPARM itself when the serial is empty.
            Common.SQL_UpdateMCUIDPARM("CORESN", ", CORESN=" + sCoreSN);
            Common.Set_Set_Factory_Device_Information(Common.MCU);
            Common.Get_Read_Factory_Device_Information(Common.MCU);
            DialogResult = DialogResult.OK;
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
            this.t_CoreSN = new TextBox();
            this.b_OK = new Button();
            this.b_Cancel = new Button();
            this.SuspendLayout();
            this.l_Msg.Name = "l_Msg";
            this.t_CoreSN.MaxLength = MAX_CORESN;
            this.t_CoreSN.Name = "t_CoreSN";
            this.t_CoreSN.TabIndex = 0;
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
            this.Controls.Add(this.t_CoreSN);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_CoreSN";
            this.Text = "frm_CoreSN";
            this.Load += new EventHandler(this.frm_CoreSN_Load);
            this.ResumeLayout(false);
        }
    }
}
