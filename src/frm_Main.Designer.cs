namespace BriroNix
{
    partial class frm_Main
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pic_Battery = new System.Windows.Forms.PictureBox();
            this.l_Status_TR = new System.Windows.Forms.Label();
            this.l_Status_Calc = new System.Windows.Forms.Label();
            this.l_Ver = new System.Windows.Forms.Label();
            this.l_InputErrorMsg = new System.Windows.Forms.Label();
            this.p_Logo = new System.Windows.Forms.PictureBox();
            this.p_Prompt = new System.Windows.Forms.PictureBox();
            this.p_Sel_Cont = new System.Windows.Forms.PictureBox();
            this.p_Sel_New = new System.Windows.Forms.PictureBox();
            this.cb_TubePrinter = new System.Windows.Forms.ComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Battery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Logo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Prompt)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Sel_Cont)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Sel_New)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pic_Battery
            // 
            this.pic_Battery.Location = new System.Drawing.Point(940, 5);
            this.pic_Battery.Name = "pic_Battery";
            this.pic_Battery.Size = new System.Drawing.Size(40, 18);
            this.pic_Battery.TabStop = false;
            // 
            // l_Status_TR
            // 
            this.l_Status_TR.AutoSize = true;
            this.l_Status_TR.Location = new System.Drawing.Point(620, 8);
            this.l_Status_TR.Name = "l_Status_TR";
            this.l_Status_TR.Size = new System.Drawing.Size(300, 12);
            this.l_Status_TR.Click += new System.EventHandler(this.l_Status_TR_Click);
            // 
            // l_Status_Calc
            // 
            this.l_Status_Calc.AutoSize = true;
            this.l_Status_Calc.Location = new System.Drawing.Point(2, 540);
            this.l_Status_Calc.Name = "l_Status_Calc";
            this.l_Status_Calc.Size = new System.Drawing.Size(0, 12);
            // 
            // l_Ver
            // 
            this.l_Ver.AutoSize = true;
            this.l_Ver.Location = new System.Drawing.Point(880, 540);
            this.l_Ver.Name = "l_Ver";
            this.l_Ver.Size = new System.Drawing.Size(0, 12);
            // 
            // l_InputErrorMsg
            // 
            this.l_InputErrorMsg.AutoSize = true;
            this.l_InputErrorMsg.ForeColor = System.Drawing.Color.Red;
            this.l_InputErrorMsg.Location = new System.Drawing.Point(134, 236);
            this.l_InputErrorMsg.Name = "l_InputErrorMsg";
            this.l_InputErrorMsg.Size = new System.Drawing.Size(0, 12);
            // 
            // p_Logo
            // 
            this.p_Logo.Location = new System.Drawing.Point(12, 12);
            this.p_Logo.Name = "p_Logo";
            this.p_Logo.Size = new System.Drawing.Size(209, 66);
            this.p_Logo.TabStop = false;
            // 
            // p_Prompt
            // 
            this.p_Prompt.Location = new System.Drawing.Point(312, 150);
            this.p_Prompt.Name = "p_Prompt";
            this.p_Prompt.Size = new System.Drawing.Size(400, 250);
            this.p_Prompt.TabStop = false;
            this.p_Prompt.Visible = false;
            // 
            // p_Sel_Cont
            // 
            this.p_Sel_Cont.Location = new System.Drawing.Point(40, 150);
            this.p_Sel_Cont.Name = "p_Sel_Cont";
            this.p_Sel_Cont.Size = new System.Drawing.Size(140, 60);
            this.p_Sel_Cont.TabStop = false;
            this.p_Sel_Cont.Click += new System.EventHandler(this.p_Sel_Cont_Click);
            // 
            // p_Sel_New
            // 
            this.p_Sel_New.Location = new System.Drawing.Point(220, 150);
            this.p_Sel_New.Name = "p_Sel_New";
            this.p_Sel_New.Size = new System.Drawing.Size(140, 60);
            this.p_Sel_New.TabStop = false;
            this.p_Sel_New.Click += new System.EventHandler(this.p_Sel_New_Click);
            // 
            // cb_TubePrinter
            // 
            this.cb_TubePrinter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cb_TubePrinter.FormattingEnabled = true;
            this.cb_TubePrinter.Location = new System.Drawing.Point(390, 8);
            this.cb_TubePrinter.Name = "cb_TubePrinter";
            this.cb_TubePrinter.Size = new System.Drawing.Size(170, 20);
            this.cb_TubePrinter.Visible = false;
            // 
            // frm_Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1008, 561);
            this.Controls.Add(this.cb_TubePrinter);
            this.Controls.Add(this.p_Prompt);
            this.Controls.Add(this.p_Logo);
            this.Controls.Add(this.l_InputErrorMsg);
            this.Controls.Add(this.l_Ver);
            this.Controls.Add(this.l_Status_Calc);
            this.Controls.Add(this.l_Status_TR);
            this.Controls.Add(this.pic_Battery);
            this.KeyPreview = true;
            this.Name = "frm_Main";
            this.Text = "BriroNix";
            this.Activated += new System.EventHandler(this.frm_Main_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frm_Main_FormClosing);
            this.Load += new System.EventHandler(this.frm_Main_Load);
            this.ResizeEnd += new System.EventHandler(this.frm_Main_ResizeEnd);
            this.Resize += new System.EventHandler(this.frm_Main_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pic_Battery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Logo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Prompt)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Sel_Cont)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.p_Sel_New)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
