/*
 * Writes one slope calculation as a single-record export: a section group declares fourteen
 * columns, then one section holds one record whose values are added in the same order as the
 * declarations. Values are tied to columns only by their order, so the AddField calls must stay in
 * step with the DeclareField calls, and the Begin and End calls must nest as shown.
 */
using Suite.Module.Export.Models;
using Suite.ServiceAgent;
using Suite.Foundation.Converters;

namespace Suite.Module.SlopeExperiment.Models
{
    internal class CalculationExporter : IExporter<SlopeCalculationHelper>
    {
        public void Export(SlopeCalculationHelper _source, IExportWriter sink)
        {
            // The helper wraps the stored calculation row; the depth column is read from the
            // helper itself rather than from this row.
            SlopeCalculation source = _source.CalculationHelper;
            sink.BeginSectionGroup("Slope calculation");

            // The declarations must come before BeginSection, and each later AddField fills the
            // next declared column in turn.
            sink.DeclareField("TimeCreated(YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
            sink.DeclareField("Depth (µm)", ExportedFieldType.Decimal);
            sink.DeclareField("Slope Intercept", ExportedFieldType.Decimal);
            sink.DeclareField("Slope RSquare", ExportedFieldType.Decimal);
            sink.DeclareField("Slope(cal./ms)", ExportedFieldType.Decimal);
            sink.DeclareField("Slope Start", ExportedFieldType.Decimal);
            sink.DeclareField("Slope End", ExportedFieldType.Decimal);
            sink.DeclareField("Slope Std. Dev", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState(cal./ms)", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState Start", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState End", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState RSquare", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState Slope", ExportedFieldType.Decimal);
            sink.DeclareField("SteadyState Std. Dev", ExportedFieldType.Decimal);

            sink.BeginSection();
            sink.BeginRecord();
            // When TimeCreated is null, as for a calculation not saved yet, a null value (an empty
            // cell) is added so each later value stays in its declared column.
            if (source.TimeCreated != null)
                sink.AddField(UnixTimeConverter.FromDBTime((long) source.TimeCreated));
            else
                sink.AddField(null);
            // The depth column takes the helper's MotorZDepth, not a field of the calculation row.
            sink.AddField(_source.MotorZDepth);
            sink.AddField(source.Intercept);
            sink.AddField(source.RSquare);
            sink.AddField(source.Slope);
            sink.AddField(source.Start);
            sink.AddField(source.End);
            sink.AddField(source.StDev);
            sink.AddField(source.SteadyState);
            sink.AddField(source.SteadyStateStart);
            sink.AddField(source.SteadyStateEnd);
            sink.AddField(source.SteadyStateRSquare);
            sink.AddField(source.SteadyStateSlope);
            sink.AddField(source.SteadyStateStDev);
            sink.EndRecord();
            sink.EndSection();
            // The closing calls run in reverse order of the opening ones: record, section, then
            // section group.
            sink.EndSectionGroup();
        }
    }
}
