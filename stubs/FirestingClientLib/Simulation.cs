// Stand-in for FirestingClientLib, the native client library of the fibre-optic oxygen meters
// under the Firesting wrappers (Suite.Device.FirestingV2.Wrapper, and the first-generation
// wrapper in Suite.Device.Firesting): the sample that every simulated optode sits in, and the
// meters on their ports. Each optode's phase angle is the one at which its sensor chemistry gives
// the sample's oxygen level at the sample's temperature.
using System;
using System.Collections.Generic;
using TelvaLio.OptodeSupport;

namespace FirestingClientLib
{
	public static class Simulation
	{
		/// <summary>Temperature of the sample at the optodes' external sensors (°C).</summary>
		public static double Temperature = 20.0;

		/// <summary>Temperature inside the meters (°C).</summary>
		public static double InternalTemperature = 25.0;

		/// <summary>Air pressure at the meters' barometers (mbar).</summary>
		public static double AirPressure = 1013.0;

		/// <summary>Oxygen in the sample, in % air saturation.</summary>
		public static double AirSaturation = 100.0;

		/// <summary>
		/// The meters: a first-generation meter with four channels on one port, an Opto-F4 with one
		/// port per channel and an Opto-F1, in the order the ports are found.
		/// </summary>
		internal static readonly List<Meter> Meters = new List<Meter>
		{
			new Meter(2071, 4, true, "FS2071"),
			new Meter(1234, 4, false, "OPTO-F4-1234"),
			new Meter(5678, 1, false, "OPTO-F1-5678")
		};

		internal static readonly object Lock = new object();

		/// <summary>
		/// The optodes' sensor chemistry: phase angles of 53° without and 21° with air-saturated
		/// water at 20 °C, and the common sensor parameters.
		/// </summary>
		private static readonly TemperatureCompensator Chemistry = CreateChemistry();

		/// <summary>Phase angle (°) the optodes show now.</summary>
		public static double Phase
		{
			get { return PhaseAt(AirSaturation); }
		}

		/// <summary>Dissolved oxygen in the sample (µmol/L, fresh water).</summary>
		public static double OxygenMicroMolar
		{
			get { return Chemistry.CalcOxygenPressureUMolar(Temperature, Phase, 0, AirPressure); }
		}

		/// <summary>
		/// The phase at which the chemistry gives this air saturation, found by bisection: the
		/// oxygen it gives falls as the phase grows.
		/// </summary>
		internal static double PhaseAt(double airSaturation)
		{
			double low = 0.001;
			double high = 89.999;
			while (high - low > 1e-9)
			{
				double middle = (low + high) / 2;
				if (Chemistry.CalcOxygenPercentAirSaturation(Temperature, middle, AirPressure) > airSaturation)
				{
					low = middle;
				}
				else
				{
					high = middle;
				}
			}
			return (low + high) / 2;
		}

		internal static Parameters DefaultParameters()
		{
			return new Parameters { f = 0.817, m20 = 0.106, mt = -0.000301, tt = -0.0007, kt = 0.00953 };
		}

		private static TemperatureCompensator CreateChemistry()
		{
			var chemistry = new TemperatureCompensator();
			chemistry.SetParameters(DefaultParameters());
			chemistry.SetCalibration(new Calibration
			{
				dphi0_ = 53.0, T0_ = 20.0, dphi100_ = 21.0, T100_ = 20.0, totalPressure_ = 1013, relHumidity_ = 100
			});
			return chemistry;
		}
	}
}
