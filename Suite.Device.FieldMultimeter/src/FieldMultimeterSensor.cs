using System.Collections.Generic;
using Suite.Device.Sensors;
using Suite.Foundation;
using TelvaLio.Services.Daq;

namespace Suite.Device.FieldMultimeter
{
	/// <summary>
	/// One channel of a field multimeter DAQ; its samples arrive through the DAQ's stream handler.
	/// </summary>
	public class FieldMultimeterSensor : Sensor
	{
		public FieldMultimeterSensor(CalibrationType calibrationType, int channelNumber, double limit, Daq daq)
			: base(channelNumber, limit)
		{
			CalibrationType = calibrationType;
			Daq = daq;
		}

		/// <summary>
		/// The DAQ the channel belongs to; its locator names the channel in the device's services.
		/// </summary>
		public Daq Daq { get; private set; }

		/// <summary>
		/// False when the instrument reports no sensor on the channel.
		/// </summary>
		public bool IsInserted { get; set; }

		internal virtual void HandleData(IEnumerable<SensorData> samples)
		{
			AddToBuffer(samples);
		}
	}
}
