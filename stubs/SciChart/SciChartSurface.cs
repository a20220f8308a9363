// Stand-in for SciChart's chart surface (SciChart.Charting.Visuals): a WPF control holding the
// renderable series, the two axes and the chart modifier; it draws nothing.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Visuals.Axes;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Core.Framework;

namespace SciChart.Charting.Visuals
{
    public enum RenderPriority
    {
        Normal,
        Low
    }

    public interface ISciChartSurface
    {
        ObservableCollection<IRenderableSeries> RenderableSeries { get; }
        IAxis XAxis { get; set; }
        IAxis YAxis { get; set; }
    }

    public class SciChartSurface : Control, ISciChartSurface, IHitTestable
    {
        private ChartModifierBase _chartModifier;

        /// <summary>
        /// Takes the key and does nothing with it; no key is checked or made here.
        /// </summary>
        public static void SetRuntimeLicenseKey(string key)
        {
        }

        public ObservableCollection<IRenderableSeries> RenderableSeries { get; } = new ObservableCollection<IRenderableSeries>();
        public IAxis XAxis { get; set; }
        public IAxis YAxis { get; set; }
        public RenderPriority RenderPriority { get; set; }

        public ChartModifierBase ChartModifier
        {
            get { return _chartModifier; }
            set
            {
                _chartModifier = value;
                if (value != null) value.ModifierSurface = this;
            }
        }

        public Rect GetBoundsRelativeTo(IHitTestable relativeTo)
        {
            return new Rect(TranslatePoint(new Point(), (UIElement)relativeTo), RenderSize);
        }
    }
}
