/*
 * Exports rates-between results as one section group: it declares eight columns, then drains the
 * source part by part, writing one record per measurement with values in column order, and finally
 * closes the section and the group in reverse order of opening.
 */
using System.Collections.Generic;
using Suite.Module.Export.Models;

namespace Suite.Module.RateExperiment.Models
{
    /// <summary>
    /// Writes one "Rates between" section: fields are declared first, then records in the same
    /// order.
    /// </summary>
    class RatesBetweenDataExporter : IExporter<IExportItemSource<MeasurementBetweenData>>
    {
        public void Export(IExportItemSource<MeasurementBetweenData> source, IExportWriter sink)
        {
            // Group and section calls nest, with the group wrapping the section, so their End
            // calls come at the end in reverse order.
            sink.BeginSectionGroup("Rates between");
            sink.DeclareField("Chamber", ExportedFieldType.String);
            sink.DeclareField("Interval", ExportedFieldType.String);
            sink.DeclareField("Rate (nmol/h)", ExportedFieldType.Decimal);
            sink.DeclareField("Slope (uM/s)", ExportedFieldType.Decimal);
            sink.DeclareField("95% C.L (nmol/h)", ExportedFieldType.Decimal);
            sink.DeclareField("Start (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("End (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("Mid-Time Conc. (nmol/L)", ExportedFieldType.Decimal);

            sink.BeginSection();

            IList<MeasurementBetweenData> measurements = new List<MeasurementBetweenData>();

            // Pulls parts until FetchPart yields an empty list; the same list is reused each time,
            // so the source is expected to replace its contents.
            while (true)
            {
                source.FetchPart(measurements);

                // This is the only exit from the loop: the source signals that it has no more data
                // by leaving the list empty.
                if (measurements.Count == 0)
                    break;

                foreach (MeasurementBetweenData measurement in measurements)
                {
                    sink.BeginRecord();
                    // Each AddField fills the column declared at the same position, so adding or
                    // reordering a field here needs the same change to the DeclareField list, or
                    // values shift into the wrong columns.
                    sink.AddField(measurement.Chamber.Number);
                    sink.AddField(measurement.Label);
                    sink.AddField(measurement.Rate);
                    sink.AddField(measurement.Slope);
                    sink.AddField(measurement.Confidence);
                    sink.AddField(measurement.Start);
                    sink.AddField(measurement.End);
                    sink.AddField(measurement.MidtimeConc);
                    sink.EndRecord();
                }
            }

            sink.EndSection();

            sink.EndSectionGroup();
        }
    }
}
