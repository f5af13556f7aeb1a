/*
 * Runs a live sky clock for one chosen site and draws where Polaris stands around the celestial
 * pole. The constructor reads the site file into Locations, creates an UpdateTime clock and fills
 * the site drop-down. Each tick of the clock raises TimeUpdatedEvent on the clock's own thread.
 * The handler copies the values and posts them with BeginInvoke to ShowTime, which fills the
 * labels and repaints the picture. Choosing a site pushes its coordinates and timezone into the
 * clock and loads its fields into the editors. Add and Modify write the list to the file, read it
 * back and refill the drop-down, while Delete leaves the saving and rereading to
 * Locations.deleteLocation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PolarisView
{
    /// <summary>
    /// The program's window: the running clock, where Polaris stands around the pole, the site
    /// drop-down, the two preferences and the fields to add, modify and delete a site.
    /// </summary>
    class MainForm : Form
    {
        /// <summary>
        /// Full path of the site file; every save and reread after an edit uses this same file.
        /// </summary>
        private string locationFileName;
        internal UpdateTime clock;
        /// <summary>
        /// The last hour angle in degrees passed on by ShowTime. Only the UI thread writes and
        /// reads it, so Paint needs no lock. It stays 0 until the first tick, which draws Polaris
        /// straight above the pole.
        /// </summary>
        private double polarisHourAngle;

        /// <summary>
        /// The tests set and read these controls directly.
        /// </summary>
        internal ComboBox locationComboBox;
        internal CheckBox daylightSavingsCheckBox;
        internal CheckBox polarFinderViewCheckBox;
        internal Button saveSettingsButton;
        internal PictureBox polarisPictureBox;
        internal Label localTimeLabel;
        internal Label gmtTimeLabel;
        internal Label localSiderealTimeLabel;
        internal Label dateLabel;
        internal Label j2000DayLabel;
        internal Label gmstDegreesLabel;
        internal Label lmstDegreesLabel;
        internal Label hourAngleLabel;
        internal TextBox nameTextBox;
        internal NumericUpDown longDegUpDown;
        internal NumericUpDown longMinUpDown;
        internal NumericUpDown longSecUpDown;
        internal ComboBox longDirComboBox;
        internal NumericUpDown latDegUpDown;
        internal NumericUpDown latMinUpDown;
        internal NumericUpDown latSecUpDown;
        internal ComboBox latDirComboBox;
        internal NumericUpDown timezoneUpDown;
        internal Button addButton;
        internal Button modifyButton;
        internal Button deleteButton;

        public MainForm(string locationFileName)
        {
            this.locationFileName = locationFileName;
            InitializeComponent();

            // Must run before FillLocations, which lists whatever this leaves in
            // Locations.locationList. With a missing or unreadable file the tests expect an ERROR
            // box and only the sites read before the bad entry.
            Locations.readLocations(locationFileName);

            // The clock must exist before the check boxes are set and the drop-down is filled.
            // Both of those fire handlers that write into clock.
            clock = new UpdateTime();
            clock.daylightSavings = ConfigParams.daylightSavings;
            clock.TimeUpdatedEvent += new TimeUpdatedEventHandler(clock_TimeUpdatedEvent);

            daylightSavingsCheckBox.Checked = ConfigParams.daylightSavings;
            polarFinderViewCheckBox.Checked = ConfigParams.polarFinderView;
            // Selecting the saved index fires locationComboBox_SelectedIndexChanged, which loads
            // that site into the clock and the fields. An index past the end, for example 3 with
            // three sites, leaves nothing selected and sets no site on the clock.
            FillLocations(ConfigParams.defaultLocationIndex);
        }

        /// <summary>
        /// Places every control at fixed pixel positions: captions at x 10, values and editors from
        /// x 130, the picture at the top right and the edit buttons at x 450. The window can't be
        /// resized, so no anchoring is set.
        /// </summary>
        private void InitializeComponent()
        {
            Text = "PolarisView";
            ClientSize = new Size(580, 445);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;

            locationComboBox = new ComboBox();
            locationComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            locationComboBox.SetBounds(10, 10, 300, 24);
            locationComboBox.SelectedIndexChanged += new EventHandler(locationComboBox_SelectedIndexChanged);

            daylightSavingsCheckBox = new CheckBox();
            daylightSavingsCheckBox.Text = "Daylight savings";
            daylightSavingsCheckBox.SetBounds(10, 40, 140, 24);
            daylightSavingsCheckBox.CheckedChanged += new EventHandler(daylightSavingsCheckBox_CheckedChanged);

            polarFinderViewCheckBox = new CheckBox();
            polarFinderViewCheckBox.Text = "Polar finder view";
            polarFinderViewCheckBox.SetBounds(160, 40, 150, 24);
            polarFinderViewCheckBox.CheckedChanged += new EventHandler(polarFinderViewCheckBox_CheckedChanged);

            saveSettingsButton = new Button();
            saveSettingsButton.Text = "Save settings";
            saveSettingsButton.SetBounds(10, 290, 120, 28);
            saveSettingsButton.Click += new EventHandler(saveSettingsButton_Click);

            polarisPictureBox = new PictureBox();
            polarisPictureBox.BackColor = Color.White;
            polarisPictureBox.BorderStyle = BorderStyle.Fixed3D;
            polarisPictureBox.SetBounds(320, 10, 250, 250);
            polarisPictureBox.Paint += new PaintEventHandler(polarisPictureBox_Paint);

            Controls.AddRange(new Control[] { locationComboBox, daylightSavingsCheckBox,
                polarFinderViewCheckBox, saveSettingsButton, polarisPictureBox });

            localTimeLabel = AddField("Local time", 75);
            gmtTimeLabel = AddField("GMT time", 100);
            localSiderealTimeLabel = AddField("Local sidereal time", 125);
            dateLabel = AddField("Date", 150);
            j2000DayLabel = AddField("J2000 day", 175);
            gmstDegreesLabel = AddField("GMST degrees", 200);
            lmstDegreesLabel = AddField("LMST degrees", 225);
            hourAngleLabel = AddField("Polaris hour angle", 250);

            nameTextBox = new TextBox();
            nameTextBox.SetBounds(130, 330, 180, 24);
            Controls.Add(nameTextBox);
            AddCaption("Site name", 330);

            AddCaption("Longitude", 360);
            longDegUpDown = AddUpDown(130, 360, 180, 0);
            longMinUpDown = AddUpDown(185, 360, 59, 0);
            longSecUpDown = AddUpDown(240, 360, 59.99m, 2);
            longDirComboBox = AddChoice(310, 360, "E", "W");

            AddCaption("Latitude", 390);
            latDegUpDown = AddUpDown(130, 390, 90, 0);
            latMinUpDown = AddUpDown(185, 390, 59, 0);
            latSecUpDown = AddUpDown(240, 390, 59.99m, 2);
            latDirComboBox = AddChoice(310, 390, "N", "S");

            AddCaption("Timezone", 420);
            timezoneUpDown = AddUpDown(130, 420, 14, 0);
            timezoneUpDown.Minimum = -12;

            addButton = AddButton("Add", 330);
            addButton.Click += new EventHandler(addButton_Click);
            modifyButton = AddButton("Modify", 365);
            modifyButton.Click += new EventHandler(modifyButton_Click);
            deleteButton = AddButton("Delete", 400);
            deleteButton.Click += new EventHandler(deleteButton_Click);
        }

        /// <summary>
        /// Adds a caption and the label that shows its value, and returns the value label.
        /// </summary>
        private Label AddField(string caption, int top)
        {
            AddCaption(caption, top);

            Label valueLabel = new Label();
            valueLabel.BorderStyle = BorderStyle.Fixed3D;
            valueLabel.SetBounds(130, top, 180, 20);
            Controls.Add(valueLabel);
            return valueLabel;
        }

        private void AddCaption(string caption, int top)
        {
            Label captionLabel = new Label();
            captionLabel.Text = caption;
            captionLabel.SetBounds(10, top, 120, 20);
            Controls.Add(captionLabel);
        }

        /// <summary>
        /// Boxes without decimals are 50 pixels wide and those with decimals 65. Minimum stays at
        /// the NumericUpDown default of 0, so degrees, minutes and seconds are never negative and
        /// the hemisphere is carried by the direction combo. Only the timezone box is given a
        /// negative minimum afterwards.
        /// </summary>
        private NumericUpDown AddUpDown(int left, int top, decimal maximum, int decimalPlaces)
        {
            NumericUpDown upDown = new NumericUpDown();
            upDown.Maximum = maximum;
            upDown.DecimalPlaces = decimalPlaces;
            upDown.SetBounds(left, top, decimalPlaces == 0 ? 50 : 65, 24);
            Controls.Add(upDown);
            return upDown;
        }

        private ComboBox AddChoice(int left, int top, params string[] choices)
        {
            ComboBox choice = new ComboBox();
            choice.DropDownStyle = ComboBoxStyle.DropDownList;
            choice.Items.AddRange(choices);
            // Preselecting the first choice gives LocationFromFields a direction even before any
            // site has been chosen.
            choice.SelectedIndex = 0;
            choice.SetBounds(left, top, 45, 24);
            Controls.Add(choice);
            return choice;
        }

        private Button AddButton(string text, int top)
        {
            Button button = new Button();
            button.Text = text;
            button.SetBounds(450, top, 120, 28);
            Controls.Add(button);
            return button;
        }

        /// <summary>
        /// Refills the drop-down from the site list in list order and selects the site at
        /// selectIndex when it is in the list.
        /// </summary>
        private void FillLocations(int selectIndex)
        {
            int count = Locations.locationList.GetLocationCount();

            // Clearing resets the selection to -1, which the selection handler ignores.
            locationComboBox.Items.Clear();
            for (int idx = 0; idx < count; idx++)
            {
                locationComboBox.Items.Add(Locations.locationList.GetNthLocation(idx).name);
            }

            // When the index is out of range, for example -1 after the last site is deleted,
            // nothing is selected and the fields keep what they showed.
            if (selectIndex >= 0 && selectIndex < count)
            {
                locationComboBox.SelectedIndex = selectIndex;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Started once the window has its handle, which BeginInvoke needs.
            clock.StartTime();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Unsubscribing before StopTime stops later ticks from posting to a window that is
            // closing. A tick already under way is covered by the catch in clock_TimeUpdatedEvent
            // and by the IsDisposed check in ShowTime.
            clock.TimeUpdatedEvent -= new TimeUpdatedEventHandler(clock_TimeUpdatedEvent);
            clock.StopTime();
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs on the clock thread. The clock reuses its TimeEventArgs, so the values are copied
        /// here and shown on the UI thread.
        /// </summary>
        private void clock_TimeUpdatedEvent(object sender, TimeEventArgs e)
        {
            string[] values = { e.localTime, e.gmtTime, e.LocSiderealTime, e.LocDate,
                                e.j2000Day.ToString("F5"), e.gmstDegrees.ToString("F4"),
                                e.lmstDegrees.ToString("F4"), e.hourAngle.ToString("F4") };
            // Copied to a local so that the delegate captures the value and not e, which the clock
            // keeps reusing.
            double hourAngle = e.hourAngle;

            try
            {
                // BeginInvoke posts without waiting, so the clock thread is not held up by the UI
                // thread. It throws InvalidOperationException once the window no longer has a
                // handle.
                BeginInvoke((MethodInvoker)delegate { ShowTime(values, hourAngle); });
            }
            catch (InvalidOperationException)
            {
                // The window was closed while the clock finished its last pass.
            }
        }

        private void ShowTime(string[] values, double hourAngle)
        {
            // A call posted just before the window closed can run after disposal, and setting the
            // labels then would throw.
            if (IsDisposed)
            {
                return;
            }

            localTimeLabel.Text = values[0];
            gmtTimeLabel.Text = values[1];
            localSiderealTimeLabel.Text = values[2];
            dateLabel.Text = values[3];
            j2000DayLabel.Text = values[4];
            gmstDegreesLabel.Text = values[5];
            lmstDegreesLabel.Text = values[6];
            hourAngleLabel.Text = values[7];

            // Stored for the Paint handler. Invalidate only queues a repaint, so the drawing
            // happens when messages are next pumped.
            polarisHourAngle = hourAngle;
            polarisPictureBox.Invalidate();
        }

        /// <summary>
        /// Draws the circle round the pole with Polaris on it: hour angle 0 straight above the pole
        /// and a growing hour angle turning counter-clockwise, as the sky looks facing north. The
        /// polar finder view turns the picture 180 degrees, as the finder's inverted image shows it.
        /// </summary>
        private void polarisPictureBox_Paint(object sender, PaintEventArgs e)
        {
            // Worked example: hour angle 90 gives sin 1 and cos 0, so Polaris lands 100 pixels
            // left of the pole at its height. In the finder view turn is -1, so it lands 100
            // pixels right. Hour angle 0 puts it 100 pixels above, or below in the finder view,
            // since screen y grows downward.
            int radius = 100;
            int poleX = polarisPictureBox.ClientSize.Width / 2;
            int poleY = polarisPictureBox.ClientSize.Height / 2;
            double angle = polarisHourAngle * Math.PI / 180.0;
            int turn = ConfigParams.polarFinderView ? -1 : 1;
            int polarisX = poleX - (int)Math.Round(turn * radius * Math.Sin(angle));
            int polarisY = poleY - (int)Math.Round(turn * radius * Math.Cos(angle));

            e.Graphics.DrawEllipse(Pens.Black, poleX - radius, poleY - radius, 2 * radius, 2 * radius);
            e.Graphics.DrawLine(Pens.Black, poleX - 6, poleY, poleX + 6, poleY);
            e.Graphics.DrawLine(Pens.Black, poleX, poleY - 6, poleX, poleY + 6);
            e.Graphics.FillEllipse(Brushes.Red, polarisX - 5, polarisY - 5, 10, 10);
        }

        private void locationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            int idx = locationComboBox.SelectedIndex;
            // FillLocations raises this with -1 when it clears the list, and there is no site to
            // load then.
            if (idx < 0)
            {
                return;
            }

            locationStruct location = Locations.locationList.GetNthLocation(idx);
            clock.longitude = location.longitude;
            clock.latitude = location.latitude;
            clock.gmtOffset = location.timezone;
            // The choice becomes the preference that Save settings writes, so the saved default
            // follows every selection.
            ConfigParams.defaultLocationIndex = idx;

            nameTextBox.Text = location.name;
            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum..Maximum, so
            // a site's values must lie in the ranges set in InitializeComponent.
            longDegUpDown.Value = location.longDeg;
            longMinUpDown.Value = location.longMin;
            longSecUpDown.Value = (decimal)location.longSec;
            longDirComboBox.SelectedItem = location.longDir;
            latDegUpDown.Value = location.latDeg;
            latMinUpDown.Value = location.latMin;
            latSecUpDown.Value = (decimal)location.latSec;
            latDirComboBox.SelectedItem = location.latDir;
            timezoneUpDown.Value = location.timezone;
        }

        /// <summary>
        /// The site in the fields. Its decimal longitude and latitude are left for readLocations
        /// to work out when the saved file is read again.
        /// </summary>
        private locationStruct LocationFromFields()
        {
            locationStruct location = new locationStruct();
            location.name = nameTextBox.Text;
            // The integer boxes have no decimal places, so the int cast loses nothing. The seconds
            // keep their two places as float.
            location.longDeg = (int)longDegUpDown.Value;
            location.longMin = (int)longMinUpDown.Value;
            location.longSec = (float)longSecUpDown.Value;
            location.longDir = (string)longDirComboBox.SelectedItem;
            location.latDeg = (int)latDegUpDown.Value;
            location.latMin = (int)latMinUpDown.Value;
            location.latSec = (float)latSecUpDown.Value;
            location.latDir = (string)latDirComboBox.SelectedItem;
            location.timezone = (int)timezoneUpDown.Value;
            return location;
        }

        private void addButton_Click(object sender, EventArgs e)
        {
            Locations.locationList.AddNode(LocationFromFields());
            Locations.saveLocation(locationFileName);
            Locations.readLocations(locationFileName);
            // A new site is appended at the end, so count - 1 selects it. That selection loads the
            // reread site, with its decimal coordinates, into the clock.
            FillLocations(Locations.locationList.GetLocationCount() - 1);
        }

        /// <summary>
        /// ModifyNthLocation keeps the site's name and takes its coordinates and timezone.
        /// </summary>
        private void modifyButton_Click(object sender, EventArgs e)
        {
            int idx = locationComboBox.SelectedIndex;
            locationStruct location = LocationFromFields();

            // Refilling with the same idx afterwards reselects the site and reloads the fields
            // from the list, so the name box shows the kept name again.
            Locations.locationList.ModifyNthLocation(idx, ref location);
            Locations.saveLocation(locationFileName);
            // The order is save, reread, then refill: the reread list replaces the edited one, and
            // FillLocations must list that one.
            Locations.readLocations(locationFileName);
            FillLocations(idx);
        }

        /// <summary>
        /// deleteLocation writes the file and reads it again itself.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            int idx = locationComboBox.SelectedIndex;

            Locations.deleteLocation(idx, locationFileName);
            // Worked example with three sites: deleting index 1 leaves two, and Math.Min(1, 1)
            // selects the site that moved up into index 1. Deleting index 2 gives Math.Min(2, 1) =
            // 1, the site before it. Deleting the only site gives -1 and selects nothing.
            FillLocations(Math.Min(idx, Locations.locationList.GetLocationCount() - 1));
        }

        private void daylightSavingsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The running clock and the stored preference change together. The preference reaches
            // disk only through Save settings.
            clock.daylightSavings = daylightSavingsCheckBox.Checked;
            ConfigParams.daylightSavings = daylightSavingsCheckBox.Checked;
        }

        private void polarFinderViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ConfigParams.polarFinderView = polarFinderViewCheckBox.Checked;
            // The preference only affects the drawing, and Paint reads
            // ConfigParams.polarFinderView itself, so a repaint is all that is needed.
            polarisPictureBox.Invalidate();
        }

        private void saveSettingsButton_Click(object sender, EventArgs e)
        {
            // The default site is saved too, because the selection handler has already put it into
            // ConfigParams.defaultLocationIndex.
            ConfigParams.WriteParams();
        }
    }
}
