/*
 * Each test starts the simulation as a separate process in its own temporary folder through
 * SimulatieRun, with the shipped sample inputs copied in. The tests then check the exit code and
 * read the output files. The first test checks the Totals.dat keys and the Simres.dat shape
 * against the hours from modelpar.ini. The second test checks that a first argument names the ini
 * file. The third checks that the summer average is counted by hour of the year when a run starts
 * late.
 */
using System;
using System.IO;
using System.Linq;
using GTLib;
using Xunit;

namespace Simulatiemodel.Tests
{
    public class StartTest
    {
        [Fact]
        public void VoorbeeldinvoerGeeftTotalenEnEenRijPerUur()
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            Assert.Equal(0, run.Start());

            Assert.True(File.Exists(run.Pad("klaar.dat")));
            var totals = run.Totals();
            foreach (string key in new[] { "Warmtevraag", "Koudebehoefte", "ElekWP", "ElekVent", "WaterNaarWbron",
                "TWaterNaarWbron", "ElekWKK", "ElekInkPiek", "ElekVerkPiek", "ElekInkDal", "ElekVerkDal", "ElekLamp",
                "Wketel", "WKKnaarKas", "uitAquif", "naarAquif", "Pvernietig", "WPtherm", "ESchermUren", "SchSchermUren",
                "gemPPMoverdag", "CO2dosering", "EtmtempWinter", "EtmtempZomer", "NbelichtingsUur", "etaElekWKK" })
                Assert.True(totals.ContainsKey(key), key);
            Assert.True(totals["Warmtevraag"] > 0);

            IniReader ini = new IniReader(run.Pad("modelpar.ini"));
            // Simres.dat is expected to hold one row per simulated hour, so a run from day 0 to
            // day 7 gives 168 rows.
            int uren = (ini.ReadInteger("Algemeen", "dagnrEnd") - ini.ReadInteger("Algemeen", "dagnrBeg")) * 24;
            Matrix simres = run.Lees("Simres.dat");
            Assert.Equal(uren, simres.RowCount);
            Assert.Equal(29, simres.ColCount);
            Assert.Equal(27, File.ReadAllLines(run.Pad("kanalen.out")).Count(r => r.StartsWith("%(")));
        }

        [Fact]
        public void EersteArgumentNoemtHetIniBestand()
        {
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            // This ini has no dagnrBeg, so the expected 48 rows rely on the run starting at day 0.
            run.Schrijf("twee.ini", "[Algemeen]\nNafdeling=1\nWeerdata=Winterweek\ndagnrEnd=2\nsaveAll=1\n");
            Assert.Equal(0, run.Start("twee.ini"));
            Assert.Equal(2 * 24, run.Lees("Simres.dat").RowCount);
        }

        [Fact]
        public void RunVanafDagnrBegTeltDeZomerNaarHetUurVanHetJaar()
        {
            int dagBeg = 100;
            SimulatieRun run = new SimulatieRun();
            run.Voorbeeldinvoer();
            run.Schrijf("Jaar.dat", SimulatieRun.Weer(365, 10, 8));
            // This overwrites the sample modelpar.ini, and Start without arguments reads it.
            run.Schrijf("modelpar.ini", String.Format("[Algemeen]\nNafdeling=1\nWeerdata=Jaar\ndagnrBeg={0}\ndagnrEnd=365\nsaveAll=1\n", dagBeg));
            Assert.Equal(0, run.Start());

            Matrix simres = run.Lees("Simres.dat");
            Assert.Equal((365 - dagBeg) * 24, simres.RowCount);
            double som = 0;
            int n = 0;
            for (int h = 0; h < simres.RowCount; h++)
            {
                // Row h lies h hours after the start, so with dagBeg 100 the first row is hour
                // 2400 of the year.
                int uurVanJaar = h + dagBeg * 24;
                // With dagBeg 100, rows 0 through 4175 fall inside this window.
                if (uurVanJaar > 2184 && uurVanJaar < 6576)
                {
                    som += simres[h, 0];
                    n++;
                }
            }
            Assert.InRange(run.Totals()["EtmtempZomer"], som / n - 0.051, som / n + 0.051);
        }
    }
}
