/*
 * Writes one device's slope data as a section group: a time column, then a raw and a calibrated
 * column per sensor, then one record per time point. It pulls parts from the item source until an
 * empty part comes back. Each part is read as one block per sensor, in the order of
 * source.Sensors, with every block of equal length.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Infrastructure.Helpers;
using Suite.Module.Common.Converters;
using Suite.Module.Export.Models;

namespace Suite.Module.SlopeExperiment.Models
{
    public class DataExporter : IDeviceExporter<IExportItemSource<DataExportItem>>
    {
        public void Export(string device, IExportItemSource<DataExportItem> source, IExportWriter sink)
        {
           
            sink.BeginSectionGroup($"Data ({device})");
            sink.DeclareField("Time (ms)", ExportedFieldType.Decimal);
            foreach (var sensor in source.Sensors)
            {
                // The raw column uses the sensor's raw unit and the calibrated column the unit
                // from SensorsHelper, both passed through the super- and subscript converter.
                var rawSensor = ConvertSuperAndSubScript.Convert("Raw, " + sensor.Name + " (" + sensor.RawUnit + ")");
                var calSensor = ConvertSuperAndSubScript.Convert(sensor.Name + " (" + SensorsHelper.GetSensorUnits(sensor) + ")");
                sink.DeclareField(rawSensor, ExportedFieldType.Decimal);
                sink.DeclareField(calSensor, ExportedFieldType.Decimal);
            }
            sink.BeginSection();
            var recordCount = 0;

            var buffer = new List<DataExportItem>();
            while (true)
            {
                source.FetchPart(buffer);
                // An empty part ends the export, since the source clears the buffer before each
                // fetch.
                if (buffer.Count == 0) { break; }

                var numberSensors = source.Sensors.Count();
                // With 2 sensors and 6 items, numberRecords is 3, so record 1 reads buffer[1] and
                // buffer[4].
                var numberRecords = buffer.Count / numberSensors;

                for (var i = 0; i < numberRecords; ++i)
                {
                    // The time comes from the first sensor's block, because every block holds the
                    // same rows.
                    var firstSensor = buffer[i];
                    var time = firstSensor.Time;

                    sink.BeginRecord();
                    sink.AddField(time);
                   
                    var sensorRow = 0;
                    foreach (var sensor in source.Sensors)
                    {
                        // The sensor's position in source.Sensors picks its block, and i picks the
                        // row within that block.
                        var exportItem = buffer[sensorRow * numberRecords + i];
                        sink.AddField(exportItem.UnCalibratedSensorSignal);
                        sink.AddField(exportItem.CalibratedSensorSignal);

                        sensorRow++;
                    }
                    sink.EndRecord();

                    ++recordCount;
                }
            }
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
