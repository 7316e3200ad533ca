using System;
using System.Windows.Forms;

namespace WelviTor
{
    static class Program
    {
        /// <summary>
        /// Entry point: runs the main window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainView());
        }
    }
}
