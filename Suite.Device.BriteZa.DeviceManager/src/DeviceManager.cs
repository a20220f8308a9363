/*
 * Keeps a list of serial-port multimeter devices, sends calibration and settings requests to the
 * device whose serial number matches, and follows port eject and insert events. The constructor
 * sets up the event log, starts a port monitor that calls back into ComportStatusChange, and takes
 * the first device list from the enumerator. An eject pauses the device and starts a one-shot
 * timer keyed by serial number. If an insert for the same port does not clear that key before the
 * timer fires, the device is shut down and dropped both from the local list and from the
 * enumerator. Most public methods find the first device with the given serial, forward the call to
 * it and return it, or return null.
 */
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using log4net;
using System.Timers;

namespace Suite.Device.BriteZa.DeviceManager
{
    /// <summary>
    /// This class wraps BriteZaDevicesEnumerator. It owns comDevices, the list that lookups, pauses
    /// and removals act on, and keeps it apart from the enumerator's own FindDevices view.
    /// </summary>
    public class DeviceManager : IDeviceEnumerator
    {
        /// <summary>
        /// The logger is named after the declaring type, found by reflection on the running method,
        /// so the type name is never written out as text.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private BriteZaDevicesEnumerator _deviceEnumerator;
        private ComportMonitor cm;
        public UpdateDeviceSensor UpdateDeviceSensorDelegate;

        /// <summary>
        /// Set up by SetupEventLog, which the constructor calls before its first WriteEntry, so the
        /// source and log name are already set when the entry is written.
        /// </summary>
        private System.Diagnostics.EventLog eventLog1;
        public List<string> Exceptions { get; set; }
        public bool HasExceptions { get; set; }
        
        public IEnumerable<ICOMDevice> Devices
        {
            // Each read asks the enumerator's FindDevices again; it does not return comDevices.
            // Shutdown iterates this view, while lookups, pauses and removals use comDevices.
            get { return _deviceEnumerator.FindDevices(); }
            set { devices = value; }            
        }

        /// <summary>
        /// Assigned from the enumerator in the constructor and in GetDevices, and replaced by a
        /// deferred Where query each time a device is removed. Because it can be a lazy query, each
        /// Any, First or Count walks the source again, and successive removals stack their filters.
        /// </summary>
        private IEnumerable<ICOMDevice> comDevices;

        /// <summary>
        /// Serial numbers of ejected devices still waiting to reconnect. A timer only removes a
        /// device whose serial is still in this list when it fires, so taking the serial out (as
        /// ResumeDevice does) stops the removal.
        /// </summary>
        private List<string> deviceTimeoutTimers = new List<string>();
        /// <summary>
        /// Passed to System.Timers.Timer as an interval in milliseconds. The log message divides it
        /// by 1000.0, so 10000 shows as 10 seconds.
        /// </summary>
        private double deviceTimeout = 10000; // 10 seconds delay before checking if pugged out UniAmps are plugged in again

        private IEnumerable<ICOMDevice> devices;

        /// <summary>
        /// The two delegates only go to the enumerator. The port monitor is created before
        /// comDevices has a value, so an event reaching ComportStatusChange before that point is
        /// dropped by the null checks in PauseDevice and ResumeDevice.
        /// </summary>
        public DeviceManager(UpdateDeviceSensor updateDelegate, UpdateDeviceSensor addDeviceDelegate)
        {
            SetupEventLog();
            eventLog1.WriteEntry("BriteZa DeviceManager");
            Log.Info("DeviceManager constructor");
            Exceptions = new List<string>();

            cm = new ComportMonitor(this.ComportStatusChange);

            _deviceEnumerator = new BriteZaDevicesEnumerator(updateDelegate, addDeviceDelegate);
            comDevices = _deviceEnumerator.GetDevices();                      
        }

        /// <summary>
        /// portName is compared with each device's ConnectionPort, not with its serial number.
        /// </summary>
        private void ComportStatusChange(string portName, ComportStatusEvent statusEvent)
        {
            Log.Debug(string.Format("Detected port:{0}, {1}", portName, statusEvent.ToString()));
            // Only Eject and Insert are acted on; other status values are logged and ignored.
            if (statusEvent == ComportStatusEvent.Eject)
            {
                PauseDevice(portName);
            }
            else if (statusEvent == ComportStatusEvent.Insert)
            {
                ResumeDevice(portName);
            }
        }

        /// <summary>
        /// The Any and First predicates cast every element to MultimeterDevice. An element of
        /// another type throws InvalidCastException, which the catch here logs before returning
        /// null. When two devices share a serial, First picks the earlier one. The EEPROM write
        /// comes first and refreshEeprom follows on the same channel.
        /// </summary>
        public ICOMDevice SetFieldCalibration(string device, BriteZaCalibration calibration, int channel)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
                {
                    var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                    ((MultimeterDevice)dev).SetEeprom(device, calibration, channel);
                    ((MultimeterDevice)dev).refreshEeprom(dev, channel);
                    return dev;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return null;             
        }

        /// <summary>
        /// Same flow as SetFieldCalibration. The SetEeprom overload is chosen by the
        /// NitrateCalibration argument type. Any exception is logged and turns into a null return.
        /// </summary>
        public ICOMDevice SetNitrateFieldCalibration(string device, NitrateCalibration calibration, int channel)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
                {
                    var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                    ((MultimeterDevice)dev).SetEeprom(device, calibration, channel);
                    ((MultimeterDevice)dev).refreshEeprom(dev, channel);
                    return dev;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// There is no try/catch here, so cast failures and errors thrown by the device reach the
        /// caller, unlike in the field-calibration methods above.
        /// </summary>
        public ICOMDevice CalibrateHighOptode(string device)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
            {
                var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                ((MultimeterDevice)dev).CalibrateHighOptode();
                return dev;
            }

            return null;
        }

        /// <summary>
        /// Same lookup as CalibrateHighOptode. Exceptions reach the caller, and an unknown serial
        /// gives null.
        /// </summary>
        public ICOMDevice CalibrateLowOptode(string device)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
            {
                var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                ((MultimeterDevice)dev).CalibrateLowOptode();
                return dev;
            }
            return null;
        }

        /// <summary>
        /// If no device matches, the result is the freshly made two-element array of zeros.
        /// Otherwise the array comes from ReadOptoCalibrateResult, and its length is not checked.
        /// </summary>
        public double[] ReadOptodeCalibrationResult(string device)
        {
            var rtn = new double[2];
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
            {
                var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                rtn = ((MultimeterDevice)dev).ReadOptoCalibrateResult();
            }
            return rtn;
        }

        /// <summary>
        /// Writes with SetEepromOptode and then calls refreshEepromOptode on the same channel.
        /// ICalibration is passed through without any check of its concrete type.
        /// </summary>
        public ICOMDevice SetFieldCalibrationOptode(string device, ICalibration calibration, int channel)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
            {
                var dev = comDevices.First(d => ((MultimeterDevice) d).SerialNumber == device);
                ((MultimeterDevice) dev).SetEepromOptode(device, calibration, channel);
                ((MultimeterDevice) dev).refreshEepromOptode(dev, channel);
                return dev;
            }
            return null;
        }

        /// <summary>
        /// Writes with SetEepromOptode like SetFieldCalibrationOptode, but the follow-up call is
        /// refreshEeprom.
        /// </summary>
        public ICOMDevice SetFieldCalibrationOptodeUni(string device, BriteZaTwoPointCalibration calibration, int channel)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == device))
            {
                var dev = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == device);
                ((MultimeterDevice)dev).SetEepromOptode(device, calibration, channel);
                ((MultimeterDevice)dev).refreshEeprom(dev, channel);
                return dev;
            }
            return null;
        }
        
        /// <summary>
        /// GetType()==typeof matches the exact type only. A subclass of MultimeterDevice gets past
        /// the predicate cast but fails this test, so null comes back even though the serial
        /// matched.
        /// </summary>
        public ICOMDevice SetPreAmp(string deviceSerial, string sensorSerial, int channel, int preamp)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber==deviceSerial))
            {
                var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                if (currentDevice.GetType()==typeof(MultimeterDevice))
                {
                    ((MultimeterDevice)currentDevice).PreAmp(deviceSerial, sensorSerial, channel, preamp);
                    return (MultimeterDevice)currentDevice;
                }

            }

            return null;
            
        }

        /// <summary>
        /// A thrown exception is logged and then falls through to the "no device" info log, so null
        /// means either not found or failed.
        /// </summary>
        public ICOMDevice SetPolarisation(string deviceSerial, string sensorSerial, int channel, int pol)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetPolarisation(deviceSerial, sensorSerial, channel, pol);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetPolarisation ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;

        }

        public ICOMDevice SetANumber(string deviceSerial, string sensorSerial, int channel, float number)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice  SetANumber ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        public ICOMDevice SetStox(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
            {
                var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                if (currentDevice.GetType() == typeof(MultimeterDevice))
                {
                    ((MultimeterDevice)currentDevice).SetStox(deviceSerial, sensorSerial, channel, active);
                    return (MultimeterDevice)currentDevice;
                }

            }

            return null;
        }

        /// <summary>
        /// The stored serial is padded with leading zeros to six characters before it is compared,
        /// so "1234" matches only when "001234" is passed in. Serials of six or more characters are
        /// compared unchanged. The other lookups compare the serial without padding.
        /// </summary>
        public ICOMDevice GetICOMDevice( string deviceSerial, string sensorSerial, int channel)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber.PadLeft(6,'0') == deviceSerial))
            {
                var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber.PadLeft(6, '0') == deviceSerial);
                if (currentDevice.GetType() == typeof(MultimeterDevice))
                {
                    return (MultimeterDevice)currentDevice;
                }

            }

            return null;
 
        }

        /// <summary>
        /// Like the shorter SetStox overload, but also forwards the stoxon and stoxoff values to
        /// the device. Exceptions reach the caller.
        /// </summary>
        public ICOMDevice SetStox(string deviceSerial, string sensorSerial, int channel, int stoxon, int stoxoff, bool active)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
            {
                var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                if (currentDevice.GetType() == typeof(MultimeterDevice))
                {
                    ((MultimeterDevice)currentDevice).SetStox(deviceSerial, sensorSerial, channel, stoxon, stoxoff, active);
                    return (MultimeterDevice)currentDevice;
                }

            }

            return null;
        }

        public ICOMDevice SetStoxOn(string deviceSerial, string sensorSerial, int channel, int stoxon)
        {
            if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
            {
                var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                if (currentDevice.GetType() == typeof(MultimeterDevice))
                {
                    return (MultimeterDevice)currentDevice;
                }

            }

            return null;
        }

        /// <summary>
        /// Unlike the other setters, this one checks the exact type before casting, so entries of
        /// other types are skipped instead of throwing. It writes StoxOff straight onto the sensor
        /// object whose serial matches, and returns null if the device is found but none of its
        /// sensors match. Each sensor is cast to MultimeterSensor with no guard.
        /// </summary>
        public ICOMDevice SetStoxOff(string deviceSerial, string sensorSerial, int channel, int stoxoff)
        {
            foreach (ICOMDevice multimeterDevice in comDevices)
            {
                if (multimeterDevice.GetType() == typeof(MultimeterDevice))
                {
                    MultimeterDevice device = (MultimeterDevice) multimeterDevice;
                    if (device.SerialNumber == deviceSerial)
                    {
                        foreach (ISensor s in device.Sensors)
                        {
                            MultimeterSensor sensor = (MultimeterSensor)s;
                            if (sensor.SerialNumber == sensorSerial)
                            {
                                sensor.StoxOff = stoxoff;
                                return multimeterDevice;
                            }
                        }
                    }
                }
                
            }
            return null;
        }

        public ICOMDevice SetOffset(string deviceSerial, string sensorSerial,  int channel, int offset)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetOffset ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        public ICOMDevice SetTemperatureCompensation(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetTemperatureCompensation ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        public ICOMDevice SetTemperatureCompensationSolubility(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetTemperatureCompensationSolubility ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// seconds goes to the device unchanged, together with the sensor serial and channel.
        /// </summary>
        public ICOMDevice SetOptoPeriod(string deviceSerial, string sensorSerial, int channel, int seconds)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetOptoPeriod(deviceSerial, sensorSerial, channel, seconds);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error("ICOMDevice SetOptoPeriod ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Forwards the flag to the device. Exceptions are logged and give null, like the other
        /// guarded setters.
        /// </summary>
        public ICOMDevice SetAnalogOut(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetAnalogOut(deviceSerial, sensorSerial, channel, active);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetAnalogOut ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Turning analog-in on goes through a full reset when any sensor on the device, not only
        /// the named one, has AnalogInChannelSettings.DeviceResetRequired set. Otherwise, and
        /// whenever setactive is false, only the device-wide SetAnalogIn(bool) is called.
        /// </summary>
        public ICOMDevice SetAnalogIn(string deviceSerial, string sensorSerial, int channel, bool setactive)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentdevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentdevice.GetType() == typeof(MultimeterDevice))
                    {
                        MultimeterDevice device = (MultimeterDevice) currentdevice;
                        if (setactive)
                        {
                            if (device.Sensors.Any(s => (s as MultimeterSensor).AnalogInChannelSettings != null && (s as MultimeterSensor).AnalogInChannelSettings.DeviceResetRequired))
                            {
                                // Reset sequence: set the per-sensor and device-wide flags, stop
                                // background IO, wait 1 s, send the reset ping, wait 2 s, drop the
                                // device from the lists, shut it down and run discovery again. The
                                // calling thread is blocked for at least 3 seconds.
                                device.SetAnalogIn(deviceSerial, sensorSerial, channel, setactive);
                                device.SetAnalogIn(setactive);
                                device.StopIOBackground();
                                System.Threading.Thread.Sleep(1000);
                                Log.Info("Sending Reset Ping");
                                device.SendResetPing();
                                System.Threading.Thread.Sleep(2000);
                                // Removing the serial from comDevices and from the enumerator
                                // before StartDiscovery means the old entry is gone when discovery
                                // runs. The device object returned below is the one that was
                                // removed.
                                DeviceHasBeenRemoved(deviceSerial);
                                device.ShutdownDevice();
                                StartDiscovery();
                            }
                            else
                            {
                                device.SetAnalogIn(setactive);
                            }

                        }
                        else
                        {
                            device.SetAnalogIn(setactive);    
                        }
                        
                        return device;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetAnalogIn ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Offset and slope go to the device unchanged together with the calibrated flag. No range
        /// checks are made here.
        /// </summary>
        public ICOMDevice SetAnalogOutCalibrated(string deviceSerial, string sensorSerial, int channel, bool calibrated, double offset, double slope)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetAnalogOutCalibrated(deviceSerial, sensorSerial, channel, calibrated, offset, slope);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetAnalogOutCalibrated ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Forwards the pressure flag for the given sensor and channel. Exceptions are logged and
        /// give null.
        /// </summary>
        public ICOMDevice SetAnalogOutPressure(string deviceSerial, string sensorSerial, int channel, bool analogOutPressureCal)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetAnalogOutPressure(deviceSerial, sensorSerial, channel, analogOutPressureCal);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetAnalogOutPressure ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Forwards the temperature flag for the given sensor and channel. Exceptions are logged
        /// and give null.
        /// </summary>
        public ICOMDevice SetAnalogOutTemperature(string deviceSerial, string sensorSerial, int channel, bool analogOutTemperatureCal)
        {
            try
            {
                if (comDevices.Any(d => ((MultimeterDevice)d).SerialNumber == deviceSerial))
                {
                    var currentDevice = comDevices.First(d => ((MultimeterDevice)d).SerialNumber == deviceSerial);
                    if (currentDevice.GetType() == typeof(MultimeterDevice))
                    {
                        ((MultimeterDevice)currentDevice).SetAnalogOutTemperature(deviceSerial, sensorSerial, channel, analogOutTemperatureCal);
                        return (MultimeterDevice)currentDevice;
                    }

                }
            }
            catch (Exception e)
            {
                Log.Error(" ICOMDevice SetAnalogOutTemperature ex: " + e.ToString());
            }
            Log.Info("Found no icomdevice - return null?"); 
            return null;
        }

        /// <summary>
        /// Devices are matched by port, not serial. Each MultimeterDevice on the ejected port is
        /// paused and gets its own removal timer, and entries of other types are left alone.
        /// </summary>
        private void PauseDevice(string comport)
        {
            if (comDevices == null) return;

            foreach (ICOMDevice cd in comDevices)
            {
                if (cd.GetType()==typeof(MultimeterDevice))
                {
                    if (cd.ConnectionPort == comport)
                    {
                        (cd as MultimeterDevice).PauseDevice();
                        StartDeviceTimer(cd);
                    }

                }
            }
        }

        /// <summary>
        /// A new one-shot timer (AutoReset false) is created on every eject. The serial is captured
        /// in the lambda so the callback knows which device it is for. The list check keeps the
        /// serial from being added twice. For example, with an eject at 0 s and an insert at 4 s,
        /// the insert takes the serial out, and the timer firing at 10 s then only logs the device
        /// list.
        /// </summary>
        private void StartDeviceTimer(ICOMDevice icdevice)
        {
            Timer t = new Timer(deviceTimeout);
            var _device = (icdevice as MultimeterDevice).SerialNumber;
            t.Elapsed += (sender, e) => DeviceTimeoutTimer_Elapsed(sender, e, _device);
            t.AutoReset = false;
            if (!deviceTimeoutTimers.Contains(_device))
            {
                deviceTimeoutTimers.Add(_device);    
            }
            Log.Info($"Device: {(icdevice as MultimeterDevice).Name} sn: {_device} disconnected. Allow {deviceTimeout/1000.0} seconds for reconnection");
            t.Start();
        }

        /// <summary>
        /// The timer callback; sender and e are not used. The device is removed only if its serial
        /// is still waiting; the current list is logged either way.
        /// </summary>
        private void DeviceTimeoutTimer_Elapsed(object sender, ElapsedEventArgs e, string _device)
        {
            if (deviceTimeoutTimers.Contains(_device))
            {
                DeviceHasBeenRemoved(_device);
            }
            LogCurrentDevices();
        }

        /// <summary>
        /// Order: clear the waiting key, shut the device down, rebuild comDevices without that
        /// serial, then tell the enumerator. A shutdown exception is logged and does not stop the
        /// removal, so the entry is dropped even if closing the port fails.
        /// </summary>
        private void DeviceHasBeenRemoved(string _device)
        {
            Log.Info($"Device: sn: {_device} timeout. Remove from device list");
            deviceTimeoutTimers.Remove(_device);
            var removedDevice = comDevices.FirstOrDefault(cd => (cd as MultimeterDevice)?.SerialNumber == _device);
            if (removedDevice != null)
            {
                try
                {
                    (removedDevice as MultimeterDevice)?.ShutdownDevice();
                }
                catch (Exception e)
                {
                    Log.Error($"Error closing port of removed device {_device}: {e}");
                }
            }
            // Rebinds comDevices to a deferred filter over the previous sequence, so the match is
            // checked again each time the list is enumerated.
            comDevices = comDevices.Where(cd => (cd as MultimeterDevice).SerialNumber != _device);
            _deviceEnumerator.RemoveDevice(_device);
            Log.Info($"{comDevices.Count()} UniAmps: {comDevices.Count()}");
        }

        /// <summary>
        /// When comDevices is empty, discovery runs before the port is checked. A known port
        /// resumes every MultimeterDevice on it and clears each one's waiting key, which keeps its
        /// pending timer from removing it. An unknown port asks the enumerator to discover devices
        /// on that one port.
        /// </summary>
        private void ResumeDevice(string comport)
        {
            if (comDevices == null) return;

            if (comDevices.Count() == 0)
            {
                StartDiscovery();
            }

            Log.Info($"Request to resume {comport}");
            if (comDevices.Any(c => c.ConnectionPort==comport))
            {
                foreach (var cd in comDevices)
                {
                    if (cd.GetType()==typeof(MultimeterDevice))
                    {
                        if (cd.ConnectionPort == comport)
                        {
                            Log.Info($"Attempting to resume {((MultimeterDevice)cd).Name} sn: {cd.ConnectionPort}, {((MultimeterDevice)cd).SerialNumber}");
                            ((MultimeterDevice)cd).ResumeDevice();
                            if (deviceTimeoutTimers.Contains(((MultimeterDevice)cd).SerialNumber))
                            {
                                deviceTimeoutTimers.Remove(((MultimeterDevice) cd).SerialNumber);
                                Log.Info($"{((MultimeterDevice) cd).Name} sn: {cd.ConnectionPort}, {((MultimeterDevice)cd).SerialNumber} resumed");
                            }
                        }
                            
                    }   
                }    
            }
            else
            {
                Log.Info($"{comport} isn't recognized. Performing a device discovery");
                _deviceEnumerator?.DeviceDiscoverySpecific(comport);
            }
            LogCurrentDevices();
        }

        /// <summary>
        /// The count covers every entry, but only MultimeterDevice entries get a detail line.
        /// </summary>
        private void LogCurrentDevices()
        {
            Log.Info($"Currently connected UniAmps: {comDevices.Count()}");
            foreach (var cd in comDevices)
            {
                if (cd.GetType()==typeof(MultimeterDevice))
                {
                    Log.Info($"sn: {((MultimeterDevice)cd).SerialNumber}, {((MultimeterDevice)cd).Name} {cd.ConnectionPort}");
                }
            }            
        }

        /// <summary>
        /// Returns null when there is no enumerator; otherwise returns whatever the enumerator
        /// gives back.
        /// </summary>
        public IList<IDAQDevice> GetDaqDevices()
        {
            IList<IDAQDevice> d = null;
            if (_deviceEnumerator != null)
            {
                d= _deviceEnumerator.GetDaqDevices();    
            }
            return d;
        }

        /// <summary>
        /// With no enumerator, only the debug lines and the device list are logged.
        /// </summary>
        public void StartDiscovery()
        {
            Log.Debug("DeviceManager StartDiscovery 1");
            if (_deviceEnumerator!=null)
            {
                Log.Debug("DeviceManager StartDiscovery 2");
                _deviceEnumerator.DeviceDiscovery();    
            }
            Log.Debug("DeviceManager StartDiscovery 3");
            LogCurrentDevices();
        }

        /// <summary>
        /// On Windows, creating an event source needs administrative rights, and SourceExists may
        /// also fail without them. No exception is caught here, so such a failure stops the
        /// constructor.
        /// </summary>
        private void SetupEventLog()
        {
            string eventSource = "Cyveto BriteZa DeviceManager";
            string eventLogName = "Application";
            eventLog1 = new EventLog();
            if (!System.Diagnostics.EventLog.SourceExists(eventSource))
            {
                System.Diagnostics.EventLog.CreateEventSource(eventSource, eventLogName);
            }
           
            
            eventLog1.Source = eventSource;
            eventLog1.Log = eventLogName;
        }

        /// <summary>
        /// Returns the managed comDevices list, which can differ from the Devices property because
        /// that property asks the enumerator each time.
        /// </summary>
        public IEnumerable<ICOMDevice> FindDevices()
        {
            return comDevices;
        }

        /// <summary>
        /// The empty-list branch picks the DAQ list if it has entries, else the enumerator's device
        /// list. The last assignment then sets comDevices from GetDaqDevices on every call,
        /// whichever branch ran. Assigning an IList&lt;IDAQDevice&gt; here relies on IDAQDevice
        /// being an ICOMDevice, through IEnumerable covariance.
        /// </summary>
        public IEnumerable<ICOMDevice> GetDevices()
        {
            if (comDevices == null || comDevices.Count() == 0)
            {
                var daq = _deviceEnumerator.GetDaqDevices();
                if (daq!=null && daq.Count()>0)
                {
                    comDevices = daq;    
                }
                else
                {
                    comDevices = _deviceEnumerator.GetDevices();    
                }
            }
            comDevices = _deviceEnumerator.GetDaqDevices();

            return comDevices;
        }

        /// <summary>
        /// Stops the port monitor before shutting devices down. It iterates the Devices property,
        /// so it is the enumerator's view that is shut down, and every element is cast to
        /// MultimeterDevice.
        /// </summary>
        public void Shutdown()
        {
            Log.Info("DeviceManager Shutdown");
            cm.Stop();
            foreach (ICOMDevice oDevice in this.Devices)
            {
                ((MultimeterDevice)oDevice).ShutdownDevice();
            }
        }

    }


}
