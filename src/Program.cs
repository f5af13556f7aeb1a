using System;
using System.IO;
using System.Windows.Forms;

namespace PolarisView
{
    static class Program
    {
        /// <summary>
        /// Loads the preferences, then runs the main window with the site file from the program's
        /// own folder. When InitParams fails it has already said why, and the program ends.
        /// </summary>
        [STAThread]
        static void Main()
        {
            if (!ConfigParams.InitParams())
            {
                return;
            }

            Application.EnableVisualStyles();
            Application.Run(new MainForm(
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locations.xml")));
        }
    }
}
