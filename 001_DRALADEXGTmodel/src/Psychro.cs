using System;

namespace GTLib
{
    internal static class Constants
    {
        public static double GasConstant = 8314.0;  // J/kmol/K
        public static double Pair = 101325.0;          // Pa
        public static double MolAir = 28.9645;         // g/mol
        public static double MolH2O = 18.01528;        // g/mol
    }

    public class Psychro
    {
        // Return Ps=Pwet over a flat surface with water (Pa). Giving Temp (C)
        public static double Psatu(double t)
        {
            // Inputs above 200 are taken as Kelvin already, so Celsius above 200 cannot be given.
            // The same rule recurs in the methods below.
            double TK;
            if (t > 200)
                TK = t;
            else
                TK = t + 273.15;
            double T2 = TK * TK;

            // At or below 273.15 K (0 C) the Hardy coefficients apply; above it the Hyland and
            // Wexler set does.
            if (TK <= 273.15)
            {
                // Source: Hardy

                const double C1 = -5674.359;
                const double C2 = 6.3925247;
                const double C3 = -0.009677843;
                const double C4 = 0.00000062215701;
                const double C5 = 0.0000000020747825;
                const double C6 = -0.0000000000009484024;
                const double C7 = 4.1635019;

                // Formula valid for temp<273.15 (0°C)
                return Math.Exp(C1 / TK + C2 + C3 * TK + C4 * T2 + C5 * T2 * TK + C6 * T2 * T2 + C7 * Math.Log(TK));
            }
            else
            {
                // Source: Hyland and Wexler, 1982

                const double C1 = -5800.2206;
                const double C2 = 1.3914993;
                const double C3 = -0.048640239;
                const double C4 = 0.000041764768;
                const double C5 = -0.000000014452093;
                const double C6 = 6.5459673;

                return Math.Exp(C1 / TK + C2 + C3 * TK + C4 * T2 + C5 * T2 * TK + C6 * Math.Log(TK));
            }
        }

        // Return Pv (vapourpressure) (Pa) given VolumeFraction vapour (m3/m3) and Temp (C)
        public static double XvT_to_VP(double xv, double t)
        {
            // GasConstant is per kmol and MolH2O works as kg/kmol, so xv acts as vapour density in
            // kg/m3. For example, 0.0173 at 20 C gives about 2340 Pa.
            double TK;
            if (t > 200)
                TK = t;
            else
                TK = t + 273.15;

            // Hagentoft, Principle of Building Constructions, page 31
            // N/m2 = J/K -> Fraction * gasconstant * tempK /mol gives Pa
            return xv * (Constants.GasConstant * TK) / Constants.MolH2O;
        }

        // Return volumefraction vapor [m3/m3 or kg/m3(vapour) / kg/m3(moist air)] in saturated air
        public static double XVsatu(double t)
        {
            double TK;
            if (t > 200)
                TK = t;
            else
                TK = t + 273.15;

            // TK is passed on, and Psatu reads it as Kelvin because it exceeds 200.
            double Psatu = Psychro.Psatu(TK);

            return Psatu * Constants.MolH2O / (Constants.GasConstant * TK);
        }

        // Return weight fraction vapour [g/g or (m3/kg/(m3/kg))] in saturated air
        public static double Xsatu(double t)
        {
            double TK;
            if (t > 200)
                TK = t;
            else
                TK = t + 273.15;

            double Psatu = Psychro.Psatu(TK);

            // Mass ratio from saturation pressure over the fixed total Pair, scaled by the molar
            // mass ratio.
            return Psatu * Constants.MolH2O / (Constants.Pair * Constants.MolAir);
        }

        // Return RV (Rel humidity)(%) from Volumefraction vapour (m3/m3) and Temp (C)
        public static double XvT_to_RV(double xv, double t)
        {
            // Both calls get t unchanged, so each applies its own Celsius/Kelvin test. The result
            // is in percent.
            return Psychro.XvT_to_VP(xv, t) / Psychro.Psatu(t) * 100;
        }

        // Return Rho air (kg/m3) given temp (C or K)
        public static double rhoAir(double t)
        {
            // Here 200 itself counts as Kelvin. 20 C gives 101325*28.9645/(8314*293.15), about
            // 1.204 kg/m3.
            if (t < 200)
                t = t + 273.15;

            // Hagentoft, Principle of Building Constructions, page 31
            // N/m2 = J/K -> Fraction * gasconstant * tempK /mol gives Pa
            return Constants.Pair * Constants.MolAir / (Constants.GasConstant * t);
        }

        // Calculate temperature (Celsius) given dry temperature (Celsius) and rel humidity (%)
        // Source: Hagentoft
        public static double Twetbulb(double t, double RV)
        {
            // Wet bulb is taken one third of the way from dry bulb to dewpoint, so t=20 with
            // dewpoint 11 gives 17.
            return t - (t - Dewpoint(t, RV)) / 3;
        }

        public static double Twetbulb2(double t, double RV)
        {
            return t - (t - Dewpoint(t, RV)) / 3;
        }

        // Calculate the Dewpoint (Celsius) from given temperature (C) and rel humidity (%)
        public static double Dewpoint(double t, double RV)
        {
            // Source: Hagentoft
            double Pvap = Psatu(t) * RV; //(Pa)

            // RV above 1.5 is taken as given in percent
            if (RV > 1.5)
                Pvap = Pvap / 100;

            // Inverts a Magnus-type form with 611 Pa at 0 C, so Pvap of 611 gives 0. RV of 0 takes
            // the log of zero and returns NaN.
            return 237.7 * Math.Log10(Pvap / 611) / (7.5 - Math.Log10(Pvap / 611));
        }
    }
}
