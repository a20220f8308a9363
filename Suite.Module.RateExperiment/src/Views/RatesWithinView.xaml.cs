/*
 * Code-behind for the rates-within chart and its chamber grid. The grid's selection and the view
 * model's SelectedChamberNr are kept in step in both directions, with _canUpdateSelection stopping
 * a selection made from code from being written back. On each UpdateChartChanged event, the chart
 * is cleared and rebuilt in order: one filled area per rate interval, then the measurement line,
 * then one slope segment per interval. The series named in XAML serve only as sources of axes and
 * styling for the series created here.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Suite.Module.Common.Utils;
using Suite.Module.RateExperiment.Models;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Utilities;
using Microsoft.Win32;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;
using Point = System.Windows.Point;

namespace Suite.Module.RateExperiment.Views
{
    /// <summary>
    /// Interaction logic for RatesWithinView.xaml
    /// </summary>
    public partial class RatesWithinView
    {
        /// <summary>
        /// False only while OnUpdateSelectedRow sets the grid selection, so the resulting
        /// SelectionChanged does not push the same chamber back into the view model.
        /// </summary>
        private bool _canUpdateSelection = true;
        
        public RatesWithinView()
        {
            InitializeComponent();
            ChartPanAndZoomBehavior panAndZoomBehavior = new ChartPanAndZoomBehavior();
            
            foreach (ChartBehavior behavior in chart.Behaviors)
            {
                if (behavior is ChartPanAndZoomBehavior)
                {
                    panAndZoomBehavior = behavior as ChartPanAndZoomBehavior;
                }
            }
            GraphDragger graphDragger = new GraphDragger(chart);
            graphDragger.ActivateTelerikDragging(panAndZoomBehavior, contextMenu);
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {
            RatesWithinViewModel viewModel = (RatesWithinViewModel)DataContext;
            if (viewModel != null)
            {
                viewModel.UpdateChartChanged += ViewModelOnUpdateChartChanged;
                viewModel.UpdateSelectedRow += OnUpdateSelectedRow;   
            }
            // The grid handler is attached even when no view model is present at initialization.
            gridView.SelectionChanged += GridViewOnSelectionChanged;
        }

        private void GridViewOnSelectionChanged(object sender, SelectionChangeEventArgs selectionChangeEventArgs)
        {
            // Only DataRow items are handled; any other selected item type is ignored.
            var row = gridView.SelectedItem as System.Data.DataRow;
            if (row != null && _canUpdateSelection)
            {
                object chamberNrParam = row["Chamber"];
                RatesWithinViewModel viewModel = (RatesWithinViewModel)DataContext;
                if (viewModel != null)
                {
                    // The Chamber cell is parsed from its text with Decimal.Parse, which throws if
                    // the text is not a number in the current culture, for example for an empty
                    // cell.
                    viewModel.SelectedChamberNr = Decimal.Parse(chamberNrParam.ToString());
                }
            }
        }

        private void OnUpdateSelectedRow(object sender, EventArgs e)
        {
            RatesWithinViewModel viewModel = (RatesWithinViewModel)DataContext;
            if (viewModel != null)
            {
                foreach (var item in gridView.Items)
                {
                    var row = item as System.Data.DataRow;
                    if(row != null)
                    {
                        // Rows are matched by comparing text, so the cell and the decimal must
                        // format the same way; the loop does not stop, so with duplicate chamber
                        // numbers the last match stays selected.
                        if (row["Chamber"].ToString() == viewModel.SelectedChamberNr.ToString())
                        {
                            _canUpdateSelection = false;
                            gridView.SelectedItem = item;
                            _canUpdateSelection = true;
                        }
                    }
                }
            }
        }

        private void ViewModelOnUpdateChartChanged(object sender, EventArgs eventArgs)
        {
            var viewModel = (RatesWithinViewModel)DataContext;
            if (viewModel != null && viewModel.AreaData != null)
            {
                #region Clear series
                // Each rebuild starts from an empty chart, so series from earlier updates do not
                // pile up.
                chart.Series.Clear();
                #endregion
                
                #region AreaData
                if(viewModel.AreaData != null && viewModel.AreaData.Count > 0)
                {
                    // All interval areas share this one extra axis on the right, which is separate
                    // from the axis of the measurement points.
                    NumericalAxis verticalAxSlope = new LinearAxis() { Title = "Rate(nmol/h)" };
                    verticalAxSlope.HorizontalLocation = AxisHorizontalLocation.Right;
                    foreach (var data in viewModel.AreaData)
                    {
                        AreaSeries slopeArea = new AreaSeries
                        {
                            HorizontalAxis = areaSeries.HorizontalAxis,
                            VerticalAxis = verticalAxSlope,
                        };
                        // The sign sets the colour and the magnitude sets the height: a rate of
                        // -2.5 draws a red block 2.5 high, while 0 or any positive rate draws
                        // green.
                        if (data.Rate<0)
                        {
                            slopeArea.Fill = new SolidColorBrush(Color.FromRgb(255,0,0));
                        }
                        else
                        {
                            slopeArea.Fill = new SolidColorBrush(Color.FromRgb(0, 155, 0));
                        }
                        var p1 = new CategoricalDataPoint()
                        {
                            Category = data.Start,
                            Value = Math.Abs(data.Rate)
                        };
                        var p2 = new CategoricalDataPoint()
                        {
                            Category = data.End,
                            Value = Math.Abs(data.Rate)
                        };
                        // A null-valued point at the same End time follows the two block corners,
                        // so the series closes on an empty point.
                        var p3 = new CategoricalDataPoint()
                        {
                            Category = data.End,
                            Value = null
                        };
                        slopeArea.DataPoints.Add(p1);
                        slopeArea.DataPoints.Add(p2);
                        slopeArea.DataPoints.Add(p3);
                        chart.Series.Add(slopeArea);
                    }
                }
                #endregion

                if (viewModel.Points != null && viewModel.Points.Count > 0)
                {
                    #region Points
                    var series = new LineSeries()
                    {
                        HorizontalAxis = pointsSeries.HorizontalAxis,
                        VerticalAxis = pointsSeries.VerticalAxis,
                        PointTemplate = pointsSeries.PointTemplate,
                        Stroke = pointsSeries.Stroke
                    };

                    var pointCollection = new ObservableCollection<CategoricalDataPoint>();
                    // The data source samples down to about 500 points for drawing when more
                    // values are supplied; each value is first rounded to three decimals.
                    var source = new ChartDataSource() { ItemsSource = pointCollection, SamplingThreshold = 500 };
                    foreach (var value in viewModel.Points)
                    {
                        pointCollection.Add(new CategoricalDataPoint() { Category = value.Time, Value = Math.Round(value.Y, 3), });
                    }
                    // The bindings read the Category and Value properties of each
                    // CategoricalDataPoint by name.
                    series.CategoryBinding = new PropertyNameDataPointBinding("Category");
                    series.ValueBinding = new PropertyNameDataPointBinding("Value");
                    series.ItemsSource = source;
                    chart.Series.Add(series);

                    #endregion
                }

                #region Slope
                if (viewModel.AreaData != null && viewModel.AreaData.Count > 0)
                {
                    foreach (var data in viewModel.AreaData)
                    {
                        // Each interval gets its own series, so the segments from (Start,
                        // SlopeStart) to (End, SlopeEnd) are not joined across intervals. The
                        // local name hides the XAML field, which is why this. is used for styling.
                        LineSeries slopeSeries = new LineSeries
                        {
                            HorizontalAxis = this.slopeSeries.HorizontalAxis,
                            VerticalAxis = this.slopeSeries.VerticalAxis,
                            PointTemplate = this.slopeSeries.PointTemplate,
                            Stroke = this.slopeSeries.Stroke,
                        };
                        var p1 = new CategoricalDataPoint()
                        {
                            Category = data.Start,
                            Value = data.SlopeStart,
                        };
                        var p2 = new CategoricalDataPoint()
                        {
                            Category = data.End,
                            Value = data.SlopeEnd,
                        };
                        var p3 = new CategoricalDataPoint()
                        {
                            Category = data.End,
                            Value = null,
                        };
                        slopeSeries.DataPoints.Add(p1);
                        slopeSeries.DataPoints.Add(p2);
                        slopeSeries.DataPoints.Add(p3);
                        chart.Series.Add(slopeSeries);
                    }
                }
                #endregion
            }
        }

        private void Chart_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Unlike the concentration charts, double-clicking here resets both the zoom and the
            // pan offset.
            chart.Zoom = new Size(1,1);
            chart.PanOffset = new Point(0,0);
        }

        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            ImageExporter exporter = new ImageExporter();
            // Only the chart is exported, not the grid beside it.
            exporter.ExportUiElement(chart);
        }
    }
}
