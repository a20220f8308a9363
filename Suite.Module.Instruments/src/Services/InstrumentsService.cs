/*
 * Saves the DAQ devices and sensors of one experiment through a single database context. Devices
 * and sensors not yet linked to the experiment get new rows and link rows, and linked ones have
 * their fields overwritten. For each device the method resolves the device row, then each sensor
 * row under it, then adds any missing DAQ rows for the DAQ ids its sensors use, and commits once
 * per device. New rows are saved at once so the generated id can go into the link row and back
 * onto the in-memory object, which is how the next save finds them.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.ServiceAgent;

namespace Suite.Module.Instruments.Services
{
    public class InstrumentsService : IInstrumentsService
    {
        /// <summary>
        /// Writes each device and its sensors with their DAQ rows and their links to the experiment,
        /// and gives the device and sensor objects the ids of their rows. A device or sensor that is
        /// already linked to the experiment has its row updated, so saving again adds no rows.
        /// </summary>
        public void SaveDevices(long experimentId, IList<AppDaqDevice> devices)
        {
            // The context lives for the whole call and every device shares it, so the field
            // changes tracked for a device are written by that device's final SaveChanges.
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                foreach (var appDaqDevice in devices)
                {
                    IDAQDevice device = appDaqDevice.Device;
                    // Existence is judged by the experiment link row, not by the device row alone.
                    // Single throws if the link exists but no device row has that id.
                    var deviceRow = db.ExperimentDevices.Any(ed => ed.ExperimentId == experimentId && ed.DeviceId == device.Id)
                        ? db.Devices.Single(d => d.Id == device.Id)
                        : null;
                    if (deviceRow == null)
                    {
                        deviceRow = db.Devices.Add(new ServiceAgent.Device());
                        // This save gives deviceRow.Id its database-generated value before the id
                        // is used in the link row and copied back onto the device.
                        db.SaveChanges();
                        db.ExperimentDevices.Add(new ExperimentDevice { ExperimentId = experimentId, DeviceId = deviceRow.Id });
                        // The written-back id is what the sensor link rows below and any later
                        // save use to find this row.
                        device.Id = deviceRow.Id;
                    }
                    deviceRow.Name = device.Name;
                    deviceRow.Type = device.DeviceType.ToString();
                    deviceRow.SerialNumber = device.SerialNumber;

                    foreach (var sensor in appDaqDevice.Sensors)
                    {
                        // Uses the same lookup as for devices, keyed only on experiment and sensor
                        // id; the DeviceId stored in the link row is not part of the match.
                        var sensorRow = db.DeviceSensors.Any(ds => ds.ExperimentId == experimentId && ds.SensorId == sensor.Id)
                            ? db.Sensors.Single(s => s.Id == sensor.Id)
                            : null;
                        if (sensorRow == null)
                        {
                            sensorRow = db.Sensors.Add(new ServiceAgent.Sensor());
                            db.SaveChanges();
                            db.DeviceSensors.Add(new DeviceSensor { ExperimentId = experimentId, DeviceId = deviceRow.Id, SensorId = sensorRow.Id });
                            sensor.Id = sensorRow.Id;
                        }
                        // DeviceId is written on every save, so a sensor listed under another
                        // device has its row pointed at that device.
                        sensorRow.DeviceId = deviceRow.Id;
                        sensorRow.ChannelNr = sensor.ChannelNumber;
                        sensorRow.SensorNr = sensor.Number;
                        sensorRow.Name = sensor.Name;
                        sensorRow.Unit = sensor.Unit.ToString();
                        sensorRow.Type = sensor.Type.ToString();
                        sensorRow.Range = sensor.Gain.ToString();
                        sensorRow.Comment = sensor.Comment;
                        sensorRow.DaqId = sensor.DaqId;
                        sensorRow.RawUnit = sensor.RawUnit.ToString();
                        // The type id comes from the sensor's runtime class, not from its Type
                        // property.
                        sensorRow.TypeId = SensorManager.Instance.FindTypeId(sensor.GetType());
                        sensorRow.CalibrationType = CalibrationTypeConverter.Convert(sensor.CalibrationType);
                        sensorRow.SerialNumber = sensor.SerialNumber;
                    }
                    // Each DAQ id is handled once per device even when several sensors share it.
                    // Sensors with DaqId 1, 1, 2 give two checks. Any only sees saved rows, so
                    // Distinct is what keeps one pass from adding the same pair twice.
                    foreach (var daqId in appDaqDevice.Sensors.Select(s => s.DaqId).Distinct())
                    {
                        if (!db.Daqs.Any(d => d.DeviceId == deviceRow.Id && d.Id == daqId))
                            db.Daqs.Add(new Daq { DeviceId = deviceRow.Id, Id = daqId });
                    }
                    // Commits this device's field updates, new link rows and Daq rows together.
                    // Rows created by the earlier SaveChanges calls are already stored.
                    db.SaveChanges();
                }
            }
        }
    }
}
