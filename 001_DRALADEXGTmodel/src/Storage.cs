using System;
using System.IO;

namespace GTLib
{
    /// <summary>
    /// Storage for interval data with missing values
    /// Values are stored in a file
    /// Data can be returned in any interval smaller than original
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Each row of data holds one interval of the storage year; column 0 is the running mean
        /// and column 1 the number of values averaged into it.
        /// </summary>
        private string name;
        private string fileName;
        private int year;
        private DateTime refTime;
        private int interval;
        /// <summary>
        /// With interval 3600 this is 8760 rows in a normal year and 8784 in a leap year. Integer
        /// division drops any remainder of the year.
        /// </summary>
        private int count; // Number of intervals per year
        private int edgeTolerance; // Interpolate around starttime and endtime, if 1 interval available near <edgeTolerance> seconds from start/endtime
        private double maxMissing; // Allow this fraction of missing values when interpolating between start and endtime
        private Matrix data = null; // one row for each interval. 2 colums: 1 = Values, 2 = Number of values

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="interval">interval in seconds at which storage is updated</param>
        /// <param name="name">Name of storage object</param>
        /// <param name="year">Baseyear for saved file name</param>
        public Storage(int interval, string name, int year, int edgeTolerance, double maxMissing)
        {
            this.interval = interval;
            this.name = name;
            this.year = year;
            this.edgeTolerance = edgeTolerance;
            // maxMissing is passed as a percentage and kept as a fraction, so 20 becomes 0.2.
            this.maxMissing = maxMissing/100;

            // The row count depends on the year, so files of leap and normal years differ in
            // length. load() rejects a file whose row count is not this value.
            if (DateTime.IsLeapYear(year))
                count = (366 * 24 * 3600) / interval;
            else
                count = (365 * 24 * 3600) / interval;

            refTime = new DateTime(year, 1, 1);
            fileName = getFileName(name, year);
            load();
        }

        private int getIndex(DateTime refTime, DateTime time)
        {
            // Floors toward minus infinity, so times before refTime give negative indices. With
            // interval 3600, 01:30 on 1 January gives 1.5, which floors to index 1.
            return Convert.ToInt32(Math.Floor(time.Subtract(refTime).TotalSeconds / interval));
        }

        /// <summary>
        /// Folds one value into the running mean of its interval, so the time must fall inside the
        /// storage year. Example: a mean of 10 from 2 values plus 13 gives (20+13)/3 = 11 with a
        /// count of 3.
        /// </summary>
        public void add(DateTime time, double value)
        {
            int ind = getIndex(refTime,time);
            data[ind, 0] = (data[ind, 0] * data[ind, 1] + value) / (data[ind, 1] + 1);
            data[ind, 1]++;
        }

        /// <summary>
        /// Returns values from starttime to endtime inclusive at step interv seconds, taking the
        /// rows it needs from the previous or next year. It returns null when an edge or the
        /// missing fraction fails.
        /// </summary>
        public Matrix get(DateTime starttime, DateTime endtime, int interv)
        {
            int ind_start = getIndex(refTime,starttime);
            int ind_end = getIndex(refTime,endtime); // Index of last used
            int end_count = ind_end+1;
            // When rows of another year are inserted, work on a copy so the own-year matrix keeps
            // count rows for save() and later calls.
            Matrix d = (ind_start < 0 || end_count > count) ? data.Clone() : data; // Own year stays as it is

            // Data from previous year needed? Load it
            if (ind_start < 0)
            {
                Matrix prev = load(year - 1);
                d.insRows(prev, 0);
                // After the previous year's rows are prepended, both indices are shifted so they
                // point into the combined matrix. Only one preceding year is added.
                ind_start += prev.RowCount;
                ind_end += prev.RowCount;
            }

            // Data from following year needed? Load it
            if (end_count > count)
                d.insRows(load(year + 1), d.RowCount);

            // Insert data for all intervals containing data
            Matrix d_q = d.GetRows(ind_start, ind_end);

            // Fix edges, subset data
            int nSmoothFromEdge = Math.Min(edgeTolerance / interval + 1, d_q.RowCount);
            // A count of 0 marks an interval with no data. The nearest available value within the
            // tolerance is copied to the edge so interpolation has an anchor at both ends.
            if (d_q[0, 1] <= 0)
            {
                // nSmoothFromEdge includes the edge row itself: edgeTolerance 7200 with interval
                // 3600 gives 3 rows.
                for (int ii = 0; ii < nSmoothFromEdge; ii++)
                    if (d_q[ii, 1] > 0)
                    {
                        d_q[0, 0] = d_q[ii,0];
                        d_q[0, 1] = d_q[ii, 1];
                        break;
                    }
                // Failed if first interval still missing
                if (d_q[0, 1] <= 0)
                {
                    error("Insufficient data around startdate");
                    return null;
                }
            }
            int ii_end = d_q.RowCount - 1;
            if (d_q[ii_end, 1] <= 0)
            {
                for (int ii = ii_end; ii > ii_end - nSmoothFromEdge; ii--)
                    if (d_q[ii, 1] > 0)
                    {
                        d_q[ii_end, 0] = d_q[ii, 0];
                        d_q[ii_end, 1] = d_q[ii, 1];
                        break;
                    }
                if (d_q[ii_end, 1] <= 0)
                {
                    error("Insufficient data around enddate");
                    return null;
                }
            }

            // Allow at most maxMissing fraction of missing data to return valid values
            int n = 0;
            for (int ii = 0; ii < d_q.RowCount; ii++) if (d_q[ii, 1] > 0) n++;
            // This runs after the edge fill, so filled edges count as present. With 100 rows and
            // maxMissing 0.2, at least 80 rows need data.
            if (Convert.ToDouble(n) / d_q.RowCount < (1.0 - maxMissing))
            {
                error(String.Format("more than {0}/% missing data", (maxMissing * 100)));
                return null;
            }

            // Subset and interpolate missing values (assume no discontinuties)
            Matrix t_Obs = new Matrix(n);
            Matrix v_Obs = new Matrix(n);
            n = 0;
            for (int ii = 0; ii < d_q.RowCount; ii++)
                if (d_q[ii, 1] > 0) // There is actually a value here
                {
                    // Observation times are in row units of the combined matrix, the same units as
                    // t_Out.
                    t_Obs[n] = ind_start + ii;
                    v_Obs[n] = d_q[ii, 0];
                    n++;
                }

            if (interv <= interval) // Interpolate to finer intervals
            {
                // fillOut is integer division, so interv should divide interval evenly.
                int fillOut = interval / interv;
                // (rows-1)*fillOut+1 points, so the last point lands exactly on the last row.
                // Example: 3 rows at 3600 s with interv 900 gives 9 points, 0.25 rows apart.
                Matrix t_Out = new Matrix(d_q.RowCount * fillOut - fillOut + 1);
                for (int ii = 0; ii < t_Out.Length; ii++)
                    t_Out[ii] = ind_start + ii * Convert.ToDouble(interv) / interval;
                return Matrix.Interp1(t_Obs, v_Obs, t_Out);
            }
            else // Need averages
            {
                Matrix t_Out = new Matrix(d_q.RowCount);
                for (int ii = 0; ii < t_Out.Length; ii++)
                    t_Out[ii] = ind_start + ii;
                // Interpolates at whole rows, then averages blocks of interv/interval rows, for
                // example 24 hourly rows per day for interv 86400.
                return Matrix.Interp1(t_Obs, v_Obs, t_Out).blockmean(interv / interval);
            }
        }

        private void error(string msg)
        {
            Console.WriteLine("Storage '{0}' {1}: {2}", name, year, msg);
        }

        /// <summary>
        /// Get filename from name of storage and year
        /// </summary>
        /// <param name="name"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        private string getFileName(string name, int year)
        {
            // For year 2010 and name "T" this gives "storage2010_T.txt". The path is relative, so
            // it resolves against the current working directory.
            return String.Format("storage{0}_{1}.txt", year, name);
        }
        
        /// <summary>
        /// (Re-) load data into matrix from file
        /// </summary>
        private void load()
        {
            // The existing matrix object is reused, so a reload replaces its contents in place.
            if (data == null)
                data = new Matrix(String.Format("Storage data of '{0}' {1}", name, year));

            if (File.Exists(fileName))
            {
                data.Load(fileName);
                // A mismatch in interval is detected only through the row count.
                if (data.RowCount != count)
                    throw new Exception(String.Format("Storage object tries to load '{0}' which has a different interval", fileName));
            }
            else
            {
                // Without a file, the year starts empty. add() relies on new rows starting at a
                // count of 0.
                data.Resize(count, 2);
            }
            // Loaded
            Console.WriteLine("{0} loaded", fileName);
        }

        /// <summary>
        /// Load year into new matrix
        /// </summary>
        /// <param name="yr"></param>
        /// <returns></returns>
        private Matrix load(int yr)
        {
            // This mirrors load() but computes the row count for yr itself, because a neighbouring
            // year may have a different leap status.
            Matrix d = new Matrix(String.Format("Storage data of '{0}' {1}",name,yr));
            int c = 0;
            if (DateTime.IsLeapYear(yr))
                c = (366 * 24 * 3600) / interval;
            else
                c = (365 * 24 * 3600) / interval;

            string fn = getFileName(name, yr);

            if (File.Exists(fn))
            {
                d.Load(fn);
                if (d.RowCount != c)
                    throw new Exception(String.Format("Storage object tries to load '{0}' which has a different interval", fn));
            }
            else
            {
                d.Resize(c, 2);
            }
            return d;
        }

        /// <summary>
        /// Save current data to filename
        /// </summary>
        public void save()
        {
            data.Save(fileName, Matrix.SaveFormat.General); // Lets not use special format here - could come to be a large textfile.
            Console.WriteLine("{0} saved", fileName);
        }
    }
}
