/*
 * Exercises Matrix text and binary round trips, table lookups and interpolation, reshaping,
 * aggregates, index errors and the two histogram counters. Maak builds a matrix named "m" from a
 * 2-D array and hands out unique temp files. Vrij opens a file exclusively to prove that a failed
 * load or save left no handle open. Results are compared whole with equals, and error messages are
 * matched in full where a test depends on their wording.
 */
using System;
using System.IO;
using Xunit;

namespace GTLib.Tests
{
    public static class Maak
    {
        public static Matrix M(double[,] a)
        {
            Matrix m = new Matrix("m");
            m.FromArray(a);
            return m;
        }

        public static string TempFile(string tekst = null)
        {
            // A new Guid per call keeps files apart between tests; without text only the path is
            // made and no file exists yet.
            string f = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".dat");
            if (tekst != null)
                File.WriteAllText(f, tekst);
            return f;
        }
    }

    public class MatrixFileTests
    {
        /// <summary>
        /// Negative values, a small exponent and a large value check that each text format keeps
        /// enough digits to compare equal.
        /// </summary>
        private static readonly Matrix a = Maak.M(new double[,] { { 1.5, -2e-3, 300 }, { 0, 4.25, 1e6 } });

        [Fact]
        public void SavedFilesLoadBackTheSameMatrix()
        {
            // Both formats must load back through the same Load.
            foreach (Matrix.SaveFormat format in new[] { Matrix.SaveFormat.Scientific, Matrix.SaveFormat.General })
            {
                string f = Maak.TempFile();
                a.Save(f, format);
                Matrix b = new Matrix();
                b.Load(f);
                Assert.True(a.equals(b), format.ToString());
            }
            string g = Maak.TempFile();
            // The culture-dependent file is read back with its own reader.
            a.SaveCultureDependent(g);
            Matrix c = new Matrix();
            c.LoadCultureDependent(g);
            Assert.True(a.equals(c));

            string h = Maak.TempFile();
            a.SaveBin(h);
            Matrix d = new Matrix();
            d.LoadBin(h);
            Assert.True(a.equals(d));
            // The binary file also carries the matrix name.
            Assert.Equal("m", d.Name);

            // a truncated binary file fails and is released
            File.WriteAllBytes(h, File.ReadAllBytes(h)[..20]);
            Assert.ThrowsAny<Exception>(() => d.LoadBin(h));
            Vrij(h);
        }

        // the file is no longer held open
        public static void Vrij(string f)
        {
            // FileShare.None makes this open throw an IOException while any other handle on the
            // file is still open.
            using (File.Open(f, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
        }

        [Fact]
        public void ChosenColumnsAreSavedInTheirOrder()
        {
            string f = Maak.TempFile();
            // Columns 2 and 0 are written in that order, so the matrix read back has column 2
            // first.
            a.SaveCultureDependent(f, new[] { 2, 0 });
            Matrix b = new Matrix();
            b.LoadCultureDependent(f);
            Assert.True(b.equals(Maak.M(new double[,] { { 300, 1.5 }, { 1e6, 0 } })));

            // Index 3 is past the three columns of a and must throw.
            Assert.ThrowsAny<Exception>(() => a.SaveCultureDependent(f, new[] { 3 }));
            Vrij(f);
        }

        [Fact]
        public void CommentAndEmptyLinesAreSkipped()
        {
            Matrix expected = Maak.M(new double[,] { { 1, 2.5 }, { 3, 4 } });
            Matrix b = new Matrix();
            // Load takes spaces or commas between values and skips % lines and empty lines.
            b.Load(Maak.TempFile("% kop\n\n1 2.5\n% tussen\n3,4\n"));
            Assert.True(expected.equals(b));
            // LoadCultureDependent takes "; " or spaces between values.
            b.LoadCultureDependent(Maak.TempFile("% kop\n\n1; 2.5\n3 4\n"));
            Assert.True(expected.equals(b));

            // a byte order mark and lines of spaces only
            b.Load(Maak.TempFile("\uFEFF1 2.5\n  \n3,4\n \n"));
            Assert.True(expected.equals(b));
            b.LoadCultureDependent(Maak.TempFile("\uFEFF1; 2.5\n  \n3 4\n \n"));
            Assert.True(expected.equals(b));
        }

        [Fact]
        public void MalformedFileNamesTheFile()
        {
            // One row holds a non-number and one row is too short; both loaders must throw with a
            // message naming the file.
            foreach (string tekst in new[] { "1 2\n3 x\n", "1 2\n3\n" })
            {
                string f = Maak.TempFile(tekst);
                Exception e = Assert.ThrowsAny<Exception>(() => new Matrix().Load(f));
                Assert.Equal(String.Format("File {0} has an illegal format", f), e.Message);
                e = Assert.ThrowsAny<Exception>(() => new Matrix().LoadCultureDependent(f));
                Assert.Equal(String.Format("File {0} has an illegal format", f), e.Message);
                Vrij(f);
            }
        }
    }

    public class MatrixLookupTests
    {
        [Fact]
        public void Table1InterpolatesAndExtrapolatesPastTheLastRow()
        {
            Matrix t = Maak.M(new double[,] { { 0, 0, 1 }, { 10, 100, 2 }, { 20, 50, 4 } });
            // Column 0 is the key and column 1 the default result: 5 lies halfway between 0 and
            // 10, so 0 + (100 - 0) / 2 = 50.
            Assert.Equal(50, t.Table1(5), 10);
            Assert.Equal(75, t.Table1(15), 10);
            // Past the last key, the line through the last two rows is extended: 100 + (50 - 100)
            // * (25 - 10) / 10 = 25.
            Assert.Equal(25, t.Table1(25), 10);
            // The second argument picks column 2: halfway between 2 and 4 gives 3.
            Assert.Equal(3, t.Table1(15, 2), 10);
            Assert.Equal(0, t.Table1(0), 10);
            // Below the first key there is no extrapolation.
            Exception e = Assert.ThrowsAny<Exception>(() => t.Table1(-1));
            Assert.Contains("smaller than first values", e.Message);
        }

        [Fact]
        public void Interp1AndInterp2OnASmallGrid()
        {
            Matrix x = new Matrix();
            x.FromVector(new double[] { 0, 1, 2 });
            Matrix y = Maak.M(new double[,] { { 5, 0 }, { 10, 1 }, { 20, 3 } });
            // 1.5 lies halfway between the y rows 10 and 20, giving 15 from the first column.
            Assert.Equal(15, Matrix.Interp1(x, y, 1.5), 10);
            Assert.Equal(5, Matrix.Interp1(x, y, 0), 10);
            Matrix xi = new Matrix();
            xi.FromVector(new double[] { 0.5, 2 });
            // With a vector of points, each result row holds all columns of y: 0.5 gives 7.5 and
            // 0.5, and 2 gives the last row.
            Assert.True(Matrix.Interp1(x, y, xi).equals(Maak.M(new double[,] { { 7.5, 0.5 }, { 20, 3 } })));

            // z = x + y on the grid x = 0, 1 (columns) and y = 0, 10 (rows)
            Matrix gx = new Matrix();
            gx.FromVector(new double[] { 0, 1 });
            Matrix gy = new Matrix();
            gy.FromVector(new double[] { 0, 10 });
            Matrix z = Maak.M(new double[,] { { 0, 1 }, { 10, 11 } });
            Matrix yi = new Matrix();
            yi.FromVector(new double[] { 5, 10 });
            // xi.GetRows(0, 0) keeps only 0.5; with yi 5 and 10 the sums 0.5 + 5 and 0.5 + 10 come
            // out as one row per yi value.
            Matrix zi = Matrix.Interp2(gx, gy, z, xi.GetRows(0, 0), yi);
            Assert.Equal(5.5, zi[0, 0], 10);
            Assert.Equal(10.5, zi[1, 0], 10);
        }

        [Fact]
        public void InterpolationOutOfRangeThrows()
        {
            Matrix x = new Matrix();
            x.FromVector(new double[] { 0, 1 });
            Matrix y = new Matrix();
            y.FromVector(new double[] { 5, 10 });
            // Unlike Table1, Interp1 refuses points outside X at either end.
            Assert.Equal("Xi-value smaller than all values in X", Assert.ThrowsAny<Exception>(() => Matrix.Interp1(x, y, -0.1)).Message);
            Assert.Equal("Xi-value greater than all values in X", Assert.ThrowsAny<Exception>(() => Matrix.Interp1(x, y, 1.1)).Message);
            // new Matrix(3) as y does not match the two rows of x.
            Assert.Equal("Dimension mismatch vector X during interpolation",
                Assert.ThrowsAny<Exception>(() => Matrix.Interp1(x, new Matrix(3), 0.5)).Message);

            Matrix z = Maak.M(new double[,] { { 0, 1 }, { 10, 11 } });
            Matrix binnen = new Matrix(1);
            Matrix buiten = new Matrix(1);
            buiten[0] = 2;
            // Each message names the axis whose value is 2, past the grid end of 1.
            Assert.Equal("Xi-value greater than all values in X", Assert.ThrowsAny<Exception>(() => Matrix.Interp2(x, x, z, buiten, binnen)).Message);
            Assert.Equal("Yi-value greater than all values in Y", Assert.ThrowsAny<Exception>(() => Matrix.Interp2(x, x, z, binnen, buiten)).Message);
        }
    }

    public class MatrixShapeTests
    {
        private static Matrix Vier()
        {
            return Maak.M(new double[,] { { 1, 2 }, { 3, 4 }, { 5, 6 }, { 7, 8 } });
        }

        [Fact]
        public void ResizeKeepsOldValuesAndZeroesNewOnes()
        {
            Matrix m = Maak.M(new double[,] { { 1, 2 }, { 3, 4 } });
            m.Resize(3, 3);
            // Growing keeps the values at their positions and fills the new cells with zero.
            Assert.True(m.equals(Maak.M(new double[,] { { 1, 2, 0 }, { 3, 4, 0 }, { 0, 0, 0 } })));
            m.Resize(1, 2);
            Assert.True(m.equals(Maak.M(new double[,] { { 1, 2 } })));

            // one size: a column of that many values
            m.Resize(4);
            // The values 1 and 2 of the single row become the first two rows.
            Assert.True(m.equals(Maak.M(new double[,] { { 1 }, { 2 }, { 0 }, { 0 } })));
        }

        [Fact]
        public void RowsAreDeletedInsertedAndTaken()
        {
            Matrix m = Vier();
            // Rows 1 and 2 are removed and row 3 stays, so the second index is not removed, while
            // GetRows(1, 2) below returns both rows 1 and 2.
            m.deleteRows(1, 3);
            Assert.True(m.equals(Maak.M(new double[,] { { 1, 2 }, { 7, 8 } })));
            // The new row goes in before row 1; a row of three columns cannot go into a two-column
            // matrix.
            m.insRows(Maak.M(new double[,] { { 9, 10 } }), 1);
            Assert.True(m.equals(Maak.M(new double[,] { { 1, 2 }, { 9, 10 }, { 7, 8 } })));
            Assert.ThrowsAny<Exception>(() => m.insRows(new Matrix(1, 3), 0));

            Assert.True(Vier().GetRows(1, 2).equals(Maak.M(new double[,] { { 3, 4 }, { 5, 6 } })));
            Assert.True(Vier().GetCols(1, 1).equals(Maak.M(new double[,] { { 2 }, { 4 }, { 6 }, { 8 } })));
            Assert.Equal(new double[] { 1, 3, 5, 7 }, Vier().GetCol(0).ToVector());
            Assert.Equal(new double[,] { { 3, 4 } }, Vier().GetRow(1).ToArray());
        }

        [Fact]
        public void SumsMeansAndBlocks()
        {
            Matrix m = Vier();
            Assert.Equal(36, m.Sum());
            Assert.Equal(7, m.SumRow(1));
            Assert.True(m.SumCols().equals(Maak.M(new double[,] { { 16, 20 } })));
            Assert.True(m.MeanCols().equals(Maak.M(new double[,] { { 4, 5 } })));
            Assert.Equal(1, m.Min(0));
            Assert.Equal(8, m.Max(1));
            // These are the means of consecutive row pairs: (1 + 3) / 2 = 2 and (2 + 4) / 2 = 3,
            // then (5 + 7) / 2 = 6 and (6 + 8) / 2 = 7.
            Assert.True(m.blockmean(2).equals(Maak.M(new double[,] { { 2, 3 }, { 6, 7 } })));
            Assert.Contains("Blockmean: block > rowcount", Assert.ThrowsAny<Exception>(() => m.blockmean(5)).Message);

            Matrix c = m.Clone();
            // The clone is independent: doubling it leaves m at 8.
            c.MultiplyThis(2);
            Assert.Equal(16, c[3, 1]);
            Assert.Equal(8, m[3, 1]);
            c.Set(1.5);
            // Set fills all eight cells, so 8 * 1.5 = 12.
            Assert.Equal(12, c.Sum());
        }

        [Fact]
        public void IndexPastTheDimensionsThrows()
        {
            Matrix m = Vier();
            Assert.Equal("<m> Index (4,0) exceeds matrix dimensions (4,2)", Assert.ThrowsAny<Exception>(() => m[4, 0]).Message);
            Assert.ThrowsAny<Exception>(() => m[0, 2] = 1);
            // With a single index the eight cells are counted from 0 to 7, so 8 is past the end.
            Assert.Equal("<m> Index (8) exceeds matrix dimensions (4,2)", Assert.ThrowsAny<Exception>(() => m[8]).Message);
        }
    }

    public class HistogramTests
    {
        private static Matrix Kolom()
        {
            Matrix m = new Matrix();
            m.FromVector(new double[] { -3, 0.2, 0.7, 1.4, 2.6, 2.9, 9 });
            return m;
        }

        [Fact]
        public void HistCountsEachValueInTheBinThatHoldsIt()
        {
            Matrix h = Kolom().Hist(0, 1, 4, 0);
            Assert.Equal(new double[] { 0.5, 1.5, 2.5, 3.5 }, h.GetCol(0).ToVector());
            // [0,1): -3 (below), 0.2, 0.7; [1,2): 1.4; [2,3): 2.6, 2.9; [3,4): 9 (above)
            Assert.Equal(new double[] { 3, 1, 2, 1 }, h.GetCol(1).ToVector());
        }

        [Fact]
        public void JBDKCountsTheValuesAtOrAboveEachLabel()
        {
            Matrix m = Kolom();
            // Counts are in column 0 and labels in column 1; for label 0.5, the values 0.7, 1.4,
            // 2.6, 2.9 and 9 give 5.
            Matrix h = m.JBDK(0, 1, 4, 0);
            Assert.Equal(new double[] { 0.5, 1.5, 2.5, 3.5 }, h.GetCol(1).ToVector());
            // Only the first three labels are checked against this count.
            for (int j = 0; j < 3; j++)
            {
                int n = 0;
                for (int i = 0; i < m.RowCount; i++)
                    if (m[i] >= h[j, 1]) n++;
                Assert.Equal(n, h[j, 0]);
            }
        }
    }
}
