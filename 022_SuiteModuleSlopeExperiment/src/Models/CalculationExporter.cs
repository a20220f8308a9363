using Suite.Module.Export.Models;
using Suite.ServiceAgent;
using Suite.Foundation.Converters;

namespace Suite.Module.SlopeExperiment.Models
{
    /// <summary>
    /// Writes one calculation as a single record. The field values are added in the same order as
    /// the field declarations.
    /// </summary>
    internal class CalculationExporter : IExporter<SlopeCalculationHelper>
    {
        public void Export(SlopeCalculationHelper _source, IExportWriter sink)
        {
            SlopeCalculation source = _source.CalculationHelper;
            sink.BeginSectionGroup("Slope calculation");

            sink.DeclareField("TimeCreated(YYYY-MM-DD hh:mm:ss)", ExportedFieldType.Timestamp);
            sink.DeclareField("Depth (µm)", ExportedFieldType.Numeric);
            sink.DeclareField("Slope Intercept", ExportedFieldType.Numeric);
            sink.DeclareField("Slope RSquare", ExportedFieldType.Numeric);
            sink.DeclareField("Slope(cal./ms)", ExportedFieldType.Numeric);
            sink.DeclareField("Slope Start", ExportedFieldType.Numeric);
            sink.DeclareField("Slope End", ExportedFieldType.Numeric);
            sink.DeclareField("Slope Std. Dev", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState(cal./ms)", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState Start", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState End", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState RSquare", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState Slope", ExportedFieldType.Numeric);
            sink.DeclareField("SteadyState Std. Dev", ExportedFieldType.Numeric);

            sink.BeginSection();
            sink.BeginRecord();
            // When TimeCreated is null, no timestamp is added, so each later value lands one
            // declared column earlier.
            if (source.TimeCreated != null)
                sink.AddField(UnixTimeConverter.FromDBTime((long) source.TimeCreated));
            // The depth comes from the helper rather than the calculation entity.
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
            sink.EndSectionGroup();
        }
    }
}
