// Stand-in for FirestingClientLib (see Simulation.cs): the library's native interface. A Manager
// finds the meters' ports; a Device is one opened port, through which its channels' registers
// are read and written and measurements are taken. A measurement runs on a worker thread and hands
// its records, one per enabled channel, to the callback function the caller gave.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace FirestingClientLib
{
	/// <summary>
	/// One channel's measurement record as the library lays it out: 14 32-bit values.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct Measurement
	{
		public int ChannelId;
		public int Status;
		public int Dphi;
		public int OxygenUMolar;
		public int OxygenMBar;
		public int OxygenAirSaturation;
		public int ExternalTemperature;
		public int InternalTemperature;
		public int SignalIntensity;
		public int AmbientLight;
		public int Pressure;
		public int Humidity;
		public int AdcInput;
		public int OxygenPercentage;
	}

	public unsafe struct Manager
	{
		private static readonly List<List<Meter.Port>> Found = new List<List<Meter.Port>>();

		private int _id;

		public static Manager* Create()
		{
			var manager = (Manager*)Marshal.AllocHGlobal(sizeof(Manager));
			lock (Found)
			{
				Found.Add(new List<Meter.Port>());
				manager->_id = Found.Count - 1;
			}
			return manager;
		}

		public static void Destroy(Manager* manager)
		{
			Marshal.FreeHGlobal((IntPtr)manager);
		}

		/// <summary>
		/// Finds the ports of the first-generation meters (legacy) or of the Opto-F meters, one
		/// per channel; returns how many.
		/// </summary>
		public int Enumerate(bool legacy)
		{
			var ports = new List<Meter.Port>();
			foreach (Meter meter in Simulation.Meters)
			{
				if (meter.IsLegacy == legacy)
				{
					ports.AddRange(meter.Ports);
				}
			}
			lock (Found)
			{
				Found[_id] = ports;
			}
			return ports.Count;
		}

		/// <summary>
		/// Opens a found port; Device.Release closes it.
		/// </summary>
		public Device* GetDevice(int index)
		{
			Meter.Port port;
			lock (Found)
			{
				port = Found[_id][index];
			}
			return Device.Open(port);
		}
	}

	public unsafe struct Device
	{
		private static readonly List<Opened> Ports = new List<Opened>();

		private int _id;

		private class Opened
		{
			public Meter.Port Port;
			public readonly HashSet<int> Enabled = new HashSet<int>();
			public int Generation;
		}

		internal static Device* Open(Meter.Port port)
		{
			var device = (Device*)Marshal.AllocHGlobal(sizeof(Device));
			lock (Ports)
			{
				Ports.Add(new Opened { Port = port });
				device->_id = Ports.Count - 1;
			}
			return device;
		}

		public static void Release(Device* device)
		{
			device->Stop();
			Marshal.FreeHGlobal((IntPtr)device);
		}

		private Opened Self
		{
			get
			{
				lock (Ports)
				{
					return Ports[_id];
				}
			}
		}

		public string PortName
		{
			get { return Self.Port.Name; }
		}

		public int SerialNumber
		{
			get { return Self.Port.Meter.Serial; }
		}

		public int ChannelCount
		{
			get { return Self.Port.Channels.Length; }
		}

		public void EnableChannel(int channel)
		{
			lock (Simulation.Lock)
			{
				Self.Enabled.Add(channel);
			}
		}

		public int GetRegister(int channel, RegisterBank bank, int index)
		{
			lock (Simulation.Lock)
			{
				return Self.Port.Meter.GetRegister(Self.Port.Channels[channel - 1], bank, index);
			}
		}

		public void SetRegister(int channel, RegisterBank bank, int index, int value)
		{
			lock (Simulation.Lock)
			{
				Self.Port.Meter.SetRegister(Self.Port.Channels[channel - 1], bank, index, value);
			}
		}

		public void MeasureAirPressure()
		{
			lock (Simulation.Lock)
			{
				foreach (int channel in Self.Port.Channels)
				{
					Self.Port.Meter.MeasureAirPressure(channel);
				}
			}
		}

		public void MeasureTemperature()
		{
			lock (Simulation.Lock)
			{
				foreach (int channel in Self.Port.Channels)
				{
					Self.Port.Meter.MeasureTemperature(channel);
				}
			}
		}

		public void CalibrateLo(int channel, int repetitions)
		{
			lock (Simulation.Lock)
			{
				Self.Port.Meter.CalibrateLo(Self.Port.Channels[channel - 1], repetitions);
			}
		}

		public void CalibrateHi(int channel, int repetitions)
		{
			lock (Simulation.Lock)
			{
				Self.Port.Meter.CalibrateHi(Self.Port.Channels[channel - 1], repetitions);
			}
		}

		/// <summary>
		/// Measures the enabled channels on a worker thread and calls the callback function with
		/// their records, numbered by the port's channels, unless Stop comes first.
		/// </summary>
		public void MeasureAsync(IntPtr callback)
		{
			Opened self = Self;
			int generation;
			lock (Simulation.Lock)
			{
				generation = self.Generation;
			}
			ThreadPool.QueueUserWorkItem(_ =>
			{
				var records = new List<Measurement>();
				lock (Simulation.Lock)
				{
					if (generation != self.Generation)
					{
						return;
					}
					for (int i = 0; i < self.Port.Channels.Length; i++)
					{
						if (self.Enabled.Contains(i + 1))
						{
							Measurement record = self.Port.Meter.Measure(self.Port.Channels[i]);
							record.ChannelId = i + 1;
							records.Add(record);
						}
					}
				}
				Measurement* array = stackalloc Measurement[Math.Max(1, records.Count)];
				for (int i = 0; i < records.Count; i++)
				{
					array[i] = records[i];
				}
				((delegate* unmanaged[Cdecl]<Measurement*, int, void>)callback)(array, records.Count);
			});
		}

		/// <summary>
		/// Drops the measurements still running.
		/// </summary>
		public void Stop()
		{
			lock (Simulation.Lock)
			{
				Self.Generation++;
			}
		}
	}
}
