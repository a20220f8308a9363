// Stand-in for FirestingClientLib (see Simulation.cs): a simulated meter. It keeps the registers of
// each channel (settings, calibration, results, and the optode's memory with its factory and field
// calibration), takes calibration points from the sample, and computes each channel's measurement
// record: phase, temperatures, pressure and oxygen, the oxygen from its calibration registers.
using System;
using System.Collections.Generic;
using TelvaLio.OptodeSupport;

namespace FirestingClientLib
{
	public enum RegisterBank
	{
		Setting,
		Calibration,
		Result,
		Eeprom,
		FactoryCalibration,
		FieldCalibration
	}

	internal class Meter
	{
		// Register indices as the meter's firmware numbers them.
		private const int SettingTemperature = 0, SettingPressure = 1, SettingSalinity = 2, SettingLedIntensity = 4;
		private const int CalDphi0 = 0, CalDphi100 = 1, CalTemperatureLo = 2, CalTemperatureHi = 3, CalPressure = 4,
			CalHumidity = 5, CalPercentO2 = 7, CalTime = 8;
		private const int ResultPressure = 0, ResultTemperatureInternal = 1, ResultTemperatureExternal = 2;
		private const int EepromType = 0, EepromSerial = 1;
		private const int TemperatureExternal = -300000, TemperatureInternal = -299999, PressureInternal = -1;

		private readonly Dictionary<int, Dictionary<RegisterBank, Dictionary<int, int>>> _registers =
			new Dictionary<int, Dictionary<RegisterBank, Dictionary<int, int>>>();

		public Meter(int serial, int channelCount, bool legacy, string portName)
		{
			Serial = serial;
			ChannelCount = channelCount;
			IsLegacy = legacy;
			PortName = portName;
			for (int channel = 1; channel <= channelCount; channel++)
			{
				var banks = new Dictionary<RegisterBank, Dictionary<int, int>>();
				foreach (RegisterBank bank in Enum.GetValues(typeof(RegisterBank)))
				{
					banks[bank] = new Dictionary<int, int>();
				}
				banks[RegisterBank.Setting][SettingTemperature] = TemperatureExternal;
				banks[RegisterBank.Setting][SettingPressure] = PressureInternal;
				banks[RegisterBank.Setting][SettingLedIntensity] = 50;
				if (!legacy)
				{
					// An optode with its memory: type, serial number and a factory calibration in
					// the memory's units, also kept as its field calibration.
					banks[RegisterBank.Eeprom][EepromType] = 1;
					banks[RegisterBank.Eeprom][EepromSerial] = serial * 10 + channel;
					int[] factory = { 53000, 21000, 20000, 20000, 1013000, 100000, 0, 20950, 1700000000, 817, 106, -301, -70, 953 };
					for (int i = 0; i < factory.Length; i++)
					{
						banks[RegisterBank.FactoryCalibration][i] = factory[i];
						banks[RegisterBank.FieldCalibration][i < 9 ? i : i + 1] = factory[i];
						if (i < 9)
						{
							banks[RegisterBank.Calibration][i] = factory[i];
						}
					}
				}
				_registers[channel] = banks;
			}
		}

		public int Serial { get; }
		public int ChannelCount { get; }
		public bool IsLegacy { get; }
		public string PortName { get; }

		/// <summary>
		/// A first-generation meter has one port for all channels; an Opto-F meter one port per
		/// channel, named after it, found in the order 2, 4, 1, 3.
		/// </summary>
		public IEnumerable<Port> Ports
		{
			get
			{
				if (IsLegacy)
				{
					int[] channels = new int[ChannelCount];
					for (int i = 0; i < ChannelCount; i++)
					{
						channels[i] = i + 1;
					}
					return new[] { new Port(this, PortName, channels) };
				}
				var ports = new List<Port>();
				foreach (int channel in new[] { 2, 4, 1, 3 })
				{
					if (channel <= ChannelCount)
					{
						ports.Add(new Port(this, PortName + "_" + channel, new[] { channel }));
					}
				}
				return ports;
			}
		}

		public class Port
		{
			public Port(Meter meter, string name, int[] channels)
			{
				Meter = meter;
				Name = name;
				Channels = channels;
			}

			public Meter Meter { get; }
			public string Name { get; }
			public int[] Channels { get; }
		}

		public int GetRegister(int channel, RegisterBank bank, int index)
		{
			_registers[channel][bank].TryGetValue(index, out int value);
			return value;
		}

		public void SetRegister(int channel, RegisterBank bank, int index, int value)
		{
			_registers[channel][bank][index] = value;
		}

		public void MeasureAirPressure(int channel)
		{
			SetRegister(channel, RegisterBank.Result, ResultPressure, Milli(Simulation.AirPressure));
		}

		public void MeasureTemperature(int channel)
		{
			SetRegister(channel, RegisterBank.Result, ResultTemperatureExternal, Milli(Simulation.Temperature));
			SetRegister(channel, RegisterBank.Result, ResultTemperatureInternal, Milli(Simulation.InternalTemperature));
		}

		/// <summary>
		/// Stores the sample's phase, averaged over the repetitions, with the temperature as the
		/// 0 % point; the resting period between repetitions is not waited for.
		/// </summary>
		public void CalibrateLo(int channel, int repetitions)
		{
			SetRegister(channel, RegisterBank.Calibration, CalDphi0, Milli(AveragePhase(repetitions)));
			SetRegister(channel, RegisterBank.Calibration, CalTemperatureLo, Milli(Temperature(channel)));
		}

		/// <summary>
		/// Stores the sample's phase as the 100 % air saturation point, with its temperature,
		/// pressure, the humidity of saturated air and the time.
		/// </summary>
		public void CalibrateHi(int channel, int repetitions)
		{
			SetRegister(channel, RegisterBank.Calibration, CalDphi100, Milli(AveragePhase(repetitions)));
			SetRegister(channel, RegisterBank.Calibration, CalTemperatureHi, Milli(Temperature(channel)));
			SetRegister(channel, RegisterBank.Calibration, CalPressure, Milli(Pressure(channel)));
			SetRegister(channel, RegisterBank.Calibration, CalHumidity, Milli(100));
			SetRegister(channel, RegisterBank.Calibration, CalPercentO2, 20950);
			SetRegister(channel, RegisterBank.Calibration, CalTime, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
		}

		/// <summary>
		/// The channel's record: 14 values in thousandths (phase in m°, temperatures in m°C,
		/// pressure in µbar, oxygen in nmol/L, µbar, and thousandths of a percent).
		/// </summary>
		public Measurement Measure(int channel)
		{
			double phase = Simulation.Phase;
			double temperature = Temperature(channel);
			double pressure = Pressure(channel);
			double salinity = GetRegister(channel, RegisterBank.Setting, SettingSalinity) / 1000.0;
			TemperatureCompensator compensator = CalibratedCompensator(channel);
			MeasureAirPressure(channel);
			MeasureTemperature(channel);
			return new Measurement
			{
				ChannelId = channel,
				Dphi = Milli(phase),
				OxygenUMolar = Milli(compensator.CalcOxygenPressureUMolar(temperature, phase, salinity, pressure)),
				OxygenMBar = Milli(compensator.CalcOxygenPressureMbar(temperature, phase)),
				OxygenAirSaturation = Milli(compensator.CalcOxygenPercentAirSaturation(temperature, phase, pressure)),
				ExternalTemperature = Milli(Simulation.Temperature),
				InternalTemperature = Milli(Simulation.InternalTemperature),
				// The luminescence falls with quenching, as the phase's tangent does.
				SignalIntensity = Milli(GetRegister(channel, RegisterBank.Setting, SettingLedIntensity)
					* Math.Tan(phase * Math.PI / 180) / Math.Tan(Simulation.PhaseAt(0) * Math.PI / 180)),
				Pressure = Milli(pressure),
				OxygenPercentage = Milli(compensator.CalcOxygenPercentage(temperature, phase, pressure))
			};
		}

		private static double AveragePhase(int repetitions)
		{
			double sum = 0;
			for (int i = 0; i < repetitions; i++)
			{
				sum += Simulation.Phase;
			}
			return sum / repetitions;
		}

		/// <summary>
		/// The temperature the channel's setting selects: the external or internal sensor, or the
		/// value given (m°C).
		/// </summary>
		private double Temperature(int channel)
		{
			int setting = GetRegister(channel, RegisterBank.Setting, SettingTemperature);
			return setting == TemperatureExternal ? Simulation.Temperature
				: setting == TemperatureInternal ? Simulation.InternalTemperature
				: setting / 1000.0;
		}

		/// <summary>
		/// The pressure the channel's setting selects: the barometer or the value given (µbar).
		/// </summary>
		private double Pressure(int channel)
		{
			int setting = GetRegister(channel, RegisterBank.Setting, SettingPressure);
			return setting == PressureInternal ? Simulation.AirPressure : setting / 1000.0;
		}

		private TemperatureCompensator CalibratedCompensator(int channel)
		{
			var compensator = new TemperatureCompensator();
			compensator.SetParameters(Simulation.DefaultParameters());
			compensator.SetCalibration(new Calibration
			{
				dphi0_ = GetRegister(channel, RegisterBank.Calibration, CalDphi0) / 1000.0,
				dphi100_ = GetRegister(channel, RegisterBank.Calibration, CalDphi100) / 1000.0,
				T0_ = GetRegister(channel, RegisterBank.Calibration, CalTemperatureLo) / 1000.0,
				T100_ = GetRegister(channel, RegisterBank.Calibration, CalTemperatureHi) / 1000.0,
				totalPressure_ = GetRegister(channel, RegisterBank.Calibration, CalPressure) / 1000,
				relHumidity_ = GetRegister(channel, RegisterBank.Calibration, CalHumidity) / 1000.0
			});
			return compensator;
		}

		private static int Milli(double value)
		{
			return double.IsNaN(value) ? int.MinValue : (int)Math.Round(value * 1000);
		}
	}
}
