/*
 * Draws the depth profiles of sensor series as scatter lines on a Telerik chart and lets the user
 * pick a depth with a draggable horizontal line, then shift that depth to zero. The view model is
 * taken from DataContext when the control initializes. Its ProfileChartChanged event makes the
 * view rebuild every series, and ProfileVisibilityChanged hides or shows matching ones. Two
 * grid-line annotations on the vertical axis mark the chosen depth: a wide invisible one takes the
 * mouse, and a dashed red one is what the user sees. The chosen depth is kept in _currentLineDepth
 * and is subtracted from checked profiles once a confirm dialog returns true; reset sets the
 * running adjustment back to zero.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Suite.Infrastructure.Enums;
using Suite.Module.Common.Utils;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.ViewModels;
using Suite.Utilities;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.Profiling.Views
{
    // ReSharper disable once RedundantExtendsListEntry
    public partial class VisualizeView : UserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set true when the left button is released over the invisible line and false when it is
        /// pressed; Annotation_MouseMove reads it to decide whether to drop or retake mouse
        /// capture.
        /// </summary>
        private bool _releaseMouse;
        /// <summary>
        /// Depth picked for the zero adjustment, as a whole number. Release-snapping, the numeric
        /// up-down and the confirm handler write it; confirm and reset set it back to 0.
        /// </summary>
        private long _currentLineDepth;
        private VisualizeViewModel _viewModel;
        /// <summary>
        /// Invisible, 12-pixel-thick twin of the drawn line that receives the mouse events for
        /// dragging.
        /// </summary>
        private CartesianGridLineAnnotation _transparentZeroDepthLine;
        private CartesianGridLineAnnotation _visibleDepthLine;
        /// <summary>
        /// Added to the largest depth and X value before rounding up, so the axes leave a margin
        /// beyond the last point.
        /// </summary>
        private const double EXTRAGRAPH_SPACE = 2;
        /// <summary>
        /// Factor applied to each point's doubled standard deviation; at 1 it leaves the value
        /// unchanged.
        /// </summary>
        private const double ZOOM_MULTIPLIER = 1;


        /// <summary>
        /// Wires the chart's zoom and click handlers, then gives GraphDragger the chart's existing
        /// pan-and-zoom behavior. If none is found, a fresh instance is used, and if several are
        /// found, the last one wins.
        /// </summary>
        public VisualizeView()
        {
            InitializeComponent();
            lineSeries.ZoomChanged += LineSeriesZoomChanged;
            lineSeries.MouseLeftButtonDown += LineSeriesMouseLeftButtonDown;
            var panAndZoomBehavior = new ChartPanAndZoomBehavior();
            foreach (var behav in lineSeries.Behaviors)
            {
                if (behav is ChartPanAndZoomBehavior) panAndZoomBehavior = behav as ChartPanAndZoomBehavior;
            }
            new GraphDragger(lineSeries).ActivateTelerikDragging(panAndZoomBehavior, contextMenu);
            NumericInput.Text = _viewModel.ZeroDepthAdjustmentAmount.ToString();
            NumericUpDown.Value = 0;
            if (_viewModel.ZeroDepthAdjustmentAmount == 0)
            {
                ResetZeroDepth.IsEnabled = false;
            }
        }

        /// <summary>
        /// A click on the chart makes the invisible line hit-testable again, so it can be grabbed.
        /// </summary>
        private void LineSeriesMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _transparentZeroDepthLine.IsHitTestVisible = true;
        }

        private void LineSeriesZoomChanged(object sender, ChartZoomChangedEventArgs e)
        {
            // IsChecked is a nullable bool; an indeterminate (null) box leaves the view model's
            // flag as it was.
            if (StandarDeviationCheckBox.IsChecked != null)
                _viewModel.ShowStandardDeviation = (bool) StandarDeviationCheckBox.IsChecked;
        }

        /// <summary>
        /// Runs on the Initialized event. A DataContext of another type throws on the cast, while a
        /// null one leaves the events unsubscribed. Data is loaded and plotted only when the app
        /// mode is Started, but the depth lines are always created.
        /// </summary>
        private void UserControlInitialized(object sender, EventArgs e)
        {
            _viewModel = (VisualizeViewModel)this.DataContext;
            if (_viewModel != null)
            {
                _viewModel.ProfileChartChanged += OnProfileChartChanged;
                _viewModel.ProfileVisibilityChanged += OnProfileVisibilityChanged;
                if (_viewModel.AppInfrastructure.AppMode == AppMode.Started)
                {
                    _viewModel.SetData();
                    _viewModel.ProfilePlot();
                }
            }
            PlotZeroDepthLine();
        }


        private void OnProfileVisibilityChanged(object sender, EventArgs e)
        {
            // The sender must be the SingleProfile itself. Series are matched on the Uid that
            // OnProfileChartChanged set from ProfileText, and are collapsed rather than removed,
            // so they keep their points.
            var singeProfile = sender as SingleProfile;
            if (singeProfile != null)
            {
                foreach (var serie in lineSeries.Series.Where(s => s.Uid == singeProfile.ProfileText.ToString()))
                {
                    serie.Visibility = singeProfile.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Rebuilds every series from the view model's data. A profile passes only if its first
        /// point's X position, Y position and cycle each equal the matching combo box selection (in
        /// invariant culture) or the selection is "All", and the profile is checked.
        /// </summary>
        private void OnProfileChartChanged(object sender, EventArgs e)
        {
            try
            {
                // Sentinels for the running min and max; if no point passes the filters, these
                // values themselves reach the axes.
                double? minDepth = 10000000;
                double? maxDepth = -10000000;
                double? minXvalue = 10000000;
                double? maxXvalue = -10000000;
                ProfileGrid.Visibility = Visibility.Visible;
                var dataseries = _viewModel.DataSeries;
                lineSeries.Series.Clear();
                foreach (var sensorSeries in dataseries)
                {
                    foreach (var profile in sensorSeries.Profiles)
                    {
                        // Filtering uses only Data[0]. A profile with no points throws here, and
                        // the catch below logs it, leaving the chart with the series added so far.
                        if (profile.Data[0].MotorXPosition.ToString(CultureInfo.InvariantCulture) ==
                            XPositionCombobox.SelectedValue.ToString() || XPositionCombobox.SelectedValue.ToString()=="All")
                        {
                            if (profile.Data[0].MotorYPosition.ToString(CultureInfo.InvariantCulture) == YPositionCombobox.SelectedValue.ToString() || YPositionCombobox.SelectedValue.ToString() == "All")
                            {
                                if (profile.IsChecked)
                                {
                                    if (profile.Data[0].Cycle.ToString(CultureInfo.InvariantCulture) == CyclesCombobox.SelectedValue.ToString() || CyclesCombobox.SelectedValue.ToString() == "All")
                                    {
                                        // Each new series copies axes, point template, bindings
                                        // and stroke thickness from the series named serie, but
                                        // takes its colour from the profile. Its Uid is set to
                                        // ProfileText so OnProfileVisibilityChanged can find it
                                        // later.
                                        var scatterSeries = new ScatterLineSeries
                                        {
                                            VerticalAxis = serie.VerticalAxis,
                                            HorizontalAxis = serie.HorizontalAxis,
                                            PointTemplate = serie.PointTemplate,
                                            Stroke = profile.Color,
                                            XValueBinding = serie.XValueBinding,
                                            YValueBinding = serie.YValueBinding,
                                            ItemsSource = serie.ItemsSource,
                                            StrokeThickness = serie.StrokeThickness,
                                            Uid = profile.ProfileText
                                        };
                                        var profileSeries = scatterSeries;
                                        foreach (var pointValue in profile.Data)
                                        {
                                            // Depth goes on Y; X is the calibrated or uncalibrated
                                            // concentration, chosen by ShowCalibratedData.
                                            var dataPoint = new ProfileDataPoint {YValue = pointValue.MotorDepth};
                                            if (_viewModel.ShowCalibratedData)
                                            {
                                                dataPoint.XValue = pointValue.XCalibrated;
                                                // The tooltip rounds concentration to two decimals
                                                // and shortens the name, so "Profile 3" shows as
                                                // "P3".
                                                dataPoint.ToolTip = "Conc: " +Math.Round(pointValue.XCalibrated, 2) + "\nDepth: " + pointValue.MotorDepth + "\nTime: " + pointValue.Time + "\nProfile: P" + profile.ProfileName.Replace("Profile ", "");
                                            }
                                            else
                                            {
                                                dataPoint.XValue = pointValue.XUnCalibrated;
                                                dataPoint.ToolTip = "Conc: " +Math.Round(pointValue.XUnCalibrated, 2) + "\nDepth: " + pointValue.MotorDepth + "\nTime: " + pointValue.Time + "\nProfile: P" + profile.ProfileName.Replace("Profile ", "");
                                            }
                                            // Running extremes over all plotted points, used to
                                            // fit the axes below.
                                            if (dataPoint.YValue <= minDepth)
                                                minDepth = dataPoint.YValue;
                                            if (dataPoint.XValue <= minXvalue)
                                                minXvalue = dataPoint.XValue;
                                            if (dataPoint.YValue >= maxDepth)
                                                maxDepth = dataPoint.YValue;
                                            if (dataPoint.XValue >= maxXvalue)
                                                maxXvalue = dataPoint.XValue;
                                            // The doubled standard deviation is stored on the
                                            // point, e.g. 0.4 becomes 0.8.
                                            dataPoint.StandardDeviation = pointValue.StandardDeviation*2*ZOOM_MULTIPLIER;
                                            profileSeries.DataPoints.Add(dataPoint);
                                        }
                                        lineSeries.Series.Add(profileSeries);
                                    }
                                }
                            }
                        }
                    }
                }

                // The minimum is rounded down and the maximum plus margin is rounded up. For
                // example, depths from 3.2 to 97.5 give a vertical axis from 3 to ceil(99.5) =
                // 100.
                verticalAxis.Minimum = Math.Floor((double)minDepth);
                verticalAxis.Maximum = Math.Ceiling((double)maxDepth + EXTRAGRAPH_SPACE);
                horizontalAxis.Minimum = Math.Floor((double)minXvalue);
                horizontalAxis.Maximum = Math.Ceiling((double)maxXvalue + EXTRAGRAPH_SPACE);
            }

            catch (Exception ex)
            {
                // Any failure while building is logged as a warning rather than rethrown.
                Log.Warn("Failed to update visualize view with data", ex);
            }
        }

        /// <summary>
        /// Creates both depth lines at value 1 on the vertical axis and adds them to the chart. The
        /// invisible line is added last, so it lies on top and receives hits over the thinner red
        /// one. Each call adds two more annotations.
        /// </summary>
        private void PlotZeroDepthLine()
        {
            // A single entry of 2 makes the red line's dashes and gaps each two stroke widths
            // long.
            var pattern = new DoubleCollection();
            pattern.Add(2);
            _releaseMouse = false;
            _transparentZeroDepthLine = new CartesianGridLineAnnotation
            {
                Stroke = Brushes.LightGreen,
                Opacity = 0.0,
                StrokeThickness = 12,
                Axis = verticalAxis,
                Value = 1
            };
            _visibleDepthLine = new CartesianGridLineAnnotation
            {
                Stroke = Brushes.Transparent,
                Opacity = 0.8
            };

            _visibleDepthLine.Stroke = Brushes.Red;
            _visibleDepthLine.StrokeThickness = 4;
            _visibleDepthLine.DashArray = pattern;
            _visibleDepthLine.Axis = verticalAxis;
            _visibleDepthLine.Value = 1;
            _transparentZeroDepthLine.MouseMove += Annotation_MouseMove;
            _transparentZeroDepthLine.MouseLeftButtonDown += Annotation_MouseLeftButtonDown;
            _transparentZeroDepthLine.MouseLeftButtonUp += Annotation_MouseLeftButtonUp;
            lineSeries.Annotations.Add(_visibleDepthLine);
            lineSeries.Annotations.Add(_transparentZeroDepthLine);
            _transparentZeroDepthLine.ReleaseMouseCapture();
            _visibleDepthLine.ReleaseMouseCapture();
            NumericUpDown.Value = _visibleDepthLine.Value as double?;
            NumericInput.Text = _viewModel.ZeroDepthAdjustmentAmount.ToString();
        }


        /// <summary>
        /// Captures the mouse so the drag keeps reporting moves after the pointer leaves the narrow
        /// line, and marks the press handled so it stops bubbling to the chart.
        /// </summary>
        private void Annotation_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _transparentZeroDepthLine.CaptureMouse();
            _releaseMouse = false;
            e.Handled = true;
        }

        /// <summary>
        /// On release, SecondValue (the vertical-axis depth) snaps to the nearest measured depth
        /// across every profile, checked or not. Each difference is truncated to a whole number and
        /// only a strictly smaller one wins, so ties keep the first point found. For example, at
        /// 47.6, depths 45 and 50 both give 2, so 45 is kept. If no point lies within 100000, the
        /// previous depth stays.
        /// </summary>
        private void Annotation_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var positionInControl = e.GetPosition(lineSeries);
            var valuesInControl = lineSeries.ConvertPointToData(positionInControl);
            double d;
            d = (double) valuesInControl.SecondValue;
            _transparentZeroDepthLine.ReleaseMouseCapture();
            _releaseMouse = true;
            long resolution = 100000;
            foreach (SensorChartSeries sensor in _viewModel.DataSeries)
            {
                foreach (SingleProfile profile in sensor.Profiles)
                {
                    foreach (ProfileData dataPoint in profile.Data)
                    {
                        long difference = (long) Math.Abs(dataPoint.MotorDepth - d);
                        if (difference < resolution)
                        {
                            resolution = difference;
                            _currentLineDepth = dataPoint.MotorDepth;
                        }
                    }
                }
            }
            _transparentZeroDepthLine.Value = _currentLineDepth;
            _visibleDepthLine.Value = _currentLineDepth;
            NumericUpDown.Value = _currentLineDepth;
        }

        /// <summary>
        /// While the button is held, each move carries the line to the pointer through
        /// UpdateAnnotation.
        /// </summary>
        private void Annotation_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var positionInControl = e.GetPosition(lineSeries);
                var valuesInControl = lineSeries.ConvertPointToData(positionInControl);
                var xValue = (double)valuesInControl.FirstValue;
                var yValue = (double)valuesInControl.SecondValue;
                this.UpdateAnnotation(sender, xValue, yValue);
            }
            // Once the button has been released, MouseMove drops capture; until then it takes
            // capture back on every move made with the button pressed.
            if (_releaseMouse)
            {
                _transparentZeroDepthLine.ReleaseMouseCapture();
            }
            else if (e.LeftButton == MouseButtonState.Pressed)
            {
                _transparentZeroDepthLine.CaptureMouse();
            }

            e.Handled = true;
        }

        /// <summary>
        /// Moves the sender line along the axis it belongs to (X for the horizontal axis, Y for the
        /// vertical), keeps the red line level with it and mirrors the value into the up-down.
        /// </summary>
        private void UpdateAnnotation(object sender, double x, double y)
        {
            var line = sender as CartesianGridLineAnnotation;
            if (line != null)
            {
                if (Equals(line.Axis, this.lineSeries.HorizontalAxis))
                {
                    line.Value = x;
                    _visibleDepthLine.Value = x;
                }
                else if (Equals(line.Axis, this.lineSeries.VerticalAxis))
                {
                    line.Value = y;
                    _visibleDepthLine.Value = y;
                }
                NumericUpDown.Value = _visibleDepthLine.Value as double?;
                NumericInput.Text = _viewModel.ZeroDepthAdjustmentAmount.ToString();
            }
        }


        #region ConfirmElement
        /// <summary>
        /// Proceeds only when the dialog result is explicitly true. For each checked profile it
        /// records a key and shifts every point's depth down by _currentLineDepth. For example,
        /// with 250 chosen, 300 becomes 50 and 250 becomes 0.
        /// </summary>
        private void OnDepthAdjustmentConfirmed(object sender, WindowClosedEventArgs e)
        {
            if(e.DialogResult != null)
                if ((bool)e.DialogResult)
                {
                    foreach (SensorChartSeries sensor in _viewModel.DataSeries)
                    {
                        foreach (SingleProfile profile in sensor.Profiles)
                        {
                            if (profile.IsChecked)
                            {
                                // The key joins profile Id and sensor Id with a separator, so that
                                // profile 1 on sensor 23 and profile 12 on sensor 3 differ.
                                _viewModel.DepthAdjustedProfiles.Add(profile.Id + "|" + sensor.Sensor.Id.ToString(CultureInfo.InvariantCulture));
                            }
                            foreach (var dataPoint in profile.Data)
                            {
                                if (profile.IsChecked)
                                {
                                    dataPoint.MotorDepth = dataPoint.MotorDepth - _currentLineDepth;
                                }
                            }
                        }
                    }
                    _viewModel.UsingZeroDepth = true;
                    // Adjustments add up: picking 250 and then 100 gives a total of 350, which is
                    // what the comment and NumericInput report.
                    _viewModel.ZeroDepthAdjustmentAmount += _currentLineDepth;
                    _viewModel.AdjustActivityDepths();
                    _viewModel.Model.AddComment(SteadyClock.Now, "The zero depth has been adjusted to " + _viewModel.ZeroDepthAdjustmentAmount + " µm");
                    // After shifting, the chosen depth coincides with zero, so both lines and the
                    // picked depth go back to 0 before the chart is rebuilt.
                    _currentLineDepth = 0;
                    _transparentZeroDepthLine.Value = 0;
                    _visibleDepthLine.Value = 0;
                    // Called directly with null arguments, since the handler ignores its sender
                    // and event args.
                    OnProfileChartChanged(null, null);
                    NumericInput.Text = _viewModel.ZeroDepthAdjustmentAmount.ToString();
                    NumericUpDown.Value = 0;
                    if (_viewModel.ZeroDepthAdjustmentAmount != 0)
                    {
                        ResetZeroDepth.IsEnabled = true;
                        
                    }
                }
        }
        #endregion

        /// <summary>
        /// Asks for confirmation, quoting the depth picked at click time. The dialog is owned by
        /// the active window, and its Closed callback applies the change.
        /// </summary>
        private void AdjustZeroDepth_OnClick(object sender, RoutedEventArgs e)
        {
            RadWindow.Confirm(new DialogParameters
            {
                Content = "You are about to adjust the depth by " + _currentLineDepth + " µm." +
                            "\nThis will affect the Activity view" +
                            "(this depth adjustment is reversible)" +
                            "\n\nProceed?",
                Header = "Adjust depth",
                Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive),
                Closed = OnDepthAdjustmentConfirmed
            });
        }

        /// <summary>
        /// Clears the running amount, the list of adjusted profiles and the zero-depth flag, then
        /// asks the view model to recompute activity depths and re-plot. It disables the reset
        /// button again once the amount is zero.
        /// </summary>
        private void ResetZeroDepth_OnClick(object sender, RoutedEventArgs e)
        {
           _currentLineDepth = 0;
            _transparentZeroDepthLine.Value = 0;
            _visibleDepthLine.Value = 0;
            _viewModel.UsingZeroDepth = false;
            _viewModel.DepthAdjustedProfiles.Clear();
            _viewModel.ZeroDepthAdjustmentAmount = 0;
            _viewModel.AdjustActivityDepths();
            _viewModel.ProfilePlot();
            _viewModel.Model.AddComment(SteadyClock.Now, "The zero depth has been reset");
            NumericInput.CurrentText = _viewModel.ZeroDepthAdjustmentAmount.ToString();
            NumericUpDown.Value = 0;
            if (_viewModel.ZeroDepthAdjustmentAmount == 0)
            {
                ResetZeroDepth.IsEnabled = false;
            }
        }

        /// <summary>
        /// A double-click returns the chart to unzoomed scale with no pan offset.
        /// </summary>
        private void Chart_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            lineSeries.Zoom = new Size(1, 1);
            lineSeries.PanOffset = new Point(0, 0);
        }

        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            var imageExporter = new ImageExporter();
            imageExporter.ExportUiElement(ProfileGrid);
        }

        /// <summary>
        /// The cast to long truncates, so a value of 12.9 stores 12 as the picked depth while the
        /// line itself sits at 12.9. A null value leaves both unchanged, and the red line then
        /// copies the invisible one. NumericInput shows the accumulated adjustment, not the picked
        /// depth.
        /// </summary>
        private void NumericUpDown_OnValueChanged(object sender, RadRangeBaseValueChangedEventArgs e)
        {
            if (NumericUpDown.Value != null)
            {
                _currentLineDepth = (long)NumericUpDown.Value;
                _transparentZeroDepthLine.Value = NumericUpDown.Value;
            }
            _visibleDepthLine.Value = _transparentZeroDepthLine.Value;
            NumericInput.Text = _viewModel.ZeroDepthAdjustmentAmount.ToString();
        }

        /// <summary>
        /// Gives the chart keyboard focus as soon as any mouse button goes down on it, before the
        /// press reaches the elements inside.
        /// </summary>
        private void LineSeries_OnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            lineSeries.Focus();
        }
    }
}
