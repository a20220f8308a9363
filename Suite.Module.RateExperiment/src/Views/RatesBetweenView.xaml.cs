/*
 * Draws rate intervals, measured points and slope segments on a Telerik chart, and keeps a grid's
 * row selection in step with the view model's selected chamber. On initialization it subscribes to
 * two view-model events: one rebuilds every chart series from AreaData and Points, the other
 * selects the grid row whose "Chamber" cell matches SelectedChamberNr. Selection in the grid flows
 * the other way and writes the row's chamber into the view model. A flag stops that write while
 * the view sets the selection itself.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Suite.Module.Common.Utils;
using Suite.Module.RateExperiment.ViewModels;
using Suite.Utilities;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.RateExperiment.Views
{
	/// <summary>
	/// Interaction logic for RatesBetweenView.xaml
	/// </summary>
	public partial class RatesBetweenView
	{
		/// <summary>
		/// Cleared only while OnUpdateSelectedRow sets the grid selection, so the resulting
		/// SelectionChanged does not write the chamber back to the view model.
		/// </summary>
		private bool _canUpdateSelection = true;

		public RatesBetweenView()
		{
			this.InitializeComponent();

			// Fallback used when the chart declares no pan-and-zoom behavior; otherwise the loop
			// keeps the last ChartPanAndZoomBehavior found.
			var chartPanAndZoom = new ChartPanAndZoomBehavior();
			foreach (var behavior in this.chart.Behaviors)
			{
				if (behavior is ChartPanAndZoomBehavior)
				{
					chartPanAndZoom = behavior as ChartPanAndZoomBehavior;
				}
			}
			new GraphDragger(this.chart).ActivateTelerikDragging(chartPanAndZoom, this.contextMenu);
		}

		private void RatesBetweenView_OnInitialized(object sender, EventArgs e)
		{
			// Subscription happens only here, so a DataContext assigned after initialization is
			// not subscribed.
			var vm = (RatesBetweenViewModel) this.DataContext;
			if (vm != null)
			{
				vm.UpdateChartChanged += ViewModelOnUpdateChart;
				vm.UpdateSelectedRow += OnUpdateSelectedRow;
			}

			this.gridView.SelectionChanged += GridViewOnSelectionChanged;
		}

		private void GridViewOnSelectionChanged(object sender, SelectionChangeEventArgs e)
		{
			var selectedItem = this.gridView.SelectedItem as System.Data.DataRow;
			if (selectedItem != null && this._canUpdateSelection)
			{
				var chamberNr = selectedItem["Chamber"].ToString();

				var vm = (RatesBetweenViewModel) this.DataContext;
				if (vm != null)
				{
					// Parses with the current culture.
					vm.SelectedChamberNr = decimal.Parse(chamberNr);
				}
			}
		}

		private void OnUpdateSelectedRow(object sender, EventArgs e)
		{
			var vm = (RatesBetweenViewModel) this.DataContext;
			if (vm != null)
			{
				foreach (var item in this.gridView.Items)
				{
					var row = item as System.Data.DataRow;
					if (row != null)
					{
						// Matches on string form, so the cell text must equal the decimal's
						// ToString. Each match is selected in turn, leaving the last match
						// selected.
						if (row["Chamber"].ToString() == vm.SelectedChamberNr.ToString())
						{
							_canUpdateSelection = false;
							this.gridView.SelectedItem = item;
							_canUpdateSelection = true;
						}
					}
				}
			}
		}

		private void ViewModelOnUpdateChart(object sender, EventArgs eventArgs)
		{
			var vm = (RatesBetweenViewModel) this.DataContext;
			if (vm != null && vm.AreaData != null)
			{
				// Clearing removes every series. The named areaSeries, pointsSeries and
				// slopeSeries are then used only as sources for axes and styling.
				this.chart.Series.Clear();

				#region Area plots

				if (vm.AreaData != null && vm.AreaData.Count > 0)
				{
					// One right-hand axis is created per rebuild and shared by all area series.
					CartesianAxis leftAxis = new LinearAxis();
					leftAxis.Title = "Rate(nmol/h)";
					leftAxis.HorizontalLocation = Telerik.Charting.AxisHorizontalLocation.Right;
					foreach (var interval in vm.AreaData)
					{
						var series = new AreaSeries();
						series.HorizontalAxis = this.areaSeries.HorizontalAxis;
						series.VerticalAxis = leftAxis;
						// The sign picks only the colour; the height is the absolute rate. For
						// example, a rate of -2.5 draws a red block at height 2.5.
						if (interval.Rate < 0)
						{
							series.Fill = new SolidColorBrush(Color.FromRgb(255, 0, 0));
						}
						else
						{
							series.Fill = new SolidColorBrush(Color.FromRgb(0, 155, 0));
						}

						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint
						{
							Category = interval.Start,
							Value = Math.Abs(interval.Rate)
						});
						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint
						{
							Category = interval.End,
							Value = Math.Abs(interval.Rate)
						});
						// The trailing null point at End closes the area, so each interval shows
						// as its own block.
						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint
						{
							Category = interval.End,
							Value = null
						});
						this.chart.Series.Add(series);
					}
				}

				#endregion

				#region Data points

				if (vm.Points != null && vm.Points.Count > 0)
				{
					var series = new LineSeries
					{
						HorizontalAxis = this.pointsSeries.HorizontalAxis,
						VerticalAxis = this.pointsSeries.VerticalAxis,
						PointTemplate = this.pointsSeries.PointTemplate,
						Stroke = this.pointsSeries.Stroke,
					};

					var collection = new ObservableCollection<Telerik.Charting.CategoricalDataPoint>();
					// Lets the chart sample the series when it has more than 500 points. Values
					// are rounded to three decimals.
					var dataSource = new ChartDataSource
					{
						ItemsSource = collection,
						SamplingThreshold = 500
					};

					foreach (var dataPoint in vm.Points)
					{
						collection.Add(new Telerik.Charting.CategoricalDataPoint()
						{
							Category = dataPoint.Time,
							Value = Math.Round(dataPoint.Y, 3)
						});
					}

					series.CategoryBinding = new PropertyNameDataPointBinding() { PropertyName = "Category" };
					series.ValueBinding = new PropertyNameDataPointBinding() { PropertyName = "Value" };
					series.ItemsSource = dataSource;
					chart.Series.Add(series);
				}

				#endregion

				#region Slope plots

				if (vm.AreaData != null && vm.AreaData.Count > 0)
				{
					foreach (var interval in vm.AreaData)
					{
						var series = new LineSeries()
						{
							HorizontalAxis = this.slopeSeries.HorizontalAxis,
							VerticalAxis = this.slopeSeries.VerticalAxis,
							PointTemplate = this.slopeSeries.PointTemplate,
							Stroke = this.slopeSeries.Stroke,
						};

						// Starts at the point BeforeAfterSamples from the end of M1, limited by
						// M1's count. For example, 10 points with BeforeAfterSamples 4 gives index
						// 6.
						var range = vm.BeforeAfterSamples;
						var numOfObjects = interval.M1.Points.Count;
						if (numOfObjects < range)
							range = numOfObjects;
						var index = interval.M1.Points.Count - range;
						var start = interval.M1.Points[index].Category;
						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint 
						{
							Category = start,
							Value = interval.SlopeStart,
						});

						// Ends at the last of the first BeforeAfterSamples points of M2. For
						// example, 4 gives index 3, or the last index if M2 is shorter.
						range = vm.BeforeAfterSamples;
						numOfObjects = interval.M2.Points.Count;
						if (numOfObjects < range)
							range = numOfObjects;
						var startingIndex = range - 1;
						var stop = interval.M2.Points[startingIndex].Category;
						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint
						{
							Category = stop,
							Value = interval.SlopeEnd,
						});
						// The null point keeps consecutive slope segments from joining.
						series.DataPoints.Add(new Telerik.Charting.CategoricalDataPoint
						{
							Category = interval.End,
							Value = null
						});
						this.chart.Series.Add(series);
					}
				}

				#endregion
			}
		}

		private void Chart_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			// Restores 1x zoom and removes any pan offset.
			this.chart.Zoom = new Size(1, 1);
			this.chart.PanOffset = new Point(0, 0);
		}

		private void ComboBoxSensorSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var vm = (RatesBetweenViewModel) this.DataContext;
			// Rebuilds through the view model using its own current Chambers.
			vm.Refresh(vm.Chambers);
		}

		private void ExportAsImageClick(object sender, RoutedEventArgs e)
		{
			new ImageExporter().ExportUiElement(this.chart);
		}
	}
}
