/*
 * Enables visual styles and runs the single main dialog as the application's window.
 */
using System;
using System.Windows.Forms;

namespace AiTrackerX
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(MainDialog.Instance);
        }
    }
}
