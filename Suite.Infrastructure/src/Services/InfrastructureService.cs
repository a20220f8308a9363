/*
 * Reads and writes the experiment database and a shared common database for the suite. It lists
 * field-device IPs, stores motors and grouped motor-position snapshots, creates experiment rows,
 * and records which calibration is selected for a sensor in an experiment. Calibrations come from
 * several tables and are turned into the suite's calibration models by overloaded MapCalibration
 * methods. The overload is chosen by the row's table and, for plain Calibration rows, by the
 * sensor's type text. The GetLast and LoadImported methods search the common database by device
 * serial number or sensor serial, build model objects, collapse duplicates by Id and return the
 * last one or null. Database contexts are created per call and disposed at its end; the
 * MapCalibration overloads use the caller's context for comment lookups, while
 * LoadCalibrationPoints opens its own.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Linq;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Device.Motor.Interface;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.ServiceAgent;
using Suite.Utilities;
using Suite.Utilities.Helpers;
namespace Suite.Infrastructure.Services
{
    /// <summary>
    /// Declares no fields, so an instance carries no state between calls and all data lives in the
    /// two databases.
    /// </summary>
    public class InfrastructureService : IInfrastructureService
    {
        /// <summary>
        /// Returns the Ip column of every FieldDevice row in the common SQLite file, in the order
        /// the reader yields them; an empty table gives an empty list.
        /// </summary>
        public IEnumerable<string> LoadFieldDevices()
        {
            var fieldDevices = new List<string>();
            // The connection string is built from CommonDbPath and asks for the SQLite version 3
            // file format.
            using (SQLiteConnection conn =
                new SQLiteConnection("Data Source=" + SuiteConnection.CommonDbPath + ";Version=3;"))
            {
                conn.Open();

                SQLiteCommand query = new SQLiteCommand("SELECT * FROM FieldDevice", conn);
                // The reader walks the rows one at a time, and only the Ip column is read even
                // though all columns are selected.
                SQLiteDataReader reader = query.ExecuteReader();
                while (reader.Read())
                {
                    fieldDevices.Add(reader["Ip"].ToString());
                }
                conn.Close();
            }
            return fieldDevices;

        }

        /// <summary>
        /// Inserts one Motor row and returns the Id the database assigned to it.
        /// </summary>
        public long AddMotor(string axis, long acceleration, long velocity, string mode)
        {
            long addedMotorId;

            using (ExperimentDB dbExperiment = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                Motor motor = new Motor()
                {
                    Axis = axis,
                    Acceleration = acceleration,
                    Velocity = velocity,
                    Mode = mode
                };

                dbExperiment.Motors.Add(motor);
                dbExperiment.SaveChanges();
                // Entity Framework writes the generated key back into the entity during
                // SaveChanges, so motor.Id holds the default value before that call and only
                // afterwards the new Id.
                addedMotorId = motor.Id;
            }

            return addedMotorId;
        }

        /// <summary>
        /// Stores one snapshot of the given motors' positions under a shared LinkId and returns
        /// that LinkId, so callers can read the snapshot back as a group.
        /// </summary>
        public long SaveMotorPositions(IEnumerable<IMotorDevice> motors)
        {
            long insertedLinkId;
            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The LinkId is the highest existing MotorPosition Id plus one, not the highest
                // LinkId. If the last row has Id 41, the new group gets LinkId 42, and an empty
                // table gives 0 + 1 = 1. Because it is read once before any insert, every row
                // added in this call shares it.
                insertedLinkId = db.MotorPositions.OrderByDescending(mp => mp.Id).Select(mp => mp.Id).FirstOrDefault() + 1;
                foreach (IMotorDevice motor in motors)
                {
                    // Position is cast to long, which drops any fractional part toward zero, for
                    // example 12.7 becomes 12.
                    MotorPosition mp = new MotorPosition()
                    {
                        LinkId = insertedLinkId,
                        MotorId = motor.Id,
                        Position = (long)motor.Position
                    };

                    db.MotorPositions.Add(mp);
                    // Each position is committed by its own SaveChanges, so a failure partway
                    // leaves the earlier rows of the group saved. An empty motors sequence inserts
                    // nothing but still returns the computed LinkId.
                    db.SaveChanges();
                }
            }

            return insertedLinkId;
        }

        /// <summary>
        /// Creates a new experiment in database. The Db Id assigned to the experiment is returned to the ExperimentSettings.
        /// </summary>
        public void CreateExperiment(ExperimentSettings experimentSettings)
        {
            // The timestamp is stamped on the settings first, so the stored TimeCreated and
            // experimentSettings.Created describe the same moment.
            experimentSettings.Created = SteadyClock.Now;

            // TimeCreated holds the database-format form of that timestamp, and ExpType holds the
            // enum member's name as text.
            Experiment exp = new Experiment
            {
                Description = experimentSettings.ExperimentDescription,
                TimeCreated = UnixTimeConverter.ToDBTime(experimentSettings.Created),
                ExpType = experimentSettings.Type.ToString()
            };

            using (ExperimentDB dbExperiment = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Change detection and save-time validation are switched on explicitly for this
                // context, so the edit to the Versions row below is noticed and both changes are
                // validated when saved.
                dbExperiment.Configuration.AutoDetectChangesEnabled = true;
                dbExperiment.Configuration.ValidateOnSaveEnabled = true;
                // The new experiment and the update to the single Versions row go out together in
                // one SaveChanges. Versions.Single() throws if that table has zero or several
                // rows, and then nothing is saved.
                dbExperiment.Experiments.Add(exp);
                //Update to current version
                dbExperiment.Versions.Single().SuiteVersion = HardwareHelpers.GetVersionNumber(true);
                dbExperiment.SaveChanges();
                // The generated experiment Id exists only after SaveChanges, which is why it is
                // copied back to the settings last.
                experimentSettings.ExperimentId = exp.Id;
            }
        }

        /// <summary>
        /// Collects every calibration usable for a sensor in an experiment. These are its own
        /// Calibration rows, Calibration rows imported through CalibrationImports, and Firesting
        /// and Expression calibrations, which are filtered by sensor only and not by experiment.
        /// The result lists plain calibrations first (own, then imported), then Firesting, then
        /// Expression ones.
        /// </summary>
        public IList<ICalibration> LoadCalibrations(long experimentId, long sensorId)
        {
            IList<ICalibration> calibrations = new List<ICalibration>();
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Disable AutoDetectChangesEnabled for faster loading
                db.Configuration.AutoDetectChangesEnabled = false;
                db.Configuration.ValidateOnSaveEnabled = false;
                var calibrationData = new List<Calibration>();
                try
                {
                    // If this query throws, the exception is swallowed and the list stays empty,
                    // so loading continues with the imported, Firesting and Expression
                    // calibrations.
                    calibrationData =
                        db.Calibrations.Where(
                            c => c.ExperimentId == experimentId && c.SensorId == sensorId).ToList();
                }
                catch (Exception)
                {
                    
                }
                // Firesting and Expression rows carry no experiment filter here, so the same rows
                // come back for every experiment that uses this sensor.
                var firestingCalibrationData =
                    db.FirestingCalibrations.Where(
                        c => c.SensorId == sensorId).ToList();


                var expressionCalibrationData =
                    db.ExpressionCalibrations.Where(
                        c => c.SensorId == sensorId).ToList();


                // Joins import rows to the Calibration rows they point at, so an imported
                // calibration may belong to another experiment; its own ExperimentId is kept
                // unchanged when it is mapped.
                var importedCalibrationData = (from ci in db.CalibrationImports
                                               join c in db.Calibrations on ci.ImportedCalibrationId equals c.Id
                                               where ci.ExperimentId == experimentId && ci.SensorId == sensorId
                                               select c).ToList();


                // No de-duplication is done, so a calibration that is both owned and imported for
                // the same experiment and sensor appears twice.
                calibrationData.AddRange(importedCalibrationData);


                foreach (Calibration calibrationData1 in calibrationData)
                {
                    // First throws if the calibration's sensor row is missing; the type is
                    // compared case-insensitively and only a type containing "briteza" gets the
                    // BriteZa mapping.
                    string sensorType = db.Sensors.First(sensor => sensor.Id == calibrationData1.SensorId).TypeId;
                    if (sensorType != null && sensorType.ToLower().Contains("briteza"))
                    {
                        // Called with two arguments, overload resolution picks the BriteZa mapper;
                        // the three-argument call below selects the NPointCalibration overload.
                        ICalibration calibration = MapCalibration(db, calibrationData1);

                        calibrations.Add(calibration);
                    }
                    else
                    {
                        var calibration = MapCalibration(db, calibrationData1, true);

                        calibrations.Add(calibration);
                    }
                }

                foreach (FirestingCalibration firestingCalibration in firestingCalibrationData)
                {
                    ICalibration calibration = MapCalibration(db, firestingCalibration);
                    calibrations.Add(calibration);
                }


                foreach (ExpressionCalibration expressionCalibrationData1 in expressionCalibrationData)
                {
                    ICalibration calibration = MapCalibration(db, expressionCalibrationData1);
                    calibrations.Add(calibration);
                }
            }
            return calibrations;
        }

        /// <summary>
        /// Finds the SensorUnit whose description equals the given text by trying enum values 0, 1,
        /// 2 and so on up to 50 inclusive. It returns the first match, or ppm when nothing matches
        /// or a lookup throws. If the text equals the description of value 3, the loop tests 0, 1,
        /// 2 and then 3 and stops.
        /// </summary>
        private SensorUnit getUnit(string unit)
        {
            int sensorIndex = 0;
            bool found = false;
            SensorUnit sensor = SensorUnit.ppm;
            try
            {
                while (!found)
                {
                    // Integers with no named member are cast too and passed in as their numeric
                    // text. The comparison is exact and case-sensitive. An exception can only
                    // happen before a match, so when one is caught the method returns ppm.
                    if (EnumHelper<SensorUnit>.GetEnumDescription(((SensorUnit)sensorIndex).ToString()) == unit)
                    {
                        sensor = (SensorUnit)sensorIndex;
                        found = true;
                    }

                    sensorIndex++;
                    if (sensorIndex > 50)
                        break;
                }
            }
            catch (Exception)
            {

            }

            return sensor;
        }

        /// <summary>
        /// Returns a constant version; no device or database is consulted.
        /// </summary>
        public System.Version GetLatestBriteZaFirmwareVersion()
        {
            return new System.Version(3, 1, 1);
        }

        /// <summary>
        /// Builds a BriteZaCalibration from an experiment-database Calibration row, copying the fit
        /// values and the device settings and loading its points.
        /// </summary>
        private ICalibration MapCalibration(ExperimentDB db, Calibration calibrationData)
        {
            SensorUnit sensorUnit = SensorUnit.ppm;
            ICalibration calib;
            SensorUnit unit;
            try
            {
                // TryParse reads the stored text as an enum member name and leaves the zero value
                // when parsing fails. Only when the result is zero, whether from a failed parse or
                // a parsed zero member, is the description match from getUnit used instead.
                // getUnit is called in every case, but its result is used only in that case.
                Enum.TryParse(calibrationData.Unit, out sensorUnit);

                unit = getUnit(calibrationData.Unit);
                if (sensorUnit == 0)
                    sensorUnit = unit;
            }
            catch (Exception)
            {
            }

            // Calibration_temp is divided by 1000.0 and Salinity by 1000 with truncation, so
            // stored values 25300 and 35500 become 25.3 and 35. The other casts to int also
            // truncate toward zero. Points are read through the separate context opened by
            // LoadCalibrationPoints.
            calib = new BriteZaCalibration(calibrationData.ExperimentId)
            {
                TimeCreated = UnixTimeConverter.FromDBTime(calibrationData.TimeCreated),
                Id = calibrationData.Id,
                Intercept = calibrationData.Intercept,
                R2 = calibrationData.r2,
                Slope = calibrationData.Slope,
                Points = LoadCalibrationPoints(calibrationData.Id),
                Unit = sensorUnit,
                temp_comp_aNumber1 = (int)calibrationData.temp_comp_ANumber,
                Polarisation = (int)calibrationData.Polarisation,
                Gain = (int)calibrationData.Gain,
                SerialNumber = calibrationData.Sensor_Serial,
                calibration_Temp = calibrationData.Calibration_temp / 1000.0,
                calibration_pressure = (int)calibrationData.Calibration_pressure,
                Salinity = (int)(calibrationData.Salinity / 1000)
            };

            // CommentId is nullable, and a null compares as false, so only positive Ids trigger
            // the lookup. SingleOrDefault leaves the comment null when no comment row has that Id.
            if (calibrationData.CommentId > 0)
            {
                calib.CommentId = calibrationData.CommentId.Value;
                calib.Comment =
                    db.Comments.Where(c => c.Id == calibrationData.CommentId)
                      .Select(c => c.Text)
                      .SingleOrDefault();
            }

            return calib;
        }

        /// <summary>
        /// The bool parameter is never read; it only separates this overload from the BriteZa one.
        /// </summary>
        private NPointCalibration MapCalibration(ExperimentDB db, Calibration calibrationData, bool npoint = true)
        {
            SensorUnit unit;
            // If the text isn't a member name, unit stays at the enum's zero value; unlike the
            // BriteZa mapper, no description lookup is tried.
            Enum.TryParse(calibrationData.Unit, out unit);

            // Only the fit values, points and unit are copied; the BriteZa device fields such as
            // gain, polarisation and salinity are not.
            var calib = new NPointCalibration(calibrationData.ExperimentId)
            {
                TimeCreated = UnixTimeConverter.FromDBTime(calibrationData.TimeCreated),
                Id = calibrationData.Id,
                Intercept = calibrationData.Intercept,
                R2 = calibrationData.r2,
                Slope = calibrationData.Slope,
                Points = LoadCalibrationPoints(calibrationData.Id),
                Unit = unit
            };

            if (calibrationData.CommentId > 0)
            {
                calib.CommentId = calibrationData.CommentId.Value;
                calib.Comment =
                    db.Comments.Where(c => c.Id == calibrationData.CommentId)
                      .Select(c => c.Text)
                      .SingleOrDefault();
            }

            return calib;
        }

        /// <summary>
        /// Maps a Firesting row to a TwoPointCalibration whose unit is always Bar; the temperature
        /// and DPHI values are truncated to int, and the remaining settings are copied as stored.
        /// </summary>
        private ICalibration MapCalibration(ExperimentDB db, FirestingCalibration calibrationData)
        {
            var calib = new TwoPointCalibration
            {
                TimeCreated = UnixTimeConverter.FromDBTime(calibrationData.TimeCreated),
                Id = calibrationData.Id,
                TemperatureHigh = (int)calibrationData.TemperatureHigh,
                TemperatureLow = (int)calibrationData.TemperatureLow,
                FiberType = calibrationData.FiberType,
                Dphi0 = (int)calibrationData.DPHI0,
                Dphi100 = (int)calibrationData.DPHI100,
                CommentId = calibrationData.CommentId,
                SensorId = calibrationData.SensorId,
                TempPeriod = calibrationData.TempPeriod,
                RefDuration = calibrationData.RefDuration,
                Pressure = calibrationData.Pressure,
                Humidity = calibrationData.Humidity,
                Period = calibrationData.Period,
                BkgComp = calibrationData.BkgComp,
                LedIntensity = calibrationData.LedIntensity,
                PDAampLevel = calibrationData.PDAampLevel,
                Salinity = calibrationData.Salinity,
                Unit = SensorUnit.Bar,
                Factor_f = calibrationData.Factor_f,
                Factor_m = calibrationData.Factor_m,
                comp_m_T = calibrationData.comp_m_T,
                comp_tau0_T = calibrationData.comp_tau0_T,
                comp_KSV_T = calibrationData.comp_KSV_T
            };

            // If any one of the five compensation factors is zero, all five are replaced together
            // by one fixed default set, so a partly filled row never mixes stored and default
            // values.
            if (calib.comp_tau0_T == 0 || calib.comp_KSV_T == 0 || calib.comp_m_T == 0 || calib.Factor_f == 0 ||
                calib.Factor_m == 0)
            {
                calib.comp_tau0_T = -70;
                calib.comp_KSV_T = 953;
                calib.comp_m_T = -301;
                calib.Factor_f = 817;
                calib.Factor_m = 106;
            }

            // Unlike the Calibration mappers, CommentId is copied unconditionally in the
            // initializer, and only the text lookup is guarded by the positive-Id check.
            if (calibrationData.CommentId > 0)
            {
                calib.Comment =
                    db.Comments.Where(c => c.Id == calibrationData.CommentId)
                      .Select(c => c.Text)
                      .SingleOrDefault();
            }

            return calib;
        }

        /// <summary>
        /// Maps an Expression row, keeping the expression text as stored. The unit is parsed by
        /// member name and falls back to the enum's zero value.
        /// </summary>
        private ICalibration MapCalibration(ExperimentDB db, ExpressionCalibration calibrationData)
        {
            SensorUnit unit;
            Enum.TryParse(calibrationData.Unit, out unit);

            var calib = new ExpressionCalibrationS
            {
                TimeCreated = UnixTimeConverter.FromDBTime(calibrationData.TimeCreated),
                Id = calibrationData.Id,
                Expression = calibrationData.Expression,
                CommentId = calibrationData.CommentId,
                Unit = unit
            };

            if (calibrationData.CommentId > 0)
            {
                calib.Comment =
                    db.Comments.Where(c => c.Id == calibrationData.CommentId)
                      .Select(c => c.Text)
                      .SingleOrDefault();
            }

            return calib;
        }

        /// <summary>
        /// Opens its own experiment-database context rather than using the caller's and returns the
        /// points in query order. A calibration Id with no data rows gives an empty list.
        /// </summary>
        private IList<CalibrationPoint> LoadCalibrationPoints(long calibrationId)
        {
            IList<CalibrationPoint> points = new List<CalibrationPoint>();
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var calDatas = db.CalibrationDatas.Where(cd => cd.CalibrationId == calibrationId).ToList();
                foreach (CalibrationData calDat in calDatas)
                {
                    // A null concentration or signal is read as 0, and the time is converted from
                    // database format.
                    var calPoint = new CalibrationPoint
                    {
                        Concentration = calDat.Concentration != null ? (double)calDat.Concentration : 0,
                        Time = UnixTimeConverter.FromDBTime(calDat.Time),
                        Signal = calDat.Signal != null ? (double)calDat.Signal : 0
                    };
                    points.Add(calPoint);
                }
            }
            return points;
        }

        /// <summary>
        /// Returns the last Firesting calibration in the common database for the sensor given by
        /// device serial number plus channel, DAQ id and sensor type, or null when none is found.
        /// Elapsed milliseconds are written to the console each time a matching sensor is reached
        /// and once at the end.
        /// </summary>
        public FirestingCalibration GetLastFirestingCalibration(string deviceSerialNumber, ISensor currentSensor)
        {
            var w = new Stopwatch();
            w.Start();
            IList<FirestingCalibration> calibrations = new List<FirestingCalibration>();
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Disable AutoDetectChangesEnabled for faster loading
                commonDb.Configuration.AutoDetectChangesEnabled = false;

                // Several device rows may share a serial number; each is searched, and its results
                // are pooled into one list before the selection below.
                foreach (CommonDevice device in commonDb.CommonDevices.AsNoTracking()
                    .Where(d => d.SerialNumber == deviceSerialNumber))
                {
                    string sensorType = currentSensor.Type.ToString();
                    // The sensor type is compared as the enum's name text. SingleOrDefault throws
                    // if more than one sensor row matches device, channel, DAQ id and type, and
                    // yields null when none does.
                    CommonSensor sensor =
                        commonDb.CommonSensors.AsNoTracking().Where(
                            s =>
                            s.DeviceId == device.Id && s.ChannelNr == currentSensor.ChannelNumber &&
                            s.DaqId == currentSensor.DaqId
                            && s.Type == sensorType).SingleOrDefault();
                    if (sensor == null) continue;

                    if (!(currentSensor.Type.ToString()).Equals(sensor.Type)) continue;
                    {
                        w.Stop();
                        Console.WriteLine(w.ElapsedMilliseconds);
                        w.Restart();

                        // ToList loads all of the sensor's calibrations and LastOrDefault takes
                        // the final one. The query has no ordering, so "last" follows the order in
                        // which the database returns the rows.
                        CommonFirestingCalibration calibrationData = commonDb.CommonFirestingCalibrations.AsNoTracking()
                                                                                .Where(
                                                                                    c =>
                                                                                    c.SensorId == sensor.Id)
                                                                                .ToList()
                                                                                .LastOrDefault();
                        if (calibrationData == null) continue;

                        {
                            // Copies the common-database row field by field into the
                            // experiment-side FirestingCalibration type, leaving the values
                            // unconverted.
                            var commonFirestingCalibration = new FirestingCalibration
                            {
                                Id = calibrationData.Id,
                                SensorId = calibrationData.SensorId,
                                TimeCreated = calibrationData.TimeCreated,
                                TemperatureHigh = calibrationData.TemperatureHigh,
                                TemperatureLow = calibrationData.TemperatureLow,
                                Pressure = calibrationData.Pressure,
                                Humidity = calibrationData.Humidity,
                                Salinity = calibrationData.Salinity,
                                Period = calibrationData.Period,
                                LedIntensity = calibrationData.LedIntensity,
                                PDAampLevel = calibrationData.PDAampLevel,
                                TempPeriod = calibrationData.TempPeriod,
                                FiberType = calibrationData.FiberType,
                                BkgComp = calibrationData.BkgComp,
                                RefDuration = calibrationData.RefDuration,
                                DPHI100 = calibrationData.DPHI100,
                                DPHI0 = calibrationData.DPHI0,
                                CommentId = calibrationData.CommentId,
                                Factor_f = calibrationData.Factor_f,
                                Factor_m = calibrationData.Factor_m,
                                comp_KSV_T = calibrationData.comp_KSV_T,
                                comp_m_T = calibrationData.comp_m_T,
                                comp_tau0_T = calibrationData.comp_tau0_T
                            };


                            calibrations.Add(commonFirestingCalibration);
                        }
                    }
                }
            }

            // Rows are grouped by Id and the newest TimeCreated of each group is kept, which
            // collapses one calibration found through several devices. Groups keep first-seen
            // order, so Ids found as 7, 9, 7 give groups 7 and 9, and 9 is returned.
            IEnumerable<FirestingCalibration> calib = calibrations.GroupBy(n => n.Id)
                .Select(g => g.OrderByDescending(t => t.TimeCreated).FirstOrDefault());
            // Materializes the grouped sequence once, so Any and LastOrDefault below don't run the
            // grouping twice.
            IList<FirestingCalibration> calibrationsDistinct = calib as IList<FirestingCalibration> ?? calib.ToList();
            w.Stop();
            Console.WriteLine(w.ElapsedMilliseconds);
            return calibrationsDistinct.Any() ? calibrationsDistinct.ToList().LastOrDefault() : null;
        }

        /// <summary>
        /// Same device, channel, DAQ id and type lookup as the Firesting method, but for Expression
        /// calibrations; it returns null when nothing is found and writes no timing output.
        /// </summary>
        public ExpressionCalibration GetLastExpressionCalibration(string deviceSerialNumber, ISensor currentSensor)
        {
            IList<ExpressionCalibration> calibrations = new List<ExpressionCalibration>();
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // Disable AutoDetectChangesEnabled for faster loading
                commonDb.Configuration.AutoDetectChangesEnabled = false;


                foreach (CommonDevice device in commonDb.CommonDevices.AsNoTracking()
                    .Where(d => d.SerialNumber == deviceSerialNumber))
                {
                    string sensorType = currentSensor.Type.ToString();
                    var sensor =
                        commonDb.CommonSensors.AsNoTracking().Where(
                            s =>
                            s.DeviceId == device.Id && s.ChannelNr == currentSensor.ChannelNumber &&
                            s.DaqId == currentSensor.DaqId
                            && s.Type == sensorType).SingleOrDefault();
                    if (sensor == null) continue;

                    if ((currentSensor.Type.ToString()).Equals(sensor.Type))
                    {
                        // As in the Firesting lookup, the last row in database order is taken, and
                        // a sensor with no expression calibration is skipped.
                        var calibrationData = commonDb.CommonExpressionCalibrations.AsNoTracking().Where(
                                c =>
                                c.SensorId == sensor.Id).ToList().LastOrDefault();
                        if (calibrationData == null) continue;
                        var commonFirestingCalibration = new ExpressionCalibration
                        {
                            Id = calibrationData.Id,
                            SensorId = calibrationData.SensorId,
                            TimeCreated = calibrationData.TimeCreated,
                            Expression = calibrationData.Expression,
                            CommentId = calibrationData.CommentId,
                        };


                        calibrations.Add(commonFirestingCalibration);
                    }
                }
            }
            // Duplicates by Id collapse to their newest TimeCreated, and the last group in
            // first-seen order is returned.
            IEnumerable<ExpressionCalibration> calib = calibrations.GroupBy(n => n.Id)
                .Select(g => g.OrderByDescending(t => t.TimeCreated).FirstOrDefault());
            IList<ExpressionCalibration> calibrationsDistinct = calib as IList<ExpressionCalibration> ?? calib.ToList();
            return calibrationsDistinct.Any() ? calibrationsDistinct.ToList().LastOrDefault() : null;
        }

        /// <summary>
        /// Finds BriteZa calibrations in CommonCalibrations by the sensor's own serial number
        /// rather than through device and channel, and returns the last one after grouping by Id,
        /// or null.
        /// </summary>
        public BriteZaCalibration LoadImportedBriteZaCalibrations(string deviceSerialNumber, ISensor currentSensor,
                                                                SensorType type)
        {
            var w = new Stopwatch();
            w.Start();
            IList<BriteZaCalibration> calibrations = new List<BriteZaCalibration>();
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                // The cast assumes a BriteZaMmmSensor; another sensor type gives a null reference.
                // A missing serial becomes "-1", which is expected to match no calibration.
                string sensorSerial = (currentSensor as BriteZaMmmSensor).SensorSerial == null
                                          ? "-1"
                                          : (currentSensor as BriteZaMmmSensor).SensorSerial.ToString();
                // The whole match on Sensor_Serial runs in one query, and every matching row is
                // mapped below.
                var importedCalibrations =
                    commonDb.CommonCalibrations.Where(
                        c =>
                        c.Sensor_Serial == sensorSerial)
                            .ToList();


                // LastOrDefault() != null works as a non-empty check; with no rows nothing is
                // built, and the method returns null.
                if (importedCalibrations.LastOrDefault() != null)
                {
                    foreach (CommonCalibration calibration in importedCalibrations)
                    {
                        {
                            SensorUnit unit;
                            Enum.TryParse(calibration.Unit, out unit);

                            // Uses the same conversions as the experiment-side BriteZa mapper,
                            // temperature divided by 1000.0 and salinity by 1000 with truncation.
                            // The unit, however, is parsed by member name only, with no
                            // description fallback.
                            var calib = new BriteZaCalibration(calibration.ExperimentId)
                            {
                                TimeCreated = UnixTimeConverter.FromDBTime(calibration.TimeCreated),
                                Id = calibration.Id,
                                Intercept = calibration.Intercept,
                                R2 = calibration.r2,
                                Slope = calibration.Slope,
                                Unit = unit,
                                temp_comp_aNumber1 = (int)calibration.temp_comp_ANumber,
                                Polarisation = (int)calibration.Polarisation,
                                Gain = (int)calibration.Gain,
                                SerialNumber = calibration.Sensor_Serial,
                                calibration_Temp = calibration.Calibration_temp / 1000.0,
                                calibration_pressure = (int)calibration.Calibration_pressure,
                                Salinity = (int)(calibration.Salinity / 1000)
                            };

                            // A null CommentId leaves calib.CommentId at its default, and the
                            // comment query below runs only for a positive Id.
                            if (calibration.CommentId != null)
                                calib.CommentId = (long)calibration.CommentId;

                            IList<CalibrationPoint> points = new List<CalibrationPoint>();

                            // Points are read from CommonCalibrationDatas in the same context,
                            // with null concentration or signal read as 0.
                            var calDatas =
                                commonDb.CommonCalibrationDatas.Where(cd => cd.CalibrationId == calibration.Id).ToList();

                            foreach (CommonCalibrationData calDat in calDatas)
                            {
                                var calPoint = new CalibrationPoint
                                {
                                    Concentration = calDat.Concentration != null ? (double)calDat.Concentration : 0,
                                    Time = UnixTimeConverter.FromDBTime(calDat.Time),
                                    Signal = calDat.Signal != null ? (double)calDat.Signal : 0
                                };

                                points.Add(calPoint);
                            }
                            calib.Points = points;

                            if (calib.CommentId > 0)
                            {
                                calib.Comment =
                                    commonDb.CommonComments.Where(c => c.Id == calib.CommentId)
                                            .Select(c => c.Text)
                                            .SingleOrDefault();
                            }
                            calibrations.Add(calib);
                        }
                    }
                }
            }

            // Duplicates by Id collapse to their newest TimeCreated, and the last group in
            // first-seen order is returned.
            IEnumerable<BriteZaCalibration> newest = calibrations.GroupBy(n => n.Id)
                .Select(g => ((IEnumerable<BriteZaCalibration>)g).OrderByDescending(t => t.TimeCreated).FirstOrDefault());
            IList<BriteZaCalibration> calibrationsDistinct = newest as IList<BriteZaCalibration> ?? newest.ToList();
            w.Stop();
            Console.WriteLine(w.ElapsedMilliseconds);

            return calibrationsDistinct.Any() ? calibrationsDistinct.ToList().LastOrDefault() : null;
        }
        /// <summary>
        /// Finds N-point calibrations in the common database for the sensor on the given device.
        /// The sensor row must match channel, the requested type and the current sensor's unit
        /// text, and its type must also equal the current sensor's own type. Results therefore come
        /// back only when type and currentSensor.Type name the same member. Unlike the other
        /// lookups, DAQ id is not part of the match.
        /// </summary>
        public NPointCalibration LoadImportedCalibrations(string deviceSerialNumber, ISensor currentSensor, SensorType type)
        {
            var w = new Stopwatch();
            w.Start();
            IList<NPointCalibration> calibrations = new List<NPointCalibration>();
            using (var commonDb = new CommonDBEntities(SuiteConnection.CommonDbConnectionString))
            {
                foreach (CommonDevice device in commonDb.CommonDevices.Where(d => d.SerialNumber == deviceSerialNumber))
                {
                    string sensorType = type.ToString();
                    string sensorUnit = currentSensor.Unit.ToString();
                    // SingleOrDefault throws if several sensor rows match device, channel, type
                    // and unit, and yields null when none does.
                    var sensor =
                        commonDb.CommonSensors.Where(
                            s =>
                            s.DeviceId == device.Id && s.ChannelNr == currentSensor.ChannelNumber
                            && s.Type == sensorType && s.Unit == sensorUnit)
                                .SingleOrDefault();
                    if (sensor == null) continue;

                    if ((currentSensor.Type.ToString()).Equals(sensor.Type))
                    {
                        var importedCalibrations =
                            commonDb.CommonCalibrations.Where(
                                c =>
                                c.SensorId == sensor.Id).ToList();


                        if (importedCalibrations.LastOrDefault() != null)
                        {
                            foreach (CommonCalibration calibration in importedCalibrations)
                            {
                                {
                                    SensorUnit unit;
                                    Enum.TryParse(calibration.Unit, out unit);

                                    // Only the fit values and unit are copied here; the points and
                                    // comment are filled in below from the same context.
                                    var calib = new NPointCalibration(calibration.ExperimentId)
                                    {
                                        TimeCreated = UnixTimeConverter.FromDBTime(calibration.TimeCreated),
                                        Id = calibration.Id,
                                        Intercept = calibration.Intercept,
                                        R2 = calibration.r2,
                                        Slope = calibration.Slope,
                                        Unit = unit
                                    };

                                    // A null CommentId leaves the default, so the comment lookup
                                    // below is skipped for it.
                                    if (calibration.CommentId != null)
                                        calib.CommentId = (long)calibration.CommentId;

                                    IList<CalibrationPoint> points = new List<CalibrationPoint>();

                                    var calDatas =
                                        commonDb.CommonCalibrationDatas.Where(
                                            cd => cd.CalibrationId == calibration.Id).ToList();


                                    foreach (CommonCalibrationData calDat in calDatas)
                                    {
                                        var calPoint = new CalibrationPoint
                                        {
                                            Concentration =
                                                calDat.Concentration != null ? (double)calDat.Concentration : 0,
                                            Time = UnixTimeConverter.FromDBTime(calDat.Time),
                                            Signal = calDat.Signal != null ? (double)calDat.Signal : 0
                                        };

                                        points.Add(calPoint);
                                    }
                                    calib.Points = points;

                                    if (calib.CommentId > 0)
                                    {
                                        calib.Comment =
                                            commonDb.CommonComments.Where(c => c.Id == calib.CommentId)
                                                    .Select(c => c.Text)
                                                    .SingleOrDefault();
                                    }
                                    calibrations.Add(calib);
                                }
                            }
                        }
                    }
                }
            }

            // Duplicates by Id collapse to their newest TimeCreated, and the last group in
            // first-seen order is returned.
            IEnumerable<NPointCalibration> newest = calibrations.GroupBy(n => n.Id)
                .Select(g => g.OrderByDescending(t => t.TimeCreated).FirstOrDefault());
            IList<NPointCalibration> calibrationsDistinct = newest as IList<NPointCalibration> ?? newest.ToList();
            w.Stop();
            Console.WriteLine(w.ElapsedMilliseconds);
            return calibrationsDistinct.Any() ? calibrationsDistinct.ToList().LastOrDefault() : null;
        }

        /// <summary>
        /// Returns the calibration Id recorded as selected for this experiment and sensor, or 0
        /// when no selection row exists; if several rows match, the first one the query yields is
        /// used.
        /// </summary>
        public long GetSelectedCalibrationId(long experimentId, ISensor sensor)
        {
            long calibId = 0;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                SensorCalibration calibration =
                    db.SensorCalibrations.FirstOrDefault(
                        sc => sc.ExperimentId == experimentId && sc.SensorId == sensor.Id);
                if (calibration != null)
                {
                    calibId = calibration.Calibrationid;
                }
            }

            return calibId;
        }

        /// <summary>
        /// Records the selection for an experiment and sensor. It adds a SensorCalibration row when
        /// none exists, otherwise overwrites the Calibrationid of the first matching row, which the
        /// context's change tracking picks up on SaveChanges.
        /// </summary>
        public void SetSelectedCalibration(long experimentId, ISensor sensor, ICalibration calibration)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                SensorCalibration sCalibration =
                    db.SensorCalibrations.FirstOrDefault(
                        sc => sc.ExperimentId == experimentId && sc.SensorId == sensor.Id);
                if (sCalibration == null)
                {
                    var newSensorCalibration = new SensorCalibration
                    {
                        ExperimentId = experimentId,
                        SensorId = sensor.Id,
                        Calibrationid = calibration.Id
                    };
                    db.SensorCalibrations.Add(newSensorCalibration);
                    db.SaveChanges();
                }
                else
                {
                    sCalibration.Calibrationid = calibration.Id;
                    db.SaveChanges();
                }
            }
        }
        /// <summary>
        /// Looks only in the Calibrations table and returns that row's ExperimentId. An Id with no
        /// Calibration row yields 0, and SingleOrDefault throws if the Id matches more than one
        /// row.
        /// </summary>
        public long GetCalibrationExpId(ICalibration calibration)
        {
            long expId;
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                expId =
                    db.Calibrations.Where(
                        c =>
                        c.Id == calibration.Id)
                      .Select(c => c.ExperimentId)
                      .SingleOrDefault();
            }
            return expId;
        }
    }
}
