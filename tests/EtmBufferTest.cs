using System;
using System.IO;
using Xunit;

namespace Simulatiemodel.Tests
{
    public class EtmBufferTest
    {
        [Fact]
        public void BedrijfHoudtEenLaagwEtmaalbufferDieWarmteOpneemtEnAfgeeft()
        {
            glob.baseDir = Path.Combine(Path.GetTempPath(), "etmbuffer" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(glob.baseDir);
            File.WriteAllText(Path.Combine(glob.baseDir, "LAI1.dat"), "0 3\n365 3\n");
            File.WriteAllText(Path.Combine(glob.baseDir, "modelpar.ini"), "[Algemeen]\nNafdeling=1\n" +
                "[HeatingSystem]\nBedrOppervlak=2\nKoudebuffer=1000\nCapAquif=200\nTverdamper=8\nTempVerlWW=1\n[Afdeling1]\nm2PerKoelunit=0\n");
            new Model("modelpar.ini");
            LaagwEtmaalbuffer buffer = Model.bedrijf.EtmBuffer;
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
    }
}
