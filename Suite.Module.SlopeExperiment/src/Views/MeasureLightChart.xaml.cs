/*
 * Code-behind for a chart view. At construction it attaches drag and pan-zoom handling to the
 * chart, and it handles the chart's context menu: toggling X and Y grid lines, resetting zoom and
 * pan, and exporting the chart as an image. Both grid toggles read and write the same chartGrid
 * visibility state. The zoom reset can be reached from the menu or by double-clicking the chart.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Suite.Utilities;
using Suite.Module.Common.Utils;

namespace Suite.Module.SlopeExperiment.Views
{
    /// <summary>
    /// Interaction logic for MeasureLightChart.xaml
    /// </summary>
    public partial class MeasureLightChart : UserControl
    {
        public MeasureLightChart()
        {
			this.InitializeComponent();

			// This new instance is used only when the XAML declares no pan-and-zoom behavior; if
			// several are declared, the last one found is used.
			ChartPanAndZoomBehavior panZoomBehavior = new ChartPanAndZoomBehavior();
			foreach (ChartBehavior behavior in chart.Behaviors)
			{
				if (behavior is ChartPanAndZoomBehavior)
					panZoomBehavior = behavior as ChartPanAndZoomBehavior;
			}

			// This must run after InitializeComponent, because chart and contextMenu are created
			// from the XAML.
			GraphDragger draggingGesture = new GraphDragger(chart);
			draggingGesture.ActivateTelerikDragging(panZoomBehavior, contextMenu);
		}

		private void miXStrip_Click(object sender, RadRoutedEventArgs e)
		{
			// The switch flips only the X part and keeps Y, so Y becomes XY and XY becomes Y. It
			// reads only the strip lines, and major lines are then set to match them.
			switch (chartGrid.StripLinesVisibility)
			{
				case GridLineVisibility.None:
					chartGrid.StripLinesVisibility = GridLineVisibility.X;
					chartGrid.MajorLinesVisibility = GridLineVisibility.X;
					break;
				case GridLineVisibility.X:
					chartGrid.StripLinesVisibility = GridLineVisibility.None;
					chartGrid.MajorLinesVisibility = GridLineVisibility.None;
					break;
				case GridLineVisibility.Y:
					chartGrid.StripLinesVisibility = GridLineVisibility.XY;
					chartGrid.MajorLinesVisibility = GridLineVisibility.XY;
					break;
				case GridLineVisibility.XY:
					chartGrid.StripLinesVisibility = GridLineVisibility.Y;
					chartGrid.MajorLinesVisibility = GridLineVisibility.Y;
					break;
			}
		}

		private void miYStrip_Click(object sender, RadRoutedEventArgs e)
		{
			// This mirrors the X toggle for the Y part: None becomes Y, and X becomes XY.
			switch (chartGrid.StripLinesVisibility)
			{
				case GridLineVisibility.None:
					chartGrid.StripLinesVisibility = GridLineVisibility.Y;
					chartGrid.MajorLinesVisibility = GridLineVisibility.Y;
					break;
				case GridLineVisibility.X:
					chartGrid.StripLinesVisibility = GridLineVisibility.XY;
					chartGrid.MajorLinesVisibility = GridLineVisibility.XY;
					break;
				case GridLineVisibility.Y:
					chartGrid.StripLinesVisibility = GridLineVisibility.None;
					chartGrid.MajorLinesVisibility = GridLineVisibility.None;
					break;
				case GridLineVisibility.XY:
					chartGrid.StripLinesVisibility = GridLineVisibility.X;
					chartGrid.MajorLinesVisibility = GridLineVisibility.X;
					break;
			}
		}

		private void miZoomOut_Click(object sender, RadRoutedEventArgs e)
		{
			// A zoom of 1 by 1 with a zero pan offset returns the chart to its unzoomed, unpanned
			// view.
			chart.Zoom = new Size(1, 1);
			chart.PanOffset = new Point(0, 0);
		}

		private void chart_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			chart.Zoom = new Size(1, 1);
			chart.PanOffset = new Point(0, 0);
		}

		private void ExportAsImageClick(object sender, RoutedEventArgs e)
		{
			var exporter = new ImageExporter();
			exporter.ExportUiElement(chart);
		}
	}
}
