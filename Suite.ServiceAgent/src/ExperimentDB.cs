/*
 * Entity Framework context for one experiment database. It exposes a DbSet for each table:
 * experiments, sensors and their data, calibrations, profiles, rate measurements, slopes, loggers,
 * motors, images and analysis settings. It differs from the common context only in SaveChanges,
 * which turns validation failures into an exception whose message lists every failing rule.
 */
using Suite.Foundation.Classes;
using System;
using System.Linq;
using System.Data.Entity;
using System.Data;
using System.Data.Entity.Utilities;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.Common;
using log4net;
using System.Data.Entity.Core.EntityClient;
using System.Data.SqlClient;
using System.Data.Entity.Core.Objects;
using System.Data.SQLite;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Suite.ServiceAgent
{
    public class ExperimentDB : DbContext
    {
        /// <summary>
        /// The string goes straight to DbContext, so each instance can point at a different
        /// experiment file through its own connection string.
        /// </summary>
        public ExperimentDB(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// Uses the ExperimentDB entry of the application configuration.
        /// </summary>
        public ExperimentDB()
            : base("name=ExperimentDB")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Database-first: the mapping comes from the model named in the connection string, and
            // any code-first build attempt ends here with an exception.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<Calibration> Calibrations { get; set; }
        public virtual DbSet<CalibrationData> CalibrationDatas { get; set; }
        public virtual DbSet<CalibrationImport> CalibrationImports { get; set; }
        public virtual DbSet<Comment> Comments { get; set; }
        public virtual DbSet<Device> Devices { get; set; }
        public virtual DbSet<DeviceSensor> DeviceSensors { get; set; }
        public virtual DbSet<DSAndThetaSetting> DSAndThetaSettings { get; set; }
        public virtual DbSet<Experiment> Experiments { get; set; }
        public virtual DbSet<ExperimentDevice> ExperimentDevices { get; set; }
        public virtual DbSet<ExperimentMotor> ExperimentMotors { get; set; }
        public virtual DbSet<FirestingCalibration> FirestingCalibrations { get; set; }
        public virtual DbSet<Logger> Loggers { get; set; }
        public virtual DbSet<LoggerData> LoggerDatas { get; set; }
        public virtual DbSet<LoggerSensor> LoggerSensors { get; set; }
        public virtual DbSet<MotorPosition> MotorPositions { get; set; }
        public virtual DbSet<Motor> Motors { get; set; }
        public virtual DbSet<Profile> Profiles { get; set; }
        public virtual DbSet<ProfileAnalysisData> ProfileAnalysisDatas { get; set; }
        public virtual DbSet<ProfileAnalysisSetting> ProfileAnalysisSettings { get; set; }
        public virtual DbSet<ProfileExperiment> ProfileExperiments { get; set; }
        public virtual DbSet<ProfileMeasurementData> ProfileMeasurementDatas { get; set; }
        public virtual DbSet<RateChamber> RateChambers { get; set; }
        public virtual DbSet<RateMeasurement> RateMeasurements { get; set; }
        public virtual DbSet<Sensor> Sensors { get; set; }
        public virtual DbSet<SensorCalibration> SensorCalibrations { get; set; }
        public virtual DbSet<SensorData> SensorDatas { get; set; }
        public virtual DbSet<Slope> Slopes { get; set; }
        public virtual DbSet<SlopeCalculation> SlopeCalculations { get; set; }
        public virtual DbSet<SlopeData> SlopeDatas { get; set; }
        public virtual DbSet<Version> Versions { get; set; }
        public virtual DbSet<Daq> Daqs { get; set; }
        public virtual DbSet<ExpressionCalibration> ExpressionCalibrations { get; set; }
        public virtual DbSet<RateMeasurementData> RateMeasurementDatas { get; set; }
        public virtual DbSet<Image> Images { get; set; }
        public virtual DbSet<StoxAnalysisSetting> StoxAnalysisSettings { get; set; }
              
        /// <summary>
        /// Entity validation runs inside base.SaveChanges before anything is written. Other
        /// exceptions, such as update failures, pass through untouched.
        /// </summary>
        public override int SaveChanges()
         {
             try
             {
                 return base.SaveChanges();
             }
             catch (System.Data.Entity.Validation.DbEntityValidationException dbEx)
             {
                 // Flattens the errors of every invalid entity into one list of messages; only
                 // ErrorMessage is kept, without entity or property names.
                 var errors =
                     dbEx.EntityValidationErrors.SelectMany(x => x.ValidationErrors)
                         .Select(x => x.ErrorMessage);

                 // Example: the failures "The Unit field is required." and "Name is too long."
                 // become "The Unit field is required.; Name is too long.".
                 var fullErrorMessage = string.Join("; ", errors);

                 // The new exception keeps the original EntityValidationErrors, so callers can
                 // still inspect each entity. Its message carries the joined list, and dbEx itself
                 // is not set as the inner exception.
                 throw new DbEntityValidationException(dbEx.Message + " The validation errors are: " + fullErrorMessage, dbEx.EntityValidationErrors);

             }
         }
    }
}
