using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Services;
using Suite.ServiceAgent;

namespace Suite.Infrastructure.Helpers
{
    /// <summary>
    /// The calibrations of the experiment's sensors in memory: one AppCalibration per sensor with its
    /// calibrations and the selected one, which gives the sensor's calibrated values. Calibrations
    /// and selections are read from and the selections written to the experiment through the
    /// service.
    /// </summary>
    public class CalibrationsHelper
    {
        private readonly ExperimentSettings _experimentSettings;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly IInfrastructureService _service;
        private readonly ExpressionCalibrationHelper _expressionCalibrationHelper = new ExpressionCalibrationHelper();

        public CalibrationsHelper(ExperimentSettings experimentSettings, IAppInfrastructure appInfrastructure, IInfrastructureService service)
        {
            _experimentSettings = experimentSettings;
            _appInfrastructure = appInfrastructure;
            _service = service;
            Calibrations = new List<AppCalibration>();
        }

        public IList<AppCalibration> Calibrations { get; private set; }

        /// <summary>
        /// Raised when the calibrations have been read again from the experiment.
        /// </summary>
        public event EventHandler Updated;

        /// <summary>
        /// Reads the calibrations and the selected calibration of every experiment sensor.
        /// </summary>
        public void LoadCalibrations()
        {
            var calibrations = new List<AppCalibration>();
            foreach (var sensor in _appInfrastructure.DeviceManager.ExperimentSensors)
            {
                var appCalibration = new AppCalibration(sensor);
                foreach (var calibration in _service.LoadCalibrations(_experimentSettings.ExperimentId, sensor.Id))
                {
                    appCalibration.Calibrations.Add(calibration);
                }
                var selectedId = _service.GetSelectedCalibrationId(_experimentSettings.ExperimentId, sensor);
                appCalibration.SelectedCalibration = appCalibration.Calibrations.FirstOrDefault(c => c.Id == selectedId);
                calibrations.Add(appCalibration);
            }
            Calibrations = calibrations;
        }

        /// <summary>
        /// Reads the calibrations again, after others were stored in the experiment, and tells the
        /// views.
        /// </summary>
        public void Update()
        {
            LoadCalibrations();
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Adds a calibration of the sensor; when select is set, the sensor's values are calibrated
        /// with it from now on.
        /// </summary>
        public void AddCalibration(ISensor sensor, ICalibration calibration, bool select)
        {
            var appCalibration = GetAppCalibration(sensor);
            if (!appCalibration.Calibrations.Contains(calibration))
            {
                appCalibration.Calibrations.Add(calibration);
            }
            if (select)
            {
                SetSelectedCalibration(sensor, calibration);
            }
        }

        public void SetSelectedCalibration(ISensor sensor, ICalibration calibration)
        {
            GetAppCalibration(sensor).SelectedCalibration = calibration;
            _service.SetSelectedCalibration(_experimentSettings.ExperimentId, sensor, calibration);
        }

        public ICalibration GetSelectedCalibration(ISensor sensor)
        {
            return FindAppCalibration(sensor)?.SelectedCalibration;
        }

        public long GetSelectedCalibrationId(long experimentId, ISensor sensor)
        {
            return _service.GetSelectedCalibrationId(experimentId, sensor);
        }

        /// <summary>
        /// The sensor's calibrations, or null when it has none.
        /// </summary>
        public IList<ICalibration> GetCalibrations(ISensor sensor)
        {
            var calibrations = FindAppCalibration(sensor)?.Calibrations;
            return calibrations != null && calibrations.Count > 0 ? calibrations : null;
        }

        public bool IsCalibrated(ISensor sensor)
        {
            return GetSelectedCalibration(sensor) != null;
        }

        /// <summary>
        /// The value through the sensor's selected calibration: the concentration on the line of an
        /// n-point calibration, the expression of an expression calibration. A two-point (optode)
        /// calibration is applied by the device, and a sensor without calibration keeps its value.
        /// </summary>
        public double GetCalibratedValue(ISensor sensor, double value)
        {
            var calibration = GetSelectedCalibration(sensor);
            if (calibration is NPointCalibration nPointCalibration)
                return GetNCalibratedValue(value, nPointCalibration);
            if (calibration is ExpressionCalibrationS expressionCalibration)
                return _expressionCalibrationHelper.ApplyExpression(expressionCalibration.Expression, value);
            return value;
        }

        /// <summary>
        /// The concentration where the line signal = Intercept + Slope * concentration gives the
        /// value.
        /// </summary>
        public double GetNCalibratedValue(double value, NPointCalibration calibration)
        {
            return (value - calibration.Intercept) / calibration.Slope;
        }

        /// <summary>
        /// The value of a BriteZa sensor at the given temperature. No temperature compensation
        /// formula is part of this code base, so the value goes through the calibration's line.
        /// </summary>
        public double GetBriteZaCalibratedValue(double value, BriteZaCalibration calibration, ISensor sensor, double temperature)
        {
            return GetNCalibratedValue(value, calibration);
        }

        public NPointCalibration GetLastCalibration(string deviceSerialNumber, ISensor sensor)
        {
            return _service.LoadImportedCalibrations(deviceSerialNumber, sensor, sensor.Type);
        }

        public BriteZaCalibration GetLastBriteZaCalibration(string deviceSerialNumber, ISensor sensor)
        {
            return _service.LoadImportedBriteZaCalibrations(deviceSerialNumber, sensor, sensor.Type);
        }

        public FirestingCalibration GetLastFirestingCalibration(string deviceSerialNumber, ISensor sensor)
        {
            return _service.GetLastFirestingCalibration(deviceSerialNumber, sensor);
        }

        public ExpressionCalibration GetLastExpressionCalibration(string deviceSerialNumber, ISensor sensor)
        {
            return _service.GetLastExpressionCalibration(deviceSerialNumber, sensor);
        }

        private AppCalibration FindAppCalibration(ISensor sensor)
        {
            return Calibrations.FirstOrDefault(c => c.Sensor == sensor);
        }

        private AppCalibration GetAppCalibration(ISensor sensor)
        {
            var appCalibration = FindAppCalibration(sensor);
            if (appCalibration == null)
            {
                appCalibration = new AppCalibration(sensor);
                Calibrations.Add(appCalibration);
            }
            return appCalibration;
        }
    }
}
