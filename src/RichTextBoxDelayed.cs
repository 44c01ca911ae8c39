/*
 * A RichTextBox whose change notifications can be switched off, raising TextChangedDelayed right
 * after the normal TextChanged.
 */
using System;
using System.Windows.Forms;

namespace BriroNix
{
    public class RichTextBoxDelayed : System.Windows.Forms.RichTextBox
    {
        public bool bEnableShowText = true;
        public event EventHandler TextChangedDelayed;
       protected override void OnTextChanged(System.EventArgs e)
        {

            // While bEnableShowText is false, both base.OnTextChanged and TextChangedDelayed are
            // skipped, so no TextChanged subscriber runs.
            if (bEnableShowText)
            {
                base.OnTextChanged(e);
                TextChangedDelayed?.Invoke(this, e);
            }

           
             
        }
    }
}
