/*
 * Code-behind for a chart view. The constructor hands the chart's pan-and-zoom behavior and its
 * context menu to GraphDragger. Menu and mouse handlers toggle X and Y grid lines, reset zoom and
 * pan, and export the chart as an image. The grid toggles always set strip and major lines to the
 * same value.
 */
using Suite.Module.Common.Utils;
using Suite.Utilities;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.SlopeExperiment.Views
{
  public partial class OverviewSlopeChartView : UserControl
  {
    public OverviewSlopeChartView()
    {
      // This must run first, because the loop and GraphDragger below use the chart and contextMenu
      // elements it creates.
      InitializeComponent();

      // If the chart declares no pan-and-zoom behavior, this unattached instance is what
      // GraphDragger receives. If several are declared, the loop keeps the last one.
      ChartPanAndZoomBehavior chartPanAndZoomBehavior = new ChartPanAndZoomBehavior();
      foreach (ChartBehavior behavior in chart.Behaviors)
      {
        if (behavior is ChartPanAndZoomBehavior)
        {
          chartPanAndZoomBehavior = behavior as ChartPanAndZoomBehavior;
        }
      }

      GraphDragger dragger = new GraphDragger(chart);
      dragger.ActivateTelerikDragging(chartPanAndZoomBehavior, contextMenu);
    }

    private void miXStrip_Click(object sender, RadRoutedEventArgs e)
    {
      // Flips only the X part of the current grid state and keeps the Y part: None and X swap, as
      // do Y and XY. Any other value leaves the grid unchanged.
      switch (chartGrid.StripLinesVisibility)
      {
        case GridLineVisibility.None:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.X;
            chartGrid.MajorLinesVisibility = GridLineVisibility.X;
            break;
          }

        case GridLineVisibility.X:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.None;
            chartGrid.MajorLinesVisibility = GridLineVisibility.None;
            break;
          }

        case GridLineVisibility.Y:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.XY;
            chartGrid.MajorLinesVisibility = GridLineVisibility.XY;
            break;
          }

        case GridLineVisibility.XY:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.Y;
            chartGrid.MajorLinesVisibility = GridLineVisibility.Y;
            break;
          }
      }
    }

    /// <summary>
    /// Compare with the X toggle: from None this sets Y, and from XY it leaves X. Both
    /// handlers read StripLinesVisibility only, so major lines follow the strip state.
    /// </summary>
    private void miYStrip_Click(object sender, RadRoutedEventArgs e)
    {
      switch (chartGrid.StripLinesVisibility)
      {
        case GridLineVisibility.None:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.Y;
            chartGrid.MajorLinesVisibility = GridLineVisibility.Y;
            break;
          }

        case GridLineVisibility.X:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.XY;
            chartGrid.MajorLinesVisibility = GridLineVisibility.XY;
            break;
          }

        case GridLineVisibility.Y:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.None;
            chartGrid.MajorLinesVisibility = GridLineVisibility.None;
            break;
          }

        case GridLineVisibility.XY:
          {
            chartGrid.StripLinesVisibility = GridLineVisibility.X;
            chartGrid.MajorLinesVisibility = GridLineVisibility.X;
            break;
          }
      }
    }

    private void miZoomOut_Click(object sender, RadRoutedEventArgs e)
    {
      // A zoom of 1 by 1 with a zero pan offset returns the chart to its unzoomed view. The
      // double-click handler below does the same.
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
      // The chart element, not this whole control, is what gets handed to ImageExporter.
      var imageExporter = new ImageExporter();
      imageExporter.ExportUiElement(chart);
    }
  }
}
