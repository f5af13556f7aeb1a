/*
 * Holds one named place: longitude and latitude as degrees, minutes, seconds and direction
 * alongside a single decimal value, plus an id and a time zone.
 */
using System;

namespace PolarisView
{
  
    public struct locationStruct
    {
        public int id;
        public String name;
        public int longDeg;
        public int longMin;
        public float longSec;
        public String longDir;
        public float longitude;
        public int latDeg;
        public int latMin;
        public float latSec;
        public String latDir;
        public float latitude;
        public int timezone;
    };
}
