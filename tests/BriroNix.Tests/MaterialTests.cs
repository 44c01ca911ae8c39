/*
 * Switching a label job to the tube through the Func menu keeps the text but checks it again
 * against the tube's 65-pixel height.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using BriroNix;
using ExtensionMethods;
using Xunit;

namespace BriroNix.Tests
{
    /// <summary>The Func menu (frm_Material) changes the material of the open job.</summary>
    [Collection("App")]
    public class MaterialTests
    {
        private readonly AppFixture app;
        public MaterialTests(AppFixture app) { this.app = app; }

        [Fact]
        public void FuncMenuSwitchesTheMaterialAndRechecksTheSegments()
        {
            app.NewLabel(1);
            app.Type("AB");

            // The dialog's buttons carry the captions from stPrintType.sItemName, where index 0 is
            // the tube. Single fails unless exactly one button matches.
            app.WithDialog<frm_Material>("b_btn_menu_Click", new object[] { 0 }, f =>
                f.Controls.OfType<Button>().Single(b => b.Text == frm_Main.stPrintType.sItemName[0]).PerformClick());

            Assert.Equal(0, frm_Main.stSet.iPrintType);
            Assert.Equal(65, frm_Main.stSet.iPrintHeight);
            Assert.Equal("AB", frm_Main.stSeg[0].sText);
            // The label's 84-pixel letters do not fit on a 65-pixel tube.
            Assert.True(frm_Main.stSeg[0].bViolation);
            // The reason text ends with the "MAX.Line" text followed by 0.
            Assert.EndsWith("MAX.Line".Lang() + "0", app.Ui(() => app.Get<Label>("l_InputErrorMsg").Text));
            Assert.Same(frm_Main.bmp_Material_icon[1], frm_Main.p_Seg[0].p_Bgd.Image);
        }
    }
}
