using System;
namespace GTLib
{
    public static class Astro
    {
        /// <summary>
        /// return global radiation in W/m2
        /// </summary>
        /// <param name="daynr"></param>
        /// <returns></returns>
        private static double solarConstant(double daynr)
        {
            // 0.0172 is close to 2π/365, so the 1370 W/m2 constant swings ±3.3% over a year: about
            // 1415 at day 0 and about 1325 near day 183.
            return 1370.0 * (1.0 + 0.033 * Math.Cos(0.0172 * daynr));
        }

        /// <summary>
        /// return hour angle
        /// </summary>
        /// <param name="solarTime"></param>
        /// <returns></returns>
        private static double hourAngle(double solarTime)
        {
            double result;
            // Zero at solar noon and π/12 (15°) per hour, so 18.0 h gives π/2. Inputs in 0..24
            // already fall in [-π, π], so the wraps only act outside that range.
            result = (solarTime - 12) * Math.PI / 12.0;
            if (result > Math.PI)
                result -= 2.0 * Math.PI;
            if (result < -Math.PI)
                result += 2.0 * Math.PI;
            return result;
        }

        /// <summary>
        /// returns declination (in radians) of the sun on a given day of the year
        /// </summary>
        /// <param name="daynr"></param>
        /// <returns></returns>
        private static double declinat(double daynr)
        {
            // B is zero at day 81. The series is in degrees, and 0.0175 (close to π/180) turns it
            // into radians.
            double B = (daynr - 81) * 0.0172;
            double result = (0.38 - 0.77 * Math.Cos(B) + 23.265 * Math.Sin(B)
                + 0.3696 * Math.Cos(2.0 * B) + 0.109 * Math.Sin(2.0 * B)) * 0.0175;
            return result;
        }

        /// <summary>
        /// calculates the elevation angle (in radians) of the sun for a specified location, date and solar time
        /// <param name="daynr">Day number: date</param>
        /// <param name="solarTime">Solar time in hours 0.00 .. 23.99999 (e.g., 12.25)</param>
        /// </summary>
        public static double Elevation(double daynr, double solarTime) { return Elevation(daynr, solarTime, 52); }

        /// <summary>
        /// calculates the elevation angle (in radians) of the sun for a specified location, date and solar time
        /// <param name="daynr">Day number: date</param>
        /// <param name="solarTime">Solar time in hours 0.00 .. 23.99999 (e.g., 12.25)</param>
        /// <param name="latitude">The latitude in degrees</param>
        /// </summary>
        public static double Elevation(double daynr, double solarTime, double Latitude)
        {
            double dsp = declinat(daynr);
            double HA = hourAngle(solarTime);
            double xlat = Math.Sin(Latitude * 0.0175);
            double ylat = Math.Cos(Latitude * 0.0175);

            // Acos gives the zenith angle, so the elevation is π/2 minus it. It is negative while
            // the sun is below the horizon.
            double Elevation = Math.Acos(xlat * Math.Sin(dsp) + ylat * Math.Cos(dsp) * Math.Cos(HA));
            return (.5 * Math.PI - Elevation);
        }

        /// <summary>
        /// calculates the time of sunrise and sunset on a specified day and latitude
        /// </summary>
        /// <param name="daynr">Day number: date</param>
        /// <param name="Latitude">The latitude in degrees</param>
        /// <returns>ZonOpOn[0] sunrise in solar time, ZonOpOn[1] sunset in solar time</returns>
        public static double[] ZonOpOn(double daynr, double Latitude)
        {
            double dsp = declinat(daynr);
            double DELTA = (daynr - 81) * 0.0172;
            // ET is in minutes and is divided by 60 before it shifts the hours.
            double ET = -7.127 * Math.Cos(DELTA) - 1.84 * Math.Sin(DELTA) - 0.688 * Math.Cos(2.0 * DELTA)
                + 9.92 * Math.Sin(2.0 * DELTA);
            // Acos(-tanδ·tanφ) is the half-day hour angle. At δ = 0 it is π/2, which gives 12 h.
            // Outside [-1, 1] (polar day or night) Math.Acos returns NaN, and then both times are
            // NaN.
            double TwiLen = Math.Acos(-Math.Tan(dsp) * Math.Tan(Latitude * 0.0175)) * 24.0 / 3.1415; // day length in hours
            double[] result = new double[2];
            // Sunrise and sunset sit symmetrically around 12.6 − ET/60.
            result[0] = 12.6 - ET / 60.0 - 0.5 * TwiLen; // sunrise in solar time
            result[1] = 12.6 - ET / 60.0 + 0.5 * TwiLen; // sunset in solar time
            return result;
        }

        /// <summary>
        /// calculates the azimuth angle of the horizontal plane projection of the sun beam for specified location, date & soluar time
        /// </summary>
        /// <param name="daynr">Day number: date</param>
        /// <param name="solarTime">Solar time in hours (e.g., 12.25)</param>
        /// <returns></returns>
        public static double Azimuth(double daynr, double solarTime) { return Azimuth(daynr, solarTime, 52); }

        /// <summary>
        /// calculates the azimuth angle of the horizontal plane projection of the sun beam for specified location, date & solar time
        /// </summary>
        /// <param name="daynr">Day number: date</param>
        /// <param name="solarTime">Solar time in hours (e.g., 12.25)</param>
        /// <param name="latitude">The latitude in degrees</param>
        /// <returns></returns>
        public static double Azimuth(double daynr, double solarTime, double Latitude)
        {
            double dsp = declinat(daynr);
            double HA = hourAngle(solarTime);
            double xlat = Math.Sin(Latitude * 0.0175);
            double ylat = Math.Cos(Latitude * 0.0175);

            double Elevation = Math.Acos(xlat * Math.Sin(dsp) + ylat * Math.Cos(dsp) * Math.Cos(HA));
            // Asin only covers [-π/2, π/2], so the next tests fold the result when the hour angle
            // is past the given limits.
            double result = Math.Asin((Math.Cos(dsp) * Math.Sin(HA)) / Math.Sin(Elevation));

            if (HA > (.5 * Math.PI - dsp))
                result = Math.PI - result;
            else if (HA < (-.5 * Math.PI + dsp))
                result = -Math.PI - result;

            if (result > Math.PI)
                result -= Math.PI;
            if (result < -Math.PI)
                result += Math.PI;

            return result;
        }

        /// <summary>
        /// calculate ratio of diffuse to global irradiation
        /// </summary>
        /// <param name="Iglob"></param>
        /// <param name="daynr"></param>
        /// <param name="solarTime"></param>
        /// <param name="latitude">The latitude in degrees</param>
        /// <returns></returns>
        public static double FracDiff(double Iglob, double daynr, double solarTime, double latitude)
        {
            double sunel;          // Elevation angle of day
            double Iext;
            double Idif;
            double result;

            sunel = Elevation(daynr, solarTime, latitude);
            // With the sun below the horizon or less than 10 W/m2 global, everything counts as
            // diffuse. This also keeps Iglob away from the division below.
            if ((sunel <= 0.0) | (Iglob < 10.0))
            {
                result = 1.0;
                return result;
            }
            // Extraterrestrial radiation on a horizontal plane. Diffuse is capped at 30% of it:
            // with Iext 1000 and Iglob 500 the ratio is 0.6, and with Iglob 200 it is 1.0.
            Iext = solarConstant(daynr) * Math.Sin(sunel);
            Idif = Math.Min(Iglob, Iext * 0.3);
            result = Math.Min(1.0, Idif / Iglob);
            return result;
        }

        /// <summary>
        /// calculates radiative sky temperature according to proposed ASHRAE model based on temperature and cloud cover.
        /// Clear sky corresponds to Tsky = Tout  - 20: cloudy sky to Tsky = Tout - 2 based on csky = 8 (sky cover in eighths)
        /// </summary>
        /// <param name="Tout">Outdoor temperature in Celsius</param>
        /// <param name="cloudCover">Sky covered by clouds in eighths (0 .. 8)</param>
        public static double TSky(double Tout, double cloudCover)
        {
            // Linear in cloud cover: 8 gives Tout−2, 0 gives Tout−20, 4 gives Tout−11. Values
            // outside 0..8 are not clamped.
            return Tout - (8.0 - cloudCover) / 8.0 * 18.0 - 2.0;
        }


    }
}
