/*
 * Runs a two-point calibration on a sensor's calibration facet and recalculates the sensor's
 * stored data with the result. The caller first runs a high step (CalibrateFirestingHigh or its
 * BriteZa variant). That step gives the facet its temperature, humidity, salinity and pressure and
 * keeps those values in private fields. The caller then runs a low step, which calibrates the
 * facet's low point and builds, saves and selects a TwoPointCalibration from those fields, while
 * FirestingCalibrationStatus tracks progress. ApplyCalibration selects an existing calibration
 * instead, and RecalibrateExperiment rewrites the sensor's binary logger data and time-stamped
 * series through the sensor's SWcalibratedValue function. The selection is shared through the
 * infrastructure's CalibrationsHelper and announced with MsgCalibrationChanged.
 */
using log4net;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Firesting;
using Suite.Device.FieldMultimeter;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Services;
using Suite.Module.Calibration.ViewModels;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using TelvaLio.OptodeSupport;
using Suite.Infrastructure.Messages;

using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;

namespace Suite.Module.Calibration.Models
{
    public class SensorTwoCalibrationModel : ASensorCalibrationModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Both values are in thousandths of a degree, exactly as set on the facet. The high and
        /// low steps write them and only ApplyNewFirestingCalibration reads them, so both steps
        /// must run on the same instance.
        /// </summary>
        private int _calibrationTemperatureHigh;
        private int _calibrationTemperatureLow;
        /// <summary>
        /// Set by the high step and copied unchanged into the new calibration's Pressure.
        /// </summary>
        private int _calibrationPressure;
        /// <summary>
        /// Humidity passed to the high step, kept for the calibration record built after the low
        /// step.
        /// </summary>
        private int _calibrationHumidity;
        private readonly ICalibrationService _service;

        /// <summary>
        /// Raised by ApplyCalibration, with null event args, after the new selection has been
        /// stored in the helper.
        /// </summary>
        public event EventHandler CalibrationRetrieved;


        public int SelectedFirestingSensorCode { get; set; }
        /// <summary>
        /// Hides the base property and shares its storage. Reading uses an `as` cast, so a base
        /// selection of any other calibration type reads as null.
        /// </summary>
        public new TwoPointCalibration SelectedCalibration { get => base.SelectedCalibration as TwoPointCalibration; set => base.SelectedCalibration = value; }

        private readonly IAppInfrastructure _appInfrastructure;

        #region constructor

        /// <summary>
        /// The base constructor gets the same arguments, and Sensor, Device and ChannelNumber are
        /// then assigned again here. The starting selection is the helper's selection for this
        /// sensor if it has one, otherwise the last entry of Calibrations.
        /// </summary>
        public SensorTwoCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure,
            ISensor sensor, IDevice device, int channelNumber) : base(service, appInfrastructure, sensor, device, channelNumber)
        {
            Log.Info("Creating Sensor calibration.");
            _service = service;
            _appInfrastructure = appInfrastructure;
            Sensor = sensor;
            Device = device;
            ChannelNumber = channelNumber;
            // Writes the base value back through the cast: if base held a calibration that is not
            // a TwoPointCalibration, base is set to null here.
            SelectedCalibration = base.SelectedCalibration as TwoPointCalibration;
            if (Calibrations != null)
            {
                // The helper is asked twice, once to test for a selection and once to read it. A
                // selection of another type becomes null through the cast.
                if (_appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) != null)
                {
                    SelectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) as TwoPointCalibration;
                }
                else
                {
                    // The last entry is taken. With an empty but non-null list, the index is -1
                    // and the indexer throws.
                    SelectedCalibration = Calibrations[Calibrations.Count - 1] as TwoPointCalibration;
                }
            }
        }
        

        #endregion



        /// <summary>
        /// Stores the selection locally and in the helper, raises CalibrationRetrieved, and then
        /// sends two messages: a calibration-changed notice and a calibration comment stamped with
        /// SteadyClock.Now. A null argument throws at the log call before anything changes.
        /// </summary>
        public void ApplyCalibration(TwoPointCalibration selectedCalibration)
        {
            Log.Info("Apply calibration, calibrationId:" + selectedCalibration.Id);
            SelectedCalibration = selectedCalibration;
            _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor,
                selectedCalibration);
            if (CalibrationRetrieved != null)
                CalibrationRetrieved(this, null);

            _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
            _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, Sensor.Name + ": Applied calibration " + selectedCalibration.Id, CommentType.Calibration, -1L));
        }

        /// <summary>
        /// Moves Uncalibrated to HalfCalibrated after a high step, then to Calibrated after a low
        /// step. FirestingDiscardCalibration resets it.
        /// </summary>
        public FirestingCalibrationStatus FirestingCalibrationStatus { get; set; }

        /// <summary>
        /// Only two-point (optode) sensors can accept a code; every other type reports false
        /// without asking the facet.
        /// </summary>
        public bool IsSensorCodeValid(int sensorCode)
        {
            var isValid = false;
            if (Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
            {
                var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;
                // Trace.Assert only reports through the trace listeners and does not stop
                // execution; with cf null, the next line still throws NullReferenceException.
                System.Diagnostics.Trace.Assert(cf != null);
                isValid = cf.IsValidSensorCode(sensorCode);
            }

            return isValid;
        }

        /// <summary>
        /// First of the two calibration steps. The temperature, in manual mode the facet's own and
        /// otherwise the calibrated last reading of the chosen temperature sensor, which is then
        /// attached to the facet, is scaled to thousandths of a degree, e.g. 21.6 becomes 21600.
        /// </summary>
        public void CalibrateFirestingHigh(int humidity, OptodeTemperatureViewModel temperatureMode, int firestingSensorCode, int salinity)
        {
            try
            {
                if (Device != null && Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                {
                    var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;
                    System.Diagnostics.Trace.Assert(cf != null);
                    // On a FirestingDeviceV2 the facet keeps the SensorCode it already has; every
                    // other device takes the code passed in.
                    if (Device.GetType() != typeof(FirestingDeviceV2))
                        cf.SensorCode = firestingSensorCode;
                    // Cleared first so a manual run leaves no temperature sensor attached. The
                    // recalculation methods read this property to choose between the facet's
                    // constant Temperature and the attached sensor's recorded data.
                    cf.OtherTemperatureSensor = null;
                    if (temperatureMode.CalibrationType == OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureHi = (int)(cf.Temperature * 1000);
                        cf.Salinity = salinity * 1000;
                    }
                    else if (temperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        // The reference temperature is the chosen sensor's last reading, passed
                        // through that sensor's own selected calibration, so it is in calibrated
                        // units before scaling by 1000.
                        cf.CalibrationTemperatureHi = ((int)(_appInfrastructure.CalibrationsHelper.GetCalibratedValue(temperatureMode.Sensor, temperatureMode.Sensor.GetLastValue(1, 1)) * 1000));
                        cf.Salinity = salinity * 1000;
                        cf.OtherTemperatureSensor = temperatureMode.Sensor;

                    }

                    cf.Humidity = humidity;
                    cf.Salinity = salinity;
                    // CalibrateHi runs only after every input above is set on the facet.
                    cf.CalibrateHi();

                    // Set only after CalibrateHi returns. An exception before this point leaves
                    // the status unchanged and is rethrown after logging.
                    FirestingCalibrationStatus = FirestingCalibrationStatus.HalfCalibrated;
                    _calibrationTemperatureHigh = cf.CalibrationTemperatureHi;
                    _calibrationHumidity = humidity;
                    // The pressure source depends on the V2 device. In manual mode it is the
                    // device's manual value; on the master channel it is the facet's reading.
                    // Otherwise it is the device's SlavePressure divided by 1000. Each result is
                    // also written to the V2 facet's CalibrationPressure.
                    if (Device.GetType() == typeof(FirestingDeviceV2))
                    {
                        if (((FirestingDeviceV2)Device).Mode == FirestingDeviceV2.PressureMode.Manual)
                        {
                            _calibrationPressure = (int)((FirestingDeviceV2)Device).ManualPressureValue;
                            ((SwFirestingSensorV2.CalibrationFacet)cf).CalibrationPressure = _calibrationPressure;
                        }
                        else if (((FirestingDeviceV2)Device).IsMasterChannel)
                        {
                            _calibrationPressure = cf.Pressure;
                            ((SwFirestingSensorV2.CalibrationFacet)cf).CalibrationPressure = _calibrationPressure;
                        }
                        else
                        {
                            // Division by 1000 truncates toward zero: a SlavePressure of 1013250
                            // becomes 1013.
                            _calibrationPressure = (int)(((FirestingDeviceV2)Device).SlavePressure / 1000f);
                            ((SwFirestingSensorV2.CalibrationFacet)cf).CalibrationPressure = _calibrationPressure;
                        }
                    }
                    else {
                        // Other devices only record the facet's pressure; nothing is written back
                        // to the facet.
                        _calibrationPressure = cf.Pressure;
                    }
                }

            }
            catch (Exception ex)
            {
                // Logged and rethrown, so the caller sees the original exception.
                Log.Warn("Error calibrating High(SensorCalibrationModel", ex);
                throw;
            }
        }
        /// <summary>
        /// Same sequence as CalibrateFirestingHigh, for BriteZaMmm devices. Here the manual pressure
        /// mode and value come from the sensor's own calibration facet, not from the device.
        /// </summary>
        public void CalibrateFirestingHighBriteZa(int humidity, OptodeTemperatureViewModel temperatureMode, int firestingSensorCode, int salinity)
        {
            try
            {
                if (Device != null && Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                {
                    var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;
                    System.Diagnostics.Trace.Assert(cf != null);
                    // As with the V2 device, a BriteZaMmm device keeps the facet's own SensorCode.
                    if (Device.GetType() != typeof(BriteZaMmm))
                        cf.SensorCode = firestingSensorCode;
                    cf.OtherTemperatureSensor = null;
                    if (temperatureMode.CalibrationType == OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureHi = (int)(cf.Temperature * 1000);
                        cf.Salinity = salinity * 1000;
                    }
                    else if (temperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureHi = ((int)(_appInfrastructure.CalibrationsHelper.GetCalibratedValue(temperatureMode.Sensor, temperatureMode.Sensor.GetLastValue(1, 1)) * 1000));
                        cf.Salinity = salinity * 1000;
                        cf.OtherTemperatureSensor = temperatureMode.Sensor;

                    }

                    cf.Humidity = humidity;
                    cf.Salinity = salinity;
                    cf.CalibrateHi();

                    FirestingCalibrationStatus = FirestingCalibrationStatus.HalfCalibrated;
                    _calibrationTemperatureHigh = cf.CalibrationTemperatureHi;
                    _calibrationHumidity = humidity;
                    if (Device.GetType() == typeof(BriteZaMmm))
                    {
                        // Whenever the device is a BriteZaMmm, Sensor is cast to
                        // SwBriteZaMmmSensor; any other sensor type throws InvalidCastException
                        // here.
                        if (((SwBriteZaMmmSensor)Sensor)._calibrationFacet.Mode == BriteZaMmm.PressureMode.Manual)
                        {
                            _calibrationPressure = (int)((SwBriteZaMmmSensor)Sensor)._calibrationFacet.ManualPressureValue;
                            ((SwBriteZaMmmSensor.CalibrationFacet)cf).CalibrationPressure = _calibrationPressure;
                        }
                        else {
                            _calibrationPressure = cf.Pressure;
                            ((SwBriteZaMmmSensor.CalibrationFacet)cf).CalibrationPressure = _calibrationPressure;
                        }
                    }
                    else {
                        _calibrationPressure = cf.Pressure;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.Warn("Error calibrating High(SensorCalibrationModel", ex);
                throw;
            }
        }


        /// <summary>
        /// Second calibration step, which depends on the fields stored by a previous high step. It
        /// sets the low temperature the same way as the high step, runs CalibrateLo, then builds
        /// and saves the calibration record and marks the status Calibrated.
        /// </summary>
        public void CalibrateFirestingLow(OptodeTemperatureViewModel temperatureMode, int salinity)
        {
            try
            {
                if (Device != null && Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                {
                    var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

                    System.Diagnostics.Trace.Assert(cf != null);
                    cf.OtherTemperatureSensor = null;
                    if (temperatureMode.CalibrationType == OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureLo = (int)(cf.Temperature * 1000);
                        // Unlike the high step's branches, salinity is passed here without the
                        // factor of 1000.
                        cf.Salinity = salinity;
                    }
                    else if (temperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureLo = ((int)(_appInfrastructure.CalibrationsHelper.GetCalibratedValue(temperatureMode.Sensor, temperatureMode.Sensor.GetLastValue(1, 1)) * 1000));
                        cf.Salinity = salinity;
                        cf.OtherTemperatureSensor = temperatureMode.Sensor;

                    }

                    // Must run before ApplyNewFirestingCalibration, which reads the facet's Dphi
                    // values and the stored low temperature.
                    cf.CalibrateLo();
                    _calibrationTemperatureLow = cf.CalibrationTemperatureLo;
                    ApplyNewFirestingCalibration();
                    // Set after the record is built. If building or saving throws, the status
                    // stays HalfCalibrated.
                    FirestingCalibrationStatus = FirestingCalibrationStatus.Calibrated;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Error calibrating Low", ex);
                throw;
            }
        }

        /// <summary>
        /// Low step for BriteZa devices; it follows the same sequence and carries the same need to
        /// run after the high step.
        /// </summary>
        public void CalibrateFirestingBriteZa(OptodeTemperatureViewModel temperatureMode, int salinity)
        {
            try
            {
                if (Device != null && Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                {
                    var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

                    System.Diagnostics.Trace.Assert(cf != null);
                    cf.OtherTemperatureSensor = null;
                    if (temperatureMode.CalibrationType == OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureLo = (int)(cf.Temperature * 1000);
                        cf.Salinity = salinity;
                    }
                    else if (temperatureMode.CalibrationType != OptodeTemperatureViewModel.CalibrationTypes.Manual)
                    {
                        cf.CalibrationTemperatureLo = ((int)(_appInfrastructure.CalibrationsHelper.GetCalibratedValue(temperatureMode.Sensor, temperatureMode.Sensor.GetLastValue(1, 1)) * 1000));
                        cf.Salinity = salinity;
                        cf.OtherTemperatureSensor = temperatureMode.Sensor;

                    }

                    cf.CalibrateLo();
                    _calibrationTemperatureLow = cf.CalibrationTemperatureLo;
                    // The record is built from the fields the BriteZa high step stored, so calling
                    // this without that step uses whatever values those fields still hold.
                    ApplyNewFirestingCalibration();
                    FirestingCalibrationStatus = FirestingCalibrationStatus.Calibrated;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Error calibrating Low", ex);
                throw;
            }
        }

        /// <summary>
        /// Carries the worker's outcome out of the progress dialog; RecalibrateExperiment reads it
        /// back from dialogResult.Result.
        /// </summary>
        private class RecalibrateResult
        {
            public bool IsSuccess { get; set; }
            public string Message { get; set; }
        }

        #region recalibrate experiment

        /// <summary>
        /// Rewrites every time-stamped series of this sensor with calibrate(raw, temperature) and
        /// writes the whole set back under the selected calibration's Id. The calibration function
        /// is chosen by sensor type. SwFirestingSensorV2 and SwBriteZaMmmSensor are matched by
        /// exact type, and the other two types by cast.
        /// </summary>
        private bool RecalculateNonBinaryData()
        {
            CalibrateFunc calibrate = null;
            FieldOptodeSensor fomSensor = Sensor as FieldOptodeSensor;
            if (fomSensor != null)
            {
                calibrate = (d, t) => fomSensor.SWcalibratedValue(d, t);
            }
            else if (Sensor.GetType()==typeof(SwFirestingSensorV2))
            {
                FirestingSensorV2 firestingSensor = Sensor as SwFirestingSensorV2;
                if (firestingSensor != null)
                {
                    calibrate = (d, t) => firestingSensor.SWcalibratedValue(d, t);
                }
            }
            else if (Sensor.GetType() == typeof(SwBriteZaMmmSensor))
            {
                BriteZaMmmSensor britezaSensor = Sensor as SwBriteZaMmmSensor;
                if (britezaSensor != null)
                {
                    calibrate = (d, t) => britezaSensor.SWcalibratedValue(d, t);
                }
            }
            else
            {
                FirestingSensor firestingSensor = Sensor as FirestingSensor;
                if (firestingSensor != null)
                {
                    calibrate = (d, t) => firestingSensor.SWcalibratedValue(d, t);
                }
            }

            var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

            AllTimeStampedDataPoints allTemperatureData = default(AllTimeStampedDataPoints);
            // No attached temperature sensor means the facet's Temperature is used for every
            // sample.
            bool useConstTemperature = cf.OtherTemperatureSensor == null;

            double lastTemperatureValue = 0;

            if (useConstTemperature)
            {
                lastTemperatureValue = cf.Temperature;
            }
            else
            {
                // The temperature data is indexed by the same series index as the sensor data
                // below, so both sets must contain matching series.
                allTemperatureData = _service.LoadAllData(cf.OtherTemperatureSensor.Id, true);
            }

            AllTimeStampedDataPoints allCalibratedData = _service.LoadAllData(Sensor.Id, false);

            // Each sample's value is replaced in place inside allCalibratedData, and the whole
            // structure is then written back at once.
            for (int seriesIndex = 0; seriesIndex < allCalibratedData.allSeries.Count; seriesIndex++)
            {
                for (int sampleIndex = 0; sampleIndex < allCalibratedData.allSeries[seriesIndex].Count; sampleIndex++)
                {
                    TimeStampedDataPoints sample = allCalibratedData.allSeries[seriesIndex][sampleIndex];

                    if (!useConstTemperature)
                    {
                        // Takes the last temperature sample at or before the value's timestamp.
                        // For temperatures at t=0 (20.1) and t=10 (20.5), a value at t=7 gets
                        // 20.1.
                        var tempSample = allTemperatureData.allSeries[seriesIndex].LastOrDefault(x =>
                            x.timestamp <= sample.timestamp);
                        if (tempSample != null && tempSample.value.HasValue)
                        {
                            lastTemperatureValue = tempSample.value.Value;            
                        }
                        else
                        {
                            // Fallback when no earlier temperature exists or that one has no
                            // value. It uses the series' first non-null temperature, scanning from
                            // the start, or 0.0 if none has a value.
                            lastTemperatureValue = 0.0;            
                            foreach (var tempSample2 in allTemperatureData.allSeries[seriesIndex])
                            {
                                if (tempSample2.value.HasValue)
                                {
                                    lastTemperatureValue = tempSample2.value.Value;
                                    break;
                                }
                            }

                        }
                    }

                    if (sample.value.HasValue)
                    {
                        // Samples without a value stay null.
                        sample.value = calibrate(sample.value.Value, lastTemperatureValue);
                    }
                }
            }
            
            _service.UpdateAllCalibratedData(Sensor.Id, allCalibratedData, SelectedCalibration.Id, null);
            return true;
        }


        /// <summary>
        /// Loads the sensor's logger data page by page, from startIndex, until a page comes back
        /// empty. Each page's samples go through the calibration function with a temperature stream
        /// matched sample for sample, and all results are written once at the end. Returning false
        /// discards every page already recalculated.
        /// </summary>
        private bool RecalculateBinaryData()
        {
            List<double> recalculatedData = new List<double>();
            int startIndex = 0;
            SampleData sampleData;
            do
            {
                sampleData = _service.LoadAllLoggerDataBinary(Sensor.Id, DateTime.MinValue,
                    startIndex, false);

                if (sampleData.Samples.Count == 0)
                {
                    break;
                }

                IEnumerator<double> temperatureEnumerator = null;

                var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

                // The temperature data is loaded with the same startIndex, and the temperature
                // stream is rebuilt for each page.
                if (cf.OtherTemperatureSensor != null)
                {
                    SampleData tempData = _service.LoadAllLoggerDataBinary(cf.OtherTemperatureSensor.Id,
                        DateTime.MinValue, startIndex, true);

                    // One sample rate must divide the other. Rates 10 and 2 pass, but 4 and 6 fail
                    // in both directions and stop the recalculation.
                    if ((sampleData.SampleRate % tempData.SampleRate != 0) && (tempData.SampleRate % sampleData.SampleRate != 0))
                    {
                        Log.Error($"Cannot recalculate calibrated data for sensor {Sensor.Number}: " +
                                  $"Unsupported combination of sample rates for sensor and its temperature sensor (Sensor {cf.OtherTemperatureSensor.Number}). " +
                                  $"Ratio: value sample rate / temperature sample rate = {sampleData.SampleRate} / {tempData.SampleRate}");
                        return false;
                    }

                    // Sensor rate 10 and temperature rate 2 give a factor of 5, so each
                    // temperature value is used for 5 samples. NaN temperatures are rejected and
                    // the previous value is repeated instead.
                    if (sampleData.SampleRate >= tempData.SampleRate)
                    {
                        temperatureEnumerator = new UpsamlingEnumerator<double>(sampleData.SampleRate / tempData.SampleRate,
                            tempData.Samples,
                            value => !double.IsNaN(value));
                    }
                    else
                    {
                        // Temperature rate 10 and sensor rate 2 give a factor of 5; the lambda
                        // averages the first valueCount values it is handed.
                        temperatureEnumerator = new DownsamlingEnumerator<double>(tempData.SampleRate / sampleData.SampleRate,
                            tempData.Samples,
                            (values, valueCount) => values.Take(valueCount).Average());
                    }
                }
                else
                {
                    temperatureEnumerator = new ConstantEnumerator<double>(cf.Temperature);
                }


                CalibrateFunc calibrate = null;
                FieldOptodeSensor fomSensor = Sensor as FieldOptodeSensor;
                if (fomSensor != null)
                {
                    calibrate = (d, t) => fomSensor.SWcalibratedValue(d, t);
                }
                else if (Sensor is FirestingSensorV2 firestingSensorV2)
                {
                    calibrate = (d, t) => firestingSensorV2.SWcalibratedValue(d, t);
                }
                else
                {
                    FirestingSensor firestingSensor = Sensor as FirestingSensor;
                    if (firestingSensor != null)
                    {
                        calibrate = (d, t) => firestingSensor.SWcalibratedValue(d, t);
                    }
                }

                System.Diagnostics.Trace.Assert(calibrate != null);
                System.Diagnostics.Trace.Assert(temperatureEnumerator != null);


                foreach (double sample in sampleData.Samples)
                {
                    // The return value of MoveNext is not checked; once the upsampler is
                    // exhausted, Current keeps its last value.
                    temperatureEnumerator.MoveNext();
                    double calibratedValue = calibrate(sample, temperatureEnumerator.Current);
                    recalculatedData.Add(calibratedValue);
                }

                // Advances by the page size, so the next load starts after the samples just
                // handled.
                startIndex += sampleData.Samples.Count;
            } while (sampleData.Samples.Count != 0);

            // With no samples at all, nothing is written and the result is still success.
            if (recalculatedData.Count == 0)
            {
                return true;
            }

            _service.UpdateLoggerCal(Sensor.Id, recalculatedData);
            return true;
        }

        /// <summary>
        /// Runs both recalculations inside a progress dialog on the UI dispatcher. The return value
        /// comes from the RecalibrateResult that the operation returns, so it is false if the
        /// operation did not complete.
        /// </summary>
        public override bool RecalibrateExperiment()
        {
            // Recalculation needs a selected calibration: RecalculateNonBinaryData writes its Id.
            if (SelectedCalibration == null)
            {
                throw new ArgumentNullException("twoPointCalibration");
            }

            ProgressDialogResult dialogResult = null;
            // Invoke is synchronous, so dialogResult is set before the code after this call reads
            // it.
            DispatcherHelper.UIDispatcher.Invoke(() =>
            {
                // The active window becomes the dialog's owner; with no active window, null is
                // passed.
                Window toplevelWindow = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);

                dialogResult = ProgressDialog.Execute(toplevelWindow, "Recalculating data", (bw) =>
                {
                    // Both recalculations always run, binary first, even when the binary one
                    // fails; only a binary failure sets a message.
                    bool binaryOk = RecalculateBinaryData();
                    bool nonBinaryOk = RecalculateNonBinaryData();
                    return new RecalibrateResult
                    {
                        IsSuccess = binaryOk && nonBinaryOk,
                        Message = binaryOk ? string.Empty : "Recalculation of binary data failed."
                    };
                }, ProgressDialogSettings.WithSubLabel);
            });

            bool success = false;
            string message = string.Empty;

            // A result that is not a RecalibrateResult, such as a null one, leaves success false.
            var result = dialogResult.Result as RecalibrateResult;
            if (result != null)
            {
                success = result.IsSuccess;
                message = result.Message;
            }
            return success;
        }

        #endregion



        /// <summary>
        /// Any calibration that is not a TwoPointCalibration reaches the service as null through
        /// the cast.
        /// </summary>
        public override void SaveCalibration(ICalibration lastCalibration)
        {
            _service.SaveFirestingCalibration(lastCalibration as TwoPointCalibration);
        }

        /// <summary>
        /// Saved with this model's sensor Id; a calibration of another type is passed as null.
        /// </summary>
        public void SaveCalibrationBriteZa(ICalibration lastCalibration)
        {
            _service.SaveBriteZaTwoPointCalibration(lastCalibration as BriteZaTwoPointCalibration, Sensor.Id);
        }
        /// <summary>
        /// Builds a new TwoPointCalibration from the values stored by the high and low steps and
        /// the facet's Dphi values, and selects it. For V2 and BriteZa sensors, compensator
        /// parameters are stored as scaled longs, e.g. f 0.85 becomes 850 and mt 0.0012 becomes
        /// 1200. Id 0 marks the calibration as not yet saved.
        /// </summary>
        private void ApplyNewFirestingCalibration()
        {
            // Set before the type check, so a sensor of another calibration type is still marked
            // calibrated here.
            Sensor.IsCalibrated = true;
            if (Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
            {
                var cf = Sensor.CreateCalibrationFacet() as ITwoPointCalibrationFacet;

                System.Diagnostics.Trace.Assert(cf != null);
                TwoPointCalibration commonCal;
                // Matched by exact runtime type; any other sensor gets the record in the last
                // branch, without the compensator factors.
                if (Sensor.GetType() == typeof(SwFirestingSensorV2))
                {
                    Parameters parameters = ((SwFirestingSensorV2.CalibrationFacet)cf).Compensator.GetParameters();
                    SelectedCalibration = new TwoPointCalibration
                    {
                        TimeCreated = SteadyClock.Now,
                        TemperatureHigh = _calibrationTemperatureHigh,
                        TemperatureLow = _calibrationTemperatureLow,
                        Dphi0 = (int)cf.GetDphi0(),
                        Dphi100 = (int)cf.GetDphi100(),
                        FiberType = cf.SensorCode.ToString(),
                        Comment = Sensor.Name,
                        Id = 0,
                        CommentId = 0,
                        SensorId = Sensor.Id,
                        BkgComp = 0,
                        Humidity = _calibrationHumidity,
                        LedIntensity = 0,
                        PDAampLevel = 0,
                        Period = 0,
                        Pressure = _calibrationPressure,
                        RefDuration = 0,
                        Salinity = cf.Salinity * 1000,
                        TempPeriod = 0,
                        Unit = SensorUnit.mmHg,
                        Factor_f = (long) (parameters.f * 1000),
                        Factor_m = (long) (parameters.m20 * 1000),
                        comp_m_T = (long) (parameters.mt * 1000000.0),
                        comp_tau0_T = (long) (parameters.tt * 100000.0),
                        comp_KSV_T = (long) (parameters.kt * 100000.0)
                    };
                }
                else if (Sensor.GetType() == typeof(SwBriteZaMmmSensor))
                {
                    Parameters parameters = ((SwBriteZaMmmSensor.CalibrationFacet)cf).Compensator.GetParameters();
                    SelectedCalibration = new TwoPointCalibration
                    {
                        TimeCreated = SteadyClock.Now,
                        TemperatureHigh = _calibrationTemperatureHigh,
                        TemperatureLow = _calibrationTemperatureLow,
                        Dphi0 = (int)cf.GetDphi0(),
                        Dphi100 = (int)cf.GetDphi100(),
                        FiberType = cf.SensorCode.ToString(),
                        Comment = Sensor.Name,
                        Id = 0,
                        CommentId = 0,
                        SensorId = Sensor.Id,
                        BkgComp = 0,
                        Humidity = _calibrationHumidity,
                        LedIntensity = 0,
                        PDAampLevel = 0,
                        Period = 0,
                        Pressure = _calibrationPressure,
                        RefDuration = 0,
                        Salinity = cf.Salinity * 1000,
                        TempPeriod = 0,
                        Unit = SensorUnit.mmHg,
                        Factor_f = (long)(parameters.f * 1000),
                        Factor_m = (long)(parameters.m20 * 1000),
                        comp_m_T = (long)(parameters.mt * 1000000.0),
                        comp_tau0_T = (long)(parameters.tt * 100000.0),
                        comp_KSV_T = (long)(parameters.kt * 100000.0)
                    };
                }
                else
                {
                    SelectedCalibration = new TwoPointCalibration
                    {
                        TimeCreated = SteadyClock.Now,
                        TemperatureHigh = _calibrationTemperatureHigh,
                        TemperatureLow = _calibrationTemperatureLow,
                        Dphi0 = (int)cf.GetDphi0(),
                        Dphi100 = (int)cf.GetDphi100(),
                        FiberType = cf.SensorCode.ToString(),
                        Comment = Sensor.Name,
                        Id = 0,
                        CommentId = 0,
                        SensorId = Sensor.Id,
                        BkgComp = 0,
                        Humidity = _calibrationHumidity,
                        LedIntensity = 0,
                        PDAampLevel = 0,
                        Period = 0,
                        Pressure = _calibrationPressure,
                        RefDuration = 0,
                        Salinity = cf.Salinity * 1000,
                        TempPeriod = 0,
                        Unit = SensorUnit.mmHg
                    };
                }
                // Same object as SelectedCalibration, not a copy.
                commonCal = SelectedCalibration;
                // The record is saved once for each experiment DAQ device whose Device Id equals
                // this model's Device Id. With no match it is only selected, not saved.
                foreach (AppDaqDevice daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    if (daq.Device.Id == this.Device.Id)
                    {
                        _service.SaveFirestingCalibrationToCommonDatabase(Sensor, daq, commonCal);
                        _service.SaveFirestingCalibration(commonCal);
                    }
                }
            }

            // Selection happens whether or not a matching device was found.
            _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, SelectedCalibration);

            // Sent on the calling thread, which the current dispatcher's Invoke runs it on.
            _appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
        }

        /// <summary>
        /// Only resets the status; the stored temperatures, pressure and humidity, the facet and
        /// SelectedCalibration keep their values.
        /// </summary>
        public void FirestingDiscardCalibration()
        {
            FirestingCalibrationStatus = FirestingCalibrationStatus.Uncalibrated;
        }

    }
}
