/*
 * Enables visual styles and runs MainForm as the application's main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace TSA
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
