/*
 * Stores a year of hourly results in one shared matrix with 8760 rows and 29 columns: each row is
 * an hour and each column a quantity. Most quantities have an index method that returns their
 * column, plus a setter and getter that go through it. The remaining ones use a literal column,
 * and most of those have only a setter. The simulation writes values row by row, and Output reads
 * them back to sum totals and to pass column indexes to Matrix operations. kanalen writes a header
 * file that labels the columns.
 */
using GTLib;
using System.IO;

namespace Simulatiemodel
{
    public static class Datalog
    {
        /// <summary>
        /// Every accessor uses uur directly as the row, so callers pass a zero-based hour.
        /// </summary>
        public static Matrix data = new Matrix(8760, 29, "data");

        /// <summary>
        /// Column 0; index methods like this let callers such as Output pass a column number to
        /// Matrix operations.
        /// </summary>
        public static int tair()
        {
            return 0;
        }

        /// <summary>
        /// Setters overwrite the cell for that hour rather than adding to it.
        /// </summary>
        public static void setTair(int uur, double value)
        {
            data[uur, Datalog.tair()] = value;
        }

        public static double getTair(int uur)
        {
            return data[uur, Datalog.tair()];
        }

        public static int rvair()
        {
            return 1;
        }

        public static void setRVair(int uur, double value)
        {
            data[uur, Datalog.rvair()] = value;
        }

        public static double getRVair(int uur)
        {
            return data[uur, Datalog.rvair()];
        }

        public static int fvent()
        {
            return 2;
        }

        public static void setFvent(int uur, double value)
        {
            data[uur, Datalog.fvent()] = value;
        }

        public static double getFvent(int uur)
        {
            return data[uur, Datalog.fvent()];
        }

        public static int pkoel()
        {
            return 3;
        }

        public static void setPkoel(int uur, double value)
        {
            data[uur, Datalog.pkoel()] = value;
        }

        public static double getPkoel(int uur)
        {
            return data[uur, Datalog.pkoel()];
        }

        public static int pverw()
        {
            return 4;
        }

        public static void setPverw(int uur, double value)
        {
            data[uur, Datalog.pverw()] = value;
        }

        public static double getPverw(int uur)
        {
            return data[uur, Datalog.pverw()];
        }

        /// <summary>
        /// Column 5; Output samples it every 48 hours and also scans it for its minimum and
        /// maximum.
        /// </summary>
        public static int Eaquif()
        {
            return 5;
        }

        public static void setEaquif(int uur, double value)
        {
            data[uur, Datalog.Eaquif()] = value;
        }

        public static double getEaquif(int uur)
        {
            return data[uur, Datalog.Eaquif()];
        }

        public static int ElekWP()
        {
            return 6;
        }

        public static void setElekWP(int uur, double value)
        {
            data[uur, Datalog.ElekWP()] = value;
        }

        public static double getElekWP(int uur)
        {
            return data[uur, Datalog.ElekWP()];
        }

        /// <summary>
        /// Column 7, which kanalen labels htbuffer in J/m2.
        /// </summary>
        public static int HTbuffer()
        {
            return 7;
        }

        public static void setHTbuffer(int uur, double value)
        {
            data[uur, Datalog.HTbuffer()] = value;
        }
        public static double getHTbuffer(int uur)
        {
            return data[uur, Datalog.HTbuffer()];
        }

        public static int pketel()
        {
            return 8;
        }

        public static void setPketel(int uur, double value)  
        {
            data[uur, Datalog.pketel()] = value;
        }

        public static double getPketel(int uur)  
        {
            return data[uur, Datalog.pketel()];
        }

        /// <summary>
        /// Column 9; Output subtracts it from lamp, pump and heat pump electricity to get the net
        /// purchase.
        /// </summary>
        public static int elekWKK()
        {
            return 9;
        }

        public static void setElekWKK(int uur, double value)
        {
            data[uur, Datalog.elekWKK()] = value;
        }

        public static double getElekWKK(int uur)
        {
            return data[uur, Datalog.elekWKK()];
        }

        public static int elekPompenVent()
        {
            return 10;
        }

        public static void setElekPompenVent(int uur, double value)
        {
            data[uur, Datalog.elekPompenVent()] = value;
        }

        public static double getElekPompenVent(int uur)
        {
            return data[uur, Datalog.elekPompenVent()];
        }

        public static int elekLamp()
        {
            return 11;
        }

        public static void setElekLamp(int uur, double value)
        {
            data[uur, Datalog.elekLamp()] = value;
        }

        public static double getElekLamp(int uur)
        {
            return data[uur, Datalog.elekLamp()];
        }

        public static int WKKnaarKas()
        {
            return 12;
        }

        public static void setWKKnaarKas(int uur, double value)
        {
            data[uur, Datalog.WKKnaarKas()] = value;
        }

        public static double getWKKnaarKas(int uur)
        {
            return data[uur, Datalog.WKKnaarKas()];
        }

        public static int fogging()
        {
            return 13;
        }

        public static void setFogging(int uur, double value)
        {
            data[uur, Datalog.fogging()] = value;
        }

        public static double getFogging(int uur)
        {
            return data[uur, Datalog.fogging()];
        }

        public static int assim()
        {
            return 14;
        }

        public static void setAssim(int uur, double value)
        {
            data[uur, Datalog.assim()] = value;
        }

        public static double getAssim(int uur)
        {
            return data[uur, Datalog.assim()];
        }

        public static int ppm()
        {
            return 15;
        }

        public static void setPPM(int uur, double value)
        {
            data[uur, Datalog.ppm()] = value;
        }

        public static double getPPM(int uur)
        {
            return data[uur, Datalog.ppm()];
        }

        public static int co2gift()
        {
            return 16;
        }

        public static void setCO2gift(int uur, double value)
        {
            data[uur, Datalog.co2gift()] = value;
        }

        public static double getCO2gift(int uur)
        {
            return data[uur, Datalog.co2gift()];
        }

        /// <summary>
        /// Columns 17 to 22 are written through literal indexes and have no getter here.
        /// </summary>
        public static void setPlatent(int uur, double value)
        {
            data[uur, 17] = value;
        }
        public static void setIglob(int uur, double value)
        {
            data[uur, 18] = value;
        }
        public static void setStook(int uur, double value)
        {
            data[uur, 19] = value;
        }
        public static void setVent(int uur, double value)
        {
            data[uur, 20] = value;
        }

        /// <summary>
        /// Writes column 21 even though the name lacks a set prefix; kanalen labels this column
        /// volWB.
        /// </summary>
        public static void KbufferW(int uur, double value)
        {
            data[uur, 21] = value;
        }

        public static void bufferUit(int uur, double value)
        {
            data[uur, 22] = value;
        }

        /// <summary>
        /// Column 23 holds the heat pump thermal output, which Output reads for its histogram and
        /// its total.
        /// </summary>
        public static void setPthermWP(int uur, double value)
        {
            data[uur, Datalog.PthermWP()] = value;
        }

        public static int PthermWP()
        {
            return 23;
        }

        public static double getPthermWP(int uur)
        {
            return data[uur, Datalog.PthermWP()];
        }

        /// <summary>
        /// Column 24 is written by literal index, but unlike its neighbours it also has a getter.
        /// </summary>
        public static void setPvernietig(int uur, double value)
        {
            data[uur, 24] = value;
        }
        public static double getPvernietig(int uur)
        {
            return data[uur, 24];
        }
 
        /// <summary>
        /// Columns 25 and 26, which kanalen labels TempKz and TempWz.
        /// </summary>
        public static void KbufferT(int uur, double value)
        {
            data[uur, 25] = value;
        }

        public static void WbufferT(int uur, double value)
        {
            data[uur, 26] = value;
        }

        /// <summary>
        /// Column 27 comes last in Output's CO2inPaprika selection, labelled zuivereCO2.
        /// </summary>
        public static void setCO2Zuiver(int uur, double value)
        {
            data[uur, 27] = value;
        }

        /// <summary>
        /// Column 28, the last of the 29.
        /// </summary>
        public static int assimGesl()
        {
            return 28;
        }

        public static void setAssimGesl(int uur, double value)
        {
            data[uur, Datalog.assimGesl()] = value;
        }

        public static double getAssimGesl(int uur)
        {
            return data[uur, Datalog.assimGesl()];
        }



        /// <summary>
        /// Writes kanalen.out into glob.baseDir, so baseDir must be set first. In the full layout
        /// each %(n) label equals the column index + 1; for example, bufferUit in column 22 is
        /// (23).
        /// </summary>
        public static void kanalen()
        {
            StreamWriter outputFile  = new StreamWriter(Path.Combine(glob.baseDir, "kanalen.out"));
            outputFile.WriteLine("%01-01-2003:01-01-2004");
            // In CO2inPaprika mode the eleven labels follow the order of Output's column selection
            // rather than the matrix layout.
            if (Model.CO2inPaprika)
            {
                outputFile.WriteLine("%(1) tair [oC]");
                outputFile.WriteLine("%(2) grPerKg [gr/kg]");
                outputFile.WriteLine("%(3) buffer [%]");
                // The embedded \n puts two labels into one WriteLine call.
                outputFile.WriteLine("%(4) assim [kg/m2s]\n%(5) ppm [ppm]");
                outputFile.WriteLine("%(6) co2gift [kg/ha/uur]\n%(7) iglob [W/m2]");
                outputFile.WriteLine("%(8) spstook [oC]\n%(9) spvent [oC]");
                outputFile.WriteLine("%(10) pverw [W/m2]");
                outputFile.WriteLine("%(11) zuivereCO2 [kg/ha/uur]");
            }
            else
            {
                outputFile.WriteLine("%(1) tair [oC]\n%(2) rvair [%]\n%(3) fvent [m3/s]\n%(4) pkoel [W/m2]");
                outputFile.WriteLine("%(5) pverw [W/m2]\n%(6) eaquif [MJ]\n%(7) elekwp [W/m2]");
                outputFile.WriteLine("%(8) htbuffer [J/m2]\n%(9) pketel [W/m2]\n%(10) elekwkk [W/m2]");
                outputFile.WriteLine("%(11) elekpompvent [W/m2]\n%(12) lamp [W/m2]\n%(13) wkknaarkas [W/m2]");
                outputFile.WriteLine("%(14) fogging [kg/m2s]\n%(15) assim [kg/m2s]\n%(16) ppm [ppm]");
                outputFile.WriteLine("%(17) co2gift [kg/m2s]\n%(18) platent [W/m2]\n%(19) iglob [W/m2]");
                outputFile.WriteLine("%(20) spstook [oC]\n%(21) spvent [oC]\n%(22) volWB [m3]");
                outputFile.WriteLine("%(23) bufferuit [W/m2]\n%(24) pthwp [W/m2]\n%(25) pvernietig [W/m2]");
                outputFile.WriteLine("%(26) TempKz [oC]\n%(27) TempWz [oC]");
            }
            outputFile.Close();
        }
    }
}
