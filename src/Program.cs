/*
 * Starts the program: enables visual styles and GDI text rendering, then runs frm_Main until it
 * closes.
 */
using System;
using System.Windows.Forms;

namespace BriroNix
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frm_Main());
        }
    }
}
