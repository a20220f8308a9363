/*
 * Feeds the profile data export. DataExportModel walks every profile from all experiments, builds
 * an ExportItemSource for each, and passes it with the export sink to a new DataExporter, which
 * writes the rows. ExportItemSource fixes its sensor list once, in the constructor. Its FetchPart
 * then delivers every measurement of the profile in one call and marks itself finished, so the
 * next call returns an empty buffer and the exporter's read loop ends. The items must arrive
 * grouped by position, one per listed sensor, because the exporter slices the buffer by the sensor
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Interfaces;
using Suite.Foundation.Converters;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Export.Models;
using Suite.Module.Profiling.Models.Exporters;
using Suite.Module.Profiling.Services;
using Suite.ServiceAgent;
using Sensor = Suite.ServiceAgent.Sensor;

namespace Suite.Module.Profiling.Models
{
    internal class ExportItemSource : IExportItemSource<DataExportItem>
    {
        private readonly IProfilingService _service;
        private readonly IAppInfrastructure _appInfrastructure;
        private readonly long _profileExperimentId;

        /// <summary>
        /// Becomes true after one complete pass over the data; from then on FetchPart only clears
        /// the buffer, which the caller reads as the end of the data.
        /// </summary>
        private bool _eof;
    
        public ExportItemSource(IProfilingService service, IAppInfrastructure appInfrastructure, long profileExperimentId)
        {
            _service = service;
            _appInfrastructure = appInfrastructure;
            _profileExperimentId = profileExperimentId;

            // Built once as a list, so the repeated Sensors lookups in FetchPart and the
            // exporter's Count and column loop all see the same sensors without asking the service
            // again.
            Sensors = FindSensors(profileExperimentId).ToList();
        }

        /// <summary>
        /// Receives the profile experiment id. With 0 it returns all experiment sensors of the
        /// device manager; otherwise it returns the profile's sensors, matched by Id to those
        /// experiment sensors and kept in the profile's order.
        /// </summary>
        private IEnumerable<ISensor> FindSensors(long deviceId)
        {
            if (deviceId == 0)
            {
                return _appInfrastructure.DeviceManager.ExperimentSensors;
            }

            // A profile sensor not found among the experiment sensors is left out of the list.
            return _service.GetProfileSensors(_profileExperimentId).Select(
                sensor =>
                    _appInfrastructure.DeviceManager.ExperimentSensors.FirstOrDefault(s => s.Id == sensor.Id))
                .Where(s => s != null).ToList();
        }

        public IEnumerable<ISensor> Sensors { get; }

        /// <summary>
        /// Clearing first matters, because an empty buffer is the only end signal the caller
        /// checks.
        /// </summary>
        public void FetchPart(IList<DataExportItem> partBuffer)
        {
            partBuffer.Clear();

            if (_eof)
            {
                return;
            }

            IDisposable dataLifetime;
            // The query stays valid only while dataLifetime is alive, so dataLifetime is disposed
            // in the finally block after the enumeration, also when the loop throws.
            IQueryable<ProfileMeasurementData> data = _service.LoadDataForProfile(_profileExperimentId, out dataLifetime);
            
            try
            {
                foreach (ProfileMeasurementData measurement in data)
                {
                    DateTime? measurementTime = null;
                    if (measurement.Timestamp != null)
                    {
                        measurementTime = UnixTimeConverter.FromDBTime(measurement.Timestamp.Value);
                    }

                    ISensor sensor = Sensors.FirstOrDefault(s => s.Id == measurement.SensorId);
                    // Measurements of a sensor left out of Sensors are left out too, so that each
                    // cycle still has one item per column group.
                    if (sensor == null)
                    {
                        continue;
                    }
                    
                    // The profile name is requested from the service once for every measurement.
                    partBuffer.Add(new DataExportItem
                    {
                        ProfileName = _service.GetProfileName(measurement.ProfileId),
                        Sensor = sensor,
                        Time = measurementTime,
                        Cycle = measurement.Cycle,
                        MotorDepth = measurement.Depth,
                        MotorXPosition = measurement.MotorXPosition,
                        MotorYPosition = measurement.MotorYPosition,
                        StandardDeviation = measurement.Standard_deviation,
                        XCalibrated = measurement.DataCalibrated,
                        XUnCalibrated = measurement.DataUncalibrated
                    });
                }
                
                // Set only after the whole enumeration has succeeded; if the enumeration throws,
                // the flag stays false and the exception leaves the method after disposal.
                _eof = true;
            }
            finally
            {
                dataLifetime.Dispose();
            }
        }
    }

    internal class DataExportModel : AExportModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly IProfilingService _service;

        public DataExportModel(IProfilingService service, IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
            _service = service;
        }

        protected override void ExportData(IExportWriter sink)
        {
            // Each profile gets its own exporter, and so its own section group in the sink.
            foreach (ServiceAgent.ProfileExperiment profile in _service.GetProfilesFromAllExperiments())
            {
                var exporter = new DataExporter();
                // When CreateSource returns null, the profile is skipped.
                IExportItemSource<DataExportItem> source = CreateSource(profile.Id);
                if (source == null)
                {
                    continue;
                }
                exporter.Export(profile, source, sink);
            }
        }

        /// <summary>
        /// Returns null, so the profile is skipped, when the service gives no sensor list or when
        /// building the source throws. The exception is logged instead of stopping the export of
        /// the other profiles.
        /// </summary>
        private IExportItemSource<DataExportItem> CreateSource(long profileId)
        {
            IExportItemSource<DataExportItem> source = null;

            IList<Sensor> profileSensors = _service.GetProfileSensors(profileId);
            if (profileSensors != null)
            {
                try
                {
                    int lastDeviceId = 0;
                    foreach (Sensor enumerator in profileSensors.Where(enumerator => enumerator.DeviceId != lastDeviceId))
                    {
                        lastDeviceId = (int)enumerator.DeviceId;
                    }

                    // Find export item source
                    source = new ExportItemSource(_service, AppInfrastructure, profileId);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to export data {0}", ex);
                }
            }

            return source;
        }
    }
}
