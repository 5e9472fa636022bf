/*
 * Reads run settings from an ini file, then steps an hourly simulation over a range of days,
 * logging each hour to Datalog and summing statistics in static fields. The constructor must run
 * first, because it sets the static dagBeg, the mode flags and the shared Bedrijf instance that
 * run uses. Each hour, run calls the Bedrijf setpoints, then for each department daily (at hour
 * 0), setpoints and simulate, and then Bedrijf.simulate. After the loop it writes Output and
 * creates an empty klaar.dat file.
 */
using System;
using System.IO;
using GTLib;

namespace Simulatiemodel
{
    public class Model
    {
        public static int[] piek = new int[8760];
        public static bool CO2inPaprika = false;  // true: For CO2 doseringsexperiment in paprika
        public static bool werkdag = false;
        public static double uitAquif = 0;         // Gebruikt voor aanvullen laaghoogwaardige buffer = Eaquif
        public static double naarAquif = 0;        // Overgebleven na aanvullen laaghoogwaardige buffer
        public static double PthermWP = 0;         // Totale warmtevraag van de WP (interne statistiek, niet Stookvraag!)
        /// <summary>
        /// Divided by volAquifIn this gives a volume-weighted mean, e.g. 2 m3 at 10 and 1 m3 at 16
        /// sum to 36, and 36 / 3 = 12.
        /// </summary>
        public static double tempAquifIn = 0;      // Som van temperatuur maal volume dat in aquifer gepompt is
        public static double volAquifIn = 0;       // Totaal volume dat in aquifer gepompt is
        public static int Eschermdicht = 0;      // Aantal uren energiescherm dicht
        public static int Sschermdicht = 0;      // Aantal uren schaduwscherm dicht

        /// <summary>
        /// These sums cover only department 0, and run adds to them without resetting, so a second
        /// run continues the same totals.
        /// </summary>
        public static int nUur = 0;                // Aantal uren in statistiek straling
        public static int nZomer = 0;              // Aantal uren in statistiek zomer
        public static int nWinter = 0;             // Aantal uren in statistiek winter
        public static double ppm = 0;              // Totaal aantal ppm in statistiek straling
        public static double Tzomer = 0;           // Totaal aantal graden in statistiek zomer
        public static double Twinter = 0;          // Totaal aantal graden in statistiek winter

        public static int nBelUur = 0;             // Aantal uren met belichting
        public static int dag;                     // Daynumber
        public static bool Synergie = false;
        public static bool SaveAll;

        public static int dagBeg;                  // First day for simulation.
        private int dagEnd;                        // Last day for simulation.
        /// <summary>
        /// Overwritten every day at hour 0, by bedrijf.daily in the normal mode or by the ini
        /// values in CO2 mode.
        /// </summary>
        private double ZonOp = 6;                  // Time of sunrise.
        private double ZonOn = 18;                 // Time of sunset.
        private Matrix Climate; 
        private string Weatherfile = "SEL2000.dat";
        public static Bedrijf bedrijf;     

        //***********************************************************************
        // CREATE
        //***********************************************************************
        // Initialize the model with the constructor.
        public Model(string infile)
        { 
            bool logging = false;

            IniReader ini = new IniReader(Path.Combine(glob.baseDir, infile), logging);
            // Any value above zero switches the static flag on, and nothing shown switches it off
            // again.
            int iSynergie = ini.ReadInteger("Algemeen", "Synergie", 0);
            if (iSynergie > 0) Synergie = true;
            int iCO2inPap = ini.ReadInteger("Algemeen", "CO2InPaprika", 0);
            // CO2 mode fixes the run at one day (24 hours), reads ZonOp and ZonOn from the ini
            // with default 0, and never reads saveAll, so SaveAll keeps its default.
            if (iCO2inPap > 0)
            {
                CO2inPaprika = true;
                dagBeg = 0;                
                dagEnd = 1;
                Weatherfile = "Weerdata.dat";
                ZonOp = ini.ReadDouble("Algemeen", "ZonOp", 0);
                ZonOn = ini.ReadDouble("Algemeen", "ZonOn", 0);
            }
            else
            {
                SaveAll = ini.ReadBoolean("Algemeen", "saveAll", false);
                // The extension is appended here, so the default becomes SEL2000.dat.
                Weatherfile = ini.ReadString("Algemeen", "Weerdata", "SEL2000") + ".dat";
                dagBeg    = ini.ReadInteger("Algemeen", "dagnrBeg", 0);
                // With the defaults 0 and 365 the run covers 8760 hours.
                dagEnd    = ini.ReadInteger("Algemeen", "dagnrEnd", 365);
            }

            // Bedrijf is built from the same ini reader, after the mode flags are set.
            bedrijf = new Bedrijf(ini);
            Climate = new Matrix(8760, 20);
        }

        //***********************************************************************
        // RUN
        //***********************************************************************
        // Run the simulation of the model.
        public void run()
        {
            // Fills the static weather table that Weer.Iglob reads below, skipping dagBeg*24 rows
            // so that weather row h matches simulated hour h.
            new Weer(glob.baseDir + Weatherfile, dagBeg * 24);
            // One row per simulated hour, e.g. dagBeg 100 and dagEnd 200 give 2400 rows.
            Datalog.data.Resize((dagEnd - dagBeg)*24, Datalog.data.ColCount);

            // Starts one day early because the first pass, with uur 0, increments it.
            dag = dagBeg - 1;
            for (int h = 0; h < Datalog.data.RowCount; h++)
            {
                int uur;
                // The remainder is the hour of the day, e.g. h 50 gives uur 2.
                Math.DivRem(h, 24, out uur);
                if (uur == 0)
                { 
                    dag++;
                    // In CO2 mode the sun times are rounded from the ini values, the desired HT
                    // buffer fill is 0 and the dosing period is off; otherwise bedrijf.daily
                    // supplies ZonOp and ZonOn, which the departments' daily calls then receive.
                    if (CO2inPaprika)
                    {
                        bedrijf.gewensteVullingHTbuffer = 0;
                        bedrijf.doseerPeriode = false;

                        bedrijf.zonOp = Convert.ToInt32(Math.Round(ZonOp));
                        bedrijf.zonOn = Convert.ToInt32(Math.Round(ZonOn));
                    }
                    else
                        bedrijf.daily(out ZonOp, out ZonOn);
                }

                bedrijf.CalcSetpointsAndTimeDependentVariables(h, dag, uur);

                for (int gesl = 0; gesl < bedrijf.afd.Count; gesl++)
                {
                    if (uur == 0)
                        bedrijf.afd[gesl].daily(dag, ZonOp, ZonOn);

                    bedrijf.afd[gesl].CalcSetpointsAndTimeDependentVariables(h, dag, uur);
                    bedrijf.afd[gesl].simulate(h, uur, dag);
                }

                bedrijf.simulate(h, uur);

                // The climate columns log department 0 only.
                Datalog.setTair(h, bedrijf.afd[0].Tkas);
                Datalog.setRVair(h, bedrijf.afd[0].RV);
                Datalog.setFvent(h, bedrijf.afd[0].vent);
                Datalog.setPkoel(h, bedrijf.afd[0].PLatentKoeler + bedrijf.afd[0].PVbKoeler);
                Datalog.setPverw(h, bedrijf.Wvraag);

                // Sign decides the counter: a negative flow adds its size to uitAquif, a positive
                // one adds to naarAquif and the temperature and volume sums, and zero adds to
                // neither.
                if (bedrijf.MJAquifIn < 0)
                    uitAquif -= bedrijf.MJAquifIn;
                if (bedrijf.MJAquifIn > 0)
                {
                    naarAquif += bedrijf.MJAquifIn;
                    tempAquifIn += (bedrijf.TLaagwBuffer - bedrijf.TempVerlWW) * bedrijf.m3AquifIn;
                    volAquifIn += bedrijf.m3AquifIn;
                }

                // Eaquif is a running total: row h+1 is row h plus this hour's flow, e.g. starting
                // at 0 with flows +5 then -2 gives rows 0, 5, 3. The last hour is skipped so the
                // row index stays in range.
                if (h < Datalog.data.RowCount -1)
                    Datalog.setEaquif(h + 1, Datalog.getEaquif(h) + bedrijf.MJAquifIn);
                Datalog.setElekWP(h, bedrijf.PthWP / bedrijf.COP);
                // Logged as a percentage, e.g. a fill of 300 with a maximum of 1200 gives 25.
                Datalog.setHTbuffer(h, bedrijf.bufferVulling / bedrijf.maxBuffer * 100);
                Datalog.setPketel(h, bedrijf.Pketel);
                // Thermal output divided by the thermal efficiency, times the electrical
                // efficiency, e.g. 500 / 0.5 * 0.4 = 400.
                Datalog.setElekWKK(h, bedrijf.PthermWK / bedrijf.etaTherm * bedrijf.etaElek);
                // Department values are weighted by relFractie.
                Datalog.setElekPompenVent(h, bedrijf.afd[0].PpompenEnVent * bedrijf.afd[0].relFractie);
                Datalog.setElekLamp(h, bedrijf.afd[0].Plamp * bedrijf.afd[0].relFractie);
                Datalog.setAssim(h, bedrijf.afd[0].Assim);
                Datalog.setCO2gift (h, bedrijf.afd[0].CO2gift);

                // With two or more departments, the raw department-0 assimilation goes to
                // AssimGesl, and the Assim, CO2 gift, pump and lamp columns become
                // relFractie-weighted sums of departments 0 and 1 only.
                if (bedrijf.afd.Count > 1)
                {
                    Datalog.setAssimGesl(h, bedrijf.afd[0].Assim);
                    Datalog.setElekPompenVent(h, Datalog.getElekPompenVent(h) + 
                        bedrijf.afd[1].PpompenEnVent * bedrijf.afd[1].relFractie);
                    Datalog.setElekLamp(h, Datalog.getElekLamp(h) + bedrijf.afd[1].Plamp * bedrijf.afd[1].relFractie);
                    Datalog.setAssim(h, bedrijf.afd[0].Assim * bedrijf.afd[0].relFractie + bedrijf.afd[1].Assim * bedrijf.afd[1].relFractie);
                    Datalog.setCO2gift (h, bedrijf.afd[0].CO2gift * bedrijf.afd[0].relFractie + 
                        bedrijf.afd[1].CO2gift * bedrijf.afd[1].relFractie);
                }

                Datalog.setFogging(h, bedrijf.afd[0].foggingDose);
                Datalog.setPPM (h, bedrijf.afd[0].ppm);
                Datalog.setPlatent(h, bedrijf.afd[0].PgewasLat);
                Datalog.setIglob(h, Weer.Iglob(h));
                Datalog.setStook(h, bedrijf.afd[0].sp);
                Datalog.setVent (h, bedrijf.afd[0].spVent);
                Datalog.setPvernietig (h, bedrijf.Pvernietig);
                Datalog.setPthermWP(h, bedrijf.PthWP);

                // Adds the heat pump output minus laagwOverschot each hour.
                PthermWP += bedrijf.PthWP - bedrijf.laagwOverschot;
                Datalog.setPvernietig(h, bedrijf.Pvernietig);

                // CO2 mode overwrites columns already set above: ElekWP holds the scaled
                // non-negative difference Assim2 minus Assim, Assim and CO2gift are rescaled, and
                // CO2gift excludes the Zuiver part, which goes to its own column.
                if (CO2inPaprika)
                {
                    Datalog.setElekWP(h, Math.Max(0, (bedrijf.afd[0].Assim2 - bedrijf.afd[0].Assim) * 3600 * 1000
                                                                   / 0.001));
                    Datalog.setAssim(h, bedrijf.afd[0].Assim * 3600 * 1000);
                    Datalog.setCO2gift(h, (bedrijf.afd[0].CO2gift - bedrijf.afd[0].Zuiver) * 3600 * 10000);
                    Datalog.setCO2Zuiver(h, bedrijf.afd[0].Zuiver * 3600 * 10000);

                    if (Weer.Iglob(h) > 200)
                    {
                        ppm += bedrijf.afd[0].ppm;
                        nUur++;
                    }
                }
                else
                {
                    // The absolute hour h + dagBeg*24 must lie strictly between 2184 and 6576 to
                    // count as summer, e.g. dagBeg 100 and h 0 give 2400. ppm is summed only for
                    // summer hours with Iglob above 200.
                    if (h + dagBeg * 24 > 2184 && h + dagBeg * 24 < 6576)
                    {
                        if (Weer.Iglob(h) > 200)
                        {
                            ppm += bedrijf.afd[0].ppm;
                            nUur++;
                        }

                        Tzomer += bedrijf.afd[0].Tkas;
                        nZomer++;
                    }
                    else
                    {
                        Twinter += bedrijf.afd[0].Tkas;
                        nWinter++;
                    }
                }

                // The hour counters read department 0 only.
                if (bedrijf.afd[0].Sschermdicht)
                    Sschermdicht++;
                if (bedrijf.afd[0].Eschermdicht)
                    Eschermdicht++;
                if (bedrijf.afd[0].Plamp > 0)
                    nBelUur++;
            }

            // Runs once, after every hour has been logged.
            Output output = new Output();
            output.Write();

            // Created empty in the application base directory; Program creates the same file again
            // after run returns.
            string fileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "klaar.dat");
            StreamWriter sw = new StreamWriter(fileName);        // Bestand om aan EROS te melden dat het klaar is
            sw.Close();
        }
    }
}
