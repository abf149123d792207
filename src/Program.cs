/*
 * Enables visual styles, then runs the application window on this single-threaded apartment thread
 * until the window closes.
 */
using System;
using System.Windows.Forms;

namespace BellaNor.Tools.MigrateDataFilesScripts
{
    static class Program
    {
        /// <summary>
        /// Starts the application window.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ApplicationWindow());
        }
    }
}
