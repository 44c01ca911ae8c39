using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Splash window. frm_Main_Load shows it first thing and closes it at the end of Load. At that
    /// point no paths and no language table are set yet, so it shows only the name and version.
    /// </summary>
    public class frm_Welcome : Form
    {
        private Label l_Welcome;

        private System.ComponentModel.IContainer components = null;

        public frm_Welcome()
        {
            InitializeComponent();
        }

        void frm_Welcome_VisibleChanged(object sender, EventArgs e)
        {
            // Load keeps the UI thread busy after Show(), so the window is painted here at once.
            if (Visible)
            {
                Refresh();
            }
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
            this.l_Welcome = new Label();
            this.SuspendLayout();
            this.l_Welcome.Dock = DockStyle.Fill;
            this.l_Welcome.Font = new Font("微軟正黑體", 20F, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));
            this.l_Welcome.Name = "l_Welcome";
            this.l_Welcome.Text = "BriroNix" + Environment.NewLine + frm_Main.s_Ver;
            this.l_Welcome.TextAlign = ContentAlignment.MiddleCenter;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(400, 200);
            this.Controls.Add(this.l_Welcome);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "frm_Welcome";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "frm_Welcome";
            this.VisibleChanged += new EventHandler(this.frm_Welcome_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
