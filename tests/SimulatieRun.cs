using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using GTLib;

namespace Simulatiemodel.Tests
{
    // Runs the program as its own process in a fresh folder, the way a calling program does
    public class SimulatieRun
    {
        public string Map;
        public string Uitvoer;

        public SimulatieRun()
        {
            Map = Path.Combine(Path.GetTempPath(), "simrun" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Map);
            // The runtimeconfig file is needed for "dotnet" to start the dll from this folder.
            foreach (string f in new[] { "Simulatiemodel.dll", "GTLib.dll", "Simulatiemodel.runtimeconfig.json" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, f), Pad(f));
        }

        public string Pad(string naam)
        {
            return Path.Combine(Map, naam);
        }

        // The sample inputs that ship with the program
        public void Voorbeeldinvoer()
        {
            foreach (string patroon in new[] { "*.dat", "*.ini" })
                foreach (string f in Directory.GetFiles(AppContext.BaseDirectory, patroon))
                    File.Copy(f, Pad(Path.GetFileName(f)), true);
        }

        public void Schrijf(string naam, string tekst)
        {
            File.WriteAllText(Pad(naam), tekst);
        }

        public int Start(params string[] argumenten)
        {
            // The working folder is Map, so every relative file name the program uses lands there.
            ProcessStartInfo psi = new ProcessStartInfo("dotnet", argumenten.Prepend("Simulatiemodel.dll"));
            psi.WorkingDirectory = Map;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            using (Process p = Process.Start(psi))
            {
                // the input stays open, as at a console where nobody types: a run that waits for it is killed
                var uit = p.StandardOutput.ReadToEndAsync();
                var fout = p.StandardError.ReadToEndAsync();
                // After 60 s the run is killed rather than hanging the test.
                if (!p.WaitForExit(60000))
                    p.Kill();
                // Waits for the kill to finish and for the redirected output to be read to the
                // end; ExitCode is valid only after exit.
                p.WaitForExit();
                Uitvoer = uit.Result + fout.Result;
                return p.ExitCode;
            }
        }

        public Dictionary<string, double> Totals()
        {
            var totals = new Dictionary<string, double>();
            foreach (string regel in File.ReadAllLines(Pad("Totals.dat")))
            {
                // Each line must be "name;value"; a line without ";" throws here.
                string[] delen = regel.Split(';');
                double waarde;
                // A value that is not a number becomes NaN instead of failing the whole read; a
                // repeated name keeps its last value.
                if (!double.TryParse(delen[1], NumberStyles.Float, CultureInfo.InvariantCulture, out waarde))
                    waarde = double.NaN;
                totals[delen[0]] = waarde;
            }
            return totals;
        }

        public Matrix Lees(string naam)
        {
            Matrix m = new Matrix(naam);
            m.LoadCultureDependent(Pad(naam));
            return m;
        }

        // Hourly weather in the layout that Weer reads: Tout, RV, absolute humidity, Iglob, direct, diffuse, wind.
        // Tout follows the season around Tgem with amplitude Tseizoen (coldest in January) and the day by 3 degrees.
        public static string Weer(int dagen, double Tgem, double Tseizoen)
        {
            StringBuilder sb = new StringBuilder();
            for (int h = 0; h < dagen * 24; h++)
            {
                int uur = h % 24;
                // h / 24 is an integer day, so the season term is constant within a day and lowest
                // on day 0; the daily term is 0 at 9 and 21 h and +3 at 15 h. With Tgem 10 and
                // Tseizoen 8, day 0 at 15 h gives 10 - 8 + 3 = 5.
                double Tout = Tgem - Tseizoen * Math.Cos(2 * Math.PI * (h / 24) / 365) + 3 * Math.Sin(2 * Math.PI * (uur - 9) / 24);
                // Invariant culture keeps the decimal point whatever the machine's settings;
                // direct and diffuse are 0.4 and 0.6 of Iglob.
                sb.AppendLine(String.Format(CultureInfo.InvariantCulture, "{0:0.00} 80 0 {1:0.0} {2:0.0} {3:0.0} 4", Tout, Iglob(uur), Iglob(uur) * 0.4, Iglob(uur) * 0.6));
            }
            return sb.ToString();
        }

        // Global radiation [W/m2] in the generated weather: sun from 6 to 18 hours, 500 W/m2 at noon
        public static double Iglob(int uur)
        {
            // Hour 12 gives 500 and hour 7 gives 129.4; hours 6 and 18 would give 0 anyway.
            return (uur > 6 && uur < 18) ? Math.Round(500 * Math.Sin(Math.PI * (uur - 6) / 12), 1) : 0;
        }
    }
}
