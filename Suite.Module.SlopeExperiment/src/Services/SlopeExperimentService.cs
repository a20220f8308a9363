/*
 * Stores and reads slope experiments through ExperimentDB: slope rows, their raw SlopeData points
 * and SlopeCalculation rows, plus the sensors, devices and Z motor depth linked to a slope. Most
 * methods open a context per call and turn results into lists before it is disposed;
 * LoadDataForSlope and LoadDataForDevice instead return a deferred query and hand the open context
 * to the caller through dbResource. AddCalculation prefixes "Slope " to a calculation's comment,
 * and CloneCalculation stores copies named "Recalculation N.M", drawing M from per-sensor counters
 * that GetCalculationName keeps in this instance's Hashtable. The overview point methods chain
 * GetOverviewData, LoadCalculations and LoadMotorZDepth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.ServiceAgent;
using Suite.Utilities;
using log4net;

namespace Suite.Module.SlopeExperiment.Services
{

    public class SlopeExperimentService : ISlopeExperimentService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #region Variable Declerations

        /// <summary>
        /// Maps a boxed long sensor Id to an int[100] whose slot N holds the highest M already used
        /// in a "Recalculation N.M" name for that sensor. The counters live only in this instance
        /// and are lost with it.
        /// </summary>
        private readonly Hashtable _hashtable = new Hashtable();
        /// <summary>
        /// Once set, the table is rebuilt only for a sensor it does not hold, such as one of a
        /// later experiment.
        /// </summary>
        private bool _isHAshTableInitialized = false;

        #endregion

        #region ISlopeExperimentService Implementation

        /// <summary>
        /// The returned Id is the slopeId later passed to SaveSlopeData and stored as SlopeId on
        /// calculations; it is read only after SaveChanges has written the new row.
        /// </summary>
        public long SaveSlope(long experimentId, long sensorId, long lightSensorId, long motorPositionId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                Slope slope = new Slope
                {
                    ExperimentId = experimentId,
                    SensorId = sensorId,
                    LightSensorId = lightSensorId,
                    MotorPositionId = motorPositionId,
                    TimeCreated = UnixTimeConverter.ToDBTime(SteadyClock.Now)
                };
                database.Slopes.Add(slope);
                database.SaveChanges();
                return slope.Id;
            }
        }

        public Slope LoadSlope(long slopeId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // SingleOrDefault gives null when no slope has this Id and throws if several do.
                return database.Slopes.Where((Slope sl) => sl.Id == slopeId).SingleOrDefault();
            }
        }

        public void UpdateCalculation(SlopeCalculation measurement)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // When no row has this Id nothing is changed, and SaveChanges has nothing to
                // write.
                SlopeCalculation updatedCalc = database.SlopeCalculations.Where((SlopeCalculation sc) => sc.Id == measurement.Id).SingleOrDefault();
                if (updatedCalc != null)
                {
                    updatedCalc.Comment = measurement.Comment;
                    updatedCalc.Start = measurement.Start;
                    updatedCalc.End = measurement.End;
                    updatedCalc.Intercept = measurement.Intercept;
                    // With IsReCalculation set, GetCalculationName counts this row among the
                    // slope's recalculations when it seeds counters, and no longer treats it as
                    // the slope's original.
                    updatedCalc.IsReCalculation = true;
                    updatedCalc.RSquare = measurement.RSquare;
                    updatedCalc.Slope = measurement.Slope;
                    updatedCalc.SteadyState = measurement.SteadyState;
                    updatedCalc.SteadyStateStart = measurement.SteadyStateStart;
                    updatedCalc.SteadyStateEnd = measurement.SteadyStateEnd;
                    updatedCalc.SteadyStateSlope = measurement.SteadyStateSlope;
                    updatedCalc.SteadyStateStDev = measurement.SteadyStateStDev;
                    updatedCalc.SteadyStateRSquare = measurement.SteadyStateRSquare;
                    updatedCalc.TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
                }
                database.SaveChanges();
            }
        }

        public void AddCalculation(SlopeCalculation measurement)
        {
            // A null comment is stored as "Slope ". A comment of "3" is stored as "Slope 3", which
            // GetCalculationName strips back to 3 to pick counter slot 3.
            if (measurement.Comment == null)
                measurement.Comment = string.Empty;

            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // These assignments change the caller's object, so after the call it carries the
                // times and the prefixed comment.
                measurement.TimeCreated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
                measurement.TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
                measurement.Comment = "Slope " + measurement.Comment;
                
                database.SlopeCalculations.Add(measurement);
                database.SaveChanges();
            }
        }

        public void CloneCalculation(SlopeCalculation measurement, AppMode appMode, IAppInfrastructure appInfrastructure)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                SlopeCalculation slopeCalculation = new SlopeCalculation();

                // The name is built first, through a second context that GetCalculationName opens,
                // and building it already advances the in-memory counter for the source's number.
                slopeCalculation.Comment = GetCalculationName(measurement, appMode);
                slopeCalculation.Start = measurement.Start;
                slopeCalculation.End = measurement.End;
                slopeCalculation.Intercept = measurement.Intercept;
                slopeCalculation.IsReCalculation = true;
                slopeCalculation.RSquare = measurement.RSquare;
                slopeCalculation.Slope = measurement.Slope;
                slopeCalculation.StDev = measurement.StDev;
                // Keeping SlopeId ties the copy to the same slope, so GetOverviewData lists it
                // beside the source.
                slopeCalculation.SlopeId = measurement.SlopeId;
                slopeCalculation.SteadyState = measurement.SteadyState;
                slopeCalculation.SteadyStateStart = measurement.SteadyStateStart;
                slopeCalculation.SteadyStateEnd = measurement.SteadyStateEnd;
                slopeCalculation.SteadyStateSlope = measurement.SteadyStateSlope;
                slopeCalculation.SteadyStateRSquare = measurement.SteadyStateRSquare;
                slopeCalculation.SteadyStateStDev = measurement.SteadyStateStDev;
                slopeCalculation.TimeCreated = UnixTimeConverter.ToDBTime(SteadyClock.Now);
                slopeCalculation.TimeUpdated = UnixTimeConverter.ToDBTime(SteadyClock.Now);

                database.SlopeCalculations.Add(slopeCalculation);
                database.SaveChanges();
            }
        }

        /// <summary>
        /// Builds the "Recalculation N.M" name for a clone. With "Slope 3", when sensor slot 3
        /// holds 2, the result is "Recalculation 3.3" and the slot becomes 3. "Recalculation 3.1"
        /// also uses slot 3. On the first call, and for a sensor not seeded yet, the counters are
        /// seeded from the database.
        /// </summary>
        private string GetCalculationName(SlopeCalculation measurement, AppMode appMode)
        {
            bool flag = true;
            const string trim = "";
            string regexPattern = @"Slope ";
            string regexPatternReCalc = @"Recalculation ";
            Regex rgxTrim = new Regex(regexPattern);
            Regex rgxTrimReCalc = new Regex(regexPatternReCalc);
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // This is 0 when no slope has measurement.SlopeId.
                long sensorId = (from cd in database.Slopes
                                 where cd.Id == measurement.SlopeId
                                 select cd.SensorId).FirstOrDefault();

                // A rebuild gives every sensor of the slope's experiment a fresh zeroed array,
                // wiping any counters already held for those sensors; they are read back from the
                // database only when appMode is Started.
                if (!_isHAshTableInitialized || !_hashtable.ContainsKey(sensorId))
                {
                    long experimentId = (from cd in database.Slopes
                                 where cd.Id == measurement.SlopeId
                                 select cd.ExperimentId).FirstOrDefault();

                    // The candidate sensors are those recorded in DeviceSensors for the
                    // experiment, not those found on slopes.
                    List<long> sensorIds = (from cd in database.DeviceSensors
                                            where cd.ExperimentId == experimentId
                                            select cd.SensorId).ToList();
                    foreach (var cd in sensorIds)
                    {
                        // With 100 slots, only originals numbered 0 to 99 can get a counter.
                        var numArray = new int[100];
                        _hashtable[cd] = numArray;
                    }
                    // In any other mode the counters stay at zero, so the first clone of "Slope 3"
                    // becomes "Recalculation 3.1".
                    if (appMode == AppMode.Started)
                    {
                        foreach (var sensor in sensorIds)
                        {
                            var numArray = new int[100];
                            List<long> slopeIdList = (from cd in database.Slopes
                                                      where cd.SensorId == sensor
                                                      select cd.Id).ToList();
                            foreach (var slope in slopeIdList)
                            {
                                // This is null when the slope has no original calculation;
                                // int.TryParse then fails below, flag turns false, and this call
                                // returns the fallback name.
                                string measurementName = (from cd in database.SlopeCalculations
                                                          where cd.SlopeId == slope && !cd.IsReCalculation
                                                          select cd.Comment).FirstOrDefault();
                                if (measurementName != null)
                                    measurementName = rgxTrim.Replace(measurementName, trim);

                                List<string> reCalMeasurementNames = (from cd in database.SlopeCalculations
                                                          where cd.SlopeId == slope && cd.IsReCalculation
                                                          select cd.Comment).ToList();
                                // This ends as the largest M among the slope's recalculations.
                                // With "Recalculation 2.1" and "Recalculation 2.4" it is 4, so the
                                // next clone of "Slope 2" is "Recalculation 2.5".
                                int reCalCounter = 0;
                                foreach (var recalMeasurementName in reCalMeasurementNames)
                                {
                                    const string trimReCalc = "";
                                    Regex regex = new Regex(regexPatternReCalc);
                                    // "Recalculation 2.4" becomes "2.4" and splits into "2" and
                                    // "4"; a name without a dot gives one part and is skipped.
                                    string[] nameArray = regex.Replace(recalMeasurementName, trimReCalc).Split('.');
                                    int count;
                                    if (nameArray.Length > 1 && int.TryParse(nameArray[1], out count))
                                        if (count > reCalCounter)
                                            reCalCounter = count;
                                }
                                int result;
                                // A number outside the counter array gets no counter.
                                if (int.TryParse(measurementName, out result))
                                {
                                    if (result >= 0 && result < numArray.Length)
                                        numArray[result] = reCalCounter;
                                }
                                else
                                    flag = false;
                            }
                            // This replaces the zeroed array set above for the same sensor.
                            _hashtable[sensor] = numArray;
                        }
                    }
                    // The flag is set even when the counters were not seeded, so a later call
                    // seeds again only for a sensor missing from the table.
                    _isHAshTableInitialized = true;
                }

                // The flag starts true on each call and turns false only while seeding in this
                // call meets an original name that is not a plain number.
                if (flag)
                {
                    // Null when the sensor is not among the experiment's sensors.
                    var array = _hashtable[sensorId] as int[];
                    // Comment must not be null. "Slope 3" becomes "3" and "Recalculation 3.1"
                    // becomes "3.1"; any other text passes through unchanged unless it contains
                    // "Recalculation ".
                    string input = measurement.Comment.Contains("Slope") ? rgxTrim.Replace(measurement.Comment, trim) : rgxTrimReCalc.Replace(measurement.Comment, trim);
                    if (input != "" && array != null)
                    {
                        string[] strArray = input.Split('.');
                        int index;
                        if (int.TryParse(strArray[0], out index) && index >= 0 && index < array.Length)
                        {
                            // The array is the one held in _hashtable, so the increment carries
                            // over to later calls for that sensor.
                            array[index] = array[index] + 1;
                            return "Recalculation " + strArray[0] + "." + array[index];
                        }
                    }
                }
                // Reached when the flag is false, the sensor has no counters, the stripped name is
                // empty, or its first part is not a number from 0 to 99.
                return "Couldnt name calculation";
            }
        }

        public SlopeCalculation LoadCalculations(long slopeCalculationId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // SingleOrDefault gives null when no calculation has this Id.
                return database.SlopeCalculations.Where((SlopeCalculation sc) => sc.Id == slopeCalculationId).SingleOrDefault();
            }
        }

        public void SaveSlopeData(long slopeId, IList<SlopeData> slopePoints)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Each point's SlopeId on the caller's objects is overwritten; all points are
                // written by one SaveChanges.
                foreach (SlopeData current in slopePoints)
                {
                    current.SlopeId = slopeId;
                    database.SlopeDatas.Add(current);
                }
                database.SaveChanges();
            }
        }

        public IList<SlopeData> LoadCalculationData(long slopeId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // ToList runs the query while the context is still open; a deferred query returned
                // here would run only after disposal.
                IList<SlopeData> result = (from sd in database.SlopeDatas
                                           where sd.SlopeId == slopeId
                                           select sd).ToList();
                return result;
            }
        }

        public IList<Sensor> GetSlopeSensors(long slopeId)
        {
            List<Sensor> result;
            using (ExperimentDB context = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Sensors attached to the slope as its main sensor.
                var sensorWithSlopes = context.Sensors.Join(context.Slopes, (Sensor s) => s.Id, (Slope a) => a.SensorId, (s, a) => new
                {
                    s, 
                    a
                }).Where(a => a.a.Id == slopeId).Select(a => a.s);

                // Sensors attached to the same slope as its light sensor.
                var sensorWithLightSensors = context.Sensors.Join(context.Slopes, (Sensor s) => s.Id, (Slope a) => a.LightSensorId, (s, a) => new
                {
                    s,
                    a
                }).Where(a => a.a.Id == slopeId).Select(a => a.s);

                // Union drops the duplicate when one sensor fills both roles, and ToList runs the
                // combined query before the context closes.
                result = sensorWithSlopes.Union(sensorWithLightSensors).ToList();
            }
            return result;
        }

        public IList<ServiceAgent.Device> GetSlopeDevices(long slopeId)
        {
            IList<ServiceAgent.Device> result = new List<ServiceAgent.Device>();
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // This query is deferred and runs in the foreach below, while the context is still
                // open; Distinct yields each device once.
                IEnumerable<long> deviceIds = database.Sensors.Join(database.Slopes, (Sensor s) => s.Id, (Slope rm) => rm.SensorId, (s, rm) => new
                {
                    s,
                    rm
                }).Where(joined => joined.rm.Id == slopeId).Select(joined => joined.s.DeviceId).Distinct();

                foreach (long deviceId in deviceIds)
                {
                    ServiceAgent.Device device = database.Devices.Where((ServiceAgent.Device d) => d.Id == deviceId).FirstOrDefault();
                    // A missing device aborts the whole call: the devices already found are
                    // discarded and the caller gets the exception.
                    if (device == null)
                    {
                        //log the issue
                        Log.Error(string.Format("Invalid database file: Device record with Id = {0} is missing", deviceId));
                        throw new Exception("Missing device record");
                    }
                    result.Add(device);
                }
            }
            return result;
        }

        public IQueryable<SlopeData> LoadDataForSlope(long slopeId, int lower, ref IDisposable dbResource)
        {
            try
            {
                // The context is deliberately not disposed here, because the returned query runs
                // only when enumerated; the caller owns it through dbResource and must dispose it
                // after reading.
                ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString);
                dbResource = database;
                // Returns at most 100000 points with Id above lower, ordered by Time. Errors
                // raised while the query runs appear at enumeration, outside this catch.
                return (from ld in database.SlopeDatas
                        where ld.SlopeId == slopeId && ld.Id > lower
                        orderby ld.Time
                        select ld).Take(100000);
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            // Null is returned when building the context or the query throws; dbResource may
            // already hold the context by then.
            return null;
        }

        /// <summary>
        /// The calculations of a sensor's slopes in an experiment, in the order they were stored.
        /// </summary>
        public IList<Models.SlopeOverviewModel> GetOverviewData(long experimentId, long sensorId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // ToList materializes the rows before the context is disposed; ordering by
                // calculation Id follows insertion order.
                return (from sc in database.SlopeCalculations
                        join sl in database.Slopes on sc.SlopeId equals sl.Id
                        where sl.ExperimentId == experimentId && sl.SensorId == sensorId
                        orderby sc.Id
                        select new Models.SlopeOverviewModel { SlopeId = sl.Id, CalculationId = sc.Id, Comment = sc.Comment }).ToList();
            }
        }

        /// <summary>
        /// Each calculation's steady state (X) at its slope's Z depth (Y).
        /// </summary>
        public IList<Models.Point> GetSteadyStates(long experimentId, long sensorId)
        {
            return GetOverviewPoints(experimentId, sensorId, sc => sc.SteadyState);
        }

        /// <summary>
        /// Each calculation's slope (X) at its slope's Z depth (Y).
        /// </summary>
        public IList<Models.Point> GetSlopes(long experimentId, long sensorId)
        {
            return GetOverviewPoints(experimentId, sensorId, sc => sc.Slope);
        }

        private IList<Models.Point> GetOverviewPoints(long experimentId, long sensorId, Func<SlopeCalculation, double> value)
        {
            // Each overview row opens two more contexts, one in LoadCalculations and one in
            // LoadMotorZDepth, so the query count grows with the number of calculations.
            return GetOverviewData(experimentId, sensorId).Select(o => new Models.Point
            {
                RowId = o.SlopeId,
                Id = o.CalculationId,
                X = value(LoadCalculations(o.CalculationId)),
                Y = LoadMotorZDepth(o.SlopeId)
            }).ToList();
        }

        /// <summary>
        /// The Z motor's position among the motor positions stored with the slope (0 when none).
        /// </summary>
        public int LoadMotorZDepth(long slopeId)
        {
            using (ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // The Motors table stores the axis as the enum's name, so the filter compares
                // against the string "Z".
                string zAxis = Device.Enums.MotorAxis.Z.ToString();
                // A slope's MotorPositionId matches the LinkId of its group of motor positions;
                // the join to Motors picks the one for the Z axis.
                long? position = (from sl in database.Slopes
                                  join mp in database.MotorPositions on sl.MotorPositionId equals mp.LinkId
                                  join m in database.Motors on mp.MotorId equals m.Id
                                  where sl.Id == slopeId && m.Axis == zAxis
                                  select mp.Position).FirstOrDefault();
                return (int)(position ?? 0);
            }
        }

        /// <summary>
        /// Like LoadDataForSlope, for every slope of the sensor on that device.
        /// </summary>
        public IQueryable<SlopeData> LoadDataForDevice(long deviceId, long sensorId, int lower, ref IDisposable dbResource)
        {
            try
            {
                // As in LoadDataForSlope, the caller owns this context through dbResource and must
                // dispose it after enumerating the query.
                ExperimentDB database = new ExperimentDB(SuiteConnection.ConnectionString);
                dbResource = database;
                // The joins keep only points whose slope belongs to this sensor, and only when
                // that sensor sits on the given device.
                return (from ld in database.SlopeDatas
                        join sl in database.Slopes on ld.SlopeId equals sl.Id
                        join s in database.Sensors on sl.SensorId equals s.Id
                        where s.Id == sensorId && s.DeviceId == deviceId && ld.Id > lower
                        orderby ld.Time
                        select ld).Take(100000);
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            return null;
        }

        #endregion
    }
}
