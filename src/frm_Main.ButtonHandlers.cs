/*
 * Responds to the main form's menu, print-type, segment and edit buttons, and to keyboard and
 * mouse events on the rich-text input box. The shared state is static: stSeg holds the segment
 * data, p_Seg holds the matching on-screen panels at the same indices, iCurrentSegPtr marks the
 * segment being edited, and stSet holds print settings for the chosen print type. Child dialogs
 * exchange data through static fields, which are set before ShowDialog and read after it returns.
 * After anything that can change a segment, ReCheckOneSeg redraws it, and the print button's state
 * is worked out again from bPrintBtnEnable.
 */
using ExtensionMethods;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Windows.Forms;

namespace BriroNix
{
	public partial class frm_Main : Form
	{
		/// <summary>
		/// Resets segment index to defaults for the current print type, and also rewrites several
		/// global settings in stSet and Common.MCU. Every key is prefixed with the print type
		/// number, so iPrintType 2 reads "2_Multiple", "2_MS" and so on. A value that is not
		/// numeric makes Convert.ToUInt16 throw FormatException, and no values are written back.
		/// </summary>
		private void SetDefaultSegmentData(int index)
		{
			// Only the "Setup" section of TP20.ini in the app data folder is read.
			IniManager iniManager = new IniManager(frm_Main.sAppDataPath + "\\TP20.ini");
			frm_Main.stSeg[index].iMultiple = Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_Multiple", "2"));
			frm_Main.p_Seg[index].l_Mul.Text = frm_Main.stSeg[index].iMultiple.ToString();
			frm_Main.stSeg[index].sText = "";
			frm_Main.stSeg[index].sTextAttrib = "";
			// MS is an index into the print type's list of size items, and the print height is
			// looked up from that list. The stored default index is used when the key is absent.
			frm_Main.stSet.MS = Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_MS", frm_Main.stPrintSize[frm_Main.stSet.iPrintType].iDefaultSelectedIndex.ToString()));
			frm_Main.stSet.iPrintHeight = frm_Main.stPrintSize[frm_Main.stSet.iPrintType].iItemValue[frm_Main.stSet.MS];
			frm_Main.stSeg[index].iSegLength = Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_iSegLength", this.iSegLengthDefaultValue[frm_Main.stSet.iPrintType].ToString()));
			frm_Main.stSeg[index].iContType = 0;
			frm_Main.stSeg[index].sContStart = "";
			frm_Main.stSeg[index].sContStop = "";
			frm_Main.stSeg[index].iContStep = 1;
			frm_Main.stSeg[index].iBorder = 0;
			// CSFS must be set before the font height, because it selects the height-table entry.
			frm_Main.stSeg[index].Line[0].CSFS = Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_CSFS", this.sDefaultCSFS[frm_Main.stSet.iPrintType]));
			int iFontHeight;
			// A CSFS of 0 means font height 0. Any other value counts back from the end of the
			// table: with N_FONTS 10 and CSFS 3, entry 7 is used.
			if (frm_Main.stSeg[index].Line[0].CSFS != 0)
			{
				iFontHeight = frm_Main.stFontHeight.iItemValue[frm_Main.N_FONTS - frm_Main.stSeg[index].Line[0].CSFS];
			}
			else
			{
				iFontHeight = 0;
			}
			frm_Main.stSeg[index].Line[0].iFontHeight = Convert.ToUInt16(iFontHeight);
			// Each of these lookups passes the ini value to iGetstSetupItemSelectedIndex to get a
			// position in that item list, then takes the item value at that position.
			frm_Main.stSeg[index].Line[0].iFontWidth = frm_Main.stFontWidth.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stFontWidth, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_FontWidth", "65535")))];
			// The cut depth goes into the global MCU state, not into the segment. Convert.ToByte
			// throws OverflowException if the table value exceeds 255.
			Common.MCU.iHC = Convert.ToByte(frm_Main.stHCutdepth.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stHCutdepth, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_HCutdepth", "65535")))]);
			frm_Main.stSet.iHCutMethod = frm_Main.stHCutMethod[frm_Main.stSet.iPrintType].iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stHCutMethod[frm_Main.stSet.iPrintType], Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_HCutMethod", "65535")))];
			frm_Main.stSeg[index].Line[0].iCharHSpace = frm_Main.stCharHSpace.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stCharHSpace, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_CharHSpace", "65535")))];
			frm_Main.stSeg[index].iCharVSpace = frm_Main.stCharVSpace.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stCharVSpace, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_CharVSpace", "65535")))];
			frm_Main.stSeg[index].iCharHV = frm_Main.stCharHV.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stCharHV, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_CharHV", "65535")))];
			frm_Main.stSeg[index].Line[0].iFontName = 16;
			for (int i = 1; i < frm_Main.stSeg[index].Line.Length; i++)
			{
				frm_Main.stSeg[index].Line[i].iFontName = frm_Main.stSeg[index].Line[0].iFontName;
				frm_Main.stSeg[index].Line[i].CSFS = frm_Main.stSeg[index].Line[0].CSFS;
				frm_Main.stSeg[index].Line[i].iFontHeight = frm_Main.stSeg[index].Line[0].iFontHeight;
				frm_Main.stSeg[index].Line[i].iFontWidth = frm_Main.stSeg[index].Line[0].iFontWidth;
				frm_Main.stSeg[index].Line[i].iCharHSpace = frm_Main.stSeg[index].Line[0].iCharHSpace;
			}
			// These stSet values are global and shared by all segments, so they are reloaded
			// whenever any segment is reset.
			frm_Main.stSet.iDuplMethod = frm_Main.stDuplMethod.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stDuplMethod, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_DuplMethod", "65535")))];
			frm_Main.stSet.i69Mode = frm_Main.st69Mode.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.st69Mode, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_69Mode", "65535")))];
			frm_Main.stSet.iDensity = frm_Main.stDensity.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stDensity, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_Density", "65535")))];
			frm_Main.stSet.iAlign = frm_Main.stAlign.iItemValue[iGetstSetupItemSelectedIndex(frm_Main.stAlign, Convert.ToUInt16(iniManager.ReadIniFile("Setup", frm_Main.stSet.iPrintType + "_Align", "65535")))];
		}

		/// <summary>
		/// Returns the file's MD5 as 32 uppercase hex digits with no separators. File.OpenRead
		/// throws if the file is missing or cannot be read, and an empty file still yields a hash.
		/// </summary>
		public static string CalculateFileMD5(string filename)
		{
			string result;
			using (MD5 md5 = MD5.Create())
			{
				using (FileStream fileStream = File.OpenRead(filename))
				{
					byte[] bHash = md5.ComputeHash(fileStream);
					// BitConverter gives "AB-CD-…", and removing the dashes leaves "ABCD…".
					result = BitConverter.ToString(bHash).Replace("-", "");
				}
			}
			return result;
		}

		/// <summary>
		/// Dispatches the three menu buttons: 0 opens the material dialog, 1 opens setup, and 2
		/// opens the file browser. Each dialog is sized to 96% of the main form and inset by 2% on
		/// every side.
		/// </summary>
		private void b_btn_menu_Click(int index)
		{
			switch (index)
			{
			case 0:
			{
				// With a main form of 1000×800 at (100,50), the dialog is 960×768 at (120,66).
				new frm_Material
				{
					TopMost = !this.bTopMost,
					StartPosition = FormStartPosition.Manual,
					Size = new Size(Convert.ToUInt16(this.Width * 0.96), Convert.ToUInt16(this.Height * 0.96)),
					Location = new Point(Convert.ToInt16(this.Left + this.Width * 0.02), Convert.ToInt16(this.Top + this.Height * 0.02))
				}.ShowDialog(this);
				// The dialog may change settings that affect any segment, so all segments are
				// rechecked and redrawn before the print button's state is worked out again.
				for (int i = 0; i < frm_Main.stSeg.Length; i++)
				{
					this.ReCheckOneSeg(i);
				}
				this.b_btn_op[(int)p_OP.print].Enabled = this.bPrintBtnEnable();
				// The violation-filter button is shown exactly when printing is disabled.
				this.b_btn_in[0].Visible = !this.b_btn_op[(int)p_OP.print].Enabled;
				this.ShowViolationMsg(false);
				break;
			}
			case 1:
			{
				// The current work is saved before the setup dialog opens.
				SaveLastRUNFile(true);
				new frm_Setup
				{
					TopMost = this.bTopMost,
					StartPosition = FormStartPosition.Manual,
					Size = new Size(Convert.ToUInt16(this.Width * 0.96), Convert.ToUInt16(this.Height * 0.96)),
					Location = new Point(Convert.ToInt16(this.Left + this.Width * 0.02), Convert.ToInt16(this.Top + this.Height * 0.02))
				}.ShowDialog(this);
				this.ShowViolationMsg(false);
				for (int j = 0; j < frm_Main.stSeg.Length; j++)
				{
					this.ReCheckOneSeg(j);
				}
				this.b_btn_op[(int)p_OP.print].Enabled = this.bPrintBtnEnable();
				this.b_btn_in[0].Visible = !this.b_btn_op[(int)p_OP.print].Enabled;
				Set_t_Input_Text();
				break;
			}
			case 2:
			{
				// Cleared before the dialog so that an empty value afterwards means nothing was
				// chosen and nothing is loaded.
				frm_Main.sLoadFileJson = "";
				SaveLastRUNFile(true);
				new frm_Files
				{
					TopMost = this.bTopMost,
					StartPosition = FormStartPosition.Manual,
					Size = new Size(Convert.ToUInt16(this.Width * 0.96), Convert.ToUInt16(this.Height * 0.96)),
					Location = new Point(Convert.ToInt16(this.Left + this.Width * 0.02), Convert.ToInt16(this.Top + this.Height * 0.02))
				}.ShowDialog(this);
				// frm_Files signals one of two outcomes through sLoadFileJson: this keyword value,
				// or a file path to load.
				if (frm_Main.sLoadFileJson == "[KEYWORD_IMPORT]")
				{
					// The timer is paused while segments are rebuilt, then restored to whatever
					// state it had before, not simply turned on.
					bool enabled = this.timer1.Enabled;
					this.timer1.Enabled = false;
					this.EditMode_StartButtonOffInputOn();
					frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
					this.timer1.Enabled = enabled;
				}
				else if (frm_Main.sLoadFileJson != "")
				{
					bool enabled = this.timer1.Enabled;
					this.timer1.Enabled = false;
					// Existing segments are cleared before loading, so the file's segments replace
					// them rather than being appended.
					frm_Main.delete_All_Segment();
					// Names ending in ".ETB" are read as JSON, and any other file goes to the EMWD
					// reader.
					if (MyExtensions.Right(frm_Main.sLoadFileJson, 4) == ".ETB")
					{
						this.FileReadJson(frm_Main.sLoadFileJson);
					}
					else
					{
						this.FileReadEMWD(frm_Main.sLoadFileJson);
					}
					this.EditMode_StartButtonOffInputOn();
					this.timer1.Enabled = enabled;
				}
				break;
			}
			}
		}

		/// <summary>
		/// Re-evaluates one segment after its data or the settings changed. A segment with a
		/// violation gets a placeholder image stretched to its nominal length, and a valid one gets
		/// its real bitmap.
		/// </summary>
		private void ReCheckOneSeg(int i)
		{
			// This call computes both bViolation and the calculated lengths the branches below
			// rely on, so it must run first.
			frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[i]);
			if (frm_Main.stSeg[i].bViolation)
			{
				// Pixel length is iSegLength × iDPI / 254. For example, iSegLength 127 at iDPI 300
				// gives 150 pixels.
				frm_Main.stSeg[i].iCalc_ActualPrintLength_pixel = Convert.ToUInt16(frm_Main.stSeg[i].iSegLength * Common.iDPI / 254);
				p_Seg_ReLength(i);
				// The violation image is loaded from the image folder each time.
				frm_Main.stSeg[i].bmp = BitmapfromFileStream(frm_Main.sImagePath + "Violation.png");
			}
			else
			{
				// GenSegBitmap is expected to fill stSeg[i].bmp, which the next line puts on
				// screen.
				frm_Main.GenSegBitmap(i);
			}
			frm_Main.p_Seg[i].p_Bmp.Image = frm_Main.stSeg[i].bmp;
		}

		/// <summary>
		/// Buttons 0–3 choose a print type and start a fresh single-segment job. Button 4 opens the
		/// manual for the current language if the PDF exists.
		/// </summary>
		private void p_btn_type_Click(int index)
		{
			if (index <= 3)
			{
				frm_Main.Load_Material_icon(index);
				// Only the data array is cut to one segment here. The print type is changed before
				// SetDefaultSegmentData, because that method reads every default from keys
				// prefixed with the type.
				Array.Resize<struct_Seg>(ref frm_Main.stSeg, 1);
				frm_Main.iCurrentSegPtr = 0;
				frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText = "";
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib = "";
				// For the emptied text, the line count is recomputed and the Line array is resized
				// to match before defaults are applied to its entries.
				ushort nLine = frm_Main.iCalc_nLine(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText);
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].iCalc_nLine = nLine;
				Array.Resize<struct_SegLine>(ref frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line, nLine);
				frm_Main.stSet.iPrintType = Convert.ToUInt16(index);
				this.SetDefaultSegmentData(0);
				this.EditMode_StartButtonOffInputOn();
				Set_t_Input_Text();
			}
			if (index == 4 && File.Exists(frm_Main.sAppDataPath + "\\Manual" + Common.iLanguage + ".pdf"))
			{
				// On Unix the PDF is opened through xdg-open, with the path quoted and backslashes
				// turned into slashes. Elsewhere the PDF path itself is started with no arguments.
				Process.Start(Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : frm_Main.sAppDataPath + "\\Manual" + Common.iLanguage + ".pdf", Environment.OSVersion.Platform == PlatformID.Unix ? "\"" + (frm_Main.sAppDataPath + "\\Manual" + Common.iLanguage + ".pdf").Replace('\\', '/') + "\"" : "");
			}
		}

		/// <summary>
		/// Segment-list buttons: 0 toggles showing only segments with violations, 1 deletes the
		/// current segment, and 2 inserts a new one.
		/// </summary>
		private void b_btn_in_Click(int index)
		{
			switch (index)
			{
			case 0:
			{
				// The button caption names the mode the next click will switch to: "Seg.All" while
				// filtering and "Seg.Err" otherwise.
				frm_Main.bShowViolationOnly = !frm_Main.bShowViolationOnly;
				if (frm_Main.bShowViolationOnly)
				{
					this.b_btn_in[0].Text = MyExtensions.Lang("Seg.All");
					// When the filter turns on and the current segment is valid (and so about to
					// be hidden), the selection moves to the first segment with a violation.
					if (!frm_Main.stSeg[frm_Main.iCurrentSegPtr].bViolation)
					{
						int j;
						for (j = 0; j < frm_Main.stSeg.Length; j++)
						{
							if (frm_Main.stSeg[j].bViolation)
							{
								break;
							}
						}
						// If j reached the end, no segment has a violation. An error is shown and
						// the current segment stays selected, even though the loop below hides it.
						if (j == frm_Main.stSeg.Length)
						{
							this.MessageBoxShowError("No Violation Error!");
						}
						else
						{
							// Background image 1 marks the current segment and image 0 the others,
							// so the old segment is unmarked before the pointer moves.
							frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[0];
							frm_Main.iCurrentSegPtr = Convert.ToUInt16(j);
							frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
						}
					}
				}
				else
				{
					this.b_btn_in[0].Text = MyExtensions.Lang("Seg.Err");
				}
				// Visibility is set for every panel, so turning the filter off shows all segments
				// again.
				for (int k = 0; k < frm_Main.stSeg.Length; k++)
				{
					if (frm_Main.bShowViolationOnly && !frm_Main.stSeg[k].bViolation)
					{
						frm_Main.p_Seg[k].Seg.Visible = false;
					}
					else
					{
						frm_Main.p_Seg[k].Seg.Visible = true;
					}
				}
				Set_t_Input_Text();
				break;
			}
			case 1:
				// Whatever the answer, the highlight is refreshed afterwards, because a deletion
				// may have moved iCurrentSegPtr.
				if (MessageBox.Show(MyExtensions.Lang("Dialogue.DeleteSeg") + " " + (frm_Main.iCurrentSegPtr + 1).ToString() + " ?", "Dialogue.Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
				{
					frm_Main.delete_Current_Segment();
				}
				frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
				this.b_btn_op[(int)p_OP.print].Enabled = this.bPrintBtnEnable();
				this.b_btn_in[0].Visible = !this.b_btn_op[(int)p_OP.print].Enabled;
				break;
			// Holding Shift inserts before the current segment, and otherwise the new one goes
			// after it. The new segment inherits settings from its neighbour, with its text and
			// sequence cleared.
			case 2:
			{
				bool bInsertBefore = false;
				if (Control.ModifierKeys == Keys.Shift)
				{
					bInsertBefore = true;
				}
				// Example without Shift: with 3 segments and pointer 1, the array grows to 4, the
				// pointer becomes 2, stSeg[3] takes the old stSeg[2], and stSeg[2] is filled from
				// stSeg[1]. With Shift the pointer stays 1, everything from 1 up shifts right, and
				// slot 1 is filled from slot 2.
				Array.Resize<struct_Seg>(ref frm_Main.stSeg, frm_Main.stSeg.Length + 1);
				if (!bInsertBefore)
				{
					frm_Main.iCurrentSegPtr += 1;
				}
				for (int i = frm_Main.stSeg.Length - 1; i > frm_Main.iCurrentSegPtr; i--)
				{
					frm_Main.stSeg[i] = frm_Main.stSeg[i - 1];
				}
				if (bInsertBefore)
				{
					frm_Main.stSeg[frm_Main.iCurrentSegPtr] = frm_Main.stSeg[frm_Main.iCurrentSegPtr + 1];
				}
				else
				{
					frm_Main.stSeg[frm_Main.iCurrentSegPtr] = frm_Main.stSeg[frm_Main.iCurrentSegPtr - 1];
				}
				// The inherited copy keeps multiple, length and font settings, and only the
				// content and sequence fields are reset.
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText = "";
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib = "";
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContType = 0;
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContStep = 1;
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStart = "";
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStop = "";
				// Line gets its own one-element array before its first entry is set, so these
				// writes do not go through the Line array reference carried over from the
				// neighbour.
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line = new struct_SegLine[1];
				if (bInsertBefore)
				{
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0] = frm_Main.stSeg[frm_Main.iCurrentSegPtr + 1].Line[0];
				}
				else
				{
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].Line[0] = frm_Main.stSeg[frm_Main.iCurrentSegPtr - 1].Line[0];
				}
				// The panel is created only after the data slot exists, at the same index, keeping
				// p_Seg aligned with stSeg.
				p_Seg_Add(frm_Main.iCurrentSegPtr);
				// The neighbour that was current loses the highlight, and the new segment gains
				// it.
				if (bInsertBefore)
				{
					frm_Main.p_Seg[frm_Main.iCurrentSegPtr + 1].p_Bgd.Image = frm_Main.bmp_Material_icon[0];
				}
				else
				{
					frm_Main.p_Seg[frm_Main.iCurrentSegPtr - 1].p_Bgd.Image = frm_Main.bmp_Material_icon[0];
				}
				frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
				frm_Main.p_Seg[frm_Main.iCurrentSegPtr].l_Mul.Text = frm_Main.stSeg[frm_Main.iCurrentSegPtr].iMultiple.ToString();
				frm_Main.p_Seg[frm_Main.iCurrentSegPtr].l_Seq.Text = "";
				frm_Main.t_Input.Text = "";
				frm_Main.t_Input.SelectionBackColor = Color.White;
				frm_Main.t_Input.Focus();
				break;
			}
			}
		}

		/// <summary>
		/// Shared click handler for a segment's multiple label and multiple icon. The control's
		/// Name holds the segment index, which is why deletions rename controls after shifting.
		/// </summary>
		public static void p_Seg_mul_Click(object sender, EventArgs e)
		{
			frm_Multiple fMultiple = new frm_Multiple();
			// Only a Label or a PictureBox is expected. Any other sender type would fail the
			// PictureBox cast.
			if (sender.GetType().Name == "Label")
			{
				frm_Main.iSetMultiSeg = Convert.ToUInt16(((Label)sender).Name);
			}
			else
			{
				frm_Main.iSetMultiSeg = Convert.ToUInt16(((PictureBox)sender).Name);
			}
			fMultiple.StartPosition = FormStartPosition.Manual;
			fMultiple.ShowDialog();
		}

		/// <summary>
		/// Deletes from the end until one segment remains, then clears that last one. With 3
		/// segments, indices 2 and 1 are removed, and segment 0 is then emptied in place rather
		/// than removed.
		/// </summary>
		public static void delete_All_Segment()
		{
			// Deleting the last entry each time avoids shifting the remaining segments.
			while (frm_Main.stSeg.Length > 1)
			{
				frm_Main.iCurrentSegPtr = Convert.ToUInt16(frm_Main.stSeg.Length - 1);
				frm_Main.delete_Current_Segment();
			}
			frm_Main.delete_Current_Segment();
		}

		/// <summary>
		/// Removes the segment at iCurrentSegPtr, or empties it if it is the only one, then reloads
		/// the input box from whichever segment is current afterwards.
		/// </summary>
		public static void delete_Current_Segment()
		{
			// At least one segment always stays, so a lone segment is reset to one empty line and
			// redrawn instead of being removed.
			if (frm_Main.stSeg.Length == 1)
			{
				frm_Main.stSeg[0].sText = "";
				frm_Main.stSeg[0].sTextAttrib = "";
				frm_Main.stSeg[0].iCalc_nLine = 1;
				frm_Main.stSeg[0].iContType = 0;
				Array.Resize<struct_SegLine>(ref frm_Main.stSeg[0].Line, 1);
				frm_Main.p_Seg[0].l_Seq.Text = "";
				frm_Main.p_Seg[0].p_Bmp.Image = null;
				frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[0]);
				frm_Main.GenSegBitmap(0);
			}
			else
			{
				// Data and panels shift left together. Each moved panel is renumbered and renamed
				// to its new index, because click handlers parse Name as the segment index.
				for (int i = frm_Main.iCurrentSegPtr; i < frm_Main.stSeg.Length - 1; i++)
				{
					frm_Main.stSeg[i] = frm_Main.stSeg[i + 1];
					frm_Main.p_Seg[i] = frm_Main.p_Seg[i + 1];
					frm_Main.p_Seg[i].l_Num.Text = (i + 1).ToString();
					frm_Main.p_Seg[i].p_Bgd.Name = i.ToString();
					frm_Main.p_Seg[i].p_Bmp.Name = i.ToString();
					frm_Main.p_Seg[i].l_Mul.Name = i.ToString();
					frm_Main.p_Seg[i].p_Mul.Name = i.ToString();
				}
				Array.Resize<struct_Seg>(ref frm_Main.stSeg, frm_Main.stSeg.Length - 1);
				// This relies on flp_Edit holding the segment panels in the same order as p_Seg.
				frm_Main.flp_Edit.Controls.RemoveAt(frm_Main.iCurrentSegPtr);
				Array.Resize<p_Seg>(ref frm_Main.p_Seg, frm_Main.p_Seg.Length - 1);
				// Example: deleting index 3 of 4 leaves 3 segments. The pointer would equal the
				// length, so it moves back to 2, the new last segment.
				if (frm_Main.iCurrentSegPtr == frm_Main.stSeg.Length)
				{
					frm_Main.iCurrentSegPtr -= 1;
				}
			}
			// The input box is refilled while this flag is false, and the flag is set back to true
			// afterwards.
			frm_Main.b_RUN_t_Input_TextChanged = false;
			frm_Main.t_Input.Text = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText;
			frm_Main.Set_t_Input_Attrib(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib);
			frm_Main.b_RUN_t_Input_TextChanged = true;
		}

		/// <summary>
		/// Printing needs the Zenvorix-group flag or an online MCU, and no segment may have a
		/// violation.
		/// </summary>
		private bool bPrintBtnEnable()
		{
			return (Common.PCID.bZenvorixGroup || Common.MCU.bMCUOnline) && !this.bAnyViolationExist();
		}

		/// <summary>
		/// Edit-operation buttons: 0 print, 1 superscript, 2 subscript, 3 special character, 4
		/// sequence number, 5 jump to segment, 6 multiple.
		/// </summary>
		private void b_btn_op_Click(int index)
		{
			switch (index)
			{
			case 0:
				// The print button is disabled while the print dialog is open and enabled again
				// when it closes. The current work is saved first.
				this.b_btn_op[(int)p_OP.print].Enabled = false;
				SaveLastRUNFile(true);
				this.F_Print = new frm_Print();
				this.F_Print.StartPosition = FormStartPosition.Manual;
				this.F_Print.Size = new Size(Convert.ToUInt16(this.Width * 0.96), Convert.ToUInt16(this.Height * 0.96));
				this.F_Print.Location = new Point(Convert.ToInt16(this.Left + this.Width * 0.02), Convert.ToInt16(this.Top + this.Height * 0.02));
				this.F_Print.ShowDialog(this);
				this.F_Print.Dispose();
				this.b_btn_op[(int)p_OP.print].Enabled = true;
				break;
			case 1:
				// Superscript and subscript are mutually exclusive. Turning one on first turns the
				// other off and resets the font, and clicking the active one turns it off.
				if (this.b_Input_Font_Sup)
				{
					this.b_Input_Font_Sup = false;
					this.t_Input_Font_Set_Normal();
				}
				else
				{
					if (this.b_Input_Font_Sub)
					{
						this.b_Input_Font_Sub = false;
						this.t_Input_Font_Set_Normal();
					}
					this.b_Input_Font_Sup = true;
					this.t_Input_Font_Set_Sup();
				}
				this.Set_SupSub_Btn();
				break;
			case 2:
				if (this.b_Input_Font_Sub)
				{
					this.b_Input_Font_Sub = false;
					this.t_Input_Font_Set_Normal();
				}
				else
				{
					if (this.b_Input_Font_Sup)
					{
						this.b_Input_Font_Sup = false;
						this.t_Input_Font_Set_Normal();
					}
					this.b_Input_Font_Sub = true;
					this.t_Input_Font_Set_Sub();
				}
				this.Set_SupSub_Btn();
				break;
			case 3:
				// The special-character list is loaded on first use only, and the
				// electrical-symbol check runs alongside that load.
				if (frm_Main.stSpecChar.Length == 0)
				{
					this.LoadSpecCharFile();
					frm_Main.bElecSymbolExist = this.bCheckbElecSymbol();
				}
				// Reset to null so that a non-null value after the dialog means a character was
				// picked.
				frm_Main.sSpecChar = null;
				new frm_SpecChar
				{
					TopMost = !this.bTopMost,
					StartPosition = FormStartPosition.Manual,
					Size = new Size(Convert.ToUInt16(this.Width * 0.96), Convert.ToUInt16(this.Height * 0.96)),
					Location = new Point(Convert.ToInt16(this.Left + this.Width * 0.02), Convert.ToInt16(this.Top + this.Height * 0.02))
				}.ShowDialog(this);
				if (frm_Main.sSpecChar != null)
				{
					// For an empty segment, the box is first refilled from the segment and the
					// caret placed at the end.
					if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText == "")
					{
						frm_Main.t_Input.Text = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText;
						frm_Main.Set_t_Input_Attrib(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib);
						frm_Main.t_Input.SelectionStart = frm_Main.t_Input.TextLength;
					}
					int selectionStart = frm_Main.t_Input.SelectionStart;
					frm_Main.t_Input.SelectedText = frm_Main.sSpecChar;
					frm_Main.t_Input.Focus();
					// The caret goes one position past the old insertion point, which is directly
					// after the inserted text when sSpecChar is a single character.
					frm_Main.t_Input.Select(selectionStart + 1, 0);
				}
				break;
			case 4:
			{
				frm_SeqNum fSeqNum = new frm_SeqNum();
				frm_Main.frm_Main_Size = this.Size;
				frm_Main.frm_Main_Location = this.Location;
				fSeqNum.StartPosition = FormStartPosition.Manual;
				// The segment's sequence settings are copied into the static Seq_* fields that
				// frm_SeqNum edits. They are copied back only if the dialog sets Seq_bUpdate.
				frm_Main.Seq_iContType = frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContType;
				frm_Main.Seq_sContStart = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStart;
				frm_Main.Seq_sContStop = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStop;
				frm_Main.Seq_iContStep = frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContStep;
				// A stored step of 0 is shown as 1.
				if (frm_Main.Seq_iContStep == 0)
				{
					frm_Main.Seq_iContStep = 1;
				}
				// Recorded before the dialog: a segment with no sequence type is getting its first
				// sequence.
				bool bNewSeq = frm_Main.Seq_iContType == 0;
				fSeqNum.ShowDialog();
				if (frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText == "")
				{
					frm_Main.t_Input.Text = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText;
					frm_Main.Set_t_Input_Attrib(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib);
					frm_Main.t_Input.SelectionStart = frm_Main.t_Input.TextLength;
				}
				// When the update is accepted, the maximum digit count is recomputed, the segment
				// is rechecked, and the print button is reevaluated.
				if (frm_Main.Seq_bUpdate)
				{
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContType = frm_Main.Seq_iContType;
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStart = frm_Main.Seq_sContStart;
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].sContStop = frm_Main.Seq_sContStop;
					frm_Main.stSeg[frm_Main.iCurrentSegPtr].iContStep = frm_Main.Seq_iContStep;
					frm_Main.p_Seg[frm_Main.iCurrentSegPtr].l_Seq.Text = sGenSeqString(frm_Main.iCurrentSegPtr);
					frm_Main.iCalc_Cont_MUL_MAXDigit(ref frm_Main.stSeg[frm_Main.iCurrentSegPtr]);
					this.ReCheckOneSeg(frm_Main.iCurrentSegPtr);
					this.b_btn_op[(int)p_OP.print].Enabled = this.bPrintBtnEnable();
					this.b_btn_in[0].Visible = !this.b_btn_op[(int)p_OP.print].Enabled;
					// An inverted "N" placeholder is inserted only when a sequence is added for
					// the first time, not when an existing one is edited.
					if (bNewSeq)
					{
						this.t_Input_Font_Ins_InvN();
					}
				}
				break;
			}
			case 5:
			{
				frm_SelectSeg fSelectSeg = new frm_SelectSeg();
				frm_Main.frm_Main_Size = this.Size;
				frm_Main.frm_Main_Location = this.Location;
				fSelectSeg.StartPosition = FormStartPosition.Manual;
				DialogResult dialogResult = fSelectSeg.ShowDialog();
				// GetMsg returns a 1-based segment number, which is converted to an index below.
				// Text that is not numeric makes Convert.ToInt16 throw.
				if (dialogResult == DialogResult.OK && fSelectSeg.GetMsg() != "")
				{
					// Jumping to a segment hidden by the violation filter is refused, and the
					// selection stays where it was.
					int iSegIndex = Convert.ToInt16(fSelectSeg.GetMsg()) - 1;
					if (frm_Main.bShowViolationOnly && !frm_Main.stSeg[iSegIndex].bViolation)
					{
						this.MessageBoxShowError("選擇的段落目前是隱藏的！");
					}
					else
					{
						frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[0];
						frm_Main.iCurrentSegPtr = Convert.ToUInt16(iSegIndex);
						frm_Main.p_Seg[frm_Main.iCurrentSegPtr].p_Bgd.Image = frm_Main.bmp_Material_icon[1];
						Set_t_Input_Text();
						frm_Main.t_Input.Focus();
					}
				}
				break;
			}
			// Opens the multiple dialog for the current segment, using the same iSetMultiSeg
			// channel that p_Seg_mul_Click uses.
			case 6:
			{
				frm_Multiple fMultiple = new frm_Multiple();
				frm_Main.frm_Main_Size = this.Size;
				frm_Main.frm_Main_Location = this.Location;
				frm_Main.iSetMultiSeg = frm_Main.iCurrentSegPtr;
				fMultiple.StartPosition = FormStartPosition.Manual;
				fMultiple.ShowDialog();
				break;
			}
			}
		}

		/// <summary>
		/// The sup and sub buttons show red while active and black otherwise.
		/// </summary>
		private void Set_SupSub_Btn()
		{
			if (this.b_Input_Font_Sup)
			{
				this.b_btn_op[1].ForeColor = Color.Red;
			}
			else
			{
				this.b_btn_op[1].ForeColor = Color.Black;
			}
			if (this.b_Input_Font_Sub)
			{
				this.b_btn_op[2].ForeColor = Color.Red;
			}
			else
			{
				this.b_btn_op[2].ForeColor = Color.Black;
			}
		}

		/// <summary>
		/// Collapses the selection to the caret, so these formats apply to the next typed text: no
		/// offset, base font, black on white.
		/// </summary>
		private void t_Input_Font_Set_Normal()
		{
			frm_Main.t_Input.SelectionCharOffset = 0;
			frm_Main.t_Input.SelectionFont = frm_Main.t_InputFont;
			frm_Main.t_Input.SelectionBackColor = Color.White;
			frm_Main.t_Input.SelectionColor = Color.Black;
			frm_Main.t_Input.Select(frm_Main.t_Input.SelectionStart, 0);
			frm_Main.t_Input.Focus();
		}

		private void t_Input_Font_Set_Sup()
		{
			// The base font raised by a third of its size and shrunk to two thirds. For a size-12
			// font that is an offset of 4 and size 8.
			frm_Main.t_Input.SelectionCharOffset = Convert.ToInt16(frm_Main.t_InputFont.Size / 3f);
			frm_Main.t_Input.SelectionFont = new Font(frm_Main.t_InputFont.Name, frm_Main.t_InputFont.Size * 2f / 3f);
			frm_Main.t_Input.Select(frm_Main.t_Input.SelectionStart, 0);
			frm_Main.t_Input.Focus();
		}

		private void t_Input_Font_Set_Sub()
		{
			// Subscript is the same two-thirds font left on the baseline with no offset.
			frm_Main.t_Input.SelectionCharOffset = 0;
			frm_Main.t_Input.SelectionFont = new Font(frm_Main.t_InputFont.Name, frm_Main.t_InputFont.Size * 2f / 3f);
			frm_Main.t_Input.Select(frm_Main.t_Input.SelectionStart, 0);
			frm_Main.t_Input.Focus();
		}

		/// <summary>
		/// Inserts one "N" drawn white on black at the caret, then restores black on white so text
		/// typed afterwards is not inverted.
		/// </summary>
		private void t_Input_Font_Ins_InvN()
		{
			this.t_Input_Font_Set_Normal();
			frm_Main.t_Input.SelectionBackColor = Color.Black;
			frm_Main.t_Input.SelectionColor = Color.White;
			frm_Main.t_Input.SelectedText = "N";
			frm_Main.t_Input.SelectionBackColor = Color.White;
			frm_Main.t_Input.SelectionColor = Color.Black;
			frm_Main.t_Input.Select(frm_Main.t_Input.SelectionStart, 0);
			frm_Main.t_Input.Focus();
		}

		private void l_InputHint_Click(object sender, EventArgs e)
		{
			frm_Main.t_Input.Focus();
		}

		/// <summary>
		/// A mouse click drops any pending super- or subscript mode and resets the selection
		/// colours to black on white.
		/// </summary>
		private void t_Input_Click(object sender, EventArgs e)
		{
			frm_Main.t_Input.SelectionBackColor = Color.White;
			frm_Main.t_Input.SelectionColor = Color.Black;
			if (this.b_Input_Font_Sup || this.b_Input_Font_Sub)
			{
				this.b_Input_Font_Sup = false;
				this.b_Input_Font_Sub = false;
				this.b_btn_op[1].ForeColor = Color.Black;
				this.b_btn_op[2].ForeColor = Color.Black;
			}
		}

		private void t_Input_KeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+V inserts only the clipboard's Unicode text. Marking the key handled stops the
			// control's own paste, which could bring in formatting. An empty clipboard inserts
			// nothing but still blocks the default paste.
			if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
			{
				object clipboardText = Clipboard.GetData(DataFormats.UnicodeText);
				if (clipboardText != null)
				{
					frm_Main.t_Input.SelectedText = clipboardText.ToString();
				}
				e.Handled = true;
			}
			// Key values 37–40 are the arrow keys, and moving the caret ends any super- or
			// subscript mode.
			if (e.KeyValue >= 37 && e.KeyValue <= 40 && (this.b_Input_Font_Sup || this.b_Input_Font_Sub))
			{
				this.b_Input_Font_Sup = false;
				this.b_Input_Font_Sub = false;
				this.b_btn_op[1].ForeColor = Color.Black;
				this.b_btn_op[2].ForeColor = Color.Black;
			}
		}

		/// <summary>
		/// The hint label is hidden after the first key is released.
		/// </summary>
		private void t_Input_KeyUp(object sender, KeyEventArgs e)
		{
			frm_Main.l_InputHint.Visible = false;
		}

		/// <summary>
		/// Keeps sTextAttrib, the per-character attribute string, in step with the text when
		/// Backspace removes one character.
		/// </summary>
		private void t_Input_KeyPress(object sender, KeyPressEventArgs e)
		{
			this.b_PrivBackSpace = false;
			// This acts only when the attributes are exactly one longer than the text.
			if (e.KeyChar == '\b' && frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText.Length + 1 == frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib.Length)
			{
				this.b_PrivBackSpace = true;
				// The character at i_t_Input_SelectStartBackup is dropped. With attributes length
				// 6, text length 5 and backup 3, the result is the first 3 characters plus the
				// last 2.
				frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib = frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib.Substring(0, this.i_t_Input_SelectStartBackup) + MyExtensions.Right(frm_Main.stSeg[frm_Main.iCurrentSegPtr].sTextAttrib, frm_Main.stSeg[frm_Main.iCurrentSegPtr].sText.Length - this.i_t_Input_SelectStartBackup);
			}
			// Outside super- or subscript mode, each keystroke returns the input to normal
			// formatting.
			if (!this.b_Input_Font_Sup && !this.b_Input_Font_Sub)
			{
				this.t_Input_Font_Set_Normal();
			}
		}

		/// <summary>
		/// The cut/copy/paste menu is rebuilt on each right-click with localized captions, and the
		/// previous menu is disposed first.
		/// </summary>
		private void t_Input_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// The old menu is disposed before a new one replaces it.
				if (frm_Main.t_Input.ContextMenu != null)
					frm_Main.t_Input.ContextMenu.Dispose();
				ContextMenu contextMenu = new ContextMenu();
				MenuItem menuItem = new MenuItem(MyExtensions.Lang("Key_Cut"));
				menuItem.Click += CutAction;
				contextMenu.MenuItems.Add(menuItem);
				menuItem = new MenuItem(MyExtensions.Lang("Key_Copy"));
				menuItem.Click += CopyAction;
				contextMenu.MenuItems.Add(menuItem);
				menuItem = new MenuItem(MyExtensions.Lang("Key_Paste"));
				menuItem.Click += PasteAction;
				contextMenu.MenuItems.Add(menuItem);
				frm_Main.t_Input.ContextMenu = contextMenu;
			}
		}

		/// <summary>
		/// Builds the same three-item menu for the hint label shown over the input box.
		/// </summary>
		private void l_InputHint_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				ContextMenu contextMenu = new ContextMenu();
				MenuItem menuItem = new MenuItem(MyExtensions.Lang("Key_Cut"));
				menuItem.Click += CutAction;
				contextMenu.MenuItems.Add(menuItem);
				menuItem = new MenuItem(MyExtensions.Lang("Key_Copy"));
				menuItem.Click += CopyAction;
				contextMenu.MenuItems.Add(menuItem);
				menuItem = new MenuItem(MyExtensions.Lang("Key_Paste"));
				menuItem.Click += PasteAction;
				contextMenu.MenuItems.Add(menuItem);
				frm_Main.l_InputHint.ContextMenu = contextMenu;
			}
		}

		/// <summary>
		/// These menu actions send the keyboard shortcut to the focused control. A paste therefore
		/// goes through t_Input_KeyDown's plain-text handling.
		/// </summary>
		private void CutAction(object sender, EventArgs e)
		{
			SendKeys.Send("^X");
		}

		private void CopyAction(object sender, EventArgs e)
		{
			SendKeys.Send("^C");
		}

		private void PasteAction(object sender, EventArgs e)
		{
			SendKeys.Send("^V");
		}
	}
}
