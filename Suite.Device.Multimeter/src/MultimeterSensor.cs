/*
 * Represents one channel of a multimeter board as a Sensor that reads values on demand through the
 * shared MultimeterWrapper. Each read passes the channel, the board number and the range code
 * derived from Gain. Reads on one sensor are serialized by a private lock, and a failed read is
 * logged and reported as 0. LastSignalTime returns the current steady-clock time, not a stored
 * timestamp.
 */
using log4net;
using Suite.Device.Multimeter.Wrapper;
using Suite.Device.Sensors;
using Suite.Foundation;
using Suite.Utilities;
using System;
using Suite.Device.Multimeter.Converter;

namespace Suite.Device.Multimeter
{
	/// <summary>
	/// Defines Multimeter sensor.
	/// </summary>
	public class MultimeterSensor : Sensor
	{
		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		#region Private Fields

		private readonly MultimeterWrapper _communicator;
		private readonly int _boardNumber;
		private readonly object _monitor = new object ();
		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of MultimeterSensor.
		/// </summary>
		public MultimeterSensor(int channelNumber, MultimeterWrapper comm, int boardNumber,  double limit)
			: base(channelNumber, limit)
		{
			ChannelNumber = channelNumber;
			// Data is flagged available at construction, before any read has taken place.
			IsDataAvailable = true;

			_communicator = comm;
			_boardNumber = boardNumber;
			CalibrationType = CalibrationType.Linear;
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Get last value with averaging.
		/// </summary>
		/// <param name="averagePeriod">Averaging period.</param>
		/// <returns>The last sensor value.</returns>
		public override double GetLastValue(double maxPeriod, double averagePeriod)
		{
			// This lock serializes reads on this sensor only; other sensors have their own locks,
			// even though they share the communicator.
			lock (_monitor)
			{
				double result=0;
				try {
					//Get last raw value
					result = _communicator.GetLastValue (maxPeriod, averagePeriod, ChannelNumber,_boardNumber,
					                                     (int)RangeConverter.Convert(Gain));
				} catch (Exception e) {
					// Any exception is logged here and the method returns 0. This includes the
					// ArgumentException RangeConverter throws when Gain has no table entry.
					Log.Warn ("Error in receiving last value from multimeter", e);
				}
				return result;
			}
		}
		#endregion

		public bool IsInserted { get; set; }

		public bool IsActive { get; set; }

		public override DateTime LastSignalTime
		{
			get
			{
				return SteadyClock.Now;
			}
		}
	}
}
