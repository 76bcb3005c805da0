using System;
using System.Windows.Forms;

namespace DBCodeGenerator {
    static class Program {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main() {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the login form as the main form; closing it ends the application.
            Application.Run(new frmmssqllogin());
            
        }
    }
}
