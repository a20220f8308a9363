/*
 * Exports a logger's data by walking each of its devices and each device's DAQs as reported by the
 * data logger service. Every DAQ is written by a new DataExporter into the same writer. Firesting
 * devices whose name contains "opto-f" get a section name built from the live device's channel
 * number and serial. Other devices get a running number plus the device name. A failure for one
 * DAQ is logged, and the loop moves on to the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Module.DataLogger.Services;
using Suite.Module.Export.Models;
using Suite.ServiceAgent;
using Suite.Infrastructure.Helpers;
using Suite.Module.Common.Converters;
using Suite.Foundation;

namespace Suite.Module.DataLogger.Models
{
    public class ExportModel : AExportModel
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly long _loggerId;
        private readonly IDataLoggerService _service;

        public ExportModel(long loggerId, IDataLoggerService service, IAppInfrastructure appInfrastructure)
            : base(appInfrastructure)
        {
            _loggerId = loggerId;
            _service = service;
        }

        protected override void ExportData(IExportWriter sink)
        {
            // Get list of devices to iterate through
            IList<ServiceAgent.Device> devices = _service.GetLoggerDevices(_loggerId);

            // Shared across all devices and raised only for names that are not Firesting, so
            // numbering runs on: two DAQs on device A and one on B give "1 A", "2 A", "3 B".
            int experimentDevicesIndex = 0;

            foreach (ServiceAgent.Device device in devices)
            {
                IList<Daq> daqs = _service.GetLoggerDaqs(_loggerId, device.Id);
                int daqIndex = 0;
                foreach (Daq daq in daqs)
                {
                    daqIndex++;
                    var exportName = "";
                    // Both sides are lowered, so the type and name checks ignore case.
                    if (device.Type.ToLower().ToString() == "firesting" && device.Name.ToLower().Contains("opto-f"))
                    {
                        exportName = getDeviceNameFromId(device.Id);
                    }
                    else
                    {
                        exportName = string.Format("{0} {1}", ++experimentDevicesIndex, device.Name);
                    }

                    DataExporter dataExporter = new DataExporter();
                    try
                    {
                        // Any exception from building the source or exporting, including one from
                        // a null source, is logged by its message only.
                        dataExporter.Export(exportName, CreateSource(daq.Id, device.Id, _loggerId), sink);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Scans the live DAQ devices for one with this id whose exact type is FirestingDeviceV2; a
        /// later match overwrites an earlier one. With no match it uses "-1" and an empty serial.
        /// The channel fills both {0} slots: channel "2" and serial "S1" give "Op 2-T2-S1".
        /// </summary>
        private string getDeviceNameFromId(long deviceId)
        {
            var opticalFrameNumber = "-1";
            var serialNumber = "";
            foreach (var device in AppInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (device.Device.Id == deviceId && device.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    opticalFrameNumber = (device.Device as FirestingDeviceV2).DisplayChannelNumber;
                    serialNumber = (device.Device as FirestingDeviceV2).SerialNumber;
                }
            }
            return string.Format("Op {0}-T{0}-{1}", opticalFrameNumber, serialNumber);
        }

        /// <summary>
        /// The fetched sensor list only gates creation: null sensors, or a constructor that throws,
        /// make this return null.
        /// </summary>
        private IExportItemSource<DataExportItem> CreateSource(long daqId, long deviceId, long loggerId)
        {
            IExportItemSource<DataExportItem> source = null;

            IList<Sensor> sensors = _service.GetLoggerExportSensors(loggerId, daqId);

            if (sensors != null)
            {
                try
                {
                    source = new ExportItemSource(_service, daqId, deviceId, loggerId, AppInfrastructure);
                }
                catch (Exception ex)
                {
                    Log.Error("Unable to export data: ", ex);
                }
            }

            return source;
        }

    }

}
