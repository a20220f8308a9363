using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Firesting.Pressure;
using Suite.Device.FirestingV2.Wrapper;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation;
using Suite.Utilities;

namespace Suite.Device.Firesting
{
    /// <summary>
    /// One channel of an Opto-F meter, which has a port per channel: its optode's oxygen sensor
    /// (channel 1) and temperature sensor (channel 2). The enumerator names the channel within its
    /// meter and makes channel 1 the master, whose measured air pressure the others take.
    /// </summary>
    public class FirestingDeviceV2 : IDAQDevice
    {
        public enum EepromEvent
        {
            wasConnected,
            wasRemoved
        }

        public enum PressureMode
        {
            Auto,
            Manual
        }

        /// <summary>
        /// An optode was plugged into or removed from the channel shown as channel (empty on an
        /// Opto-F1) of the meter with serial number deviceSerial.
        /// </summary>
        public delegate void EepromChangedDelegate(string channel, string serial, EepromEvent eepromEvent, string deviceSerial);

        /// <summary>
        /// The port's one channel on the wrapper.
        /// </summary>
        private const int PortChannel = 1;

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly FirestingV2.Wrapper.Device _device;
        private readonly object _monitor = new object();
        private readonly SwFirestingSensorV2 _oxygenSensor;
        private readonly FirestingV2TemperatureSensor _temperatureSensor;
        private IList<ISensor> _sensors;
        private Timer _sampleTimer;
        private bool _isBusy;
        private bool _measureOxygen;
        private bool _measureTemperature;
        private PressureSubscriber _pressureSubscriber;
        private int _eepromSerial;

        public EepromChangedDelegate eepromDelegate;

        public FirestingDeviceV2(FirestingV2.Wrapper.Device device)
        {
            _device = device;
            DeviceType = DeviceType.FireStingDeviceV2;
            SerialNumber = device.SerialNumber;
            Frequency = 1.0;
            CanPushCalibrations = false;

            device.MeasurementCompleted += OnMeasurementCompleted;
            device.EnableChannel(PortChannel);
            _oxygenSensor = new SwFirestingSensorV2(device, PortChannel, 0)
            {
                IsCalibrated = false,
                Type = SensorType.O2
            };
            _temperatureSensor = new FirestingV2TemperatureSensor(2, 0)
            {
                Type = SensorType.Temperature,
                Unit = SensorUnit.Temperature,
                IsCalibrated = true
            };
            _sensors = new List<ISensor> { _oxygenSensor, _temperatureSensor };
            _eepromSerial = device.GetRegister(PortChannel, EepromRegister.SerialNumber);

            Log.Info("Opto-F channel found on " + device.Name + ", serial number is: " + SerialNumber);
        }

        #region Meter

        public string DisplayName { get; set; }

        /// <summary>
        /// The channel within its meter as shown; empty on an Opto-F1.
        /// </summary>
        public string DisplayChannelNumber { get; set; }

        public int DeviceChannelNumber { get; set; }

        public bool IsMasterChannel { get; private set; }

        public PressureDataProvider PressureProvider { get; private set; }

        public PressureMode Mode { get; set; }

        /// <summary>
        /// Air pressure (mbar) to calibrate with in manual mode.
        /// </summary>
        public double ManualPressureValue { get; set; }

        /// <summary>
        /// The air pressure the master channel measured last, in µbar; 0 before its first
        /// measurement.
        /// </summary>
        public float SlavePressure
        {
            get { return _pressureSubscriber?.Data?.Pressure ?? 0; }
        }

        public void SetMasterChannel()
        {
            IsMasterChannel = true;
            PressureProvider = new PressureDataProvider();
        }

        public void SetProviderChannel(PressureDataProvider provider)
        {
            _pressureSubscriber = new PressureSubscriber(provider);
        }

        #endregion

        #region Optode

        public string EepromSerialNumber
        {
            get { return _eepromSerial.ToString(); }
        }

        public bool EEPromIsConnected
        {
            get { return _eepromSerial != 0; }
        }

        public OptoSensorTypes OptoSensorType
        {
            get { return (OptoSensorTypes)_device.GetRegister(PortChannel, EepromRegister.Type); }
        }

        /// <summary>
        /// The calibration the optode came with, from its memory; null without an optode.
        /// </summary>
        public ICalibration FactoryCalibration
        {
            get { return ReadEepromCalibration<FactoryCalibrationRegister>(r => _device.GetRegister(PortChannel, r)); }
        }

        /// <summary>
        /// The calibration last stored in the optode's memory; null without an optode.
        /// </summary>
        public ICalibration FieldCalibration
        {
            get { return ReadEepromCalibration<FieldCalibrationRegister>(r => _device.GetRegister(PortChannel, r)); }
        }

        /// <summary>
        /// Both register sets name their values alike; the memory holds phases and temperatures
        /// in thousandths, pressure in µbar, humidity in thousandths of a percent and the time
        /// in seconds since 1970.
        /// </summary>
        private TwoPointCalibration ReadEepromCalibration<TRegister>(Func<TRegister, int> read)
        {
            if (!EEPromIsConnected)
            {
                return null;
            }
            int Get(string register) => read((TRegister)Enum.Parse(typeof(TRegister), register));
            return new TwoPointCalibration
            {
                Dphi0 = Get("DPHI0"),
                Dphi100 = Get("DPHI100"),
                TemperatureLow = Get("TemperatureLo"),
                TemperatureHigh = Get("TemperatureHi"),
                Pressure = Get("Pressure") / 1000,
                Humidity = Get("Humidity") / 1000,
                TimeCreated = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(Get("CalibrationTime")).ToLocalTime(),
                Factor_f = Get("Factor_f"),
                Factor_m = Get("Factor_m"),
                comp_m_T = Get("comp_m_T"),
                comp_tau0_T = Get("comp_tau0_T"),
                comp_KSV_T = Get("comp_KSV_T"),
                FiberType = ((int)_device.GetFiberType()).ToString(),
                SensorId = _oxygenSensor.Id
            };
        }

        #endregion

        #region Sampling

        /// <summary>
        /// Seconds between two measurements.
        /// </summary>
        public double Frequency { get; private set; }

        public bool InSleepMode { get; private set; }

        public void ChangeSampling(double frequency)
        {
            lock (_monitor)
            {
                Frequency = frequency;
                _sampleTimer?.Change(Interval, Interval);
            }
        }

        /// <summary>
        /// Measurements pause until Wakeup.
        /// </summary>
        public void Sleep()
        {
            lock (_monitor)
            {
                InSleepMode = true;
            }
        }

        public void SleepRate()
        {
            Sleep();
        }

        public void Wakeup(double frequency)
        {
            lock (_monitor)
            {
                InSleepMode = false;
            }
            ChangeSampling(frequency);
        }

        /// <summary>
        /// Starts measuring; the flags choose whether the oxygen and the temperature sensor take
        /// the values.
        /// </summary>
        public bool StartIOBackground(bool oxygen, bool temperature)
        {
            lock (_monitor)
            {
                _measureOxygen = oxygen;
                _measureTemperature = temperature;
                if (_sampleTimer == null)
                {
                    _sampleTimer = new Timer(DoMeasure);
                    _sampleTimer.Change(Interval, Interval);
                }
            }
            return true;
        }

        public bool StartIOBackground()
        {
            return StartIOBackground(true, true);
        }

        public bool StopIOBackground()
        {
            lock (_monitor)
            {
                _device.Stop();
                _isBusy = false;
                if (_sampleTimer != null)
                {
                    _sampleTimer.Dispose();
                    _sampleTimer = null;
                }
            }
            return true;
        }

        private int Interval
        {
            get { return (int)(Frequency * 1000); }
        }

        private void DoMeasure(object state)
        {
            lock (_monitor)
            {
                try
                {
                    // A tick of a timer already replaced or a measurement still running is skipped.
                    if (state == _sampleTimer && !_isBusy && !InSleepMode)
                    {
                        _device.MeasureAsync();
                        _isBusy = true;
                    }
                }
                catch (Exception e)
                {
                    Log.Warn("Error occured in firesting measuring", e);
                }
            }
        }

        /// <summary>
        /// Hands the phase (°) and temperature (°C) to the sensors, the master's air pressure to
        /// the other channels, and reports an optode plugged in or removed.
        /// </summary>
        private void OnMeasurementCompleted(MeasurementEventArgs eventArgs)
        {
            EepromEvent? eepromEvent = null;
            string optodeSerial = null;
            lock (_monitor)
            {
                _isBusy = false;
                DateTime now = SteadyClock.Now;
                foreach (Measurement measurement in eventArgs.Measurements)
                {
                    if (_measureOxygen)
                    {
                        _oxygenSensor.AddToBuffer(new[] { new SensorData { ChannelNumber = _oxygenSensor.ChannelNumber, Time = now, Value = measurement.Dphi / 1000.0 } });
                    }
                    if (_measureTemperature)
                    {
                        _temperatureSensor.AddToBuffer(new[] { new SensorData { ChannelNumber = _temperatureSensor.ChannelNumber, Time = now, Value = measurement.ExternalTemperature / 1000.0 } });
                    }
                    if (IsMasterChannel)
                    {
                        PressureProvider.SetMeasurements(measurement.Pressure);
                    }
                }
                int eepromSerial = _device.GetRegister(PortChannel, EepromRegister.SerialNumber);
                if (eepromSerial != _eepromSerial)
                {
                    eepromEvent = eepromSerial != 0 ? EepromEvent.wasConnected : EepromEvent.wasRemoved;
                    optodeSerial = (eepromSerial != 0 ? eepromSerial : _eepromSerial).ToString();
                    _eepromSerial = eepromSerial;
                }
            }
            if (eepromEvent.HasValue)
            {
                eepromDelegate?.Invoke(DisplayChannelNumber, optodeSerial, eepromEvent.Value, SerialNumber);
            }
        }

        #endregion

        #region IDAQDevice

        public long Id { get; set; }

        public IEnumerable<ISensor> Sensors
        {
            get { return _sensors; }
            set { _sensors = (IList<ISensor>)value; }
        }

        public string Name
        {
            get { return DisplayName; }
            set { DisplayName = value; }
        }

        public DeviceType DeviceType { get; set; }

        public ISensor GetSensor(int channelNr)
        {
            return _sensors.FirstOrDefault(sensor => sensor.ChannelNumber == channelNr);
        }

        public bool CanPushCalibrations { get; set; }

        public bool SendInitCommand()
        {
            return true;
        }

        public bool IsAlive
        {
            get
            {
                try
                {
                    _device.GetRegister(PortChannel, ResultRegister.Pressure);
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
        }

        public string ConnectionPort
        {
            get { return _device.Name; }
        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return true;
        }

        public int InWord(int portNum)
        {
            return 0;
        }

        public void OutWord(int portNum, int portVal)
        {
        }

        public int GetNumberOfChannels()
        {
            return _device.ChannelCount;
        }

        public string DeviceDescription { get; private set; }

        public string SerialNumber { get; set; }

        public void UpdateChannelSettings(int channel)
        {
        }

        public void ALoadQueue(IList<ISensor> channelSettings)
        {
        }

        public int GetBatteryStatus()
        {
            return 0;
        }

        public string GetExtPowerStatus()
        {
            return "External";
        }

        #endregion
    }
}
