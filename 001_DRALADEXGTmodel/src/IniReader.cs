/*
 * Loads all key=value lines of an ini file into one dictionary when it is constructed, then
 * answers typed lookups from it without reading the file again. Each Read method asks find for the
 * raw text. On a miss find may log, and the method returns its own default. On a hit the text is
 * parsed only then, so a value that does not parse throws at the Read call that asks for it, not
 * while loading.
 */
using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;

namespace GTLib
{
    /// <summary>
    /// Reads a plain ini file: [Section] headers, key=value lines and ; comment lines.
    /// Section and key names match whatever their case; a missing key gives the default.
    /// </summary>
    public class IniReader
    {
        /// <summary>
        /// Keys are stored as section + "/" + key; lines before the first header get an empty
        /// section name.
        /// </summary>
        private Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool logging;
        private NumberFormatInfo useDecimalPoint;

        public IniReader(string file)
            : this(file, false)
        {
        }

        public IniReader(string file, bool logging)
        {
            this.logging = logging;
            CultureInfo ci = CultureInfo.InstalledUICulture;
            // Clone gives a writable copy in which only the decimal separator is forced to a
            // point, so ReadDouble reads "2.5" as 2.5 whatever the machine's culture.
            useDecimalPoint = (NumberFormatInfo)ci.NumberFormat.Clone();
            useDecimalPoint.NumberDecimalSeparator = ".";

            // Checked first so that the exception names the missing file.
            if (!File.Exists(file))
                throw new Exception(String.Format("Ini file {0} does not exist", file));
            read(file);
        }

        private void read(string file)
        {
            string section = "";
            foreach (string regel in File.ReadAllLines(file))
            {
                string line = regel.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                    section = line.Substring(1, line.Length - 2).Trim();
                else if (!line.StartsWith(";") && line.Contains("="))
                {
                    int pos = line.IndexOf('=');
                    // The split is at the first '=', so "a=b=c" gives key a and value "b=c";
                    // TryAdd keeps the first value of a repeated key in a section and ignores
                    // later ones.
                    values.TryAdd(section + "/" + line.Substring(0, pos).Trim(), line.Substring(pos + 1).Trim());
                }
            }
        }

        /// <summary>
        /// Returns true and the value in str if the key is found, otherwise reports the default
        /// </summary>
        private bool find(string section, string key, object _default, out string str)
        {
            if (values.TryGetValue(section + "/" + key, out str))
                return true;
            if (logging)
                Console.WriteLine("Parameter " + section + "/" + key + " not found. Defaultvalue used ({0})", _default);
            return false;
        }

        public int ReadInteger(string section, string key)
        {
            return ReadInteger(section, key, 0);
        }

        public int ReadInteger(string section, string key, int _default)
        {
            string str;
            if (find(section, key, _default, out str))
                return Convert.ToInt32(str);
            return _default;
        }

        public double ReadDouble(string section, string key, double _default)
        {
            string str;
            if (find(section, key, _default, out str))
                return Double.Parse(str, useDecimalPoint);
            return _default;
        }

        public bool ReadBoolean(string section, string key, bool _default)
        {
            string str;
            if (!find(section, key, _default, out str))
                return _default;
            // Convert.ToBoolean accepts only the words true and false, in any case, so 1 and 0 are
            // handled first; other text such as yes throws.
            if (str == "1" || str == "0")
                return str == "1";
            return Convert.ToBoolean(str);
        }

        public string ReadString(string section, string key, string _default)
        {
            string str;
            if (find(section, key, _default, out str))
                return str;
            return _default;
        }
    }
}
