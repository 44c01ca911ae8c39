using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// The Func menu (frm_Main, menu button 0): choose the material (stPrintType: tube, label,
    /// plate, shrinkable) of the open job without dropping its segments. A click on another
    /// material switches stSet to it, with that material's size and segment mode from TP20.ini
    /// as frm_Main.SetDefaultSegmentData reads them, and the segment icons; then the window closes.
    /// The caller rechecks every segment afterwards. It sets Size, Location and TopMost.
    /// </summary>
    public class frm_Material : Form
    {
        private Label l_Material;
        private Button[] b_Material = new Button[0];

        private System.ComponentModel.IContainer components = null;

        public frm_Material()
        {
            InitializeComponent();
        }

        void frm_Material_Load(object sender, EventArgs e)
        {
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));
            Text = "Func".Lang();
            l_Material.Text = frm_Main.stPrintType.sName;
            l_Material.Location = Point_Calc(100, 40);
            l_Material.Size = Size_Calc(780, 80);

            b_Material = new Button[frm_Main.stPrintType.sItemName.Length];
            for (int k = 0; k < b_Material.Length; k++)
            {
                int iType = frm_Main.stPrintType.iItemValue[k];
                b_Material[k] = new Button();
                b_Material[k].Location = Point_Calc(100, 160 + k * 180);
                b_Material[k].Size = Size_Calc(780, 150);
                b_Material[k].Text = frm_Main.stPrintType.sItemName[k];
                b_Material[k].UseVisualStyleBackColor = true;
                // The current material is marked with the colours frm_Setup marks a chosen item.
                if (iType == frm_Main.stSet.iPrintType)
                {
                    b_Material[k].ForeColor = frm_Main.cForceColor;
                    b_Material[k].BackColor = frm_Main.cBackColor;
                    b_Material[k].UseVisualStyleBackColor = false;
                }
                b_Material[k].Click += (object s, EventArgs ev) => b_Material_Click(iType);
                Controls.Add(b_Material[k]);
            }
        }

        void b_Material_Click(int iType)
        {
            if (iType != frm_Main.stSet.iPrintType)
            {
                frm_Main.stSet.iPrintType = Convert.ToUInt16(iType);

                // Size (MS) indexes the size list of the material, so it is taken anew, as
                // frm_Main.SetDefaultSegmentData does; so is the segment mode, whose list differs
                // per material.
                IniManager iniManager = new IniManager(frm_Main.sAppDataPath + "\\TP20.ini");
                frm_Main.stSet.MS = Convert.ToUInt16(iniManager.ReadIniFile("Setup", iType + "_MS", frm_Main.stPrintSize[iType].iDefaultSelectedIndex.ToString()));
                frm_Main.stSet.iPrintHeight = frm_Main.stPrintSize[iType].iItemValue[frm_Main.stSet.MS];
                frm_Main.stSet.iHCutMethod = frm_Main.stHCutMethod[iType].iItemValue[frm_Main.iGetstSetupItemSelectedIndex(frm_Main.stHCutMethod[iType], Convert.ToUInt16(iniManager.ReadIniFile("Setup", iType + "_HCutMethod", "65535")))];

                frm_Main.Load_Material_icon(iType);
                for (int i = 0; i < frm_Main.p_Seg.Length; i++)
                {
                    frm_Main.p_Seg[i].p_Bgd.Image = frm_Main.bmp_Material_icon[i == frm_Main.iCurrentSegPtr ? 1 : 0];
                }
            }
            Close();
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
            this.l_Material = new Label();
            this.SuspendLayout();
            this.l_Material.Name = "l_Material";
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.l_Material);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Material";
            this.Text = "frm_Material";
            this.Load += new EventHandler(this.frm_Material_Load);
            this.ResumeLayout(false);
        }
    }
}
