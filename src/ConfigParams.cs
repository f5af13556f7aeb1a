/*
 * Loads three program settings from the executable's appSettings into static fields, and writes
 * them back. InitParams must run first: it checks that the config file exists on disk and only
 * then calls ReadParams. The properties then read and change those fields, and WriteParams stores
 * their current values in the same file. Each failure shows a message box and returns false rather
 * than throwing.
 */
using System;
using System.IO;
using System.Windows.Forms;

using System.Configuration;

namespace PolarisView
{
    class ConfigParams
    {

        /// <summary>
        /// Initialize Program Config Values.
        /// </summary>
        public static bool InitParams()
        {
            string sERROR_TITLE = "ERROR PolarisView";
            string sERROR_MSG = "The configuration file 'PolarisView.exe.config' is missing or corrupt";
            Configuration progCfg;

            // Create Program Config Object
            try
            {
                // With ConfigurationUserLevel.None the object describes the application-wide
                // config file next to the executable, not a per-user file.
                progCfg = ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.None);

                // OpenExeConfiguration returns an object even when no .config file is on disk, and
                // under Mono its HasFile is true then too, so the file itself is looked for. Without
                // this check the defaults would be used without any message.
                if (File.Exists(progCfg.FilePath))
                {
                    // A false result from ReadParams has already shown its own message, so it is
                    // passed on without a second one.
                    if (!ReadParams())
                    {
                        return false;
                    }
                }
                else
                {
                    MessageBox.Show(sERROR_MSG, sERROR_TITLE);
                    return false;
                }


            }
            catch (Exception ex)
            {
                sERROR_MSG = "While Opening Configuration File: ";

                MessageBox.Show(sERROR_MSG + " - " + ex.Message, sERROR_TITLE);
                return false;
            }

            
            return true;
        }


        /// <summary>
        /// Read Program Configuration Values.
        /// </summary>
        static bool ReadParams()
        {
            string sERROR_TITLE = "ERROR PolarisView";
            string sERROR_MSG = "The configuration file 'PolarisView.exe.config' may be corrupt. ";

            try
            {


                // Only the exact string "True" sets the flag, which is what bool.ToString writes
                // in WriteParams; "true", "False" or a missing key leaves the field as it was.
                if (ConfigurationManager.AppSettings["DaylightSavings"] == "True")
                {
                    bDaylightSavings = true;
                }

                if (ConfigurationManager.AppSettings["PolarFinderView"] == "True")
                {
                    bPolarFinderView = true;
                }

                // A missing or non-numeric DefaultLocation leaves 0 in the field, because TryParse
                // writes 0 when it fails, so the -1 start value is replaced even then.
                int.TryParse(ConfigurationManager.AppSettings["DefaultLocation"],
                    out iLocationSelection);

            }
            catch (Exception ex)
            {

                sERROR_MSG = sERROR_MSG + "\n" + ex.Message;
                // The message is built with \n and converted to the platform line break only here,
                // just before display.
                sERROR_MSG = sERROR_MSG.Replace("\n", Environment.NewLine);

                MessageBox.Show(sERROR_MSG, sERROR_TITLE);
                return false;
            }


            return true;
        }


        /// <summary>
        /// Save Program Configuration Values
        /// </summary>
        public static bool WriteParams()
        {
            string sERROR_TITLE = "ERROR PolarisView";
            string sERROR_MSG = "Error trying to save settings to 'PolarisView.exe.config'";
            Configuration progCFG;
            KeyValueConfigurationCollection progSettings;

            // Create Program Config Object
            try
            {
                progCFG = ConfigurationManager.OpenExeConfiguration(
                    ConfigurationUserLevel.None);
                progSettings = progCFG.AppSettings.Settings;

                if (progCFG.HasFile)
                {
                    // Each key must already exist in appSettings; for a missing key the indexer
                    // finds no entry, and the exception from setting Value lands in the catch
                    // below.
                    progSettings["DaylightSavings"].Value = bDaylightSavings.ToString();
                    progSettings["PolarFinderView"].Value = bPolarFinderView.ToString();
                    progSettings["DefaultLocation"].Value = iLocationSelection.ToString();

                    progCFG.Save(ConfigurationSaveMode.Modified);
                    // Refreshing the section makes the next ConfigurationManager.AppSettings read,
                    // as in ReadParams, load the saved values from disk instead of a cached copy.
                    ConfigurationManager.RefreshSection(progCFG.AppSettings.SectionInformation.Name);
                }
                else
                {
                    MessageBox.Show(sERROR_MSG, sERROR_TITLE);
                    return false;
                }

            }
            catch (Exception ex)
            {
                sERROR_MSG = "While Opening Configuration File: ";

                MessageBox.Show(sERROR_MSG + " - " + ex.Message, sERROR_TITLE);
                return false;
            }
            return true;
        }


        /// <summary>
        /// Backing fields shared by ReadParams, WriteParams and the properties below; they keep
        /// these start values until ReadParams or a setter changes them.
        /// </summary>
        private static bool bDaylightSavings = false;
        private static bool bPolarFinderView = false;
        private static int iLocationSelection = -1;

        public static bool daylightSavings
        {
            get
            {
                return bDaylightSavings;
            }
            set 
            {
                bDaylightSavings = value;
            }
        }

        public static bool polarFinderView
        {
          get { return bPolarFinderView; }
          set { bPolarFinderView = value; }
        }

        /// <summary>
        /// Stores any number it is given; nothing here checks it against the number of loaded
        /// locations.
        /// </summary>
        public static int defaultLocationIndex
        {
          get
          {
            return iLocationSelection;
          }
          set
          {
            iLocationSelection = value;
          }
        }
    }
}
