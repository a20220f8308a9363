/*
 * Writes within-interval measurements to an export sink as a "Rates within" section group. It
 * declares eight fields, opens a section, then pulls measurements from the source in batches and
 * writes one record per measurement. The loop stops when a fetch leaves the list empty, after
 * which the section and group are closed in reverse order of opening.
 */
using Suite.Module.Export.Models;
using System.Collections.Generic;

namespace Suite.Module.RateExperiment.Models
{
    class RatesWithinDataExporter : IExporter<IExportItemSource<MeasurementData>>
    {
        public void Export(IExportItemSource<MeasurementData> source, IExportWriter sink)
        {
            sink.BeginSectionGroup("Rates within");
            // Fields are declared in the same order as the AddField calls in each record below;
            // changing one list without the other misaligns the columns.
            sink.DeclareField("Chamber", ExportedFieldType.String);
            sink.DeclareField("Interval", ExportedFieldType.String);
            sink.DeclareField("Rate (nmol/h)", ExportedFieldType.Decimal); 
            sink.DeclareField("Slope (uM/s)", ExportedFieldType.Decimal);
            sink.DeclareField("95% C.L (nmol/h)", ExportedFieldType.Decimal); 
            sink.DeclareField("Start (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("End (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime); 
            sink.DeclareField("Avg.Conc (nmol/L)", ExportedFieldType.Decimal);
            sink.BeginSection();  

            // The same list is handed to every fetch, and only an empty list after FetchPart ends
            // the loop, so the source must signal its end that way.
            IList<MeasurementData> measurements = new List<MeasurementData>();
            while(true)
            {
                source.FetchPart(measurements);
                if (measurements.Count == 0)
                    break;

                foreach (var measurement in measurements)
                {
                    sink.BeginRecord();
                    sink.AddField(measurement.Chamber.Number);
                    // Interval label is "M " plus the measurement number, so measurement 3 gives
                    // "M 3".
                    sink.AddField("M " + measurement.MeasurementNumber); // interval
                    sink.AddField(measurement.RateWithin);
                    sink.AddField(measurement.Slope);
                    sink.AddField(measurement.Confidence);
                    sink.AddField(measurement.Start);
                    sink.AddField(measurement.End);
                    sink.AddField(measurement.AverageConc);
                    sink.EndRecord();
                }
            }
                
            sink.EndSection();
            sink.EndSectionGroup(); 
        }
    }
}
