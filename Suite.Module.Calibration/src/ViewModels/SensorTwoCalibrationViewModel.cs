/*
 * Runs a two-point optode calibration screen for one sensor. It fills the temperature and pressure
 * source lists, builds the calibration history from the model, and, for FirestingDeviceV2 and
 * BriteZaMmm devices in live mode, imports stored calibrations and selects the newest one. Two
 * one-second DispatcherTimers poll live temperature, signal health and pressure into the
 * calibration facet, and they stop when the experiment closes. The high, low and discard commands
 * are gated by FirestingCalibrationStatus. The low step creates a calibration entry, applies it
 * through ApplyOldCalibration and recalibrates the experiment. The humidity, salinity, temperature
 * and pressure setters push their values into the facet or device and log calibration comments
 * through the messenger.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Models;
using Suite.Device.Interfaces;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.FieldMultimeter;
using Suite.Device.Firesting;
using Suite.Device.BriteZa.BriteZaDevice;
using System.Collections.ObjectModel;
using System.Linq;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.ServiceAgent;
using Suite.Utilities;
using System.Reflection;
using log4net;
using Suite.Utilities.ViewModel;

#endregion

namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Device, Sensor, Calibrations, SelectedCalibration and LastCalibration are used here without
    /// being declared, so they come from ACalibrationViewModel. Device type checks in this class
    /// mostly compare GetType() with typeof, which matches only the exact runtime type, so
    /// subclasses of FirestingDeviceV2 or BriteZaMmm fall into the "other device" branches.
    /// </summary>
    public class SensorTwoCalibrationViewModel : ACalibrationViewModel
    {
        private bool _isSensorCodevalid;
        private double frequencyBefore;
        /// <summary>
        /// Set by WakeupLogger to whether the device was already awake before it was woken.
        /// SleepLogger puts devices to sleep only while this is false, so a logger that was awake
        /// before calibration is left awake.
        /// </summary>
        private bool loggerWasAwake = false;
        #region Static Readonly Fields
        /// <summary>
        /// One logger for the whole type, named after the declaring class found through reflection.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion

        #region Fields
        private OptodeTemperatureViewModel _optodeSelectedTemperatureMode;
        private OptodePressureViewModel _optodeSelectedPressureMode;
        private double _firestingPressure;
        private int _firestingSalinity;
        /// <summary>
        /// Both timers are created only when AppMode is not Loaded and stay null otherwise. For
        /// that reason the close handler checks them before stopping them.
        /// </summary>
        private readonly DispatcherTimer _updateFirestingStatusTimer;
        private readonly DispatcherTimer _updatePressureStatusTimer;
        private bool _sensorSignalColorIndication;
        private string _sensorSignalMessage;
        private bool _sensorReferenceSignalColorIndication;
        private string _sensorReferenceSignalMessage;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly SensorTwoCalibrationModel _model;
        /// <summary>
        /// Obtained once in the constructor by casting Sensor.CreateCalibrationFacet() to
        /// ITwoPointCalibrationFacet. It receives temperature, humidity, salinity, pressure and
        /// calibration registers, and most setters dereference it without a check, so it has to be
        /// set before any of them run.
        /// </summary>
        private ITwoPointCalibrationFacet _facet;
        #endregion

        #region Properties
        /// <summary>
        /// True in any mode other than Loaded, which is the same condition the constructor uses to
        /// start the timers and import calibrations.
        /// </summary>
        public bool NotLoaded
        {
            get
            {
                return _appInfrastructure.AppMode != AppMode.Loaded;
            }
        }
        /// <summary>
        /// Overrides the base dialog text shown for this view model.
        /// </summary>
        protected override string DialogContent { get; } = "\nFor MicroOptodes, the chosen sensor parameters (temperature and salinity)\nwill also be applied to all data.\n\nPlease verify the sensor temperature and salinity settings are correct";

        /// <summary>
        /// Hides the sensor code input for the two device types that need no code, which matches
        /// IsSensorCodevalid returning true for them.
        /// </summary>
        public bool ShowSensorCodeCtrl
        {
            get
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    return false;
                }
                else if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }

        /// <summary>
        /// The calibration pressure column and the manual pressure control (below) are shown only
        /// for the two device types that take a pressure value, and these are also the only types
        /// UpdatePressureModes handles.
        /// </summary>
        public bool ShowCalibrationPressureColumn
        {
            get
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    return true;
                }
                else if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool ShowManualPressureCtrl
        {
            get
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    return true;
                }
                else if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        #endregion

        /// <summary>
        /// Used only for device types other than FirestingDeviceV2 and BriteZaMmm. It finds the
        /// experiment device with this Device's Id and, for two-point sensors, reads the last
        /// stored calibration by SerialNumber. The result is exposed only as LastCalibration. It is
        /// not added to Calibrations and not saved, unlike GetLastLocalCalibration. If several
        /// experiment devices share the Id, the last match is the one kept.
        /// </summary>
        private void SetLastCalibration()
        {
            foreach (AppDaqDevice dev in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev.Device.Id == this.Device.Id)
                {
                    if (Sensor.CalibrationType == CalibrationType.TwoPoint)
                    {
                        var cal = _appInfrastructure.CalibrationsHelper.GetLastFirestingCalibration(dev.Device.SerialNumber, Sensor);
                        if (cal != null)
                        {
                            // The (int) casts truncate toward zero, so a stored temperature of
                            // 25.7 becomes 25. The copy is tagged with experiment 0 and unit mmHg
                            // whatever was stored.
                            TwoPointCalibration twoPointCalibration = new TwoPointCalibration()
                            {
                                TimeCreated = UnixTimeConverter.FromDBTime(cal.TimeCreated),
                                TemperatureHigh = (int)cal.TemperatureHigh,
                                TemperatureLow = (int)cal.TemperatureLow,
                                Dphi100 = (int)cal.DPHI100,
                                Dphi0 = (int)cal.DPHI0,
                                FiberType = cal.FiberType,
                                Comment = _model.GetCommentFromCommonDatabase((int)cal.CommentId),
                                BkgComp = cal.BkgComp,
                                Id = cal.Id,
                                CommentId = cal.CommentId,
                                SensorId = cal.SensorId,
                                TempPeriod = cal.TempPeriod,
                                RefDuration = cal.RefDuration,
                                Pressure = cal.Pressure,
                                Humidity = cal.Humidity,
                                Period = cal.TempPeriod,                                
                                Salinity = cal.Salinity,
                                LedIntensity = cal.LedIntensity,
                                PDAampLevel = cal.PDAampLevel,
                                ExperimentId = 0,
                                Unit = SensorUnit.mmHg
                            };
                            // Index 0 sets this entry apart from the history rows, which are
                            // numbered from 1 in UpdateCalibrations.
                            LastCalibration = new TwoPointCalibrationDataViewModel(twoPointCalibration, 0);
                            LastCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                            LastCalibration.Comment += " - Imported";
                            LastCalibration.Calibration = twoPointCalibration;

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the entry with the latest Time and applies it. Time must match "dd-MM-yyyy
        /// HH:mm:ss" in the invariant culture. A single unparsable entry throws FormatException
        /// while FirstOrDefault enumerates the ordering, and the empty catch then leaves the
        /// selection unchanged. An empty list gives null, so nothing is applied.
        /// </summary>
        private void SelectMostRecentCalibration()
        {
            if (Calibrations == null)
            {
                return;
            }
            try
            {
                ICalibrationDataViewModel calib = Calibrations.OrderByDescending(a => DateTime.ParseExact(a.Time, "dd-MM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture)).FirstOrDefault();
                if (calib != null)
                {
                    // WarnAboutSelection is cleared only while IsSelected is set and is restored
                    // right after. Whatever that flag gates is skipped for this programmatic
                    // selection.
                    calib.WarnAboutSelection = false;
                    calib.IsSelected = true;
                    calib.WarnAboutSelection = true;
                    SelectedCalibration = calib;
                    // The calibration is pushed into the facet and helper first.
                    // RecalibrateExperiment then runs against the new selection.
                    ApplyOldCalibration();
                    _model.RecalibrateExperiment();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Called only from the constructor branches for FirestingDeviceV2 and BriteZaMmm, so the
        /// as-casts below target the type already checked. The last calibration stored for the
        /// device serial is copied with its compensation factors, saved through the model and
        /// appended to Calibrations. The constructor calls this before SelectMostRecentCalibration,
        /// so the copy also competes for "most recent".
        /// </summary>
        private void GetLastLocalCalibration()
        {
            foreach (AppDaqDevice dev in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev.Device.Id == this.Device.Id)
                {
                    if (Sensor.CalibrationType == CalibrationType.TwoPoint)
                    {
                        FirestingCalibration cal;

                        if (dev.Device.GetType() == typeof(BriteZaMmm))
                        {
                            cal = _appInfrastructure.CalibrationsHelper.
                                    GetLastFirestingCalibration((dev.Device as BriteZaMmm).SerialNumber.ToString(), Sensor);
                        }
                        else
                        {
                            cal = _appInfrastructure.CalibrationsHelper.
                                    GetLastFirestingCalibration((dev.Device as FirestingDeviceV2).EepromSerialNumber, Sensor);
                        }
                        // This returns from the whole method, not just the current loop pass, so
                        // no later matching device is examined.
                        if (cal == null)
                        {
                            return;
                        }

                        string tmp = "";
                        if (dev.Device.GetType() == typeof(BriteZaMmm))
                        {
                            tmp = ((BriteZaMmmSensor)Sensor).SensorSerial.ToString();
                        }
                        else
                        {
                            tmp = (dev.Device as FirestingDeviceV2).EepromSerialNumber;
                        }

                        // A serial of "0" or an empty string marks the device as unidentified. The
                        // stored calibration is then dropped rather than attached to it.
                        if (tmp == "0" || tmp == "")
                        {
                            cal = null;
                        }

                        if (cal != null)
                        {
                            TwoPointCalibration twoPointCalibration = new TwoPointCalibration()
                            {
                                TimeCreated = UnixTimeConverter.FromDBTime(cal.TimeCreated),
                                TemperatureHigh = (int)cal.TemperatureHigh,
                                TemperatureLow = (int)cal.TemperatureLow,
                                Dphi100 = (int)cal.DPHI100,
                                Dphi0 = (int)cal.DPHI0,
                                FiberType = cal.FiberType,
                                Comment = _model.GetCommentFromCommonDatabase((int)cal.CommentId),
                                BkgComp = cal.BkgComp,
                                Id = cal.Id,
                                CommentId = cal.CommentId,
                                SensorId = cal.SensorId,
                                TempPeriod = cal.TempPeriod,
                                RefDuration = cal.RefDuration,
                                Pressure = cal.Pressure,
                                Humidity = cal.Humidity,
                                Period = cal.TempPeriod,                                
                                Salinity = cal.Salinity,
                                LedIntensity = cal.LedIntensity,
                                PDAampLevel = cal.PDAampLevel,
                                ExperimentId = 0,
                                Unit = SensorUnit.mmHg,
                                Factor_f = cal.Factor_f,
                                Factor_m = cal.Factor_m,
                                comp_KSV_T = cal.comp_KSV_T,
                                comp_m_T = cal.comp_m_T,
                                comp_tau0_T = cal.comp_tau0_T
                            };
                            // Both branches replace the stored SensorId with the current
                            // Sensor.Id, so the copy is tied to the sensor being calibrated.
                            if (dev.Device.GetType() == typeof(BriteZaMmm))
                            {
                                twoPointCalibration.SensorId = Sensor.Id;
                            }
                            else
                            {
                                twoPointCalibration.SensorId = Sensor.Id;
                            }
                            
                            // Numbered one past the current count. With two entries listed, it
                            // becomes entry 3.
                            LastCalibration = new TwoPointCalibrationDataViewModel(twoPointCalibration, Calibrations.Count() + 1);
                            LastCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                            LastCalibration.Comment += " (local)";
                            LastCalibration.Calibration = twoPointCalibration;
                            // Saved to the model before being listed. A later rebuild in
                            // UpdateCalibrations then keeps it only if the model's Calibrations
                            // include it.
                            _model.SaveCalibration(LastCalibration.Calibration);
                            Calibrations.Add(LastCalibration);
                        }
                    }
                }
            }
        }

        #region AppInfrastructureOnCloseExperiment
        /// <summary>
        /// Runs only when the status timer exists, which means only in live mode. The status timer
        /// is stopped and its Tick handler detached. The pressure timer is stopped but keeps its
        /// handler.
        /// </summary>
        private void AppInfrastructureOnCloseExperiment(object sender, EventArgs eventArgs)
        {
            if (_updateFirestingStatusTimer != null)
            {
                _updateFirestingStatusTimer.Stop();
                _updateFirestingStatusTimer.Tick -= UpdateOptodeStatus;
                _updatePressureStatusTimer?.Stop();
            }
        }
        #endregion


        /// <summary>
        /// The four signal properties are rewritten by UpdateOptodeStatus on every tick. Their
        /// setters raise change notification even when the value is unchanged.
        /// </summary>
        public string SensorSignalMessage
        {
            get
            {
                return _sensorSignalMessage;
            }
            set
            {
                _sensorSignalMessage = value;
                OnPropertyChanged(() => SensorSignalMessage);
            }
        }

        public bool SensorSignalColorIndication
        {
            get
            {
                return _sensorSignalColorIndication;
            }
            set
            {
                _sensorSignalColorIndication = value;
                OnPropertyChanged(() => SensorSignalColorIndication);
            }
        }

        public string SensorReferenceSignalMessage
        {
            get
            {
                return _sensorReferenceSignalMessage;
            }
            set
            {
                _sensorReferenceSignalMessage = value;
                OnPropertyChanged(() => SensorReferenceSignalMessage);
            }
        }

        public bool SensorReferenceSignalColorIndication
        {
            get
            {
                return _sensorReferenceSignalColorIndication;
            }
            set
            {
                _sensorReferenceSignalColorIndication = value;
                OnPropertyChanged(() => SensorReferenceSignalColorIndication);
            }
        }

        /// <summary>
        /// Built in the constructor. Their canExecute checks let high run only when Uncalibrated,
        /// low only when HalfCalibrated and discard only when Calibrated.
        /// </summary>
        public ICommand FirestingSensorSetHighCommand { get; private set; }

        public ICommand FirestingSensorSetLowCommand { get; private set; }

        public ICommand FirestingSensorDiscardCommand { get; private set; }

        #region UpdateOptodeStatus
        /// <summary>
        /// Timer tick that refreshes live temperature and signal health. When a sensor-based
        /// temperature mode is selected, the last raw value of that sensor is converted with
        /// GetCalibratedValue and written to the facet and to Temperature. Because the Temperature
        /// setter logs only when the facet's OtherTemperatureSensor is null, and that field holds
        /// the selected sensor in this mode, the once-per-second update adds no comments.
        /// </summary>
        private void UpdateOptodeStatus(object sender, EventArgs e)
        {
            if (OptodeSelectedTemperatureMode == null)
            {
                return;
            }

            // Update only if Optode Temperature mode select is not manual
            if (OptodeSelectedTemperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
            {
                _facet.Temperature = _appInfrastructure.CalibrationsHelper.GetCalibratedValue(OptodeSelectedTemperatureMode.Sensor,
                    OptodeSelectedTemperatureMode.Sensor.GetLastValue());
                Temperature = _facet.Temperature;
            }
            // Check if Signal is low
            SensorSignalMessage = "Ok";
            SensorSignalColorIndication = true;
            // Each tick first resets the message to "Ok" and green, then checks the flags. A low
            // signal is tested first, so when the facet reports both low and high, the low message
            // is the one shown.
            if (_facet.IsSignalLow)
            {
                SensorSignalMessage = "Sensor signal is too low";
                SensorSignalColorIndication = false;
            }
            else if (_facet.IsSignalHigh)
            {
                SensorSignalMessage = "Sensor signal/background light too High";

                if (_facet.IsSignalLow)
                {
                    SensorSignalMessage += " and sensor signal too low";
                }

                SensorSignalColorIndication = false;
            }

            // Check if Reference signal is out of bounds:
            SensorReferenceSignalMessage = "Ok";
            SensorReferenceSignalColorIndication = true;

            // Same reset-then-check order as the sensor signal: a low reference signal wins over a
            // high one.
            if (_facet.IsReferenceSignalLow)
            {
                SensorReferenceSignalMessage = "Reference signal too low";
                SensorReferenceSignalColorIndication = false;
            }
            else if (_facet.IsReferenceSignalHigh)
            {
                SensorReferenceSignalMessage = "Reference signal too High";

                if (_facet.IsReferenceSignalLow)
                {
                    SensorReferenceSignalMessage = " and reference signal too low";
                }

                SensorReferenceSignalColorIndication = false;
            }
        }
        #endregion

        #region UpdatePressureStatus
        /// <summary>
        /// Timer tick that copies live pressure into the facet for the two pressure-capable device
        /// types when a sensor-based pressure mode is selected. Any exception, including one from
        /// the lookup below, is logged and the tick ends without further changes.
        /// </summary>
        private void UpdatePressureStatus(object sender, EventArgs e)
        {
            if (OptodeSelectedPressureMode == null)
            {
                return;
            }
            try
            {
                if (_model.Device != null)
                {
                    if (this.Device.GetType() == typeof(BriteZaMmm) || this.Device.GetType() == typeof(FirestingDeviceV2))
                    {
                        if (OptodeSelectedPressureMode.CalibrationType != OptodePressureViewModel.CalibrationTypes.Manual)
                        {
                            ISensor firestingPressSensor = null;

                            // The pressure sensor is the one whose name contains "pressure" in any
                            // letter case. If two sensors match, Single throws
                            // InvalidOperationException, which is caught and logged below.
                            if (this.OptodeSelectedPressureMode.Device.Sensors.Any(s => s.Name.ToLower().Contains("pressure")))
                            {
                                firestingPressSensor = this.OptodeSelectedPressureMode.Device.Sensors.Single(s => s.Name.ToLower().Contains("pressure"));
                            }
                            if (firestingPressSensor != null)
                            {
                                // The calibrated value is truncated to int before it reaches the
                                // facet, so 1012.8 becomes 1012.
                                _facet.Pressure = (int)_appInfrastructure.CalibrationsHelper.GetCalibratedValue(firestingPressSensor,
                            firestingPressSensor.GetLastValue());
                            }
                            // This runs even when no pressure sensor was found, and then it
                            // re-sends the facet's current pressure. The FirestingPressure setter
                            // also writes the value to the device or BriteZa facet as the manual
                            // pressure.
                            FirestingPressure = _facet.Pressure;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error("UpdatePressureStatus ex: " + ex.ToString());
            }
        }
        #endregion

        #region UpdatePressureModes
        /// <summary>
        /// Keeps PressureSensors in step with the experiment's devices. It adds one "Constant-user
        /// defined" manual entry once, drops entries whose device has left, and adds an entry per
        /// matching device. For FirestingDeviceV2, matching means master-channel FirestingDeviceV2
        /// devices with the model device's SerialNumber. For BriteZaMmm, it means any BriteZaMmm
        /// with the same SerialNumber.
        /// </summary>
        private void UpdatePressureModes()
        {
            if (_model.Device != null)
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2) || this.Device.GetType() == typeof(BriteZaMmm))
                {
                    if (!PressureSensors.Any(x => x.Name == "Constant-user defined"))
                    {
                        OptodePressureViewModel firestingOptodePressureViewModel = new OptodePressureViewModel
                        {
                            Name = "Constant-user defined",
                            CalibrationType = OptodePressureViewModel.CalibrationTypes.Manual
                        };
                        PressureSensors.Add(firestingOptodePressureViewModel);
                    }


                    // Update pressure menu:
                    var calibratedDevices = _appInfrastructure.DeviceManager.ExperimentDaqDevices.Where
                        (s => s.Device is FirestingDeviceV2 && ((FirestingDeviceV2)s.Device).IsMasterChannel
                        && ((FirestingDeviceV2)_model.Device).SerialNumber == ((FirestingDeviceV2)s.Device).SerialNumber);

                    // The query built above is deferred and is replaced before it is ever
                    // enumerated. For BriteZaMmm, the FirestingDeviceV2 casts inside it therefore
                    // never run.
                    if (this.Device.GetType() == typeof(BriteZaMmm))
                    {
                        calibratedDevices = _appInfrastructure.DeviceManager.ExperimentDaqDevices.Where
                        (s => s.Device is BriteZaMmm
                        && ((BriteZaMmm)_model.Device).SerialNumber == ((BriteZaMmm)s.Device).SerialNumber);
                    }
                    // Remove list items, if the device disappered
                    for (var i = PressureSensors.Count - 1; i >= 0; i--)
                    {
                        // The loop walks backwards so that removing an entry does not shift the
                        // indices still to be visited. The manual entry has no Device, so it is
                        // never removed.
                        var firestingOptodePressureViewModel = PressureSensors[i];
                        if (firestingOptodePressureViewModel.Device != null && !calibratedDevices.Any(d => d.Device == firestingOptodePressureViewModel.Device))
                        {
                            PressureSensors.Remove(firestingOptodePressureViewModel);
                        }
                    }

                    //Add
                    foreach (var appDaqDevice in calibratedDevices)
                    {
                        if (!PressureSensors.Any(x => x.Device == appDaqDevice.Device))
                        {
                            string name = "";
                            // BriteZaMmm entries are labelled by device name alone. Others get
                            // "Name (SerialNumber)".
                            if (appDaqDevice.Device.GetType() == typeof(BriteZaMmm))
                            {
                                name = string.Format("{0}", appDaqDevice.Device.Name);
                            }
                            else
                            {
                                name = string.Format("{0} ({1})", appDaqDevice.Device.Name, appDaqDevice.Device.SerialNumber);
                            }
                            OptodePressureViewModel newItem = new OptodePressureViewModel
                            {
                                Name = name,
                                Device = appDaqDevice.Device,
                                CalibrationType = OptodePressureViewModel.CalibrationTypes.Sensor
                            };
                            PressureSensors.Add(newItem);
                        }
                    }

                    // Only the first fill picks a default, namely the last entry. That is the
                    // newest device added, or the manual entry when no device matched.
                    if (OptodeSelectedPressureMode == null)
                    {
                        OptodeSelectedPressureMode = PressureSensors[PressureSensors.Count - 1];
                    }
                }
            }
        }
        #endregion

        #region UpdateTemperatureModes

        /// <summary>
        /// Keeps TemperatureSensors in step with the experiment's temperature sensors that
        /// CalibrationsHelper reports as calibrated, always keeping one "Constant-user defined"
        /// manual entry. Runs at construction, on any sensor reconfiguration and on
        /// MsgCalibrationChanged.
        /// </summary>
        private void UpdateTemperatureModes()
        {

            if (_model.Device != null)
            {
                if (_model.Device.DeviceType == DeviceType.FireSting || _model.Device.DeviceType == DeviceType.FireStingDeviceV2
                    || _model.Device.GetType() == typeof(BriteZaMmm))
                {
                    // Update Optode Temperature sensors and the Manual option:
                    if (!TemperatureSensors.Any(x => x.Name == "Constant-user defined"))
                    {
                        OptodeTemperatureViewModel firestingOptodeTemperatureViewModel = new OptodeTemperatureViewModel
                        {
                            Name = "Constant-user defined",
                            CalibrationType = OptodeTemperatureViewModel.CalibrationTypes.Manual
                        };
                        TemperatureSensors.Add(firestingOptodeTemperatureViewModel);
                    }
                    // The filter is deferred, so IsCalibrated is evaluated again at every Contains
                    // and foreach below.
                    var calibratedSensors = _appInfrastructure.DeviceManager.ExperimentSensors
                    .Where(s => s.Type == Suite.Device.Enums.SensorType.Temperature && _appInfrastructure.CalibrationsHelper.IsCalibrated(s));

                    // Remove list items, if the device disappered
                    for (var i = TemperatureSensors.Count - 1; i >= 0; i--)
                    {
                        // The loop walks backwards for safe removal. Entries without a Sensor,
                        // such as the manual one, are kept.
                        var firestingOptodeTemperatureViewModel = TemperatureSensors[i];
                        if (firestingOptodeTemperatureViewModel.Sensor != null && !calibratedSensors.Contains(firestingOptodeTemperatureViewModel.Sensor))
                        {
                            TemperatureSensors.Remove(firestingOptodeTemperatureViewModel);
                        }
                    }

                    //Add
                    foreach (var sensor in calibratedSensors)
                    {

                        // New sources follow the calibrated sensor's type. They are sensor-driven
                        // when this view model's Sensor is two-point, and manual otherwise.
                        if (!TemperatureSensors.Any(x => x.Sensor == sensor))
                        {
                            OptodeTemperatureViewModel newItem = new OptodeTemperatureViewModel()
                            {
                                Name = sensor.Name,
                                Sensor = sensor,
                                CalibrationType = Sensor.CalibrationType == CalibrationType.TwoPoint ? OptodeTemperatureViewModel.CalibrationTypes.Sensor :
                                    OptodeTemperatureViewModel.CalibrationTypes.Manual
                            };
                            TemperatureSensors.Add(newItem);
                        }
                    }
                    // On the first fill the list starts empty, so index 0 is the manual entry. The
                    // initial mode is therefore manual, using the Temperature of 20 set in the
                    // constructor.
                    if (OptodeSelectedTemperatureMode == null)
                    {
                        OptodeSelectedTemperatureMode = TemperatureSensors[0];
                    }
                }
            }
        }
        #endregion

        #region UpdateCalibrations

        /// <summary>
        /// Rebuilds Calibrations from _model.Calibrations, numbering the rows 1, 2, 3 in model
        /// order. The collection is replaced rather than edited, so an entry added to Calibrations
        /// directly survives a rebuild only if the model also holds it. Also runs whenever
        /// CalibrationsHelper raises Updated.
        /// </summary>
        private void UpdateCalibrations()
        {

            if (_model.Device != null)
            {
                if (_model.Device.DeviceType == DeviceType.FireSting || _model.Device.DeviceType == DeviceType.FireStingDeviceV2 ||
                    _model.Device.DeviceType == DeviceType.FieldMultimeter || _model.Device.DeviceType == DeviceType.BriteZaMultimeter)
                {
                    var tempList = new ObservableCollection<ICalibrationDataViewModel>();

                    var count = 1;
                    var calibrations = _model.Calibrations;
                    if (calibrations != null)
                    {
                        foreach (var calibration in calibrations)
                        {
                            var calibrationViewModel = new TwoPointCalibrationDataViewModel(calibration as TwoPointCalibration, count);
                            calibrationViewModel.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                            tempList.Add(calibrationViewModel);
                            count++;
                        }
                    }
                    Calibrations = tempList;
                    OnPropertyChanged("Calibrations");
                }
            }
        }

        /// <summary>
        /// Delegates to the model, which stores the calibration's edited comment.
        /// </summary>
        public void UpdateCalibrationData(ICalibration calibration)
        {
            _model.UpdateCalibrationComment(calibration);
        }
        #endregion

        #region Methods
        #region LoadCalibrationData
        /// <summary>
        /// Called once from the constructor, after both source lists exist and before the timers
        /// start, so the first ticks already see a selected mode.
        /// </summary>
        private void LoadCalibrationData()
        {
            // Update Optode temperature source menu:
            UpdateTemperatureModes();

            UpdatePressureModes();

            // Update calibration
            UpdateCalibrations();
        }
        #endregion

        #region TrackDeviceReconfiguration
        /// <summary>
        /// Subscribes to Reconfigured on every sensor present at construction time. Sensors added
        /// to the experiment later are not tracked. The anonymous handlers are kept nowhere, so
        /// they cannot be removed, and they hold this view model as long as the sensors live.
        /// </summary>
        private void TrackDeviceReconfiguration()
        {
            // listen for when calibration has been updated
            foreach (var sensor in _appInfrastructure.DeviceManager.ExperimentSensors)
            {
                sensor.Reconfigured += (s, e) =>
                {
                    //Optode temperature source:
                    UpdateTemperatureModes();
                    UpdatePressureModes();
                };
            }
        }

        private void ManualFirestingSensorUpdateTemperatureRegister(object sender, EventArgs e)
        {
            _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                               (Sensor.Name + ": Temperature changed to: " + Temperature.ToString()), CommentType.Calibration, -1));

        }


        /// <summary>
        /// Makes SelectedCalibration the active one. The steps, in order, are: load its registers
        /// into the facet, set humidity (whose setter also updates the facet and logs), record the
        /// selection in the model and helper, broadcast MsgCalibrationChanged, log the applied Id,
        /// then set pressure, mark the sensor calibrated and register the calibration with the
        /// helper. A selection that is not a TwoPointCalibration throws ArgumentNullException
        /// before anything changes.
        /// </summary>
        protected override void ApplyOldCalibration()
        {
            var tempCalibration = (SelectedCalibration.Calibration as TwoPointCalibration);
            if (tempCalibration == null) { throw new System.ArgumentNullException("tempCalibration"); }
            _facet.ApplyCalibrationRegisters(tempCalibration);
            // Humidity and pressure are truncated to int, so a stored 55.9 becomes 55.
            FirestingHumidity = (int)tempCalibration.Humidity;
            _model.SelectedCalibration = SelectedCalibration.Calibration as TwoPointCalibration;
            _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedCalibration);
            _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
            _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                               (Sensor.Name + ": Applied calibration " + _model.SelectedCalibration.Id.ToString()), CommentType.Calibration, -1));
            _facet.Pressure = (int)tempCalibration.Pressure;
            // Only an SwFirestingSensorV2, by exact type, has its facet cast to that sensor's
            // CalibrationFacet so that its CalibrationPressure can be set as well.
            if (base.Sensor.GetType() == typeof(SwFirestingSensorV2))
            {
                ((SwFirestingSensorV2.CalibrationFacet)this._facet).CalibrationPressure = (int)tempCalibration.Pressure;
            }
            Sensor.IsCalibrated = true;
            FirestingCalibrationStatus = FirestingCalibrationStatus.Calibrated;
            _appInfrastructure.CalibrationsHelper.AddCalibration(Sensor, SelectedCalibration.Calibration, true);
            OnPropertyChanged(() => IsCalibrated);
        }
        #endregion

        #endregion
        #region Constructor
        /// <summary>
        /// Step order matters. The facet must exist before Temperature is assigned, and both source
        /// lists must exist before LoadCalibrationData fills them. Pressure is set before the
        /// timers start, and imports are selected before the calibration-change subscriptions at
        /// the end.
        /// </summary>
        public SensorTwoCalibrationViewModel(IAppInfrastructure appInfrastructure, SensorTwoCalibrationModel model)
            : base(appInfrastructure, model)
        {
            // Keep reference to model
            _model = model;
            _appInfrastructure = appInfrastructure;
            // Stops the status timers when the experiment closes.
            _appInfrastructure.CloseExperiment += AppInfrastructureOnCloseExperiment;
            // Re-selects the newest calibration when a MsgDeviceChanged names this device's
            // channel.
            _appInfrastructure.Messenger.Register<MsgDeviceChanged>(this, onDeviceChanged);

            
            // If the created facet does not implement ITwoPointCalibrationFacet, _facet is null
            // and the Temperature assignment below fails.
            this._facet = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

            // Gives the facet a starting temperature of 20 before LoadCalibrationData selects the
            // initial, manual, temperature mode.
            this.Temperature = 20;

            #region FirestingSensorSetHighCommand
            this.FirestingSensorSetHighCommand = new RelayCommand((param => FirestingSensorSetHigh()),
                canExecute => this.FirestingCalibrationStatus == FirestingCalibrationStatus.Uncalibrated);
            #endregion

            #region FirestingSensorSetLowCommand
            this.FirestingSensorSetLowCommand = new RelayCommand((param => FirestingSensorSetLow()),
                canExecute => this.FirestingCalibrationStatus == FirestingCalibrationStatus.HalfCalibrated);
            #endregion

            #region FirestingSensorDiscardCommand
            this.FirestingSensorDiscardCommand = new RelayCommand((param => FirestingDiscardCalibration()),
                canExecute => this.FirestingCalibrationStatus == FirestingCalibrationStatus.Calibrated);
            #endregion
            // Both lists must exist before LoadCalibrationData, because UpdateTemperatureModes and
            // UpdatePressureModes read them.
            TemperatureSensors = new ObservableCollection<OptodeTemperatureViewModel>();
            PressureSensors = new ObservableCollection<OptodePressureViewModel>();
            LoadCalibrationData();
            TrackDeviceReconfiguration();

            // 1013 is the default manual pressure for Firesting and BriteZa devices. Other devices
            // get -1. This setter also pushes the value into the device or facet.
            this.FirestingPressure = this.Device.GetType() == typeof(FirestingDeviceV2) ? 1013 : -1;
            if (this.Device.GetType() == typeof(BriteZaMmm))
            {
                this.FirestingPressure = 1013;
            }

            // Live polling runs only outside Loaded mode, in which data is only reviewed.
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                _updateFirestingStatusTimer = new DispatcherTimer();
                _updateFirestingStatusTimer.Interval = TimeSpan.FromMilliseconds(1000); // 1 hz
                _updateFirestingStatusTimer.Tick += UpdateOptodeStatus;
                _updateFirestingStatusTimer.Start();
                _updatePressureStatusTimer = new DispatcherTimer();
                _updatePressureStatusTimer.Interval = TimeSpan.FromMilliseconds(1000); // 1 hz
                _updatePressureStatusTimer.Tick += UpdatePressureStatus;
                _updatePressureStatusTimer.Start();
            }

            // For FirestingDeviceV2 in live mode, the factory and field calibrations stored on the
            // device are imported. Each one found is listed and saved, then the local database
            // copy is added, and the newest of all entries is applied.
            if (this.Device.GetType() == typeof(FirestingDeviceV2))
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    var import1 = RetrieveCalibration(CalibrationRetrievalType.FactoryCalibration);
                    if (import1 != null)
                    {
                        Calibrations.Add(import1);
                        _model.SaveCalibration(import1.Calibration);
                    }
                    var import2 = RetrieveCalibration(CalibrationRetrievalType.FieldCalibration);
                    if (import2 != null)
                    {
                        Calibrations.Add(import2);
                        _model.SaveCalibration(import2.Calibration);
                    }

                    //Get local db calibration
                    GetLastLocalCalibration();

                    // Select most recent calibration
                    SelectMostRecentCalibration();
                }
            }
            else if (this.Device.GetType() == typeof(BriteZaMmm))
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    var import1 = RetrieveBriteZaCalibration(CalibrationRetrievalType.FactoryCalibration, Sensor);
                    // dt is null when the import is missing or is not a
                    // BriteZaTwoPointCalibrationDataViewModel, and the check below then skips it.
                    DateTime? dt = (import1 as Suite.Module.Calibration.ViewModels.DataViewModels.BriteZaTwoPointCalibrationDataViewModel)?.Calibration.TimeCreated;
                    // A BriteZa import counts only when it has a creation time whose year is not
                    // 1970 and a serial other than "0". Anything else is treated as an empty slot
                    // and is neither listed nor saved.
                    if (dt != null && dt.GetValueOrDefault().Year != 1970 && import1 != null
                        && ((Suite.Module.Calibration.ViewModels.DataViewModels.BriteZaTwoPointCalibrationDataViewModel)import1).SerialNumber != "0")
                    {
                        Calibrations.Add(import1);
                        _model.SaveCalibrationBriteZa(import1.Calibration);
                    }
                    var import2 = RetrieveBriteZaCalibration(CalibrationRetrievalType.FieldCalibration, Sensor);
                    dt = (import2 as Suite.Module.Calibration.ViewModels.DataViewModels.BriteZaTwoPointCalibrationDataViewModel)?.Calibration.TimeCreated;
                    if (dt != null && dt.GetValueOrDefault().Year != 1970 && import2 != null
                        && ((Suite.Module.Calibration.ViewModels.DataViewModels.BriteZaTwoPointCalibrationDataViewModel)import2).SerialNumber != "0")
                    {
                        Calibrations.Add(import2);
                        _model.SaveCalibrationBriteZa(import2.Calibration);
                    }

                    //Get local db calibration
                    GetLastLocalCalibration();

                    // Select most recent calibration
                    SelectMostRecentCalibration();
                }
            }
            else
            {
                // Other device types get only the read-only LastCalibration, in every app mode. No
                // automatic selection is made.
                SetLastCalibration();
            }

            // Unlike the other checks, this uses is, so subclasses of FieldMultimeterDevice also
            // show the sensor code and hide the sensor type.
            if (this.Device is FieldMultimeterDevice)
            {
                this.SensorCodeVisibility = Visibility.Visible;
                this.SensorTypeVisibility = Visibility.Collapsed;
            }
            else
            {
                this.SensorCodeVisibility = Visibility.Collapsed;
                this.SensorTypeVisibility = Visibility.Visible;
            }

            // Any change in the shared calibration store rebuilds this view model's list.
            _appInfrastructure.CalibrationsHelper.Updated += (s, e) => UpdateCalibrations();
            _appInfrastructure.Messenger.Register<MsgCalibrationChanged>(this, CalibrationChanged);
        }

        /// <summary>
        /// A calibration change can alter which temperature sensors count as calibrated, so the
        /// temperature source list is refreshed.
        /// </summary>
        private void CalibrationChanged(MsgCalibrationChanged message)
        {
            this.UpdateTemperatureModes();
        }

        /// <summary>
        /// Re-selects the newest calibration only for a FirestingDeviceV2 whose DeviceChannelNumber
        /// equals the message channel. For every device, SensorName and IsCalibrated are
        /// re-notified.
        /// </summary>
        private void onDeviceChanged(MsgDeviceChanged message)
        {
            if (this.Device.GetType() == typeof(FirestingDeviceV2) &&
                ((FirestingDeviceV2)this.Device).DeviceChannelNumber == message.channel)
            {
                SelectMostRecentCalibration();
            }
            OnPropertyChanged(() => SensorName);
            OnPropertyChanged(() => IsCalibrated);
        }

        #endregion

        #region Public Properties

        public ObservableCollection<OptodeTemperatureViewModel> TemperatureSensors { get; set; }
        public ObservableCollection<OptodePressureViewModel> PressureSensors { get; set; }

        public Visibility SensorCodeVisibility { get; set; }
        public Visibility SensorTypeVisibility { get; set; }

        /// <summary>
        /// Settings stay editable only before the high point is taken. Callers re-notify this after
        /// every status change.
        /// </summary>
        public bool CanEditFirestingSettings
        {
            get
            {
                return FirestingCalibrationStatus == FirestingCalibrationStatus.Uncalibrated;
            }
        }

        /// <summary>
        /// Reads the current code each time. With no code entered, other devices report false.
        /// </summary>
        public bool IsSensorCodevalid
        {
            get
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    return true;
                }
                else if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    return true;
                }

                // For Firesting and BriteZa devices no code is needed. Other devices need a code
                // that the model accepts, and the setter's stored flag is not read here.
                return _firestingSensorCode.HasValue && _model.IsSensorCodeValid(_firestingSensorCode.Value);
            }
            set
            {
                _isSensorCodevalid = value;
                OnPropertyChanged(() => IsSensorCodevalid);
            }
        }

        #region _firestingSensorCode
        private int? _firestingSensorCode;

        #endregion

        #region _temperature
        private double _temperature;

        #endregion

        /// <summary>
        /// Assigns through the IsSensorCodevalid setter so that change notification fires, and
        /// returns the same result.
        /// </summary>
        private bool IsValidFirestingSensorCode(int sensorCode)
        {
            return IsSensorCodevalid = _model.IsSensorCodeValid(sensorCode);
        }

        /// <summary>
        /// The value is always stored. It is forwarded to the model only when Sensor is a
        /// FirestingSensor and the code validates. Because of short-circuiting, validation runs
        /// only in that case, so the IsSensorCodevalid setter is not touched for other sensors or a
        /// null value.
        /// </summary>
        public int? FirestingSensorCode
        {
            get { return _firestingSensorCode; }
            set
            {
                if (this.Sensor is FirestingSensor && value.HasValue && IsValidFirestingSensorCode(value.Value))
                {
                    _model.SelectedFirestingSensorCode = (int)value;
                }
                _firestingSensorCode = value;          
                OnPropertyChanged(() => FirestingSensorCode);
                OnPropertyChanged(() => IsSensorCodevalid);
            }
        }

        #region _humidity
        /// <summary>
        /// Defaults to 100 until a calibration is applied or the user edits it.
        /// </summary>
        private int _firestingHumidity = 100;
        /// <summary>
        /// The field and notification always update. Only two-point sensors also get the facet
        /// value and a calibration comment.
        /// </summary>
        public int FirestingHumidity
        {
            get
            {
                return _firestingHumidity;
            }
            set
            {
                _firestingHumidity = value;
                OnPropertyChanged(() => FirestingHumidity);
                if (Sensor.CalibrationType == CalibrationType.TwoPoint)
                {
                    _facet.Humidity = value;
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                            (Sensor.Name + ": Humidity changed to: " + value.ToString()), CommentType.Calibration, -1));
                }
            }
        }
        #endregion

        #region _pressure
        /// <summary>
        /// Besides storing the value, it writes the manual pressure to the FirestingDeviceV2, or to
        /// the BriteZaMmm sensor facet, where it is also truncated into Pressure (1013.6 becomes
        /// 1013). UpdatePressureStatus writes here every tick in sensor mode.
        /// </summary>
        public double FirestingPressure
        {
            get
            {
                return _firestingPressure;
            }
            set
            {
                _firestingPressure = value;
                OnPropertyChanged(() => FirestingPressure);
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    (_model.Device as FirestingDeviceV2).ManualPressureValue = _firestingPressure;
                }
                if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    (this.Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue = _firestingPressure;
                    (this.Sensor as SwBriteZaMmmSensor)._calibrationFacet.Pressure = (int)_firestingPressure;
                }
            }
        }
        #endregion

        #region _salinity
        /// <summary>
        /// Unlike humidity, salinity is pushed to the facet and logged for every calibration type.
        /// It starts at 0.
        /// </summary>
        public int FirestingSalinity
        {
            get
            {
                return _firestingSalinity;
            }
            set
            {
                _firestingSalinity = value;
                OnPropertyChanged(() => FirestingSalinity);
                _facet.Salinity = value;
                _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                            (Sensor.Name + ": Salinity changed to: " + value.ToString()), CommentType.Calibration, -1));
            }
        }

        /// <summary>
        /// The value always goes to the facet. A comment is logged only when the facet has no other
        /// temperature sensor, which means manual entry.
        /// </summary>
        public double Temperature
        {
            get { return _temperature; }
            set
            {
                _temperature = value;
                OnPropertyChanged(() => Temperature);
                _facet.Temperature = _temperature;
                if (this._facet.OtherTemperatureSensor == null)
                {
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                               (Sensor.Name + ": Temperature changed to: " + value.ToString()), CommentType.Calibration, -1));
                }
            }
        }
        #endregion
        /// <summary>
        /// The state lives in the model. The setter raises no notification, so the command handlers
        /// raise FirestingCalibrationStatus and CanEditFirestingSettings themselves.
        /// </summary>
        public FirestingCalibrationStatus FirestingCalibrationStatus
        {
            get
            {
                return _model.FirestingCalibrationStatus;
            }
            set
            {
                _model.FirestingCalibrationStatus = value;
            }
        }

        /// <summary>
        /// Acts only on a real change. It logs the new mode name, sets IsManualTemp from the
        /// "Constant-user defined" name, and points the facet's OtherTemperatureSensor at the
        /// mode's sensor, which is null for the manual entry. A null value keeps the previous
        /// IsManualTemp.
        /// </summary>
        public OptodeTemperatureViewModel OptodeSelectedTemperatureMode
        {
            get { return _optodeSelectedTemperatureMode; }
            set
            {
                if (_optodeSelectedTemperatureMode != value)
                {
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                                (Sensor.Name + ": Temperature mode changed to: " + value?.Name), CommentType.Calibration, -1));
                    _optodeSelectedTemperatureMode = value;
                    if (_optodeSelectedTemperatureMode != null)
                    {
                        IsManualTemp = _optodeSelectedTemperatureMode.Name == "Constant-user defined";
                    }

                    Trace.Assert(_facet != null);
                    _facet.OtherTemperatureSensor = _optodeSelectedTemperatureMode?.Sensor;

                    OnPropertyChanged(() => OptodeSelectedTemperatureMode);

                }
            }

        }

        /// <summary>
        /// Acts only on a real change. IsManualPressure is computed first because the Auto or
        /// Manual pressure mode pushed to the device or BriteZa facet is derived from it. The
        /// current FirestingPressure is then re-sent as the manual value.
        /// </summary>
        public OptodePressureViewModel OptodeSelectedPressureMode
        {
            get { return _optodeSelectedPressureMode; }
            set
            {
                if (_optodeSelectedPressureMode != value)
                {

                    _optodeSelectedPressureMode = value;
                    if (_optodeSelectedPressureMode != null)
                    {
                        IsManualPressure = _optodeSelectedPressureMode.Name == "Constant-user defined";
                    }

                    if (this.Device.GetType() == typeof(FirestingDeviceV2))
                    {
                        (_model.Device as FirestingDeviceV2).Mode = IsManualPressure ? FirestingDeviceV2.PressureMode.Manual : FirestingDeviceV2.PressureMode.Auto;
                        (_model.Device as FirestingDeviceV2).ManualPressureValue = this.FirestingPressure;
                    }
                    if (this.Device.GetType() == typeof(BriteZaMmm))
                    {
                        (this.Sensor as SwBriteZaMmmSensor)._calibrationFacet.Mode = IsManualPressure ? BriteZaMmm.PressureMode.Manual : BriteZaMmm.PressureMode.Auto;
                        (this.Sensor as SwBriteZaMmmSensor)._calibrationFacet.ManualPressureValue = this.FirestingPressure;
                        (this.Sensor as SwBriteZaMmmSensor)._calibrationFacet.Pressure = (int)this.FirestingPressure;
                    }

                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                                (Sensor.Name + ": Pressure mode changed to: " + value.Name), CommentType.Instruments, -1));

                    Trace.Assert(_facet != null);

                    OnPropertyChanged(() => OptodeSelectedPressureMode);
                }
            }
        }

        /// <summary>
        /// Backing field of IsManualTemp.
        /// </summary>
        private bool _isManualCalibration;

        public bool IsManualTemp
        {
            get { return _isManualCalibration; }
            set
            {
                _isManualCalibration = value;
                OnPropertyChanged(() => IsManualTemp);
            }
        }

        private bool _isManualPressure;

        public bool IsManualPressure
        {
            get { return _isManualPressure; }
            set
            {
                _isManualPressure = value;
                OnPropertyChanged(() => IsManualPressure);
            }
        }
        #endregion

        #region FirestingDiscardCalibration
        /// <summary>
        /// The model discards the calibration. Both status-dependent properties are then
        /// re-notified, and for the two logger types the devices are woken, which also records in
        /// loggerWasAwake whether each was already awake.
        /// </summary>
        private void FirestingDiscardCalibration()
        {
            _model.FirestingDiscardCalibration();
            OnPropertyChanged(() => CanEditFirestingSettings);
            OnPropertyChanged(() => FirestingCalibrationStatus);
            if (_model.Device.GetType() == typeof(FirestingDeviceV2) || _model.Device.GetType() == typeof(BriteZaMmm))
            {
                // Discarding a calibration wakes the logger again for Firesting and BriteZa
                // devices.
                WakeupLogger();
            }
        }
        #endregion
        /// <summary>
        /// Puts every FirestingDeviceV2 in the experiment to sleep, plus the first optode sensor of
        /// each BriteZaMmm, unless loggerWasAwake says the logger was awake before calibration. For
        /// example, a device found asleep by WakeupLogger leaves the flag false and is put back to
        /// sleep after the low point.
        /// </summary>
        public void SleepLogger()
        {
            foreach (AppDaqDevice dev1 in this._appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev1.Device.GetType() == typeof(FirestingDeviceV2) && !loggerWasAwake)
                { (dev1.Device as FirestingDeviceV2).Sleep(); }
                if (dev1.Device.GetType() == typeof(BriteZaMmm) && !loggerWasAwake)
                {
                    if (((BriteZaMmm)dev1.Device).Sensors.Any(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode))
                    {
                        ((((BriteZaMmm)dev1.Device).Sensors.First(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)
                            as SwBriteZaMmmSensor))?.Sleep();
                    }
                }
            }
        }

        /// <summary>
        /// Visits every FirestingDeviceV2 and BriteZaMmm in the experiment, records whether each
        /// was awake, and wakes those in sleep mode. Each visit overwrites loggerWasAwake, so with
        /// several such devices the last one visited decides what SleepLogger does.
        /// </summary>
        public void WakeupLogger()
        {
            foreach (AppDaqDevice dev1 in this._appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev1.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    loggerWasAwake = !(dev1.Device as FirestingDeviceV2).InSleepMode;
                    if ((dev1.Device as FirestingDeviceV2).InSleepMode)
                    {
                        Log.Info($"SensorTwoCalibrationViewModel.WakeupLogger() called, {dev1.Device.Name}");
                        (dev1.Device as FirestingDeviceV2).Wakeup(1.0);
                    }
                }
                if (dev1.Device.GetType() == typeof(BriteZaMmm))
                {
                    if (((BriteZaMmm)dev1.Device).Sensors.Any(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode))
                    {
                        var sensor = ((((BriteZaMmm)dev1.Device).Sensors.First(s => (s as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)
                            as SwBriteZaMmmSensor));
                        if (sensor != null)
                        {
                            loggerWasAwake = !((SwBriteZaMmmSensor)sensor).InSleepMode;
                        }
                        if (((SwBriteZaMmmSensor)sensor).InSleepMode)
                        {
                            Log.Info($"SensorTwoCalibrationViewModel.WakeupLogger() called, {dev1.Device.Name}");
                            ((SwBriteZaMmmSensor)sensor).Wakeup(1.0);
                        }
                    }
                }
            }
        }

        #region FirestingSensorSetHigh
        /// <summary>
        /// Records the high calibration point. The first branch runs when a sensor code is set or
        /// the device is a FirestingDeviceV2, which passes -1 instead of a code. The second branch
        /// runs for a BriteZaMmm without a code, also with -1. For any other device without a code,
        /// neither branch runs and only the notifications fire.
        /// </summary>
        private void FirestingSensorSetHigh()
        {
            if (FirestingSensorCode.HasValue || this.Device.GetType() == typeof(FirestingDeviceV2))
            {
                var SensorCode = this.Device.GetType() == typeof(FirestingDeviceV2) ? -1 : FirestingSensorCode.Value;
                _model.CalibrateFirestingHigh(FirestingHumidity, OptodeSelectedTemperatureMode, SensorCode, FirestingSalinity);
            }
            else if (FirestingSensorCode.HasValue || this.Device.GetType() == typeof(BriteZaMmm))
            {
                try
                {
                    // The wait cursor is set on the UI thread and is always cleared in finally,
                    // even when the BriteZa high calibration throws.
                    Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = Cursors.Wait; }));
                    var SensorCode = this.Device.GetType() == typeof(BriteZaMmm) ? -1 : FirestingSensorCode.Value;
                    _model.CalibrateFirestingHighBriteZa(FirestingHumidity, OptodeSelectedTemperatureMode, SensorCode, FirestingSalinity);
                }
                catch (Exception ex)
                {
                    Log.Error(ex.ToString());
                }
                finally
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
                }
            }
            // Needed because the FirestingCalibrationStatus setter raises nothing itself.
            OnPropertyChanged(() => CanEditFirestingSettings);
            OnPropertyChanged(() => FirestingCalibrationStatus);
        }
        #endregion

        #region FirestingSensorSetLow
        /// <summary>
        /// Records the low point and finishes the calibration. FirestingDeviceV2 and BriteZaMmm
        /// entries are numbered one past the current count and put the logger back to sleep. Other
        /// devices number the entry by the calibration's Id. All paths then share the tail below.
        /// Exceptions are logged with the device type, and in that case nothing is applied.
        /// </summary>
        private void FirestingSensorSetLow()
        {

            try
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    _model.CalibrateFirestingLow(OptodeSelectedTemperatureMode, FirestingSalinity);
                    if (_model.Device.GetType() == typeof(FirestingDeviceV2))
                    {
                        SleepLogger();
                    }
                    
                    SelectedCalibration = new TwoPointCalibrationDataViewModel(_model.SelectedCalibration, Calibrations.Count() + 1)
                    { WarnAboutSelection = false };
                    if (SelectedCalibration == null)
                    {
                        Log.Debug("MISTAKE!");
                    }
                }
                else
                {
                    if (this.Device.GetType() == typeof(BriteZaMmm))
                    {
                        try
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = Cursors.Wait; }));
                            _model.CalibrateFirestingBriteZa(OptodeSelectedTemperatureMode, FirestingSalinity);
                            SleepLogger();
                            SelectedCalibration = new TwoPointCalibrationDataViewModel(_model.SelectedCalibration, Calibrations.Count() + 1)
                            { WarnAboutSelection = false };
                        }
                        catch (Exception ex)
                        {
                            Log.Error(ex.ToString());
                            // A failed BriteZaMmm calibration returns here, skipping the shared
                            // tail so that no entry is listed or applied. The finally block still
                            // clears the cursor.
                            return;
                        }
                        finally
                        {
                            Application.Current.Dispatcher.Invoke(new Action(() => { Mouse.OverrideCursor = null; }));
                        }
                    }
                    else
                    {
                        _model.CalibrateFirestingLow(OptodeSelectedTemperatureMode, FirestingSalinity);

                        // The row number is the calibration Id truncated to int.
                        SelectedCalibration = new TwoPointCalibrationDataViewModel(_model.SelectedCalibration, (int)_model.SelectedCalibration.Id)
                        { WarnAboutSelection = false };
                    }
                }
                // The shared tail lists the entry and selects it while WarnAboutSelection is still
                // false. It applies the calibration through ApplyOldCalibration and recalibrates
                // the experiment, and only then restores the warning flag.
                SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                Calibrations.Add(SelectedCalibration);
                SelectedCalibration.Calibration = _model.SelectedCalibration;
                SelectedCalibration.IsSelected = true;
                ApplyOldCalibration();
                _model.RecalibrateExperiment();
                OnPropertyChanged(() => IsCalibrated);
                OnPropertyChanged(() => CanEditFirestingSettings);
                OnPropertyChanged(() => FirestingCalibrationStatus);
                SelectedCalibration.WarnAboutSelection = true;
            }
            catch (Exception ex)
            {
                Log.Error("Type is: " + this.Device.GetType());
                Log.Error(ex);
            }
        }
        #endregion
    }
}
