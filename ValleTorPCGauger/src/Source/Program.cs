using System;
using System.Windows.Forms;
using ValleTor.PCGauger.Source.GUI;

namespace ValleTor.PCGauger.Source
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Must run before any window is created for visual styles to apply.
            Application.EnableVisualStyles();
            // Can only be called before the first window is created; false selects GDI text
            // rendering.
            Application.SetCompatibleTextRenderingDefault(false);

            // Blocks until the firmware update window closes, then the process exits.
            Application.Run(new FirmwareUpdate());

            
         }
    }
}
