/*
 * Runs the file page: Save writes the current segments through frm_Main, while Open and the sample
 * list put a chosen path in frm_Main.sLoadFileJson and close the form. The two import buttons
 * either parse an ETB JSON file or a CSV/text file into FI_Set rows, then append them to
 * frm_Main.stSeg or replace its contents, building a panel and bitmap for each new segment. On
 * load, the bundled samples are pruned and renamed for the UI culture, then every *.ETB in the
 * sample folder is listed with a material icon taken from the file's MT value. Resizing keeps a
 * 1024:600 shape and rebuilds every font from the window height.
 */
using ExtensionMethods;
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.IO;
using Newtonsoft.Json;


namespace BriroNix
{
    public partial class frm_Files : Form
    {
        /// <summary>
        /// Normal, large and small fonts are rebuilt on every resize from the form height, so none
        /// of them keeps a fixed point size.
        /// </summary>
        private Font fFontNormal;
        private Font fFontLarge;
        private Font fFontSmall;
        /// <summary>
        /// Starts empty and grows by one entry per *.ETB file found on load; its order matches
        /// listBox1 and iMaterialType index for index.
        /// </summary>
        private string[] sFileNames = new string[] { };
        public frm_Files()
        {
            InitializeComponent();
            // Owner drawing lets listBox_DrawItem paint a material icon next to each sample name.
            listBox1.DrawMode = DrawMode.OwnerDrawFixed;
            listBox1.DrawItem += listBox_DrawItem;
            // Set after InitializeComponent so the 30-pixel height replaces the designer's 12 and
            // leaves room for the 26-pixel icon.
            listBox1.ItemHeight = 30;
        }

        /// <summary>
        /// One image per print material, indexed by material number and filled in frm_Files_Load.
        /// </summary>
        private Image[] imgMaterial;
        /// <summary>
        /// Material number of each listed sample, parallel to sFileNames; an entry stays 0 when its
        /// file cannot be read or parsed.
        /// </summary>
        private int[] iMaterialType;
        private void frm_Files_Load(object sender, EventArgs e)
        {
            // Each row holds a sample's file name on disk, its zh-TW display name and its zh-CN
            // display name, in that order.
            string[,] sName = new string[,] {   { "TPH_TEST_LB.ETB", "印字頭測試.貼紙.ETB", "印字头测试.贴纸.ETB" },
                                                { "TPH_TEST_TB.ETB", "印字頭測試.套管.ETB", "印字头测试.套管.ETB" },
                                                { "TPBARCODE.ETB", "使用中線號機的條碼標籤.ETB", "使用中线号机的条形码标签.ETB" },
                                                { "CODE128.ETB", "一維條碼(Code 128).ETB", "一维条形码(Code 128).ETB" },
                                                { "QRCODE.ETB", "二維條碼(QR Code).ETB", "二维条形码(QR Code).ETB" },
                                                { "CODE39.ETB", "手機條碼(Code 39)發票載具.ETB", "一维条形码(Code 39).ETB" },
                                                { "FRAME.ETB", "加框.ETB", "加框.ETB" },
                                                { "FONTWIDTH.ETB", "字寬標準、擴大、濃縮與上下標.ETB", "字宽标准、扩大、浓缩与上下标.ETB" },
                                                { "PCFONT.ETB", "電腦字體.ETB", "电脑字体.ETB" } };

            #region 非ETUBEL二維版不能看到相關範例
            // Outside bZenvorixGroup, the first three samples are deleted from disk, not just
            // hidden, so they stay gone for later runs too.
            if (!Common.PCID.bZenvorixGroup)
            {
                // Only rows 0 to 2 of sName are removed, and only while bZenvorixGroup is false.
                for (int k = 0; k < 3; k++)
                {
                    if (System.IO.File.Exists(frm_Main.ssamplePath + "\\" + sName[k, 0]))
                    {
                        System.IO.File.Delete(frm_Main.ssamplePath + "\\" + sName[k, 0]);
                    }
                }

            }
            #endregion

            // Renames each sample still under its base name to the display name for the current
            // culture; for any other culture the file keeps its base name, so an already renamed
            // file is skipped because its base name no longer exists.
            for (int k = 0; k < 9; k++)
            {
                if (System.IO.File.Exists(frm_Main.ssamplePath + "\\" + sName[k, 0]))
                {
                    // CultureInfo.Name has the form "zh-TW", so uppercasing gives "ZH-TW" for the
                    // comparison.
                    if (System.Globalization.CultureInfo.CurrentCulture.Name.ToUpper() == "ZH-TW")
                    {
                        System.IO.File.Move(frm_Main.ssamplePath + "\\" + sName[k, 0], frm_Main.ssamplePath + "\\" + sName[k, 1]);
                    }
                    if (System.Globalization.CultureInfo.CurrentCulture.Name.ToUpper() == "ZH-CN")
                    {
                        System.IO.File.Move(frm_Main.ssamplePath + "\\" + sName[k, 0], frm_Main.ssamplePath + "\\" + sName[k, 2]);
                    }
                }
            }

            this.BackColor = Color.FromArgb(232, 232, 232);
            pic_Back.Image = frm_Main.BitmapfromFileStream(frm_Main.sImagePath + "040.png");
            pic_Back.BackColor = Color.Transparent;

            b_Save.Text = "Save".Lang();
            b_Load.Text = "Open".Lang();
            b_Import.Text = "Import".Lang();
            b_Import_MAX.Text = "Import_MAX".Lang();
            b_LoadSample.Text = "OpenSample".Lang();
            l_Save.Text = "l_File_Description_Save".Lang();
            l_Load.Text = "l_File_Description_Load".Lang();
            l_Import.Text = "l_File_Description_Import".Lang();
            l_Import_MAX.Text = "l_File_Description_Import_MAX".Lang();

            // The array length follows the number of print material names, so each material gets
            // exactly one image slot.
            imgMaterial = new Image[frm_Main.stPrintType.sItemName.Length];  //材質
            for (int k = 0; k < imgMaterial.Length; k++)
            {
                // The file name is "Material", the index and a trailing "0", so index 2 loads
                // "Material20.png".
                imgMaterial[k] = Image.FromFile(frm_Main.sImagePath + "Material" + k.ToString() + "0.png");
            }

            var directory = new DirectoryInfo(frm_Main.ssamplePath);
            foreach (var file in directory.GetFiles("*.ETB"))
            {
                // The array is enlarged one slot at a time because the file count is only known
                // while enumerating.
                Array.Resize(ref sFileNames, sFileNames.Length + 1);
                sFileNames[sFileNames.Length - 1] = file.Name;
            }

            iMaterialType = new int[] { };

            for (int k = 0; k < sFileNames.Length; k++)
            {
                // The slot is added before the try block, so a file that fails to read still has
                // an entry, left at 0, and the list and material arrays stay the same length.
                Array.Resize(ref iMaterialType, iMaterialType.Length + 1);
                StreamReader fileR = null;

                try
                {
                    // Only the MT field of the deserialized set is used here, to pick the icon.
                    fileR = new StreamReader(frm_Main.ssamplePath + "\\" + sFileNames[k]);
                    string sJson = fileR.ReadToEnd();
                    fileR.Close();
                    FI_Set fiset = JsonConvert.DeserializeObject<FI_Set>(sJson);
                    iMaterialType[iMaterialType.Length - 1] = fiset.MT;
                }
                catch
                {

                }
                // The last four characters are cut, so "CODE128.ETB" shows as "CODE128";
                // b_LoadSample_Click adds ".ETB" back when building the path.
                listBox1.Items.Add(sFileNames[k].Substring(0, sFileNames[k].Length - 4));
            }

            // No item is selected right after loading, so the sample button starts disabled until
            // listBox1_SelectedIndexChanged enables it.
            if (listBox1.SelectedIndex == -1)
            {
                b_LoadSample.Enabled = false;
            }
            else
            {
                b_LoadSample.Enabled = true;
            }
        }




        /// <summary>
        /// Draws the material icon at the left of the item and the file name 45 pixels to its
        /// right.
        /// </summary>
        private void listBox_DrawItem(object sender, DrawItemEventArgs e)
        {
            // The list raises DrawItem with index -1 when it is empty, and there is no item to
            // paint then.
            if (e.Index == -1) return;
            e.DrawBackground();
            // The 26-pixel icon is offset by 2 in a 30-pixel item, leaving 2 pixels above and
            // below; the icon comes from the material number stored for the same index.
            e.Graphics.DrawImage(imgMaterial[iMaterialType[e.Index]], e.Bounds.X, e.Bounds.Y + 2, 40, 26);
            e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(), e.Font, Brushes.Black,
                new RectangleF(e.Bounds.X + 45, e.Bounds.Y, e.Bounds.Width, e.Bounds.Height), StringFormat.GenericDefault);
            e.DrawFocusRectangle();
        }

        private void frm_Files_Resize(object sender, EventArgs e)
        {
            // The aspect rule applies only in the normal window state, not while maximized or
            // minimized.
            if (WindowState == FormWindowState.Normal)
            {
                // The width follows the height at 1024:600, so a height of 600 gives 1024 and a
                // height of 480 gives 480*1024/600 = 819 after integer division.
                Size = new Size(Size.Height * 1024 / 600, Size.Height);
            }

            // Font sizes scale with the height: at 600 pixels, normal is 600/35 ≈ 17.1 pt, large
            // 600/23 ≈ 26.1 pt bold and small 600/42 ≈ 14.3 pt.
            fFontNormal = new Font("微軟正黑體", Size.Height / 35f, FontStyle.Regular, GraphicsUnit.Point, ((byte)136));
            fFontLarge = new Font("微軟正黑體", Size.Height / 23f, FontStyle.Bold, GraphicsUnit.Point, ((byte)136));
            fFontSmall = new System.Drawing.Font("微軟正黑體", Size.Height / 42f, System.Drawing.FontStyle.Regular);

            // Assigning fonts is skipped until the controls exist, since b_Save is created at the
            // start of InitializeComponent.
            if (b_Save != null)
            {

                b_Save.Font = fFontNormal;
                b_Load.Font = fFontNormal;
                b_Import.Font = fFontNormal;
                b_Import_MAX.Font = fFontNormal;
                b_LoadSample.Font = fFontNormal;
                l_Save.Font = fFontSmall;
                l_Load.Font = fFontSmall;
                l_Import.Font = fFontSmall;
                l_Import_MAX.Font = fFontSmall;
                listBox1.Font = fFontNormal;
            }

        }

        /// <summary>
        /// The save dialog's result is not checked; an empty FileName is what marks a cancelled
        /// dialog here.
        /// </summary>
        private void b_Save_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.Filter = "Zenvorix|*.ETB";
            saveDialog.Title = "Save Zenvorix File";
            saveDialog.ShowDialog();

            if (saveDialog.FileName != "")
            {
                // frm_Main.FileWriteJson gets the target path and the current segment count and
                // does the writing.
                frm_Main.FileWriteJson(saveDialog.FileName, frm_Main.stSeg.Length, true);
            }
        }

        /// <summary>
        /// Nothing is opened here: the chosen path goes into frm_Main.sLoadFileJson and the form
        /// closes.
        /// </summary>
        private void b_Load_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog
            {
                Title = "Select file",
                InitialDirectory = @".\",
                Filter = "Zenvorix|*.ETB;*.EMWD"
            };
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                // Accepts both .ETB and .EMWD files per the dialog filter.
                frm_Main.sLoadFileJson = openDialog.FileName;
                Close();
            }
        }

        /// <summary>
        /// After a file is chosen, Yes replaces all segments and No appends to them; Cancel imports
        /// nothing, yet the form still closes in every case.
        /// </summary>
        private void b_ImPort_Click(object sender, EventArgs e)
        {
            OpenFileDialog openDialog = new OpenFileDialog
            {
                Title = "Select file",
                InitialDirectory = @".\",
                Filter = "Excel csv;Zenvorix|*.csv;*.txt;*.ETB;*.ETB.Json",
            };
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                switch(MessageBox.Show("DeleteCurrentAllSegment".Lang(), "ImportFile".Lang(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Yes:
                        exec_import(openDialog.FileName,true);
                        break;
                    case DialogResult.No:
                        exec_import(openDialog.FileName, false);
                        break;
                    case DialogResult.Cancel:
                        break;
                }
                Close();
            }
        }

        /// <summary>
        /// The file is an ETB JSON set, or else a text file whose lines become segments, with the
        /// comma fields of a line forming the text lines of that segment.
        /// </summary>
        private void exec_import(string sFilename, bool bdelete_All_Segment)
        {
            StreamReader fileR = null;
            // This marker in place of a path tells whatever reads sLoadFileJson that the segments
            // came from an import.
            frm_Main.sLoadFileJson = "[KEYWORD_IMPORT]";

            // With replace, delete_All_Segment runs before the file is read, so the old segments
            // are gone even when reading fails later.
            if (bdelete_All_Segment)
            {
                frm_Main.delete_All_Segment();
            }
            else
            {
                // When appending, the current segment pointer moves to the first index the new
                // rows will take.
                frm_Main.iCurrentSegPtr = Convert.ToUInt16(frm_Main.stSeg.Length);
            }

            FI_Set fiset = null;
            try
            {
                // Checking the last nine characters covers both "name.ETB" and "name.ETB.Json",
                // since ".ETB.Json" is exactly nine characters long.
                if (MyExtensions.Right(sFilename, 9).ToUpper().Contains(".ETB"))
                {
                    fileR = new StreamReader(sFilename);
                    string sJson = fileR.ReadToEnd();
                    fiset = JsonConvert.DeserializeObject<FI_Set>(sJson);
                    fileR.Close();

                }
                else
                {
                    FileInfo fi = new System.IO.FileInfo(sFilename);
                    Encoding encoding = null;
                    Stream stream = File.Open(sFilename, FileMode.Open, FileAccess.Read);

                    byte[] BOM = new byte[3];
                    // The first three bytes are read to detect a byte order mark; each branch then
                    // sets Position just past the mark, or back to 0 when there is none.
                    stream.Read(BOM, 0, 3);//UNINCODE
                    if (BOM[0] == 0xFF && BOM[1] == 0xFE)//Unicode
                    {
                        stream.Position = 2;
                        encoding = Encoding.Unicode;
                    }
                    else if (BOM[0] == 0xFE && BOM[1] == 0xFF)//Unicode BE
                    {
                        stream.Position = 2;
                        encoding = Encoding.BigEndianUnicode;
                    }
                    else if (BOM[0] == 0xEF && BOM[1] == 0xBB && BOM[2] == 0xBF)//UTF8
                    {
                        stream.Position = 3;
                        encoding = Encoding.UTF8;
                    }
                    else
                    {
                        stream.Position = 0;
                        encoding = System.Text.Encoding.Default;
                    };

                    //修改成未知數量的
                    Byte[] buffer = new Byte[fi.Length - stream.Position];
                    // Reads everything after the mark in a single call into a buffer sized from
                    // the file length.
                    int nRead = stream.Read(buffer, 0, Convert.ToInt32(fi.Length - stream.Position));
                    string sData = encoding.GetString(buffer, 0, nRead);
                    stream.Close();
                    // Tabs are removed from the whole text before it is split into rows and
                    // fields.
                    sData = sData.Replace("\t", "");

                    // Splitting on the CR and LF characters separately with RemoveEmptyEntries
                    // means a CRLF pair and any blank lines produce no row.
                    var sDatas = sData.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    fiset = new FI_Set();
                    fiset.SG = new FI_Segment[sDatas.Length];
                    for (int k = 0; k < sDatas.Length; k++)
                    {
                        fiset.SG[k] = new FI_Segment();
                        var sSplitString = sDatas[k].Split(',');
                        int maxsslen = sSplitString.Length - 1;
                        // Finds the last non-empty field so trailing commas add no blank text
                        // lines; for "A,,B,," the index stops at 2.
                        for (; maxsslen >= 0; maxsslen--)
                        {
                            if (sSplitString[maxsslen] != "") break;
                        }

                        fiset.SG[k].TX = "";
                        for (int q = 0; q <= maxsslen; q++)
                        {
                            // Fields are joined with "\n", so "A,,B,," becomes "A\n\nB"; a row of
                            // only commas ends with index -1 and gives empty text.
                            fiset.SG[k].TX += (sSplitString[q] + (q == maxsslen ? "" : "\n"));
                        }
                    }
                    stream.Close();
                }

                // This count is taken after any delete, so with replace it is the length that
                // delete_All_Segment leaves.
                int ioldSn = frm_Main.stSeg.Length;  //得到原來的段數
                // With replace, the first imported row is written into slot 0, so one slot fewer
                // is added than there are rows.
                int iaddSn = bdelete_All_Segment? fiset.SG.Length-1: fiset.SG.Length;              //得到準備增加的段數
                int iNewSn = ioldSn + iaddSn;  //得到新增後的總段數
                // Example: appending 3 rows to 5 segments gives a length of 8 and writes slots 5,
                // 6 and 7.
                Array.Resize(ref frm_Main.stSeg, iNewSn);  //調整資料陣列大小

                for (int k = 0; k < fiset.SG.Length; k++)   //將所有JSON資料讀進ETB App資料庫
                {
                    // Places row k in the last fiset.SG.Length slots, so the final row lands in
                    // the last slot.
                    int iWhichStPtr = iNewSn - fiset.SG.Length + k;  //析得指標

                    if (iWhichStPtr != 0)
                    {
                        // Each new segment starts as a copy of the one before it, then its text,
                        // line count and counter settings are overwritten below.
                        frm_Main.stSeg[iWhichStPtr] = frm_Main.stSeg[iWhichStPtr - 1];  //複製參數
                    }

                    frm_Main.stSeg[iWhichStPtr].sText = fiset.SG[k].TX;
                    // The attribute string holds one '-' per text character, so its length matches
                    // sText.
                    frm_Main.stSeg[iWhichStPtr].sTextAttrib = "".PadLeft(fiset.SG[k].TX.Length, '-');
                    UInt16 nLine = frm_Main.iCalc_nLine(frm_Main.stSeg[iWhichStPtr].sText);
                    frm_Main.stSeg[iWhichStPtr].iCalc_nLine = nLine;
                    frm_Main.stSeg[iWhichStPtr].iContType = 0;       //0:No, 1:Add, 2:Subtract
                    frm_Main.stSeg[iWhichStPtr].iContStep = 1;
                    frm_Main.stSeg[iWhichStPtr].sContStart = "";
                    frm_Main.stSeg[iWhichStPtr].sContStop = "";

                    // Slot 0 keeps its own line array, only resized when the count differs; every
                    // other slot gets a new array whose first line comes from the previous
                    // segment.
                    if (iWhichStPtr == 0)
                    {
                        if (frm_Main.stSeg[iWhichStPtr].Line.Length != frm_Main.stSeg[iWhichStPtr].iCalc_nLine)
                        {
                            Array.Resize(ref frm_Main.stSeg[iWhichStPtr].Line, frm_Main.stSeg[iWhichStPtr].iCalc_nLine);
                        }
                    }
                    else
                    {
                        frm_Main.stSeg[iWhichStPtr].Line = new struct_SegLine[nLine];
                        frm_Main.stSeg[iWhichStPtr].Line[0] = frm_Main.stSeg[iWhichStPtr - 1].Line[0];
                    }

                    for (int j = 1; j < nLine; j++)
                    {
                        frm_Main.stSeg[iWhichStPtr].Line[j] = frm_Main.stSeg[iWhichStPtr].Line[0];
                    }


                    // A panel is created when the slot index is past the existing panels, keeping
                    // p_Seg at least as long as stSeg.
                    if (iWhichStPtr >= frm_Main.p_Seg.Length)
                    {
                        frm_Main.p_Seg_Add();   //建立一組segment panel
                    }


                    // Fills bViolation and the computed length, which decide whether a preview
                    // bitmap is rendered or the violation picture is shown.
                    frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[iWhichStPtr]);

                    if (frm_Main.stSeg[iWhichStPtr].bViolation)
                    {
                        // The pixel length is iSegLength times iDPI divided by 254, so a length of
                        // 254 maps to exactly iDPI pixels.
                        frm_Main.stSeg[iWhichStPtr].iCalc_ActualPrintLength_pixel = Convert.ToUInt16(frm_Main.stSeg[iWhichStPtr].iSegLength * Common.iDPI / 254);
                        frm_Main.p_Seg_ReLength(iWhichStPtr);
                        frm_Main.stSeg[iWhichStPtr].bmp = (Bitmap)Image.FromFile(frm_Main.sImagePath + "Violation.png");
                    }
                    else
                    {
                        frm_Main.GenSegBitmap(iWhichStPtr);
                    }

                    // The segment's panel shows its new bitmap and multiple, so the main view is
                    // refreshed slot by slot.
                    frm_Main.p_Seg[iWhichStPtr].p_Bmp.Image = frm_Main.stSeg[iWhichStPtr].bmp;
                    frm_Main.p_Seg[iWhichStPtr].l_Mul.Text = frm_Main.stSeg[iWhichStPtr].iMultiple.ToString();
                }

            }
            catch (Exception hrr)
            {
                // The reader is closed here as well, since an exception can leave it open after
                // the JSON read.
                if (fileR != null) fileR.Close();
                // One HResult value shows a bare "EOF" message; the second value compared below is
                // passed over silently, and any other error shows its message.
                if (hrr.HResult == -2147024858)
                {
                    MessageBox.Show("EOF");
                }

                if (hrr.HResult != -2147024894 && hrr.HResult != -2147024858)
                {
                    MessageBox.Show("ImportError:" + hrr.Message);
                }
            }

        }

        /// <summary>
        /// Runs the same Yes, No and Cancel choice as the plain import, then closes the form even
        /// on Cancel.
        /// </summary>
        private void b_ImPort_MAX_Click(object sender, EventArgs e)
        {

            OpenFileDialog openDialog = new OpenFileDialog
            {
                Title = "Select file",
                InitialDirectory = @".\",
                Filter = "(MAX Format Excel) csv|*.csv",
            };
            if (openDialog.ShowDialog() == DialogResult.OK)
            {
                switch (MessageBox.Show("MAX Format Excel" + Environment.NewLine + "DeleteCurrentAllSegment".Lang(), "ImportFile".Lang(), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Yes:
                        exec_import_MAX(openDialog.FileName, true);
                        break;
                    case DialogResult.No:
                        exec_import_MAX(openDialog.FileName, false);
                        break;
                    case DialogResult.Cancel:
                        break;
                }
                Close();
            }
        }

        /// <summary>
        /// MAX format rows need at least 6 comma fields: fields 0 to 3 are text lines, field 4 is
        /// the multiple and field 5 is the length. A shorter row returns before any segment is
        /// deleted or written.
        /// </summary>
        private void exec_import_MAX(string sFilename, bool bdelete_All_Segment)
        {
            // The same import marker is set as in exec_import, before any row is checked.
            StreamReader fileR = null;
            frm_Main.sLoadFileJson = "[KEYWORD_IMPORT]";

            FI_Set fiset = null;
            try
            {
                // ETB files go through the JSON path here too, so the six-field check applies only
                // to text files.
                if (MyExtensions.Right(sFilename, 9).ToUpper().Contains(".ETB"))
                {
                    fileR = new StreamReader(sFilename);
                    string sJson = fileR.ReadToEnd();
                    fiset = JsonConvert.DeserializeObject<FI_Set>(sJson);
                    fileR.Close();

                }
                else
                {

                    FileInfo fi = new System.IO.FileInfo(sFilename);
                    Encoding encoding = null;
                    Stream stream = File.Open(sFilename, FileMode.Open, FileAccess.Read);

                    byte[] BOM = new byte[3];
                    stream.Read(BOM, 0, 3);//UNINCODE
                    if (BOM[0] == 0xFF && BOM[1] == 0xFE)//Unicode
                    {
                        stream.Position = 2;
                        encoding = Encoding.Unicode;
                    }
                    else if (BOM[0] == 0xFE && BOM[1] == 0xFF)//Unicode BE
                    {
                        stream.Position = 2;
                        encoding = Encoding.BigEndianUnicode;
                    }
                    else if (BOM[0] == 0xEF && BOM[1] == 0xBB && BOM[2] == 0xBF)//UTF8
                    {
                        stream.Position = 3;
                        encoding = Encoding.UTF8;
                    }
                    else
                    {
                        stream.Position = 0;
                        encoding = System.Text.Encoding.Default;
                    };

                    //修改成未知數量的
                    Byte[] buffer = new Byte[fi.Length - stream.Position];
                    int nRead = stream.Read(buffer, 0, Convert.ToInt32(fi.Length - stream.Position));
                    string sData = encoding.GetString(buffer, 0, nRead);
                    stream.Close();
                    sData = sData.Replace("\t", "");

                    var sDatas = sData.Split("\r\n".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

                    fiset = new FI_Set();
                    fiset.SG = new FI_Segment[sDatas.Length];
                    for (int k = 0; k < sDatas.Length; k++)
                    {
                        fiset.SG[k] = new FI_Segment();
                        var sSplitString = sDatas[k].Split(',');

                        // One short row ends the whole import with a message, even when earlier
                        // rows were valid, and no segments change.
                        if (sSplitString.Length < 6)
                        {
                            MessageBox.Show("沒有字號和段落長度的訊息格式！");

                            return;

                        }

                        // Only fields 0 to 3 can become text; trailing empty ones among them are
                        // dropped, so "A,B,,,2,12.5" gives "A\nB".
                        int maxsslen = 3;
                        for (; maxsslen >= 0; maxsslen--)
                        {
                            if (sSplitString[maxsslen] != "") break;
                        }

                        fiset.SG[k].TX = "";
                        for (int q = 0; q <= maxsslen; q++)
                        {
                            fiset.SG[k].TX += (sSplitString[q] + (q == maxsslen ? "" : "\n"));
                        }

                        // Field 4 becomes the multiple; a value that is not a whole number in the
                        // UInt16 range throws and lands in the catch below.
                        fiset.SG[k].MU = Convert.ToUInt16(sSplitString[4]);
                        // The length is scaled by ten, so "12.5" becomes 125; Convert.ToSingle
                        // parses with the current culture's decimal separator.
                        fiset.SG[k].SL = Convert.ToUInt16(Convert.ToSingle(sSplitString[5]) * 10);
                    }
                    stream.Close();
                }

                // The current segments are deleted only once every row has been read, and not
                // for a file without rows.
                if (fiset.SG.Length == 0) return;
                // Appending moves iCurrentSegPtr to the first new slot, as in exec_import.
                if (bdelete_All_Segment)
                {
                    frm_Main.delete_All_Segment();
                }
                else
                {
                    frm_Main.iCurrentSegPtr = Convert.ToUInt16(frm_Main.stSeg.Length);
                }

                int ioldSn = frm_Main.stSeg.Length;  //得到原來的段數
                // As in exec_import, replace writes the first row into slot 0 and so adds one slot
                // fewer.
                int iaddSn = bdelete_All_Segment ? fiset.SG.Length - 1 : fiset.SG.Length; //得到準備增加的段數
                int iNewSn = ioldSn + iaddSn;  //得到新增後的總段數
                Array.Resize(ref frm_Main.stSeg, iNewSn);  //調整資料陣列大小

                for (int k = 0; k < fiset.SG.Length; k++)   //將所有JSON資料讀進ETB App資料庫
                {
                    int iWhichStPtr = iNewSn - fiset.SG.Length + k;  //析得指標

                    if (iWhichStPtr != 0)
                    {
                        frm_Main.stSeg[iWhichStPtr] = frm_Main.stSeg[iWhichStPtr - 1];  //複製參數
                    }

                    frm_Main.stSeg[iWhichStPtr].sText = fiset.SG[k].TX;
                    frm_Main.stSeg[iWhichStPtr].sTextAttrib = "".PadLeft(fiset.SG[k].TX.Length, '-');
                    UInt16 nLine = frm_Main.iCalc_nLine(frm_Main.stSeg[iWhichStPtr].sText);
                    frm_Main.stSeg[iWhichStPtr].iCalc_nLine = nLine;

                    // Unlike exec_import, multiple and length come from the file, and they are set
                    // before the violation test so that it uses them.
                    frm_Main.stSeg[iWhichStPtr].iMultiple = fiset.SG[k].MU;
                    frm_Main.stSeg[iWhichStPtr].iSegLength = fiset.SG[k].SL;

                    frm_Main.stSeg[iWhichStPtr].iContType = 0;       //0:No, 1:Add, 2:Subtract
                    frm_Main.stSeg[iWhichStPtr].iContStep = 1;
                    frm_Main.stSeg[iWhichStPtr].sContStart = "";
                    frm_Main.stSeg[iWhichStPtr].sContStop = "";

                    if (iWhichStPtr == 0)
                    {
                        if (frm_Main.stSeg[iWhichStPtr].Line.Length != frm_Main.stSeg[iWhichStPtr].iCalc_nLine)
                        {
                            Array.Resize(ref frm_Main.stSeg[iWhichStPtr].Line, frm_Main.stSeg[iWhichStPtr].iCalc_nLine);
                        }
                    }
                    else
                    {
                        frm_Main.stSeg[iWhichStPtr].Line = new struct_SegLine[nLine];
                        frm_Main.stSeg[iWhichStPtr].Line[0] = frm_Main.stSeg[iWhichStPtr - 1].Line[0];
                    }

                    for (int j = 1; j < nLine; j++)
                    {
                        frm_Main.stSeg[iWhichStPtr].Line[j] = frm_Main.stSeg[iWhichStPtr].Line[0];
                    }


                    if (iWhichStPtr >= frm_Main.p_Seg.Length)
                    {
                        frm_Main.p_Seg_Add();   //建立一組segment panel
                    }

                    frm_Main.bTestViolation_and_CalcLength(ref frm_Main.stSeg[iWhichStPtr]);

                    if (frm_Main.stSeg[iWhichStPtr].bViolation)
                    {
                        //匯入超過長度
                        frm_Main.stSeg[iWhichStPtr].iCalc_ActualPrintLength_pixel = Convert.ToUInt16(frm_Main.stSeg[iWhichStPtr].iSegLength * Common.iDPI / 254);
                        // The panel is resized to the pixel length computed just above before the
                        // violation picture is assigned.
                        frm_Main.p_Seg_ReLength(iWhichStPtr);
                        frm_Main.stSeg[iWhichStPtr].bmp = (Bitmap)Image.FromFile(frm_Main.sImagePath + "Violation.png");
                    }
                    else
                    {
                        frm_Main.GenSegBitmap(iWhichStPtr);
                    }


                    frm_Main.p_Seg[iWhichStPtr].p_Bmp.Image = frm_Main.stSeg[iWhichStPtr].bmp;
                    frm_Main.p_Seg[iWhichStPtr].l_Mul.Text = frm_Main.stSeg[iWhichStPtr].iMultiple.ToString();
                }
            }
            catch (Exception hrr)
            {
                // Error handling matches exec_import: one HResult shows "EOF", a second is passed
                // over silently, and the rest show the message.
                if (fileR != null) fileR.Close();
                if (hrr.HResult == -2147024858)
                {
                    MessageBox.Show("EOF");
                }

                if (hrr.HResult != -2147024894 && hrr.HResult != -2147024858)
                {
                    MessageBox.Show("ImportError:" + hrr.Message);
                }
            }

        }

        /// <summary>
        /// pic_Back starts hidden, so this close path is reached only once it is made visible.
        /// </summary>
        private void pic_Back_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Keeps the sample button enabled only while a list item is selected.
        /// </summary>
        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (listBox1.SelectedIndex == -1)
            {
                b_LoadSample.Enabled = false;
            }
            else
            {
                b_LoadSample.Enabled = true;
            }
        }

        private void b_LoadSample_Click(object sender, EventArgs e)
        {
            // The list shows names without ".ETB", so the extension is appended to rebuild the
            // file path inside the sample folder.
            frm_Main.sLoadFileJson = frm_Main.ssamplePath + "\\" + listBox1.Items[listBox1.SelectedIndex] + ".ETB";
            Close();
        }

        private void listBox1_DoubleClick(object sender, EventArgs e)
        {
            // A double click on the empty area below the items leaves no selection, and
            // b_LoadSample_Click would otherwise index with -1.
            if (listBox1.SelectedIndex == -1) return;
            b_LoadSample_Click(null,null);
        }
    }
}
