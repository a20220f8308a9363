/*
 * Represents a networked field device reached over HTTP through TelvaLio service clients that all
 * share one transport. Connect must come first: it opens the product info, DAQ, FOM and power
 * clients, builds one sensor per DAQ channel and registers the export plug-in. StartIOBackground
 * then needs the DAQ info stored by Connect and feeds each DAQ's samples to that DAQ's sensors.
 * Disconnect stops the stream and unregisters the plug-in, and importers for stored deployments
 * are handed out by experiment type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using Suite.Device.FieldMultimeter.Import;
using Suite.Device.Interfaces;
using Suite.Device.Plugins;
using TelvaLio.Services;
using TelvaLio.Services.Daq;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using CalibrationTypeConverter = Suite.ServiceAgent.CalibrationTypeConverter;

namespace Suite.Device.FieldMultimeter
{
	/// <summary>
	/// A field device on the network (field multimeter, EC system) reached through its TelvaLio
	/// services: one sensor per channel of its DAQs, samples from the DAQ stream, its deployments
	/// through the importers, and the EC export plug-in while it is connected.
	/// </summary>
	public partial class FieldMultimeterDevice : IDAQDevice, IDAQImporter
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private readonly IClientTransportFactory _transport;
		private readonly Client _daqService;
		private readonly TelvaLio.Services.FOM.Client _fomService;
		private readonly TelvaLio.Services.Power.Client _powerService;
		private readonly Plugins.Export.Plugin _exportPlugin = new Plugins.Export.Plugin();
		/// <summary>
		/// -1 means no plug-in is registered; Connect sets the id and Disconnect resets it.
		/// </summary>
		private int _exportPluginId = -1;
		/// <summary>
		/// Null until Connect succeeds; StartIOBackground refuses to run without it.
		/// </summary>
		private DaqInfo _daqInfo;
		/// <summary>
		/// Non-null exactly while a stream is open, and it guards both StartIOBackground and
		/// StopIOBackground.
		/// </summary>
		private SampleClient _sampleClient;

		/// <summary>
		/// Nothing is sent before Connect.
		/// </summary>
		public FieldMultimeterDevice(string ipAddress)
		{
			// Name starts as the address and is replaced by the device description once Connect
			// reads it.
			IpAddress = ipAddress;
			ConnectionPort = ipAddress;
			Name = ipAddress;
			DeviceType = DeviceType.FieldMultimeter;
			Sensors = new List<ISensor>();

			_transport = TransportFactories.CreateForHttp(ipAddress);
			_daqService = new Client(_transport);
			_fomService = new TelvaLio.Services.FOM.Client(_transport);
			_powerService = new TelvaLio.Services.Power.Client(_transport);
		}

		public bool Connect()
		{
			// Only a ServiceException is turned into false; any other exception from the
			// connection steps reaches the caller.
			try
			{
				Connect(TimeoutType.LongTimeout);
				return true;
			}
			catch (ServiceException e)
			{
				Log.Warn("Unable to connect to the field device at " + IpAddress, e);
				return false;
			}
		}

		/// <summary>
		/// Connects the services, reads the product and the DAQs and makes the sensors. Throws the
		/// ServiceException of the first call that fails.
		/// </summary>
		internal void Connect(TimeoutType timeout)
		{
			var productInfoService = new TelvaLio.Services.ProductInfo.Client(_transport);
			productInfoService.Connect(timeout);
			_daqService.Connect(timeout);
			_fomService.Connect(timeout);
			_powerService.Connect(timeout);

			SerialNumber = productInfoService.GetHWInfo().Serial;
			DeviceDescription = productInfoService.GetAppInfo().DeviceDescription + " " + SerialNumber;
			Name = DeviceDescription;

			_daqInfo = _daqService.GetDaqInfo();
			// Sensors is assigned only after every channel is built, so a failure partway leaves
			// the previous list in place. IsAlive likewise becomes true only after every step has
			// succeeded.
			var sensors = new List<ISensor>();
			foreach (var daq in _daqInfo.List)
			{
				foreach (var channel in daq.Channels)
				{
					var sensor = CreateSensor(daq, channel);
					// The number is a running count over all DAQs, not the channel index: if the
					// first DAQ has two channels, the first channel of the second DAQ is named
					// with 3.
					sensor.Name = Utils.GetSensorName(daq.Locator, sensors.Count + 1, daq.Label, channel.Label);
					sensor.DaqId = daq.Id;
					sensor.SampleFrequency = daq.SampleFrequency;
					sensor.SerialNumber = SerialNumber;
					sensors.Add(sensor);
				}
			}
			Sensors = sensors;

			ManagerHolder.Instance.RegisterPlugin(new ActivationContext { Device = this }, _exportPlugin, out _exportPluginId);
			IsAlive = true;
		}

		/// <summary>
		/// The oxygen channels of the field optode DAQs are optode sensors; every other channel
		/// takes its type, unit and calibration from the DAQ service.
		/// </summary>
		private FieldMultimeterSensor CreateSensor(Daq daq, Channel channel)
		{
			var type = SensorTypeConverter.ConvertFromFmmSensorType(channel.SensorType);
			FieldMultimeterSensor sensor = null;
			if (daq.Locator != null && daq.Locator.EndsWith(FieldMultimeterContants.FieldOptodeLocatorSuffix) && type == SensorType.O2)
			{
				// CreateOptodeSensor is a partial method. With no implementing part the call is
				// removed and sensor stays null, so the generic sensor below is made.
				CreateOptodeSensor(daq, channel.Index, ref sensor);
			}

			if (sensor == null)
			{
				// A channel whose sensor type string is the name of FmmSensorType.None is still
				// kept as a sensor, but marked as not inserted.
				sensor = new FieldMultimeterSensor(CalibrationTypeConverter.Convert(channel.CalibrationType), channel.Index,
				                                   FieldMultimeterContants.FieldMultimeterLimit, daq)
				{
					Type = type,
					Unit = SensorUnitConverter.ConvertFromFmmSensorUnit(channel.Prefix + channel.Unit),
					IsInserted = channel.SensorType != FmmSensorType.None.ToString()
				};
			}
			return sensor;
		}

		partial void CreateOptodeSensor(Daq daq, int channelNumber, ref FieldMultimeterSensor sensor);

		/// <summary>
		/// Opens the DAQ stream; each DAQ's frames go to its sensors through a stream handler.
		/// </summary>
		public bool StartIOBackground()
		{
			// Returns false before Connect and while a stream is already open.
			if (_daqInfo == null || _sampleClient != null)
				return false;

			try
			{
				_sampleClient = new SampleClient(IpAddress, _daqInfo.StreamPort);
				foreach (var daq in _daqInfo.List)
				{
					// Handlers are attached before Connect so that no frame arrives without them;
					// each handler gets only the sensors whose DaqId matches its DAQ.
					var handler = new StreamHandler(daq, Sensors.Where(s => s.DaqId == daq.Id).ToList());
					_sampleClient.DataReady += handler.OnMeasurementCompleted;
				}
				_sampleClient.Connect();
				return true;
			}
			catch (SocketException e)
			{
				Log.Warn("Unable to open the sample stream of " + IpAddress, e);
				// Resetting the field lets a later call retry; handlers attached to the discarded
				// client go with it.
				_sampleClient = null;
				return false;
			}
		}

		public bool StopIOBackground()
		{
			if (_sampleClient == null)
				return false;

			_sampleClient.IsDisconnecting = true;
			_sampleClient.Disconnect();
			_sampleClient = null;
			return true;
		}

		public bool Disconnect()
		{
			// Always returns true. The service clients and Sensors are left as they are, so a
			// later Connect reuses the same clients.
			StopIOBackground();
			ManagerHolder.Instance.UnregisterPlugin(_exportPluginId);
			_exportPluginId = -1;
			IsAlive = false;
			return true;
		}

		public IExperimentImporter GetImporter(string experimentType)
		{
			// Only Logger and Profiling are known and any other type yields null; only the logger
			// importer gets this device.
			switch (experimentType)
			{
				case "Logger":
					return new LoggerExperimentImporter(this, IpAddress, SerialNumber);
				case "Profiling":
					return new ProfilingExperimentImporter(IpAddress, SerialNumber);
				default:
					return null;
			}
		}

		/// <summary>
		/// The battery capacity in percent.
		/// </summary>
		public int GetBatteryStatus()
		{
			return _powerService.GetCapacity();
		}

		public string GetExtPowerStatus()
		{
			return _powerService.GetSupplyType().ToString();
		}

		public ISensor GetSensor(int channelNr)
		{
			// Returns the first sensor in Sensors order with that channel number, or null.
			return Sensors.FirstOrDefault(s => s.ChannelNumber == channelNr);
		}

		public int GetNumberOfChannels()
		{
			// Counts the sensors of all DAQs together.
			return Sensors.Count();
		}

		public bool SendInitCommand()
		{
			return true;
		}

		public void UpdateChannelSettings(int channel)
		{
		}

		public int InWord(int portNum)
		{
			throw new NotSupportedException();
		}

		public void OutWord(int portNum, int portVal)
		{
			throw new NotSupportedException();
		}

		public void ALoadQueue(IList<ISensor> channelSettings)
		{
			throw new NotSupportedException();
		}

		public string IpAddress { get; private set; }
		public long Id { get; set; }
		public IEnumerable<ISensor> Sensors { get; set; }
		public string Name { get; set; }
		public DeviceType DeviceType { get; set; }
		public bool CanPushCalibrations { get; set; }
		public bool IsAlive { get; private set; }
		public string ConnectionPort { get; private set; }
		public string DeviceDescription { get; private set; }
		public string SerialNumber { get; set; }
	}
}
