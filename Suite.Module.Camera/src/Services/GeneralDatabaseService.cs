/*
 * Reads experiment data for the camera module from the experiment database. It first looks up the
 * single experiment's type, then for each sensor picks the stored reading whose timestamp is
 * closest to a requested time. Profiling experiments read profile rows and logger experiments read
 * logger rows. It can also compact the current SQLite database file, logging a warning instead of
 * throwing when that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.ServiceAgent;

namespace Suite.Module.Camera.Services
{
    public class GeneralDatabaseService : IGeneralDatabaseService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private ExperimentType GetExperimentType()
        {
            string expType = "";
            using (ExperimentDB model = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Single() throws unless the experiments table holds exactly one row.
                expType = model.Experiments.Single().ExpType;
            }

            // The stored text must match an ExperimentType member name exactly, or Enum.Parse
            // throws.
            return (ExperimentType)Enum.Parse(typeof(ExperimentType), expType);
        }

        public SuiteData GetSuiteData(DateTime timestamp)
        {
            // determine if channel or profile mode
            long timestampAsDbTime = UnixTimeConverter.ToDBTime(timestamp);
            ExperimentType expType = GetExperimentType();

            SuiteData data = new SuiteData();
            List<SuiteData.SensorData> sensorData = new List<SuiteData.SensorData>();
            using (var ctx = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Maps sensor id to name; every sensor is visited, but only sensors with at least
                // one matching row add an entry.
                var sensors = ctx.Sensors.ToDictionary(s => s.Id, s => s.Name);
                if (expType == ExperimentType.Profiling)
                {
                    // profile
                    foreach (var sensor in sensors)
                    {
                        // Sorting by absolute distance picks the nearest reading on either side.
                        // Example: a request at 1000 with rows at 900 and 1150 gives distances 100
                        // and 150, so the row at 900 wins.
                        var profileData = ctx.ProfileMeasurementDatas?.Where(p => p.SensorId == sensor.Key)
                            .OrderBy(p => Math.Abs(timestampAsDbTime - p.Timestamp.Value))
                            .FirstOrDefault();
                        if (profileData != null)
                        {
                            // Only profile readings carry motor positions and depth.
                            SuiteData.SensorData sensorNode = new SuiteData.SensorData()
                            {
                                CalibratedSensorSignal = profileData.DataCalibrated,
                                RawSensorSignal = profileData.DataUncalibrated,
                                Time = UnixTimeConverter.FromDBTime(profileData.Timestamp.Value),
                                Name = sensor.Value,
                                MotorXPosition = profileData.MotorXPosition,
                                MotorYPosition = profileData.MotorYPosition,
                                Depth = profileData.Depth
                            };

                            sensorData.Add(sensorNode);
                        }
                    }
                    data.SensorDatas = sensorData;
                }
                else if (expType == ExperimentType.Logger)
                {
                    // channel
                    foreach (var sensor in sensors)
                    {
                        var logData = ctx.LoggerDatas?.Where(l => l.SensorId == sensor.Key)
                            .OrderBy(l => Math.Abs(timestampAsDbTime - l.Time))
                            .FirstOrDefault();
                        if (logData != null)
                        {
                            // Logger readings leave motor positions and depth at their null
                            // defaults.
                            SuiteData.SensorData sensorNode = new SuiteData.SensorData()
                            {
                                CalibratedSensorSignal = logData.CalibratedSensorSignal,
                                RawSensorSignal = logData.SensorSignal,
                                Time = UnixTimeConverter.FromDBTime(logData.Time),
                                Name = sensor.Value
                            };

                            sensorData.Add(sensorNode);
                        }
                    }
                    data.SensorDatas = sensorData;
                }
                // For any other experiment type SensorDatas is never assigned and stays null.
                return data;
            }
        }

        public void ShrinkDatabase()
        {
            try
            {
                SQLiteDatabase db = new SQLiteDatabase(SuiteConnection.CurrentDbPath);
                // SQLite's VACUUM rebuilds the database file and drops its unused pages, shrinking
                // it on disk.
                db.ExecuteNonQuery("VACUUM");
            }
            catch (Exception ex)
            {
                // The error is logged and swallowed, so callers get no signal that compaction
                // failed.
                Log.Warn("Failed to execute SQL in CameraImageService", ex);
            }
        }
    }
}
