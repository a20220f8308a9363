using Suite.Device.Enums;
using Suite.Device.Sensors;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System;
using Suite.Foundation;

namespace Suite.Device.Interfaces
{
	public interface ISensor
	{
		long Id { get; set; }
		long DaqId { get; set; }
		string Name { get; set; }
		int ChannelNumber { get; set; }
		SensorType Type { get; set; }
		SensorUnit Unit { get; set; }
		DeviceRange Gain { get; set; }
		double Limit { get; set; }
		SensorUnit RawUnit { get; set; }
		decimal PreAmp { get; set; }
		string Comment { get; set; }
		/// <summary>
		/// Time of the most recent reading, used to judge whether data is still arriving.
		/// </summary>
		DateTime LastSignalTime { get; }

		/// <summary>
		/// Averages readings over averagePeriod seconds, looking back at most maxPeriod seconds.
		/// </summary>
		double GetLastValue(double averagePeriod = 1, double maxPeriod = 1);

		bool IsDataAvailable { get; set; }

		ISensorSpecific SensorSpecific { get; set; }

		bool IsCalibrated { get; set; }

		// in the loader list this goes from 1 .. n by no of sensors, 
		// in the device list this goes from (first daq no of sensors) .. (first daq no of sensors + no of sensors) by no of sensors
		long Number { get; set; }

		/// <summary>
		/// Get values in timespan from database
		/// </summary>
		List<SensorData> GetValues(System.DateTime fromTime, System.DateTime to);

		/// <summary>
		/// Add values to the data buffer of the sensor (data that has been read but not yet written)
		/// </summary>
		void AddToBuffer(IEnumerable<SensorData> sensorData);

		/// <summary>
		/// Selects which facet CreateCalibrationFacet returns for this sensor.
		/// </summary>
		CalibrationType CalibrationType { get; set; }

		ICalibrationFacet CreateCalibrationFacet();

		/// <summary>
		/// Raised when channel settings change, so cached values derived from them must be
		/// refreshed.
		/// </summary>
		event EventHandler Reconfigured;

		string SerialNumber { get; set; }
	}
}
