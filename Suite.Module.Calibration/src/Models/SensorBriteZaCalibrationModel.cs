/*
 * Calibrates one sensor channel of a BriteZa device by collecting points that pair a concentration
 * with the sensor's latest reading, fitting a straight line through them, and then saving,
 * applying or re-applying that fit. Points gather in CalibrationPoints, and each add or delete
 * that leaves at least two points refits into SelectedBriteZaCalibration; events tell listeners
 * about new points, cleared points and applied calibrations. Saving takes two calls in order:
 * SaveNewCalibration stores the fit and remembers its comment id, then AddCalibration registers
 * the fit in memory under the returned id. Light sensors use a separate path in which off and on
 * signals become points at -1 and 1. RecalibrateExperiment rewrites stored logger data and series
 * data with the selected calibration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Events;
using static Suite.Module.Calibration.Events.EventHandlers;
using Suite.Module.Calibration.Services;
using Suite.Module.Calibration.ViewModels;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using Suite.Utilities.Progressdialog;
using Cyveto.Science;

namespace Suite.Module.Calibration.Models
{
    /// <summary>
    /// Many members cast Sensor to SwBriteZaMmmSensor or Sensor.SensorSpecific to
    /// LightSensorSpecific directly, so they only work when the sensor has those concrete types.
    /// </summary>
    public class SensorBriteZaCalibrationModel : ASensorCalibrationModel
    {
        /// <summary>
        /// The base constructor receives the same arguments and supplies SelectedCalibration and
        /// Calibrations, which are read below. The constructor then chooses calibrationType, which
        /// later decides whether AddCalibration does anything and which selection property is
        /// filled.
        /// </summary>
        public SensorBriteZaCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure, ISensor sensor, IDevice device, int channelNumber)
            : base(service, appInfrastructure, sensor, device, channelNumber)
        {
            Log.Info("Creating Sensor calibration.");
            _service = service;
            _appInfrastructure = appInfrastructure;
            this.Sensor = sensor;
            this.Device = device;
            this.ChannelNumber = channelNumber;


            // The calibration class depends on the sensor's common type: amperometric,
            // conductivity and light-flash sensors use BriteZaCalibration, and every other type
            // uses TwoPointCalibration. The cast assumes the sensor is a SwBriteZaMmmSensor and
            // throws if it is not.
            if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical)
            {
                calibrationType = typeof(BriteZaCalibration);

                if (base.SelectedCalibration != null)
                {
                    if (base.SelectedCalibration.GetType() == typeof(NPointCalibration))
                    {
                        // An amperometric sensor may hold a plain NPointCalibration; it is wrapped
                        // so that it can be used as a BriteZaCalibration.
                        SelectedBriteZaCalibration = new BriteZaCalibration(base.SelectedCalibration as NPointCalibration);
                    }
                    else
                    {
                        SelectedBriteZaCalibration = base.SelectedCalibration as BriteZaCalibration;
                    }
                }
            }
            else if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.Conductivity)
            {
                calibrationType = typeof(BriteZaCalibration);

                if (base.SelectedCalibration != null)
                {
                    SelectedBriteZaCalibration = base.SelectedCalibration as BriteZaCalibration;
                }
            }
            else if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.LightFlash)
            {
                calibrationType = typeof(BriteZaCalibration);

                if (base.SelectedCalibration != null)
                {
                    SelectedBriteZaCalibration = base.SelectedCalibration as BriteZaCalibration;
                }
            }
            else
            {
                calibrationType = typeof(TwoPointCalibration);

                if (base.SelectedCalibration != null)
                {
                    // The setter of the new SelectedCalibration writes back to base, so a stored
                    // selection that is not a TwoPointCalibration is replaced by null here.
                    SelectedCalibration = base.SelectedCalibration as TwoPointCalibration;
                }
            }

            // A fresh empty list; LoadCalibrationPoints below replaces it only when a selected
            // BriteZa calibration has points.
            CalibrationPoints = new List<CalibrationPoint>();


            if (Calibrations != null)
            {

                // The selection held by CalibrationsHelper for this sensor takes precedence over
                // the base selection set above. With no such selection, the last entry of
                // Calibrations is used instead.
                if (_appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) != null)
                {
                    if (calibrationType == typeof(TwoPointCalibration))
                    {
                        SelectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) as TwoPointCalibration;
                    }
                    if (calibrationType == typeof(BriteZaCalibration))
                    {
                        SelectedBriteZaCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) as BriteZaCalibration;
                    }
                }
                else
                {
                    // Each as cast yields null when the last calibration is not of that property's
                    // type.
                    SelectedCalibration = Calibrations[Calibrations.Count - 1] as TwoPointCalibration;
                    SelectedBriteZaCalibration = Calibrations[Calibrations.Count - 1] as BriteZaCalibration;
                }

                if (calibrationType == typeof(BriteZaCalibration))
                {
                    LoadCalibrationPoints(SelectedBriteZaCalibration);
                }
            }

        }

        public BriteZaCalibration SelectedBriteZaCalibration { get; set; }

        /// <summary>
        /// Hides the base property with a typed view; the getter returns null whenever base holds a
        /// calibration of another type.
        /// </summary>
        public new TwoPointCalibration SelectedCalibration { get => base.SelectedCalibration as TwoPointCalibration; set => base.SelectedCalibration = value; }
        /// <summary>
        /// Reference value read by AddPointRedox; AddPoint takes its concentration as an argument
        /// instead.
        /// </summary>
        public double Concentration { get; set; }

        /// <summary>
        /// Working set of points for the current fit. LoadCalibrationPoints and
        /// UpdateLightCalibrationPoints may replace it with a new list, so callers should not keep
        /// a reference across those calls.
        /// </summary>
        public List<CalibrationPoint> CalibrationPoints { get; private set; }

        public event PointAddedEventHandler PointAdded;
        public event EventHandler LightCalibrationChanged;
        public event EventHandler CalibrationRetrieved;
        public event EventHandler ClearAllCalibrationPoints;

           
        /// <summary>
        /// Pairs the given concentration with the sensor's last reading. Because
        /// EvaluateExperimentUnits runs first, a unit mismatch clears the old points before the new
        /// one is added, so the new point may start a fresh set.
        /// </summary>
        public void AddPoint(double concentration)
        {
            double signal = Sensor.GetLastValue();
            EvaluateExperimentUnits();
            var calibrationPoint = new CalibrationPoint
            {
                Concentration = concentration,
                Signal = signal,
                Time = SteadyClock.Now
            };

            this.CalibrationPoints.Add(calibrationPoint);

            //Only do autocalc if we have at least 2 points
            if (this.CalibrationPoints.Count >= 2)
            {
                // If the fit yields NaN, CalculateLatestRate returns null and the selection
                // becomes null. With exactly two points the fitted line passes through both, so R2
                // is 1.
                SelectedBriteZaCalibration = CalculateLatestRate();
            }

            // Raised for every added point, including the first; Calibration is then whatever
            // selection existed before.
            PointAdded?.Invoke(this, new PointEventArgs() { Point = calibrationPoint, Calibration = SelectedBriteZaCalibration});
        }

        /// <summary>
        /// Compares the description of the selected calibration's unit with the sensor's unit text
        /// and clears all points when they differ. Without a selected calibration nothing is
        /// compared.
        /// </summary>
        private void EvaluateExperimentUnits()
        {
            string sensorUnit = SensorsHelper.GetSensorUnits(Sensor);
            if (SelectedBriteZaCalibration != null)
            {
                if (EnumHelper<SensorUnit>.GetEnumDescription(SelectedBriteZaCalibration.Unit.ToString()) != sensorUnit)
                    ClearPoints();
            }
        }

        /// <summary>
        /// Discards all points and builds exactly two from the Concentration property and the last
        /// reading. For example, Concentration 220 and reading 20 give points (200, signal 0) and
        /// (220, signal 20). The temperature argument is not read here.
        /// </summary>
        public void AddPointRedox(double concentration,double temperature)
        {
            ClearPoints();
            double signal = Sensor.GetLastValue();
            double redoxPotential = Concentration - signal;

            var calibrationPoint = new CalibrationPoint
            {
                Concentration = redoxPotential,
                Signal = 0f,
                Time = SteadyClock.Now
            };
            this.CalibrationPoints.Clear();
            this.CalibrationPoints.Add(calibrationPoint);

            var calibrationPoint2 = new CalibrationPoint
            {
                Concentration = Concentration,
                Signal = signal,
                Time = SteadyClock.Now
            };

            this.CalibrationPoints.Add(calibrationPoint2);

            //Only do autocalc if we have at least 2 points
            if (this.CalibrationPoints.Count >= 2)
            {
                SelectedBriteZaCalibration = CalculateLatestRate();
            }

            // One PointAdded event per point, both carrying the same new fit.
            PointAdded?.Invoke(this, new PointEventArgs() { Point = calibrationPoint, Calibration = SelectedBriteZaCalibration });
            PointAdded?.Invoke(this, new PointEventArgs() { Point = calibrationPoint2, Calibration = SelectedBriteZaCalibration });

        }

        /// <summary>
        /// Removes only the first point whose signal and concentration both equal those of
        /// pointToDelete, so the argument may be a copy rather than the stored instance.
        /// </summary>
        public void DeletePoint(CalibrationPoint pointToDelete)
        {
            if (CalibrationPoints != null && pointToDelete != null)
            {
                foreach (CalibrationPoint p in CalibrationPoints)
                {
                    if (p.Signal.Equals(pointToDelete.Signal))
                    {
                        if (p.Concentration.Equals(pointToDelete.Concentration))
                        {
                            CalibrationPoints.Remove(p);
                            // Leaving the loop at once is required, because continuing a foreach
                            // over a List after Remove throws InvalidOperationException.
                            break;
                        }
                    }
                }

                //Only do autocalc if we have at least 2 points
                if (this.CalibrationPoints.Count >= 2)
                {
                    SelectedBriteZaCalibration = CalculateLatestRate();
                }
            }

        }

        /// <summary>
        /// Drops both the fit and the points and tells listeners through ClearAllCalibrationPoints
        /// with null event arguments. CalibrationIsDeselected is only ever set to true within this
        /// class.
        /// </summary>
        public void ClearPoints()
        {
            SelectedBriteZaCalibration = null;
            this.CalibrationPoints.Clear();
            ClearAllCalibrationPoints?.Invoke(this, null);
            CalibrationIsDeselected = true;
        }

        public bool CalibrationIsDeselected { get; set; }

        /// <summary>
        /// Comment id written by SaveNewCalibration and read by AddCalibrationBriteza, so
        /// SaveNewCalibration must run first for the saved record and the in-memory copy to share
        /// it.
        /// </summary>
        public long CurrentCommentId { get; set; }

                /// <summary>
                /// Stores the current fit together with the sensor's calibration temperature,
                /// pressure, pre-amp gain, polarisation, A number, salinity and serial. It returns
                /// the Id held by the new calibration after the service calls, or 0 when the fit
                /// fails.
                /// </summary>
                public long SaveNewCalibration()
        {
            // CalculateLatestRate returns null when the fit fails; then nothing is saved.
            BriteZaCalibration calc = CalculateLatestRate();
            if (calc == null)
            {
                Log.Warn("Failed to add new calibration.");
                return 0;
            }
            var newCalibration = new BriteZaCalibration(calc.ExperimentId)
            {
                CommentId = calc.CommentId,
                Id = calc.Id,
                Intercept = calc.Intercept,
                Points = calc.Points,
                R2 = calc.R2,
                TimeCreated = calc.TimeCreated,
                Slope = calc.Slope,
                Unit = calc.Unit
            };
            newCalibration.calibration_Temp = (Sensor as SwBriteZaMmmSensor).CalibrationTemp;
            newCalibration.calibration_pressure = (Sensor as SwBriteZaMmmSensor).CalibrationPressure;
            // Relative humidity is recorded as a fixed 100.
            newCalibration.calibration_relative_humidity = 100;
            var sensor = Sensor;
            var gain = (Sensor as SwBriteZaMmmSensor).PreAmp;
            var polarization = (Sensor as SwBriteZaMmmSensor).Polarisation;
            var anumber = (Sensor as SwBriteZaMmmSensor).ANumber;
            newCalibration.ANumber = anumber;
            newCalibration.Salinity = (int)(Sensor as SwBriteZaMmmSensor).Salinity;
            newCalibration.Gain = (int)gain;
            newCalibration.Polarisation = (int)polarization;
            // A missing serial is stored as the text "-1"; the same rule fills Sensor.Comment
            // below.
            newCalibration.SerialNumber = (Sensor as SwBriteZaMmmSensor).SensorSerial == null ? "-1" : (Sensor as SwBriteZaMmmSensor).SensorSerial.ToString();
            if (newCalibration != null)
            {
                // The common-database copy is written once for each experiment DAQ device whose
                // Device.Id matches this model's device; the experiment copy below is written in
                // any case.
                foreach (AppDaqDevice Daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                {
                    if (Daq.Device.Id == this.Device.Id)
                    {
                        Sensor.Comment = (Sensor as SwBriteZaMmmSensor).SensorSerial == null ? "-1" : (Sensor as SwBriteZaMmmSensor).SensorSerial.ToString();
                        _service.SaveBriteZaCalibrationToCommonDatabase(Sensor, Daq, newCalibration, CalibrationPoints);
                    }
                }
                _service.AddCalibrationBriteZa(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, newCalibration, CalibrationPoints);

                CurrentCommentId = newCalibration.CommentId;
                return newCalibration.Id;
            }
                
            // if we hit this - we didn't add a calibration.
            Log.Warn("Failed to add new calibration.");
            return 0;

        }

        /// <summary>
        /// Only acts when the constructor chose BriteZaCalibration; for two-point sensors the call
        /// does nothing.
        /// </summary>
        public void AddCalibration(long calibrationId)
        {
            if (calibrationType == typeof(BriteZaCalibration))
            {
                AddCalibrationBriteza(calibrationId);
            }
        }

        /// <summary>
        /// Refits from the current points instead of reloading the stored record, then stamps it
        /// with the given id and CurrentCommentId. Unlike SaveNewCalibration it sets no salinity.
        /// </summary>
        private void AddCalibrationBriteza(long calibrationId)
        {
            BriteZaCalibration calc = CalculateLatestRate();
            // As in SaveNewCalibration, a failed fit adds nothing.
            if (calc == null)
            {
                Log.Warn("Failed to add new calibration.");
                return;
            }
            calc.Id = calibrationId;
            calc.CommentId = CurrentCommentId;
            var newCalibration = new BriteZaCalibration(calc.ExperimentId)
            {
                CommentId = calc.CommentId,
                Id = calc.Id,
                Intercept = calc.Intercept,
                Slope = calc.Slope,
                Points = calc.Points,
                R2 = calc.R2,
                TimeCreated = calc.TimeCreated,
                Unit = calc.Unit
            };
            var sensor = Sensor;
            var gain = (Sensor as SwBriteZaMmmSensor).PreAmp;
            var polarization = (Sensor as SwBriteZaMmmSensor).Polarisation;
            var anumber = (Sensor as SwBriteZaMmmSensor).ANumber;
            newCalibration.Gain = (int)gain;
            newCalibration.Polarisation = (int)polarization;
            newCalibration.ANumber = anumber;
            newCalibration.calibration_Temp = (Sensor as SwBriteZaMmmSensor).CalibrationTemp;
            newCalibration.calibration_pressure = (Sensor as SwBriteZaMmmSensor).CalibrationPressure;
            newCalibration.calibration_relative_humidity = 100;
            newCalibration.SerialNumber = (Sensor as SwBriteZaMmmSensor).SensorSerial == null ? "-1" : (Sensor as SwBriteZaMmmSensor).SensorSerial.ToString();
            // add calibration to the helper (that will represent the calibrations in memory)
            _appInfrastructure.CalibrationsHelper.AddCalibration(Sensor, newCalibration, true);
            // also make sure the sensor has got a reference to the calibration helper which it looks at all the time to get the calibration.
            _appInfrastructure.DeviceManager.UpdateCalibrations(_appInfrastructure.CalibrationsHelper, Sensor, newCalibration);
            SelectedBriteZaCalibration = newCalibration;
            // The point list is copied, so later edits to CalibrationPoints do not change the
            // registered calibration's list.
            SelectedBriteZaCalibration.Points = new List<CalibrationPoint>(CalibrationPoints);
        }

        /// <summary>
        /// Reads the sensor's binary logger samples in pages, starting at offset 0 and moving
        /// forward by each page's size until a page comes back empty. It then converts every value
        /// through the selected calibration and writes the whole list back. The result is always
        /// true.
        /// </summary>
        private bool RecalculateBinaryData()
        {
            BriteZaCalibration activeCalibration = SelectedBriteZaCalibration;
            List<double> allLoggedValues = new List<double>();

            int offset = 0;
            SampleData loadAllLoggerDataBinary;
            do
            {
                loadAllLoggerDataBinary = _service.LoadAllLoggerDataBinary(Sensor.Id, DateTime.MinValue, offset, false);
                allLoggedValues.AddRange(loadAllLoggerDataBinary.Samples);
                offset += loadAllLoggerDataBinary.Samples.Count;
            } while (loadAllLoggerDataBinary.Samples.Count != 0);


            for (int i = 0; i < allLoggedValues.Count; i++)
            {
                // Each stored value is converted through the N-point form of the selected
                // calibration; the cast works because BriteZaCalibration is used here as an
                // NPointCalibration.
                allLoggedValues[i] = _appInfrastructure.CalibrationsHelper.GetNCalibratedValue(allLoggedValues[i], (NPointCalibration)activeCalibration);
            }

            _service.UpdateLoggerCal(Sensor.Id, allLoggedValues);

            return true;
        }

        /// <summary>
        /// Recalibrates every value in every stored series. The temperature starts as the
        /// Temperature property and, when an optode sensor is chosen, follows that sensor's value
        /// at the same series and index.
        /// </summary>
        private bool RecalculateNonBinaryData(BackgroundWorker bw)
        {
            BriteZaCalibration activeCalibration = SelectedBriteZaCalibration;
            AllTimeStampedDataPoints allData = _service.LoadAllData(Sensor.Id,false);
            // Stays default unless an optode sensor supplies temperatures; the loop only reads it
            // in that case.
            AllTimeStampedDataPoints tempData = default(AllTimeStampedDataPoints);

            double temperatureToUse = Temperature; //Selected Optode or the multi tempeartures selected or the temperature entered text
            bool isUsingOptodeForTempeartureComp = OptodeSelectedTemperatureMode?.Sensor != null; //Selected Optode or the multi tempeartures selected

            if (isUsingOptodeForTempeartureComp)
                tempData = _service.LoadAllData(OptodeSelectedTemperatureMode.Sensor.Id,true);

            ProgressDialog.Report(bw, "Step 1/3: Recalibrating...");

            for (int i = 0; i < allData.allSeries.Count; i++)
            {
                for (int s = 0; s < allData.allSeries[i].Count; s++)
                {
                    var point = allData.allSeries[i][s];

                    //Get the temperature if the optodes are feeding in the temperature; where the
                    // optode's series has no value at this point, the last temperature is kept.
                    if (isUsingOptodeForTempeartureComp && OptodeSelectedTemperatureMode.Sensor != null && s < tempData.allSeries[i].Count && tempData.allSeries[i][s].value.HasValue)
                        temperatureToUse = tempData.allSeries[i][s].value.Value;//Selected Optode data points

                    // Points without a value are left empty rather than converted.
                    if (point.value.HasValue)
                    {
                        point.value = _appInfrastructure.CalibrationsHelper.GetBriteZaCalibratedValue(point.value.Value, 
                                                                                                     activeCalibration, 
                                                                                                     Sensor,
                                                                                                     temperatureToUse); 
                    }
                }
            }
            // The modified series are written back in one call, which also receives the worker for
            // progress reports.
            _service.UpdateAllCalibratedData(Sensor.Id, allData,bw);
            return true;

        }     

        /// <summary>
        /// Returns false without changing data when there is no selection, when the selection has
        /// no points, or when the sensor is a light sensor. Otherwise it runs the binary pass, then
        /// the series pass, in a progress dialog owned by the active window, or by none if no
        /// window is active, and then announces the change.
        /// </summary>
        public override bool RecalibrateExperiment()
        {
            if (SelectedBriteZaCalibration == null) return false;
            NPointCalibration nPointCalibration = (NPointCalibration) SelectedBriteZaCalibration;
            if (nPointCalibration == null) throw new ArgumentNullException(nameof(nPointCalibration));

            if (nPointCalibration.Points?.Count <= 0) return false;

            if (Sensor.Type == SensorType.Light) return false; //Only if its a sensor we can recalibrate

            ProgressDialog.Execute(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
            "Recalculating data",
            bw =>
            {
                RecalculateBinaryData();
                RecalculateNonBinaryData(bw);
            },
            ProgressDialogSettings.WithSubLabel);

            _appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgCalibrationChanged());
            return true;

        }

        public override void SaveCalibration(ICalibration iCalibration)
        {
            // BriteZaCalibration is saved together with its points, and a single zero point is used
            // when it has none. Any other input is saved as a two-point calibration, with twoPObj
            // null if the type does not match.
            var calObj=iCalibration as BriteZaCalibration;
            if (calObj != null)
            {
                List<CalibrationPoint> cp = null;
                if (calObj.Points != null)
                {
                    // ToList gives the service a separate list, not the calibration's own point
                    // collection.
                    cp = calObj.Points.ToList();
                }
                else
                {
                    //Add a deault point
                    var single = new CalibrationPoint();
                    single.Signal = 0;
                    single.Concentration = 0;
                    cp = new List<CalibrationPoint>();
                    cp.Add(single);
                }

                _service.AddCalibrationBriteZa(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, calObj, cp);
                Log.Info("Saved old calibration to db.");
            }

            BriteZaTwoPointCalibration twoPObj = iCalibration as BriteZaTwoPointCalibration;
            if (calObj == null)
            {
                
                _service.SaveBriteZaTwoPointCalibration(twoPObj, Sensor.Id);
                Log.Info("Saved old calibration to db.");
            }


            // if we did not get any calibration - there was nothing to save.
            if (calObj == null && twoPObj ==null)
            {
                Log.Warn("Failed to add new calibration.");
            }
        }

        /// <summary>
        /// Only the log line runs at once. The rest is queued on the UI dispatcher, so the
        /// selection, the loaded points and the messages change after this method has returned.
        /// </summary>
        public void ApplyCalibration(BriteZaCalibration selectedCalibration)
        {
            Log.Info("Apply calibration, calibrationId:" + selectedCalibration.Id);
            Application.Current.Dispatcher.BeginInvoke(new Action(async () =>
            {
                SelectedBriteZaCalibration = selectedCalibration;
                Sensor.IsCalibrated = true;
                // For a light sensor this also sets the sensor's off and on signals from the first
                // two stored points.
                LoadCalibrationPoints(selectedCalibration);
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor,selectedCalibration);
                
                // update banners on chart series.
                CalibrationRetrieved?.Invoke(this, null);
                _appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgCalibrationChanged());

                // Adds a calibration comment naming the sensor and the applied calibration id.
                _appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgAddComment(SteadyClock.Now, Sensor.Name + ": Applied calibration "+selectedCalibration.Id, CommentType.Calibration, -1));

            }));
        }

        /// <summary>
        /// Fits a line over all points, from index 0 to the count, with the shared regression
        /// routine. It returns null if slope, intercept or R2 is NaN. The unit comes from the
        /// selected calibration unless that is missing or NA, in which case the sensor's unit is
        /// used.
        /// </summary>
        private BriteZaCalibration CalculateLatestRate()
        {
            BriteZaCalibration briteZaCalibration = null;

            int pointsCount = CalibrationPoints.Count;
            var concentrations = new double[pointsCount];
            var signals = new double[pointsCount];
            for (int i = 0; i < pointsCount; i++)
            {
                concentrations[i] = CalibrationPoints[i].Concentration;
                signals[i] = CalibrationPoints[i].Signal;
            }

            double rate, intercept, rSqr;
            Science.LinearRegression(concentrations, signals, 0, concentrations.Length, out rSqr, out intercept, out rate);

            //check for validity of calculations
            if (!double.IsNaN(rate) && !double.IsNaN(intercept) && !double.IsNaN(rSqr))
            {
                SensorUnit calculationUnit = SensorUnit.NA;
                if (SelectedBriteZaCalibration != null)
                {
                    if (SelectedBriteZaCalibration.Unit != SensorUnit.NA)
                        calculationUnit = SelectedBriteZaCalibration.Unit;
                    else
                        calculationUnit = Sensor.Unit;
                }
                else
                    calculationUnit = Sensor.Unit;

                briteZaCalibration = new BriteZaCalibration(_appInfrastructure.ExperimentSettings.ExperimentId)
                {
                    TimeCreated = SteadyClock.Now,
                    Slope = rate,
                    Intercept = intercept,
                    R2 = rSqr,
                    Unit = calculationUnit
                };

                // A new calibration gets the sensor name as its comment when it has none.
                if (string.IsNullOrEmpty(briteZaCalibration.Comment))
                {
                    briteZaCalibration.Comment = Sensor.Name;
                }

            }

            return briteZaCalibration;
        }

        /// <summary>
        /// Makes the given calibration current and loads its points into CalibrationPoints.
        /// </summary>
        public void LoadSelectedCalibrationPoints(BriteZaCalibration calibration)
        {
            SelectedBriteZaCalibration = calibration;
            LoadCalibrationPoints(SelectedBriteZaCalibration);
        }

        /// <summary>
        /// Copies the calibration's point list when it has one; a calibration without points leaves
        /// CalibrationPoints unchanged. The list is new, but its CalibrationPoint objects are the
        /// calibration's own.
        /// </summary>
        private void LoadCalibrationPoints(NPointCalibration selectedCalibration)
        {

            if (selectedCalibration?.Points != null)
            {
                List<CalibrationPoint> calibrationPoints = new List<CalibrationPoint>(selectedCalibration.Points);
                if (this.Sensor.Type == SensorType.Light)
                {
                    // For a light sensor the first two points are forced to concentrations -1
                    // (off) and 1 (on), which changes those shared point objects, and their
                    // signals become the sensor's off and on signals. With fewer than two points
                    // only a warning is logged.
                    if (calibrationPoints.Count >= 2)
                    {
                        calibrationPoints[0].Concentration = -1;
                        calibrationPoints[1].Concentration = 1;
                        var lightSensor = (LightSensorSpecific)this.Sensor.SensorSpecific;
                        lightSensor.LightOffSignal = calibrationPoints[0].Signal;
                        lightSensor.LightOnSignal = calibrationPoints[1].Signal;
                        UpdateLightCalibrationPoints(lightSensor);
                    }
                    else
                    {
                        Log.Warn("Light Calibration points should be only two.");
                    }
                }

                // CalibrationPoints ends as this copied list, replacing any list that
                // UpdateLightCalibrationPoints built just above.
                CalibrationPoints = calibrationPoints;
            }

        }

        /// <summary>
        /// Records the sensor's latest reading as the light-on signal and returns it.
        /// CalibrateLightOff below does the same for the off signal.
        /// </summary>
        public double CalibrateLightOn()
        {
            var lightSensor = (LightSensorSpecific)this.Sensor.SensorSpecific;
            lightSensor.LightOnSignal = Sensor.GetLastValue();
            return lightSensor.LightOnSignal.Value;
        }

        public double CalibrateLightOff()
        {
            var lightSensor = (LightSensorSpecific)this.Sensor.SensorSpecific;
            lightSensor.LightOffSignal = Sensor.GetLastValue();
            return lightSensor.LightOffSignal.Value;
        }

        /// <summary>
        /// True only when the sensor has light-specific settings and both off and on signals are
        /// set.
        /// </summary>
        public bool CanApplyLightSensorCalibration
        {
            get
            {
                LightSensorSpecific lightSensor = (LightSensorSpecific)this.Sensor.SensorSpecific;
                if (lightSensor != null)
                {
                    if (lightSensor.LightOffSignal.HasValue)
                        if (lightSensor.LightOnSignal.HasValue)
                            return true;
                }
                return false;

            }
        }

        /// <summary>
        /// Stores both signals, marks the sensor as calibrated and rebuilds the two light points. A
        /// missing selection is replaced by a new calibration in the sensor's unit. The
        /// calibration's fit values are left as they are; only its time is renewed before it is
        /// saved with the points and set as the sensor's selection.
        /// </summary>
        public void ApplyLightSensorCalibration(double lightOnSignal, double lightOffSignal)
        {
            var lightSensor = (LightSensorSpecific)this.Sensor.SensorSpecific;
            if (lightSensor != null)
            {
                lightSensor.LightOnSignal = lightOnSignal;
                lightSensor.LightOffSignal = lightOffSignal;
                Sensor.IsCalibrated = true;
                lightSensor.IsCalibrated = true;
                UpdateLightCalibrationPoints(lightSensor);

                long experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;
                if (SelectedBriteZaCalibration == null)
                {
                    SelectedBriteZaCalibration = new BriteZaCalibration(_appInfrastructure.ExperimentSettings.ExperimentId);
                    SelectedBriteZaCalibration.Unit = Sensor.Unit;
                }
                SelectedBriteZaCalibration.TimeCreated = DateTime.Now;
                _service.AddLightCalibration(experimentId, Sensor.Id, SelectedBriteZaCalibration, CalibrationPoints);

                // also make sure the sensor has got a reference to the calibration helper which it looks at all the time to get the calibration.
                _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, SelectedBriteZaCalibration);

                _appInfrastructure.Messenger.Send(new global::Suite.Infrastructure.Messages.MsgCalibrationChanged());
                _appInfrastructure.Messenger.Send(new global::Suite.Infrastructure.Messages.MsgAddComment(SteadyClock.Now,"Calibrated " + Sensor.Name, CommentType.Calibration,-1));

                LightCalibrationChanged?.Invoke(this, null);

            }

        }

        /// <summary>
        /// Replaces CalibrationPoints with exactly two new points, but only when both signals are
        /// set. For example, off 0.2 and on 3.5 give points (-1, 0.2) and (1, 3.5).
        /// </summary>
        private void UpdateLightCalibrationPoints(LightSensorSpecific lightSensor)
        {
            if (lightSensor != null)
            {
                if (lightSensor.LightOffSignal.HasValue)
                {
                    if (lightSensor.LightOnSignal.HasValue)
                    {
                        // A null list is replaced, while an existing list is cleared and reused,
                        // so other holders of that list see the new points.
                        if (CalibrationPoints == null || CalibrationPoints.Count == 0)
                        {
                            CalibrationPoints = new List<CalibrationPoint>()
                            {
                                new CalibrationPoint(),
                                new CalibrationPoint()
                            };
                        }
                        else
                        {
                            CalibrationPoints.Clear();
                            CalibrationPoints.Add(new CalibrationPoint());
                            CalibrationPoints.Add(new CalibrationPoint());
                        }
                        CalibrationPoints[0].Concentration = -1;
                        CalibrationPoints[0].Signal = lightSensor.LightOffSignal.Value;
                        CalibrationPoints[1].Concentration = 1;
                        CalibrationPoints[1].Signal = lightSensor.LightOnSignal.Value;
                    }

                }
            }
        }

        /// <summary>
        /// Fallback temperature for series recalculation, used whenever no optode value is
        /// available for a point.
        /// </summary>
        public double Temperature { get; internal set; }

        private readonly ICalibrationService _service;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Set once in the constructor, to BriteZaCalibration or TwoPointCalibration.
        /// </summary>
        private Type calibrationType;

        /// <summary>
        /// When its Sensor is set, RecalculateNonBinaryData loads that sensor's data and takes
        /// per-point temperatures from it.
        /// </summary>
        public OptodeTemperatureViewModel OptodeSelectedTemperatureMode
        {
            get { return _optodeSelectedTemperatureMode; }
            set { _optodeSelectedTemperatureMode = value; }
        }
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private OptodeTemperatureViewModel _optodeSelectedTemperatureMode;
    }
}
