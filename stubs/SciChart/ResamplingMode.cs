// Stand-in for SciChart's resampling choice of a renderable series (SciChart.Data.Numerics).
namespace SciChart.Data.Numerics
{
    public enum ResamplingMode
    {
        None,
        Max
    }
}
