/*
 * Hosts the live SciChart surface and drives it from a ChartViewModel set as DataContext. On each
 * context change the view hands the chart to the view model and subscribes to its events, so the
 * view model can ask for the renderable series to be rebuilt or the comment points to be cleared.
 * Right-button handling pauses the feed during a press, and the zoom, hide, export and image
 * actions are passed to the view model or to ImageExporter.
 */
using Suite.Module.LiveData.ViewModels;
using System.Windows.Controls;
using System.Windows.Input;
using GalaSoft.MvvmLight.Threading;
using SciChart.Charting.ChartModifiers;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals.RenderableSeries;
using Suite.Module.Common.Utils;
using Suite.Module.Common.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Suite.Utilities;

namespace Suite.Module.LiveData.Views {
    /// <summary>
    ///     Interaction logic for ChartView.xaml
    /// </summary>
    public partial class ChartView : UserControl {
        /// <summary>
        /// Pointer position captured on right-button down and compared on release to tell a click
        /// from a drag.
        /// </summary>
        private Point _point;
        public ChartView() {
            InitializeComponent();
            // Assigned before DataContextChanged is subscribed, so no handler runs for it; while
            // the view is its own context, every ChartViewModel cast below yields null.
            DataContext = this;
            chart.RenderPriority = SciChart.Charting.Visuals.RenderPriority.Low;
            DataContextChanged += OnDataContextChanged;
            // GraphDragger wires dragging into the modifier group and context menu; its
            // ZoomInGraph event ends up in the view model's ZoomIn(true).
            var draggers = new GraphDragger(chart);
            draggers.ActivateSciChartDragging(customModifierGroup, contextMenu);
            draggers.ZoomInGraph += ZoomInGraph;
            chart.PreviewMouseRightButtonDown += ChartPreviewMouseRightButtonDown;
            chart.PreviewMouseRightButtonUp += ChartPreviewMouseRightButtonUp;
        }

        private void ChartPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null) {
                viewModel.IsPaused = true;
                viewModel.IgnoreYScroll = true;

                _point = e.GetPosition(this);

            }
        }

        private void ChartPreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e) {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null) {
                viewModel.IgnoreYScroll = false;
                viewModel.IsPaused = false;


                // A release at the press position counts as a click and leaves live updates
                // resumed; any movement counts as a drag, so the view pauses again and flags the
                // view model as zoomed. For example, pressing at (100,50) and releasing at
                // (140,50) leaves IsPaused and IsZoomed true.
                if (e.GetPosition(this) != _point) {
                    viewModel.IsPaused = true;
                    viewModel.IsZoomed = true;
                }
                    
            }
        }

        private void ZoomInGraph(object sender, System.EventArgs e) {
            ZoomIn(true);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs) {
            var viewModel = DataContext as ChartViewModel;
            if (viewModel != null) {
                // The lambdas read viewModel.Data and CommentsData when each event fires, not when
                // they subscribe, so they always use the view model's current collections.
                viewModel.Chart = chart;
                viewModel.CreateSeriesChanged += (e, s) => CreateSeries(viewModel.Data, viewModel.CommentsData);
                viewModel.ClearDataChanged += ViewModelOnClearDataChanged;
                viewModel.ClearCommentsDataChanged += (e,s) => ClearCommentsData();
            }
        }

        private void ViewModelOnClearDataChanged(object sender, System.EventArgs eventArgs) {
            var viewModel = (ChartViewModel)DataContext;
            CreateSeries(viewModel.Data, viewModel.CommentsData);
        }

        private void ClearCommentsData() {
            ChartViewModel viewModel = null;
            System.Action readViewModel = () => viewModel = DataContext as ChartViewModel;
            // DataContext is a dependency property that must be read on the UI thread, so a clear
            // raised from another thread reads it through a synchronous Invoke.
            if (DispatcherHelper.UIDispatcher.CheckAccess()) {
                readViewModel();
            } else {
                DispatcherHelper.UIDispatcher.Invoke(readViewModel);
            }

            viewModel?.CommentsData.ChartData.Clear();
            viewModel?.CommentsData.ChartDataCalibrated.Clear();
        }

        private void CreateSeries(ObservableCollection<SensorChartSeriesModel> data, SensorChartSeriesModel comments) {
            // With null data the existing series stay in place, and a non-null comments series is
            // then appended to them.
            if (data != null) {
                chart.RenderableSeries.Clear();
                foreach (var channel in data) {
                    // Each channel gets one line; ShowCalibratedPoints picks which of the
                    // channel's two data series is plotted, and Color must be a SolidColorBrush or
                    // the cast throws.
                    var lineSeries = new FastLineRenderableSeries {
                        Stroke = ((SolidColorBrush)channel.Color).Color,
                        YAxisId = "PrimaryAxis",
                        StrokeThickness = 1,
                        ResamplingMode = SciChart.Data.Numerics.ResamplingMode.Max,
                        AntiAliasing = false,
                        IsVisible = channel.Visibility == Visibility.Visible,
                        DataSeries = channel.ShowCalibratedPoints ? (IDataSeries)channel.ChartDataCalibrated : (IDataSeries)channel.ChartData
                    };
                    chart.RenderableSeries.Add(lineSeries);

                    channel.Chart = chart;
                }
            }

            if (comments != null) {
                // Comments are drawn as scatter points after all channel lines, using the
                // PointMarkerTemplate resource; TryFindResource returns null when no such resource
                // is found.
                var scatterSeriesComments = new XyScatterRenderableSeries {
                    PointMarkerTemplate = (ControlTemplate) TryFindResource("PointMarkerTemplate"),
                    Stroke = ((SolidColorBrush)comments.Color).Color,
                    YAxisId = "PrimaryAxis",
                    StrokeThickness = 2,
                    ResamplingMode = SciChart.Data.Numerics.ResamplingMode.Max,
                    AntiAliasing = false,
                    IsVisible = comments.Visibility == Visibility.Visible,
                    DataSeries = comments.ChartData
                };
                chart.RenderableSeries.Add(scatterSeriesComments);
                comments.Chart = chart;
            }
        }

        private void ZoomIn(bool zoomGraph) {
            ChartViewModel vm = this.DataContext as ChartViewModel;
            vm?.ZoomIn(zoomGraph);
        }

        private void ZoomOut() {
            ChartViewModel vm = this.DataContext as ChartViewModel;
            vm?.ZoomOut();
        }

        private void ModifierOnZoomChanged(object sender, System.EventArgs eventArgs) {
            ZoomIn(true);
        }

        private void ZoomExtentsModifier_ZoomOutChanged(object sender, System.EventArgs e)
        {
            ZoomOut();
        }

        private void HideAllClick(object sender, RoutedEventArgs e) {
            ChartViewModel vm = this.DataContext as ChartViewModel;
            vm?.HideAll();
        }

        private void CopyAsImageClick(object sender, RoutedEventArgs e) {
            // Both image actions capture the LiveGraphGrid element, one to the clipboard and one
            // through ExportUiElement.
            var exporter = new ImageExporter();
            exporter.ExportUIiElementToClipboard(LiveGraphGrid);
        }
        private void ExportAsImageClick(object sender, RoutedEventArgs e) {
            var exporter = new ImageExporter();
            exporter.ExportUiElement(LiveGraphGrid);
        }

        private void ExportData(object sender, RoutedEventArgs e) {
            if (DataContext is ChartViewModel vm)
            {
                vm.Export();
            }
        }
    }
}
