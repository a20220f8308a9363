using log4net;
using Suite.Infrastructure;
using Suite.Application.Models;
using Suite.Device;
using Suite.Foundation.Converters;

using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace Suite.Application.Service
{
    using Suite.Device.BriteZa.BriteZaDevice;
    using Suite.Device.BriteZa.BriteZaDevice.Helper;
    using Suite.Device.Enums;
    using Suite.Device.Firesting;
    using Suite.Device.Interfaces;
    using Suite.Device.Sensors;
    using Suite.ServiceAgent;
    using Suite.Utilities;
    using System;
    using System.Data.Entity.Core;
    using System.Reflection;

    public class ApplicationService : IApplicationService
    {
        //NB! Initialize logger
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public IList<SplitterExperiment> LoadAllExperimentsFromOldDb()
        {
            IList<SplitterExperiment> experimentList = new List<SplitterExperiment>();

            using (var dbCon = new SQLiteConnection("Data Source=" +
                                                    Foundation.ApplicationConstants.OldDatabasePath +
                                                    ";Version=3;"))
            {
                dbCon.Open();
                var cmd = @"SELECT * FROM Experiment";
                SQLiteCommand mycommand = new SQLiteCommand(cmd, dbCon);
                var reader = mycommand.ExecuteReader();

                while (reader.Read())
                {
                    SplitterExperiment exp = new SplitterExperiment
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Name = reader["Name"].ToString(),
                        ExpType = reader["ExpType"].ToString(),
                        MasterExperimentId = Convert.ToInt32(reader["MasterExperimentId"])
                    };
                    experimentList.Add(exp);
                }
                dbCon.Close();
            }

            return experimentList;
        }

        public IList<SplitterMasterExperiment> LoadAllMasterExperimentsFromOldDb()
        {
            IList<SplitterMasterExperiment> masterExperimentList = new List<SplitterMasterExperiment>();

            using (var dbCon = new SQLiteConnection("Data Source=" +
                                                    Foundation.ApplicationConstants.OldDatabasePath +
                                                    ";Version=3;"))
            {
                dbCon.Open();
                var cmd = @"SELECT * FROM MasterExperiment";
                SQLiteCommand mycommand = new SQLiteCommand(cmd, dbCon);
                var reader = mycommand.ExecuteReader();

                while (reader.Read())
                {
                    SplitterMasterExperiment exp = new SplitterMasterExperiment
                    {
                        Id = Convert.ToInt32(reader["Id"]),
                        Name = reader["Name"].ToString()
                    };
                    masterExperimentList.Add(exp);
                }
                dbCon.Close();
            }

            return masterExperimentList;
        }

        /// <summary>
        /// The devices of a stored experiment with the sensors it used, from its Device and Sensor rows
        /// and their links, in the order they were saved. Each sensor is made by the sensor type that
        /// stored it and keeps its row's id, so its calibrations and data are found again.
        /// </summary>
        public IList<AppDaqDevice> LoadDevices(long experimentId)
        {
            IList<AppDaqDevice> devices = new List<AppDaqDevice>();

            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var deviceIds = db.ExperimentDevices.Where(ed => ed.ExperimentId == experimentId).OrderBy(ed => ed.Id).Select(ed => ed.DeviceId).ToList();
                foreach (var deviceId in deviceIds)
                {
                    var deviceRow = db.Devices.Single(d => d.Id == deviceId);
                    var sensorIds = db.DeviceSensors.Where(ds => ds.ExperimentId == experimentId && ds.DeviceId == deviceId).Select(ds => ds.SensorId).ToList();
                    IList<ISensor> sensors = db.Sensors.Where(s => sensorIds.Contains(s.Id)).OrderBy(s => s.SensorNr).ToList().Select(s => LoadSensor(s, deviceRow.Name)).ToList();

                    DeviceType deviceType;
                    Enum.TryParse(deviceRow.Type, out deviceType);
                    var device = new StoredDaqDevice { Id = deviceRow.Id, Name = deviceRow.Name, DeviceType = deviceType, SerialNumber = deviceRow.SerialNumber, Sensors = sensors };
                    devices.Add(new AppDaqDevice { Device = device, Sensors = sensors });
                }
            }

            return devices;
        }

        private static ISensor LoadSensor(ServiceAgent.Sensor row, string deviceName)
        {
            var sensor = SensorManager.Instance.CreateLoadTimeSensor(row.TypeId, CalibrationTypeConverter.Convert((int)(row.CalibrationType ?? 0)), (int)row.SensorNr);
            sensor.Id = row.Id;
            sensor.DaqId = row.DaqId;
            sensor.Name = row.Name;
            sensor.ChannelNumber = (int)row.ChannelNr;
            sensor.Number = row.SensorNr;
            sensor.Comment = row.Comment;
            sensor.SerialNumber = row.SerialNumber;
            sensor.CalibrationType = CalibrationTypeConverter.Convert((int)(row.CalibrationType ?? 0));
            SensorUnit unit;
            if (Enum.TryParse(row.Unit, out unit)) sensor.Unit = unit;
            if (Enum.TryParse(row.RawUnit, out unit)) sensor.RawUnit = unit;
            SensorType type;
            if (Enum.TryParse(row.Type, out type)) sensor.Type = type;
            // A BriteZa channel's common type is not stored: that of its channel, or of the sensor type's name in any case (NO3, Conductivity, Salinity).
            if (sensor is SwBriteZaMmmSensor briteZa)
                briteZa.BriteZaCommonSensorType = Enum.TryParse(row.Type, true, out BriteZaCommonSettingSensorType common) ? common : BriteZaTypeInterpreter.GetDeviceChannelType(deviceName, sensor.ChannelNumber);
            DeviceRange gain;
            if (Enum.TryParse(row.Range, out gain)) sensor.Gain = gain;
            return sensor;
        }

        IList<CalibrationPoint> LoadCalibrationPoints(long calibrationId)
        {
            IList<CalibrationPoint> calibpt = new List<CalibrationPoint>();

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                var calDatas = db.CalibrationDatas.Where(cd => cd.CalibrationId == calibrationId).ToList();
                foreach (var calibrationData in calDatas)
                {
                    var cp = new CalibrationPoint
                    {
                        Concentration = calibrationData.Concentration,
                        Time = UnixTimeConverter.FromDBTime(calibrationData.Time),
                        Signal = calibrationData.Signal
                    };
                    calibpt.Add(cp);
                }
            }

            return calibpt;
        }

        public Experiment LoadExperiment()
        {
            Experiment experiment = new Experiment();

            try
            {
                using (var dbCon = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    experiment = dbCon.Experiments.Select(e => e).FirstOrDefault();
                    bool containsPhysicalFirestingCals =
                        dbCon.FirestingCalibrations.Select(s => s).Count() > 0;
                    bool containsPhysicalFirestingCalsWithInvalidFiber =
                        dbCon.FirestingCalibrations.Select(s => s).ToList().Any(c =>
                        {
                            int dummy;
                            return int.TryParse(c.FiberType, out dummy);
                        }
                        );
                    bool containsCalibrationComment =
                        dbCon.Comments.Select(s => s).ToList().Any(c => c.Text.Contains(": Applied calibration "));
                    bool containsCorrectedSensors =
                        dbCon.Sensors.Select(s => s).ToList().Any(c => c.Name.Contains(" (corrected)"));

                    if( containsPhysicalFirestingCals 
                        && !containsPhysicalFirestingCalsWithInvalidFiber 
                        && !containsCalibrationComment 
                        && !containsCorrectedSensors )
                    {
                        Log.Error("Optode temperaturecompensation issue detected (2.5.X - 2.6.0)");
                        SafeDialog.Alert(new Telerik.Windows.Controls.DialogParameters()
                        {
                            Content = "An error in the optode calibration procedure was discovered,\n" +
                            "for experiments created with SensorTrace Suite v 2.5.X - 2.6.0.\n" +
                            "This experiment may be affected by that error.\nPlease contact Cyveto at sales@vendor.example, and attach\n" +
                            "your experiment file. We are sorry for the inconvenience.",
                            Header = "Possible calibration error"
                        });
                    }
                }
            }
            catch (Exception ex) when (ex is EntityException || ex is SQLiteException) 
            {
                SafeDialog.Alert("An error occured during the extraction of the experiment.");
                Log.Error("An error occured during the extraction of the experiment.", ex);
            }

            return experiment;
        }
    }
}
