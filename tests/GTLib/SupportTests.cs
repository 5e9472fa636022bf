/*
 * Covers the "name: value" parameter classes, the GHfun range checks, the Storage time series, the
 * Matlab date conversion and the Xml lookup helpers. xUnit builds a new class instance per test,
 * so the constructor gives each Storage test a fresh current folder. Those tests rely on save
 * writing a file that a new Storage with the same arguments reads back.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

namespace GTLib.Tests
{
    public class ParametersTests
    {
        [Fact]
        public void EachTypeReadsItsValueOrFallsBackToItsDefault()
        {
            // The file mixes a line without a colon, spaces around a colon, a tab between numbers,
            // a colon inside a value and an empty value.
            string f = Maak.TempFile("commentaar zonder dubbele punt\nLengte: 2.5\nAantal : 7\nAan: yes\nUit: no\nNaam: kas1\nReeks: 1.5 2\t3.25\nPad: C:\\kas\nLeeg:\n");
            Assert.Equal(2.5, new DoubleParameter("Lengte", 0, f).Value);
            Assert.Equal(7, new IntParameter("Aantal", 0, f).Value);
            Assert.True(new BoolParameter("Aan", false, f).Value);
            Assert.False(new BoolParameter("Uit", true, f).Value);
            Assert.Equal("kas1", new StringParameter("Naam", "x", f).Value);
            Assert.Equal(new[] { 1.5, 2, 3.25 }, new DoubleArrayParameter("Reeks", "0", f).Values);
            // Only the first colon separates name and value, so "C:\kas" stays whole.
            Assert.Equal("C:\\kas", new StringParameter("Pad", "x", f).Value);
            // An empty value is returned as it is, not replaced by the default.
            Assert.Equal("", new StringParameter("Leeg", "x", f).Value);

            Assert.Equal(1.25, new DoubleParameter("Breedte", 1.25, f).Value);
            // Names are case-sensitive here: aantal does not match Aantal, so the default 3 comes
            // back.
            Assert.Equal(3, new IntParameter("aantal", 3, f).Value);
            Assert.True(new BoolParameter("Dicht", true, f).Value);
            Assert.Equal("x", new StringParameter("Soort", "x", f).Value);
            // A missing array takes its default from a string of numbers.
            Assert.Equal(new[] { 1.0, 2.5 }, new DoubleArrayParameter("Rij", "1 2.5", f).Values);
        }

        [Fact]
        public void RangeChecks()
        {
            // The upper bound counts as inside; 11 throws.
            GHfun.exitIfOutOfRange(0, 10, 10, "Tkas");
            Exception e = Assert.ThrowsAny<Exception>(() => GHfun.exitIfOutOfRange(0, 10, 11, "Tkas"));
            Assert.Equal("Variable Tkas having value 11 is out of range, being (0, 10)", e.Message);

            string str;
            // Returns true with the message when the value is out of range, and false with an
            // empty string when it is inside.
            Assert.True(GHfun.ErrostrIfOutOfRange(0, 10, -1, "Tkas", out str));
            Assert.Equal("Variable Tkas having value -1 is out of range, being (0, 10)", str);
            Assert.False(GHfun.ErrostrIfOutOfRange(0, 10, 5, "Tkas", out str));
            Assert.Equal("", str);
        }
    }

    public class StorageTests
    {
        public StorageTests()
        {
            // Storage keeps its file in the current folder
            string map = Path.Combine(Path.GetTempPath(), "storage" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(map);
            Directory.SetCurrentDirectory(map);
        }

        [Fact]
        public void TenMinuteValuesComeBackHourlyAndInterpolatedAndAfterSaving()
        {
            Storage s = new Storage(600, "test", 2007, 3600, 100.0);
            DateTime start = new DateTime(2007, 1, 1, 0, 0, 0);
            // Seven values, 0 to 6, at ten-minute steps from 00:00 to 01:00.
            for (int i = 0; i <= 6; i++)
                s.add(start.AddMinutes(i * 10), i);

            // the second hour holds only its first value, which fills the hour
            Assert.Equal(new double[] { 2.5, 6 }, s.get(start, start.AddHours(2), 3600).ToVector());
            Matrix fijn = s.get(start, start.AddHours(1), 300);
            // From 00:00 to 01:00 in 300 s steps, with both ends included, there are 13 rows; row
            // 3, at 15 minutes, lies halfway between 1 and 2.
            Assert.Equal(13, fijn.RowCount);
            Assert.Equal(1.5, fijn[3], 10);

            s.save();
            // A new instance with the same arguments must read back what save wrote.
            Storage geladen = new Storage(600, "test", 2007, 3600, 100.0);
            Assert.True(geladen.get(start, start.AddHours(1), 300).equals(fijn));
        }

        [Fact]
        public void GetAcrossNewYearReadsThePreviousYearAndLeavesItsOwnYearAsItWas()
        {
            DateTime nieuwjaar = new DateTime(2008, 1, 1); // 2007 has 365 days, 2008 has 366
            Storage vorig = new Storage(3600, "jaar", 2007, 0, 0.0);
            Storage s = new Storage(3600, "jaar", 2008, 0, 0.0);
            // Hours -3 to -1 go to the 2007 store and hours 0 to 2 to the 2008 one.
            for (int i = -3; i < 3; i++)
                (i < 0 ? vorig : s).add(nieuwjaar.AddHours(i), i);
            vorig.save();

            // Run twice, so reading the 2007 part must not change what the second call returns.
            for (int keer = 0; keer < 2; keer++)
                Assert.Equal(new double[] { -3, -2, -1, 0, 1, 2 }, s.get(nieuwjaar.AddHours(-3), nieuwjaar.AddHours(2), 3600).ToVector());
            s.add(nieuwjaar.AddHours(3), 3);
            s.save();
            // After saving, the 2008 file holds only its own hours 0 to 3, none taken from 2007.
            Assert.Equal(new double[] { 0, 1, 2, 3 }, new Storage(3600, "jaar", 2008, 0, 0.0).get(nieuwjaar, nieuwjaar.AddHours(3), 3600).ToVector());
        }

        [Fact]
        public void TooManyMissingValuesGiveNull()
        {
            Storage s = new Storage(600, "mis", 2007, 3600, 10.0);
            DateTime start = new DateTime(2007, 1, 1, 0, 0, 0);
            s.add(start, 1);
            s.add(start.AddHours(1), 2);
            // One value in an hour of ten-minute steps gives null, and so do hours 3 to 4 with no
            // values at all.
            Assert.Null(s.get(start, start.AddHours(1), 3600));
            Assert.Null(s.get(start.AddHours(3), start.AddHours(4), 3600));
        }
    }

    public class TimeTests
    {
        [Fact]
        public void MatlabDatenum()
        {
            Assert.Equal(733043, double.Parse(Time.toMatlabDate(new DateTime(2007, 1, 1))));
            // Datenum counts days, so 18:00 adds 0.75 to the 365 days of 2007.
            Assert.Equal(733043 + 365.75, double.Parse(Time.toMatlabDate(new DateTime(2008, 1, 1, 18, 0, 0))));
        }
    }

    public class XmlTests
    {
        private static XmlNode Root()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<root><a x=\"1\">tekst</a></root>");
            return doc.DocumentElement;
        }

        [Fact]
        public void NodesValuesAndAttributes()
        {
            XmlNode a = Xml.GetNode(Root(), "a");
            Assert.Equal("tekst", Xml.GetNodeValue(a));
            Assert.Equal("1", Xml.GetAttrValue(a, "x"));
            Assert.Equal("d", Xml.GetAttrValue(a, "y", "d"));
            // Passing false returns null for a missing node instead of throwing.
            Assert.Null(Xml.GetNode(Root(), "b", false));
            // A null node with a default gives the default.
            Assert.Equal("d", Xml.GetNodeValue(null, "d"));
            Assert.Equal("d", Xml.GetAttrValue(null, "x", "d"));
        }

        [Fact]
        public void MissingNodesAndAttributesThrow()
        {
            Assert.Equal("Node <root/b> does not exist", Assert.ThrowsAny<Exception>(() => Xml.GetNode(Root(), "b")).Message);
            Assert.Equal("XmlNode does not exist", Assert.ThrowsAny<Exception>(() => Xml.GetNodeValue(null)).Message);
            Assert.Equal("XmlNode does not exist", Assert.ThrowsAny<Exception>(() => Xml.GetAttrValue(null, "x")).Message);
            Assert.Equal("XmlAttribute <y> of <a> does not exist",
                Assert.ThrowsAny<Exception>(() => Xml.GetAttrValue(Xml.GetNode(Root(), "a"), "y")).Message);
        }
    }
}
