/*
 * Simulates the heating and cooling plant that all compartments in afd share, one hour at a time.
 * The constructor reads plant sizes from the ini parameters, most of them divided by
 * BedrOppervlak, then builds the compartments and the target curve for the buffer fill. daily must
 * run before a day's hourly calls because it sets zonOp, zonOn and Model.werkdag, which
 * CalcSetpointsAndTimeDependentVariables reads. That method must in turn come before simulate,
 * because it sets WKKmoetAan. simulate sums the compartments' demands, splits the heat over the HT
 * buffer, the heat pump, the WK and the Ketel, and updates bufferVulling. It also adds to the
 * LaagwBuffer balance, which is settled at hour 23.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GTLib;

namespace Simulatiemodel
{
   public class Bedrijf
    {
        /// <summary>
        /// Needs at least one entry, because afd[0] is read directly in the constructor and in
        /// simulate; afd[1] is read only when Count is above 1.
        /// </summary>
        public List<Afdeling> afd;
        /// <summary>
        /// Column 0 holds hours and column 1 the target fill, in the units of maxBuffer;
        /// Table1(uur) looks up the target for the current hour.
        /// </summary>
        public Matrix vulcurve = new Matrix("vulcurve");
        /// <summary>
        /// Created only when Model.CO2inPaprika is set, and read only in that mode, so in the other
        /// mode it stays null without being touched.
        /// </summary>
        private Matrix WKprofiel;
        public double BedrOppervlak;
        public double PthWP;
        public double MaxPthWP;
        private double WPefficiency;
        public bool OokZomer;
        /// <summary>
        /// Starts at 4.0; simulate uses it before recomputing it, so each hour's heat pump
        /// electricity is based on the previous hour's COP.
        /// </summary>
        public double COP = 4.0;
        public double MaxPelekWK;
        public double PthermWK;
        public double MaxPthermWK = 0.0;
        public bool Pieklevering = false;
        public bool WKWP_gekoppeld = false;
        public double etaElek = 0.4;
        public double etaTherm = 0.55;
        public double CapAquif;
        public double Koudebuffer;
        public int Koelsyst;
        public double OppPerUnit;
        public double Koeltoren;
        /// <summary>
        /// Buffer content carried from hour to hour; simulate caps it at maxBuffer after each
        /// update.
        /// </summary>
        public double bufferVulling = 0.0;
        public double maxBuffer;
        public double Bufferruimte = 0.0;
        /// <summary>
        /// The fill that simulate keeps in the buffer instead of discharging it.
        /// </summary>
        public double gewensteVullingHTbuffer = 0.0;
        public double Tverdamper;
        public bool doseerPeriode = false;

        public double TempVerlWW;
        public double laagwOverschot;
        public double m3AquifIn = 0.0;
        public double MJAquifIn = 0.0;
        /// <summary>
        /// The default applies when afd[0] is a standaardKas; otherwise the constructor derives
        /// this value from the cooler datasheet.
        /// </summary>
        private double deltaTOntladen = 10.0;

        public int startCO2delay;
        public int stopCO2advance;
        public bool WKKmoetAan;

        public int zonOp;
        public int zonOn;

        //HT en W waardes van de aggregaten, PthWP en PthermWK staan overal op W/BO
        public double Pketel;
        public double Elekverbruik;
        public double Wvraag;
        public double Kvraag;
        public double KetelvoorCO2;
        public double WKKvoorCO2;        
        public double Pvernietig;
        private double actualMaxWPtherm;
        public double actualMaxPOntv;

        /// <summary>
        /// Daily sum of the hourly balances, converted and reset to zero at hour 23.
        /// </summary>
        private double LaagwBuffer = 0.0;
        public double TLaagwBuffer = 20.0;
        /// <summary>
        /// TempDebiet is the sum of flow times TLBKuit and Debiet the total flow, so their ratio
        /// gives the day's flow-weighted mean; both reset at hour 23.
        /// </summary>
        private double TempDebiet = 0.0;
        private double Debiet = 0.0;
        /// <summary>
        /// Recomputed only at hour 23 but added to Elekverbruik every hour, so the value from one
        /// settlement repeats until the next one.
        /// </summary>
        private double ElekAquif = 0.0;

        public int WKoverschotAquif;
        /// <summary>
        /// Kept between calls: when the first compartment's share lies between 0.75 and 1, simulate
        /// leaves the previous hour's value in place.
        /// </summary>
        private double Tvraag = 25.0;

        public LaagwEtmaalbuffer EtmBuffer;

        public Bedrijf(IniReader Param)
        {

            int nAfd = Param.ReadInteger("Algemeen", "Nafdeling");
            BedrOppervlak = Param.ReadDouble("HeatingSystem",  "BedrOppervlak", 2.0);
            // Example: BufferInh 100 and BedrOppervlak 2 give 100 × 4.18e6 × 50 / 10000 / 2 =
            // 1.045e6.
            maxBuffer = Param.ReadDouble("HeatingSystem", "BufferInh", 100) * 4.18e6 * 50.0 / 10000.0 / BedrOppervlak;

            if (Model.CO2inPaprika)
            {
                vulcurve.LoadCultureDependent(Path.Combine(glob.baseDir, "vulcurve.dat"));
                // The file's second column is in percent and is turned into an absolute fill, so
                // 40 becomes 0.4 × maxBuffer.
                for (int i = 0; i < vulcurve.RowCount; i++)
                    vulcurve[i, 1] = vulcurve[i, 1] / 100.0 * maxBuffer;
                WKprofiel = new Matrix("WKprofiel");
            }
            else
            {
                // The default curve is half full at hour 0, empty at t1, passes 10% and 90%, is
                // full at t2 and back to half at 24; daily then moves the four middle points.
                vulcurve.Resize(6, 2);
                double t1 = 6.0;
                double t2 = 18.0;

                vulcurve[0, 0] = 0.0; vulcurve[0, 1] = 0.5 * maxBuffer;
                vulcurve[1, 0] = t1; vulcurve[1, 1] = 0.0;
                vulcurve[2, 0] = t1 + 2.0; vulcurve[2, 1] = 0.1 * maxBuffer;
                vulcurve[3, 0] = t2 - 2.0; vulcurve[3, 1] = 0.9 * maxBuffer;
                vulcurve[4, 0] = t2; vulcurve[4, 1] = 1.0 * maxBuffer;
                vulcurve[5, 0] = 24.0; vulcurve[5, 1] = 0.5 * maxBuffer;
            }

            double relDuur = Param.ReadDouble("HeatingSystem", "startCO2delay", 0.0);
            double relTeind = Param.ReadDouble("HeatingSystem", "stopCO2advance", 0.0);
            // Rounded to whole hours because CalcSetpointsAndTimeDependentVariables compares them
            // with integer hours.
            startCO2delay = Convert.ToInt32(Math.Round(relDuur));
            stopCO2advance = Convert.ToInt32(Math.Round(relTeind));

            MaxPthWP = Param.ReadDouble("HeatingSystem",  "PthWP", 400) / BedrOppervlak / 10.0;
            // Without a heat pump, WPefficiency and OokZomer keep their defaults, and simulate
            // never recomputes COP.
            if (MaxPthWP > 0)
            {
                WPefficiency = Param.ReadDouble("HeatingSystem",  "WPrendement", 50.0) / 100.0;
                OokZomer = Convert.ToBoolean(Param.ReadInteger("HeatingSystem",  "OokZomer", 0));
            }

            MaxPelekWK = Param.ReadDouble("HeatingSystem",  "PelekWK", 100) / BedrOppervlak / 10.0;

            if (MaxPelekWK > 0)
            {
                // A value of 1 forces the WK on during piek hours; a value of 2 couples the WK and
                // the heat pump, so simulate starts the WK heat at zero; any other value enables
                // neither.
                int iPiekLevering = Param.ReadInteger("HeatingSystem",  "PiekLevering", 0);
                if (iPiekLevering == 1) Pieklevering = true;
                if (iPiekLevering == 2) WKWP_gekoppeld = true;
                etaElek = Param.ReadDouble("HeatingSystem",  "EtaElek", 40.0) / 100.0;
                etaTherm = Param.ReadDouble("HeatingSystem",  "EtaTherm", 55.0) / 100.0;
                // Example with the defaults: 100 / 2 / 10 = 5 electrical, then 5 / 0.4 × 0.55 =
                // 6.875 thermal.
                MaxPthermWK = (MaxPelekWK / etaElek) * etaTherm;

                //In teeltafhankelijke modus wordt het profiel uit een bestand gelezen.
                if (Model.CO2inPaprika)
                {
                    WKprofiel.LoadCultureDependent(Path.Combine(glob.baseDir, "WKprofiel.dat"));
                    // The profile replaces both peak modes, so they are cleared even if
                    // PiekLevering asked for one.
                    Pieklevering = false;
                    WKWP_gekoppeld = false;
                }
            }
            CapAquif = Param.ReadDouble("HeatingSystem",  "CapAquif", 200) / BedrOppervlak / 10000.0;
            double koudebuffer = Param.ReadDouble("HeatingSystem", "Koudebuffer", 500.0) / BedrOppervlak / 10000.0;
            // Example with the defaults: 500 / 2 / 10000 = 0.025 is below 3 × 0.01 = 0.03, so 0.03
            // is used.
            if (koudebuffer < CapAquif * 3.0) koudebuffer = CapAquif * 3.0;
            Tverdamper = Param.ReadDouble("HeatingSystem",  "Tverdamper", 8.0);
            TempVerlWW = Param.ReadDouble("HeatingSystem",  "TempVerlWW", 1.0);
            EtmBuffer = new LaagwEtmaalbuffer(koudebuffer, Tverdamper, CapAquif, TempVerlWW);
            Koeltoren = Param.ReadDouble("HeatingSystem",  "Koeltoren", 0.0);
            WKoverschotAquif = Param.ReadInteger("HeatingSystem",  "WKoverschotAquif", 0);
            actualMaxWPtherm = MaxPthWP;

            afd = new List<Afdeling>();
            for (int i = 0; i < nAfd; i++)
            {
                afd.Add(new Afdeling(Param, this, i));
            }

            // Takes 80% of the cooler datasheet value at (0.5, 4), minus Tverdamper and twice
            // TempVerlWW.
            if (!afd[0].standaardKas)
                deltaTOntladen = 0.8 * (afd[0].datasheetKoeler.Table1(0.5, 4) - Tverdamper - 2 * TempVerlWW);
        }


        public void daily(out double zonop, out double zonon)
        {
            double[] zonopon = Astro.ZonOpOn(Model.dag, 52);
            zonop = zonopon[0];
            zonon = zonopon[1];

            if (!Model.CO2inPaprika)
            {
                // Example: sun-up 6.3 with startCO2delay 1 and sun-down 19.7 with stopCO2advance 2
                // put points 1 and 4 at 7.3 and 17.7. Points 2 and 3 then fall at 7.3 + 0.25 ×
                // 10.4 = 9.9 and 7.3 + 0.75 × 10.4 = 15.1.
                vulcurve[1, 0] = zonopon[0] + startCO2delay;
                vulcurve[4, 0] = zonopon[1] - stopCO2advance;
                vulcurve[2, 0] = vulcurve[1, 0] + 0.25 * (vulcurve[4, 0] - vulcurve[1, 0]);
                vulcurve[3, 0] = vulcurve[1, 0] + 0.75 * (vulcurve[4, 0] - vulcurve[1, 0]);
            }

             
            int weekdag;

            // Uses the remainder of (dag − 1) / 7; remainders 0 and 1 are not werkdag. So dag 1
            // and dag 2 are not working days, while dag 3 is.
            Math.DivRem(Model.dag - 1, 7, out weekdag);
            if (weekdag > 1)
                Model.werkdag = true;
            else
                Model.werkdag = false;

            // Reads the outside temperature at hour 5 of the current day, counted from
            // Model.dagBeg.
            if (Weer.Tout((Model.dag - Model.dagBeg) * 24 + 5) < 5.0)
                gewensteVullingHTbuffer = maxBuffer * 0.8;
            else
                gewensteVullingHTbuffer = 0.0;

            zonOp = Convert.ToInt32(Math.Round(zonop));
            zonOn = Convert.ToInt32(Math.Round(zonon));

            // Cleared so that the first CO2 hour of the new day rebuilds the curve.
            doseerPeriode = false;
        }


        public void CalcSetpointsAndTimeDependentVariables(int i, int dag, int uur)
        {
            // piek is 1 only for hours 7 through 18 inclusive on a werkdag; Output uses it to
            // split bought and sold electricity.
            Model.piek[i] = 0;
            if ((uur >= 7) && (uur <= 18) && (Model.werkdag)) Model.piek[i] = 1;

            WKKmoetAan = false;
            if ((Model.piek[i] == 1) && (Pieklevering)) WKKmoetAan = true;

            if (Model.CO2inPaprika)
            {
                
                if (WKprofiel.Length > 1)
                {
                    // Any positive profile value for this hour forces the WK on; a profile of
                    // length 1 or less is ignored.
                    if (WKprofiel.Table1(uur) > 0.0) WKKmoetAan = true;
                }
            }
            // Check if during CO2 period:
            if ((uur >= zonOp + startCO2delay) && (uur < zonOn - stopCO2advance))
            {
                // Only the first hour inside the window rebuilds the curve, so its rise starts
                // from the fill at that moment; later hours reuse the same curve.
                if (!doseerPeriode)
                {
                    // Compute vulcurve
                    if (!Model.CO2inPaprika)
                    {
                        // Compute vulcurve for Stookmodel
                        vulcurve[0, 1] = maxBuffer * 0.5;
                        // Example: maxBuffer 1000 and fill 200 give points 200, 280, 920 and 1000.
                        vulcurve[1, 1] = bufferVulling;
                        vulcurve[2, 1] = bufferVulling + 0.1 * (maxBuffer - bufferVulling);
                        vulcurve[3, 1] = bufferVulling + 0.9 * (maxBuffer - bufferVulling);
                        vulcurve[4, 1] = maxBuffer;
                        vulcurve[5, 1] = maxBuffer * 0.5;
                    }
                    doseerPeriode = true;
                }
            }
            else
            {
                doseerPeriode = false;
            }
            if (doseerPeriode)
            {
                // The room is the curve target minus the current fill, never negative, and
                // dividing by 3600 turns the hourly amount into a per-second rate.
                Bufferruimte = Math.Max(0.0, vulcurve.Table1(uur) - bufferVulling) / 3600.0;
                if (Double.IsNaN(Bufferruimte)) Console.WriteLine("we hebben een NaN");
            }
        }


        /// <summary>
        /// Reads WKKmoetAan, which CalcSetpointsAndTimeDependentVariables sets for the same hour; i
        /// is used only to close the datafile on the last row.
        /// </summary>
        public void simulate(int i, int uur)
        {
            double bufferUit = 0.0;
            Pketel = 0.0;
            PthWP = 0.0;
            Elekverbruik = 0.0;
            Wvraag = 0.0; Kvraag = 0.0; KetelvoorCO2 = 0.0; WKKvoorCO2 = 0.0;

            double Pwarmteafgifte = 0.0;

            for (int j = 0; j < afd.Count; j++)
            {
                Elekverbruik += afd[j].relFractie * (afd[j].Plamp + afd[j].PpompenEnVent);
                Wvraag += afd[j].relFractie * afd[j].Pverw;
                Kvraag += afd[j].relFractie * (afd[j].PLatentKoeler + afd[j].PVbKoeler);
                KetelvoorCO2 += afd[j].relFractie * afd[j].KetelvoorCO2;
                WKKvoorCO2 += afd[j].relFractie * afd[j].WKKvoorCO2;
            }

            // When forced on, the WK heat is the value that matches 40 electrical, for example 40
            // / 0.4 × 0.55 = 55, capped at MaxPthermWK. Otherwise it follows the larger of the CO2
            // need and the heat that matches current electricity use.
            if (WKKmoetAan) PthermWK = Math.Min((40.0 / etaElek) * etaTherm, MaxPthermWK);
            else PthermWK = Math.Min(MaxPthermWK, Math.Max(WKKvoorCO2, Elekverbruik / etaElek * etaTherm));

            // In coupled mode the WK heat starts at zero here and is skipped in the shortfall
            // top-up below.
            if (WKWP_gekoppeld) PthermWK = 0.0;

            double Pktmp2 = 0.0;


            // HEATING HIGH TEMPERATURE BUFFER
            if ((Wvraag > 0.0) || (Pktmp2 > 0))
            {
                // Discharges only the fill above gewensteVullingHTbuffer, and at most the demand
                // left after the Ketel and WK; a negative result is clamped to zero.
                if (bufferVulling > gewensteVullingHTbuffer) bufferUit = Math.Min(Wvraag - KetelvoorCO2 - PthermWK - Pktmp2, (bufferVulling - gewensteVullingHTbuffer) / 3600.0);
                if (Double.IsNaN(bufferUit)) Console.WriteLine("we hebben een NaN in de PBufferUit");
                if (bufferUit < 0.0) bufferUit = 0.0;

                // Then we decide the heat pump thermal output level
                // PthWP in W/m2 floor
                PthWP = Math.Min(actualMaxWPtherm, Math.Max(Pktmp2, Wvraag - bufferUit - PthermWK - KetelvoorCO2));

                // then control overall min setpoint temp per zone
                if (PthWP > 0.0)
                {
                    double lowFractionHeating = afd[0].Pverw * afd[0].relFractie / PthWP; //share of the heat pump output taken by the first compartment
                    double threshold = 0.75; //low fraction

                    // A share above 1 means the first compartment alone exceeds the heat pump
                    // output, so its setpoint is used directly, as with a single compartment.
                    if (lowFractionHeating > 1 || afd.Count == 1)
                        Tvraag = afd[0].TverwAanv;
                    else
                    {

                        //Tvraag: average setpoint of the high-temperature system.
                        if (lowFractionHeating < threshold)
                        {
                            if (afd[1].Pverw * afd[1].relFractie > 1.0)
                            {
                                // check is the second compartment's share of the remaining output,
                                // capped at 1. Example: a setpoint of 35 in afd[1] gives
                                // checkUpper 40 and checkDiff 2; with check at 1 the result is
                                // max(afd[0] setpoint, 32).
                                double check = Math.Min(1.0, afd[1].Pverw * afd[1].relFractie / ((1.0 - lowFractionHeating) * PthWP));
                                double checkUpper = Math.Min(80.0, Math.Max(30.0, 30.0 + (afd[1].TverwAanv - 30.0) * 2.0));
                                double checkDiff = Math.Min(2.0, checkUpper - 30.0);
                                Tvraag = Math.Max(afd[0].TverwAanv, 30.0 + checkDiff * check);
                            }
                        }
                    }

                    // This floor also keeps the COP denominator below positive whenever Tverdamper
                    // is under 25.
                    if (Tvraag < 25.0) Tvraag = 25.0;

                    Elekverbruik += PthWP / COP;

                }
                // Recomputed so the WK follows electricity use that now includes the heat pump,
                // still capped at MaxPthermWK.
                PthermWK = Math.Min(MaxPthermWK, Math.Max(PthermWK, Elekverbruik / etaElek * etaTherm));

                // The shortfall left after the buffer, heat pump, WK and CO2 Ketel; laagwOverschot
                // is the heat pump output above the total demand.
                double PthwpSqUit = Wvraag - KetelvoorCO2 - PthermWK - PthWP - bufferUit;
                laagwOverschot = Math.Max(0.0, PthWP - Wvraag);

                Pketel = KetelvoorCO2;

                //Mengkraan control here
                if (PthwpSqUit > 0.0)
                {
                    // The shortfall first raises the WK to MaxPthermWK, except in coupled mode,
                    // and whatever remains goes to the Ketel.
                    if (!WKWP_gekoppeld)
                        PthermWK += Math.Min(MaxPthermWK - PthermWK, PthwpSqUit);
                    PthwpSqUit = Wvraag - KetelvoorCO2 - PthermWK - PthWP - bufferUit;
                    Pketel = KetelvoorCO2 + PthwpSqUit;
                }

                // Heat produced beyond demand, never negative; it is added to the buffer below.
                Pwarmteafgifte = Math.Max(0.0, PthermWK + (PthWP - laagwOverschot) + Pketel + bufferUit - Wvraag);
            }
            else
            {
                // With no demand, all WK heat and CO2 Ketel heat counts as surplus for the buffer.
                Pwarmteafgifte = PthermWK + KetelvoorCO2;
                Pketel = KetelvoorCO2;
            }



            // Example: Tvraag 32, Tverdamper 8 and WPefficiency 0.5 give 305 / 24 × 0.5 ≈ 6.35,
            // which is used in the next hour.
            if (MaxPthWP > 0.0)
                COP = (Tvraag + 273.0) / (Tvraag - Tverdamper) * WPefficiency;


            // Update HT Buffer
            bufferVulling = bufferVulling + (Pwarmteafgifte - bufferUit) * 3600.0;

            // Check if buffer is overfull
            Pvernietig = 0.0;
            double deltapWK = 0.0;
            if (bufferVulling > maxBuffer)
            {
                // The overflow becomes a rate. It is added to the LaagwBuffer balance when
                // WKoverschotAquif is positive, and counted as Pvernietig otherwise.
                if (WKoverschotAquif > 0) deltapWK = (bufferVulling - maxBuffer) / 3600.0; else Pvernietig = (bufferVulling - maxBuffer) / 3600.0;
                bufferVulling = maxBuffer;
            }

            // UPDATE LL Buffer STATUS
            LaagwBuffer += Kvraag - PthWP * (COP - 1) / COP + deltapWK;

            // The LaagwBuffer balance adds cooling demand and subtracts the heat pump's source
            // heat, PthWP × (COP − 1) / COP. Here the afd[0] circulation flow and the
            // flow-weighted TLBKuit are also summed for the day.
            if (afd[0].Koelwatercirc > 0.0)
            {
                TempDebiet += afd[0].TLBKuit * afd[0].Koelwatercirc;
                Debiet += afd[0].Koelwatercirc;
            }

            // Settles the day: the balance summed over 24 hours becomes MJAquifIn, a volume
            // m3AquifIn and ElekAquif with cop 3. After that, the daily sums restart.
            if (uur == 23)
            {
                TLaagwBuffer = Tverdamper + deltaTOntladen;
                double cop = 3.0;
                if (LaagwBuffer <= 0.0)
                {
                    // A negative balance uses deltaTOntladen; MJAquifIn and m3AquifIn are then
                    // negative, and the leading minus makes ElekAquif positive.
                    MJAquifIn = LaagwBuffer * 3600.0 / 1000000.0 / 24.0;
                    m3AquifIn = MJAquifIn / deltaTOntladen / 4.18;
                    ElekAquif = -m3AquifIn / 3600 * 180000 * cop;
                }
                if (LaagwBuffer > 0.0)
                {
                    MJAquifIn = LaagwBuffer * 3600.0 / 1000000.0 / 24.0;
                    // A positive balance uses the day's mean TLBKuit, or Tverdamper +
                    // deltaTOntladen if no flow occurred. Example: mean 18, Tverdamper 8 and
                    // TempVerlWW 1 give a divisor of 8.
                    if (Debiet > 0) TLaagwBuffer = TempDebiet / Debiet;
                    m3AquifIn = MJAquifIn / (TLaagwBuffer - Tverdamper - 2 * TempVerlWW) / 4.18;
                    ElekAquif = m3AquifIn / 3600 * 180000 * cop;
                }
                LaagwBuffer = 0.0;
                Debiet = 0.0;
                TempDebiet = 0.0;
            }
            Elekverbruik += ElekAquif;


            if (Model.CO2inPaprika)
            {
                double Ppiek = 0.0;
                // Set only when the buffer is nearly empty: afd[0]'s heat demand for one hour, as
                // a percentage of maxBuffer.
                if (bufferVulling < 1.0)
                    Ppiek = (afd[0].Pverw * 3600) / maxBuffer * 100.0;

                afd[0].datafile.Write("{0:00.0}; {1:00.0}", (bufferVulling / maxBuffer * 100.0), Ppiek);
                afd[0].datafile.WriteLine(" ");

                // The datafile closes only when i reaches Datalog.data.RowCount − 1.
                if (i == Datalog.data.RowCount - 1) afd[0].datafile.Close();
            }
        }
    }
}
