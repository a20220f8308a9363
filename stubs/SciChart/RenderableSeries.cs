// Stand-in for SciChart's renderable series (SciChart.Charting.Visuals.RenderableSeries): the
// look of a series and the data series it shows; they draw nothing.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Numerics;

namespace SciChart.Charting.Visuals.RenderableSeries
{
    public interface IRenderableSeries
    {
        IDataSeries DataSeries { get; set; }
        bool IsVisible { get; set; }
    }

    public class BaseRenderableSeries : FrameworkElement, IRenderableSeries
    {
        public IDataSeries DataSeries { get; set; }
        public new bool IsVisible { get; set; } = true;
        public Color Stroke { get; set; }
        /// <summary>
        /// 0 by default here; SciChart's default is 1.
        /// </summary>
        public int StrokeThickness { get; set; }
        public string YAxisId { get; set; }
        /// <summary>
        /// None by default; SciChart defaults to Auto.
        /// </summary>
        public ResamplingMode ResamplingMode { get; set; }
        public bool AntiAliasing { get; set; }
    }

    public class FastLineRenderableSeries : BaseRenderableSeries
    {
    }

    public class XyScatterRenderableSeries : BaseRenderableSeries
    {
        public ControlTemplate PointMarkerTemplate { get; set; }
    }
}
