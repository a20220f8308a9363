/*
 * Entity Framework context for the shared database holding common calibrations, sensors, devices,
 * settings and camera settings. It is separate from the per-experiment ExperimentDB. Each DbSet
 * exposes one entity table. Queries and SaveChanges go through the base DbContext unchanged.
 */
using Suite.Foundation.Classes;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Utilities;
using System.Data.Entity.Validation;
using System.Data.Common;
using System.Data.SQLite;
using log4net;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Core.Objects;
using System.Data.SqlClient;

namespace Suite.ServiceAgent
{
    public class CommonDBEntities : DbContext
    {
        /// <summary>
        /// The string goes straight to DbContext, so it may be a full connection string or a
        /// "name=" reference into the application configuration.
        /// </summary>
        public CommonDBEntities(string connectionString)
            : base(connectionString)
        {
        }
        /// <summary>
        /// Uses the connection entry named CommonDBEntities from the application configuration.
        /// </summary>
        public CommonDBEntities()
            : base("name=CommonDBEntities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model comes from the database-first mapping named in the connection string. If
            // Entity Framework ever tries to build it from these classes instead, this throws
            // rather than generating a schema.
            throw new UnintentionalCodeFirstException();
        }

        public virtual DbSet<CommonCalibration> CommonCalibrations { get; set; }
        public virtual DbSet<CommonCalibrationData> CommonCalibrationDatas { get; set; }
        public virtual DbSet<CommonComment> CommonComments { get; set; }
        public virtual DbSet<CommonDevice> CommonDevices { get; set; }
        public virtual DbSet<CommonSensorCalibration> CommonSensorCalibrations { get; set; }
        public virtual DbSet<ExperimentSetting> ExperimentSettings { get; set; }
        public virtual DbSet<FieldDevice> FieldDevices { get; set; }
        public virtual DbSet<Setting> Settings { get; set; }
        public virtual DbSet<CommonSensor> CommonSensors { get; set; }
        public virtual DbSet<CommonExpressionCalibration> CommonExpressionCalibrations { get; set; }
        public virtual DbSet<CommonFirestingCalibration> CommonFirestingCalibrations { get; set; }
        public virtual DbSet<CommonCameraAdapterSetting> CommonCameraAdapterSettings { get; set; }
        public virtual DbSet<CommonCameraSelectedSetting> CommonCameraSelectedSettings { get; set; }
        public virtual DbSet<CommonCameraZoomSetting> CommonCameraZoomSettings { get; set; }
        public virtual DbSet<CommonCameraEyepieceSetting> CommonCameraEyepieceSettings { get; set; }
    }
}
