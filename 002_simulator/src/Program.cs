/*
 * Deletes any leftover klaar.dat, builds the model from the ini file named by the first argument
 * or modelpar.ini, runs it, and then creates klaar.dat again, empty.
 */
using System;

using System.IO;
using GTLib;

namespace Simulatiemodel
{
    class Program
    {
        static void Main(string[] args)
        {
            glob.baseDir = AppDomain.CurrentDomain.BaseDirectory;
            if (File.Exists(glob.baseDir + "klaar.dat" ))
                File.Delete(glob.baseDir + "klaar.dat");
            String m_infile = "modelpar.ini";
            if (args.Length > 0)
                m_infile = args[0];
            Model model = new Model(m_infile);
            model.run();
            StreamWriter sw = new StreamWriter(glob.baseDir + "klaar.dat");        // Bestand om aan EROS te melden dat het klaar is
            sw.Close();
        }

    }
}
