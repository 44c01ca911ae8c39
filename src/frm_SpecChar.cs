using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Special-character picker (frm_Main, operation button 3). One button per entry of
    /// frm_Main.stSpecChar (dat\SpecChar.Json, one symbol each); a click puts the symbol in
    /// frm_Main.sSpecChar and closes. Closing otherwise leaves sSpecChar null, which the caller
    /// reads as "nothing chosen". The caller sets Size, Location and TopMost.
    /// </summary>
    public class frm_SpecChar : Form
    {
        private FlowLayoutPanel flp_SpecCharBtn;
        private ToolTip toolTip1;

        private System.ComponentModel.IContainer components = null;

        public frm_SpecChar()
        {
            InitializeComponent();
        }

        void frm_SpecChar_Load(object sender, EventArgs e)
        {
            Text = "btn_Symbol".Lang();
            Font btnFont = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));
            Size btnSize = new Size(Size.Height / 6, Size.Height / 6);

            flp_SpecCharBtn.SuspendLayout();
            for (int i = 0; i < frm_Main.stSpecChar.Length; i++)
            {
                string sChar = frm_Main.stSpecChar[i].sSpecChar;
                // Unfilled entries have no symbol.
                if (string.IsNullOrEmpty(sChar))
                    continue;
                // Symbols of the electrical-symbol font (private use area) only show when the
                // caller found that font installed (bElecSymbolExist).
                if (!frm_Main.bElecSymbolExist && sChar[0] >= '\uE000' && sChar[0] <= '\uF8FF')
                    continue;

                Button b = new Button();
                b.Font = btnFont;
                b.Size = btnSize;
                b.Text = sChar + Environment.NewLine + frm_Main.stSpecChar[i].sName;
                b.UseVisualStyleBackColor = true;
                toolTip1.SetToolTip(b, frm_Main.stSpecChar[i].sName);
                b.Click += (object s, EventArgs ev) =>
                {
                    frm_Main.sSpecChar = sChar;
                    Close();
                };
                flp_SpecCharBtn.Controls.Add(b);
            }
            flp_SpecCharBtn.ResumeLayout();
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
            this.components = new System.ComponentModel.Container();
            this.flp_SpecCharBtn = new FlowLayoutPanel();
            this.toolTip1 = new ToolTip(this.components);
            this.SuspendLayout();
            this.flp_SpecCharBtn.AutoScroll = true;
            this.flp_SpecCharBtn.Dock = DockStyle.Fill;
            this.flp_SpecCharBtn.Name = "flp_SpecCharBtn";
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.flp_SpecCharBtn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SpecChar";
            this.Text = "frm_SpecChar";
            this.Load += new EventHandler(this.frm_SpecChar_Load);
            this.ResumeLayout(false);
        }
    }
}
