/*
 * Lays out the setup form and prepares its firmware-update page. On resize, the form's height sets
 * four font sizes and the width. Every control is then placed and sized from fixed design
 * coordinates through Point_Calc and Size_Calc, and Reselectitem shows or hides the range and line
 * controls to match the selected item's edit type. InitializeComponent_Firmware builds the update
 * controls on item panel 3 and fills the per-slot command tables. InitializeModelSelectList picks
 * a file filter and entry sequence from the connected unit's firmware ID. The start button,
 * pressed by hand or through FirmwareUpdate, reads the device version, opens a serial port and
 * starts the transfer timer.
 */
using ExtensionMethods;
using System;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;

namespace BriroNix
{
  public partial class frm_Setup : Form
  {
    /// <summary>
    /// Recomputes fonts and layout on every resize. In the Normal window state, the width is forced
    /// to a 1024:600 ratio of the current height. A height of 600 gives a width of 1024, and 700
    /// gives 700*1024/600 = 1194 after integer division. Setting Size inside the handler can raise
    /// Resize again, but the second pass computes the same width.
    /// </summary>
    private void frm_Setup_Resize(object sender, EventArgs e)
    {
      if (WindowState == FormWindowState.Normal)
        Size = new Size(Size.Height * 1024 / 600, Size.Height);
      // Each font height is a fixed fraction of the form height. At a height of 600 the four fonts
      // are 12.5, about 14.29, about 17.14 and about 26.09 points, and only the largest is bold.
      fFontSuperSmall = new Font("微軟正黑體", Size.Height / 48f, FontStyle.Regular);
      fFontSmall = new Font("微軟正黑體", Size.Height / 42f, FontStyle.Regular);
      fFontNormal = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular);
      fFontLarge = new Font("微軟正黑體", Size.Height / 23f, FontStyle.Bold);
      // Until the item labels exist, only the fonts are refreshed and all control placement is
      // skipped. This keeps early resizes from touching controls that have not been created yet.
      if (l_lbl_item[0] == null)
        return;
      // The setup tab buttons are spaced 180 design units apart from x = 100, so they start at
      // 100, 280, 460 and so on. Each is 170 wide, which leaves a 10-unit gap. All setup panels
      // share one position and size below the buttons.
      for (int index = 0; index < MAX_SETUP_PANEL; ++index)
      {
        this.b_Setup[index].Location = this.Point_Calc(100 + index * 180, 0);
        this.b_Setup[index].Size = this.Size_Calc(170, LBL_HEIGHT);
        this.b_Setup[index].Font = fFontNormal;
        this.p_S[index].Location = this.Point_Calc(0, 70);
        this.p_S[index].Size = this.Size_Calc(SETUP_PANEL_WIDTH, 690);
      }
      // The item panels sit directly to the right of the setup panels. Their vertical position is
      // set again by Reselectitem, near the end of this method, according to the edit type.
      for (int index = 0; index < MAX_ITEM_PANEL; ++index)
      {
        this.p_I[index].Location = this.Point_Calc(SETUP_PANEL_WIDTH, 70);
        this.p_I[index].Size = this.Size_Calc(ITEM_PANEL_WIDTH, 690);
      }
      this.p_IMSG[0].Location = this.Point_Calc(330, 0);
      this.p_IMSG[0].Size = this.Size_Calc(70, 500);
      this.p_IMSG_0a.Location = this.Point_Calc(0, 0);
      this.p_IMSG_0a.Size = this.Size_Calc(70, 500);
      this.p_IMSG[1].Location = this.Point_Calc(80, 410);
      this.p_IMSG[1].Size = this.Size_Calc(400, 160);
      this.p_IMSG_1a.Size = this.Size_Calc(100, 100);
      this.p_IMSG_1b.Location = this.Point_Calc(0, 0);
      this.p_IMSG_1b.Size = this.Size_Calc(400, 160);
      this.p_IMSG[2].Location = this.Point_Calc(80, 410);
      this.p_IMSG[2].Size = this.Size_Calc(400, 160);
      this.p_IMSG_2a.Size = this.Size_Calc(100, 100);
      this.p_IMSG_2b.Location = this.Point_Calc(0, 0);
      this.p_IMSG_2b.Size = this.Size_Calc(400, 160);
      // The cut-depth message markers are placed only while the MCU is online, because their
      // positions come from its calibration table. The table is indexed by print type, then by MS.
      // Each signed byte is converted to Int16 and offset by 3 before use, with true selecting the
      // half-cut marker and false the full-cut one.
      if (Common.MCU.bMCUOnline)
      {
        this.MT = frm_Main.stSet.iPrintType;
        this.MS = frm_Main.stSet.MS;
        this.Set_CutdepthMSG_Location(Common.ConvertSignedBytetoInt16(Common.MCU.Cali[this.MT][this.MS].bHalf_Cut) + 3, true);
        this.Set_CutdepthMSG_Location(Common.ConvertSignedBytetoInt16(Common.MCU.Cali[this.MT][this.MS].bFull_Cut) + 3, false);
      }
      this.button_SelectFile.Font = fFontNormal;
      this.button_SelectFile.Location = this.Point_Calc(0, 0);
      this.button_SelectFile.Size = this.Size_Calc(200, 55);
      this.l_FirmwareFileName.Location = this.Point_Calc(0, 65);
      this.l_FirmwareFileName.Size = this.Size_Calc(0, 18);
      // Each resize blanks the update status and power-off warning labels. Any message shown in
      // them during an update is lost when the window is resized.
      this.l_FirmwareUpdateStatus.Text = "";
      this.l_FirmwareUpdateStatus.Font = fFontNormal;
      this.l_FirmwareUpdateStatus.Location = this.Point_Calc(210, 100);
      this.l_FirmwareUpdateStatus.Size = this.Size_Calc(0, 18);
      this.l_FirmwareDontPowerOffMessage.Text = "";
      this.l_FirmwareDontPowerOffMessage.Font = fFontNormal;
      this.l_FirmwareDontPowerOffMessage.Location = this.Point_Calc(50, 300);
      this.l_FirmwareDontPowerOffMessage.Size = this.Size_Calc(0, 18);
      this.button_Active.Font = fFontNormal;
      this.button_Active.Location = this.Point_Calc(0, 90);
      this.button_Active.Size = this.Size_Calc(200, 55);
      this.progressBar_Download.Location = this.Point_Calc(0, 160);
      this.progressBar_Download.Size = this.Size_Calc(500, 16);
      // Item names and their values share one row per index. Rows step down by iH_Pitch from
      // iH_Offset_Left, with the name at x = 50 and the value at x = 312.
      for (int index = 0; index < MAX_LABEL_ITEM; ++index)
      {
        this.l_lbl_item[index].Font = fFontNormal;
        this.l_lbl_item[index].Location = this.Point_Calc(50, iH_Offset_Left + this.iH_Pitch * index);
        this.l_lbl_item[index].Size = this.Size_Calc(313, LBL_HEIGHT);
        this.l_lbl_val[index].Font = fFontNormal;
        this.l_lbl_val[index].Location = this.Point_Calc(312, iH_Offset_Left + this.iH_Pitch * index);
        this.l_lbl_val[index].Size = this.Size_Calc(381, LBL_HEIGHT);
      }
      // Visibility and the item panel's position depend on the currently selected item, so
      // Reselectitem is called after the row layout. SetLabelActive then highlights that row again
      // with the new fonts.
      this.Reselectitem();
      this.SetLabelActive(stS[iSetupPage].iSelectIndex);
      this.l_Range.Location = this.Point_Calc(750, 10 + this.iH_Offset_Right);
      this.l_Range.Size = this.Size_Calc(130, LBL_HEIGHT);
      this.l_Range.Font = fFontNormal;
      this.b_Range.Location = this.Point_Calc(890, this.iH_Offset_Right);
      this.b_Range.Size = this.Size_Calc(150, LBL_HEIGHT);
      this.b_Range.Font = fFontNormal;
      // For language 2, the line label is moved 7 units down instead of 4 and uses the smallest
      // font.
      this.l_Line.Location = this.Point_Calc(750, this.iH_Pitch + (Common.iLanguage != 2 ? 4 : 7) + this.iH_Offset_Right);
      this.l_Line.Size = this.Size_Calc(53, 45);
      this.l_Line.Font = Common.iLanguage != 2 ? fFontNormal : fFontSuperSmall;
      this.l_Line.Text = "Setup_Line".Lang();
      for (ushort index = 0; index < this.iMax_LineBTN; ++index)
      {
        this.b_L[index].Location = this.Point_Calc(750 + (index + 1) * 55, this.iH_Pitch + this.iH_Offset_Right);
        this.b_L[index].Size = this.Size_Calc(53, 45);
        if (Common.iLanguage != 2)
          this.b_L[index].Font = fFontNormal;
        else
          this.b_L[index].Font = index >= 1 ? fFontNormal : fFontSuperSmall;
      }
      this.pic_Back.Size = this.Size_Calc(43, 38);
      this.l_SegLength.Font = fFontNormal;
      this.l_SegLength.Location = this.Point_Calc(26, 25);
      this.l_SegLength_Min.Font = fFontNormal;
      this.l_SegLength_Min.Location = this.Point_Calc(26, this.iH_Pitch * 3 + 250);
      this.t_SegLength.Font = fFontLarge;
      this.t_SegLength.Location = this.Point_Calc(26, this.iH_Pitch + 220);
      this.t_SegLength.Size = this.Size_Calc(213, 75);
      this.t_SegLength_Min.Font = fFontLarge;
      this.t_SegLength_Min.Location = this.Point_Calc(276, this.iH_Pitch * 3 + 220);
      this.t_SegLength_Min.Size = this.Size_Calc(163, 75);
      this.b_SegLengthAuto.Location = this.Point_Calc(326, this.iH_Pitch + 220);
      this.b_SegLengthAuto.Size = this.Size_Calc(150, 75);
      this.l_SegLengthmm.Location = this.Point_Calc(241, this.iH_Pitch + 250);
      this.l_SegLengthmm.Size = this.Size_Calc(130, 75);
      this.l_SegLengthmm_Min.Location = this.Point_Calc(441, this.iH_Pitch * 3 + 250);
      this.l_SegLengthmm_Min.Size = this.Size_Calc(130, 75);
      this.l_SegLengthRange.Location = this.Point_Calc(26, this.iH_Pitch * 5 + 250);
      this.l_SegLengthRange.Size = this.Size_Calc(250, 75);
      // The calibration page's rows are placed relative to this base y. The vertical block repeats
      // the horizontal layout 230 units lower, and the plus and minus buttons sit 6 units higher
      // than their value labels.
      int iCaliBaseY = 220;
      this.l_Calibration_Title_MTMS.Location = this.Point_Calc(10, iCaliBaseY - 170);
      this.l_Calibration_Title_MTMS.Size = this.Size_Calc(440, LBL_HEIGHT);
      this.l_Calibration_Title_MTMS.Font = fFontLarge;
      this.l_Horizontal_Title.Location = this.Point_Calc(30, iCaliBaseY - LBL_HEIGHT);
      this.l_Horizontal_Title.Size = this.Size_Calc(400, 40);
      this.l_Horizontal_Title.Font = fFontNormal;
      this.l_Vertical_Title.Location = this.Point_Calc(30, iCaliBaseY + 230 - LBL_HEIGHT);
      this.l_Vertical_Title.Size = this.Size_Calc(400, 40);
      this.l_Vertical_Title.Font = fFontNormal;
      this.l_Horizontal.Location = this.Point_Calc(155, iCaliBaseY);
      this.l_Horizontal.Size = this.Size_Calc(155, 40);
      this.l_Horizontal.Font = fFontNormal;
      this.l_Vertical.Location = this.Point_Calc(155, iCaliBaseY + 230);
      this.l_Vertical.Size = this.Size_Calc(155, 40);
      this.l_Vertical.Font = fFontNormal;
      this.l_Horizontal_MEMO.Location = this.Point_Calc(5, iCaliBaseY + LBL_HEIGHT);
      this.l_Horizontal_MEMO.Size = this.Size_Calc(450, 40);
      this.l_Horizontal_MEMO.Font = fFontNormal;
      this.l_Vertical_MEMO.Location = this.Point_Calc(5, iCaliBaseY + 230 + LBL_HEIGHT);
      this.l_Vertical_MEMO.Size = this.Size_Calc(450, 40);
      this.l_Vertical_MEMO.Font = fFontNormal;
      this.l_InfoLine1.Location = this.Point_Calc(5, iCaliBaseY + 400);
      this.l_InfoLine1.Size = this.Size_Calc(530, 30);
      this.l_InfoLine1.Font = fFontSmall;
      this.l_InfoLine2.Location = this.Point_Calc(5, iCaliBaseY + 440);
      this.l_InfoLine2.Size = this.Size_Calc(530, 30);
      this.l_InfoLine2.Font = fFontSmall;
      this.b_Horizontal_Minus.Location = this.Point_Calc(130, iCaliBaseY - 6);
      this.b_Horizontal_Plus.Location = this.Point_Calc(280, iCaliBaseY - 6);
      this.b_Vertical_Minus.Location = this.Point_Calc(130, iCaliBaseY + 230 - 6);
      this.b_Vertical_Plus.Location = this.Point_Calc(280, iCaliBaseY + 230 - 6);
      this.b_Horizontal_Minus.Size = this.Size_Calc(51, 51);
      this.b_Horizontal_Plus.Size = this.Size_Calc(51, 51);
      this.b_Vertical_Minus.Size = this.Size_Calc(51, 51);
      this.b_Vertical_Plus.Size = this.Size_Calc(51, 51);
      this.b_Horizontal_Minus.Font = fFontNormal;
      this.b_Horizontal_Plus.Font = fFontNormal;
      this.b_Vertical_Minus.Font = fFontNormal;
      this.b_Vertical_Plus.Font = fFontNormal;
      this.rb_Fonts[0].Location = this.Point_Calc(0, 0);
      this.rb_Fonts[0].Size = this.Size_Calc(200, 50);
      this.rb_Fonts[0].Font = fFontNormal;
      this.rb_Fonts[1].Location = this.Point_Calc(0, 50);
      this.rb_Fonts[1].Size = this.Size_Calc(200, 50);
      this.rb_Fonts[1].Font = fFontNormal;
      this.cb_Fonts[0].Location = this.Point_Calc(200, 50);
      this.cb_Fonts[0].Size = this.Size_Calc(110, 50);
      this.cb_Fonts[0].Font = fFontNormal;
      this.cb_Fonts[1].Location = this.Point_Calc(310, 50);
      this.cb_Fonts[1].Size = this.Size_Calc(110, 50);
      this.cb_Fonts[1].Font = fFontNormal;
      this.cb_Fonts[2].Location = this.Point_Calc(420, 50);
      this.cb_Fonts[2].Size = this.Size_Calc(110, 50);
      this.cb_Fonts[2].Font = fFontNormal;
      this.l_Fonts.Location = this.Point_Calc(200, 0);
      this.l_Fonts.Size = this.Size_Calc(320, 50);
      this.l_Fonts.Font = fFontNormal;
      this.lb_Fonts.Location = this.Point_Calc(0, 100);
      this.lb_Fonts.Size = this.Size_Calc(545, 510);
      this.lb_Fonts.Font = fFontNormal;
      this.l_HalfCut_Title_MTMS.Location = this.Point_Calc(30, 50);
      this.l_HalfCut_Title_MTMS.Size = this.Size_Calc(400, LBL_HEIGHT);
      this.l_HalfCut_Title_MTMS.Font = fFontLarge;
      this.l_HalfCut_Title.Location = this.Point_Calc(30, 200);
      this.l_HalfCut_Title.Size = this.Size_Calc(400, 40);
      this.l_HalfCut_Title.Font = fFontNormal;
      this.l_HalfCut.Location = this.Point_Calc(155, 260);
      this.l_HalfCut.Size = this.Size_Calc(155, 40);
      this.l_HalfCut.Font = fFontNormal;
      this.b_HalfCut_Minus.Location = this.Point_Calc(130, 254);
      this.b_HalfCut_Plus.Location = this.Point_Calc(280, 254);
      this.b_HalfCut_Minus.Size = this.Size_Calc(51, 51);
      this.b_HalfCut_Plus.Size = this.Size_Calc(51, 51);
      this.b_HalfCut_Minus.Font = fFontNormal;
      this.b_HalfCut_Plus.Font = fFontNormal;
      this.l_FullCut_Title_MTMS.Location = this.Point_Calc(30, 50);
      this.l_FullCut_Title_MTMS.Size = this.Size_Calc(400, LBL_HEIGHT);
      this.l_FullCut_Title_MTMS.Font = fFontLarge;
      this.l_FullCut_Title.Location = this.Point_Calc(30, 200);
      this.l_FullCut_Title.Size = this.Size_Calc(400, 40);
      this.l_FullCut_Title.Font = fFontNormal;
      this.l_FullCut.Location = this.Point_Calc(155, 260);
      this.l_FullCut.Size = this.Size_Calc(155, 40);
      this.l_FullCut.Font = fFontNormal;
      this.b_FullCut_Minus.Location = this.Point_Calc(130, 254);
      this.b_FullCut_Plus.Location = this.Point_Calc(280, 254);
      this.b_FullCut_Minus.Size = this.Size_Calc(51, 51);
      this.b_FullCut_Plus.Size = this.Size_Calc(51, 51);
      this.b_FullCut_Minus.Font = fFontNormal;
      this.b_FullCut_Plus.Font = fFontNormal;
      this.b_RestoreSetUp_SW.Location = this.Point_Calc(30, 140);
      this.b_RestoreSetUp_SW.Size = this.Size_Calc(400, LBL_HEIGHT);
      this.b_RestoreSetUp_SW.Font = fFontNormal;
      this.b_RestoreSetUp_FW.Location = this.Point_Calc(30, 260);
      this.b_RestoreSetUp_FW.Size = this.Size_Calc(400, LBL_HEIGHT);
      this.b_RestoreSetUp_FW.Font = fFontNormal;
      // Tube printer info lines are stacked one label height apart, starting at y = 20.
      for (ushort index = 0; index < n_TubePrinterInfo; ++index)
      {
        this.l_TubePrinterInfo[index].Location = this.Point_Calc(30, 20 + index * LBL_HEIGHT);
        this.l_TubePrinterInfo[index].Size = this.Size_Calc(510, LBL_HEIGHT);
        this.l_TubePrinterInfo[index].Font = fFontNormal;
      }
      this.rb_TP_Alias[0].Location = this.Point_Calc(10, 50);
      this.rb_TP_Alias[0].Size = this.Size_Calc(400, LBL_HEIGHT);
      this.rb_TP_Alias[0].Font = fFontNormal;
      this.rb_TP_Alias[1].Location = this.Point_Calc(10, 110);
      this.rb_TP_Alias[1].Size = this.Size_Calc(180, LBL_HEIGHT);
      this.rb_TP_Alias[1].Font = fFontNormal;
      this.t_TP_Alias.Location = this.Point_Calc(183, 110);
      this.t_TP_Alias.Size = this.Size_Calc(240, 68);
      this.t_TP_Alias.Font = fFontNormal;
    }

    /// <summary>
    /// Matches the range and line controls to the selected item's edit type. CURRENT_INDIV hides
    /// them all. CURRENT shows only the range label and button. CURRENT_QUICK shows everything and
    /// marks the active line button. Any other edit type leaves visibility as it was. The edit type
    /// is also used as an index into iselectitem_H_Offset, so it must lie within that array.
    /// </summary>
    private void Reselectitem()
    {
      switch (stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iEditLineType)
      {
        case SetupItem.CURRENT_INDIV:
          this.l_Range.Visible = false;
          this.b_Range.Visible = false;
          this.l_Line.Visible = false;
          for (int index = 0; index < this.iMax_LineBTN; ++index)
            this.b_L[index].Visible = false;
          break;
        case SetupItem.CURRENT:
          this.l_Range.Visible = true;
          this.b_Range.Visible = true;
          this.l_Line.Visible = false;
          for (int index = 0; index < this.iMax_LineBTN; ++index)
            this.b_L[index].Visible = false;
          break;
        case SetupItem.CURRENT_QUICK:
          this.l_Range.Visible = true;
          this.b_Range.Visible = true;
          this.l_Line.Visible = true;
          for (int index = 0; index < this.iMax_LineBTN; ++index)
            this.b_L[index].Visible = true;
          // For a quick-edit item, index 0 is marked active when b_LineDataSame reports equal line
          // data for the item, and index 1 otherwise.
          this.SetLineActive(!this.b_LineDataSame(iSetupPage, stS[iSetupPage].iSelectIndex) ? 1 : 0, this.iMax_LineBTN);
          break;
      }
      for (ushort index = 0; index < MAX_SELECT_ITEM; ++index)
      {
        this.l_lbl_selectitem[index].Font = fFontNormal;
        this.l_lbl_selectitem[index].Location = this.Point_Calc(26, this.iH_Pitch * index);
        this.l_lbl_selectitem[index].Size = this.Size_Calc(350, LBL_HEIGHT);
      }
      for (int index = 0; index < MAX_ITEM_PANEL; ++index)
        this.p_I[index].Location = this.Point_Calc(SETUP_PANEL_WIDTH, this.iselectitem_H_Offset[stS[iSetupPage].stIT[stS[iSetupPage].iSelectIndex].iEditLineType] + this.iH_Offset_Right);
    }

    /// <summary>
    /// Scales a design coordinate laid out for a 1264 x 761 area to the current form. The scaling
    /// uses the form's outer size minus 16 horizontally and minus 39 vertically. A 1280 x 800 form
    /// maps coordinates unchanged. A 1040 x 600 form maps (100, 70) to (100*1024/1264, 70*561/761)
    /// = (81, 51), truncated. Multiplying before dividing keeps integer precision.
    /// </summary>
    private Point Point_Calc(int X, int Y)
    {
      return new Point(X * (Size.Width - 16) / 1264, Y * (Size.Height - 39) / 761);
    }

    /// <summary>
    /// Uses the same scaling as Point_Calc, applied to a width and height. A design width of 0, as
    /// used for the auto-sized firmware labels, stays 0.
    /// </summary>
    private Size Size_Calc(int X, int Y)
    {
      return new Size(X * (Size.Width - 16) / 1264, Y * (Size.Height - 39) / 761);
    }

    /// <summary>
    /// Runs an unattended update when frm_Main has flagged one. The model list is refreshed first,
    /// even when no update is pending. When the file is found, the part label, stored path and
    /// enabled state are set as a manual file pick would set them. The start handler is then
    /// invoked directly with null sender and null event args, so ReadDeviceVersion receives null.
    /// If the button already reads Stop, that call only sets the manual-stop flag.
    /// </summary>
    public void FirmwareUpdate()
    {
      this.InitializeModelSelectList();
      if (!frm_Main.stAutoUpdateFirmware.bActive)
        return;
      // Path and file name are joined with a backslash, so sPath is expected without a trailing
      // separator.
      string sFileFullName = frm_Main.stAutoUpdateFirmware.sPath + "\\" + frm_Main.stAutoUpdateFirmware.sFileName;
      if (System.IO.File.Exists(sFileFullName))
      {
        // A file name with "BM" anywhere in it, its start included, is labelled as part 2.
        if (frm_Main.stAutoUpdateFirmware.sFileName.IndexOf("BM") >= 0)
          this.l_FirmwareFileName.Text = "Firmware, Part #2";
        else
          this.l_FirmwareFileName.Text = "Firmware, Part #1";
        this.sFirmwareFullName = sFileFullName;
        this.button_Active.Enabled = true;
        this.button_Active_Click(null, null);
      }
      else
        MessageBox.Show("自動更新韌體，但找不到檔案!");
    }

    /// <summary>
    /// Creates the firmware page controls and adds them all to item panel 3, so p_I must already
    /// hold at least four panels. The start button begins disabled. The progress bar runs from 0 to
    /// 1000. The command arrays must already exist with at least two entries: slot 0 is filled with
    /// the firmware command IDs and slot 1 with the BMP command IDs.
    /// </summary>
    public void InitializeComponent_Firmware()
    {
      this.button_SelectFile = new Button();
      this.button_SelectFile.Margin = new Padding(3, 4, 3, 4);
      this.button_SelectFile.Name = "button_Active";
      this.button_SelectFile.TabIndex = 44;
      this.button_SelectFile.Text = "btn_SelectFirmwareFile".Lang();
      this.button_SelectFile.UseVisualStyleBackColor = true;
      this.button_SelectFile.Click += new EventHandler(this.button_SelectFile_Click);
      this.p_I[3].Controls.Add(this.button_SelectFile);
      this.l_FirmwareFileName = new Label();
      this.l_FirmwareFileName.AutoSize = true;
      this.l_FirmwareFileName.Margin = new Padding(4, 0, 4, 0);
      this.l_FirmwareFileName.Name = "l_FirmwareFileName";
      this.l_FirmwareFileName.TabIndex = 5;
      this.l_FirmwareFileName.Text = "";
      this.p_I[3].Controls.Add(this.l_FirmwareFileName);
      this.l_FirmwareUpdateStatus = new Label();
      this.l_FirmwareUpdateStatus.AutoSize = true;
      this.l_FirmwareUpdateStatus.Margin = new Padding(4, 0, 4, 0);
      this.l_FirmwareUpdateStatus.Name = "l_FirmwareUpdateStatus";
      this.l_FirmwareUpdateStatus.TabIndex = 5;
      this.l_FirmwareUpdateStatus.Text = "";
      this.p_I[3].Controls.Add(this.l_FirmwareUpdateStatus);
      this.l_FirmwareDontPowerOffMessage = new Label();
      this.l_FirmwareDontPowerOffMessage.AutoSize = true;
      this.l_FirmwareDontPowerOffMessage.Margin = new Padding(4, 0, 4, 0);
      this.l_FirmwareDontPowerOffMessage.Name = "l_FirmwareDontPowerOffMessage";
      this.l_FirmwareDontPowerOffMessage.TabIndex = 5;
      this.l_FirmwareDontPowerOffMessage.Text = "";
      this.p_I[3].Controls.Add(this.l_FirmwareDontPowerOffMessage);
      this.button_Active = new Button();
      this.button_Active.Margin = new Padding(3, 4, 3, 4);
      this.button_Active.Name = "button_Active";
      this.button_Active.TabIndex = 44;
      this.button_Active.Text = "StartFirmwareUpdate".Lang();
      this.button_Active.Enabled = false;
      this.button_Active.UseVisualStyleBackColor = true;
      this.button_Active.Click += new EventHandler(this.button_Active_Click);
      this.p_I[3].Controls.Add(this.button_Active);
      this.progressBar_Download = new ProgressBar();
      this.progressBar_Download.Margin = new Padding(3, 4, 3, 4);
      this.progressBar_Download.Maximum = 1000;
      this.progressBar_Download.Name = "progressBar_Download";
      this.progressBar_Download.Step = 1000;
      this.progressBar_Download.TabIndex = 47;
      this.p_I[3].Controls.Add(this.progressBar_Download);
      this.UPDATE_REQUEST[0] = COMMAND_ID_FW_UPDATE_REQUEST;
      this.CHECK_STORAGE[0] = COMMAND_ID_FW_CHECK_STORAGE;
      this.SEND_FILE_INFO[0] = COMMAND_ID_FW_SEND_FILE_INFO;
      this.SEND_FILE_PACKET[0] = COMMAND_ID_FW_SEND_FILE_PACKET;
      this.CHECK_CORRECT[0] = COMMAND_ID_FW_CHECK_CORRECT;
      this.WRITE_FLASH[0] = COMMAND_ID_FW_WRITE_FLASH;
      this.UPDATE_REQUEST[1] = COMMAND_ID_BMP_UPDATE_REQUEST;
      this.CHECK_STORAGE[1] = COMMAND_ID_BMP_CHECK_STORAGE;
      this.SEND_FILE_INFO[1] = COMMAND_ID_BMP_SEND_FILE_INFO;
      this.SEND_FILE_PACKET[1] = COMMAND_ID_BMP_SEND_FILE_PACKET;
      this.CHECK_CORRECT[1] = COMMAND_ID_BMP_CHECK_CORRECT;
      this.WRITE_FLASH[1] = COMMAND_ID_BMP_WRITE_FLASH;
    }

    /// <summary>
    /// Resets one model entry in place through the ref parameter. It clears the filter text, gives
    /// it a fresh four-element entry sequence of zeros, and sets the timer interval to 10. The
    /// button handler later copies that interval into timer_T10mSecond.
    /// </summary>
    public void InitializeMachineType(ref frm_Setup.T_MachineParameters meterModel)
    {
      meterModel.mmpSourceFileName = "";
      meterModel.mmpUpdateEntrySequence = new int[4];
      meterModel.mmpTimerInterval = 10;
    }

    /// <summary>
    /// Rebuilds entry 0 of MachineParameter from the firmware ID suffix returned by Right(2). The
    /// filter text, in description | pattern form, names the update file patterns accepted for that
    /// model. The first two entry-sequence values are the same for every known model. The third is
    /// 34417 for "80" and 34419 for every other known suffix, and the fourth differs per model.
    /// mmpCodeDoWrite is set on every path.
    /// </summary>
    public void InitializeModelSelectList()
    {
      this.InitializeMachineType(ref this.MachineParameter[0]);
      if (Common.MCU.sFWID.Right(2) == "80")
      {
        this.MachineParameter[0].mmpSourceFileName = "mtest files (*.*) | Zenvorix_MTestUpdate*.mtest";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34417;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2072;
      }
      else if (Common.MCU.sFWID.Right(2) == "81")
      {
        // The firmware version is compared as text with the current culture, so zero-padded forms
        // order as expected. For example, "00.30" passes and "00.22" does not. Passing versions
        // also accept the list file pattern that the model adds alongside the update file.
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1;Zenvorix_BMPListV*.mebl";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2080;
      }
      else if (Common.MCU.sFWID.Right(2) == "82")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1;Zenvorix_ME1sBMPListV*.mebls";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2082;
      }
      else if (Common.MCU.sFWID.Right(2) == "83")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1;Zenvorix_BMPListV*.mebl";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2081;
      }
      else if (Common.MCU.sFWID.Right(2) == "84")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1;Zenvorix_ME1sBMPListV*.mebls";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2083;
      }
      else if (Common.MCU.sFWID.Right(2) == "41")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1UpdateSCV*.scme1;Zenvorix_BMPListV*.mebl";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1UpdateSCV*.scme1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2084;
      }
      else if (Common.MCU.sFWID.Right(2) == "42")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1;Zenvorix_ME1sBMPListV*.mebls";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1Update*.me1";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2086;
      }
      else if (Common.MCU.sFWID.Right(2) == "43")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1HUpdate*.scme1H;Zenvorix_BMPListV*.mebl";
        else
          this.MachineParameter[0].mmpSourceFileName = "me1 files (*.*) | Zenvorix_ME1HUpdate*.scme1H";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2085;
      }
      else if (Common.MCU.sFWID.Right(2) == "44")
      {
        if (string.Compare(Common.MCU.sFirmwareVer, "00.23") >= 0)
          this.MachineParameter[0].mmpSourceFileName = "ME-1s files (*.*) | Zenvorix_ME1sHUpdate*.scme1sH;Zenvorix_ME1sBMPListV*.mebls";
        else
          this.MachineParameter[0].mmpSourceFileName = "ME-1s files (*.*) | Zenvorix_ME1sHUpdate*.scme1sH";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2087;
      }
      else if (Common.MCU.sFWID.Right(2) == "85")
      {
        // Suffix "85" has no version check and accepts only its update file pattern.
        this.MachineParameter[0].mmpSourceFileName = "ME-2 files (*.*) | Zenvorix_ME2TCUpdate*.me2T";
        this.MachineParameter[0].mmpUpdateEntrySequence[0] = 43690;
        this.MachineParameter[0].mmpUpdateEntrySequence[1] = 21845;
        this.MachineParameter[0].mmpUpdateEntrySequence[2] = 34419;
        this.MachineParameter[0].mmpUpdateEntrySequence[3] = 2096;
      }
      else
        MessageBox.Show("FirmUpdate Error: Unknown Machine Model(FWID)" + Common.MCU.sFWID.Right(2));
      this.MachineParameter[0].mmpCodeDoWrite = 43690;
    }

    /// <summary>
    /// Configures mySerialPort without opening it. It takes the name of Common.MCU.COMport, and
    /// when that differs from the configured sComPortName the mismatch is only logged. The link
    /// runs at 115200 baud with no parity and one stop bit. Read and write timeouts are 100 ms
    /// each, so a silent device makes each read or write fail after that time instead of blocking.
    /// </summary>
    private void InitialSerialPort()
    {
      if (Common.MCU.COMport.PortName != Common.MCU.sComPortName)
        Log.WriteFtp("MCU.COMport.PortName = " + Common.MCU.COMport.PortName + ", MCU.sComPortName = " + Common.MCU.sComPortName);
      this.mySerialPort.PortName = Common.MCU.COMport.PortName;
      this.mySerialPort.BaudRate = 115200;
      this.mySerialPort.Parity = Parity.None;
      this.mySerialPort.StopBits = StopBits.One;
      this.mySerialPort.ReadTimeout = 100;
      this.mySerialPort.WriteTimeout = 100;
    }

    /// <summary>
    /// Acts as a start/stop toggle, chosen by comparing the button text with the Lang() text for
    /// "StartFirmwareUpdate". Starting disables the other controls, checks the device version,
    /// configures and opens the port, and starts the timer. The button then switches to a red
    /// "Stop". In the stop state, a press only sets flagManualStop and does not touch the port or
    /// the timer.
    /// </summary>
    private void button_Active_Click(object sender, EventArgs e)
    {
      if (this.button_Active.Text == "StartFirmwareUpdate".Lang())
      {
        // The success flag and progress bar are reset before anything else, so a failed start does
        // not leave values from a previous run.
        this.UpdateSuccessful = false;
        this.progressBar_Download.Value = 0;
        this.DisableComponentWhenActive();
        // If the version check fails, the controls are enabled again and the port is never
        // configured or opened.
        if (!this.ReadDeviceVersion(e))
        {
          this.EnableComponentWhenNotActive();
        }
        else
        {
          this.InitialSerialPort();
          try
          {
            // The download state is set to idle before the port opens and the timer starts, so the
            // first timer tick begins from the idle state.
            this.DownloadCB.dcbState = frm_Setup.DCBState.DCBStateIdle;
            this.mySerialPort.Open();
            this.timer_T10mSecond.Interval = this.MachineParameter[0].mmpTimerInterval;
            // The button switches to Stop only after Open and StartTimer succeed. An exception
            // from either call leaves the start text in place.
            this.StartTimer();
            this.button_Active.Text = "Stop";
            this.button_Active.BackColor = Color.Red;
          }
          catch (Exception ex)
          {
            // If opening the port fails, the controls disabled earlier are enabled again.
            MessageBox.Show("This port has been occupied, please check it again.\r\n" + ex, "Error");
            this.EnableComponentWhenNotActive();
          }
        }
      }
      else
        this.flagManualStop = true;
    }
  }
}
