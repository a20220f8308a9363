// Stand-in for SciChart's axes (SciChart.Charting.Visuals.Axes): the visible range and title the
// code sets; they draw nothing.
using System.Windows;
using SciChart.Data.Model;

namespace SciChart.Charting.Visuals.Axes
{
    public interface IAxis
    {
        IRange VisibleRange { get; set; }
        string AxisTitle { get; set; }
    }

    public class AxisBase : FrameworkElement, IAxis
    {
        public IRange VisibleRange { get; set; }
        public string AxisTitle { get; set; }
    }

    public class DateTimeAxis : AxisBase
    {
    }

    public class NumericAxis : AxisBase
    {
    }
}
