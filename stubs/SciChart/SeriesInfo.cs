// Stand-in for SciChart's hit-test result of one series point (SciChart.Charting.Model.ChartData).
using System;

namespace SciChart.Charting.Model.ChartData
{
    public class SeriesInfo
    {
        public IComparable XValue { get; set; }
        public IComparable YValue { get; set; }
    }
}
