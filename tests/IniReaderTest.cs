/*
 * Writes a small ini file to a unique temp path for each test. It checks IniReader lookups with
 * names in other cases, defaults for missing keys and sections, point decimals, boolean forms and
 * the error for a missing file.
 */
using System;
using System.IO;
using GTLib;
using Xunit;

namespace Simulatiemodel.Tests
{
    public class IniReaderTest
    {
        private static IniReader Ini()
        {
            string pad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".ini");
            // Holds a ; line that looks like a key, and spaces around one '=', to check that both
            // are handled.
            File.WriteAllText(pad, "[Algemeen]\n; dagnrEnd=9\ndagnrBeg = 3\nWaarde=2.5\nAan=1\nUit=0\nWaar=true\nNaam=SEL2000\n[Afdeling1]\nSpDag=21\n");
            // Logging is on, so each miss below also prints a line.
            return new IniReader(pad, true);
        }

        [Fact]
        public void NamenInAndereSchrijfwijzeWordenGevonden()
        {
            IniReader ini = Ini();
            Assert.Equal(3, ini.ReadInteger("algemeen", "DAGNRBEG"));
            Assert.Equal("SEL2000", ini.ReadString("ALGEMEEN", "naam", "x"));
            Assert.Equal(21.0, ini.ReadDouble("afdeling1", "spdag", 0));
        }

        [Fact]
        public void OntbrekendeSleutelOfSectieGeeftDeStandaardwaarde()
        {
            IniReader ini = Ini();
            Assert.Equal(0, ini.ReadInteger("Algemeen", "Nafdeling"));
            // The commented dagnrEnd=9 is ignored, so the default 365 comes back.
            Assert.Equal(365, ini.ReadInteger("Algemeen", "dagnrEnd", 365));
            Assert.Equal(20.0, ini.ReadDouble("Afdeling2", "SpDag", 20.0));
            Assert.Equal("SEL2000", ini.ReadString("Algemeen", "Weerdata", "SEL2000"));
            // Aan exists only under Algemeen, so the lookup in Afdeling1 misses.
            Assert.False(ini.ReadBoolean("Afdeling1", "Aan", false));
        }

        [Fact]
        public void DecimalenMetPuntEnBooleansAlsGetalOfWoord()
        {
            IniReader ini = Ini();
            Assert.Equal(2.5, ini.ReadDouble("Algemeen", "Waarde", 0));
            Assert.True(ini.ReadBoolean("Algemeen", "Aan", false));
            Assert.False(ini.ReadBoolean("Algemeen", "Uit", true));
            Assert.True(ini.ReadBoolean("Algemeen", "Waar", false));
        }

        [Fact]
        public void OntbrekendBestandNoemtHetBestand()
        {
            string pad = Path.Combine(Path.GetTempPath(), "bestaatniet.ini");
            Exception e = Assert.ThrowsAny<Exception>(() => new IniReader(pad));
            Assert.Contains(pad, e.Message);
        }
    }
}
