/*
 * Code-behind for two rate-versus-average-concentration charts, one for rates within and one for
 * rates between. The constructor attaches dragging with the pan-and-zoom behavior and context menu
 * of each chart. Once initialized, the view listens to the view model's UpdateChartChanged event.
 * On each event, both charts are rebuilt from the view model's two collections, each as a fresh
 * list of rounded DataPoint records. Double-clicking a chart resets its zoom, and the export menu
 * items save the grid holding the charts as an image.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Suite.Module.Common.Utils;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Utilities;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.RateExperiment.Views
{
    /// <summary>
    /// Interaction logic for RateVSConcentration.xaml
    /// </summary>
    public partial class RateVSConcentration
    {
        #region Constructor
        public RateVSConcentration()
        {
            InitializeComponent();
            ChartPanAndZoomBehavior panAndZoomBehavior = new ChartPanAndZoomBehavior();

            // Picks the pan-and-zoom behavior declared on the chart, with the last match winning;
            // if none is declared, the new, unattached instance created above is passed on
            // instead.
            foreach (ChartBehavior behavior in lineSeriesWithin.Behaviors)
            {
                if (behavior is ChartPanAndZoomBehavior)
                {
                    panAndZoomBehavior = behavior as ChartPanAndZoomBehavior;
                }
            }
            GraphDragger graphDragger = new GraphDragger(lineSeriesWithin);
            graphDragger.ActivateTelerikDragging(panAndZoomBehavior, ContextMenuWithin);

            ChartPanAndZoomBehavior panAndZoomBehavior2 = new ChartPanAndZoomBehavior();

            foreach (ChartBehavior behavior in lineSeriesBetween.Behaviors)
            {
                if (behavior is ChartPanAndZoomBehavior)
                {
                    panAndZoomBehavior2 = behavior as ChartPanAndZoomBehavior;
                }
            }
            GraphDragger graphDragger2 = new GraphDragger(lineSeriesBetween);
            graphDragger2.ActivateTelerikDragging(panAndZoomBehavior2, ContextMenuBetween);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Subscribes only if DataContext is already set when Initialized fires; if it is null, the
        /// charts are never refreshed by the view model. Any other DataContext type makes the cast
        /// throw.
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            var viewModel = (RateVSConcentrationViewModel)DataContext;
            if (viewModel != null)
            {
                viewModel.UpdateChartChanged += ViewModelOnUpdateChartChanged;
            }
        }

        /// <summary>
        /// Both charts are rebuilt together on every notification, even if only one collection
        /// changed.
        /// </summary>
        private void ViewModelOnUpdateChartChanged(object sender, EventArgs eventArgs)
        {
            var viewModel = (RateVSConcentrationViewModel)DataContext;
            UpdateRatesWithinChart(viewModel);
            UpdateRatesBetweenChart(viewModel);
            
        }

        private void UpdateRatesWithinChart(RateVSConcentrationViewModel viewModel)
        {
            IList<DataPoint> lineSeriesPoints = new List<DataPoint>();
            foreach (var line in viewModel.RateWithinVSConcentrationCollection)
            {
                DataPoint point = new DataPoint();
                // Values are rounded to three decimals before display, e.g. 1.23456 becomes 1.235;
                // the view model's own values are left unrounded.
                point.AverageConcentration = Math.Round(line.AverageConcentration, 3);
                point.Rate = Math.Round(line.Rate, 3);
                point.Color = line.Color;
                lineSeriesPoints.Add(point);
            }

            // A new list is assigned each time rather than the old one being edited, so the chart
            // receives a fresh DataContext on every update.
            lineSeriesWithin.DataContext = lineSeriesPoints;
        }

        private void UpdateRatesBetweenChart(RateVSConcentrationViewModel viewModel)
        {
            IList<DataPoint> lineSeriesPoints = new List<DataPoint>();
            foreach (var line in viewModel.RateBetweenVSConcentrationCollection)
            {
                DataPoint point = new DataPoint();
                point.AverageConcentration = Math.Round(line.AverageConcentration, 3);
                point.Rate = Math.Round(line.Rate, 3);
                point.Color = line.Color;
                lineSeriesPoints.Add(point);
            }

            lineSeriesBetween.DataContext = lineSeriesPoints;
        }

        private void Chart_OnMouseDoubleClickBetween(object sender, MouseButtonEventArgs e)
        {
            // A zoom of (1, 1) returns the chart to its unzoomed extent; the pan offset is not
            // touched here.
            lineSeriesBetween.Zoom = new Size(1, 1);
        }

        private void Chart_OnMouseDoubleClickWithin(object sender, MouseButtonEventArgs e)
        {
            lineSeriesWithin.Zoom = new Size(1, 1);
        }

        private void ExportWithinAsImageClick(object sender, RoutedEventArgs e)
        {
            ImageExporter exporter = new ImageExporter();
            // Exports the whole grid that contains the charts, not just the within chart.
            exporter.ExportUiElement(RateVsConcentrationGrid);
        }

        private void ExportBetweenAsImageClick(object sender, RoutedEventArgs e)
        {
            ImageExporter exporter = new ImageExporter();
            exporter.ExportUiElement(RateVsConcentrationGrid);
        }

        #endregion
        
        /// <summary>
        /// Flat record built for each chart point by the update methods, carrying the rounded
        /// concentration, the rounded rate and the brush taken from the source item.
        /// </summary>
        public class DataPoint
        {
            public double AverageConcentration { get; set; }

            public double Rate { get; set; }

            public Brush Color { get; set; }
        }
    }

    
}
