using System;
using System.Drawing;
using System.Windows.Forms;

namespace PolarisView
{
    /// <summary>
    /// The program's window: the running clock, where Polaris stands around the pole, the site
    /// drop-down and the two preferences.
    /// </summary>
    class MainForm : Form
    {
        private string locationFileName;
        internal UpdateTime clock;
        private double polarisHourAngle;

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

        public MainForm(string locationFileName)
        {
            this.locationFileName = locationFileName;
            InitializeComponent();

            Locations.readLocations(locationFileName);

            clock = new UpdateTime();
            clock.daylightSavings = ConfigParams.daylightSavings;
            clock.TimeUpdatedEvent += new TimeUpdatedEventHandler(clock_TimeUpdatedEvent);

            daylightSavingsCheckBox.Checked = ConfigParams.daylightSavings;
            polarFinderViewCheckBox.Checked = ConfigParams.polarFinderView;
            FillLocations(ConfigParams.defaultLocationIndex);
        }

        private void InitializeComponent()
        {
            Text = "PolarisView";
            ClientSize = new Size(580, 330);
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
        }

        /// <summary>
        /// Adds a caption and the label that shows its value, and returns the value label.
        /// </summary>
        private Label AddField(string caption, int top)
        {
            Label captionLabel = new Label();
            captionLabel.Text = caption;
            captionLabel.SetBounds(10, top, 120, 20);

            Label valueLabel = new Label();
            valueLabel.BorderStyle = BorderStyle.Fixed3D;
            valueLabel.SetBounds(130, top, 180, 20);

            Controls.Add(captionLabel);
            Controls.Add(valueLabel);
            return valueLabel;
        }

        /// <summary>
        /// Refills the drop-down from the site list in list order and selects the site at
        /// selectIndex when it is in the list.
        /// </summary>
        private void FillLocations(int selectIndex)
        {
            int count = Locations.locationList.GetLocationCount();

            locationComboBox.Items.Clear();
            for (int idx = 0; idx < count; idx++)
            {
                locationComboBox.Items.Add(Locations.locationList.GetNthLocation(idx).name);
            }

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
            string[] values = { e.localTime, e.gmtTime, e.LocSidrealTime, e.LocDayOfYear,
                                e.j2000Day.ToString("F5"), e.gmstDegrees.ToString("F4"),
                                e.lmstDegrees.ToString("F4"), e.hourAngle.ToString("F4") };
            double hourAngle = e.hourAngle;

            try
            {
                BeginInvoke((MethodInvoker)delegate { ShowTime(values, hourAngle); });
            }
            catch (InvalidOperationException)
            {
                // The window was closed while the clock finished its last pass.
            }
        }

        private void ShowTime(string[] values, double hourAngle)
        {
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
            if (idx < 0)
            {
                return;
            }

            locationStruct location = Locations.locationList.GetNthLocation(idx);
            clock.longitude = location.longitude;
            clock.latitude = location.latitude;
            clock.gmtOffset = location.timezone;
            ConfigParams.defaultLocationIndex = idx;
        }

        private void daylightSavingsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            clock.daylightSavings = daylightSavingsCheckBox.Checked;
            ConfigParams.daylightSavings = daylightSavingsCheckBox.Checked;
        }

        private void polarFinderViewCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            ConfigParams.polarFinderView = polarFinderViewCheckBox.Checked;
            polarisPictureBox.Invalidate();
        }

        private void saveSettingsButton_Click(object sender, EventArgs e)
        {
            ConfigParams.WriteParams();
        }
    }
}
