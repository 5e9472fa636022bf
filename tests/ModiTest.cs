/*
 * Week writes the example inputs, an optional Belschema.ini, seven days from SimulatieRun.Weer and
 * a one-compartment modelpar.ini. It then requires Start to return 0 before the totals are read.
 * Most tests run Week twice with one setting changed and compare the totals. The others write
 * their own inputs and check the output files by line and row counts.
 */
using System;
using System.IO;
using System.Linq;
using GTLib;
using Xunit;

namespace Simulatiemodel.Tests
{
    // Each mode of modelpar.ini, run as its own process on inputs written here
    public class ModiTest
    {
        private static SimulatieRun Week(double Tgem, string afdeling, string belschema = null)
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            if (belschema != null)
                run.Schrijf("Belschema.ini", belschema);
            run.Schrijf("Week.dat", SimulatieRun.Weer(7, Tgem, 0));
            run.Schrijf("modelpar.ini", "[Algemeen]\nNafdeling=1\nWeerdata=Week\ndagnrBeg=0\ndagnrEnd=7\n[Afdeling1]\n" + afdeling);
            Assert.Equal(0, run.Start());
            return run;
        }

        [Fact]
        public void BelichtingVolgtHetSchemaEnBelInt()
        {
            SimulatieRun run = Week(5, "BelichtingSchema=2\nBelInt=40\n",
                "[Schema2]\nIglobBelUit=150\nSavondsUit=20\nSavondsAan=22\nDagnrStartBel=300\nDagnrStopBel=60\n");
            // Lamp hours per day are those outside 20 to 22 h whose Iglob is at most 150, times
            // seven days; the test expects them on every day although DagnrStartBel 300 is above
            // DagnrStopBel 60.
            int uren = 7 * Enumerable.Range(0, 24).Count(uur => (uur < 20 || uur >= 22) && SimulatieRun.Iglob(uur) <= 150);
            var totals = run.Totals();
            Assert.Equal(uren, totals["NbelichtingsUur"]);
            // Each lamp hour at BelInt 40 adds 40 / 1000, compared to one decimal place.
            Assert.Equal(uren * 40 / 1000.0, totals["ElekLamp"], 1);

            // Without BelichtingSchema, the BelInt setting alone gives no lamp hours.
            totals = Week(5, "BelInt=40\n").Totals();
            Assert.Equal(0, totals["NbelichtingsUur"]);
            Assert.Equal(0, totals["ElekLamp"]);
        }

        [Fact]
        public void KoelerGeeftKoudebehoefteEnStandaardKasNiet()
        {
            // With Tgem 30, only the compartment with m2PerKoelunit=50 reports Koudebehoefte.
            Assert.True(Week(30, "m2PerKoelunit=50\n").Totals()["Koudebehoefte"] > 0);
            Assert.Equal(0, Week(30, "m2PerKoelunit=0\n").Totals()["Koudebehoefte"]);
        }

        [Fact]
        public void DeksproeiersLatenDeRunDoorlopen()
        {
            Assert.True(Week(30, "Deksproeiers=1\n").Totals()["Koudebehoefte"] > 0);
        }

        [Fact]
        public void OverschotVanDeHTbufferGaatMetWKoverschotAquifNaarDeAquifer()
        {
            // Lighting is allowed on days 0 to 366, with no evening off period.
            string belschema = "[Schema2]\nIglobBelUit=1000\nSavondsUit=0\nSavondsAan=0\nDagnrStartBel=0\nDagnrStopBel=366\n";
            var vernietigd = Week(30, "BelichtingSchema=2\nBelInt=100\n", belschema).Totals();
            // The same run with WKoverschotAquif=1: Pvernietig must drop to zero and naarAquif
            // must grow.
            var naarAquifer = Week(30, "BelichtingSchema=2\nBelInt=100\n[HeatingSystem]\nWKoverschotAquif=1\n", belschema).Totals();
            Assert.True(vernietigd["Pvernietig"] > 0);
            Assert.Equal(0, naarAquifer["Pvernietig"]);
            Assert.True(naarAquifer["naarAquif"] > vernietigd["naarAquif"]);
        }

        [Fact]
        public void TweeAfdelingenEnSynergieOverEenJaar()
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            run.Schrijf("Jaar.dat", SimulatieRun.Weer(365, 10, 8));
            run.Schrijf("modelpar.ini", "[Algemeen]\nNafdeling=2\nWeerdata=Jaar\nSynergie=1\ndagnrBeg=0\ndagnrEnd=365\n" +
                "[Afdeling1]\nrelFractie=0.5\n[Afdeling2]\nrelFractie=0.5\n");
            Assert.Equal(0, run.Start());

            // Each of the four Hist files has 40 rows, Eaquifer.dat has 182 lines, and the first
            // column of HistTemp starts positive and never rises.
            foreach (string hist in new[] { "HistTemp.dat", "HistPkoel.dat", "HistPverw.dat", "HistPthWP.dat" })
                Assert.Equal(40, run.Lees(hist).RowCount);
            Assert.Equal(182, File.ReadAllLines(run.Pad("Eaquifer.dat")).Length);
            Matrix histTemp = run.Lees("HistTemp.dat");
            Assert.True(histTemp[0, 0] > 0);
            for (int i = 1; i < histTemp.RowCount; i++)
                Assert.True(histTemp[i, 0] <= histTemp[i - 1, 0]);

            // two equal compartments, each half of the firm: together they produce what one does
            string[] prod = File.ReadAllLines(run.Pad("Prod.dat"));
            Assert.Equal(13, prod.Length);
            Assert.Equal(File.ReadAllLines(run.Pad("ProdGesl.dat")), prod);
            Assert.NotEqual("0.000", prod[6]);
        }

        [Fact]
        public void CO2InPaprikaDoseertZuivereCO2AlleenWaarZuiverDatHetToelaat()
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            string weer = "";
            for (int uur = 0; uur < 24; uur++)
                weer += String.Format("15; {0}; 70; 3\n", SimulatieRun.Iglob(uur));
            run.Schrijf("Weerdata.dat", weer);
            run.Schrijf("vulcurve.dat", "0; 50\n24; 50\n");
            run.Schrijf("WKprofiel.dat", "0; 0\n24; 0\n");
            run.Schrijf("Setpoints.dat", "0; 18; 24\n24; 18; 24\n");
            double[] zuiver = new double[25];
            // Zuiver is 40 for hours 11 to 14 and 0 elsewhere, written as "hour; value" for hours
            // 0 to 24.
            for (int uur = 11; uur <= 14; uur++)
                zuiver[uur] = 40;
            run.Schrijf("Zuiver.dat", String.Concat(zuiver.Select((z, uur) => uur + "; " + z + "\n")));
            run.Schrijf("modelpar.ini", "[Algemeen]\nNafdeling=1\nCO2InPaprika=1\nZonOp=7\nZonOn=18\n");
            Assert.Equal(0, run.Start());

            Assert.Equal(24, File.ReadAllLines(run.Pad("data1.out")).Length);
            Matrix simres = run.Lees("Simres.dat");
            Assert.Equal(24, simres.RowCount);
            Assert.Equal(11, simres.ColCount);
            for (int uur = 0; uur < 24; uur++)
                Assert.InRange(simres[uur, 10], 0, zuiver[uur] * 1.01);
            Assert.True(simres[12, 10] > 0);
        }

        [Fact]
        public void WeerbestandMetEenVeldDatGeenGetalIsStoptDeRun()
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            // Replacing "80 0" with "80 x" puts a non-number into Week.dat.
            run.Schrijf("Week.dat", SimulatieRun.Weer(7, 5, 0).Replace("80 0", "80 x"));
            run.Schrijf("modelpar.ini", "[Algemeen]\nNafdeling=1\nWeerdata=Week\ndagnrEnd=7\n");
            Assert.NotEqual(0, run.Start());
            Assert.Contains(String.Format("File {0} has an illegal format", run.Pad("Week.dat")), run.Uitvoer);
            // A failed run must not write klaar.dat.
            Assert.False(File.Exists(run.Pad("klaar.dat")));
        }
    }
}
