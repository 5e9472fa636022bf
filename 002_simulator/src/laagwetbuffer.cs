/*
 * Tracks a day buffer of water split into a warm volume Vw at Tw and a cold volume Vk at Tk, which
 * together keep Vbuffer, plus an aquifer term. Storing heat moves water from the cold side to the
 * warm side and mixes the inlet temperature into Tw; taking heat out does the reverse; KoudeIn and
 * KoudeUit are the same moves seen from the cooling side. The Max methods bound the hourly power,
 * and BijwerkenAquifer shifts volume afterwards using the last direction flagged.
 */
using System;

namespace Simulatiemodel {
	public class LaagwEtmaalbuffer {
		public double Vw, Vk, Tw, Tk, Vbuffer, EInhoud = 0, CapAquif, TverlWW;
		public double drukvalAquifer = 3.5;
		bool stijgend = false;
		bool dalend = false;
		bool exist = false;
		string stijgdaal;

		public LaagwEtmaalbuffer(double _volume, double Tverd, double _CapAquif, double _TverlWW) {
			Vw = _volume / 2;
			Vk = _volume / 2;
			if (_volume > 0.001) exist = true;
			Tw = 18;
			Tk = Tverd;
			Vbuffer = _volume;
			CapAquif = _CapAquif;
			TverlWW = _TverlWW;
		}

		public bool aanwezig() {
			return exist;
		}
		public void disp() {
			stijgdaal = " ";
		}

		public double WarmteIn(double TwarmIn, double P) {
			if (TwarmIn < Tk) { Console.WriteLine(" WarmteIn Dit kan niet"); Console.ReadLine(); };
			EInhoud += P * 3600 / 1000000;
			// Volume moved per hour: P 1000 W, TwarmIn 40 and Tk 10 give 3,600,000/30/4,180,000 ≈
			// 0.029.
			double dW = P * 3600 / (TwarmIn - Tk) / 4180000;
			Tw = (Tw * Vw + TwarmIn * dW) / (Vw + dW);
			Vw += dW;
			Vk -= dW;
			stijgdaal = "stijgend";
			dalend = false;
			stijgend = true;
			return Tk;
		}
		public double WarmteUit(double TkouIn, double P) {
			stijgdaal = "dalend";
			if (TkouIn > Tw) { Console.WriteLine(" WarmteUIt Dit kan niet"); Console.ReadLine(); };
			dalend = true;
			stijgend = false;
			EInhoud -= P * 3600 / 1000000;
			double dW = P * 3600 / (Tw - TkouIn) / 4180000;
			Tk = (Tk * Vk + TkouIn * dW) / (Vk + dW);
			Vw -= dW;
			Vk += dW;
			return Tw;
		}
		public double KoudeIn(double TkouIn, double P) { return WarmteUit(TkouIn, P); }
		public double KoudeUit(double TwarmIn, double P) { return WarmteIn(TwarmIn, P); }

		public double MaxWarmteIn(double TwarmIn) {
			double capExBuffer = (Vbuffer - Vw) * (TwarmIn - Tk) * 4180000 / 3600;
			double capAquifer = CapAquif * (TwarmIn - Tk - 2 * TverlWW) * 4180000 / 3600;
			return capAquifer + capExBuffer;
		}
		public double MaxWarmteUit(double TkouIn) {
			// Heat can be taken out only while the warm side exceeds Tw > TkouIn and a twentieth
			// of the buffer, and at most a fifth of the buffer per call.
			if (Tw > TkouIn && Vw > Vbuffer / 20) {
				double captot = Math.Min(Vbuffer / 5, Vw) * (Tw - TkouIn) * 4180000 / 3600;

				double capAquifer = CapAquif * (Tw - TkouIn - 2 * TverlWW) * 4180000 / 3600;
				return capAquifer + captot;
			}
			else return 0;
		}
		public double MaxKouIn(double TkouIn) {
			double capExBuffer = (Vbuffer - Vk) * (Tw - TkouIn) * 4180000 / 3600;
			double capAquifer = CapAquif * (Tw - TkouIn - 2 * TverlWW) * 4180000 / 3600;
			return capAquifer + capExBuffer;
		}
		public double MaxKouUit(double TwarmIn) {
			if (TwarmIn > Tk && Vk > Vbuffer / 20) {
				double captot = Vk * (TwarmIn - Tk) * 4180000 / 3600;

				double capAquifer = CapAquif * (TwarmIn - Tk - 2 * TverlWW) * 4180000 / 3600;
				return capAquifer + captot;
			}
			else return 0;
		}

		public double BijwerkenAquifer(out double MJAquifIn) {
			// After a charging hour with the warm side above 80%, 40% of the volume returns to
			// cold and Tk moves halfway toward 9; discharging mirrors this toward 18.
			if (stijgend == true && Vw > Vbuffer * 0.8) {
				Vw -= Vbuffer * 0.4;
				Vk += Vbuffer * 0.4;
				Tk = (Tk + 9) / 2;
			}
			if (dalend == true && Vk > Vbuffer * 0.8) {
				Vk -= Vbuffer * 0.4;
				Vw += Vbuffer * 0.4;
				Tw = (Tw + 18) / 2;
			}
			MJAquifIn = 3;
			return 0;
		}
	}
}
