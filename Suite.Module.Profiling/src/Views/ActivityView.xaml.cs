/*
 * Code-behind for the activity chart. When the control initializes it takes its view model from
 * DataContext and subscribes to four view-model events, and each handler clears the chart and
 * rebuilds it from view-model data. Observed points are drawn as scatter points, the simulated
 * profile as a line, and positive and negative rate areas as shaded zone annotations on an
 * inverted top axis. The zone list and top axis built in AddAreas are kept in fields, so mouse
 * moves can open the tooltip of the zone under the cursor and leaving the chart closes them. New
 * series copy their axes and bindings from the template series curveSeries and pointSeries.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Suite.Module.Common.Utils;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.ViewModels;
using Suite.ProfileAnalysis;
using Suite.Utilities;
using Telerik.Charting;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.Profiling.Views
{
    public partial class ActivityView
    {
        /// <summary>
        /// Set in UserControlInitialized. Every event handler reads it, so they can only run once
        /// it is non-null.
        /// </summary>
        private ActivityViewModel _viewModel;
        /// <summary>
        /// Holds the zones from the latest AddAreas call. It stays null until then, so the mouse
        /// handlers return early.
        /// </summary>
        private List<CartesianMarkedZoneAnnotation> _annotations;
        /// <summary>
        /// The top rate axis made by AddAreas. The tooltip hit test needs it to turn mouse
        /// positions into zone coordinates.
        /// </summary>
        private CartesianAxis _haxis;

        public ActivityView()
        {
            InitializeComponent();

            activityChart.MouseLeave += OnChartMouseLeave;

            // A fresh behavior is used if the chart declares none. If several are declared, the
            // last ChartPanAndZoomBehavior found wins.
            var behavior = new ChartPanAndZoomBehavior();
            foreach (var item in activityChart.Behaviors)
            {
                if (item is ChartPanAndZoomBehavior)
                {
                    behavior = item as ChartPanAndZoomBehavior;
                }
            }

            var dragger = new GraphDragger(this.activityChart);
            dragger.ActivateTelerikDragging(behavior, contextMenu);
        }


        /// <summary>
        /// Zone tooltips are opened by hand in OnMouseMove_CheckForToolTips, so they must be closed
        /// here or they stay open after the cursor leaves.
        /// </summary>
        void OnChartMouseLeave(object sender, MouseEventArgs e)
        {
            if (_annotations == null) return;
            foreach (var annotation in _annotations)
                ((ToolTip) annotation.ToolTip).IsOpen = false;
        }

        /// <summary>
        /// The direct cast throws if DataContext is some other type. A null context leaves the view
        /// unsubscribed, so no plot events ever reach it.
        /// </summary>
        void UserControlInitialized(object sender, EventArgs e)
        {
            _viewModel = (ActivityViewModel) DataContext;
            if (_viewModel == null) return;
            _viewModel.ProfileAnalysisComplete += OnProfileAnalysisComplete;
            _viewModel.ClearingGraph += OnClearingGraph;
            _viewModel.PlotAnalysisDataReady += OnPlotAnalysisDataReady;
            _viewModel.PlotObservedProfile += OnPlotObservedProfile;
        }

        void OnClearingGraph(object sender, EventArgs e)
        {
            activityChart.Series.Clear();
            activityChart.Annotations.Clear();
        }

        void OnPlotObservedProfile(object sender, EventArgs e)
        {
            ClearSeries();
            var dataCollection = _viewModel.DataSeries;
            AddPoints(dataCollection);
        }

        /// <summary>
        /// The observed points are redrawn first because that step clears all series and
        /// annotations. Adding the curve and areas after it keeps them on screen.
        /// </summary>
        void OnProfileAnalysisComplete(object sender, EventArgs e)
        {
            OnPlotObservedProfile(sender, e);

            var profileCurveData = _viewModel.SimulatedProfile;
            var positiveAreaData = _viewModel.PositiveAreas;
            var negativeAreaData = _viewModel.NegativeAreas;

            AddCurve(profileCurveData);
            AddAreas(positiveAreaData, negativeAreaData);
        }

        /// <summary>
        /// Here the event sender is the data source, not the view model.
        /// </summary>
        void OnPlotAnalysisDataReady(object sender, EventArgs e)
        {
            ClearSeries();

            // The sender must be an ObservableCollection<SensorChartSeries> with at least one
            // series and one profile. Otherwise the as-cast or the [0] indexing throws.
            AddLoadedAnalysisDataPoints(sender);

            var profileCurveData = _viewModel.SimulatedProfile;
            var positiveAreaData = _viewModel.PositiveAreas;
            var negativeAreaData = _viewModel.NegativeAreas;

            AddCurve(profileCurveData);
            AddAreas(positiveAreaData, negativeAreaData);
        }

        void ClearSeries()
        {
            activityChart.Series.Clear();
            activityChart.Annotations.Clear();
        }

        /// <summary>
        /// Builds a new line series from the curveSeries template and adds one ScatterDataPoint per
        /// MeasureData, with X and Y copied as they are.
        /// </summary>
        void AddCurve(List<MeasureData> profileCurveData)
        {
            var series = new ScatterLineSeries
            {
                VerticalAxis = curveSeries.VerticalAxis,
                HorizontalAxis = curveSeries.HorizontalAxis,
                Stroke = curveSeries.Stroke,
                PointTemplate = curveSeries.PointTemplate,
                XValueBinding = curveSeries.XValueBinding,
                YValueBinding = curveSeries.YValueBinding,
                ItemsSource = curveSeries.ItemsSource
            };

            foreach (var measure in profileCurveData)
            {
                var point = new ScatterDataPoint
                {
                    YValue = measure.YValue,
                    XValue = measure.XValue
                };

                series.DataPoints.Add(point);
            }

            activityChart.Series.Add(series);
        }

        void AddLoadedAnalysisDataPoints(object sender)
        {
            var dataCollection = sender as ObservableCollection<SensorChartSeries>;
            var series = new ScatterPointSeries
            {
                VerticalAxis = pointSeries.VerticalAxis,
                HorizontalAxis = pointSeries.HorizontalAxis,
                PointTemplate = pointSeries.PointTemplate,
                XValueBinding = pointSeries.XValueBinding,
                YValueBinding = pointSeries.YValueBinding,
                ItemsSource = pointSeries.ItemsSource
            };

            // Only the first profile of the first sensor series is plotted. Calibrated
            // concentration goes on X and motor depth on Y.
            foreach (ProfileData point in dataCollection[0].Profiles[0].Data)
            {
                var dp = new ProfileDataPoint
                {
                    YValue = point.MotorDepth,
                    ToolTip = "Conc: " + Math.Round(point.XCalibrated, 2) + "\nDepth: " + point.MotorDepth,
                    XValue = point.XCalibrated
                };

                series.DataPoints.Add(dp);
            }

            activityChart.Series.Add(series);
        }

        /// <summary>
        /// One point series is added for each profile whose name equals SelectedProfile and whose
        /// sensor equals SelectedSensor. If either selection is null, nothing is plotted.
        /// </summary>
        void AddPoints(ObservableCollection<SensorChartSeries> dataCollection)
        {
            foreach (var sensorData in dataCollection)
            {
                foreach (var prof in sensorData.Profiles)
                {
                    if ((_viewModel.SelectedProfile != null) && (prof.ProfileName == _viewModel.SelectedProfile)
                        && (_viewModel.SelectedSensor != null) && (sensorData.SensorName == _viewModel.SelectedSensor))
                    {
                        var series = new ScatterPointSeries
                        {
                            VerticalAxis = pointSeries.VerticalAxis,
                            HorizontalAxis = pointSeries.HorizontalAxis,
                            PointTemplate = pointSeries.PointTemplate,
                            XValueBinding = pointSeries.XValueBinding,
                            YValueBinding = pointSeries.YValueBinding,
                            ItemsSource = pointSeries.ItemsSource
                        };

                        foreach (var point in prof.Data)
                        {
                            // The tooltip rounds the concentration to two decimals, so 12.3456
                            // shows as "Conc: 12.35".
                            var dp = new ProfileDataPoint
                            {
                                YValue = point.MotorDepth,
                                ToolTip = "Conc: " + Math.Round(point.XCalibrated, 2) + "\nDepth: " + point.MotorDepth +
                                          "\nTime: " + point.Time,
                                XValue = point.XCalibrated
                            };

                            series.DataPoints.Add(dp);
                        }

                        activityChart.Series.Add(series);
                    }
                }
            }
        }

        /// <summary>
        /// Each call replaces _annotations and _haxis, so the mouse hit test only sees zones from
        /// the latest analysis.
        /// </summary>
        void AddAreas(List<AreaData> positiveAreaData, List<AreaData> negativeAreaData)
        {
            _annotations = new List<CartesianMarkedZoneAnnotation>();

            // The rate axis sits at the top and runs inverted, independent of the template series'
            // horizontal axis.
            _haxis = new LinearAxis { Title = "Rate (nmol cm-3 s-1)", VerticalLocation = AxisVerticalLocation.Top, IsInverse = true };

            // A hidden series that gives the new axis data: the two corners (X1,Y1) and (X3,Y3) of
            // every zone. Collapsed keeps those points from being drawn.
            var series = new ScatterPointSeries
            {
                HorizontalAxis = _haxis,
                Visibility = Visibility.Collapsed
            };

            foreach (var area in positiveAreaData)
            {
                // Each zone spans X1 to X3 across and Y3 to Y1 down. The tooltip rounds X3 to
                // three decimals, so 0.12345 shows as "Rate: 0.123 nmol cm-3 s-1".
                var annotation = new CartesianMarkedZoneAnnotation
                {
                    HorizontalAxis = _haxis,
                    ToolTip = CreateToolTip("Rate: " + Math.Round(area.X3, 3) + " nmol cm-3 s-1"),
                    HorizontalFrom = area.X1,
                    HorizontalTo = area.X3,
                    VerticalFrom = area.Y3,
                    VerticalTo = area.Y1,
                    Fill = Brushes.ForestGreen,
                    Opacity = 0.4
                };

                activityChart.Annotations.Add(annotation);

                var point1 = new ScatterDataPoint
                {
                    XValue = area.X1,
                    YValue = area.Y1
                };

                var point2 = new ScatterDataPoint
                {
                    XValue = area.X3,
                    YValue = area.Y3
                };

                series.DataPoints.Add(point1);
                series.DataPoints.Add(point2);

                _annotations.Add(annotation);
            }

            // Negative areas are built the same way but filled red, and they share the same axis
            // and hidden series.
            foreach (var area in negativeAreaData)
            {
                var annotation = new CartesianMarkedZoneAnnotation
                {
                    HorizontalAxis = _haxis,
                    HorizontalFrom = area.X1,
                    ToolTip = CreateToolTip("Rate: " + Math.Round(area.X3, 3) + " nmol cm-3 s-1"),
                    HorizontalTo = area.X3,
                    VerticalFrom = area.Y3,
                    VerticalTo = area.Y1,
                    Fill = Brushes.Red,
                    Opacity = 0.4
                };

                activityChart.Annotations.Add(annotation);

                var point1 = new ScatterDataPoint
                {
                    XValue = area.X1,
                    YValue = area.Y1
                };

                var point2 = new ScatterDataPoint
                {
                    XValue = area.X3,
                    YValue = area.Y3
                };

                series.DataPoints.Add(point1);
                series.DataPoints.Add(point2);

                _annotations.Add(annotation);
            }

            activityChart.Series.Add(series);
        }

        private void Chart_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click returns to the unzoomed, unpanned view.
            activityChart.Zoom = new Size(1, 1);
            activityChart.PanOffset = new Point(0, 0);
        }

        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            var imageExporter = new ImageExporter();
            imageExporter.ExportUiElement(activityChart);
        }

        /// <summary>
        /// Hit-tests zones by hand. The mouse position is converted to data using _haxis and
        /// VerticalAxis, then each zone's tooltip is opened if the point is inside and closed if
        /// not.
        /// </summary>
        void OnMouseMove_CheckForToolTips(object sender, MouseEventArgs e)
        {
            if (_annotations == null) return;

            var mousePoint = e.GetPosition(activityChart);
            DataTuple dataPoint = activityChart.ConvertPointToData(mousePoint, _haxis, VerticalAxis);

            //This handles case when the mouse is outside of the plot area
            if ((dataPoint?.FirstValue == null) || (dataPoint.SecondValue == null))
                return;

            var x = (double) dataPoint.FirstValue;
            var y = (double) dataPoint.SecondValue;

            foreach (var annotation in _annotations)
            {
                // The vertical test takes y1 from VerticalTo (Y1) and y2 from VerticalFrom (Y3),
                // so it only matches when Y1 <= Y3.
                var x1 = Convert.ToDouble(annotation.HorizontalFrom);
                var x2 = Convert.ToDouble(annotation.HorizontalTo);
                var y1 = Convert.ToDouble(annotation.VerticalTo);
                var y2 = Convert.ToDouble(annotation.VerticalFrom);

                // The X bounds are ordered by the sign of X3. With X3 > 0 the point must lie in
                // [X1, X3]; otherwise in [X3, X1]. For example, X1 = 0 and X3 = -0.5 match x
                // between -0.5 and 0.
                if (x2 > 0)
                {
                    if ((x >= x1 && x <= x2) && (y >= y1 && y <= y2))
                    {
                        ((ToolTip) annotation.ToolTip).IsOpen = true;
                    }
                    else
                    {
                        ((ToolTip) annotation.ToolTip).IsOpen = false;
                    }
                }
                else
                {
                    if ((x <= x1 && x >= x2) && (y >= y1 && y <= y2))
                    {
                        ((ToolTip) annotation.ToolTip).IsOpen = true;
                    }
                    else
                    {
                        ((ToolTip) annotation.ToolTip).IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// The ToolTip's own chrome is made transparent, so only the rounded, bordered text block
        /// is visible.
        /// </summary>
        private ToolTip CreateToolTip(string text)
        {
            var toolTip = new ToolTip
            {
                Background = Brushes.Transparent,
                BorderBrush = Brushes.Transparent,
                HasDropShadow = false
            };

            var toolTipContent = new Border
            {
                Background = Brushes.LightGoldenrodYellow,
                BorderBrush = new SolidColorBrush((Color) ColorConverter.ConvertFromString("#9AB400")),
                BorderThickness = new Thickness(1),
                Padding = new Thickness(2),
                CornerRadius = new CornerRadius(3)
            };

            var contentText = new TextBlock { Text = text };
            toolTipContent.Child = contentText;
            toolTip.Content = toolTipContent;

            return toolTip;
        }
    }
}
