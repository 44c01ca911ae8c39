namespace BriroNix
{
    partial class frm_Files
    {
        private System.ComponentModel.IContainer components = null;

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
            this.b_Save = new System.Windows.Forms.Button();
            this.b_Load = new System.Windows.Forms.Button();
            this.pic_Back = new System.Windows.Forms.PictureBox();
            this.b_Import = new System.Windows.Forms.Button();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.b_LoadSample = new System.Windows.Forms.Button();
            this.b_Import_MAX = new System.Windows.Forms.Button();
            this.l_Save = new System.Windows.Forms.Label();
            this.l_Load = new System.Windows.Forms.Label();
            this.l_Import = new System.Windows.Forms.Label();
            this.l_Import_MAX = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pic_Back)).BeginInit();
            this.SuspendLayout();
            // 
            // b_Save
            // 
            this.b_Save.Location = new System.Drawing.Point(31, 20);
            this.b_Save.Name = "b_Save";
            this.b_Save.Size = new System.Drawing.Size(155, 40);
            this.b_Save.TabIndex = 0;
            this.b_Save.Text = "b_Save";
            this.b_Save.UseVisualStyleBackColor = true;
            this.b_Save.Click += new System.EventHandler(this.b_Save_Click);
            // 
            // b_Load
            // 
            this.b_Load.Location = new System.Drawing.Point(31, 141);
            this.b_Load.Name = "b_Load";
            this.b_Load.Size = new System.Drawing.Size(155, 40);
            this.b_Load.TabIndex = 1;
            this.b_Load.Text = "b_Load";
            this.b_Load.UseVisualStyleBackColor = true;
            this.b_Load.Click += new System.EventHandler(this.b_Load_Click);
            // 
            // pic_Back
            // 
            this.pic_Back.Location = new System.Drawing.Point(0, 1);
            this.pic_Back.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.pic_Back.Name = "pic_Back";
            this.pic_Back.Size = new System.Drawing.Size(46, 35);
            this.pic_Back.TabIndex = 6;
            this.pic_Back.TabStop = false;
            this.pic_Back.Visible = false;
            this.pic_Back.Click += new System.EventHandler(this.pic_Back_Click);
            // 
            // b_Import
            // 
            this.b_Import.Location = new System.Drawing.Point(31, 261);
            this.b_Import.Name = "b_Import";
            this.b_Import.Size = new System.Drawing.Size(155, 40);
            this.b_Import.TabIndex = 7;
            this.b_Import.Text = "b_Import";
            this.b_Import.UseVisualStyleBackColor = true;
            this.b_Import.Click += new System.EventHandler(this.b_ImPort_Click);
            // 
            // listBox1
            // 
            this.listBox1.FormattingEnabled = true;
            this.listBox1.ItemHeight = 12;
            this.listBox1.Location = new System.Drawing.Point(597, 72);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(366, 436);
            this.listBox1.TabIndex = 9;
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
            // 
            // b_LoadSample
            // 
            this.b_LoadSample.Location = new System.Drawing.Point(597, 20);
            this.b_LoadSample.Name = "b_LoadSample";
            this.b_LoadSample.Size = new System.Drawing.Size(177, 40);
            this.b_LoadSample.TabIndex = 10;
            this.b_LoadSample.Text = "b_LoadSample";
            this.b_LoadSample.UseVisualStyleBackColor = true;
            this.b_LoadSample.Click += new System.EventHandler(this.b_LoadSample_Click);
            // 
            // b_Import_MAX
            // 
            this.b_Import_MAX.Location = new System.Drawing.Point(31, 382);
            this.b_Import_MAX.Name = "b_Import_MAX";
            this.b_Import_MAX.Size = new System.Drawing.Size(155, 40);
            this.b_Import_MAX.TabIndex = 11;
            this.b_Import_MAX.Text = "b_Import_MAX";
            this.b_Import_MAX.UseVisualStyleBackColor = true;
            this.b_Import_MAX.Click += new System.EventHandler(this.b_ImPort_MAX_Click);
            // 
            // l_Save
            // 
            this.l_Save.Location = new System.Drawing.Point(199, 20);
            this.l_Save.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Save.Name = "l_Save";
            this.l_Save.Size = new System.Drawing.Size(393, 107);
            this.l_Save.TabIndex = 12;
            this.l_Save.Text = "l_Save";
            // 
            // l_Load
            // 
            this.l_Load.Location = new System.Drawing.Point(199, 141);
            this.l_Load.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Load.Name = "l_Load";
            this.l_Load.Size = new System.Drawing.Size(393, 107);
            this.l_Load.TabIndex = 13;
            this.l_Load.Text = "l_Load";
            // 
            // l_Import
            // 
            this.l_Import.Location = new System.Drawing.Point(199, 261);
            this.l_Import.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Import.Name = "l_Import";
            this.l_Import.Size = new System.Drawing.Size(393, 107);
            this.l_Import.TabIndex = 14;
            this.l_Import.Text = "l_Import";
            // 
            // l_Import_MAX
            // 
            this.l_Import_MAX.Location = new System.Drawing.Point(199, 382);
            this.l_Import_MAX.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.l_Import_MAX.Name = "l_Import_MAX";
            this.l_Import_MAX.Size = new System.Drawing.Size(393, 107);
            this.l_Import_MAX.TabIndex = 15;
            this.l_Import_MAX.Text = "l_Import_MAX";
            // 
            // frm_Files
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(966, 536);
            this.Controls.Add(this.l_Import_MAX);
            this.Controls.Add(this.l_Import);
            this.Controls.Add(this.l_Load);
            this.Controls.Add(this.l_Save);
            this.Controls.Add(this.b_Import_MAX);
            this.Controls.Add(this.b_LoadSample);
            this.Controls.Add(this.listBox1);
            this.Controls.Add(this.b_Import);
            this.Controls.Add(this.pic_Back);
            this.Controls.Add(this.b_Load);
            this.Controls.Add(this.b_Save);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Files";
            this.Text = "frm_Files";
            this.Load += new System.EventHandler(this.frm_Files_Load);
            this.Resize += new System.EventHandler(this.frm_Files_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.pic_Back)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button b_Save;
        private System.Windows.Forms.Button b_Load;
        private System.Windows.Forms.PictureBox pic_Back;
        private System.Windows.Forms.Button b_Import;
        private System.Windows.Forms.ListBox listBox1;
        private System.Windows.Forms.Button b_LoadSample;
        private System.Windows.Forms.Button b_Import_MAX;
        private System.Windows.Forms.Label l_Save;
        private System.Windows.Forms.Label l_Load;
        private System.Windows.Forms.Label l_Import;
        private System.Windows.Forms.Label l_Import_MAX;
    }
}
