/*
 * Stores a dense matrix of doubles in one flat List, column by column, so element (row, col) sits
 * at rowCount * col + row and the single-index indexer walks that same order. The shape is held
 * only in rowCount and colCount, and the reshaping methods (Resize, deleteRows, insRows, Load,
 * LoadBin, FromArray) must keep data.Count equal to their product. Text files go through
 * Load/Save, which fix the decimal point to '.', or through the culture-dependent pair; binary
 * files go through SaveBin/LoadBin. The rest slices, aggregates, bins or interpolates columns, and
 * many checks throw a plain Exception carrying the matrix name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace GTLib
{
    public class Matrix
    {
        #region private fields
        /// <summary>
        /// Column-major element store; its length is rowCount * colCount.
        /// </summary>
        private List<double> data;
        private int rowCount;
        private int colCount;

        /// <summary>
        /// Never returns: it throws with the matrix name prefixed so the caller can tell which
        /// matrix failed.
        /// </summary>
        private void error(String msg)
        {
            throw new Exception(String.Format("Error in '{0}': {1}", name, msg));
        }

        /// <summary>
        /// Flat element count, used as the bound of every loop that walks data in storage order.
        /// </summary>
        private int Count
        {
            get
            {
                return data.Count;
            }
        }


        #endregion private fields

        /// <summary>
        /// Shown in error messages and the Display header and stored by SaveBin; Clone does not
        /// copy it, so clones are named "noname".
        /// </summary>
        private String name = "noname";
        #region Constructors

        /// <summary>
        /// Creates a Matrix with count rows and 1 column, elements initialized to 0
        /// </summary>
        /// <param name="count"></param>
        public Matrix(int count)
        {
            // A count of 0 gives an empty 0 x 1 column vector, which the name-only and
            // parameterless constructors rely on.
            rowCount = count;
            colCount = 1;
            data = new List<double>(rowCount * colCount);
            for (int i = 0; i < rowCount * colCount; i++)
                data.Add(0.0);
        }

        /// <summary>
        /// Creates a Matrix with count rows and 1 column, elements initialized to 0
        /// </summary>
        /// <param name="count"></param>
        public Matrix(int count, string name)
            : this(count)
        {
            this.name = name;
        }

        /// <summary>
        /// Creates a Matrix with 0 rows and 1 column
        /// </summary>
        public Matrix(string name)
            : this(0)
        {
            this.name = name;
        }

        /// <summary>
        /// Creates a Matrix with 0 rows and 1 column
        /// </summary>
        public Matrix()
            : this(0)
        {
        }

        /// <summary>
        /// Creates a matrix of nCols x nRows
        /// </summary>
        /// <param name="nRows">The row count</param>
        /// <param name="nCols">The column count</param>
        public Matrix(int nRows, int nCols)
        {
            // Capacity is reserved first so the zero-filling Add calls do not reallocate.
            rowCount = nRows;
            colCount = nCols;
            data = new List<double>(rowCount * colCount);
            for (int i = 0; i < rowCount * colCount; i++)
                data.Add(0.0);
        }

        /// <summary>
        /// Creates a matrix of nCols x nRows
        /// </summary>
        /// <param name="nRows">The row count</param>
        /// <param name="nCols">The column count</param>
        public Matrix(int nRows, int nCols, String name)
            : this(nRows, nCols)
        {
            this.name = name;
        }

        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        #endregion Constructors

        #region Indexers
        /// <summary>
        /// Indexer to get a matrix element given its index
        /// </summary>
        /// <param name="index">The belonging index</param>
        /// <returns>The matrix element</returns>
        public double this[int index]
        {
            get
            {
                // The index is a flat column-major position: in a 3 x 2 matrix, index 4 is row 1,
                // column 1. List's out-of-range exception is replaced by one naming the matrix and
                // its shape.
                try
                {
                    return data[index];
                }
                catch
                {
                    throw new Exception(String.Format("<{0}> Index ({1}) exceeds matrix dimensions ({2},{3})", name, index, rowCount, colCount));
                }
            }
            set
            {
                try
                {
                    data[index] = value;
                }
                catch
                {
                    throw new Exception(String.Format("<{0}> Index ({1}) exceeds matrix dimensions ({2},{3})", name, index, rowCount, colCount));
                }
            }
        }

        public double this[int row, int col]
        {
            get
            {
                // Offset rowCount * col + row: in a 3 x 2 matrix, (2, 1) maps to 3 * 1 + 2 = 5.
                if (row < rowCount && col < colCount)
                {
                    return data[rowCount * col + row];
                }
                else
                {
                    throw new Exception(String.Format("<{0}> Index ({1},{2}) exceeds matrix dimensions ({3},{4})", name, row, col, rowCount, colCount));
                }
            }
            set
            {
                if (row < rowCount && col < colCount)
                {
                    data[rowCount * col + row] = value;
                }
                else
                {
                    throw new Exception(String.Format("<{0}> Index ({1},{2}) exceeds matrix dimensions ({3},{4})", name, row, col, rowCount, colCount));
                }
            }
        }
        #endregion Indexers

        #region Matrix operations

        public bool equals(Matrix a)
        {
            // Shapes are compared first so that data indices line up; elements are then compared
            // exactly, so any NaN makes the matrices unequal.
            if (rowCount != a.RowCount | colCount != a.ColCount)
                return false;
            for (int i = 0; i < Count; i++)
                if (data[i] != a.data[i])
                    return false;
            return true;
        }

        public void deleteRow(int row)
        {
            deleteRows(row, row + 1);
        }
        /// <summary>
        /// Removes rows from..toNotIncluding-1. Trace for 4 x 2 data [1,3,5,7,2,4,6,8] with (1,3):
        /// d = 2 and ru = 2. The first pass gives [1,7,5,7,2,8,6,8], the second [1,7,2,8,6,8,6,8],
        /// and trimming leaves [1,7,2,8], i.e. rows {1,2} and {7,8}.
        /// </summary>
        public void deleteRows(int from, int toNotIncluding)
        {
            //shift contents two from..toNotIncluding to top
            for (int col = 0; col < colCount; col++)
            {
                // First pass: within the old column stride, each column's tail moves up by
                // (toNotIncluding - from) rows over the deleted rows.
                for (int row = toNotIncluding; row < rowCount; row++)
                {
                    data[rowCount * col + row - (toNotIncluding - from)] = data[rowCount * col + row];
                }
            }
            //shift subsequent col data to new positions
            int ru = rowCount - (toNotIncluding - from); // new row count
            // Second pass: columns are repacked to the new stride ru. Going in ascending order
            // works because each destination index lies below its source and below the next
            // column's first source.
            for (int col = 1; col < colCount; col++)
            {
                for (int row = 0; row < ru; row++)
                {
                    data[ru * col + row] = data[rowCount * col + row];
                }
            }
            // remove trailing elements after last column
            data.RemoveRange(ru * colCount, (toNotIncluding - from) * colCount);
            // rowCount is updated only after the repacking, which still needed the old stride.
            rowCount = ru;
        }
        #endregion Matrix operartions

        public void FillRandom()
        {
            // The fixed seed 0 makes every call produce the same sequence of integers 0..9,
            // written in flat column-major order.
            Random rnd = new Random(0);
            for (int i = 0; i < Count; i++)
                this[i] = rnd.Next(10);
        }
        public void FillNaN()
        {
            for (int i = 0; i < Count; i++)
                this[i] = double.NaN;
        }
        public double Min(int col)
        {
            // Scans only column col and starts from its first row. With zero rows the list index
            // throws. A NaN in the first row is kept, while later NaNs are skipped because
            // comparisons with NaN are false.
            double min = data[rowCount * col];
            for (int i = 1; i < rowCount; i++)
            {
                if (data[rowCount * col + i] < min)
                    min = data[rowCount * col + i];
            }
            return min;
        }

        public double Max(int col)
        {
            // Mirror of Min with the comparison reversed; the same empty and NaN behaviour
            // applies.
            double max = data[rowCount * col];
            for (int i = 1; i < rowCount; i++)
            {
                if (data[rowCount * col + i] > max)
                    max = data[rowCount * col + i];
            }
            return max;
        }

        /// <summary>
        /// Table look up function
        /// the values in the first column must be in ascending order to get sensible results
        /// </summary>
        /// <param name="x">Lookup value</param>
        /// <param name="k">The column from wich a value is returned</param>
        /// <returns>the value from column k that corresponds to x</returns>

        public double Table1(double x, int k)
        {   // Lookup value for x
            // search for first element in data that is higher than x
            int top;
            // Column 0 occupies data[0..rowCount-1], so this finds the first x-value above x. If
            // none is found, top stops at rowCount - 1 and the last two rows are extrapolated
            // linearly. A one-row table leaves top at 0 and throws.
            for (top = 0; top < rowCount - 1; top++)
                if (data[top] > x) break;

            // Special cases

            if (top == 0)
                // x is smaller than the lowest data point
                throw new Exception(String.Format("<{0}> (Table1) x-value {1} smaller than first values in the first column {2}",
                    name, x, data[0]));

            // x equal to the first x-value passes, because data[0] > x is false; only values below
            // it throw.
            double x1 = data[top - 1];
            double x2 = data[top];

            double y = this[top - 1, k];
            double dy = this[top, k] - this[top - 1, k];

            // Linear interpolation. With column 0 {0,10,20}, column k {0,100,400} and x = 15: top
            // = 2, so the result is 100 + 300 / 10 * 5 = 250. With x = 25, top is again 2, so 100
            // + 30 * 15 = 550.
            return (y + dy / (x2 - x1) * (x - x1));
        }

        /// <summary>
        /// Defaults to column 1, the first column after the x-values.
        /// </summary>
        public double Table1(double x) { return Table1(x, 1); }

        public void Display()
        {
            // Writes to the console, three decimals per value in a 7-character field.
            Console.WriteLine("Matrix {0} ({1} x {2})", name, rowCount, colCount);
            int rowCounter = 0;
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                    Console.Write("{0,7:F3}", this[i, j]);
                Console.WriteLine();
                // Blocks on Console.ReadLine: first after 51 rows, then after every further 50, so
                // the call waits for Enter on long matrices.
                if (rowCounter == 50)
                {
                    Console.ReadLine();
                    rowCounter = 0;
                }
                rowCounter++;
            }
        }

        public Matrix Clone()
        {
            // Copies shape and flat data only.
            Matrix clone = new Matrix(rowCount, colCount);
            for (int i = 0; i < Count; i++)
                clone[i] = this[i];
            return clone;
        }

        public Matrix Hist(double min, double step, int nbin, int col)
        {
            // Result is nbin x 2: column 0 holds bin centres and column 1 holds counts.
            Matrix h = new Matrix(nbin, 2, String.Format("HistOf{0}", col));
            //initialize x as center of bins
            for (int i = 0; i < nbin; i++)
                h[i, 0] = min + i * step + step * 0.5;

            for (int i = 0; i < rowCount; i++)
            {
                // Bin index is floor((v - min) / step), clamped to 0..nbin-1 so outliers land in
                // the edge bins. With min 0, step 1 and nbin 5: 2.7 goes to bin 2 (centre 2.5), -3
                // to bin 0 and 9 to bin 4. Convert.ToInt32 throws OverflowException on NaN.
                int index = Convert.ToInt32(Math.Floor((this[i, col] - min) / step));
                if (index < 0)
                    index = 0;
                if (!(index < nbin))
                    index = nbin - 1;
                h[index, 1] = h[index, 1] + 1;
            }
            return h;
        }

        public Matrix JBDK(double min, double step, int nbin, int col)
        {
            // Same shape as Hist but with the columns swapped: bin centres go in column 1 and
            // counts in column 0.
            Matrix h = new Matrix(nbin, 2, String.Format("JBDKof{0}", col));
            //initialize x as center of bins
            for (int i = 0; i < nbin; i++)
                h[i, 1] = min + i * step + step * 0.5;

            for (int i = 0; i < rowCount; i++)
            {
                // Math.Round rounds halves to even, so with min 0 and step 1, 2.5 maps to 2 and
                // 3.5 to 4.
                int index = Convert.ToInt32(Math.Round((this[i, col] - min) / step));
                if (index < 0)
                    index = 0;
                if (!(index < nbin))
                    index = nbin - 1;
                // Each value increments every bin below its index, so h[j,0] counts the values
                // whose index exceeds j. With index 3, bins 0, 1 and 2 each gain one.
                for (int j = 0; j < index; j++)
                    h[j, 0] = h[j, 0] + 1;
            }
            return h;
        }
        public void Resize(int n)
        {
            // Keeps the first n flat elements (column-major order), padding with zeros or
            // truncating as needed.
            if (data.Capacity < n)
                data.Capacity = n;
            for (int i = Count; i < n; i++)
                data.Add(0.0);
            data.RemoveRange(n, Count - n);
            rowCount = n;
            // The result is an n x 1 vector, except that a colCount of 0 stays 0; Load relies on
            // this through its Resize(0) call, which empties data.
            colCount = Math.Min(colCount, 1);
            data.TrimExcess();
        }

        public void Resize(int nRows, int nCols)
        {
            // The clone keeps the old stride so cells can be copied into the new layout by
            // position.
            Matrix temp = Clone();
            rowCount = nRows;
            colCount = nCols;
            int count = rowCount * colCount;

            if (data.Capacity < count)
                data.Capacity = count;
            for (int i = Count; i < count; i++)
                data.Add(0.0);
            // Surplus elements are dropped from the front; their positions are rewritten by the
            // loops below.
            if (count < Count)
                data.RemoveRange(0, Count - count);
            data.TrimExcess();
            // Copies the overlapping block through the 2-D indexer, which already uses the new
            // stride.
            for (int i = 0; i <System.Math.Min( rowCount, temp.rowCount); i++)
            {
                for (int j = 0; j <System.Math.Min( colCount, temp.colCount); j++)
                    this[i, j] = temp[i, j];
            }
            // Cells outside the old extent may still hold stale list values, so they are zeroed.
            // For 2 x 2 {{1,2},{3,4}} resized to 4 x 3, (1,1) keeps 4 and (2,2) becomes 0.
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                    if (!(i < temp.rowCount & j < temp.colCount))
                        this[i, j] = 0.0;
            }
        }
        /// <summary>
        /// Load an ASCII file into the Matrix class. The first found line with data determines the number of columns.
        /// </summary>
        /// <param name="FileName">Name of the file to be read</param>
        public void Load(String FileName)
        {
            NumberFormatInfo format;
            // Starts from the installed UI culture and forces '.' as the decimal separator, so
            // "1.5" parses the same on any machine.
            CultureInfo ci = CultureInfo.InstalledUICulture;

            format = (NumberFormatInfo)ci.NumberFormat.Clone();
            format.NumberDecimalSeparator = ".";


            // The file is read twice: once to count data rows, then again to parse them into the
            // sized matrix.
            StreamReader sr = new StreamReader(FileName);
            char[] delimiters = { ' ', ',', ';' };
            string s;
            rowCount = 0;
            colCount = 0;
            Resize(0);
            // Blank lines and lines starting with '%' in the first character are skipped in both
            // passes; the two passes must agree for rowC to stay within rowCount.
            while ((s = sr.ReadLine()) != null)
                if (!s.StartsWith("%") && s.Trim().Length > 0) rowCount++;
            try
            {
                int rowC = 0;
                sr.Close();
                sr = new StreamReader(FileName);
                while ((s = sr.ReadLine()) != null)
                {
                    if (!s.StartsWith("%") && s.Trim().Length > 0)
                    {

                        String[] dataString = s.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);


                        // The first data line fixes the column count and sizes the matrix. Later
                        // lines with extra tokens have them ignored; lines with fewer tokens throw
                        // and are reported as an illegal format.
                        if (colCount == 0)
                        {
                            colCount = dataString.Length;
                            Resize(rowCount, colCount);
                        }
                        // Split uses space, comma and semicolon with empty entries removed, so
                        // "1.0, 2.0;3" yields three values.
                        for (int i = 0; i < colCount; i++)
                            this[rowC, i] = double.Parse(dataString[i], format);

                        rowC++;
                    }
                }
                sr.Close();

            }
            catch
            {
                // Any parse or index failure closes the reader and is rethrown as a format error
                // naming the file. Errors from the counting pass are not wrapped.
                sr.Close();
                throw new Exception(String.Format("File {0} has an illegal format", FileName));
            }
        }

        public void LoadCultureDependent(String FileName)
        {
            StreamReader sr = new StreamReader(FileName);
            // Comma is not a delimiter here because the current culture may use it as the decimal
            // separator; this matches the "; " separator written by SaveCultureDependent.
            char[] delimiters = { ' ', ';' };
            string s;
            rowCount = 0;
            colCount = 0;
            Resize(0);
            while ((s = sr.ReadLine()) != null)
                if (!s.StartsWith("%") && s.Trim().Length > 0) rowCount++;
            try
            {
                int rowC = 0;
                sr.Close();
                sr = new StreamReader(FileName);
                while ((s = sr.ReadLine()) != null)
                {
                    if (!s.StartsWith("%") && s.Trim().Length > 0)
                    {

                        String[] dataString = s.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                        if (colCount == 0)
                        {
                            colCount = dataString.Length;
                            Resize(rowCount, colCount);
                        }
                        // double.Parse uses the current culture, so a file is only portable
                        // between machines with the same number format.
                        for (int i = 0; i < colCount; i++)
                            this[rowC, i] = double.Parse(dataString[i]);

                        rowC++;
                    }
                }
                sr.Close();
            }
            catch
            {
                sr.Close();
                throw new Exception(String.Format("File {0} has an illegal format", FileName));
            }
        }

        public void SaveCultureDependent(String FileName)
        {
            StreamWriter sw = new StreamWriter(FileName);
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    // Each value is written as E7 in the current culture, right-aligned to 16
                    // characters and followed by "; ". The trailing separator yields an empty
                    // token that LoadCultureDependent removes.
                    sw.Write("{0,16}; ", this[i, j].ToString("E7"));
                }
                sw.WriteLine();
            }
            sw.Close();
        }

        /// <summary>
        /// Writes only the listed columns, in the order given; an index may repeat.
        /// </summary>
        public void SaveCultureDependent(String FileName, int[] cols)
        {
            using StreamWriter sw = new StreamWriter(FileName);
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < cols.GetLength(0); j++)
                {
                    sw.Write("{0,16}; ", this[i, cols[j]].ToString("E7"));
                }
                sw.WriteLine();
            }
            sw.Close();
        }
        public void Save(String FileName)
        {
            // Scientific format, plus a console message naming the file.
            Save(FileName, SaveFormat.Scientific);
            Console.WriteLine("{0} saved", FileName);
        }

        public void SaveBin(string fileName)
        {
            BinaryWriter bw = new BinaryWriter(File.Open(fileName, FileMode.Create));
            // Binary layout: int32 rowCount, int32 colCount, the length-prefixed name, then all
            // doubles in column-major order. LoadBin reads the same order, so the two must change
            // together.
            bw.Write(rowCount);
            bw.Write(colCount);
            bw.Write(name);
            for (int i = 0; i < Count; i++)
                bw.Write(data[i]);
            bw.Close();
        }
        public void LoadBin(string fileName)
        {
            using BinaryReader br = new BinaryReader(File.Open(fileName, FileMode.Open));
            int rc = br.ReadInt32();
            int cc = br.ReadInt32();
            name = br.ReadString();
            // Resize sets the shape and length; every element is then overwritten from the file.
            Resize(rc, cc);
            for (int i = 0; i < Count; i++)
                data[i] = br.ReadDouble();
            br.Close();
        }

        public enum SaveFormat
        {
            Scientific,
            General
        }
        public void Save(String FileName, SaveFormat format)
        {
            NumberFormatInfo formatInfo;
            CultureInfo ci = CultureInfo.InstalledUICulture;

            // Same invariant-decimal format as Load, so files written here can be read back by
            // Load.
            formatInfo = (NumberFormatInfo)ci.NumberFormat.Clone();
            formatInfo.NumberDecimalSeparator = ".";

            StreamWriter sw = new StreamWriter(FileName);
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                {
                    // Scientific gives a leading space and E7 (eight significant digits), so a
                    // save/load round trip keeps only that precision. General writes the default
                    // string followed by a comma, which Load also splits on.
                    if (format == SaveFormat.Scientific)
                        sw.Write(" {0,16}", this[i, j].ToString("E7", formatInfo));
                    else
                        sw.Write("{0},", this[i, j].ToString(formatInfo));
                }
                sw.WriteLine();
            }
            sw.Close();
        }

        #region Conversions
        #region ToArray
        public double[,] ToArray()
        {
            // Converts to a rectangular array indexed [row, col].
            double[,] a = new double[rowCount, colCount];
            for (int i = 0; i < rowCount; i++)
                for (int j = 0; j < colCount; j++)
                    a[i, j] = this[i, j];
            return a;
        }
        /// <summary>
        /// The resulting vector is always a column vector. Matrix must have exactly one col
        /// </summary>
        /// <returns></returns>
        public double[] ToVector()
        {
            // Returns all elements in flat order; for a multi-column matrix the columns are
            // concatenated.
            double[] a = new double[Count];
            for (int i = 0; i < Count; i++)
                a[i] = this[i];
            return a;
        }
        #endregion ToArray
        #region FromArray function
        public void FromArray(double[,] a)
        {
            // GetUpperBound + 1 gives each dimension's length, so an empty array yields a 0 x 0
            // matrix.
            Resize(a.GetUpperBound(0) + 1, a.GetUpperBound(1) + 1);
            for (int i = 0; i < rowCount; i++)
                for (int j = 0; j < colCount; j++)
                    this[i, j] = a[i, j];
        }
        public void FromVector(double[] a)
        {
            // Always produces an n x 1 column vector.
            Resize(a.GetUpperBound(0) + 1, 1);
            for (int i = 0; i < Count; i++)
                this[i] = a[i];
        }

        #endregion FromArray function

        #endregion Conversions

        #region GetRow(s) and GetCol(s)
        /// <summary>
        /// Get one row from a matrix
        /// </summary>
        /// <param name="row">Row number (zero based) of the matrix to be returned</param>
        /// <returns>A matrix of one row with the specified contents</returns>
        public Matrix GetRow(int row)
        {
            // A 1 x colCount matrix.
            return GetRows(row, row);
        }
        public Matrix GetRows(int startRow, int endRow)
        {
            // Both bounds are inclusive: GetRows(2, 4) returns 3 rows.
            int nrows = endRow - startRow + 1;
            Matrix mat = new Matrix(nrows, colCount);
            for (int i = 0; i < nrows; i++)
            {
                for (int j = 0; j < colCount; j++)
                    mat[i, j] = this[i + startRow, j];
            }
            return mat;
        }
        public Matrix GetCol(int col)
        {
            return GetCols(col, col);
        }

        public Matrix GetCols(int startCol, int endCol)
        {
            // Both bounds are inclusive, as in GetRows.
            int ncols = endCol - startCol + 1;
            Matrix mat = new Matrix(rowCount, ncols);
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < ncols; j++)
                    mat[i, j] = this[i, j + startCol];
            }
            return mat;
        }

        #endregion GetRow(s) and GetCol(s)

        #region Sum, SumCols, MeanCols, Interpolation
        /// <summary>
        /// Sum of all elements
        /// </summary>
        /// <returns>the sum</returns>
        public double Sum()
        {
            // Adds every element in flat order; an empty matrix gives 0.
            double sum = 0.0;
            for (int i = 0; i < Count; i++)
                sum += this[i];
            return sum;
        }
        /// <summary>
        /// Sets all matrix elements to the same value
        /// </summary>
        /// <param name="val"></param>
        public void Set(double val)
        {
            for (int i = 0; i < rowCount; i++)
            {
                for (int j = 0; j < colCount; j++)
                    this[i, j] = val;
            }
        }
        public double SumRow(int rownr)
        {
            double sum = 0.0;
            for (int j = 0; j < colCount; j++)
                sum += this[rownr, j];
            return sum;
        }
        /// <summary>
        /// Sums all columns and returns a matrix of 1 row and as much columns as the original
        /// </summary>
        /// <returns>Result of summation</returns>
        public Matrix SumCols()
        {
            // 1 x colCount result; since it has one row, the flat index j is cell (0, j).
            Matrix result = new Matrix(1, colCount);
            for (int i = 0; i < rowCount; i++)
                for (int j = 0; j < colCount; j++)
                    result[j] += this[i, j];
            return result;
        }

        /// <summary>
        /// Means all columns and returns a matrix of 1 row and as much columns as the original
        /// </summary>
        /// <returns>Mean of all columns</returns>
        public Matrix MeanCols()
        {
            Matrix result = SumCols();
            // With zero rows each entry is 0.0 / 0, i.e. NaN.
            for (int j = 0; j < colCount; j++)
                result[j] /= rowCount;
            return result;
        }

        public static double Interp1(Matrix x, Matrix y, double xi)
        {
            // Wraps the scalar in a 1 x 1 matrix and unwraps the single result.
            Matrix xii = new Matrix(1);
            xii[0] = xi;
            Matrix yi = Interp1(x, y, xii);
            return yi[0];
        }
        public static Matrix Interp1(Matrix x, Matrix y, Matrix xi)
        {
            // x is read flat in either orientation; each row of y pairs with one x-value, and
            // every column of y is interpolated separately.
            if (x.Count != y.rowCount)
                throw new Exception("Dimension mismatch vector X during interpolation");
            Matrix result = new Matrix(xi.Count, y.colCount);
            for (int i = 0; i < result.rowCount; i++)
            {
                for (int j = 0; j < result.colCount; j++)
                {
                    // No extrapolation: xi must lie within [x[0], x[last]], which assumes x is
                    // ascending.
                    if (xi[i] < x[0])
                        throw new Exception("Xi-value smaller than all values in X");
                    if (xi[i] > x[x.Count - 1])
                        throw new Exception("Xi-value greater than all values in X");

                    int first = 0; // set by the loop below
                    // first is the lowest index whose x-value is at least xi; the range check
                    // guarantees that one exists.
                    for (int k = 0; k < x.Count; k++)
                        if (x[k] >= xi[i])
                        {
                            first = k;
                            break;
                        }
                    // last is the bracket's lower end. When xi equals x[0], first and last are
                    // both 0 and y is returned directly, avoiding a zero-width division. With x
                    // {0,1}, y {5,10} and xi 0.11: first = 1, last = 0, so 5 + 0.11 * 5 = 5.55.
                    int last = Math.Max(0, first - 1);
                    if (last == first)
                        result[i, j] = y[last, j];
                    else
                        result[i, j] = y[last, j] + (xi[i] - x[last]) * (y[first, j] - y[last, j]) / (x[first] - x[last]);
                }

            }
            return result;
        }

        public static Matrix Interp2(Matrix x, Matrix y, Matrix z, Matrix xi, Matrix yi)
        {
            // Result rows follow yi and columns follow xi; Length allows either vector
            // orientation.
            Matrix result = new Matrix(yi.Length, xi.Length);
            for (int i = 0; i < result.rowCount; i++)
            {
                for (int j = 0; j < result.colCount; j++)
                {
                    if (xi[j] < x[0])
                        throw new Exception("Xi-value smaller than all values in X");
                    if (xi[j] > x[x.Count - 1])
                        throw new Exception("Xi-value greater than all values in X");
                    if (yi[i] < y[0])
                        throw new Exception("Yi-value smaller than all values in Y");
                    if (yi[i] > y[y.Count - 1])
                        throw new Exception("Yi-value greater than all values in Y");

                    // Brackets yi in y the same way Interp1 brackets its x.
                    int yFirst = 0; // set by the loop below
                    for (int k = 0; k < y.Count; k++)
                        if (y[k] >= yi[i])
                        {
                            yFirst = k;
                            break;
                        }
                    int yLast = Math.Max(0, yFirst - 1);
                    int xFirst = 0; // set by the loop below
                    for (int k = 0; k < x.Count; k++)
                        if (x[k] >= xi[j])
                        {
                            xFirst = k;
                            break;
                        }
                    int xLast = Math.Max(0, xFirst - 1);
                    double x0 = x[xLast];
                    double x1 = x[xFirst];
                    double y0 = y[yLast];
                    double y1 = y[yFirst];
                    // z is indexed [y position, x position]: its rows follow y and its columns
                    // follow x.
                    double z00 = z[yLast, xLast];
                    double z10 = z[yFirst, xLast];
                    double z01 = z[yLast, xFirst];
                    double z11 = z[yFirst, xFirst];

                    double zy0 = z00;
                    double zy1 = z10;

                    // First interpolates along x on both bracketing y rows, skipping the division
                    // when xi equals x[0].
                    if (xLast != xFirst)
                    {
                        zy0 = z00 + (xi[j] - x0) * (z01 - z00) / (x1 - x0);
                        zy1 = z10 + (xi[j] - x0) * (z11 - z10) / (x1 - x0);
                    }

                    // Then interpolates between those two results along y. Example: x {0,10}, y
                    // {0,1}, z rows {0,10} and {20,30}, xi 5, yi 0.5: zy0 = 5, zy1 = 25, result =
                    // 15.
                    if (yLast != yFirst)
                        result[i, j] = zy0 + (yi[i] - y0) * (zy1 - zy0) / (y1 - y0);
                    else
                        result[i, j] = zy0;
                }
            }
            return result;
        }
        #endregion Sum, SumCols, MeanCols, Interpolation

        #region Dimensions
        public int RowCount { get { return rowCount; } }
        public int ColCount { get { return colCount; } }
        /// <summary>
        /// The larger dimension, so a vector gives its element count in either orientation.
        /// </summary>
        public int Length { get { return Math.Max(rowCount, colCount); } }
        #endregion Dimensions
        public void MultiplyThis(double x)
        {
            for (int i = 0; i < Count; i++)
                this[i] = this[i] * x;
        }
        public void insRows(Matrix m, int row)
        {
            // The inserted block must match the column count; m's rows are placed before row,
            // which is clamped to 0..rowCount.
            if (m.colCount != colCount)
                throw new Exception("Matrix '" + m.name + "' must have the same number of colums");
            row = System.Math.Min(System.Math.Max(row, 0), rowCount);

            List<double> help = new List<double>(m.rowCount);
            for (int i = 0; i < m.rowCount; i++)
                help.Add(0.0);
            //insert rows in all columns and overwrite them with the passed data

            for (int col = colCount - 1; col >= 0; col--)
            {
                // Columns are handled from last to first so that insertions never shift the
                // offsets of columns still to be processed, which use the old stride. For [a b; c
                // d] with [e f] at row 1, data goes [a,c,b,d] → [a,c,b,f,d] → [a,e,c,b,f,d],
                // giving rows a b / e f / c d.
                data.InsertRange(col * rowCount + row, help);
                for (int i = 0; i < m.rowCount; i++)
                    data[col * rowCount + row + i] = m.data[col * m.rowCount + i];
            }

            // Updated only after all columns are done, because the loop needed the old stride.
            rowCount = rowCount + m.RowCount;
        }


        /// <summary>
        /// combine n elements in one element of the returned matrix with the mean value
        /// </summary>
        /// <param name="n">Number to be blocked to one </param>
        /// <returns></returns>
        public Matrix blockmean(int n)
        {
            // A block larger than the row count throws via error(); n = 0 instead fails on the
            // integer division below.
            if (n > rowCount) error("Blockmean: block > rowcount");
            // Integer division drops the trailing rows: 5 rows with n = 2 give 2 rows, and row 4
            // is ignored.
            int newRowCount = rowCount / n;
            Matrix m = new Matrix(newRowCount, colCount, name);
            for (int col = 0; col < colCount; col++)
            {
                int rowNewBlock = 0;
                for (int i = 0; i < newRowCount; i++)
                {
                    double sum = 0;
                    for (int j = 0; j < n; j++)
                    {
                        // Block i covers rows i*n to i*n + n - 1. For column {1,3,5,7} with n = 2
                        // the means are 2 and 6.
                        sum = sum + this[i * n + j, col];
                    }
                    m[rowNewBlock, col] = sum / n;
                    rowNewBlock++;
                }
            }
            return m;
        }





    }
}
