using System;

namespace TelvaLio.OptodeSupport
{
	/// <summary>
	/// Turns an optode's phase angle and temperature into oxygen, from its two-point calibration
	/// and its sensor parameters. The phase's tangent follows the two-site model
	/// tan(dphi) / tan(dphi0) = f / (1 + K pO2) + (1 - f) / (1 + m K pO2), where tan(dphi0) changes
	/// with temperature by tt, K by kt and m by mt per kelvin. The calibration is held by reference,
	/// so changes made to it after SetCalibration take effect in the next calculation.
	/// </summary>
	public class TemperatureCompensator
	{
		/// <summary>Volume fraction of oxygen in dry air.</summary>
		private const double AirOxygenFraction = 0.20946;

		private const double StandardPressureMbar = 1013.25;

		private Parameters _parameters;
		private Calibration _calibration;

		public void SetParameters(Parameters parameters)
		{
			_parameters = parameters;
		}

		public Parameters GetParameters()
		{
			return _parameters;
		}

		public void SetCalibration(Calibration calibration)
		{
			_calibration = calibration;
		}

		/// <summary>
		/// Oxygen partial pressure in mbar.
		/// </summary>
		public double CalcOxygenPressureMbar(double temperature, double dphi)
		{
			// K at the 100 % point follows from the quenching seen there under the air's pO2.
			double air100 = AirOxygenPressure(_calibration.T100_, _calibration.totalPressure_, _calibration.relHumidity_);
			double k100 = QuenchingTerm(_calibration.dphi100_, _calibration.T100_) / air100;
			double k = k100 * (1 + _parameters.kt * (temperature - _calibration.T100_));
			return QuenchingTerm(dphi, temperature) / k;
		}

		/// <summary>
		/// Oxygen in % of the partial pressure in water-saturated air at the given total pressure
		/// (mbar).
		/// </summary>
		public double CalcOxygenPercentAirSaturation(double temperature, double dphi, double pressure)
		{
			return 100.0 * CalcOxygenPressureMbar(temperature, dphi) / AirOxygenPressure(temperature, pressure, 100.0);
		}

		/// <summary>
		/// Oxygen in % of the total pressure (mbar), as in a gas.
		/// </summary>
		public double CalcOxygenPercentage(double temperature, double dphi, double pressure)
		{
			return 100.0 * CalcOxygenPressureMbar(temperature, dphi) / pressure;
		}

		/// <summary>
		/// Dissolved oxygen in µmol/L in water of the given salinity (PSU) under the total pressure
		/// (mbar).
		/// </summary>
		public double CalcOxygenPressureUMolar(double temperature, double dphi, double salinity, double pressure)
		{
			double vapour = WaterVapourPressure(temperature);
			double saturation = SaturationMicroMolar(temperature, salinity) * (pressure - vapour) / (StandardPressureMbar - vapour);
			return CalcOxygenPercentAirSaturation(temperature, dphi, pressure) / 100.0 * saturation;
		}

		/// <summary>
		/// K * pO2 at this phase and temperature: the positive root of the two-site model solved
		/// for it, with R = tan(dphi) / tan(dphi0(T)).
		/// </summary>
		private double QuenchingTerm(double dphi, double temperature)
		{
			double f = _parameters.f;
			double m = _parameters.m20 + _parameters.mt * (temperature - 20.0);
			double tan0 = Math.Tan(Radians(_calibration.dphi0_)) * (1 + _parameters.tt * (temperature - _calibration.T0_));
			double r = Math.Tan(Radians(dphi)) / tan0;

			// R m x² + (R (1 + m) - f m - 1 + f) x + R - 1 = 0
			double a = r * m;
			double b = r * (1 + m) - f * m - 1 + f;
			double c = r - 1;
			return (-b + Math.Sqrt(b * b - 4 * a * c)) / (2 * a);
		}

		/// <summary>
		/// Oxygen partial pressure (mbar) of air at this total pressure and relative humidity (%).
		/// </summary>
		private static double AirOxygenPressure(double temperature, double pressure, double humidity)
		{
			return AirOxygenFraction * (pressure - humidity / 100.0 * WaterVapourPressure(temperature));
		}

		/// <summary>
		/// Saturation vapour pressure of water in mbar (Magnus formula).
		/// </summary>
		private static double WaterVapourPressure(double temperature)
		{
			return 6.112 * Math.Exp(17.62 * temperature / (243.12 + temperature));
		}

		/// <summary>
		/// Oxygen in water in equilibrium with water-saturated air at 1013.25 mbar (Garcia and
		/// Gordon 1992, fit to the data of Benson and Krause; µmol per kg, taken per litre).
		/// </summary>
		private static double SaturationMicroMolar(double temperature, double salinity)
		{
			double ts = Math.Log((298.15 - temperature) / (273.15 + temperature));
			double lnC = 5.80818 + ts * (3.20684 + ts * (4.11890 + ts * (4.93845 + ts * (1.01567 + ts * 1.41575))))
				+ salinity * (-7.01211e-3 + ts * (-7.25958e-3 + ts * (-7.93334e-3 + ts * -5.54491e-3)))
				- 1.32412e-7 * salinity * salinity;
			return Math.Exp(lnC);
		}

		private static double Radians(double degrees)
		{
			return degrees * Math.PI / 180.0;
		}
	}
}
