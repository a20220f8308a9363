/*
 * Splits each data-ready frame from this handler's DAQ into per-channel samples and passes them to
 * the matching sensors. Values arrive interleaved by channel, and timestamps are spread evenly
 * between the previous frame's arrival and this one.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using log4net;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using TelvaLio.Services.Daq;
using Suite.Utilities;

namespace Suite.Device.FieldMultimeter
{
	public class StreamHandler
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly Daq						_daq;
		private IList<ISensor>						Sensors { get; set; }
		private DateTime?							_currentTime;

		public StreamHandler(Daq daq, IList<ISensor> sensors)
		{
			_daq	= daq;

			Sensors = sensors;
		}

		public void OnMeasurementCompleted(DataReadyEventArgs eventArgs)
		{
			try
			{
				DateTime now = SteadyClock.Now;

				// Frames of the other DAQs go to their own handlers.
				if (eventArgs.DAQId != _daq.Id)
					return;

				// The first frame only records its arrival time, and its data is dropped.
				if (_currentTime.HasValue)
				{
					int index = 0;
					// Divides the elapsed whole milliseconds by the row count, e.g. 500 ms with 40
					// values over 4 channels gives 10 rows of 50 ms each. Fewer values than
					// channels makes the divisor zero, and the catch block handles that.
					int deltaTms = (int)(now - _currentTime.Value).TotalMilliseconds / (eventArgs.Data.Length/_daq.ChannelCount);
					DateTime t = _currentTime.Value;

					foreach (float v in eventArgs.Data)
					{
						// Sensors must be in channel order and hold at least ChannelCount entries.
						int channelIndex = index % _daq.ChannelCount;
						if (channelIndex == 0)
							t = t.AddMilliseconds(deltaTms);

						var sensorData 
							= new SensorData() 
									{ 
										ChannelNumber = Sensors[channelIndex].ChannelNumber,
										Time = t, 
										Value = v 
									}; 

						SensorData[] sensorDatas = new[] { sensorData };

						if (_daq.Id == 1 && channelIndex == 0)
							Console.WriteLine("Rx data: " + sensorData.Value.ToString());

						FieldMultimeterSensor sensor = Sensors[channelIndex] as FieldMultimeterSensor;
						Trace.Assert(sensor != null);
						sensor.HandleData(sensorDatas);

						++index;
					}
				}

				_currentTime = now;
			}
			catch (Exception e)
			{
				Log.Warn("Failed to process Field Multimeter data", e);
			}
		}
	}
}
