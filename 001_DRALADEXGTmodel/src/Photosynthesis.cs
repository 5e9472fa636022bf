using System;

namespace GTLib
{
    /// <summary>
    /// Photosynthesis
    ///
    /// Outdoor climate and Photosyntehsis in the Greenhouse. In this class the calculations for light transmission,
    /// light absorbtion and the carbondioxide based photosynthesis of crops are performed.
    /// </summary>
    public static class Photosynthesis
    {
        // Photosynthesis parameters
        private static double EFF0 = 0.017;                     // [-] Initial light use efficiency for photosynthesis
        /// <summary>
        /// With Q10 = 2 respiration doubles every 10 °C, e.g. 0.1 at 30 °C.
        /// </summary>
        private static double RD20 = 0.05;                      // [mg/(m2 s)] Respiration rate at 20 oC (mg/(m2.s),CH2O)
        private static double Q10RD = 2.0;                      // [-] Q10 temp factor for respiration
        private static double FAC = 0.99;                       // [-] Curvature factor in transition leaf photos/top
        // Light transmission parameters
        private static double refgr = 0.25;                     // [-] Reflection of black horizon (Goudriaan, p. 37)
        private static double kdif = 0.74;                      // [-] Extinction coefficient for diffuse light (Spitters, p. 206)
        private static double scv = 0.15;                       // [-] Scattering coeff PAR
        //Three points gaussian integration
        private static double[] x_gauss = { 0.1127, 0.5, 0.8873 };                      // [-] reference points in the canopy
        /// <summary>
        /// Three-point Gauss–Legendre on [0,1]; the weights sum to 1.
        /// </summary>
        private static double[] w_gauss = { 0.2778, 0.4444, 0.2778 };                  // [-] weighting factors for gaussian integr.


        /// <summary>
        /// initial canopy assimilation rate as function of greenhouse air temperature
        /// </summary>
        /// <param name="temp">greenhouse air temperature</param>
        public static double G_Carboxilation(double temp)
        {
            // Rises from 1e-6 at 5 °C to 0.004 at 25 °C and falls back to about 1e-6 at 40 °C. The
            // floor stays above zero because maxAssimRate divides by this value.
            if (temp < 5)
                return 0.000001;
            if (temp < 25)
                return 0.000001 + 0.00019995 * (temp - 5);
            if (temp <= 40)
                return 0.004 + -2.666E-04 * (temp - 25);
            return 0.000001;
        }
        /// <summary>
        /// The maximum photosynthesis rate, as calculated using the actual temperature in the greenhouse
        /// </summary>
        /// <param name="temp">greenhouse air temperature</param>
        public static double maxPhot(double temp)
        {
            // Tent shape: 0 below 5 °C, peak 2.5 at 30 °C, back to 0 at 40 °C.
            if (temp < 5)
                return 0;
            if (temp < 30)
                return 0.1 * (temp - 5);
            if (temp <= 40)
                return 2.5 - 0.25 * (temp - 30);
            return 0;
        }
        /// <summary>
        /// The actual CO2 compensation point of the crop at the temperature of the greenhouse
        /// </summary>
        /// <param name="temp"></param>
        public static double co2CompensationPoint(double temp)
        {
            // 42.7 ppm at 25 °C.
            return 42.7 + 1.68 * (temp - 25) + 0.012 * (temp - 25) * (temp - 25);
        }
        /// <summary>
        /// light use efficiency as function of greenhouse temp. and air ppm
        /// </summary>
        public static double lightEff(double temp, double ppm)
        {
            double ppm_compPoint = co2CompensationPoint(temp);
            // Zero at the compensation point and clamped to 0 below it. At 25 °C and 400 ppm it is
            // 0.017·357.3/485.4 ≈ 0.0125.
            double result = EFF0 * (ppm - ppm_compPoint) / (ppm + 2 * ppm_compPoint);
            if (result < 0) result = 0;
            return result;
        }
        /// <summary>
        /// Returns the maximum assimilation rate possible (including the crop respiration rate)
        /// </summary>
        public static double maxAssimRate(double temp, double ppm, double Rstomata)
        {
            double ppm_co2Comp = co2CompensationPoint(temp);
            // a is the CO2-limited rate, with stomatal and carboxylation resistances in series. b
            // is the light-saturated rate.
            double a = (ppm - ppm_co2Comp) * 1.83 / (Rstomata + 1.0 / G_Carboxilation(temp));
            double b = maxPhot(temp);
            double a_stromaux = a + b;
            double b_stromaux = Math.Sqrt(a_stromaux * a_stromaux - 4.0 * FAC * a * b);
            double c_stromaux = 2.0 * FAC;
            // Smaller root of FAC·P² − (a+b)·P + a·b = 0. As FAC approaches 1 this tends to min(a,
            // b). If maxPhot is 0 only respiration remains.
            double result = (a_stromaux - b_stromaux) / c_stromaux;
            // this is the maximum photosynth rate at a given temp and ppm
            double rd = RD20 * Math.Pow(Q10RD, 0.1 * (temp - 20));
            // this respiration rate IS to be added to the other maximum photos
            result = result + rd;
            return result;
        }

        /// <summary>
        /// Returns the assimilation rate of the given crop in cO2 mg m2/s
        /// </summary>
        /// <param name="parDir">the direct PAR light in W/m2, (use lamps, VHG)</param>
        /// <param name="parDif">the diffuse (assimilation) PAR light in W/m2</param>
        /// <param name="elevat">sun elevation angle in degrees</param>
        /// <param name="ppm">carbondioxide concentration in the air (ppm)</param>
        /// <param name="temp">crop temperature in degrees Celsius</param>
        /// <param name="lai">leaf area index</param>
        /// <param name="Rstomata">internal (Stomatal) resistence for photosynthesis</param>
        /// <returns>the total assimilation of CO2 by the crop</returns>
        public static double Assimilation(double parDir, double parDif, double elevat,
            double ppm, double temp, double lai, double Rstomata)
        {
            double result = 0.0;
            double assPartL = 0.0; // assimilation rate coming from leaves
            double totPar = 0.0;
            double assShaded = 0.0;
            double parTemp;
            double assSunlit;
            // No assimilation at all when diffuse PAR is below 0.1, even with direct light
            // present.
            if (parDif < 0.1)
                return 0.0;
            // calculate effective photosynthesis
            double maxAssim = maxAssimRate(temp, ppm, Rstomata);
            double effectiveLight = lightEff(temp, ppm);

            // we need the model for light transmission
            //  refgr is 25 % (reflection of black horizon)
            //  lai is the leaf area index
            //  scv=0.15 scatter coeff PAR pg 54 G & H
            //  kdif=0.74 ;fig 19.3 p 206 Spitters
            double gamma = Math.Sqrt(1.0 - scv);
            //  gamma is used to calculate part reflection of scattered radiation
            double rcd = (1.0 - gamma) / (1.0 + gamma);
            //  r includes correction for multiple reflection
            double xind = Math.Exp(-kdif * lai);
            double refd = ((rcd - refgr) / (refgr - 1.0 / rcd)) * xind * xind;
            //  exponential part of reflectance diffuse
            double rdd = -rcd * rcd * xind * xind; // eq 6.28 pg 94 G&H
            double rmdd = (rcd + rdd / rcd) / (1.0 + rdd); // eq 6.27 pg 94 G&H
            // calculate sunangle and auxiliary variables
            if (elevat < 1.0)
                elevat = 1.0;
            // elevat is in degrees here, while Astro.Elevation returns radians.
            double siny = Math.Sin((elevat * 6.283184) / 360.0);
            double clmp = 0.2 + 0.6 * siny;                 // implement fig 6.13 pg 149 S&P
            double cd = 0.9 + 0.055 * Math.Sin(2.0 * elevat * 6.283184 / 360.0); // from fig 6.15 pg 151 S&P
            double rcb = rcd * 2.0 * clmp / (clmp + siny);  // SH book p 153
            double kb = clmp / siny;
            double kbdash = kb * gamma;
            double b = Math.Exp(-kbdash * lai);
            double rbb = -rcb * rcb * b * b;
            double rmbo = b * (1.0 - rcb * rcb) / (1.0 + rbb);
            double rbbb = refgr * parDir * rmbo / (1.0 - rmdd * refgr);

            // Gaussian integration over canopy depth: xi is the cumulative leaf area above each of
            // the three points.
            for (int i = 0; i <= 2; i++)
            {
                double xi = lai * x_gauss[i];
                double diffusePar = (1.0 - rcd) * kdif *
                    (parDif * (Math.Exp(-kdif * xi) + refd * Math.Exp(kdif * xi) / rcd) / (1.0 + refd) +
                    rbbb * (Math.Exp(kdif * (xi - lai)) + rdd * Math.Exp(kdif * (lai - xi)) / rcd) / (1.0 + rdd));
                assSunlit = 0.0;
                double parDown = (1.0 - rcb) * parDir * kbdash *
                    (Math.Exp(-kbdash * xi) + rbb * Math.Exp(kbdash * xi) / rcb) / (1.0 + rbb);
                double parSun = (1.0 - scv) * parDir * kb * Math.Exp(-kb * xi);
                double btdayp = (1.0 - scv) * parDir / siny;
                double eterm = Math.Exp(-kb * xi);
                totPar = diffusePar + (parDown - parSun);
                for (int j = 0; j <= 2; j++)
                {
                    // Sunlit leaves are sampled at three orientations, spread around clmp by
                    // ±cd·0.3873.
                    parTemp = totPar + btdayp * (clmp + cd * (x_gauss[j] - 0.5));
                    assSunlit = assSunlit + w_gauss[j] * maxAssim * (1.0 - Math.Exp(-parTemp * effectiveLight / maxAssim));
                }
                assShaded = maxAssim * (1.0 - Math.Exp(-effectiveLight * totPar / maxAssim));
                // eterm is the sunlit fraction at depth xi; the rest uses the shaded rate.
                assPartL = assPartL + (assSunlit * eterm + (1.0 - eterm) * assShaded) * w_gauss[i];
            }
            // eq to 20 pg 11 G&H red mol assim * lai * conversion factor gas
            result = assPartL * lai * 0.000001;
            return result;
        }

    }
}
