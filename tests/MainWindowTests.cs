/*
 * Drives the main window through Ui and checks several things: what it shows on opening, what each
 * clock tick fills in, and where the red dot is drawn. It also checks how choosing a site and the
 * two check boxes reach the clock and ConfigParams, and what happens on closing and with a missing
 * config or site file. ConfigParams is static and outlives each window, so every test sets the
 * preferences it depends on before opening. Whole-program runs go through Ui.RunProgram, each in a
 * fresh AppDomain with its own config file.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PolarisView.Tests
{
    public class MainWindowTests
    {
        /// <summary>
        /// Default 1 selects the second site. Default 3 is past the three shipped sites, so nothing
        /// is selected.
        /// </summary>
        [Theory]
        [InlineData(1, 1)]
        [InlineData(3, -1)]
        public void OpeningShowsTheSitesThePreferencesAndStartsTheClock(int defaultLocation, int selected)
        {
            ConfigParams.defaultLocationIndex = defaultLocation;
            ConfigParams.daylightSavings = true;
            ConfigParams.polarFinderView = false;
            Ui.WithWindow(Ui.CopyOfSiteFile(), form =>
            {
                Assert.Equal(new[] { "Kitt Peak National Observatory", "Royal Observatory Greenwich",
                    "Paris Observatory" }, form.locationComboBox.Items.Cast<string>());
                Assert.Equal(selected, form.locationComboBox.SelectedIndex);
                Assert.True(form.daylightSavingsCheckBox.Checked);
                Assert.False(form.polarFinderViewCheckBox.Checked);
                // The clock starts in OnLoad, which Show raises, so the test pumps messages until
                // the clock reports it is running.
                Assert.True(Ui.WaitFor(() => form.clock.ClockIsRunning));
            });
        }

        [Fact]
        public void TheClockShowsEachValueOfItsEvent()
        {
            // Site 2 with daylight savings off keeps the GMT check below to a plain whole-hour
            // difference.
            ConfigParams.defaultLocationIndex = 2;
            ConfigParams.daylightSavings = false;
            Ui.WithWindow(Ui.CopyOfSiteFile(), form =>
            {
                Assert.True(Ui.WaitFor(() => form.localTimeLabel.Text != ""));
                string first = form.localTimeLabel.Text;
                // Waiting for a change shows the clock keeps updating. No messages are pumped
                // during the reads below, so they all come from the same tick.
                Assert.True(Ui.WaitFor(() => form.localTimeLabel.Text != first));

                TimeSpan local = TimeSpan.Parse(form.localTimeLabel.Text);
                double j2000Day = double.Parse(form.j2000DayLabel.Text);
                double lmst = double.Parse(form.lmstDegreesLabel.Text);
                // The shown time may lead the system clock by 1 second or trail it by 3. On the
                // next check, local 00:30 gives (0 + 23) % 24 = 23 as the GMT hour.
                Assert.InRange((DateTime.Now.TimeOfDay - local).TotalSeconds, -1, 3);
                // Paris keeps GMT+1.
                Assert.Equal((local.Hours + 23) % 24, TimeSpan.Parse(form.gmtTimeLabel.Text).Hours);
                Assert.Equal(DateTime.Now.ToString("dddd, MMMM d, yyyy", CultureInfo.InvariantCulture),
                    form.dateLabel.Text);
                // Recomputes GMST from the J2000 day the window shows, reduced to 0–360, and
                // expects it to match within 0.01 degree.
                Assert.Equal((280.46061837 + 360.98564736629 * j2000Day) % 360.0,
                    double.Parse(form.gmstDegreesLabel.Text), 0.01);
                // Local sidereal time in hours is LMST in degrees divided by 15, checked to 0.001
                // hour.
                Assert.Equal(lmst / 15.0, TimeSpan.Parse(form.localSiderealTimeLabel.Text).TotalHours,
                    0.001);
                // The hour angle is expected to be LMST less the fixed 37.95958333 degrees.
                Assert.Equal(lmst - 37.95958333, double.Parse(form.hourAngleLabel.Text), 0.001);
            });
        }

        [Fact]
        public void PolarisStandsAtItsHourAngleAndTheFinderViewTurnsIt()
        {
            ConfigParams.polarFinderView = false;
            Ui.WithWindow(Ui.CopyOfSiteFile(), form =>
            {
                Assert.True(Ui.WaitFor(() => form.hourAngleLabel.Text != ""));
                double angle = double.Parse(form.hourAngleLabel.Text) * Math.PI / 180.0;

                // In the sky view Polaris sits at (-sin, -cos) radii from the pole: hour angle 0
                // is above and 90 is to the left, because screen y grows downward.
                PointF sky = PolarisFromPole(form.polarisPictureBox);
                Assert.Equal(-Math.Sin(angle), sky.X, 0.05);
                Assert.Equal(-Math.Cos(angle), sky.Y, 0.05);

                // Checking the box runs its handler at once, which sets the preference.
                // DrawToBitmap paints afresh, so the turned picture is measured without pumping
                // messages.
                form.polarFinderViewCheckBox.Checked = true;
                Assert.True(ConfigParams.polarFinderView);
                PointF finder = PolarisFromPole(form.polarisPictureBox);
                Assert.Equal(Math.Sin(angle), finder.X, 0.05);
                Assert.Equal(Math.Cos(angle), finder.Y, 0.05);
            });
        }

        /// <summary>
        /// Where the red dot stands from the picture's centre, in circle radii (100 pixels).
        /// </summary>
        static PointF PolarisFromPole(PictureBox box)
        {
            using (Bitmap bitmap = new Bitmap(box.Width, box.Height))
            {
                box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, box.Height));
                float x = 0, y = 0;
                int count = 0;
                for (int i = 0; i < box.Width; i++)
                {
                    for (int j = 0; j < box.Height; j++)
                    {
                        Color pixel = bitmap.GetPixel(i, j);
                        // Only strongly red pixels count, which leaves out the black circle and
                        // cross. The mean of their positions is the centre of the dot.
                        if (pixel.R > 200 && pixel.G < 80 && pixel.B < 80)
                        {
                            x += i;
                            y += j;
                            count++;
                        }
                    }
                }
                // A count of zero means no dot was drawn, and the division below would then give
                // NaN.
                Assert.NotEqual(0, count);
                return new PointF((x / count - box.Width / 2f) / 100f, (y / count - box.Height / 2f) / 100f);
            }
        }

        [Fact]
        public void ChoosingASiteSetsTheClockAndTheDefaultLocation()
        {
            ConfigParams.defaultLocationIndex = 2;
            Ui.WithWindow(Ui.CopyOfSiteFile(), form =>
            {
                // Setting SelectedIndex raises the selection handler at once, so the clock is
                // already updated for the asserts.
                form.locationComboBox.SelectedIndex = 0;
                // Kitt Peak: 111 36' 00" W, 31 57' 30" N, GMT-7.
                Assert.Equal(-111.6, form.clock.longitude, 0.0001);
                Assert.Equal(31.958333, form.clock.latitude, 0.0001);
                Assert.Equal(-7, form.clock.gmtOffset);
                Assert.Equal(0, ConfigParams.defaultLocationIndex);
            });
        }

        [Fact]
        public void DaylightSavingsBoxSetsTheClockAndThePreference()
        {
            ConfigParams.daylightSavings = false;
            Ui.WithWindow(Ui.CopyOfSiteFile(), form =>
            {
                form.daylightSavingsCheckBox.Checked = true;
                Assert.True(form.clock.daylightSavings);
                Assert.True(ConfigParams.daylightSavings);
            });
        }

        [Fact]
        public void SavedSettingsComeBackAtTheNextStart()
        {
            string configFile = Path.GetTempFileName();
            // Works on a copy of the current domain's config file, so saving settings leaves the
            // original as it was.
            File.Copy(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile, configFile, true);

            // First run: change all three settings and save. Returning a string lets Captions
            // record it and close the window.
            Ui.RunProgram(configFile, form =>
            {
                form.locationComboBox.SelectedIndex = 2;
                form.daylightSavingsCheckBox.Checked = true;
                form.polarFinderViewCheckBox.Checked = true;
                form.saveSettingsButton.PerformClick();
                return "";
            });
            // The second run starts in a fresh AppDomain and reads the saved file, so these values
            // can only come from it. A single caption also means no message box came up.
            Assert.Equal(new[] { "2 True True" }, Ui.RunProgram(configFile, form =>
                form.locationComboBox.SelectedIndex + " " + form.daylightSavingsCheckBox.Checked +
                " " + form.polarFinderViewCheckBox.Checked));
        }

        [Fact]
        public void ClosingTheWindowStopsTheClock()
        {
            MainForm form = Ui.Open(Ui.CopyOfSiteFile());
            Assert.True(Ui.WaitFor(() => form.localTimeLabel.Text != ""));
            form.Close();
            // Closing a form opened with Show disposes it.
            Assert.True(form.IsDisposed);
            // The clock thread stops a little after the window closes, so the test waits for it.
            Assert.True(Ui.WaitFor(() => !form.clock.ClockIsRunning));
        }

        [Fact]
        public void WithoutAConfigFileTheStartSaysSoAndEnds()
        {
            string configFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // Without a config file InitParams shows a single box and Main returns before any
            // window is made, so "window" never appears.
            Assert.Equal(new[] { "ERROR PolarisView" }, Ui.RunProgram(configFile, form => "window"));
        }

        /// <summary>
        /// null writes no file at all, which gives no sites. In the second file the first site
        /// reads, but the second has a non-numeric latDeg, so only the one before it is listed.
        /// </summary>
        [Theory]
        [InlineData(null, 0)]
        [InlineData("<locations><location><name>A</name><latDeg>1</latDeg></location>" +
                    "<location><name>B</name><latDeg>x</latDeg></location></locations>", 1)]
        public void ASiteFileFaultIsReportedAndTheWindowOpensWithTheSitesBeforeIt(string text, int sites)
        {
            string siteFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            if (text != null)
            {
                File.WriteAllText(siteFile, text);
            }
            MainForm form = null;
            // Captions closes the error box raised while the constructor reads the file and leaves
            // the window open for the count check.
            Assert.Equal(new[] { "ERROR" }, Ui.Captions(() => form = Ui.Open(siteFile)));
            Assert.Equal(sites, form.locationComboBox.Items.Count);
            form.Close();
        }
    }
}
