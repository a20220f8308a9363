/*
 * Writes the measurements from one source as a table under a chamber heading. It declares the
 * columns, then pulls items from the source in parts until a part comes back empty, and writes one
 * record per item. Each record fills only the column pair of the sensor that produced the item and
 * leaves the other sensors' pairs null, so readings from several sensors share one table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Helpers;
using Suite.Module.Common.Converters;
using Suite.Module.Export.Models;

namespace Suite.Module.RateExperiment.Models
{
    public class DataExporter : IDeviceExporter<IExportItemSource<DataExportItem>>
    {
        public void Export(string chamber, IExportItemSource<DataExportItem> source, IExportWriter sink)
        {
            // A chamber whose source could not be built is skipped.
            if (source == null)
            {
                return;
            }

            sink.BeginSectionGroup("Data Chamber: " + chamber);

            sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("Time (ms)", ExportedFieldType.String);
            sink.DeclareField("Time since start (s)", ExportedFieldType.Decimal);
            sink.DeclareField("Measurement", ExportedFieldType.String);

            // Copies the sensors in enumeration order. The record loop walks source.Sensors again
            // and needs the same order, so that index k matches the declared column pairs.
            var sensors = new List<ISensor>(source.Sensors.Count());
            foreach (var sensor in source.Sensors)
            {
                var rawN = ConvertSuperAndSubScript.Convert("Raw, " + sensor.Name + " (" + sensor.RawUnit + ")");
                sensors.Add(sensor);
                var calibratedN = ConvertSuperAndSubScript.Convert(sensor.Name + " (" + SensorsHelper.GetSensorUnits(sensor) + ")");
                sink.DeclareField(rawN, ExportedFieldType.Decimal);
                sink.DeclareField(calibratedN, ExportedFieldType.Decimal);
            }

            sink.DeclareField("Temperature", ExportedFieldType.Decimal);

            sink.BeginSection();
            DateTime? startTime = null;
            var buffer = new List<DataExportItem>();
            // One buffer is reused: FetchPart clears and refills it, and an empty part ends the
            // loop.
            for (;;)
            {
                source.FetchPart(buffer);
                if (buffer.Count == 0) break;

                var n = buffer.Count;
                for (var i = 0; i < n; ++i)
                {
                    var item = buffer[i];
                    var time = item.Time;
                    TimeSpan timeSpan;
                    // The first item's time becomes the start, so the first record shows 0 seconds
                    // and later records show their offset from it.
                    if (startTime != null)
                        timeSpan = time.Subtract(startTime.Value);
                    else
                    {
                        timeSpan = new TimeSpan();
                        startTime = time;
                    }
                    sink.BeginRecord();
                    sink.AddField(time);
                    sink.AddField(time.Millisecond);
                    sink.AddField(timeSpan.TotalSeconds);
                    sink.AddField(buffer[i].MeasurementNr);

                    // Writes exactly two fields per sensor so each record lines up with the
                    // declared columns: with two sensors, an item from the second one gives null,
                    // null, raw, calibrated, for 4 + 2 * 2 + 1 = 9 fields.
                    var k = 0;
                    foreach (var s in source.Sensors)
                    {
                        if (item.Sensor == sensors[k])
                        {
                            sink.AddField(buffer[i].UnCalibratedValue);
                            sink.AddField(buffer[i].CalibratedValue);
                        }
                        else
                        {
                            sink.AddField(null);
                            sink.AddField(null);
                        }

                        ++k;
                    }

                    sink.AddField(buffer[i].TemperatureValue);
                    sink.EndRecord();
                }
            }
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
