/*
 * Plain holders for export. ExportData names a vector by id, sample rate and session. ColumnData
 * pairs a column name with the DataReader that supplies its values, plus settable LastValid and
 * ResamplingIndex values that callers update.
 */
namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  internal class ExportData
  {
    public ExportData(long vectorId, long vectorSampleRate, long sessionId)
    {
      this.VectorId = vectorId;
      this.VectorSampleRate = vectorSampleRate;
      this.SessionId = sessionId;
    }

    public long VectorId { get; private set; }
    public long VectorSampleRate { get; private set; }
    public long SessionId { get; private set; }
  }

  internal class ColumnData
  {
    public ColumnData(string name, DataReader reader)
    {
      this.Name = name;
      this.Reader = reader;
    }
    public string Name { get; private set; }
    public DataReader Reader { get; private set; }
    public float LastValid { get; set; }
    public int ResamplingIndex { get; set; }
  }
}
