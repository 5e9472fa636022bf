/*
 * Loads hourly weather into a static table that the static getters read by hour index, so the
 * constructor must run before any getter. Columns are 0 temperature, 1 relative humidity, 2
 * absolute humidity, 3 global radiation, 5 diffuse radiation and 6 wind speed. In CO2 mode the
 * input columns are remapped, diffuse radiation is capped at 200 with the rest in column 4, and
 * nSkip is ignored. In both modes wind speed is raised to at least 0.5.
 */
using System;
using GTLib;

namespace Simulatiemodel
{
    public class Weer 
    {
        static private Matrix data;

        public Weer(String weatherfile, int nSkip)
        {
            data = new Matrix("Weer");

            if (Model.CO2inPaprika)
            {
                Matrix aData = new Matrix("userdata");
                aData.LoadCultureDependent(weatherfile);
                // Bestand van CO2 in paprika-proef omrekenen naar uur-gemiddelde weerbestand
                data.Resize(aData.RowCount, 7);
                for (int i=0; i<data.RowCount; i++)
                {
                    data[i,0] = aData[i,0];
                    data[i,1] = aData[i,2];
                    data[i,2] = Psychro.XVsatu(aData[i,0])*aData[i,2]/100;
                    data[i,3] = aData[i,1];
                    data[i,5] = Math.Min(200, aData[i,1]);
                    data[i,4] = aData[i,1] - data[i,5];
                    data[i,6] = Math.Max(0.5, aData[i,3]);
                }
            }
            else
            {
                data.Load(weatherfile);
                // Removes the rows before the first simulated hour, so row 0 is that hour.
                data.deleteRows(0, nSkip);
                for (int i=0; i<data.RowCount; i++)
                {
                    // Derived from the saturation value at the outdoor temperature, scaled by
                    // relative humidity in percent.
                    data[i,2] = Psychro.XVsatu(data[i,0]) * data[i,1] / 100;    // absolute humidity
                    if (data[i,6] < 0.5)
                        data[i,6] = 0.5;
                }
            }
        }

        public static double Tout(int i) { return data[i, 0]; }
        public static double RVout(int i) { return data[i, 1]; }
        public static double XVout(int i) { return data[i, 2]; }
        public static double Iglob(int i) { return data[i, 3]; }
        public static double Idiff(int i) { return data[i, 5]; }
        public static double Windsp(int i) { return data[i, 6]; }
    }
}
