/*
 * Shows a progress window with one label, one bar and one stop button, all held in static fields,
 * so whichever instance ran InitializeComponent last owns them. On Load the window takes its size
 * from frm_Main's stored size, sets its font from its own height, and then places each control
 * with the design-grid helpers.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Progress window shown (not modal) while frm_Main.FileReadJson loads a file. The caller
    /// reaches the controls through the static fields (using static BriroNix.frm_Progress), so a
    /// new window replaces them. It opens over frm_Main at frm_Main_Location / frm_Main_Size.
    /// </summary>
    public class frm_Progress : Form
    {
        public static Label l_Progress;
        public static ProgressBar progressBar1;
        public static Button b_ForceStopPrinting;

        private System.ComponentModel.IContainer components = null;

        public frm_Progress()
        {
            InitializeComponent();
        }

        void frm_Progress_Load(object sender, EventArgs e)
        {
            // Same placement as the windows frm_Main opens: 96 % of its size, 2 % in from its
            // corner.
            if (frm_Main.frm_Main_Size.Width > 0)
            {
                // When the stored width is 0 the window keeps the 600x350 client size set in
                // InitializeComponent. For a 1000x800 main window it becomes 960x768, placed 20
                // and 16 pixels in.
                Size = new Size(frm_Main.frm_Main_Size.Width * 96 / 100, frm_Main.frm_Main_Size.Height * 96 / 100);
                Location = new Point(frm_Main.frm_Main_Location.X + frm_Main.frm_Main_Size.Width * 2 / 100,
                                     frm_Main.frm_Main_Location.Y + frm_Main.frm_Main_Size.Height * 2 / 100);
            }
            // The font scales with the window height; 768 / 35 gives about 21.9 points.
            Font = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));

            // This must come after Size is set, because the helpers read Size. At 960x768, (40,
            // 380) maps to (38, 288) after integer truncation.
            l_Progress.Location = Point_Calc(40, 380);
            l_Progress.Size = Size_Calc(900, 80);
            progressBar1.Location = Point_Calc(40, 480);
            progressBar1.Size = Size_Calc(900, 40);
            b_ForceStopPrinting.Location = Point_Calc(390, 580);
            b_ForceStopPrinting.Size = Size_Calc(200, 80);
            b_ForceStopPrinting.Text = "btn_Stop".Lang();
        }

        Point Point_Calc(int X, int Y)
        {
            // Maps a point on a 980x960 design grid onto the window, as frm_PreView does.
            return new Point(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        Size Size_Calc(int X, int Y)
        {
            // Sizes use the same truncating scale as Point_Calc, so they stay in proportion to the
            // positions.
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
            l_Progress = new Label();
            progressBar1 = new ProgressBar();
            b_ForceStopPrinting = new Button();
            this.SuspendLayout();
            l_Progress.Name = "l_Progress";
            l_Progress.Text = "";
            l_Progress.TextAlign = ContentAlignment.MiddleLeft;
            progressBar1.Name = "progressBar1";
            b_ForceStopPrinting.Name = "b_ForceStopPrinting";
            b_ForceStopPrinting.UseVisualStyleBackColor = true;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(600, 350);
            this.ControlBox = false;
            this.Controls.Add(l_Progress);
            this.Controls.Add(progressBar1);
            this.Controls.Add(b_ForceStopPrinting);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_Progress";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Text = "frm_Progress";
            this.Load += new EventHandler(this.frm_Progress_Load);
            this.ResumeLayout(false);
        }
    }
}
