/*
 * Edits the site list through the window's fields and buttons. Each test then checks the
 * selection, the clock's coordinates, and that the site file, read back, holds the same names in
 * the same order as the drop-down. Every test works on its own copy of the shipped site file.
 * Ui.Captions closes the message box that each button raises and returns its caption.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace PolarisView.Tests
{
    public class SiteEditingTests
    {
        /// <summary>
        /// Reads siteFile again and checks that it holds exactly the sites the window shows.
        /// </summary>
        static void FileHoldsTheListShown(string siteFile, MainForm form)
        {
            // Replaces Locations.locationList with the file's contents, so this compares the
            // window against the file and not against the list the window edited.
            Locations.readLocations(siteFile);
            Assert.Equal(form.locationComboBox.Items.Cast<string>(),
                Enumerable.Range(0, Locations.locationList.GetLocationCount())
                    .Select(idx => Locations.locationList.GetNthLocation(idx).name));
        }

        [Fact]
        public void AddSavesTheSiteAndSelectsIt()
        {
            string siteFile = Ui.CopyOfSiteFile();
            Ui.WithWindow(siteFile, form =>
            {
                form.nameTextBox.Text = "Mauna Kea";
                form.longDegUpDown.Value = 155;
                form.longMinUpDown.Value = 28;
                form.longSecUpDown.Value = 7.5m;
                form.longDirComboBox.SelectedItem = "W";
                form.latDegUpDown.Value = 19;
                form.latMinUpDown.Value = 49;
                form.latSecUpDown.Value = 14;
                form.latDirComboBox.SelectedItem = "S";
                form.timezoneUpDown.Value = -10;
                // Worked example: 155° 28' 7.5" W is 155 + 28/60 + 7.5/3600 = 155.46875, negative
                // for west. 19° 49' 14" S is 19 + 49/60 + 14/3600 = 19.820556, negative for south.
                Assert.Equal(new[] { "Changes Saved" }, Ui.Captions(() => form.addButton.PerformClick()));

                // There are three shipped sites, so the added one is index 3.
                Assert.Equal(3, form.locationComboBox.SelectedIndex);
                Assert.Equal("Mauna Kea", form.locationComboBox.Text);
                Assert.Equal(-155.46875, form.clock.longitude, 0.0001);
                Assert.Equal(-19.820556, form.clock.latitude, 0.0001);
                Assert.Equal(-10, form.clock.gmtOffset);
                FileHoldsTheListShown(siteFile, form);
            });
        }

        [Fact]
        public void ModifyKeepsTheNameAndSavesTheNewCoordinates()
        {
            string siteFile = Ui.CopyOfSiteFile();
            Ui.WithWindow(siteFile, form =>
            {
                // Selecting the site loads its fields, which are checked before they are edited.
                form.locationComboBox.SelectedIndex = 1;
                Assert.Equal("Royal Observatory Greenwich", form.nameTextBox.Text);
                Assert.Equal(51, form.latDegUpDown.Value);
                Assert.Equal(40, form.latSecUpDown.Value);
                Assert.Equal("W", form.longDirComboBox.SelectedItem);

                // The new name should be dropped. Minutes and seconds keep what the selection
                // loaded, so the expected longitude 1.0013889 is 1 + 5/3600 east.
                form.nameTextBox.Text = "Elsewhere";
                form.longDegUpDown.Value = 1;
                form.longDirComboBox.SelectedItem = "E";
                form.timezoneUpDown.Value = 2;
                Assert.Equal(new[] { "Changes Saved" }, Ui.Captions(() => form.modifyButton.PerformClick()));

                Assert.Equal(1, form.locationComboBox.SelectedIndex);
                Assert.Equal("Royal Observatory Greenwich", form.locationComboBox.Text);
                Assert.Equal(1.0013889, form.clock.longitude, 0.0001);
                Assert.Equal(2, form.clock.gmtOffset);
                FileHoldsTheListShown(siteFile, form);
                // The reread file carries the new timezone at the same index.
                Assert.Equal(2, Locations.locationList.GetNthLocation(1).timezone);
            });
        }

        [Theory]
        [InlineData(1, "Paris Observatory")]
        [InlineData(2, "Royal Observatory Greenwich")]
        public void DeleteSavesTheRestAndSelectsARemainingSite(int deleted, string selected)
        {
            string siteFile = Ui.CopyOfSiteFile();
            Ui.WithWindow(siteFile, form =>
            {
                form.locationComboBox.SelectedIndex = deleted;
                Assert.Equal(new[] { "Changes Saved" }, Ui.Captions(() => form.deleteButton.PerformClick()));

                Assert.Equal(2, form.locationComboBox.Items.Count);
                Assert.Equal(selected, form.locationComboBox.Text);
                FileHoldsTheListShown(siteFile, form);
            });
        }

        [Fact]
        public void DeleteWithTheSiteFileGoneAsksWhetherToGoOn()
        {
            string siteFile = Ui.CopyOfSiteFile();
            Ui.WithWindow(siteFile, form =>
            {
                // Removing the file under the open window makes deleteLocation show an ERROR box
                // before it saves.
                File.Delete(siteFile);
                form.locationComboBox.SelectedIndex = 0;
                // Closing the question does not answer No, so the delete goes on and saves.
                Assert.Equal(new[] { "ERROR", "Changes Saved" },
                    Ui.Captions(() => form.deleteButton.PerformClick()));
                Assert.Equal(2, form.locationComboBox.Items.Count);
                // The delete wrote the file again, so it exists once more and holds the two
                // remaining sites.
                FileHoldsTheListShown(siteFile, form);
            });
        }
    }
}
