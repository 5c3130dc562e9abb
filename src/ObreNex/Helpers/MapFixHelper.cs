/*
 * Shifts a coordinate by the GCJ-02 offset. Two polynomial-plus-sine series, taken in the distance
 * from longitude 105 and latitude 35, give a north offset and an east offset. These offsets are
 * then scaled from lengths to degrees at the point's latitude.
 */
using System;

namespace ObreNex.Helpers
{
    /// <summary>
    /// Moves a GPS (WGS-84) position onto the GCJ-02 grid that maps in mainland China use; positions outside China
    /// stay as they are. Returns { latitude, longitude }.
    /// </summary>
    public static class MapFixHelper
    {
        private const double SemiMajorAxis = 6378245.0;
        private const double Eccentricity2 = 0.00669342162296594323;

        public static double[] transform(double lat, double lng)
        {
            // Points outside this longitude and latitude rectangle come back unchanged, so
            // latitude 60 or longitude 10 returns the input exactly as given.
            if (lng < 72.004 || lng > 137.8347 || lat < 0.8293 || lat > 55.8271)
            {
                return new[] { lat, lng };
            }
            double x = lng - 105.0, y = lat - 35.0;
            double dLat = -100.0 + 2.0 * x + 3.0 * y + 0.2 * y * y + 0.1 * x * y + 0.2 * Math.Sqrt(Math.Abs(x))
                + Waves(x) + (20.0 * Math.Sin(y * Math.PI) + 40.0 * Math.Sin(y / 3.0 * Math.PI)) * 2.0 / 3.0
                + (160.0 * Math.Sin(y / 12.0 * Math.PI) + 320 * Math.Sin(y * Math.PI / 30.0)) * 2.0 / 3.0;
            double dLng = 300.0 + x + 2.0 * y + 0.1 * x * x + 0.1 * x * y + 0.1 * Math.Sqrt(Math.Abs(x))
                + Waves(x) + (20.0 * Math.Sin(x * Math.PI) + 40.0 * Math.Sin(x / 3.0 * Math.PI)) * 2.0 / 3.0
                + (150.0 * Math.Sin(x / 12.0 * Math.PI) + 300.0 * Math.Sin(x / 30.0 * Math.PI)) * 2.0 / 3.0;
            double radLat = lat / 180.0 * Math.PI;
            double magic = 1 - Eccentricity2 * Math.Sin(radLat) * Math.Sin(radLat);
            double sqrtMagic = Math.Sqrt(magic);
            // Dividing by the ellipsoid's meridian radius of curvature turns the north offset into
            // degrees of latitude. The next line divides by the radius of the parallel instead, so
            // the same east offset covers more degrees of longitude nearer the poles.
            dLat = dLat * 180.0 / (SemiMajorAxis * (1 - Eccentricity2) / (magic * sqrtMagic) * Math.PI);
            dLng = dLng * 180.0 / (SemiMajorAxis / sqrtMagic * Math.Cos(radLat) * Math.PI);
            return new[] { lat + dLat, lng + dLng };
        }

        private static double Waves(double x) => (20.0 * Math.Sin(6.0 * x * Math.PI) + 20.0 * Math.Sin(2.0 * x * Math.PI)) * 2.0 / 3.0;
    }
}
