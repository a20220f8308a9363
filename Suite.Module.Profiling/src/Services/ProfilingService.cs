/*
 * Reads and writes profiling data through Entity Framework contexts built from the shared Suite
 * connection string: profile experiments, profiles, per-sensor measurement rows, analysis
 * settings, analysis result rows, Ds/theta settings and comment text. Every method except
 * LoadDataForProfile opens its own ExperimentDB in a using block and disposes it before returning.
 * LoadDataForProfile hands its open context back to the caller. Loaded rows are shaped into
 * SensorChartSeries collections: one series per sensor, each holding SingleProfile objects with
 * ProfileData points. The save methods take such series apart into rows again. Ids flow between
 * calls: SaveProfileExperiment's result feeds SaveProfile, whose Profile.Id feeds
 * SaveProfileMeasurementData, and the settings id from SaveProfileAnalysisSettings feeds
 * SaveProfileAnalysisData and SaveDsAndThetaSettings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Entity;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Foundation.Converters;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.ViewModels;
using Suite.ServiceAgent;
using Comment = Suite.ServiceAgent.Comment;

namespace Suite.Module.Profiling.Services
{
    /// <summary>
    /// Holds no database state between calls. Each method reads the database afresh, so results of
    /// one call never reflect unsaved work of another.
    /// </summary>
    public class ProfilingService : IProfilingService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used here only by UpdateCalibratedvalue, for its CalibrationsHelper.
        /// </summary>
        private readonly IAppInfrastructure _appInfrastructure;

        /// <summary>
        /// Recomputes the stored calibrated value of measurement rows from their uncalibrated
        /// value, using the calibration CalibrationsHelper currently gives for each series' sensor.
        /// The rows are tracked by the context, so changing DataCalibrated is enough for the final
        /// SaveChanges to write them.
        /// </summary>
        public void UpdateCalibratedvalue(ObservableCollection<SensorChartSeries> dataSeries)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                foreach (var series in dataSeries)
                {
                    var s = series.Sensor;
                    // update calibration value in db data to current 
                    var datas = dbContext.ProfileMeasurementDatas.Where(sl => sl.SensorId == s.Id).ToList();
                    foreach (var profileData in datas)
                    {
                         // The helper's result is narrowed to float before it is stored in the
                         // row.
                         profileData.DataCalibrated = (float)_appInfrastructure.CalibrationsHelper.GetCalibratedValue(series.Sensor, profileData.DataUncalibrated);
                    }
                }
                // One SaveChanges covers all series, so if it fails none of the recalculated
                // values are written.
                dbContext.SaveChanges();
            }
        }

        public ProfilingService(IAppInfrastructure appInfrastructure)
        {
            _appInfrastructure = appInfrastructure;
        }

        /// <summary>
        /// Builds one AnalysisSettings per stored analysis setting of the profile. ProfileId and
        /// the Ds/theta list stay at the AnalysisSettings defaults here.
        /// LoadProfileAnalysisAndDsThetaSettings is the method that fills them.
        /// </summary>
        public ObservableCollection<AnalysisSettings> LoadAllProfileAnalyseSettings(long profileId)
        {
            var collection = new ObservableCollection<AnalysisSettings>();
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                // ToList finishes the id query before the loop issues further queries on the same
                // context. Each id is then read again as a full row.
                foreach (var id in dbContext.ProfileAnalysisSettings.Where(sl => sl.ProfileId == profileId).Select(sl => sl.Id).ToList())
                {
                    AnalysisSettings settings = new AnalysisSettings();
                    var profileSettings = dbContext.ProfileAnalysisSettings.Where(sl => sl.Id == id).SingleOrDefault();
                    // If a row disappears between the two queries, an empty AnalysisSettings is
                    // still added. The count of returned items therefore always matches the ids
                    // found.
                    if (profileSettings != null)
                    {
                        settings.ProfileAnalyseSettingsId = profileSettings.Id;
                        settings.Name = profileSettings.Name;
                        settings.StartDepth = profileSettings.StartDepth;
                        settings.EndDepth = profileSettings.EndDepth;
                        settings.MaxZones = profileSettings.MaxZones;
                        settings.MinWidthZone = profileSettings.MinWidthZone;
                        settings.BoundaryCondition = profileSettings.BoundaryCondition;
                        settings.BottomConcentration = (float)(profileSettings.BottomConcentration);
                        settings.TopConcentration = (float)(profileSettings.TopConcentration);
                        settings.TopFlux = (float)(profileSettings.TopFlux);
                        settings.BottomFlux = (float)(profileSettings.BottomFlux);
                        settings.Sensor = profileSettings.Sensor;
                    }
                    collection.Add(settings);
                }
            }
            return collection;
        }
        
        /// <summary>
        /// Load all settings in a profile analysis, the settings are profile analysis settings and ds and theta settings
        /// </summary>
        /// <param name="profileAnalysisId"></param>
        /// <returns></returns>
        public AnalysisSettings LoadProfileAnalysisAndDsThetaSettings(long profileAnalysisId)
        {
            // Both queries run and the context is disposed before any mapping, so the mapping
            // below works only on already materialized objects.
            ProfileAnalysisSetting profileAnalysis;
            List<DSAndThetaSetting> dsThetaList;
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                profileAnalysis = dbContext.ProfileAnalysisSettings.Where(sl => sl.Id == profileAnalysisId).SingleOrDefault();
                dsThetaList = dbContext.DSAndThetaSettings.Where(sl => sl.ProfileAnalysisSettingsId == profileAnalysisId).ToList();
            }

            var settings = new AnalysisSettings();
            // A missing settings row gives a default AnalysisSettings. Ds/theta rows stored under
            // that id are still added to it.
            if (profileAnalysis != null)
            {
                settings.ProfileAnalyseSettingsId = profileAnalysis.Id;
                settings.ProfileId = profileAnalysis.ProfileId;
                settings.Name = profileAnalysis.Name;
                settings.StartDepth = profileAnalysis.StartDepth;
                settings.EndDepth = profileAnalysis.EndDepth;
                settings.MaxZones = profileAnalysis.MaxZones;
                settings.MinWidthZone = profileAnalysis.MinWidthZone;
                settings.BoundaryCondition = profileAnalysis.BoundaryCondition;
                settings.BottomConcentration = (float)(profileAnalysis.BottomConcentration);
                settings.TopConcentration = (float)(profileAnalysis.TopConcentration);
                settings.TopFlux = (float)(profileAnalysis.TopFlux);
                settings.BottomFlux = (float)(profileAnalysis.BottomFlux);
                settings.Sensor = profileAnalysis.Sensor;
            }
            // One DsAndThetaAnalyseSettings per stored row, in database order since no ordering is
            // applied. Start and End are truncated to int and the numeric values narrowed to
            // float.
            foreach (var dsTheta in dsThetaList)
            {
                var dsT = new DsAndThetaAnalyseSettings
                {
                    Start = (int)dsTheta.Start,
                    End = (int) dsTheta.End,
                    Porosity = (float) dsTheta.Porosity,
                    DiffusionCoefficient = (float)dsTheta.DiffusionCoefficient,
                    Zones = dsTheta.Zones,
                    Concentration = (float)dsTheta.Concentration,
                    Formular =  dsTheta.Formular
                };
                settings.DsAndThetaAnalysisSettings.Add(dsT);
            }
            return settings;
        }

        
        /// <summary>
        /// Loads all measurement series of the experiment, then swaps in stored analysis points for
        /// the one profile the analysis belongs to. Three separate contexts are opened, one by each
        /// called method.
        /// </summary>
        public ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementAndAnalysisData(long experimentId,long profileAnalysisSettingsId)
        {
            var dataSeries = LoadAllProfileMeasurementData(experimentId);
            // Load all profile analysis setting
            var analysisSettings = LoadProfileAnalysisAndDsThetaSettings(profileAnalysisSettingsId);

            // load profile analysis data
            var analyseDataSeries = LoadAnalysisData(profileAnalysisSettingsId);
            foreach (var series in dataSeries)
            {
                foreach (var profile in series.Profiles)
                {
                    // The match needs both the profile id and the sensor name. The settings'
                    // Sensor column holds the sensor name passed to SaveProfileAnalysisSettings.
                    if (profile.Id == analysisSettings.ProfileId && series.Sensor.Name == analysisSettings.Sensor)
                    {
                        // LoadAnalysisData always returns one series with one profile, so the [0]
                        // indexes exist. When that profile has no points, the measured data is
                        // kept.
                        if (analyseDataSeries[0].Profiles[0].Data.Count != 0)
                            profile.Data = analyseDataSeries[0].Profiles[0].Data;
                    }
                }
            }
            return dataSeries;
        }

        /// <summary>
        /// Reads every analysis row of the settings id into a single SingleProfile inside a single
        /// SensorChartSeries. The series' Sensor is left unset. The profile Id is the settings'
        /// ProfileId, or its default value when the settings row is missing.
        /// </summary>
        public ObservableCollection<SensorChartSeries> LoadAnalysisData(long profileAnalysisSettingsId)
        {
            var analysisDataSeries = new ObservableCollection<SensorChartSeries>();
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                // No ordering is applied, so points come in the order the database returns them.
                var profileAnalysisData = dbContext.ProfileAnalysisDatas.Where(pad => pad.ProfileAnalysisSettingsId == profileAnalysisSettingsId).ToList();

                SensorChartSeries series = new SensorChartSeries();
                SingleProfile profile = new SingleProfile()
                {
                    Id = dbContext.ProfileAnalysisSettings.Where(sl => sl.Id == profileAnalysisSettingsId).Select(sl => sl.ProfileId).SingleOrDefault()
                };

                foreach (var pad in profileAnalysisData)
                {
                    var data = new ProfileData()
                    {
                        XCalibrated = pad.DataCalibrated,
                        XUnCalibrated = pad.DataUncalibrated,
                        MotorDepth = pad.Depth,
                        MotorXPosition = pad.MotorXPosition,
                        MotorYPosition = pad.MotorYPosition,
                        StandardDeviation = pad.Standard_deviation,
                        Cycle = pad.Cycle,
                        Time = (pad.Timestamp == null ? "N/A" : UnixTimeConverter.FromDBTime(pad.Timestamp.Value).ToString(CultureInfo.InvariantCulture))
                    };
                    profile.Data.Add(data);
                }
                series.Profiles.Add(profile);
                analysisDataSeries.Add(series);
            }
            return analysisDataSeries;
        }

        /// <summary>
        /// Walks from experiment to profile experiments, then to profiles and the distinct sensors
        /// measured in them. It builds one series per sensor, holding one SingleProfile per profile
        /// that has rows for that sensor. Any exception is logged and not rethrown, and whatever
        /// series were completed before it are returned.
        /// </summary>
        public ObservableCollection<SensorChartSeries> LoadAllProfileMeasurementData(long experimentId)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            var dataSeries = new ObservableCollection<SensorChartSeries>();
            var sensors = new List<ISensor>();

            try
            {
                using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
                {
                    // The load is read-only. Change detection is off and every query uses
                    // AsNoTracking, so no entities are tracked.
                    dbContext.Configuration.AutoDetectChangesEnabled = false;
                    var profileExperiments = dbContext.ProfileExperiments.AsNoTracking().Where(pf => pf.ExperimentId == experimentId).ToList();
                    // Fetch all profiles in profile experiment and add to list
                    var profileIds = new List<long>();
                    foreach (var experiment in profileExperiments)
                    {
                        // One query per profile experiment, each adding that experiment's profile
                        // ids.
                        profileIds.AddRange(dbContext.Profiles.AsNoTracking()
                            .Where(sl => sl.ProfileExperimentId == experiment.Id)
                            .Select(sl => sl.Id).ToList());
                    }


                    // Get sensors from all profiles
                    var profileSensors = new List<long>();
                    foreach (var profileId in profileIds)
                    {
                        // ToList comes before Select, so full measurement rows are read and the
                        // sensor id is taken in memory.
                        profileSensors
                            .AddRange(
                                dbContext.ProfileMeasurementDatas.AsNoTracking()
                                    .Where(pf => pf.ProfileId == profileId)
                                    .ToList().Select(pd => pd.SensorId));

                        // Distinct keeps each sensor id once across all profiles.
                        profileSensors = profileSensors.Distinct().ToList();
                    }

                    long lastId = 0;
                    foreach (var sensorId in profileSensors)
                    {
                        var s = dbContext.Sensors.AsNoTracking().Where(se => se.Id == sensorId).FirstOrDefault();
                        if (s != null)
                        {
                            if (lastId == 0 || lastId != s.Id)
                            {
                                // Builds a device Sensor from the row. The channel number is cast
                                // to int and the Unit and Type strings are parsed
                                // case-insensitively into their enums. A string matching no enum
                                // name throws, which lands in the catch and ends the whole load.
                                var sensor = new Suite.Device.Sensors.Sensor((int)s.ChannelNr, 0d) { Number = s.SensorNr, Name = s.Name, Id = s.Id, Unit = (SensorUnit)Enum.Parse(typeof(SensorUnit), s.Unit, true), Type = (SensorType)Enum.Parse(typeof(SensorType), s.Type, true) };
                                lastId = s.Id;
                                sensors.Add(sensor);
                            }
                        }
                    }

                    // Two queries run per sensor and profile pair. For example, 3 sensors and 4
                    // profiles give 24 queries at this stage.
                    foreach (var sensor1 in sensors)
                    {
                        var series = new SensorChartSeries();
                        foreach (var profileId in profileIds)
                        {
                            var profileName = dbContext.Profiles.AsNoTracking().Where(sl => sl.Id == profileId).Select(sl => sl.Name).SingleOrDefault();
                            var profileMeasurementData = dbContext.ProfileMeasurementDatas.AsNoTracking().Where(pf => pf.ProfileId == profileId && pf.SensorId == sensor1.Id).ToList();
                            var p = new SingleProfile()
                            {
                                Id = profileId,
                                ProfileName = profileName
                            };
                            foreach (var profileMeasurement in profileMeasurementData)
                            {
                                if (sensor1.Id == profileMeasurement.SensorId)
                                {
                                    var data = new ProfileData()
                                    {
                                        XCalibrated = profileMeasurement.DataCalibrated,
                                        XUnCalibrated = profileMeasurement.DataUncalibrated,
                                        MotorDepth = profileMeasurement.Depth,
                                        MotorXPosition = profileMeasurement.MotorXPosition,
                                        MotorYPosition = profileMeasurement.MotorYPosition,
                                        StandardDeviation = profileMeasurement.Standard_deviation,
                                        Cycle = profileMeasurement.Cycle,
                                        Time = (profileMeasurement.Timestamp == null ? "N/A" : UnixTimeConverter.FromDBTime(profileMeasurement.Timestamp.Value).ToString(CultureInfo.InvariantCulture))
                                    };
                                    p.Data.Add(data);
                                }
                            }
                            // Profiles without rows for this sensor are left out, so a series may
                            // hold fewer profiles than profileIds.
                            if (p.Data.Count > 0)
                            {
                                series.Profiles.Add(p);
                            }
                        }
                        series.Sensor = sensor1;
                        dataSeries.Add(series);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Could not load profiles", e);
            }
            // A full collection and a wait for finalizers run after every load, successful or not.
            // The elapsed milliseconds are then written to the console.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            stopWatch.Stop();
            Console.WriteLine(stopWatch.ElapsedMilliseconds);
            return dataSeries;
        }

        /// <summary>
        /// Inserts a profile experiment named from the number: 3 gives "Profile experiment 3". The
        /// creation time is the local DateTime.Now converted by UnixTimeConverter.
        /// </summary>
        public long SaveProfileExperiment(long experimentId, long profileExperimentNumber)
        {
            long profileExperimentId;
            //Create profileExperiment in DB
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                var profileExperiment = new ServiceAgent.ProfileExperiment
                {
                    ExperimentId = experimentId,
                    TimeCreated = UnixTimeConverter.ToDBTime(DateTime.Now),
                    Name = "Profile experiment " + profileExperimentNumber
                };
                dbContext.ProfileExperiments.Add(profileExperiment);
                dbContext.SaveChanges();
                // The database-generated Id is available on the entity only after SaveChanges.
                profileExperimentId = profileExperiment.Id;    
            }

            return profileExperimentId;
        }

        /// <summary>
        /// Returns the inserted entity after its context is disposed, with Id filled in by
        /// SaveChanges.
        /// </summary>
        public Profile SaveProfile(long profileExperimentId, string name)
        {
            Profile profile;
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                profile = new Profile {ProfileExperimentId = profileExperimentId, Name = name};
                dbContext.Profiles.Add(profile);
                dbContext.SaveChanges();
            }
            return profile;
        }

        /// <summary>
        /// Stores the points of each enabled series from firstDataIndex onward under the given
        /// profile. Disabled series are skipped, and points with a NaN in any double property are
        /// skipped with a warning. Everything else is saved in one call.
        /// </summary>
        public void SaveProfileMeasurementData(long profileId, ObservableCollection<SensorChartSeries> dataSeries, int firstDataIndex)
        {
            try
            {
                using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
                {
                foreach (var sensorChartSeries in dataSeries)
                {
                        if (sensorChartSeries.IsEnabled)
                        {
                        // With 10 points and firstDataIndex 4, points 4 to 9 are stored, 6 rows.
                        // An index at or past the count stores nothing, and a negative index
                        // stores all points.
                        var dataValues = sensorChartSeries.LineData.Skip(firstDataIndex);
                        foreach (var profileData in dataValues)
                        {
                            var profileMeasurementData = new ProfileMeasurementData
                            {
                                ProfileId = profileId,
                                Depth = profileData.MotorDepth,
                                MotorXPosition = profileData.MotorXPosition,
                                MotorYPosition = profileData.MotorYPosition,
                                DataCalibrated = (float)profileData.XCalibrated,
                                DataUncalibrated = (float)profileData.XUnCalibrated,
                                Cycle = profileData.Cycle,
                                Standard_deviation = (float)profileData.StandardDeviation,
                                SensorId = sensorChartSeries.Sensor.Id
                            };
                            // The Time string is written in the invariant culture, and read so. A
                            // value such as "N/A" throws, and the whole batch is then dropped in
                            // the catch.
                            var date = Convert.ToDateTime(profileData.Time, CultureInfo.InvariantCulture);
                            profileMeasurementData.Timestamp = UnixTimeConverter.ToDBTime(date);
                            // Skipping a point here drops only that point. The rest of the series
                            // is still saved.
                            if (ContainsNaN(profileMeasurementData))
                            {
                                        Log.Warn(string.Format("Unable to save value from sensor {0} in profile {1}. Contains NaN values", sensorChartSeries.SensorName, profileId));
                                continue;
                            }
                            dbContext.ProfileMeasurementDatas.Add(profileMeasurementData);
                        }
                    }
                }
                    // Everything is saved at the end in one call, so one failing row discards the
                    // whole batch. That is logged and then thrown to the caller.
                    dbContext.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Error in saving profile measurment data", ex);
                // throw; rethrows the same exception with its stack trace kept, so the caller sees
                // the original failure.
                throw;
            }
        }

        /// <summary>
        /// Checks by reflection over the object's public properties. Only properties declared
        /// exactly as double are read; float, double? and float? properties are passed over by the
        /// type test. An object with no double properties gives false.
        /// </summary>
        private bool ContainsNaN(object dataPoint)
        {
            var properties = dataPoint.GetType().GetProperties();
            foreach (var propInfo in properties.Where(p => p.PropertyType == typeof(double)))
            {
                // The unboxing cast always matches, because the filter above keeps only double
                // properties.
                var value = (double)propInfo.GetValue(dataPoint);
                if (double.IsNaN(value)) return true;
            }
            return false;
        }

        /// <summary>
        /// Inserts the settings with an empty name and saves to get the Id. It then names the row
        /// "Analysis " followed by one more than the highest number found among this profile's
        /// analysis names. The row exists with an empty name between the two SaveChanges calls. The
        /// returned entity comes from a fresh query.
        /// </summary>
        public ProfileAnalysisSetting SaveProfileAnalysisSettings(long profileId, long startDepth, long endDepth,
            long maxZones,
            long minWidthZone,
            string boundaryCondition,
            float bottomConcentration,
            float topConcentration,
            float topFlux,
            float bottomFlux,
            string selectedSensor)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                var settings = new ProfileAnalysisSetting
                {

                    ProfileId = profileId,
                    Name = "",
                    StartDepth = startDepth,
                    EndDepth = endDepth,
                    MaxZones = maxZones,
                    MinWidthZone = minWidthZone,
                    BoundaryCondition = boundaryCondition,
                    BottomConcentration = bottomConcentration,
                    TopConcentration = topConcentration,
                    TopFlux = topFlux,
                    BottomFlux = bottomFlux,
                    Sensor = selectedSensor
                };
                dbContext.ProfileAnalysisSettings.Add(settings);
                dbContext.SaveChanges();

                var settingsId = settings.Id;
                var analysisNames = dbContext.ProfileAnalysisSettings.Where(pf => pf.ProfileId == profileId).Select(pf => pf.Name).ToList();
                int number = 0;
                var prependString = "Analysis ";
                foreach (var name in analysisNames)
                {
                    var replacementString = "";
                    // The pattern "Analysis " holds no regex special characters, so it matches
                    // literally. Replace removes every occurrence, not just a leading one:
                    // "Analysis 5" becomes "5", and a bare name "7" also counts as 7.
                    var regex = new System.Text.RegularExpressions.Regex(prependString);
                    int estNumber;
                    var result = int.TryParse(regex.Replace(name, replacementString), out estNumber);
                    // Names "Analysis 2", "Analysis 5" and the new empty name give 2, 5 and a
                    // failed parse, so number ends at 5 and the new row becomes "Analysis 6".
                    // Since number starts at 0, zero or negative values never count, and the first
                    // analysis becomes "Analysis 1".
                    if (result && estNumber > number)
                    {
                        number = estNumber;
                    }
                }
                // The rows found here are tracked, so renaming them inside the loop is picked up
                // by the next SaveChanges. number grows once per matched row.
                foreach (
                    var set in
                        dbContext.ProfileAnalysisSettings.Where(set => set.Id == settingsId))
                {
                    number = number + 1;
                    set.Name = "Analysis " + number;
                }

                dbContext.SaveChanges();

                return dbContext.ProfileAnalysisSettings.Where(pf => pf.Id == settingsId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Writes analysis points only for profiles whose Id equals profileId, inside series whose
        /// SensorName equals selectedSensor. Every other profile and series is ignored. Timestamp
        /// is not assigned here, and a null timestamp reads back as "N/A" in LoadAnalysisData.
        /// </summary>
        public void SaveProfileAnalysisData(long profileAnalysisSettingsId, long profileId, string selectedSensor, ObservableCollection<SensorChartSeries> analysisDataSeries)
        {
            //save the analysis data
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                foreach (var series in analysisDataSeries)
                {
                    foreach (var singleProfile in series.Profiles)
                    {
                        if (singleProfile.Id == profileId && selectedSensor  == series.SensorName)
                        {
                            foreach (var data in singleProfile.Data)
                            {
                                var profileAnalysisData = new ProfileAnalysisData
                                {
                                    ProfileAnalysisSettingsId = profileAnalysisSettingsId,
                                    Depth = data.MotorDepth,
                                    MotorXPosition = data.MotorXPosition,
                                    MotorYPosition = data.MotorYPosition
                                };
                                profileAnalysisData.Depth = data.MotorDepth;
                                profileAnalysisData.DataCalibrated = (float)data.XCalibrated;
                                profileAnalysisData.DataUncalibrated = (float)data.XUnCalibrated;
                                profileAnalysisData.Cycle = data.Cycle;
                                profileAnalysisData.Standard_deviation = (float)data.StandardDeviation;
                                // Each written series needs a Sensor set, since its Id is read
                                // here.
                                profileAnalysisData.SensorId = series.Sensor.Id;
                                dbContext.ProfileAnalysisDatas.Add(profileAnalysisData);
                            }
                        }
                    }
                }
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Adds one row per table entry. Every row shares the same concentration, zone count and
        /// formula. All rows are saved in one call, and an empty table writes nothing. Start and
        /// End are read back truncated to int by LoadProfileAnalysisAndDsThetaSettings.
        /// </summary>
        public void SaveDsAndThetaSettings(long profileAnalysisSettingsId,
            ObservableCollection<DsAndThetaTableData> dsThetaTableData, float concentration, long zones, string formular)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                foreach (var dsAndThetaTableData in dsThetaTableData)
                {
                    var settings = new DSAndThetaSetting
                    {
                        ProfileAnalysisSettingsId = profileAnalysisSettingsId,
                        Start = dsAndThetaTableData.Start,
                        End = dsAndThetaTableData.End,
                        Porosity = (float)dsAndThetaTableData.Porosity,
                        DiffusionCoefficient = (float)dsAndThetaTableData.DiffusionCoefficient,
                        Concentration = concentration,
                        Zones = zones,
                        Formular = formular
                    };
                    dbContext.DSAndThetaSettings.Add(settings);
                }
                dbContext.SaveChanges();
            }
        }

        public string GetDescription(CommentType type, long descriptionLinkId)
        {
            // The enum's name is compared with the stored CommentType text. The first matching
            // text comes back, in database order, or null if none matches.
            var commentType = type.ToString();
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                return dbContext.Comments.Where(co => co.CommentType == commentType && co.DescriptionLinkId == descriptionLinkId).Select(co => co.Text).FirstOrDefault();
            }
        }
        /// <summary>
        /// Returns the profile's name, or null when no profile has that id.
        /// </summary>
        public string GetProfileName(long profileId)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                return dbContext.Profiles.Where(pr => pr.Id == profileId).Select(pr => pr.Name).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns the profile experiment's name, or null when none has that id.
        /// </summary>
        public string GetProfileExperimentName(long profileExperimentId)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                return dbContext.ProfileExperiments.Where(pex => pex.Id == profileExperimentId).Select(pex => pex.Name).FirstOrDefault();
            }
        }

        /// <summary>
        /// Returns a deferred, ordered query over the measurement rows of all profiles in the
        /// profile experiment. The context stays open and is handed out through dbResource, so the
        /// caller must dispose it after enumerating. The query runs only on enumeration, so this
        /// try/catch sees only errors from building the context and query. Enumeration errors reach
        /// the caller.
        /// </summary>
        public IQueryable<ProfileMeasurementData> LoadDataForProfile(long profileExperimentId, out IDisposable dbResource)
        {
            try
            {
                var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString);
                dbContext.Configuration.AutoDetectChangesEnabled = false;
                dbContext.Configuration.ValidateOnSaveEnabled = false;
                dbResource = dbContext;
                // Rows come sorted by profile, then X and Y motor position, depth, timestamp and
                // sensor, so points at one position and depth arrive together.
                return
                    dbContext.ProfileMeasurementDatas.AsNoTracking().Join(dbContext.Profiles,
                            pmd => pmd.ProfileId, profile => profile.Id, (pmd, profile) => new { pmd, profile })
                                .Where(pmd => pmd.profile.ProfileExperimentId == profileExperimentId)
                        .OrderBy(pmd => pmd.pmd.ProfileId)
                        .ThenBy(pmd => pmd.pmd.MotorXPosition)
                        .ThenBy(pmd => pmd.pmd.MotorYPosition)
                        .ThenBy(pmd => pmd.pmd.Depth)
                        .ThenBy(pmd => pmd.pmd.Timestamp)
                        .ThenBy(pmd => pmd.pmd.SensorId)
                                .Select(pmd => pmd.pmd);
            }
            catch (Exception e)
            {
                Log.Warn(e.Message, e);
            }
            // Reached only after an exception, giving the caller null for both the query and the
            // resource.
            dbResource = null;
            return null;
        }

        /// <summary>
        /// The sensors measured in the profiles of a profile experiment, in the order of their ids.
        /// </summary>
        public IList<ServiceAgent.Sensor> GetProfileSensors(long profileId)
        {
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString))
            {
                // The profileId argument is compared with ProfileExperimentId. Distinct runs in
                // the query, so each sensor id appears once.
                var sensorIds = (from pmd in dbContext.ProfileMeasurementDatas
                                 join profile in dbContext.Profiles on pmd.ProfileId equals profile.Id
                                 where profile.ProfileExperimentId == profileId
                                 select pmd.SensorId).Distinct().ToList();
                // Contains on the local id list becomes an IN filter in the query. An empty list
                // returns no sensors.
                return dbContext.Sensors.Where(s => sensorIds.Contains(s.Id)).OrderBy(s => s.Id).ToList();
            }
        }

        public IList<ServiceAgent.ProfileExperiment> GetProfilesFromAllExperiments()
        {
            IList<ServiceAgent.ProfileExperiment> allExperiments;
            using (var dbContext = new ExperimentDB(Infrastructure.SuiteConnection.ConnectionString)) {
                // Every profile experiment is returned, unfiltered, as a list read before the
                // context closes.
                allExperiments = dbContext.ProfileExperiments.Select(s => s).ToList();   
            }
            return allExperiments;
        }
    }
}
