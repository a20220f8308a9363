/*
 * Writes one device's logged data as a section group through an export writer. It first declares
 * the header: three time columns, a motor position column when the product is licensed, then raw,
 * calibrated and calibration ID columns for each sensor. It then fetches parts from the source
 * until one comes back empty, and writes records from each part. Each part is read sensor by
 * sensor: the item for sensor s and record r sits at index s * recordCount + r. The writer calls
 * run in a fixed order: group, field declarations, section, records, then closing the section and
 * the group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Module.Export.Models;
using Suite.ServiceAgent;
using Suite.Infrastructure.Helpers;
using Suite.Module.Common.Converters;

namespace Suite.Module.DataLogger.Models
{
    public class DataExporter : IDeviceExporter<IExportItemSource<DataExportItem>>
    {
        /// <summary>
        /// Read once per exporter, so the header declaration and every record test the same value
        /// and their column counts stay equal.
        /// </summary>
        private readonly bool _isProductLicenced = Foundation.License.IsProductLicenced;
       
        public void Export(string device, IExportItemSource<DataExportItem> source, IExportWriter sink)
        {
            sink.BeginSectionGroup(string.Format("Data ({0})", device));

            sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.String);
            sink.DeclareField("Time (ms)", ExportedFieldType.Integer);
            sink.DeclareField("Time since start (s)", ExportedFieldType.Decimal);

            if(_isProductLicenced)
            {
                // Declared only when licensed; the matching value is added per record under the
                // same condition.
                sink.DeclareField("MotorPosition (um)", ExportedFieldType.Decimal);
            }

            foreach (ISensor sensor in source.Sensors)
            {
                // A sensor named X with raw unit U gives "Raw, X (U)" before the scripts
                // conversion.
                string rawLabel = ConvertSuperAndSubScript.Convert(string.Concat("Raw, ", sensor.Name, " (", sensor.RawUnit, ")"));
                string calibratedLabel = ConvertSuperAndSubScript.Convert(string.Concat(sensor.Name, " (", SensorsHelper.GetSensorUnits(sensor), ")"));
                string calibrationIdLabel = ConvertSuperAndSubScript.Convert(string.Concat("Cal. ID, ", sensor.Name));

                sink.DeclareField(rawLabel, ExportedFieldType.Decimal);
                sink.DeclareField(calibratedLabel, ExportedFieldType.Decimal);
                sink.DeclareField(calibrationIdLabel, ExportedFieldType.Integer);
            }

            sink.BeginSection();

            // Kept across all fetched parts, so elapsed seconds count from the first record of the
            // whole export, not from each part.
            DateTime? firstTime = null;
            IList<DataExportItem> items = new List<DataExportItem>();
            while (true)
            {
                // The list is passed in for the source to fill; an empty result ends the loop.
                source.FetchPart(items);

                if (items.Count == 0)
                    break;

                int sensorCount = source.Sensors.Count();
                // Integer division: 12 items over 3 sensors give 4 records.
                int recordCount = items.Count / sensorCount;

                for (int recordIndex = 0; recordIndex < recordCount; recordIndex++)
                {
                    // The first sensor's block holds indexes 0 to recordCount - 1, so its item
                    // supplies the record's time and motor position.
                    DataExportItem firstByTime = items[recordIndex];
                    DateTime time = firstByTime.Time;

                    TimeSpan timeSinceStart;
                    if (firstTime.HasValue)
                    {
                        timeSinceStart = time - firstTime.Value;
                    }
                    else
                    {
                        // The very first record gets zero elapsed time and fixes the reference
                        // time.
                        timeSinceStart = new TimeSpan();
                        firstTime = time;
                    }

                    sink.BeginRecord();

                    sink.AddField(time);
                    sink.AddField(time.Millisecond);
                    sink.AddField(timeSinceStart.TotalSeconds);

                    if(_isProductLicenced)
                    {
                        sink.AddField(firstByTime.MotorPositionZ);
                    }

                    int sensorIndex = 0;
                    foreach (ISensor sensor in source.Sensors)
                    {
                        // With 4 records, sensor index 2 and record index 1 give item 2 * 4 + 1 =
                        // 9.
                        DataExportItem sensorItem = items[sensorIndex * recordCount + recordIndex];

                        sink.AddField(sensorItem.UnCalibratedValue);
                        sink.AddField(sensorItem.CalibratedValue);
                        sink.AddField(sensorItem.CalibrationID);

                        sensorIndex++;
                    }

                    sink.EndRecord();
                }
            }

            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
