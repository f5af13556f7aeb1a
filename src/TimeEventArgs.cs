using System;

// an objects listening for this event
// will be passed these params in the delegate

// local time (Time display Clock)
// GMT time
// GMST double = degrees
// LMST double = degrees
// Hour angle double = position of Polaris
// local day of week, month, day, year

namespace PolarisView
{
    /// <summary>
    /// The same instance is reused and overwritten every second. Listeners should copy any values
    /// they keep rather than hold the object.
    /// </summary>
    public class TimeEventArgs : EventArgs
    {
         public String localTime { get; set; }
         public String gmtTime { get; set; }
         /// <summary>
         /// Both sidereal values are in degrees, reduced with %, so they can be negative.
         /// </summary>
         public double gmstDegrees { get; set; }
         public double lmstDegrees { get; set; }
         /// <summary>
         /// Polaris hour angle in degrees, computed as LMST minus Polaris RA.
         /// </summary>
         public double hourAngle { get; set; }
         public double j2000Day { get; set; }

         public String LocSiderealTime { get; set; }
         public String LocDate { get; set; }
    }


}
