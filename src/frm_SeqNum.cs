/*
 * A modal dialog for the running number of a segment, which trades its values with frm_Main
 * through the static Seq_ fields. Load clears Seq_bUpdate, fills the type list and the text boxes
 * from those fields, and lays out four label-and-input rows on a 980x960 design grid. OK checks
 * three things: start and stop against the pattern of the chosen type, the step against 1..65535,
 * and the count of numbers against the ushort limit. Any failed check shows a message and keeps
 * the window open. The fields and the flag are written back only after every check passes.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace BriroNix
{
    /// <summary>
    /// Edits the running-number settings of the current segment through frm_Main.Seq_iContType,
    /// Seq_sContStart, Seq_sContStop and Seq_iContStep (filled by the caller). OK stores them and
    /// sets Seq_bUpdate; Cancel leaves Seq_bUpdate false, and the caller then changes nothing.
    /// </summary>
    public class frm_SeqNum : Form
    {
        // Types 1..4 as sGenSeqString labels them: octal, decimal, hexadecimal, letters. At most
        // six digits, because frm_Print pads and marks a number with at most six characters.
        private static readonly string[] sTypeName = new string[] { "8", "10", "16", "A" };
        /// <summary>
        /// This array is indexed by type minus 1, in the same order as sTypeName. The three digit
        /// types accept one to six digits, and the letter type accepts exactly one letter.
        /// </summary>
        private static readonly string[] sPattern = new string[] { "^[0-7]{1,6}$", "^[0-9]{1,6}$", "^[0-9A-Fa-f]{1,6}$", "^[A-Za-z]$" };
        /// <summary>
        /// Range text for the message shown when sPattern rejects an entry, also indexed by type
        /// minus 1.
        /// </summary>
        private static readonly string[] sRange = new string[] { "0 和 777777", "0 和 999999", "0 和 FFFFFF", "A 和 Z" };

        private Label l_Type;
        private ComboBox cb_Type;
        private Label l_Start;
        private TextBox t_Start;
        private Label l_Stop;
        private TextBox t_Stop;
        private Label l_Step;
        private TextBox t_Step;
        private Button b_OK;
        private Button b_Cancel;

        private System.ComponentModel.IContainer components = null;

        public frm_SeqNum()
        {
            InitializeComponent();
        }

        void frm_SeqNum_Load(object sender, EventArgs e)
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

            // The caller does not clear the flag, so a Cancel here must leave it false.
            frm_Main.Seq_bUpdate = false;

            Text = "btn_SeqNumber".Lang();
            l_Type.Text = "Seq_Type".Lang();
            l_Start.Text = "Seq_Start".Lang();
            l_Stop.Text = "Seq_Stop".Lang();
            l_Step.Text = "Seq_Step".Lang();
            b_OK.Text = "OK".Lang();
            b_Cancel.Text = "Cancel".Lang();

            // The list is empty before this call, so item k stands for type k+1.
            cb_Type.Items.AddRange(sTypeName);
            // A segment without a sequence (type 0) starts on decimal.
            cb_Type.SelectedIndex = (frm_Main.Seq_iContType >= 1 && frm_Main.Seq_iContType <= 4) ? frm_Main.Seq_iContType - 1 : 1;
            // A null start or stop shows as an empty box, which OK then refuses, since every
            // pattern needs at least one character.
            t_Start.Text = frm_Main.Seq_sContStart ?? "";
            t_Stop.Text = frm_Main.Seq_sContStop ?? "";
            t_Step.Text = frm_Main.Seq_iContStep.ToString();

            l_Type.Location = Point_Calc(100, 150);
            l_Type.Size = Size_Calc(300, 60);
            cb_Type.Location = Point_Calc(420, 150);
            cb_Type.Size = Size_Calc(460, 60);
            l_Start.Location = Point_Calc(100, 250);
            l_Start.Size = Size_Calc(300, 60);
            t_Start.Location = Point_Calc(420, 250);
            t_Start.Size = Size_Calc(460, 60);
            l_Stop.Location = Point_Calc(100, 350);
            l_Stop.Size = Size_Calc(300, 60);
            t_Stop.Location = Point_Calc(420, 350);
            t_Stop.Size = Size_Calc(460, 60);
            l_Step.Location = Point_Calc(100, 450);
            l_Step.Size = Size_Calc(300, 60);
            t_Step.Location = Point_Calc(420, 450);
            t_Step.Size = Size_Calc(460, 60);
            b_OK.Location = Point_Calc(100, 650);
            b_OK.Size = Size_Calc(350, 100);
            b_Cancel.Location = Point_Calc(530, 650);
            b_Cancel.Size = Size_Calc(350, 100);
        }

        void b_OK_Click(object sender, EventArgs e)
        {
            // DropDownList style and the index set in Load keep SelectedIndex within 0..3, so
            // iType is 1..4 and the array lookups below stay in range.
            int iType = cb_Type.SelectedIndex + 1;
            string sStart = t_Start.Text.Trim();
            string sStop = t_Stop.Text.Trim();

            // Example for type 1: "17" passes, but "18" fails on the 8. For type 4, "AB" fails
            // because only one letter is allowed.
            if (!Regex.IsMatch(sStart, sPattern[iType - 1]) || !Regex.IsMatch(sStop, sPattern[iType - 1]))
            {
                MessageBox.Show("請輸入介於 " + sRange[iType - 1] + " 的值");
                return;
            }

            int iStep;
            // The upper bound matches the ushort the step is stored in. t_Step's MaxLength of 5
            // still lets 99999 reach this check.
            if (!int.TryParse(t_Step.Text.Trim(), out iStep) || iStep < 1 || iStep > ushort.MaxValue)
            {
                MessageBox.Show("請輸入介於 1 和 " + ushort.MaxValue + " 的值");
                return;
            }

            // The same start/stop values frm_Main.iCalc_Cont_DECStartStopStep works with; the
            // count of numbers must fit the ushort iCalc_ContMul.
            int iFrom, iTo;
            if (iType == 4)
            {
                // For letters the character code is the value, so A to Z runs from 65 to 90, and
                // lower-case letters, also accepted, count from 97.
                iFrom = sStart[0];
                iTo = sStop[0];
            }
            else
            {
                int iBase = iType == 1 ? 8 : (iType == 2 ? 10 : 16);
                // The pattern has already limited the text to digits of this base. Six hex digits
                // give at most 16777215, which fits in an int.
                iFrom = Convert.ToInt32(sStart, iBase);
                iTo = Convert.ToInt32(sStop, iBase);
            }
            // (|to - from| + step) / step counts the values from start to stop inclusive. Example:
            // 0 to 10 with step 3 gives (10 + 3) / 3 = 4, namely 0, 3, 6 and 9. A stop below the
            // start is counted the same way through Abs.
            if ((Math.Abs(iTo - iFrom) + iStep) / iStep > ushort.MaxValue)
            {
                MessageBox.Show("序號數量超過 " + ushort.MaxValue);
                return;
            }

            // Nothing is written until every check has passed, so a rejected entry leaves the
            // caller's values unchanged.
            frm_Main.Seq_iContType = Convert.ToUInt16(iType);
            frm_Main.Seq_sContStart = sStart;
            frm_Main.Seq_sContStop = sStop;
            frm_Main.Seq_iContStep = Convert.ToUInt16(iStep);
            frm_Main.Seq_bUpdate = true;
            // b_OK has no DialogResult of its own, so this assignment is what closes the window.
            DialogResult = DialogResult.OK;
        }

        Point Point_Calc(int X, int Y)
        {
            // Maps a point on a 980x960 design grid onto the window, as frm_PreView does.
            return new Point(X * (Size.Width - 20) / 980, Y * (Size.Height - 40) / 960);
        }

        Size Size_Calc(int X, int Y)
        {
            // Example: in a 510x520 window a 460x60 input box becomes 460*490/980 = 230 by
            // 60*480/960 = 30.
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
            this.l_Type = new Label();
            this.cb_Type = new ComboBox();
            this.l_Start = new Label();
            this.t_Start = new TextBox();
            this.l_Stop = new Label();
            this.t_Stop = new TextBox();
            this.l_Step = new Label();
            this.t_Step = new TextBox();
            this.b_OK = new Button();
            this.b_Cancel = new Button();
            this.SuspendLayout();
            this.l_Type.Name = "l_Type";
            this.cb_Type.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cb_Type.Name = "cb_Type";
            this.cb_Type.TabIndex = 0;
            this.l_Start.Name = "l_Start";
            this.t_Start.MaxLength = 6;
            this.t_Start.Name = "t_Start";
            this.t_Start.TabIndex = 1;
            this.l_Stop.Name = "l_Stop";
            this.t_Stop.MaxLength = 6;
            this.t_Stop.Name = "t_Stop";
            this.t_Stop.TabIndex = 2;
            this.l_Step.Name = "l_Step";
            this.t_Step.MaxLength = 5;
            this.t_Step.Name = "t_Step";
            this.t_Step.TabIndex = 3;
            this.b_OK.Name = "b_OK";
            this.b_OK.TabIndex = 4;
            this.b_OK.UseVisualStyleBackColor = true;
            this.b_OK.Click += new EventHandler(this.b_OK_Click);
            this.b_Cancel.DialogResult = DialogResult.Cancel;
            this.b_Cancel.Name = "b_Cancel";
            this.b_Cancel.TabIndex = 5;
            this.b_Cancel.UseVisualStyleBackColor = true;
            this.AcceptButton = this.b_OK;
            this.AutoScaleMode = AutoScaleMode.None;
            this.CancelButton = this.b_Cancel;
            this.ClientSize = new Size(600, 400);
            this.Controls.Add(this.l_Type);
            this.Controls.Add(this.cb_Type);
            this.Controls.Add(this.l_Start);
            this.Controls.Add(this.t_Start);
            this.Controls.Add(this.l_Stop);
            this.Controls.Add(this.t_Stop);
            this.Controls.Add(this.l_Step);
            this.Controls.Add(this.t_Step);
            this.Controls.Add(this.b_OK);
            this.Controls.Add(this.b_Cancel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frm_SeqNum";
            this.Text = "frm_SeqNum";
            this.Load += new EventHandler(this.frm_SeqNum_Load);
            this.ResumeLayout(false);
        }
    }
}
