/*
 * Writes one profile as a section group of the export. It declares six fixed columns and then
 * three columns per sensor, opens the section, and reads parts from the source until one comes
 * back empty. Each run of consecutive items as long as the sensor count becomes one record. The
 * sink calls keep a fixed order: BeginSectionGroup, all DeclareField calls, BeginSection, the
 * records, EndSection and EndSectionGroup.
 */
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Helpers;
using Suite.Module.Common.Converters;
using Suite.Module.Export.Models;
using Suite.ServiceAgent;
using Suite.Utilities;

namespace Suite.Module.Profiling.Models.Exporters
{
    public class DataExporter : IProfileExporter<IExportItemSource<DataExportItem>>
    {
        public void Export(ServiceAgent.ProfileExperiment profile, IExportItemSource<DataExportItem> source, IExportWriter sink)
        {
            // Without sensors nothing is written, which also keeps the later division by the
            // sensor count from being a division by zero.
            if (!source.Sensors.Any())
            {
                return;
            }

            sink.BeginSectionGroup("Data (" + profile.Name + ")");
            sink.DeclareField("Profile name", ExportedFieldType.String);
            sink.DeclareField("Depth (um)", ExportedFieldType.Decimal);
            sink.DeclareField("X (um)", ExportedFieldType.Decimal);
            sink.DeclareField("Y (um)", ExportedFieldType.Decimal);
            sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("Time (ms)", ExportedFieldType.Integer);

            // The column order follows Sensors, so within each group the items must come in the
            // same sensor order.
            foreach (ISensor sensor in source.Sensors)
            {
                string rawColumnHeader = "Raw, " + sensor.Name + @" (" + sensor.RawUnit + ")";
                string calibratedColumnHeader = sensor.Name + @" (" + SensorsHelper.GetSensorUnits(sensor) + ")";
                string stdDevHeader = "Std. dev, " + @" (" + SensorsHelper.GetSensorUnits(sensor) + ")" + sensor.Name;

                sink.DeclareField(ConvertSuperAndSubScript.Convert(rawColumnHeader), ExportedFieldType.Decimal);
                sink.DeclareField(ConvertSuperAndSubScript.Convert(calibratedColumnHeader), ExportedFieldType.Decimal);
                sink.DeclareField(ConvertSuperAndSubScript.Convert(stdDevHeader), ExportedFieldType.Decimal);
            }

            sink.BeginSection();

            IList<DataExportItem> partBuffer = new List<DataExportItem>();

            for(;;)
            {
                source.FetchPart(partBuffer);

                if (partBuffer.Count == 0)
                {
                    break;
                }

                int bufferedSensorCount = source.Sensors.Count();
                // Integer division drops any incomplete group: with 3 sensors and 10 items, cycles
                // is 3 and item 9 is not written.
                int cycles = partBuffer.Count / bufferedSensorCount;

                for (int i = 0; i < cycles; ++i)
                {
                    // The first item of a group supplies the profile name, positions and time
                    // shared by the whole record.
                    DataExportItem firstMeasure = partBuffer[i * bufferedSensorCount];

                    sink.BeginRecord();
                    sink.AddField(firstMeasure.ProfileName);
                    // Depth
                    sink.AddField(firstMeasure.MotorDepth);
                    // XMotor
                    sink.AddField(firstMeasure.MotorXPosition);
                    // Ymotor
                    sink.AddField(firstMeasure.MotorYPosition);
                    // Time
                    if (firstMeasure.Time.HasValue)
                    {
                        sink.AddField(firstMeasure.Time);
                        // Only the millisecond part of the time, 0 to 999, goes into this column.
                        sink.AddField(firstMeasure.Time.Value.Millisecond);
                    }
                    else
                    {
                        // Two empty fields keep the following sensor columns aligned with their
                        // headers.
                        sink.AddField(null);
                        sink.AddField(null);
                    }

                    for (int j = 0; j < bufferedSensorCount; ++j)
                    {
                        // For record i = 1 with 3 sensors, j reads items 3, 4 and 5.
                        DataExportItem sensorMeasure = partBuffer[i * bufferedSensorCount + j];

                        sink.AddField(sensorMeasure.XUnCalibrated);
                        sink.AddField(sensorMeasure.XCalibrated);
                        sink.AddField(sensorMeasure.StandardDeviation);
                    }
                    
                    sink.EndRecord();
                }
            }
            
            sink.EndSection();
            sink.EndSectionGroup();
        }
    }
}
