/*
 * Loads experiment data in two ways: two methods read every row of the Experiment and
 * MasterExperiment tables from a separate SQLite file at ApplicationConstants.OldDatabasePath into
 * in-memory lists, and the rest query the ExperimentDB context built from
 * SuiteConnection.ConnectionString. LoadExperiment returns the first stored experiment and, from
 * the stored calibrations, comments and sensor names, decides whether to show a
 * possible-calibration-error dialog. Each method opens and disposes its own connection or context,
 * so the static logger is the only state shared between calls.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Core;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Suite.Device;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.ServiceAgent;
using Telerik.Windows.Controls;
using System.Reflection;
using Suite.Application.Models;
using Suite.Device.Firesting;

namespace Suite.Application.Service
{
    public class ApplicationService : IApplicationService
    {
        /// <summary>
        /// One logger for the class, named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region IApplicationService Members
        public IList<SplitterExperiment> LoadAllExperimentsFromOldDb()
        {
            IList<SplitterExperiment> experiments = new List<SplitterExperiment>();
            // The using block disposes the connection even when a read throws; the explicit Close
            // below is only reached when every row is read.
            using (SQLiteConnection sqliteConnection = new SQLiteConnection(("Data Source=" + ApplicationConstants.OldDatabasePath + ";Version=3;")))
            {
                sqliteConnection.Open();
                SQLiteCommand sqliteExperimentsCommand = new SQLiteCommand("SELECT * FROM Experiment", sqliteConnection);
                SQLiteDataReader experimentsReader = sqliteExperimentsCommand.ExecuteReader();
                while (experimentsReader.Read())
                {
                    // Id and MasterExperimentId must be numeric in every row; a DBNull value makes
                    // Convert.ToInt32 throw and the whole load fails.
                    SplitterExperiment exp = new SplitterExperiment
                    {
                        Id = Convert.ToInt32(experimentsReader["Id"]),
                        Name = experimentsReader["Name"].ToString(),
                        ExpType = experimentsReader["ExpType"].ToString(),
                        MasterExperimentId = Convert.ToInt32(experimentsReader["MasterExperimentId"])
                    };
                    experiments.Add(exp);
                }
                sqliteConnection.Close();
            }
            return experiments;
        }

        /// <summary>
        /// Same pattern as the experiment load, but only Id and Name are mapped for each master
        /// experiment row.
        /// </summary>
        public IList<SplitterMasterExperiment> LoadAllMasterExperimentsFromOldDb()
        {
            IList<SplitterMasterExperiment> experiments = new List<SplitterMasterExperiment>();
            using (SQLiteConnection sqliteConnection = new SQLiteConnection(("Data Source=" + ApplicationConstants.OldDatabasePath + ";Version=3;")))
            {
                sqliteConnection.Open();
                SQLiteCommand sqliteExperimentsCommand = new SQLiteCommand("SELECT * FROM MasterExperiment", sqliteConnection);
                SQLiteDataReader experimentsReader = sqliteExperimentsCommand.ExecuteReader();
                while (experimentsReader.Read())
                {
                    SplitterMasterExperiment exp = new SplitterMasterExperiment
                    {
                        Id = Convert.ToInt32(experimentsReader["Id"]),
                        Name = experimentsReader["Name"].ToString(),
                    };
                    experiments.Add(exp);
                }
                sqliteConnection.Close();
            }
            return experiments;
        }

        /// <summary>
        /// Returns the points of one calibration, or an empty list when no CalibrationData row has
        /// that id.
        /// </summary>
        private IList<CalibrationPoint> LoadCalibrationPoints(long calibrationId)
        {
            IList<CalibrationPoint> pHcalibrationPoints = new List<CalibrationPoint>();

            using (var experimentDB = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // ToList runs the query once, so the loop works on materialized rows rather than a
                // live query.
                foreach (var calibrationData in experimentDB.CalibrationDatas.Where(cd => cd.CalibrationId == calibrationId).ToList())
                {
                    var calib = new CalibrationPoint
                    {
                        Concentration = calibrationData.Concentration,
                        Time = (UnixTimeConverter.FromDBTime(calibrationData.Time)),
                        Signal = calibrationData.Signal
                    };
                    pHcalibrationPoints.Add(calib);
                }
            }

            return pHcalibrationPoints;
        }

        /// <summary>
        /// Returns null when the Experiments table is empty, because FirstOrDefault replaces the
        /// initial instance.
        /// </summary>
        public Suite.ServiceAgent.Experiment LoadExperiment()
        {
            Suite.ServiceAgent.Experiment experiment = new Suite.ServiceAgent.Experiment();
            try
            {
                using (var experimentDB = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    experiment = experimentDB.Experiments.Select(e => e).FirstOrDefault();

                    // True when at least one Firesting calibration is stored.
                    var foundFirestingCalibrations = experimentDB.FirestingCalibrations.Select(s => s).Count() > 0;

                    // True when any FiberType parses as an integer, e.g. "3" counts while a text
                    // fiber name does not.
                    var weirdFirestingCalibrationsResuilts =
                        experimentDB.FirestingCalibrations.Select(s => s).ToList().Any(
                            c =>
                            {
                                int dummy;
                                return Int32.TryParse(c.FiberType, out dummy);
                            });

                    // True when any comment records that a calibration was applied.
                    var noCalibCommentFound =
                        experimentDB.Comments.Select(s => s).ToList().Any(
                            c => c.Text.Contains(": Applied calibration "));

                    // True when any sensor name carries the corrected marker.
                    var correctedFound =
                        experimentDB.Sensors.Select(s => s).ToList().Any(
                            c => c.Name.Contains(" (corrected)"));

                    // The warning appears only when calibrations exist and none of the three
                    // markers is found, e.g. calibrations with text fiber types, no
                    // applied-calibration comment and no corrected sensor.
                    if (foundFirestingCalibrations && !weirdFirestingCalibrationsResuilts && !noCalibCommentFound &&
                        !correctedFound)
                    {
                        Log.Error("Optode temperaturecompensation issue detected (2.5.X - 2.6.0)");
                        // The dialog is owned by the active window; with no active window the
                        // owner is null.
                        RadWindow.Alert(new DialogParameters()
                        {
                            Content =
                                "An error in the optode calibration procedure was discovered,\nfor experiments created with SensorTrace Suite v 2.5.X - 2.6.0.\nThis experiment may be affected by that error.\nPlease contact Cyveto at sales@support.example, and attach\nyour experiment file. We are sorry for the inconvenience.",
                            Header = "Possible calibration error",
                            Owner = System.Windows.Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive)
                        });
                    }
                }


            }
            catch (EntitySqlException ex)
            {
                // Only EntitySqlException is caught here; the method then returns whatever
                // experiment holds at that point, and other exceptions propagate to the caller.
                RadWindow.Alert("An error occured during the extraction of the experiment.");
                Log.Error("An error occured during the extraction of the experiment.", ex);
            }
            return experiment;
        }

        #endregion
    }
}
