using System;
using System.IO;
using Xunit;

namespace Simulatiemodel.Tests
{
    /// <summary>
    /// Builds a Bedrijf from a minimal modelpar.ini, with every key left out of the file taking its
    /// default.
    /// </summary>
    public class BedrijfTest
    {
        // A model with one compartment without cooler and the given [HeatingSystem] keys
        private static Bedrijf NieuwBedrijf(string heatingSystem)
        {
            // glob.baseDir is static and Model reads its input files from it. A fresh directory
            // per call keeps tests from seeing each other's files.
            glob.baseDir = Path.Combine(Path.GetTempPath(), "bedrijf" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(glob.baseDir);
            // LAI constant at 3 from day 0 to day 365.
            File.WriteAllText(Path.Combine(glob.baseDir, "LAI1.dat"), "0 3\n365 3\n");
            File.WriteAllText(Path.Combine(glob.baseDir, "modelpar.ini"), "[Algemeen]\nNafdeling=1\n" +
                "[HeatingSystem]\n" + heatingSystem + "[Afdeling1]\nm2PerKoelunit=0\n");
            new Model("modelpar.ini");
            return Model.bedrijf;
        }

        [Fact]
        public void BedrijfHoudtEenLaagwEtmaalbufferDieWarmteOpneemtEnAfgeeft()
        {
            LaagwEtmaalbuffer buffer = NieuwBedrijf("BedrOppervlak=2\nKoudebuffer=1000\nCapAquif=200\nTverdamper=8\nTempVerlWW=1\n").EtmBuffer;
            // Koudebuffer 1000 spread over BedrOppervlak 2, / 10000, gives a volume of 0.05.
            double volume = 1000.0 / 2 / 10000;
            Assert.True(buffer.aanwezig());

            // 100 W/m2 of water at 20 oC for an hour: from the cold side (8 oC) to the warm side (18 oC)
            double dW = 100 * 3600 / (20.0 - 8) / 4180000;
            Assert.Equal(8, buffer.WarmteIn(20, 100));
            Assert.Equal(volume / 2 + dW, buffer.Vw, 12);
            Assert.Equal(volume / 2 - dW, buffer.Vk, 12);
            double Tw = (18 * volume / 2 + 20 * dW) / (volume / 2 + dW);
            Assert.Equal(Tw, buffer.Tw, 9);

            double capAquif = 200.0 / 2 / 10000 * (Tw - 10 - 2) * 4180000 / 3600;
            Assert.Equal(Math.Min(volume / 5, buffer.Vw) * (Tw - 10) * 4180000 / 3600 + capAquif, buffer.MaxWarmteUit(10), 6);

            // empty the warm side to below a twentieth of the volume: nothing more to give
            double uit = buffer.Vw - volume / 25;
            buffer.WarmteUit(10, uit * (Tw - 10) * 4180000 / 3600);
            Assert.Equal(volume / 25, buffer.Vw, 12);
            Assert.Equal(0, buffer.MaxWarmteUit(10));
        }

        [Fact]
        public void WarmtepompVerbruiktStroomOokNaEenUurZonderWarmtevraag()
        {
            Bedrijf bedrijf = NieuwBedrijf("PthWP=400\nPelekWK=0\nBufferInh=0\n");
            bedrijf.afd[0].Pverw = 0;
            // An hour without heat demand first, so the second hour starts from a heat pump that
            // was idle.
            bedrijf.simulate(0, 0);
            bedrijf.afd[0].Pverw = 15;
            bedrijf.afd[0].TverwAanv = 40;
            bedrijf.simulate(1, 1);

            // the heat pump gives 15 W/m2 of heat for less electricity than that
            Assert.Equal(15, bedrijf.PthWP, 9);
            Assert.InRange(bedrijf.Elekverbruik, 0.1, 15);
        }
    }
}
