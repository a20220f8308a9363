/*
 * Wraps one meter from the wrapper layer as a data-acquisition device. Init subscribes to
 * measurement completion, then builds one oxygen sensor per channel, gives every channel the same
 * fixed register setup, and adds a temperature sensor last. StartIOBackground starts a 900 ms
 * timer whose ticks run DoMeasure. DoMeasure starts the sensor measurement, the air-pressure and
 * temperature measurements and an asynchronous measurement, then marks the device busy so later
 * ticks do nothing while the flag stays set. StopIOBackground stops the device and tears the timer
 * down, and _monitor guards the timer and the busy flag across these calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Firesting.Wrapper;
using Suite.Device.Interfaces;
using Suite.Foundation;

namespace Suite.Device.Firesting
{
    public partial class FirestingDevice : IDAQDevice, ICOMDevice
    {
        private Wrapper.Device _device;
        private IList<ISensor> _sensors;
        private Timer _sampleTimer;
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Lock object for the timer field and _isBusy; it is created in Init, so only the
        /// constructor that takes a device sets it.
        /// </summary>
        private object _monitor;
        private FirestingSensor _temperatureSensor;
        /// <summary>
        /// Set once a measurement round has been started; while it is true, timer ticks do nothing.
        /// </summary>
        private bool _isBusy;

        public FirestingDevice()
        {
            CanPushCalibrations = false;
        }

        public FirestingDevice(Wrapper.Device device)
        {
            CanPushCalibrations = false;
            Init(device);
        }

        private void Init(Wrapper.Device device)
        {
            _device = device;
            _monitor = new object();
            DeviceType = DeviceType.FireSting;

            // Completed measurements arrive through this handler, not from DoMeasure.
            device.MeasurementCompleted += OnMeasurementCompleted;

            // Capacity is one oxygen sensor per channel plus the temperature sensor added after
            // the loop.
            _sensors = new List<ISensor>(device.ChannelCount + 1);
            // Channels are numbered from 1, so a two-channel meter gets sensors on channels 1 and
            // 2.
            for (int i = 1; i <= device.ChannelCount; i++)
            {
                SwFirestingSensor sensor = new SwFirestingSensor(device, i, 0)
                {
                    IsCalibrated = false,
                    Type = SensorType.O2,
                    Unit = SensorUnit.umolL,
                    CalibrationType = CalibrationType.TwoPoint
                };
                _sensors.Add(sensor);
                // Each channel is enabled and given the same fixed settings and calibration
                // register values; nothing here reads them back.
                device.EnableChannel(i);
                device.SetRegister(SettingRegister.LightFreqFactor, i, 0);
                device.SetRegister(SettingRegister.LightFreqBase, i, 50);
                device.SetRegister(SettingRegister.LightScalingCycleCount, i, 2);
                device.SetRegister(SettingRegister.LightMeasurementDelay, i, 5);
                device.SetRegister(SettingRegister.LightIntensity, i, 200);
                device.SetRegister(SettingRegister.TemperatureScalingCycleCount, i, 1);
                device.SetRegister(SettingRegister.Interval, i, 0);
                device.SetRegister(SettingRegister.Period, i, 800);
                device.SetRegister(SettingRegister.OperationAirPressureSource, i, Constants.PRESSURE_INTERNAL);
                device.SetRegister(SettingRegister.OperationTemperatureSource, i, Constants.TEMPERATURE_EXTERNAL);
                device.SetRegister(CalibrationRegister.PhaseLO, i, 53000);
                device.SetRegister(CalibrationRegister.PhaseHI, i, 20000);
                device.SetRegister(CalibrationRegister.BackgroundLO, i, 0);
                device.SetRegister(CalibrationRegister.BackgroundHI, i, 20950);
            }

            // Bound to channel 3 whatever the channel count; it is added last, so GetSensor
            // returns it only when no oxygen sensor sits on channel 3.
            _temperatureSensor = new FirestingTemperatureSensor(3, 0)
            {
                Type = SensorType.Temperature,
                Unit = SensorUnit.Temperature,
                IsCalibrated = true
            };
            _sensors.Add(_temperatureSensor);

            // SerialNumber is a fixed string, so this line is the same for every meter.
            Log.Info("Firesting found, serial number is: " + SerialNumber);
        }

        private void DoMeasure(Object state)
        {
            lock (_monitor)
            {
                try
                {
                    // A Timer built without a state argument passes itself as state, so this drops
                    // ticks from a timer that StopIOBackground has already cleared, as well as
                    // ticks that arrive while a round is still busy.
                    if (state == _sampleTimer && !_isBusy)
                    {
                        DoSensorMeasure();
                        _device.MeasureAirPressure();
                        _device.MeasureTemperature();
                        _device.MeasureAsync();
                        // Set only after all four calls return; if one of them throws, the flag
                        // stays false and the next tick tries again.
                        _isBusy = true;
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and swallowed so the timer keeps firing.
                    Log.Warn("Error occured in firsting measuring", e);
                }
            }
        }

        #region IBase

        public long Id { get; set; }

        public IEnumerable<ISensor> Sensors
        {
            get { return _sensors; }
            // Throws InvalidCastException unless the value implements IList<ISensor>.
            set { _sensors = (IList<ISensor>) value; }
        }

        string IDevice.Name
        {
            get { return "MicroOptode Meter"; }
            // Assignments are ignored; the name is fixed.
            set { }
        }

        public DeviceType DeviceType { get; set; }

        /// <summary>
        /// The first sensor on that channel, or null; the temperature sensor's channel 3 is also
        /// oxygen channel 3's.
        /// </summary>
        public ISensor GetSensor(int channelNr)
        {
            return _sensors.FirstOrDefault(sensor => sensor.ChannelNumber == channelNr);
        }

        #endregion

        #region IDevice

        public bool SendInitCommand()
        {
            return true;
        }

        public int GetBatteryStatus()
        {
            return 0;
        }

        public string GetExtPowerStatus()
        {
            throw new NotImplementedException();
        }

        public bool CanPushCalibrations { get; set; }

        #endregion

        #region ICOMDevice

        public bool IsAlive
        {
            get
            {
                try
                {
                    // Reading a register serves as the probe; any exception from the read reports
                    // the meter as not alive.
                    _device.GetRegister(1, ResultRegister.TotalAirPressure);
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

        public bool Disconnect()
        {
            return true;
        }

        public bool Connect()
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


        #endregion

        #region IDAQDevice

        public bool StartIOBackground()
        {
            lock (_monitor)
            {
                // Repeated starts while the timer runs keep the existing timer.
                if (_sampleTimer == null)
                {
                    _sampleTimer = new Timer(DoMeasure);
                    // First tick after 900 ms, then one every 900 ms.
                    _sampleTimer.Change(900, 900);
                }
            }
            return true;
        }

        public bool StopIOBackground()
        {
            lock (_monitor)
            {
                // The device is stopped even when no timer exists.
                _device.Stop();
                if (_sampleTimer != null)
                {
                    // An infinite due time and period halt further callbacks before disposal;
                    // nulling the field lets a later start create a new timer and makes late ticks
                    // from the old one fail the state check in DoMeasure.
                    _sampleTimer.Change(-1, -1);
                    _sampleTimer.Dispose();
                    _sampleTimer = null;
                }
            }
            return true;
        }

        public int GetNumberOfChannels()
        {
            return _device.ChannelCount;
        }


        public string DeviceDescription { get; private set; }

        public string SerialNumber
        {
            get { return "Firesting serial number"; }
            set
            {
            }
        }

        public void UpdateChannelSettings(int channel)
        {
        }

        public void ALoadQueue(IList<ISensor> channelSettings)
        {
        }

        #endregion
    }
}
