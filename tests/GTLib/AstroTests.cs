/*
 * Checks the sun position helpers, the leaf photosynthesis functions and the humidity conversions
 * through ranges, symmetries and round trips instead of exact outputs. Small changes in the
 * formulas still pass, while wrong signs, units or swapped arguments fail.
 */
using System;
using Xunit;

namespace GTLib.Tests
{
    public class AstroTests
    {
        [Fact]
        public void SunriseAndSunsetLieAroundSolarNoonAndSummerDaysAreLonger()
        {
            // Days 172 and 355 at latitude 52; elements 0 and 1 are treated as the morning and
            // evening times in hours.
            double[] zomer = Astro.ZonOpOn(172, 52);
            double[] winter = Astro.ZonOpOn(355, 52);
            // both days centre on 12.6 h less the equation of time (under a quarter of an hour)
            Assert.InRange((zomer[0] + zomer[1]) / 2, 12.35, 12.85);
            Assert.InRange((winter[0] + winter[1]) / 2, 12.35, 12.85);
            // The difference between the two elements is the day length, so summer must come out
            // more than twice as long as winter.
            Assert.InRange(zomer[1] - zomer[0], 16.2, 16.8);
            Assert.InRange(winter[1] - winter[0], 7.2, 7.8);
        }

        [Fact]
        public void ElevationAndAzimuthFollowTheSun()
        {
            // noon at midsummer: 90 - 52 + 23.44 degrees
            Assert.InRange(Astro.Elevation(172, 12) * 180 / Math.PI, 60.9, 61.9);
            Assert.True(Astro.Elevation(172, 0) < 0);
            // The two-argument form must match an explicit latitude of 52.
            Assert.Equal(Astro.Elevation(172, 12), Astro.Elevation(172, 12, 52));
            Assert.Equal(0, Astro.Azimuth(172, 12), 6);
            // Azimuth is zero at noon, and 9 h and 15 h mirror each other, with the afternoon side
            // positive.
            Assert.Equal(-Astro.Azimuth(172, 9), Astro.Azimuth(172, 15), 6);
            Assert.True(Astro.Azimuth(172, 15) > 0);
        }

        [Fact]
        public void DiffuseFractionAndSkyTemperature()
        {
            // At hour 0 the sun is below the horizon, and with 5 as the first argument there is
            // little radiation; both cases give a fully diffuse fraction of 1.
            Assert.Equal(1, Astro.FracDiff(300, 172, 0, 52));
            Assert.Equal(1, Astro.FracDiff(5, 172, 12, 52));
            Assert.InRange(Astro.FracDiff(800, 172, 12, 52), 0.1, 0.5);
            Assert.Equal(-10, Astro.TSky(10, 0));
            Assert.Equal(8, Astro.TSky(10, 8));
        }
    }

    public class PhotosynthesisTests
    {
        [Fact]
        public void NoAssimilationInTheDarkAndMoreWithLightAndCO2()
        {
            // No light gives zero; raising the first two inputs, or the CO2 from 400 to 800, must
            // raise the result.
            Assert.Equal(0, Photosynthesis.Assimilation(0, 0, 40, 400, 20, 3, 300));
            double basis = Photosynthesis.Assimilation(100, 50, 40, 400, 20, 3, 300);
            Assert.True(basis > 0);
            Assert.True(Photosynthesis.Assimilation(200, 100, 40, 400, 20, 3, 300) > basis);
            Assert.True(Photosynthesis.Assimilation(100, 50, 40, 800, 20, 3, 300) > basis);
        }

        [Fact]
        public void TemperatureRulesOfTheLeaf()
        {
            Assert.Equal(0, Photosynthesis.maxPhot(4));
            Assert.Equal(2.5, Photosynthesis.maxPhot(30), 10);
            Assert.Equal(0.004, Photosynthesis.G_Carboxilation(25), 10);
            Assert.Equal(42.7, Photosynthesis.co2CompensationPoint(25), 10);
            Assert.Equal(0, Photosynthesis.lightEff(20, 30));
        }
    }

    public class PsychroTests
    {
        [Fact]
        public void SaturationAndRelativeHumidity()
        {
            Assert.InRange(Psychro.Psatu(20), 2337, 2341);
            // 293.15 is 20 °C in kelvin; both must give the same pressure.
            Assert.Equal(Psychro.Psatu(20), Psychro.Psatu(293.15), 6);
            Assert.InRange(Psychro.Psatu(-10), 259, 261);      // over ice
            // Converting the saturated humidity back must give 100 % at the same temperature.
            Assert.Equal(100, Psychro.XvT_to_RV(Psychro.XVsatu(15), 15), 6);
            Assert.Equal(Psychro.Psatu(20), Psychro.XvT_to_VP(Psychro.XVsatu(20), 20), 6);
            Assert.InRange(Psychro.Xsatu(20), 0.0143, 0.0145);
            Assert.InRange(Psychro.rhoAir(20), 1.20, 1.21);
        }

        [Fact]
        public void DewpointAndWetbulb()
        {
            Assert.InRange(Psychro.Dewpoint(20, 100), 19.9, 20.1);
            // Relative humidity is accepted as a percentage or as a fraction.
            Assert.Equal(Psychro.Dewpoint(20, 50), Psychro.Dewpoint(20, 0.5), 10);
            double dauw = Psychro.Dewpoint(20, 50);
            Assert.InRange(dauw, 9, 10);
            // The wet bulb must lie between the dew point and the air temperature.
            Assert.InRange(Psychro.Twetbulb(20, 50), dauw, 20);
        }
    }
}
