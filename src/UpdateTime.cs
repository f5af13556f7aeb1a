/*
 * Runs a background clock that, once a second, reads the system time and derives GMT, days since
 * J2000, Greenwich and local mean sidereal time and the hour angle of Polaris, then raises
 * TimeUpdatedEvent with all of them. StartTime spawns the worker thread, and StopTime clears the
 * flag its loop tests. All state lives in static fields, so every instance shares one clock, its
 * settings and its results; only the event belongs to each instance. Within each tick the
 * calculations run in a fixed order: the J2000 day feeds the sidereal time, which feeds the hour
 * angle.
 */
using System;
using System.Threading;

namespace PolarisView
{
    // Polaris RA   2h 31.78m    37.955 833 33 deg
    // 02 deg 57 min 21.07 sec SW of the NCP 2.956

    public delegate void TimeUpdatedEventHandler(object sender, TimeEventArgs e);

    class UpdateTime
    {
        /// <summary>
        /// Raised from the worker thread, so handlers run on that thread rather than the one that
        /// called StartTime.
        /// </summary>
        public event TimeUpdatedEventHandler TimeUpdatedEvent;

        /// <summary>
        /// Index 0 is a placeholder so that DateTime.Month, which runs 1 to 12, indexes the month
        /// name directly.
        /// </summary>
        private static String[] monthName = { "Invalid",
                "January", "February", "March", "April", "May", "June", "July",
                "August", "September", "October", "November", "December"};

        private static Thread updateTimeThread;
        private static System.DateTime CurrentDateTime;
        /// <summary>
        /// Loop condition for the worker thread; StartTime sets it and StopTime clears it.
        /// </summary>
        private static bool bUpdateTimer = false;
        /// <summary>
        /// Hours; its negation, less one hour under daylight savings, is added to the local hour to
        /// get the GMT hour, so -5 puts GMT five hours ahead of local.
        /// </summary>
        private static int iGMToffset = 0;
        private static double dJ2000day = 0;
        private static double dLongitude = 0.0;
        private static double dLatitude = 45.0;
        private static double dHa;
        /// <summary>
        /// CalcHourAngle assigns this same value again on every call.
        /// </summary>
        private static double dPolarisRA = 37.95958333;
        private static double dGMSTdeg;
        private static double dLMSTdeg;
        private static String strLocalTime;
        private static String strGMTime;
        private static String strLocalSiderealTime;
        private static int iGMThour;


        private static int iYear;
        private static int iMonth;
        private static int iDay;

        private static int iHour;
        private static int iMin;
        private static int iSec;

        /// <summary>
        /// Set by the worker itself, true from the start of its loop until it returns; StartTime
        /// checks it to avoid starting a second thread.
        /// </summary>
        private static bool bClockIsRunning = false;
        private static bool bDaylightSavings = false;



        // calculate local time and year,month,day
        // calculate GMT time
        private void updateTheTimer()
        {
            string strTempLocalTime;
            string strTempGMTtime;

            // create an event arg and send it out on a local Time change
            TimeEventArgs timeEventArgs = new TimeEventArgs();

            bClockIsRunning = true;

             while (bUpdateTimer)
             {
                // Read once per tick so that every field below comes from the same instant.
                CurrentDateTime = System.DateTime.Now;

                // Starts as the shift from local to GMT and is then reused to hold the GMT hour;
                // with gmtOffset -5 and daylight savings on it becomes 5, then 4, and at local
                // hour 22 the sum is 26, shown as 02.
                iGMThour = iGMToffset * -1;

                if (bDaylightSavings)
                    iGMThour--;

                // get local year/month/day
                iYear = CurrentDateTime.Year;
                iMonth = CurrentDateTime.Month;
                iDay = CurrentDateTime.Day;

                // local hour:min:sec
                iHour = CurrentDateTime.Hour;
                iMin = CurrentDateTime.Minute;
                iSec = CurrentDateTime.Second;

                // update clock string to display
                if (iHour < 10)
                    strTempLocalTime = ("0") + iHour + ":";
                else
                    strTempLocalTime = iHour + ":";

                iGMThour = iHour + iGMThour;

                // Wraps to 0–23 for display only; the date is not adjusted, so the GMT string can
                // belong to a different day than LocDate.
                int displayedGMThour = iGMThour;
                if (displayedGMThour >= 24)
                    displayedGMThour = displayedGMThour - 24;
                else if (displayedGMThour < 0)
                    displayedGMThour = displayedGMThour + 24;

                if (displayedGMThour < 10)
                    strTempGMTtime = ("0") + displayedGMThour + ":";
                else
                    strTempGMTtime = displayedGMThour + ":";

                // Minutes and seconds are shared by the local and GMT strings because the offset
                // is a whole number of hours.
                if (iMin < 10)
                {
                    strTempLocalTime = strTempLocalTime + ("0") + iMin + ":";
                    strTempGMTtime = strTempGMTtime + ("0") + iMin + ":";
                }
                else
                {
                    strTempLocalTime = strTempLocalTime + iMin + ":";
                    strTempGMTtime = strTempGMTtime + iMin + ":";
                }

                if (iSec < 10)
                {
                    strTempLocalTime = strTempLocalTime + ("0") + iSec;
                    strTempGMTtime = strTempGMTtime + ("0") + iSec;
                }
                else
                {
                    strTempLocalTime = strTempLocalTime + iSec;
                    strTempGMTtime = strTempGMTtime + iSec;
                }

                // copy temp to real vars (in case we are reading on another thread) would be OK
                strLocalTime = strTempLocalTime;
                strGMTime = strTempGMTtime;

                
                // Order matters: the J2000 day reads iYear through iSec set above, the sidereal
                // time reads dJ2000day, and the hour angle reads dLMSTdeg.
                CalcJ2000date();

                CalcSiderealTime();

                CalcHourAngle();


                // send the new time to the clk display

                timeEventArgs.j2000Day = dJ2000day;
                // The same args object is refilled and sent every tick, so a listener that keeps
                // it sees later values replace earlier ones.
                timeEventArgs.gmtTime = strGMTime;
                timeEventArgs.localTime = strLocalTime;
                timeEventArgs.gmstDegrees = dGMSTdeg;
                timeEventArgs.lmstDegrees = dLMSTdeg;
                timeEventArgs.hourAngle = dHa;
                timeEventArgs.LocSiderealTime = strLocalSiderealTime;
                timeEventArgs.LocDate = CurrentDateTime.DayOfWeek + ", " +
                                                 monthName[iMonth] + " " + iDay + ", " + iYear;

                if (TimeUpdatedEvent != null)
                    TimeUpdatedEvent(this, timeEventArgs);

                // StopTime takes effect only after this sleep and the next loop test, so
                // ClockIsRunning can stay true for up to about a second.
                Thread.Sleep(1000);
            }

            bClockIsRunning = false;
        }




        private double CalcHourAngle()
        {
            // calc Polaris:
            //  HA= LST-RA

            dPolarisRA = 37.95958333;

            // In degrees and not normalized: with LMST in 0–360 the result runs from about -38 to
            // 322.
            dHa = dLMSTdeg - dPolarisRA;

            return dHa;
        }

        // greenwich and Local time
        private double CalcSiderealTime()
        {
            double dGMST;
            double dLMST;
            double centuries;


            // Julian centuries since J2000
            centuries = dJ2000day / 36525.0;

            // GMST
            dGMST = 280.46061837 + 360.98564736629 * dJ2000day + 0.0003875 *
                    (Math.Pow(centuries, 2)) - 2.6 * Math.Pow(10.0, -8.0) * (Math.Pow(centuries, 3));


            // Local Mean Sidereal Time in degrees
            dLMST = dGMST + dLongitude;

            // Raw GMST grows by about 361 degrees per day; C# % keeps the sign, so for positive
            // day counts both values end up in 0–360.
            dGMST = dGMST % 360.0;
            dLMST = dLMST % 360.0;

            // save these to compute local var
            dGMSTdeg = dGMST;
            dLMSTdeg = dLMST;

            // convert to Hours:Min:Sec
            dLMST /= 15.0;


            // Example: an LMST of 100.5 degrees gives 6.7 hours, so hour 6; 0.7×60 gives minute
            // 42, and the remainder gives second 0, formatted as 06:42:00. Each step truncates
            // rather than rounds.
            int hour = (int)dLMST;
            double fraction = dLMST - hour;

            fraction = fraction * 60;
            int min = (int)fraction;
            fraction = fraction - min;

            fraction = fraction * 60;
            int sec = (int)fraction;

            if (hour < 10)
                strLocalSiderealTime = "0" + hour.ToString() + ":";
            else
                strLocalSiderealTime = hour.ToString() + ":";

            if (min < 10)
                strLocalSiderealTime = strLocalSiderealTime + "0" + min.ToString() + ":";
            else
                strLocalSiderealTime = strLocalSiderealTime + min.ToString() + ":";

            if (sec < 10)
                strLocalSiderealTime = strLocalSiderealTime + "0" + sec.ToString();
            else
                strLocalSiderealTime = strLocalSiderealTime + sec.ToString();

            // updateTheTimer ignores this return value and reads the saved fields instead; the HMS
            // text is left in strLocalSiderealTime.
            return dGMSTdeg;
        }

        // calculate days since J2000
        private double CalcJ2000date()
        {
            int iLocalTime;
            int iOffset;
          
           // adjust for Timezone
           iOffset = iGMToffset * -1;

           if (bDaylightSavings)
               iOffset--;


            // This is really the GMT hour, and it may fall outside 0–23; that only adds or removes
            // part of a day in the sum below, so no wrapping is needed.
            iLocalTime = iHour + iOffset;
            
            // Each term uses integer division, so (iMonth+9)/12 is 0 for January and February and
            // 1 after. For 1 January 2000 at GMT hour 12: 734000 - 3500 + 30 + 1 - 730531.5 =
            // -0.5, plus 12/24 gives 0, the J2000 epoch.
            dJ2000day = (367 * iYear) -
                             ((7 * ((iYear + ((iMonth + 9) / 12)))) / 4) +
                             ((275 * iMonth) / 9) + iDay -
                              730531.5 +
                            (iLocalTime + (iMin / 60.0) + (iSec / 3600.0)) / 24.0;

                      
            return dJ2000day;
        }

        /// <summary>
        /// Read fresh on each tick, where it subtracts one more hour from the GMT shift.
        /// </summary>
        public bool daylightSavings
        {
            get { return bDaylightSavings; }
            set { bDaylightSavings = value; }
        }
        // read access to get various items
        public double j2000time
        {
            get { return dJ2000day; }
        }

        public double hourAngle
        {
            get { return dHa; }
        }

        /// <summary>
        /// Changes apply from the next tick.
        /// </summary>
        public int gmtOffset
        {
            get { return iGMToffset; }
            set { iGMToffset = value; }
        }

        /// <summary>
        /// Degrees added to GMST to give LMST; a change applies from the next tick.
        /// </summary>
        public float longitude
        {
            get
            {
                return (float)dLongitude;
            }
            set
            {
                dLongitude = value;
            }
        }

        // read write latitude
        public float latitude
        {
            get
            {
                return (float)dLatitude;
            }
            set
            {
                dLatitude = value;
            }
        }

        public double GMSTdegrees
        {
            get { return dGMSTdeg; }
        }

        public double LMSTdegrees
        {
            get { return dLMSTdeg; }
        }

        // read localTime (read only)
        public String LocalTime
        {
            get { return strLocalTime; }
        }


        // read GMTTime (read only)
        public String GMTTime
        {
            get { return strGMTime; }
        }

        // read bClockIsRunning (read only)
        public bool ClockIsRunning
        {
            get { return bClockIsRunning; }
        }

        /// <summary>
        /// Returns without starting another thread while the worker's loop is active.
        /// </summary>
        public void StartTime()
        {
            if (bClockIsRunning == true)
                return;

            updateTimeThread = new System.Threading.Thread(new System.Threading.ThreadStart(updateTheTimer));
            bUpdateTimer = true;
            updateTimeThread.Start();
        }

        /// <summary>
        /// Does not wait for the thread to end; ClockIsRunning shows when the loop has finished.
        /// </summary>
        public void StopTime()
        {
            bUpdateTimer = false;
        }
    }
}
