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
            int uren = (ini.ReadInteger("Algemeen", "dagnrEnd") - ini.ReadInteger("Algemeen", "dagnrBeg")) * 24;
            Matrix simres = run.Lees("Simres.dat");
            Assert.Equal(uren, simres.RowCount);
            Assert.Equal(29, simres.ColCount);
            Assert.Equal(27, File.ReadAllLines(run.Pad("kanalen.out")).Count(r => r.StartsWith("%(")));
        }
    }
}
