using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Timers;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Multimeter.Converter;
using Suite.Device.Multimeter.Enums;
using Suite.Device.Multimeter.Wrapper;
using Suite.Device.Sensors;
using Suite.Foundation;
using Suite.Utilities;

namespace Suite.Device.Multimeter
{
	/// <summary>
	/// Defines multimeter based signal acquisition device.
	/// </summary>
	public class MultimeterDevice : DaqDevice, IDAQDevice
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Private Fields

		private MDevice _mDevice;
		private MultimeterWrapper _communicator;
		private IList<ISensor> _sensors;
		private System.Timers.Timer _dataStreamTimer;
		private bool _isStreamingStarted;
		private object stateMonitor;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of MultimeterDevice.
		/// </summary>
		/// <param name="comm">Virtual Multimeter interface.</param>
		/// <param name="startStreaming">Launch data streaming after initialisation.
		/// </param>
		/// <param name="samplingInterval">Sampling rate of datea stream. 100 ms is
		/// by default.</param>
		public MultimeterDevice(MultimeterWrapper comm, MDevice mDevice, bool startStreaming, int samplingInterval = 100)
		{
			stateMonitor = new Object ();
			_communicator = comm;
			_mDevice = mDevice;
			SerialNumber = mDevice.GetSerialNumber ().ToString (CultureInfo.InvariantCulture);
			// Only 6- and 4-channel devices get a DeviceType. Any other count leaves the inherited
			// default, and IsSensorUsed then treats every channel as used.
			if (mDevice.GetNumberOfChannels () == 6)
			{
				DeviceType = DeviceType.MicroCYRANA6;
			} 
			else if(mDevice.GetNumberOfChannels () == 4)
			{
				DeviceType = DeviceType.MicroCYRANA4;
			}

			// Streaming starts here, before Sensors is assigned, and the elapsed handler skips
			// ticks until then. Without a timer, ChangeStreamingInterval has no effect.
			if (startStreaming) {
				_dataStreamTimer = new System.Timers.Timer (samplingInterval);
				_dataStreamTimer.Elapsed += DataStreamTimerElapsed;
				_dataStreamTimer.Enabled = true;
				_isStreamingStarted = true;
			}
			CanPushCalibrations = false;
			Log.Info ("Multimeter found, serial number is: " + this.SerialNumber);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Change data acquisition interval
		/// </summary>
		/// <param name="ms">Data acquisition interval in milliseconds</param>
		public void ChangeStreamingInterval(int ms)
		{
			if (_dataStreamTimer != null)
			{
				_dataStreamTimer.Interval = ms;
			}
		}
		#endregion

		#region Private Method

		/// <summary>
		/// Read data from Multimeter device, form SensorData and put them to sensors buffers.
		/// </summary>
		private void DataStreamTimerElapsed (object sender, ElapsedEventArgs e)
		{
			var sData = new List<SensorData> ();
			// Ticks are skipped before Sensors is set and after StopIOBackground.
			lock (stateMonitor) {
				if (!_isStreamingStarted || Sensors == null) {
					return;
				}
			}
			// All channels of one tick share this timestamp.
			DateTime now = SteadyClock.Now;
			foreach (var sensor in Sensors)
			{
				// Each read asks for max period 1.0 and averaging period 0.01. A Gain outside
				// RangeConverter's four ranges throws here and ends the tick.
				var sensorData = new SensorData (){ Time = now, ChannelNumber = sensor.ChannelNumber,
					Value=_communicator.GetLastValue(1.0,0.01, sensor.ChannelNumber, this._mDevice.GetBoardNumber(),(int) RangeConverter.Convert(sensor.Gain))};
				sData.Add (sensorData);
				sensor.AddToBuffer (new[]{ sensorData });
			}
		}

		/// <summary>
		/// Start multimeter data acquisition.
		/// </summary>
		public bool StartIOBackground()
		{
			bool result;
			var gains=new List<int>();
			foreach(var sensor in this.Sensors)
				gains.Add((int)RangeConverter.Convert(sensor.Gain));
			this._mDevice.SetAdcGain(gains);
			//enable streaming
			if (_communicator.StartStreaming (Convert.ToInt32(this.SerialNumber)) == 0)
			{
				lock (stateMonitor) {
					_isStreamingStarted = true;
				}
				if (_dataStreamTimer != null)
				{
					_dataStreamTimer.Elapsed -= DataStreamTimerElapsed;
					_dataStreamTimer.Elapsed += DataStreamTimerElapsed;
					_dataStreamTimer.Enabled = true;
				}
				result = true;
			} 
			else 
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Stop multimeter data acquisition.
		/// </summary>
		public bool StopIOBackground()
		{
			_communicator.StopStreaming ();
			if (_dataStreamTimer != null)
			{
				// The handler is unsubscribed, not just paused. This method always returns true.
				_dataStreamTimer.Elapsed -= DataStreamTimerElapsed;
				_dataStreamTimer.Enabled = false;
			}
			lock (stateMonitor) {
				_isStreamingStarted = false;
			}
			return true;
		}
		public override IEnumerable<ISensor> Sensors 
		{
			get { return _sensors; }
			set {
				// Any value that is not an IList<ISensor> throws InvalidCastException.
				_sensors = (IList<ISensor>)value;
			}
		}

		public bool CanPushCalibrations { get; set; }

		public string ConnectionPort { get; set; }

		public ISensor GetSensor(int channelNumber)
		{
			// Channels excluded by IsSensorUsed yield null even when a sensor with that number
			// exists.
			if (!IsSensorUsed (channelNumber))
				return null;
			return _sensors.FirstOrDefault (sensor => sensor.ChannelNumber == channelNumber);
		}

		/// <summary>
		/// Update sensor type, additional wiring, ...
		/// </summary>
		public void UpdateChannelSettings(int channel)
		{
			Log.Info ("Updating settings for channel: " + channel);
			try {
				if (_communicator !=null) {
					var channelSettings = this._mDevice.GetChannelSettings(channel );
						var sensor = this.GetSensor(channel) as MultimeterSensor;
					if (sensor != null) {
						Enums.SensorType type;
						// A failed parse leaves type at 0, which is OxygenSensor.
						Enum.TryParse<Enums.SensorType>(channelSettings.Sensor.ToString(CultureInfo.InvariantCulture), out type);

						// convert to internal sensor type
						sensor.Type = SensorTypeConverter.Convert(type);
						
						PreAmpType pre;
						// A failed parse leaves pre at 0, which is AmperometricPreAmp.
						Enum.TryParse<PreAmpType>(channelSettings.PreAmp.ToString(CultureInfo.InvariantCulture), out pre);
						
						sensor.PreAmp =(decimal) pre;

						// set inactive/empty channels
						if ((sensor.Type == Suite.Device.Enums.SensorType.None) && (sensor.PreAmp != 3))
						{
							sensor.IsActive = false;
							sensor.IsInserted = false;
						}
						else
						{
							sensor.IsActive = true;
							sensor.IsInserted = true;
						}
					}
				}
			} catch(Exception e) {
				// A failure leaves the sensor with whatever was set before it.
				Log.Warn ("Failed to update channel settings", e);
			}
		}

		/// <summary>
		/// Channel numbers 6 and 7 are unused on 6-channel devices, and 2, 3, 6 and 7 on 4-channel
		/// devices.
		/// </summary>
		private bool IsSensorUsed (int channel)
		{
			if (DeviceType == DeviceType.MicroCYRANA6) {
				if (channel == 6 || channel == 7)
					return false;
			} else if (DeviceType == DeviceType.MicroCYRANA4) {
				if (channel == 2 || channel == 3 || channel == 6 || channel == 7)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Pushes calibration values to the device.
		/// </summary>
		/// <param name="channelSettings">Calibration values.</param>
		public void ALoadQueue(IList<ISensor> channelSettings)
		{
		}

		public bool Connect()
		{
			return false;
		}

		public bool Disconnect()
		{
			return false;
		}
		#endregion



		#region IDeviceDriver Members

		/// <summary>
		/// Reads a word from a specific port.
		/// </summary>
		/// <param name="portNum">Port number from which you want to read word.</param>
		/// <returns>Value read from the port as integer.</returns>
		public int InWord(int portNum)
		{
			return -1;
		}

		/// <summary>
		/// Gets battery status.
		/// </summary>
		/// <returns>The battery status.</returns>
		public int GetBatteryStatus()
		{
			return 0;
		}

		/// <summary>
		/// Writes a word to a specific device.
		/// </summary>
		/// <param name="portNum">The port where to write the word.</param>
		/// <param name="portVal">The word value to write.</param>
		public void OutWord(int portNum, int portVal)
		{
			return;
		}

		/// <summary>
		/// Returns number of channels in device.
		/// </summary>
		/// <returns>Number of channels.</returns>
		public int GetNumberOfChannels()
		{
			return 0;
		}

		/// <summary>
		/// Gets or sets device description.
		/// </summary>
		public string DeviceDescription { get; private set; }

		/// <summary>
		/// Sends init command to the connected device.
		/// </summary>
		public bool SendInitCommand()
		{
			return true;
		}

		/// <summary>
		/// The boards are powered from the bus.
		/// </summary>
		public string GetExtPowerStatus()
		{
			return "External";
		}

		/// <summary>
		/// Gets the device presence: a board found by the enumeration stays present.
		/// </summary>
		public bool IsAlive
		{
			get 
			{
				return true;
			}
		}

		#endregion
	}
}
