using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PolarisView.Tests
{
    /// <summary>
    /// Runs the window as the program does, with its message loop pumped by the test, and closes
    /// the message boxes that come up while it runs.
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Pumps messages until done() holds or ten seconds have gone by.
        /// </summary>
        public static bool WaitFor(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return done();
        }

        /// <summary>
        /// A copy of the shipped site file in a folder of its own.
        /// </summary>
        public static string CopyOfSiteFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string siteFile = Path.Combine(folder, "Locations.xml");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Locations.xml"), siteFile);
            return siteFile;
        }

        /// <summary>
        /// Opens the main window on siteFile once the last window's clock has stopped, since
        /// UpdateTime refuses to start while it runs.
        /// </summary>
        public static MainForm Open(string siteFile)
        {
            Assert.True(WaitFor(() => !new UpdateTime().ClockIsRunning));
            MainForm form = new MainForm(siteFile);
            form.Show();
            return form;
        }

        /// <summary>
        /// Opens the main window on siteFile, hands it to use and closes it.
        /// </summary>
        public static void WithWindow(string siteFile, Action<MainForm> use)
        {
            MainForm form = Open(siteFile);
            try
            {
                use(form);
            }
            finally
            {
                form.Close();
            }
        }

        /// <summary>
        /// Runs act while a timer closes every window that comes up and keeps its caption. A main
        /// window is left open unless useWindow is given; then, once it shows the time, useWindow
        /// gets it, its answer is kept in place of the caption, and the window is closed.
        /// </summary>
        public static List<string> Captions(Action act, Func<MainForm, string> useWindow = null)
        {
            List<string> captions = new List<string>();
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
            {
                timer.Interval = 200;
                timer.Tick += delegate
                {
                    foreach (Form open in new ArrayList(Application.OpenForms))
                    {
                        MainForm window = open as MainForm;
                        if (window == null)
                        {
                            captions.Add(open.Text);
                            open.Close();
                        }
                        else if (useWindow != null && window.localTimeLabel.Text != "")
                        {
                            captions.Add(useWindow(window));
                            open.Close();
                        }
                    }
                };
                timer.Start();
                act();
            }
            return captions;
        }

        /// <summary>
        /// Runs the program's Main in an AppDomain of its own whose config file is configFile, with
        /// its windows handled as Captions does, and returns what Captions kept.
        /// </summary>
        public static string[] RunProgram(string configFile, Func<MainForm, string> useWindow)
        {
            AppDomainSetup setup = new AppDomainSetup();
            setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
            setup.ConfigurationFile = configFile;
            AppDomain domain = AppDomain.CreateDomain("PolarisView", null, setup);
            domain.SetData("useWindow", useWindow);
            domain.DoCallBack(RunMain);
            string[] seen = (string[])domain.GetData("seen");
            AppDomain.Unload(domain);
            return seen;
        }

        static void RunMain()
        {
            Func<MainForm, string> useWindow =
                (Func<MainForm, string>)AppDomain.CurrentDomain.GetData("useWindow");
            List<string> seen = Captions(() => typeof(MainForm).Assembly.EntryPoint.Invoke(null, null),
                useWindow);
            AppDomain.CurrentDomain.SetData("seen", seen.ToArray());
        }
    }
}
