using System;
using System.Windows.Forms;


namespace Styx.AS.Client.Wizard
{
    public class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.DoEvents();
            // Run returns when the wizard form closes, which ends the process.
            Application.Run(new ASClientWizard());
        }
    }
}
