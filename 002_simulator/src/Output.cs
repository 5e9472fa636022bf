/*
 * Turns the hourly rows in Datalog.data into result files in glob.baseDir. In Synergie mode it
 * first writes histograms made by Matrix.JBDK, Eaquif sampled every 48 hours, and assimilation
 * summed over blocks of 672 hours. It then sums every row into totals, splits net electricity into
 * purchase and sale by Model.piek, and writes Totals.dat. Finally it saves the raw matrix: a fixed
 * column selection in CO2inPaprika mode, or the whole matrix when SaveAll is set.
 */
using System;
using System.IO;

namespace Simulatiemodel
{
    class Output
    {        
        public void Write()
        {
            StreamWriter outputFile;
            if (Model.Synergie)
            {
                GTLib.Matrix histTemp = Datalog.data.JBDK(15.0, 0.5, 40, Datalog.tair());
                GTLib.Matrix histPkoel = Datalog.data.JBDK(0.0, 12.5, 40, Datalog.pkoel());
                GTLib.Matrix histPverw = Datalog.data.JBDK(0.0, 4.0, 40, Datalog.pverw());
                GTLib.Matrix histPthWP = Datalog.data.JBDK(0.0, 2.0, 40, Datalog.PthermWP());
                histTemp.SaveCultureDependent(Path.Combine(glob.baseDir, "HistTemp.dat"));
                histPkoel.SaveCultureDependent(Path.Combine(glob.baseDir, "HistPkoel.dat"));
                histPthWP.SaveCultureDependent(Path.Combine(glob.baseDir, "HistPthWP.dat"));
                histPverw.SaveCultureDependent(Path.Combine(glob.baseDir, "HistPverw.dat"));
                outputFile = new StreamWriter(Path.Combine(glob.baseDir, "Eaquifer.dat"));
                // Covers 182 blocks of 48 hours; each line is Eaquif at the first hour of the next
                // block, so the last line reads row 8736.
                for (int i = 0; i < 182; i++)
                {
                    double hulpWKK = 0;
                    double hulpWP = 0;
                    double hulpPKT = 0;
                    for (int uur = i * 48; uur < (i + 1) * 48; uur++)
                    {
                        hulpWKK += Datalog.getElekWKK(uur) * Model.bedrijf.etaTherm / Model.bedrijf.etaElek;
                        hulpWP += Datalog.getPthermWP(uur);
                        hulpPKT += Datalog.getPketel(uur);
                    }
                    outputFile.WriteLine("{0:0000.} ", Datalog.getEaquif((i + 1) * 48));
                }
                outputFile.Close();
                outputFile = new StreamWriter(Path.Combine(glob.baseDir, "Prod.dat"));
                // 13 × 672 = 8736 hours, so the last 24 rows are left out; per-second assimilation
                // rates summed per hour and multiplied by 3600 give each block's amount.
                for (int i = 0; i < 13; i++)
                {
                    double prod4Week = 0;
                    for (int uur = i * 672; uur < (i + 1) * 672; uur++)
                        prod4Week += Datalog.getAssim(uur);
                    outputFile.WriteLine("{0:0.000}", prod4Week * 3600);
                }
                outputFile.Close();
                outputFile = new StreamWriter(Path.Combine(glob.baseDir, "ProdGesl.dat"));
                for (int i = 0; i < 13; i++)
                {
                    double prod4Week = 0;
                    for (int uur = i * 672; uur < (i + 1) * 672; uur++)
                        prod4Week += Datalog.getAssimGesl(uur);
                    outputFile.WriteLine("{0:0.000}", prod4Week * 3600);
                }
                outputFile.Close();
            }

            double pverw = 0.0;
            double pkoel = 0.0;
            double EaquifMin = 500.0;
            double EaquifMax = -500.0;
            double co2dose = 0.0;
            double elekWP = 0.0;
            double elekPV = 0.0;
            double elekL = 0.0;
            double Wketel = 0.0;
            double WKKnaarKas = 0.0;
            double elekWKK = 0.0;
            double Pvernietig = 0.0;
            double PthermWP = 0.0;
            // Index 0 collects hours where Model.piek is 0, and index 1 hours where it is 1.
            double[] elekInkPiek = new double[2];
            double[] elekVerkPiek = new double[2];

            double ElekInk;
            int uuraantal = 0;
            // Reads Model.piek[i] for every row, so piek needs at least RowCount entries.
            for (int i = 0; i < Datalog.data.RowCount; i++, uuraantal++)
            {
                pkoel += Datalog.getPkoel(i);
                pverw += Datalog.getPverw(i);
                Wketel += Datalog.getPketel(i);
                WKKnaarKas += Datalog.getWKKnaarKas(i);
                if (Datalog.getEaquif(i) < EaquifMin) EaquifMin = Datalog.getEaquif(i);
                if (Datalog.getEaquif(i) > EaquifMax) EaquifMax = Datalog.getEaquif(i);
                co2dose += Datalog.getCO2gift(i);
                elekWP += Datalog.getElekWP(i);
                elekWKK += Datalog.getElekWKK(i);
                elekPV += Datalog.getElekPompenVent(i);
                elekL += Datalog.getElekLamp(i);
                Pvernietig += Datalog.getPvernietig(i);
                PthermWP += Datalog.getPthermWP(i);

                // Net purchase for the hour: a positive value adds to buying, a negative one to
                // selling, and zero to neither.
                ElekInk = Datalog.getElekLamp(i) + Datalog.getElekPompenVent(i) + Datalog.getElekWP(i) - Datalog.getElekWKK(i);
                if (ElekInk > 0) elekInkPiek[Model.piek[i]] += ElekInk;
                if (ElekInk < 0) elekVerkPiek[Model.piek[i]] += -ElekInk;
            }

            //output file schrijven: totaalverbruik is sommatie tot hier
            outputFile = new StreamWriter(Path.Combine(glob.baseDir, "Totals.dat"));
            // Sums of hourly W/m2 values times 3600 give J/m2, and dividing by 1e6 gives MJ/m2;
            // the electricity sums are only divided by 1000.
            outputFile.WriteLine("Warmtevraag; {0:0000.0}", pverw * 3600.0 / 1000000.0);
            outputFile.WriteLine("Koudebehoefte; {0:0000.0}", pkoel * 3600.0 / 1000000.0);
            outputFile.WriteLine("ElekWP; {0:000.0}", elekWP / 1000);
            outputFile.WriteLine("ElekVent; {0:000.0}", elekPV / 1000);
            // The guard keeps tempAquifIn / volAquifIn from dividing by zero; n.v.t. is written
            // instead.
            if (Model.volAquifIn > 0.0)
            {
                outputFile.WriteLine("WaterNaarWbron; {0:000.0}", Model.volAquifIn);
                outputFile.WriteLine("TWaterNaarWbron; {0:00.00}", Model.tempAquifIn / Model.volAquifIn);
            }
            else
            {
                outputFile.WriteLine("WaterNaarWbron; n.v.t.");
                outputFile.WriteLine("TWaterNaarWbron; n.v.t.");
            }
            outputFile.WriteLine("ElekWKK; {0:000.0}", elekWKK / 1000);
            outputFile.WriteLine("ElekInkPiek; {0:000.0}", elekInkPiek[1] / 1000);
            outputFile.WriteLine("ElekVerkPiek; {0:000.0}", elekVerkPiek[1] / 1000);
            outputFile.WriteLine("ElekInkDal; {0:000.0}", elekInkPiek[0] / 1000);
            outputFile.WriteLine("ElekVerkDal; {0:000.0}", elekVerkPiek[0] / 1000);
            outputFile.WriteLine("ElekLamp; {0:000.0}", elekL / 1000);
            outputFile.WriteLine("Wketel; {0:0000.0}", Wketel * 3600.0 / 1000000.0);
            outputFile.WriteLine("WKKnaarKas; {0:0000.0}", WKKnaarKas * 3600.0 / 1000000.0);
            outputFile.WriteLine("uitAquif; {0:0000.0}", Model.uitAquif);
            outputFile.WriteLine("naarAquif; {0:0000.0}", Model.naarAquif);
            outputFile.WriteLine("Pvernietig; {0:0000.0}", Pvernietig * 3600.0 / 1000000.0);
            outputFile.WriteLine("WPtherm; {0:0000.0}", Model.PthermWP * 3600.0 / 1000000.0);
            outputFile.WriteLine("ESchermUren; {0:0000.}", Model.Eschermdicht);
            outputFile.WriteLine("SchSchermUren; {0:0000.}", Model.Sschermdicht);
            outputFile.WriteLine("gemPPMoverdag; {0:0000.}", Model.ppm / Model.nUur);
            outputFile.WriteLine("CO2dosering; {0:000.0}", co2dose * 3600.0);
            outputFile.WriteLine("EtmtempWinter; {0:00.0}", Model.Twinter / Model.nWinter);
            outputFile.WriteLine("EtmtempZomer; {0:00.0}", Model.Tzomer / Model.nZomer);
            outputFile.WriteLine("NbelichtingsUur; {0:0000.}", Model.nBelUur);
            outputFile.WriteLine("etaElekWKK; {0:0.00}", Model.bedrijf.etaElek);
            outputFile.Close();


            //Write simulation result file

            if (Model.CO2inPaprika)
            {
                // Column indexes in output order; the CO2inPaprika labels in kanalen follow this
                // same order.
                int[] selection = new int[] { 0,6,7,14,15,16,18,19,20,4,27 };
                Datalog.data.SaveCultureDependent(Path.Combine(glob.baseDir, "Simres.dat"), selection);
                if (Model.SaveAll) Datalog.kanalen();
            }
            else
            {
                // Outside CO2inPaprika, the matrix and its header file are saved only when SaveAll
                // is set.
                if (Model.SaveAll)
                {
                    Datalog.data.SaveCultureDependent(Path.Combine(glob.baseDir, "Simres.dat"));
                    Datalog.kanalen();
                }
            }

        }
 
    }
}
