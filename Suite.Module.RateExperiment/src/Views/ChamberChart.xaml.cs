/*
 * Connects a SciChart surface to whichever ChartViewModel becomes its DataContext. It hands the
 * surface to the view model and, each time the view model raises CreateSeriesChanged or
 * ClearDataChanged, builds a scatter series for the measured data and a line series for the slope
 * on that same surface. Zoom requests from the drag helper, the zoom modifiers and the menu are
 * passed to the view model's ZoomIn and ZoomOut. While the right mouse button is held, the view
 * model ignores Y scrolling, and a slide position change makes the parent's ChamberViewModel
 * recalculate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Suite.Module.Common.Views;
using Suite.Utilities;
using SciChart.Charting.Visuals.RenderableSeries;
using SciChart.Charting.Visuals.Axes;
using GalaSoft.MvvmLight.Ioc;
using System.Diagnostics;
using SciChart.Data.Model;
using Suite.Module.Common.Utils;
using Suite.Module.Common.ViewModels;
using Suite.Module.RateExperiment.ViewModels;

namespace Suite.Module.RateExperiment.Views
{
    /// <summary>
    /// Interaction logic for ChamberChart.xaml
    /// </summary>
    public partial class ChamberChart
    {
        public ChamberChart()
        {
            InitializeComponent();
            MainChartSurface.RenderPriority = SciChart.Charting.Visuals.RenderPriority.Low;
            DataContextChanged += OnDataContextChanged;
            // The dragger hooks into the surface's custom modifier group and context menu, and its
            // ZoomInGraph event goes through the same ZoomIn path as the zoom modifier.
            var graphDragger = new GraphDragger(MainChartSurface);
            graphDragger.ActivateSciChartDragging(customModifierGroup, contextMenu);
            graphDragger.ZoomInGraph += ZoomInGraph;
            // Button down sets IgnoreYScroll and button up clears it, so the flag is true only
            // while the right button is held; without a ChartViewModel both handlers do nothing.
            MainChartSurface.PreviewMouseRightButtonDown += MainChartSurfacePreviewMouseRightButtonDown;
            MainChartSurface.PreviewMouseRightButtonUp += MainChartSurfacePreviewMouseRightButtonUp;
        }

        private void MainChartSurfacePreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null)
                viewModel.IgnoreYScroll = true;
        }

        private void MainChartSurfacePreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null)
                viewModel.IgnoreYScroll = false;
        }

        private void ZoomInGraph(object sender, EventArgs e)
        {
            ZoomIn();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null)
            {
                viewModel.Chart = MainChartSurface;
                // Both events rebuild from the view model's current Data and SlopeLine in that
                // order, because CreateSeries treats index 0 as samples and index 1 as the slope.
                viewModel.CreateSeriesChanged += (e, l) =>
                {
                    var dataList = new List<SensorChartSeriesModel>()
                    {
                        viewModel.Data,
                        viewModel.SlopeLine
                    };
                    CreateSeries(dataList);
                };
                viewModel.ClearDataChanged += (e, l) =>
                {
                    var dataList = new List<SensorChartSeriesModel>()
                    {
                        viewModel.Data,
                        viewModel.SlopeLine
                    };
                    CreateSeries(dataList);
                };
            }
        }

        /// <summary>
        /// A null list or one with a count other than two draws nothing. Series are added rather
        /// than replaced, so each call appends two more renderable series to the surface. Index 0
        /// is plotted as points from its calibrated data and its unit titles the Y axis; index 1 is
        /// a thin red line from its raw ChartData.
        /// </summary>
        private void CreateSeries(IList<SensorChartSeriesModel> data)
        {
            if (data != null && data.Count == 2)
            {
                var sampleValues = new XyScatterRenderableSeries
                {
                    PointMarkerTemplate = (ControlTemplate)TryFindResource("PointMarkerTemplate"),
                    StrokeThickness = 2,
                    ResamplingMode = SciChart.Data.Numerics.ResamplingMode.Max,
                    DataSeries = data[0].ChartDataCalibrated,
                    IsVisible = data[0].Visibility == Visibility.Visible
                };
                // The model's colour is used only when one is set, and the cast requires it to be
                // a SolidColorBrush.
                if (data[0].Color != null)
                    sampleValues.Stroke = ((SolidColorBrush)data[0].Color).Color;
                MainChartSurface.RenderableSeries.Add(sampleValues);

                MainChartSurface.YAxis.AxisTitle = data[0].SensorUnit;
                // Each model receives the surface it is drawn on.
                data[0].Chart = MainChartSurface;

                var lineSeries = new FastLineRenderableSeries
                {
                    Stroke = System.Windows.Media.Color.FromRgb(255, 0, 0),
                    StrokeThickness = 1,
                    ResamplingMode = SciChart.Data.Numerics.ResamplingMode.Max,
                    DataSeries = data[1].ChartData,
                    IsVisible = data[1].Visibility == Visibility.Visible
                };
                MainChartSurface.RenderableSeries.Add(lineSeries);

                data[1].Chart = MainChartSurface;
            }
        }

        private void ZoomIn()
        {
            (DataContext as ChartViewModel)?.ZoomIn();
        }

        private void ZoomOut()
        {
            (DataContext as ChartViewModel)?.ZoomOut();
        }

        private void ModifierOnZoomChanged(object sender, EventArgs eventArgs)
        {
            ZoomIn();
        }

        private void ZoomExtentsModifier_ZoomOutChanged(object sender, EventArgs e)
        {
            ZoomOut();
        }

        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            var ie = new ImageExporter();
            ie.ExportUiElement(ChamberGraphGrid);
        }

        private void ZoomOutClick(object sender, RoutedEventArgs e)
        {
            ZoomOut();
        }

        private void OnSlidePositionChanged(object sender, EventArgs e)
        {
            // The recalculation belongs to the parent element's ChamberViewModel, not to this
            // chart's own DataContext; Trace.Assert reports a missing parent or a parent
            // DataContext of another type.
            var parent = VisualTreeHelper.GetParent(this) as FrameworkElement;
            Trace.Assert(parent != null);
            var chamberView =
                parent.DataContext as ChamberViewModel;
            Trace.Assert(chamberView != null);
            chamberView.CalculateCommand.Execute(null);
        }
    }
}
