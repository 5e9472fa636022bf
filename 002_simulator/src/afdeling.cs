/*
 * Models one greenhouse compartment hour by hour. The constructor reads its settings from an ini
 * section and from optional data tables. `daily` sets the leaf area and the light absorption
 * fractions. `CalcSetpointsAndTimeDependentVariables` sets the hourly setpoints, screens, lamp
 * power and minimum pipe power. `simulate` then balances soil, crop and air to find the heating,
 * ventilation, cooling, fogging, humidity and CO2 for that hour. The three calls must run in that
 * order, because `simulate` reads lai, the absorption fractions, sp, spVent, kdek, transPAR,
 * transNIR and Plamp set by the earlier two; results stay in public fields.
 */
using System;
using System.IO;
using GTLib;

namespace Simulatiemodel {
	public class Afdeling {
		/// <summary>
		/// Intercept and slope of a linear ventilation-against-temperature line, filled by
		/// updateVentFunction.
		/// </summary>
		double ventvochtmax, rcVentvocht;
		Bedrijf bedrijf;
		double SpDag, SpNacht;
		double PbandVent, VentTemp;
		public double kgCO2;
		double Lichtverh, LichtvBeg, LichtvTraject, RVMax, MinbTemp, SpCO2, IglobSchaduw, ToutScherm;
		int gewascode;
		double BasisVerdamping;
		public double relFractie;
		public bool Eschermdicht = false, Sschermdicht = false;
		/// <summary>
		/// Multipliers on the PAR and NIR light absorbed by the crop in simulate; they stay at 1
		/// here.
		/// </summary>
		private double absCanPAR = 1, absCanNIR = 1;
		bool Deksproeiers;
		double TransMax, maxVent, maxVentGesl, VOMinb, dTaanvoer, dTretour, WelekPerWverw;
		/// <summary>
		/// kgZuivereCO2 is the configured pure CO2 rate; maxZuiver is the cap used in the current
		/// hour, taken from it or from Zuiver.dat.
		/// </summary>
		private double kgZuivereCO2 = 0, maxZuiver = 0;
		double m3Perm2PersecPerW;
		public double BelInt;
		public double Tkas = 18.0;
		public double Plamp = 0;
		public double Tbodem;
		double Gooth, kWaarde, lekVentperMpsec;
		bool Escherm = false;
		/// <summary>
		/// alfabodem couples air and soil temperature in both Temp overloads and in the soil update
		/// in simulate.
		/// </summary>
		double alfabodem = 8.0001, BodemAbsorptieCoefficient = 0.5,
			transPAR_sch, transNIR_sch, Isolat_sch;
		/// <summary>
		/// Lamp permission per day (0..364) and per hour (0..23); both are allocated only when
		/// lighting is enabled.
		/// </summary>
		bool[] Belichtingsdag, Belichtingsuur;
		public Matrix datasheetKoeler;
		Matrix laiTabel;
		public double lai;
		double FoggingCap;
		double DrukvalPomp;
		public double PpompenEnVent = 0, PLatentKoeler = 0, PVbKoeler = 0, Pfogging = 0, foggingDose = 0;
		public double Pdeksproeiers = 0;
		bool Belichting;
		double IglobBelichtingUit;
		public double sp, spVent;
		Matrix ZuivereCO2;
		Matrix SpTabel;
		double kdek, transPAR, transNIR;
		public double TverwAanv, TverwRet, TkoelAanv, TkoelRet, Pminbuis, RV, Pverw, vent, ppm, Zuiver;
		double GewasAbsorptie, BodemAbsorptie;
		public double PgewasVb, PgewasLat, VochtafvoerBiBu, Koelwatercirc;
		public double CO2gift = 0;
		bool altijdGesloten = false;

		bool writeUurData = false;
		public double Assim = 0, Assim2 = 0, ppm2 = 350, KetelvoorCO2 = 0, WKKvoorCO2 = 0;
		public StreamWriter datafile;
		public bool standaardKas = true;
		public double TLBKuit = 20.0;


		public Afdeling(IniReader inifile, Bedrijf bedrijf, int index) {
			this.bedrijf = bedrijf;
			// Each compartment reads its own ini section, numbered from one: index 0 reads
			// "Afdeling1".
			var indexstr = String.Format("Afdeling{0}", index + 1);
			if (writeUurData | Model.CO2inPaprika)
				datafile = new StreamWriter(System.IO.Path.Combine(glob.baseDir, "data") + (index + 1) + ".out");

			relFractie = inifile.ReadDouble(indexstr, "relFractie", 1);
			Gooth = inifile.ReadDouble(indexstr, "Gooth", 5);
			kWaarde = inifile.ReadDouble(indexstr, "kWaarde", 6);
			TransMax = inifile.ReadDouble(indexstr, "Lichtdoorl", 80) / 100.0;
			// Leakage ventilation per m/s of wind, floored at an input of 0.5; the default 2.5
			// gives 2.5/4/3600, about 0.000174.
			lekVentperMpsec = Math.Max(inifile.ReadDouble(indexstr, "lekVent", 2.5), 0.5) / 4 / 3600;
			// Divided by 3600 and 10000 to match the per-second rates used in simulate: 180
			// becomes 0.000005.
			kgCO2 = inifile.ReadDouble(indexstr, "kgCO2", 180.0) / 3600.0 / 10000.0;
			kgZuivereCO2 = inifile.ReadDouble(indexstr, "kgZuivereCO2", 000.0) / 3600.0 / 10000.0;
			Escherm = Convert.ToBoolean(inifile.ReadInteger(indexstr, "Escherm", 1));
			transPAR_sch = inifile.ReadDouble(indexstr, "transPAR_Esch", 80) / 100;
			transNIR_sch = inifile.ReadDouble(indexstr, "transNIR_Esch", 80) / 100;
			Isolat_sch = inifile.ReadDouble(indexstr, "Isolat_Esch", 45) / 100;
			// Setpoints.dat supplies the setpoints when CO2inPaprika is set, and its cell [0,1]
			// starts soil and air temperature; otherwise both start at SpNacht.
			if (Model.CO2inPaprika) {
				SpTabel = new Matrix("SpTabel");
				SpTabel.LoadCultureDependent(Path.Combine(glob.baseDir, "Setpoints.dat"));
				Tbodem = SpTabel[0, 1];
				Tkas = Tbodem;
			}
			else {
				SpDag = inifile.ReadDouble(indexstr, "SpDag", 20.0);
				SpNacht = inifile.ReadDouble(indexstr, "SpNacht", 18.0);
				VentTemp = inifile.ReadDouble(indexstr, "VentTemp", 24.0);
				Tbodem = SpNacht;
				Tkas = Tbodem;
			}
			if (Model.CO2inPaprika) {
				ZuivereCO2 = new Matrix("ZuivereCO2");
				ZuivereCO2.LoadCultureDependent(Path.Combine(glob.baseDir, "Zuiver.dat"));
			}
			Lichtverh = inifile.ReadDouble(indexstr, "Lichtverh", 0);
			LichtvBeg = inifile.ReadDouble(indexstr, "LichtvBeg", 100);
			var LichtvEnd = inifile.ReadDouble(indexstr, "LichtvEnd", 300);
			// Width of the radiation range over which the light-dependent setpoint raise grows
			// from zero to full; the defaults give 200.
			LichtvTraject = LichtvEnd - LichtvBeg;
			PbandVent = inifile.ReadDouble(indexstr, "Pband", 4.0);
			maxVent = inifile.ReadDouble(indexstr, "maxVent", 100.0) / 3600;
			maxVentGesl = inifile.ReadDouble(indexstr, "maxVentGesl", 10.0) / 3600;
			RVMax = inifile.ReadDouble(indexstr, "RVMax", 85.0) / 100.0;
			MinbTemp = inifile.ReadDouble(indexstr, "MinbTemp", 0);
			SpCO2 = inifile.ReadDouble(indexstr, "SpCO2", 800);
			IglobSchaduw = inifile.ReadDouble(indexstr, "IglobSchaduw", 1000.0);
			ToutScherm = inifile.ReadDouble(indexstr, "ToutScherm", 8.0);
			gewascode = inifile.ReadInteger(indexstr, "Gewascode", 1);
			BasisVerdamping = 4.0;
			// Crop codes other than 1 to 3 keep the base transpiration of 4.0.
			switch (gewascode) {
				case 1: BasisVerdamping = 3.75; break;
				case 2: BasisVerdamping = 2.8; break;
				case 3: BasisVerdamping = 3.5; break;
			}
			VOMinb = inifile.ReadDouble(indexstr, "VOMinb", 0.2);
			Deksproeiers = Convert.ToBoolean(inifile.ReadInteger(indexstr, "Deksproeiers", 0));
			laiTabel = new Matrix("LAI");
			// The LAI table file is chosen by crop code, for example LAI1.dat for code 1.
			laiTabel.Load(Path.Combine(glob.baseDir, string.Format("LAI{0}.dat", gewascode)));

			var m2PerKoelunit = inifile.ReadDouble(indexstr, "m2PerKoelunit", 50.0);
			standaardKas = true;
			// Any value above 1 loads the cooler datasheet and clears standaardKas, which switches
			// on the cooler branches in simulate.
			if (m2PerKoelunit > 1) {
				datasheetKoeler = new Matrix("datasheetKoeler");
				datasheetKoeler.LoadCultureDependent(Path.Combine(glob.baseDir, "datasheetKoeler.dat"));
				standaardKas = false;
			}
			// Dividing by 60 turns the temperature difference at 60 W into a difference per watt:
			// 40/60 means supply water 40 degrees above Tkas at Pverw 60.
			dTaanvoer = inifile.ReadDouble(indexstr, "dTaanvoer_60W", 40.0) / 60;
			dTretour = inifile.ReadDouble(indexstr, "dTretour_60W", 25.0) / 60;
			m3Perm2PersecPerW = 1 / (dTaanvoer - dTretour) / 4180000;
			WelekPerWverw = inifile.ReadDouble(indexstr, "WelekPerWverw", 0.002);
			FoggingCap = inifile.ReadDouble(indexstr, "FoggingCap", 100.0) / 1000.0 / 3600.0;
			// A cap of -1 makes the check foggingDose < FoggingCap fail from the start, since the
			// dose begins at 0, so fogging never steps up in the ventilation loops.
			if (FoggingCap < 0.0000036) FoggingCap = -1;
			var BelichtingSchema = inifile.ReadInteger(indexstr, "BelichtingSchema", 0);
			Belichting = false;
			if (BelichtingSchema > 0) {
				Belichting = true;
				BelInt = inifile.ReadDouble(indexstr, "BelInt", 0.0);
				// Values above 300 are divided by 120, so 6000 becomes 50.
				if (BelInt > 300) BelInt /= 120;
				if (BelInt < 1) Belichting = false;
				if (Belichting) {
					Belichtingsdag = new bool[365];
					for (int i = 0; i < 365; i++)
						Belichtingsdag[i] = true;
					Belichtingsuur = new bool[24];
					for (int i = 0; i < 24; i++)
						Belichtingsuur[i] = true;
					IniReader belfile = new IniReader(Path.Combine(glob.baseDir, "Belschema.ini"));
					var belschemaStr = String.Format("Schema{0}", BelichtingSchema);
					IglobBelichtingUit = belfile.ReadDouble(belschemaStr, "IglobBelUit", 150.0);
					var savondsUit = belfile.ReadInteger(belschemaStr, "SavondsUit", 20);
					if (savondsUit == 24) savondsUit = 0;
					var savondsAan = belfile.ReadInteger(belschemaStr, "SavondsAan", 22);
					if (savondsAan == 24) savondsAan = 0;
					// Hours from SavondsUit up to SavondsAan are lamp-off, and 24 counts as 0.
					// When Uit is 12 or later and Aan is before 12, the off period wraps past
					// midnight: Uit 20, Aan 2 clears hours 20..23 and 0..1. The defaults 20 and 22
					// clear hours 20 and 21.
					if (savondsUit < 12) {
						for (int i = savondsUit; i < savondsAan; i++)
							Belichtingsuur[i] = false;
					}
					else {
						if (savondsAan < 12) {
							for (int i = savondsUit; i < 24; i++)
								Belichtingsuur[i] = false;
							for (int i = 0; i < savondsAan; i++)
								Belichtingsuur[i] = false;
						}
						else {
							for (int i = savondsUit; i < savondsAan; i++)
								Belichtingsuur[i] = false;
						}
					}
					var dagnrStart = belfile.ReadInteger(belschemaStr, "DagnrStartBel", 275);
					if (dagnrStart == 365) dagnrStart = 0;
					var dagnrStop = belfile.ReadInteger(belschemaStr, "DagnrStopBel", 90);
					if (dagnrStop == 365) dagnrStop = 0;
					// When the start day lies after the stop day, the lit season spans the year
					// end and only days stop..start-1 are off: the defaults 275 and 90 clear days
					// 90..274. Otherwise only days start..stop-1 are lit.
					if (dagnrStart > dagnrStop) {
						for (int i = dagnrStop; i < dagnrStart; i++)
							Belichtingsdag[i] = false;
					}
					else {
						for (int i = 0; i < dagnrStart; i++)
							Belichtingsdag[i] = false;
						for (int i = dagnrStop; i < 365; i++)
							Belichtingsdag[i] = false;
					}
				}
			}
		}

		public void daily(int dag, double zonop, double zonon) {
			lai = laiTabel.Table1(dag);
			// Crop absorption rises with LAI: lai 3 gives 1.1*exp(-0.2) ≈ 0.90, leaving soil
			// 0.5*(1-0.90) ≈ 0.05. lai 0 makes the exponent -infinity, so both fractions come out
			// as 0 and 0.5.
			GewasAbsorptie = 1.1 * Math.Exp(-0.6 / lai);
			BodemAbsorptie = BodemAbsorptieCoefficient * (1 - GewasAbsorptie);
		}

		public void CalcSetpointsAndTimeDependentVariables(int i, int dag, int uur) {
			// Cover conductance and transmissions are reset every hour, so the screen reductions
			// applied below never stack across hours.
			kdek = kWaarde;
			transPAR = TransMax * 0.5;
			transNIR = TransMax * 0.5;
			double LVerh = 0;
			// The window runs from one hour before sunrise to one hour after sunset. Strictly
			// between sunrise and sunset the day setpoint plus the light raise applies; in the
			// edge hours the mean of day and night applies.
			if ((uur >= bedrijf.zonOp - 1) && (uur <= bedrijf.zonOn + 1)) {
				if ((uur > bedrijf.zonOp) && (uur < bedrijf.zonOn)) {
					if (Weer.Iglob(i) > LichtvBeg)
						LVerh = Math.Min(1, (Weer.Iglob(i) - LichtvBeg) / (LichtvTraject)) * Lichtverh;
					sp = SpDag + LVerh;
				}
				else sp = (SpNacht + SpDag) / 2;

				Sschermdicht = false;
				// The shade screen closes above IglobSchaduw and multiplies both transmissions by
				// the screen values.
				if (Weer.Iglob(i) > IglobSchaduw) {
					transPAR *= transPAR_sch;
					transNIR *= transNIR_sch;
					Sschermdicht = true;
				}
				if (Model.CO2inPaprika) maxZuiver = ZuivereCO2.Table1(uur) / 3600 / 10000;
				else maxZuiver = kgZuivereCO2;
			}
			else {
				if (bedrijf.doseerPeriode) Console.WriteLine("hier zit iets fout met de stopCO2Advance");
				sp = SpNacht;
			}

			// With CO2inPaprika, table columns 2 and 1 for this hour replace spVent and sp; LVerh
			// is still added, and it is 0 outside the daytime hours.
			if (Model.CO2inPaprika) {
				spVent = SpTabel.Table1(uur, 2) + LVerh;
				sp = SpTabel.Table1(uur, 1) + LVerh;
			}
			else spVent = VentTemp;

			Eschermdicht = false;
			// The energy screen closes only when cold and nearly dark, and it cuts the cover
			// conductance by the insulation fraction: kWaarde 6 with 0.45 gives 3.3.
			if (Escherm && (Weer.Tout(i) < ToutScherm) && (Weer.Iglob(i) < 10)) {
				Eschermdicht = true;
				kdek *= 1 - Isolat_sch;
			}
			// Without a crop (lai at most 0.1001) the heating setpoint drops to 5, which also
			// overrides the table value.
			if (lai < 0.1001)
				sp = 5;

			Plamp = 0;
			if (Belichting && Belichtingsdag[dag]) {
				if (Belichtingsuur[uur]) Plamp = BelInt;
				if (Weer.Iglob(i) > IglobBelichtingUit) Plamp = 0;
			}
			// Minimum pipe heat: MinbTemp 40, sp 20 and VOMinb 0.2 give (40-20+2)*0.2*8 = 35.2,
			// and MinbTemp 0 gives 0. Above 100 W/m2 it fades linearly to 0 at 300, so Iglob 200
			// halves it to 17.6.
			Pminbuis = Math.Max(0, (MinbTemp - sp + 2) * VOMinb * 8);
			if (Weer.Iglob(i) > 100) Pminbuis = Math.Max(0, Pminbuis * (300 - Weer.Iglob(i)) / 200);
		}

		/// <summary>
		/// Steady-state air temperature as a weighted mean of soil, outside air and inputs. Soil is
		/// weighted by alfabodem, outside air by cover plus ventilation conductance, and the inputs
		/// (crop sensible heat, 35% of lamp power, Pcontrol) are added on top. kverw returns the
		/// total conductance, so a temperature shortfall can be turned into extra heat.
		/// </summary>
		private double Temp(double Pcontrol, double ventControl, double tout, out double kverw) {
			double Pin = PgewasVb + Plamp * 0.35 + Pcontrol;
			double Tin = alfabodem * Tbodem + ((kdek + ventControl * 1200) * tout) + Pin;
			double deler = alfabodem + (ventControl * 1200) + (kdek);
			double temp = Tin / deler;
			kverw = deler;
			return temp;
		}
		private double Temp(double Pcontrol, double ventControl, double tout) {
			double Pin = PgewasVb + Plamp * 0.35 + Pcontrol;
			double Tin = alfabodem * Tbodem + ((kdek + ventControl * 1200) * tout) + Pin;
			double deler = alfabodem + (ventControl * 1200) + (kdek);
			double temp = Tin / deler;
			return temp;
		}

		/// <summary>
		/// Moisture the air can take up at RVMax and temperature tkas, floored at 0.001 so that
		/// later divisions stay finite.
		/// </summary>
		double deltaXbibu(double tkas, double xout) {
			return Math.Max(0.001, Psychro.XVsatu(tkas) * RVMax - xout);
		}

		void updateVentFunction(double vochtflux, double xout) {
			double deltaXbibu1;
			double deltaXbibu2;

			deltaXbibu1 = deltaXbibu(sp, xout);
			deltaXbibu2 = deltaXbibu(spVent, xout);

			// Ventilation needed to remove vochtflux at sp and at spVent; rcVentvocht is the slope
			// between these two points.
			ventvochtmax = vochtflux / deltaXbibu1;
			var vvent = vochtflux / deltaXbibu2;
			rcVentvocht = (vvent - ventvochtmax) / (spVent - sp);
		}

		public void simulate(int i, int uur, int dag) {
			// Soil gains its fraction of transmitted sunlight and 55% of lamp power.
			var Qtrans = BodemAbsorptie * (Weer.Iglob(i) * (transPAR + transNIR) + Plamp * 0.55);
			// Crop absorption uses the PAR share plus 30% of lamp power and the NIR share plus 25%
			// of lamp power.
			var Qtransfab = GewasAbsorptie * (((Weer.Iglob(i) * transPAR + 0.3 * Plamp) * absCanPAR) + ((Weer.Iglob(i) * transNIR + 0.25 * Plamp) * absCanNIR));

			var Qbodem = alfabodem * (Tkas - Tbodem);

			// Explicit one-hour soil step that uses the previous hour's Tkas.
			Tbodem += (Qtrans + Qbodem) * 3600 / 510000;

			// Transpiration never falls below the crop base times LAI: lai 3 with crop 1 gives
			// 11.25 W. The rest of the absorbed radiation becomes sensible crop heat.
			PgewasLat = Math.Max(BasisVerdamping * lai, Qtransfab * 0.4);
			double gewasVerdamping = PgewasLat / 2450000;
			PgewasVb = Qtransfab - PgewasLat;
			double dchbib = Math.Max(0.001, Psychro.XVsatu(sp) * RVMax - Weer.XVout(i));
			// vFactor is the ventilation that removes the transpired water at sp and RVMax.
			double vFactor = gewasVerdamping / dchbib;
			double effektVent = Weer.Windsp(i) * lekVentperMpsec;
			double vgesl = Math.Max(effektVent, maxVentGesl);

			// altijdGesloten stays false as initialised, so in the dark (Iglob below 10) the upper
			// ventilation limit becomes maxVent.
			if (!altijdGesloten)
				if (Weer.Iglob(i) < 10) vgesl = maxVent;
			// Ventilation starts at what humidity control needs, at least the wind-driven leakage
			// and at most vgesl.
			double vent = Math.Min(vgesl, Math.Max(effektVent, vFactor));

			Pverw = Pminbuis;
			double kverw;

			Pfogging = 0;
			foggingDose = 0;
			Pdeksproeiers = 0;
			PVbKoeler = 0;
			PLatentKoeler = 0;
			Koelwatercirc = 0;
			// First solve with only the minimum pipe heat; any shortfall below sp is covered by
			// Pverw, using the conductance from Temp, and Tkas is then pinned at sp.
			Tkas = Temp(Pverw, vent, Weer.Tout(i), out kverw);
			if (Tkas < sp) {
				Pverw += kverw * (sp - Tkas);
				Tkas = sp;
			}

			bool lekventverhingd = false;
			double drukvalPomp = 0;

			//kas te warm?
			if (Tkas > sp + 1) // BIJN 1 graad tolerantie
			{
				if (Tkas < spVent) {
					// Between sp+1 and spVent, ventilation is lowered in 0.00014 steps toward
					// leakage to keep heat in. The loop stops early once the air can no longer
					// carry off the transpiration, and it flags this for the RV cap later.
					while (vent > effektVent) {
						vent -= 0.00014;
						if (vent < effektVent) vent = effektVent;
						Tkas = Temp(Pverw, vent, Weer.Tout(i));
						var VochtvragGewasV = Math.Max(0.001, Psychro.XVsatu(Tkas) * RVMax - Weer.XVout(i));
						if (VochtvragGewasV * vent < gewasVerdamping) {
							lekventverhingd = true;
							break;
						}
					}
				}
				TLBKuit = Tkas;
				if (Tkas > spVent) {
					// Roof sprinklers act above spVent plus the band. Their power follows the gap
					// between mean cover temperature and the outside wet-bulb, and it is scaled
					// down when it would push the air below spVent.
					if (Deksproeiers && (Tkas > spVent + PbandVent)) {
						double Tgem = (Tkas + Weer.Tout(i)) / 2.0;
						double twetbulb = Psychro.Twetbulb(Weer.Tout(i), Weer.RVout(i));
						Pdeksproeiers = kWaarde * (Tgem - twetbulb);
						if (Pdeksproeiers < 0) Pdeksproeiers = 0;
						Console.WriteLine(Pdeksproeiers);
						var tspd = Temp(Pverw - PVbKoeler - Pfogging - Pdeksproeiers, vent, Weer.Tout(i));
						if (tspd < spVent)
							Pdeksproeiers = Pdeksproeiers * (spVent - tspd) / (Tkas - tspd);
						else Tkas = tspd;
					}

					// Proportional band: the allowed temperature rises with vent/maxVent. spVent
					// 24, band 4 and vent at half of maxVent give 26.
					double vspvent = spVent + vent / maxVent * PbandVent;
					// Ventilation grows in 0.00028 steps until Tkas drops under the moving target
					// or vent passes maxVent. Meanwhile fogging grows in 0.0000028 steps whenever
					// the ventilated air can take more water than transpiration plus the current
					// fog.
					while (vent < vgesl) {
						vent += 0.00028;
						Tkas = Temp(Pverw - Pfogging - Pdeksproeiers, vent, Weer.Tout(i));
						var VochtvragGewasV = Math.Max(0.001, Psychro.XVsatu(Tkas) * RVMax - Weer.XVout(i));
						if (foggingDose < FoggingCap) {
							if (VochtvragGewasV * vent > gewasVerdamping + foggingDose) {
								foggingDose += 0.0000028;
								Pfogging = 2450000 * foggingDose;
							}
						}
						vspvent = spVent + vent / maxVent * PbandVent;
						if (Tkas < vspvent) break;
						if (vent > maxVent) break;
					}

					// The cooler load fraction steps by 0.05 up to 1 while the air is too warm.
					// Datasheet column 2 gives sensible power, column 1 minus column 2 gives
					// latent power, column 5 gives condensed water, and columns 6, 4 and 3 give
					// pump pressure drop, TLBKuit and water flow.
					if (!standaardKas) {
						double vSpKoeler = 0;
						while (Tkas > vspvent) {
							vSpKoeler += 0.05;
							if (vSpKoeler > 1.01) break;
							PVbKoeler = datasheetKoeler.Table1(vSpKoeler, 2);
							Tkas = Temp(Pverw - Pfogging - Pdeksproeiers - PVbKoeler, vent, Weer.Tout(i));
							VochtafvoerBiBu = deltaXbibu(Tkas, Weer.XVout(i)) * vent;
							// When ventilation plus cooler condensation remove more water than the
							// crop gives, fogging is raised to make up the difference.
							if (gewasVerdamping + Pfogging / 2450000 < VochtafvoerBiBu + datasheetKoeler.Table1(vSpKoeler, 5)) {
								Pfogging = (datasheetKoeler.Table1(vSpKoeler, 5) + VochtafvoerBiBu - gewasVerdamping) * 2450000;
							}
							PLatentKoeler = datasheetKoeler.Table1(vSpKoeler, 1) - PVbKoeler;
							vspvent = spVent + vSpKoeler * PbandVent;
						}
						foggingDose = Pfogging / 2450000;
						drukvalPomp = datasheetKoeler.Table1(vSpKoeler, 6);
						TLBKuit = datasheetKoeler.Table1(vSpKoeler, 4);
						Koelwatercirc = datasheetKoeler.Table1(vSpKoeler, 3);
					}
					// Last resort: more ventilation with a target that now starts a full band
					// above spVent and rises by half a band at maxVent. The cooler follows the
					// band position, capped at 4.
					while ((Tkas > vspvent) & (vent < maxVent)) {
						vent += 0.00028;
						Tkas = Temp(Pverw - Pfogging - Pdeksproeiers - PVbKoeler, vent, Weer.Tout(i));
						var VochtvragGewasV = Math.Max(0.001, Psychro.XVsatu(Tkas) * RVMax - Weer.XVout(i));
						if (foggingDose < FoggingCap) {
							if (VochtvragGewasV * vent > gewasVerdamping + foggingDose) {
								foggingDose += 0.0000028;
								Pfogging = 2450000 * foggingDose;
							}
						}
						vspvent = spVent + PbandVent + vent / maxVent * PbandVent / 2;
						if (!standaardKas) {
							double pbandtemp = Math.Min(4, (vspvent - spVent) / PbandVent);
							PVbKoeler = datasheetKoeler.Table1(pbandtemp, 2);
							PLatentKoeler = datasheetKoeler.Table1(pbandtemp, 1) - PVbKoeler;
							Tkas = Temp(Pverw - Pfogging - Pdeksproeiers - PVbKoeler, vent, Weer.Tout(i));
							VochtafvoerBiBu = deltaXbibu(Tkas, Weer.XVout(i)) * vent;
							if (gewasVerdamping + Pfogging / 2450000 < VochtafvoerBiBu + datasheetKoeler.Table1(pbandtemp, 5)) {
								Pfogging = (datasheetKoeler.Table1(pbandtemp, 5) + VochtafvoerBiBu - gewasVerdamping) * 2450000;
							}
							Koelwatercirc = datasheetKoeler.Table1(pbandtemp, 3);
						}
					}
				}
			}


			// Supply and return water temperatures lie above Tkas by the per-watt differences
			// times Pverw.
			TverwAanv = Tkas + Pverw * dTaanvoer;
			TverwRet = Tkas + Pverw * dTretour;
			PpompenEnVent = Pverw * WelekPerWverw + drukvalPomp;
			// Pump and fan power is subtracted from the heating only when heating exceeds the
			// minimum pipe load, and it is added to the cooler's sensible load.
			if (Pverw > Pminbuis) Pverw -= PpompenEnVent;
			if (PVbKoeler > 0) PVbKoeler += PpompenEnVent;

			VochtafvoerBiBu = deltaXbibu(Tkas, Weer.XVout(i)) * vent;
			// Humidity follows from the moisture balance of transpiration, fog and cooler
			// condensation over ventilation. Above 100% while ventilation was humidity-limited, it
			// is reported just over RVMax instead.
			RV = (((gewasVerdamping + (Pfogging - PLatentKoeler) / 2450000) / vent) + Weer.XVout(i)) / (Psychro.XVsatu(Tkas)) * 100;
			if ((RV > 100) && lekventverhingd)
				RV = RVMax * 100 + 0.5;

			// Direct PAR is global minus diffuse radiation, times the PAR transmission; diffuse
			// PAR also gets 30% of lamp power.
			double hulpvarApar = ((Weer.Iglob(i) - Weer.Idiff(i)) * transPAR);
			double hulpvarDpar = (Weer.Idiff(i) * transPAR + Plamp * 0.3);
			double sunElevationDegree = GTLib.Astro.Elevation(dag, uur) * 180 / Math.PI;
			if (Model.CO2inPaprika) sunElevationDegree = 20; //Also time of the day affects the photosynthesis

			double CO2 = 300; // Assimilation calculation is not sensitive to CO2 setpoint
			Assim = Photosynthesis.Assimilation(hulpvarApar, hulpvarDpar, sunElevationDegree, ppm, Tkas, lai, CO2);
			if (bedrijf.doseerPeriode) {
				double MaxPthermInWKCbuffer;
				// When the CHP must run its heat to the buffer is capped by 40/etaElek*etaTherm;
				// otherwise it is the buffer room, clamped to 0..MaxPthermWK. The rest of the
				// buffer room goes to the boiler buffer.
				if (bedrijf.WKKmoetAan)
					MaxPthermInWKCbuffer = Math.Min(40 / bedrijf.etaElek * bedrijf.etaTherm, bedrijf.MaxPthermWK);
				else MaxPthermInWKCbuffer = Math.Max(0, Math.Min(bedrijf.MaxPthermWK, bedrijf.Bufferruimte)); //De maximale therm.verm. in de WKCbuffer kan nooit hoger zijn dan de maximale WKCbuffer-vermogen

				double PthermInKCbuffer = Math.Max(0, bedrijf.Bufferruimte - MaxPthermInWKCbuffer);

				// CO2 available from flue gas for this heat, never more than the kgCO2 capacity.
				double Pheat = Math.Min(kgCO2, (PthermInKCbuffer + MaxPthermInWKCbuffer / bedrijf.etaTherm) / 31650000 * 1.78);
				// Concentration and assimilation depend on each other, so three fixed-point passes
				// are made. The first pass uses the light-only Assim from above. Above SpCO2 the
				// concentration is clamped and only the dose that holds SpCO2 is given.
				for (int itt = 0; itt < 3; itt++) {
					ppm = Math.Max(200.0, (Pheat + maxZuiver - Assim) / (vent * 0.0000018) + 350.0);
					if (ppm > SpCO2) {
						CO2gift = Math.Max(0, vent * (SpCO2 - 350.0) * 0.0000018 + Assim);
						ppm = SpCO2;
						ppm2 = ppm;
					}
					else CO2gift = Pheat + maxZuiver;
					if (double.IsNaN(ppm)) { Console.WriteLine("In de berekening van ppm's is een NaN opgetreden"); }
					Assim = Photosynthesis.Assimilation(hulpvarApar, hulpvarDpar, sunElevationDegree, ppm, Tkas, lai, CO2);
				}

				// Pure CO2 covers whatever flue gas cannot supply.
				Zuiver = Math.Max(0, CO2gift - Pheat);

				// The flue gas CO2 is split between CHP and boiler by running the heat-to-CO2
				// conversion backwards, each part capped by its buffer share.
				double PthermKeteluit = Math.Min(MaxPthermInWKCbuffer * 1.78 / 31650000 / bedrijf.etaTherm, CO2gift - Zuiver);
				WKKvoorCO2 = Math.Min(MaxPthermInWKCbuffer, (CO2gift - Zuiver) / 1.78 * 31650000 * bedrijf.etaTherm);
				KetelvoorCO2 = Math.Min(PthermInKCbuffer, (CO2gift - Zuiver - PthermKeteluit) / 1.78 * 31650000);
				if (Zuiver > maxZuiver * 1.01) Console.WriteLine("Deze Zuivere CO2dosering had ik niet verwacht");
				if (KetelvoorCO2 + WKKvoorCO2 > bedrijf.Bufferruimte * 1.05) {
					if (!bedrijf.WKKmoetAan)
						Console.WriteLine("De CO2 dosering houdt zich al op afdelingniveau onvoldoende in");
				}
			}
			else {
				CO2gift = 0;
				Zuiver = 0;
				WKKvoorCO2 = 0;
				KetelvoorCO2 = 0;
				// Without dosing, concentration follows from crop uptake alone; in the dark
				// (hulpvarDpar below 1) a small fixed source applies instead. The result is capped
				// at 1000.
				if (hulpvarDpar < 1) ppm = 0.000000555555555 / (vent * 0.0000018) + 350;
				else ppm = Math.Max(200, -Assim / (vent * 0.0000018) + 350);
				if (ppm > 1000) ppm = 1000;
			}
			if (Model.CO2inPaprika) {
				// ppm2 adds a small extra dose, and Assim2 gives the assimilation gain it would
				// bring.
				ppm2 = Math.Max(ppm, (CO2gift + 0.000000277777777778 - Assim) / (vent * 0.0000018) + 350);
				Assim = Photosynthesis.Assimilation(hulpvarApar, hulpvarDpar, sunElevationDegree, ppm, Tkas, lai, CO2);
				Assim2 = Photosynthesis.Assimilation(hulpvarApar, hulpvarDpar, sunElevationDegree, ppm2, Tkas, lai, CO2);
			}
			// writeUurData stays false as initialised, so this hourly file block does not run.
			// When it runs, it writes the header at i == 0 and closes the file at the last data
			// row.
			if (writeUurData) {
				if (i == 0) {
					datafile.WriteLine("%01-01-2007:01-01-2008");
					datafile.WriteLine("%(1) iglob [W]\n%(2) tout [oC]\n%(3) tkas [oC]\n%(4) rv [%]\n%(5) ppm [-]\n%(6) fvent [m3/uur]\n%(7) pverw [W]");
					datafile.WriteLine("%(8) pvbkoeler [W]\n%(9) platkoeler [W]\n%(10) elek [W]\n%(11) verdamping [W]\n%(12) fogging [W]\n%(13) co2rookg [kg/uur]\n%(14) co2zuiver [kg/uur]\n%(15) assim [kg/uur]");
				}
				datafile.Write("{0:000.} {1:000.0} ", Weer.Iglob(i), Weer.Tout(i));
				datafile.Write("{0:00.0} {1:000.0} ", Tkas, RV);
				datafile.Write("{0:0000.} {1:000.0} ", ppm, vent * 3600);
				datafile.Write("{0:0000.} {1:000.0} {2:000.0} ", Pverw, PVbKoeler, PLatentKoeler);
				datafile.Write("{0:00.00} {1:000.} {2:000.} ", PpompenEnVent, PgewasLat, Pfogging);
				datafile.Write("{0:0.0000} {1:0.0000} {2:0.00000}", CO2gift * 3600, Zuiver * 3600, Assim * 3600);
				datafile.WriteLine(" ");
				if (i == Datalog.data.RowCount - 1) datafile.Close();
			}
			if (Model.CO2inPaprika) {
				datafile.Write("{0:00.0}; {1:00.0}; {2:00.0}; {3:00.0}; {4:00.0};", (Weer.Iglob(i)), (Tkas), (sp), (spVent), (RV));
				datafile.Write("{0:0.}; {1:0.0}; ", ppm, vent * 3600);
								
				double y9 = WKKvoorCO2 / 31650000 / bedrijf.etaTherm * 1.78 * 3.6e7;
				// Boiler CO2 uses a fixed 0.95 efficiency here, while the CHP part uses
				// bedrijf.etaTherm.
				double y10 = KetelvoorCO2 / 31650000 / 0.95 * 1.78 * 3.6e7;

				double y4 = y9 + y10 + (Zuiver * 3.6e7);
				datafile.Write("{0:0.0}; {1:0.0}; {2:0.0}; {3:0.0}; {4:0.0}; {5:0.000}; {6:0.000}; ", y4, y9, y10, y9 + y10, Zuiver * 3.6e7, Assim*3.6e7, (Assim2-Assim)*3.6e9);
			}
		}
	}
}
