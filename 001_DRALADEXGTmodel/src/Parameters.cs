/*
 * Reads named settings from a plain text file in which the relevant lines have the form 'name:
 * value'. The base Parameter class scans the file for its key and keeps the raw text. Each typed
 * subclass runs that lookup from its constructor, converts the text, or uses the given default and
 * prints a notice, and then exposes the result through Value or Values. GHfun adds inclusive range
 * checks that either throw or hand back an error message.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace GTLib
{
    public class Parameter
    {
        protected string name;
        protected string strValue;
        private string filename;
        protected NumberFormatInfo useDecimalPoint;

        public Parameter(string _name, string _filename)
        {
            name = _name;
            filename = _filename;

            // Set-up (system dependent) format for points/decimalseparators
            CultureInfo ci = CultureInfo.InstalledUICulture;
            // Clone gives a writable copy of the culture's number format, so the decimal separator
            // can be forced without changing the shared culture object.
            useDecimalPoint = (NumberFormatInfo)ci.NumberFormat.Clone();
            // With '.' as the separator, '0.25' parses as a quarter even where the installed
            // culture expects a comma.
            useDecimalPoint.NumberDecimalSeparator = ".";
        }

        public bool find()
        {
            // The file is opened anew on every lookup, and a missing file makes this constructor
            // throw rather than return false.
            StreamReader inFile = new StreamReader(filename);
            string line;

            while ((line = inFile.ReadLine()) != null)
            {
                if (!line.Contains(":")) // Skip comment or other lines
                    continue;

                char[] separator = { ':' };
                // Limiting the split to two parts keeps colons inside the value: 'dir: C:\data'
                // gives key 'dir' and value 'C:\data'.
                string[] spl = line.Split(separator, 2);

                // Keys match after trimming, with a case-sensitive comparison, and the first
                // matching line wins, so later duplicates are ignored.
                if ((spl[0].Trim() == name))
                {
                    strValue = spl[1].Trim();
                    inFile.Close();
                    return true;
                }
            }

            inFile.Close();
            return false;
        }
    }

    public class DoubleParameter : Parameter
    {
        private double value;

        public DoubleParameter(string _name, double _default, string _filename)
            : base(_name, _filename)
        {
            find(_default);
        }

        private void find(double _default)
        {
            // An entry that is present but not numeric makes Double.Parse throw instead of falling
            // back to the default.
            if (find())
                value = Double.Parse(strValue, useDecimalPoint);
            else
            {
                value = _default;
                Console.WriteLine("Parameter " + name + " not found. Defaultvalue used ({0})", value);
            }
        }

        public double Value
        {
            get { return value; }
        }
    }

    public class IntParameter : Parameter
    {
        private int value;

        public IntParameter(string _name, int _default, string _filename)
            : base(_name, _filename)
        {
            find(_default);
        }

        private void find(int _default)
        {
            // Convert.ToInt32 uses the current culture and accepts whole numbers only, so '3.0'
            // throws.
            if (find())
                value = Convert.ToInt32(strValue);
            else
            {
                value = _default;
                Console.WriteLine("Parameter " + name + " not found. Defaultvalue used ({0})", value);
            }
        }

        public int Value
        {
            get { return value; }
        }
    }

    public class BoolParameter : Parameter
    {
        private bool value;

        public BoolParameter(string _name, bool _default, string _filename)
            : base(_name, _filename)
        {
            find(_default);
        }

        private void find(bool _default)
        {
            if (find())
            {
                // Allow 'yes'/'no' to be parsed into bool
                string s = strValue;
                // Convert.ToBoolean accepts only true/false text, ignoring case, so 'yes' is first
                // rewritten to 'True' and 'no' to 'False'.
                s = s.Replace("yes", "True");
                s = s.Replace("no", "False");
                value = Convert.ToBoolean(s);
            }
            else
            {
                value = _default;
                Console.WriteLine("Parameter " + name + " not found. Defaultvalue used ({0})", value);
            }
        }

        public bool Value
        {
            get { return value; }
        }
    }

    public class StringParameter : Parameter
    {
        private string value;

        public StringParameter(string _name, string _default, string _filename)
            : base(_name, _filename)
        {
            find(_default);
        }

        private void find(string _default)
        {
            if (find())
                value = strValue;
            else
            {
                value = _default;
                Console.WriteLine("Parameter " + name + " not found. Defaultvalue used ({0})", value);
            }
        }

        public string Value
        {
            get { return value; }
        }
    }

    public class DoubleArrayParameter : Parameter
    {
        private double[] values;

        public DoubleArrayParameter(string _name, string _default, string _filename)
            : base(_name, _filename)
        {
            // The default arrives as text and goes through the same parse as a file value, so '1
            // 2' yields {1, 2}.
            find(_default);
        }

        private void find(string _default)
        {
            if (find())
                parse(strValue);
            else
            {
                parse(_default);
                Console.WriteLine("Parameter " + name + " not found. Defaultvalue used ({0})", _default);
            }
        }

        private void parse(string str)
        {
            char[] separator = { ' ', '\t' };
            // RemoveEmptyEntries lets runs of spaces or tabs separate values, e.g. '1.0  2.5\t3'
            // gives {1.0, 2.5, 3}, and an empty string gives a zero-length array.
            string[] spl = str.Split(separator, StringSplitOptions.RemoveEmptyEntries);

            List<double> buf = new List<double>();
            foreach (string s in spl) buf.Add(Convert.ToDouble(s, useDecimalPoint));
            values = new double[buf.Count];
            buf.CopyTo(values);
        }

        public double[] Values
        {
            get { return values; }
        }
    }

    public static class GHfun
    {
        /// <summary>
        /// Throws an exception with an errormessage if value out of bounds
        /// </summary>
        public static void exitIfOutOfRange(double lowerBound, double upperBound, double value, string varName)
        {
            // Bounds are inclusive: a value equal to either bound passes, e.g. the range (0, 100)
            // accepts 100 and rejects 100.1.
            if ((value > upperBound) | (value < lowerBound))
            {
                string errTxt = String.Format("Variable {0} having value {1} is out of range, being ({2}, {3})", varName, value, lowerBound, upperBound);
                throw new Exception(errTxt);
            }
        }

	/// <summary>
	    /// Returns true and an errormessage in str if value out of bounds
	    /// </summary>
	    public static bool ErrostrIfOutOfRange(double lowerBound, double upperBound, double value, string varName, out string str)
	    {
	        // Returns true when the value is out of range, the reverse of a success flag, and the
	        // out string is empty when the value is within bounds.
	        if ((value > upperBound) | (value < lowerBound))
	        {
	            str = String.Format("Variable {0} having value {1} is out of range, being ({2}, {3})", varName, value, lowerBound, upperBound);
	            return true;
	        }
	        else
	        {
	            str = "";
	            return false;
	        }
	        
	    }
    }
}
