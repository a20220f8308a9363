using log4net;
using Suite.Device.Interfaces;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Models;
using Suite.ServiceAgent;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Suite.Module.RateExperiment.Services
{
    internal class RateExperimentService : IRateExperimentService
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public long CreateItem(long experimentId, ChamberSettings chamber)
        {
            long returnId = 0;
            if (chamber != null)
            {
                using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    RateChamber experimentChamber = new RateChamber
                    {
                        ExperimentId = experimentId,
                        ChamberNr = (double)chamber.Number,
                        Name = chamber.Name,
                        Volume = chamber.Volume
                    };
                    db.RateChambers.Add(experimentChamber);
                    db.SaveChanges();
                    chamber.Id = experimentChamber.Id;
                    returnId = experimentChamber.Id;
                }
            }
            return returnId;
        }

        public void SaveMeasurement(MeasurementData measurement)
        {
            try
            {
                if (measurement != null)
                {
                    using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        RateMeasurement rateMeasurement = new RateMeasurement();
                        rateMeasurement.ChamberId = measurement.Chamber.Id;
                        rateMeasurement.StartTime = UnixTimeConverter.ToDBTime(measurement.Start);
                        rateMeasurement.MeasurementNr = measurement.MeasurementNumber;
                        rateMeasurement.SensorId = measurement.Sensor.Id;

                        db.RateMeasurements.Add(rateMeasurement);
                        db.SaveChanges();

                        measurement.Id = rateMeasurement.Id;
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception("Failed to save measurement info");
            }
        }

        public void UpdateMeasurement(MeasurementData measurement)
        {
            try
            {
                if (measurement != null)
                {
                    using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        RateMeasurement rateMeasurement = db.RateMeasurements.Where(rm => rm.Id == measurement.Id).SingleOrDefault();
                        if (rateMeasurement != null)
                        {
                            rateMeasurement.EndTime = UnixTimeConverter.ToDBTime(measurement.End);
                            db.SaveChanges();
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw new Exception("Failed to update measurement info");
            }
        }

        public void SaveMeasurementData(MeasurementData measurement, IList<ChartObject> dataItems)
        {
            if (measurement.Id > 0)
            {
                if (dataItems != null)
                {
                    using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        // Save in batches of 100 000 in order to avoid OutOfMemory exceptions
                        int count = 0;
                        foreach (ChartObject item in dataItems)
                        {
                            RateMeasurementData rateData = new RateMeasurementData();
                            rateData.MeasurementId = measurement.Id;
                            rateData.Time = UnixTimeConverter.ToDBTime(item.Category);
                            if (item.ValueY == null)
                            {
                                rateData.IsEmpty = true;
                            }
                            else
                            {
                                rateData.SensorValue = item.ValueY.Value;
                                rateData.SensorValueCalibrated = item.ValueY2;
                                rateData.TemperatureSensorCalibrated = item.ValueY3;
                            }

                            db.RateMeasurementDatas.Add(rateData);
                            count++;
                            if(count >= 100000)
                            {
                                db.SaveChanges();
                                count = 0;
                            }
                        }
                        db.SaveChanges();
                    }
                }
            }
            else
            {
                throw new Exception("Failed to save measurement data");
            }
        }

        public IList<RateChamber> GetRateChambers(long experimentId, ChamberSettings chamber, IEnumerable<ISensor> sensors, CalibrationsHelper calibrationsHelper)
        {
            IList<RateChamber> list = new List<RateChamber>();

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var deviceId in db.RateChambers.Where(rc => rc.ExperimentId == experimentId).Select(rc => rc.Id).ToList())
                {
                    var device = db.RateChambers.Where(d => d.Id == deviceId).FirstOrDefault();
                    if (device == null)
                    {
                        Log.Error(string.Format("Invalid database file: Device record with Id = {0} is missing", deviceId));
                        throw new Exception("Missing device record");
                    }
                    list.Add(device);
                }
            }

            return list;
        }

        public IList<ServiceAgent.Device> GetChamberDevices(long chamberId)
        {
            IList<ServiceAgent.Device> list = new List<ServiceAgent.Device>();

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var deviceId in (from s in db.Sensors
                                      join rm in db.RateMeasurements on s.Id equals rm.SensorId
                                      where rm.ChamberId == chamberId
                                      select s.DeviceId).Distinct().ToList())
                {
                    var device = db.Devices.Where(d => d.Id == deviceId).FirstOrDefault();
                    if (device == null)
                    {
                        Log.Error(string.Format("Invalid database file: Device record with Id = {0} is missing", deviceId));
                        throw new Exception("Missing device record");
                    }
                    list.Add(device);
                }
            }

            return list;
        }

        public IList<RateMeasurement> GetRateMeasurements(long chamberId)
        {
            List<RateMeasurement> list;

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                list = db.RateMeasurements.Where(rm => rm.ChamberId == chamberId).ToList();
            }

            return list;
        }

        public IQueryable<RateMeasurementData> LoadDataForChamber(long chamberId, int lower, ref IDisposable dbResource)
        {
            try
            {
                ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString);
                dbResource = db;
                return (from ld in db.RateMeasurementDatas
                        join rm in db.RateMeasurements on ld.MeasurementId equals rm.Id
                        where ld.Id > lower && rm.ChamberId == chamberId
                        orderby ld.Time, rm.SensorId
                        select ld).Take(100000);
            }
            catch (Exception ex)
            {
                Log.Warn(ex.Message, ex);
            }
            return null;
        }

        public IList<Sensor> GetRateSensors(long chamberId)
        {
            List<Sensor> sensors;

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                sensors = (from s in db.Sensors
                                join rm in db.RateMeasurements on s.Id equals rm.SensorId
                                where rm.ChamberId == chamberId
                                orderby s.Id
                                select s).Distinct().ToList();
            }

            return sensors;
        }

        public IList<Sensor> GetRateSensors()
        {
            List<Sensor> sensors;

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                sensors = db.Sensors.OrderBy(s => s.Id).Distinct().ToList();
            }

            return sensors;
        }

        public IList<ServiceAgent.Device> GetRateDevices(long rateId)
        {
            IList<ServiceAgent.Device> list = new List<ServiceAgent.Device>();
            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var deviceId in (from s in db.Sensors
                                      join ls in db.Sensors on s.Id equals ls.Id
                                      where ls.Id == rateId
                                      select s.DeviceId).Distinct().ToList())
                {
                    var device = db.Devices.Where(d => d.Id == deviceId).FirstOrDefault();
                    if (device == null)
                    {
                        Log.Error(string.Format("Invalid database file: Device record with Id = {0} is missing", deviceId));
                        throw new Exception("Missing device record");
                    }
                    list.Add(device);
                }
            }

            return list;
        }

        public IList<Daq> GetRateDaqs(long rateId, long deviceId)
        {
            IList<Daq> list = new List<Daq>();

            using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var daqId in (from s in db.Sensors
                                       join ls in db.Sensors on s.Id equals ls.Id
                                       where ls.Id == rateId
                                       where s.DeviceId == deviceId
                                       select s.DaqId).Distinct().ToList())
                {
                    var daq = db.Daqs.Where(d => d.Id == daqId).FirstOrDefault();
                    if (daq == null)
                    {
                        Log.Error(string.Format("Invalid database file: Device record with Id = {0} is missing", daqId));
                        throw new Exception("Missing device record");
                    }
                    list.Add(daq);
                }
            }
            return list;
        }

        public IList<MeasurementData> Load(ChamberSettings chamber, IEnumerable<ISensor> sensors, CalibrationsHelper calibrationsHelper)
        {
            List<MeasurementData> list = new List<MeasurementData>();

            try
            {
                using (ExperimentDB db = new ExperimentDB(SuiteConnection.ConnectionString))
                {
                    foreach (RateMeasurement rateMeasurement in db.RateMeasurements.Where(m => m.ChamberId == chamber.Id).ToList())
                    {
                        MeasurementData measurement = new MeasurementData
                        {
                            Id = rateMeasurement.Id,
                            MeasurementNumber = rateMeasurement.MeasurementNr,
                            Chamber = chamber
                        };

                        if (sensors != null)
                        {
                            foreach (ISensor sensor in sensors)
                            {
                                if (rateMeasurement.SensorId == sensor.Id)
                                {
                                    measurement.Sensor = sensor;
                                    break;
                                }
                            }
                        }

                        var measurementData = db.RateMeasurementDatas.Where(md => md.MeasurementId == rateMeasurement.Id).ToList();
                        var first = measurementData.FirstOrDefault();
                        if (first != null)
                        {
                            measurement.Start = UnixTimeConverter.FromDBTime(first.Time);
                        }
                        var last = measurementData.LastOrDefault();
                        if (last != null)
                        {
                            measurement.End = UnixTimeConverter.FromDBTime(last.Time);
                        }

                        measurement.Points = new List<ChartObject>(measurementData.Count);
                        foreach (var item in measurementData)
                        {
                            ChartObject data = new ChartObject
                            {
                                Category = UnixTimeConverter.FromDBTime(item.Time),
                                Sensor = measurement.Sensor
                            };

                            if (!item.IsEmpty)
                            {
                                data.ValueY = item.SensorValue;
                                data.ValueY2 = item.SensorValueCalibrated;
                            }
                            else
                            {
                                data.ValueY = double.NaN;
                                data.ValueY2 = double.NaN;
                            }
                            measurement.Points.Add(data);
                        }

                        list.Add(measurement);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Warn("Failed to load rate experiment data", e);
            }

            return list;
        }
    }
}
