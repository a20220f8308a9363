/*
 * Draws sensor profiles on a Telerik chart and rebuilds every series whenever the view model
 * raises UpdateChartChanged. The constructor sets the culture and attaches drag handling to the
 * chart. Initialized takes the view model from DataContext and subscribes to that event. Each
 * event clears the chart, adds one solid series per visible, enabled measurement and then one
 * dashed series per checked older profile, with GetDataPoint building every point and its tooltip.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Suite.Module.Profiling.Models;
using Suite.Module.Profiling.ViewModels;
using Suite.Module.Common.Utils;
using Suite.Utilities;
using System.Globalization;
using System.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.Profiling.Views
{
    // ReSharper disable RedundantExtendsListEntry

    /// <summary>
    /// The profiling view.
    /// </summary>
    public partial class ProfilingView : UserControl
    {

        /// <summary>
        /// zit de viewmodel
        /// </summary>
        private ProfilingViewModel _viewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilingView"/> class.
        /// </summary>
        public ProfilingView()
        {
            // Invariant culture is set on the whole thread, so doubles joined into tooltip strings
            // use '.' as the decimal separator whatever the machine locale.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            // Must run before the loop below, because lineSeries and the template series are
            // created here from the XAML.
            this.InitializeComponent();

            // Activate dragging         
            ChartPanAndZoomBehavior panAndZoomBehavior = new ChartPanAndZoomBehavior();

            // first look if the first chart has already an pan and zoom behavior
            foreach (var behavior in this.lineSeries.Behaviors)
            {
                // A pan and zoom behavior already declared on the chart replaces the fresh one; if
                // there are several, the last one found wins.
                if (behavior is ChartPanAndZoomBehavior)
                {
                    panAndZoomBehavior = behavior as ChartPanAndZoomBehavior;
                }
            }

            GraphDragger draggerForGraph = new GraphDragger(this.lineSeries);
            draggerForGraph.ActivateTelerikDragging(panAndZoomBehavior, this.contextMenu);
        }


        /// <summary>
        /// Takes the view model from the data context and listens for chart updates
        /// </summary>
        private void UserControl_Initialized(object sender, EventArgs e)
        {
            // The direct cast throws if DataContext holds another type; if it is null, nothing
            // subscribes and this view never draws any series.
            _viewModel = (ProfilingViewModel)DataContext;

            if (_viewModel != null)
            {
                _viewModel.UpdateChartChanged += ViewModelOnUpdateChartChanged;
            }
        }

        /// <summary>
        /// Clearing first keeps repeated events from stacking duplicate series; current
        /// measurements are added before older profiles.
        /// </summary>
        private void ViewModelOnUpdateChartChanged(object sender, EventArgs eventArgs)
        {
            // first clear the chart
            this.lineSeries.Series.Clear();

            this.VisualizeCurrentMeasuringProfile();
            this.VisualizeOlderProfiles();
        }

        private void VisualizeCurrentMeasuringProfile()
        {
            foreach (var dataMeasurement in _viewModel.DataMeasurements)
            {
                // Measurements that are hidden or disabled get no series at all.
                if (dataMeasurement.IsVisible && dataMeasurement.IsEnabled)
                {

                    // Axes, point template, bindings and thickness are copied from the template
                    // series serie, so every new series shares its axes; only the stroke comes
                    // from the measurement.
                    var newSeries = new ScatterLineSeries
                    {
                        VerticalAxis = this.serie.VerticalAxis,
                        HorizontalAxis = this.serie.HorizontalAxis,
                        PointTemplate = this.serie.PointTemplate,
                        Stroke = dataMeasurement.Color,
                        XValueBinding = this.serie.XValueBinding,
                        YValueBinding = this.serie.YValueBinding,
                        ItemsSource = this.serie.ItemsSource,
                        StrokeThickness = this.serie.StrokeThickness,

                    };

                    // Unlike the older profiles, the brush is not cloned here, so the opacity is
                    // set on the measurement's own Color instance.
                    newSeries.Stroke.Opacity = 1;

                    // Locking LineData only keeps out writers that lock the same collection while
                    // this loop enumerates it.
                    lock (dataMeasurement.LineData)
                    {
                        // The label is rewritten for each point with the same value, so an empty
                        // LineData leaves the label unchanged and still adds an empty series.
                        // Points get an empty label and a new SingleProfile.
                        foreach (var profileData in dataMeasurement.LineData)
                        {
                            if (this._viewModel.ShowCalibratedData)
                            {
                                dataMeasurement.Label = dataMeasurement.SensorName + "(" + dataMeasurement.SensorUnit + ")";
                            }
                            else
                            {
                                // Uncalibrated mode shows the sensor's raw unit instead of
                                // SensorUnit.
                                dataMeasurement.Label = dataMeasurement.SensorName + "(" + dataMeasurement.Sensor.RawUnit.ToString() + ")";
                            }
                                // now add the data
                            newSeries.DataPoints.Add(GetDataPoint(
                          new SingleProfile(), profileData, ""));
                        }
                    }

                    this.lineSeries.Series.Add(newSeries);
                }
            }
        }

        private void VisualizeOlderProfiles()
        {
            // Older profiles are drawn for every measurement, whatever its IsVisible or IsEnabled
            // state.
            foreach (var dataMeasurement in _viewModel.DataMeasurements)
            {
                // check the oldprofiles
                foreach (var oldProfile in dataMeasurement.Profiles)
                {
                    // only if it is checked
                    if (oldProfile.IsChecked)
                    {
                        var profileBrush = oldProfile.Color;
                        // Cloning gives this series its own brush, and a clone of a frozen WPF
                        // brush is not frozen, so later changes leave the profile's Color
                        // untouched.
                        profileBrush = profileBrush.Clone();

                        // Settings come from the template series seriesOld; the dash array sets
                        // older profiles apart from the solid current lines.
                        var series = new ScatterLineSeries
                        {
                            VerticalAxis = this.seriesOld.VerticalAxis,
                            HorizontalAxis = this.seriesOld.HorizontalAxis,
                            PointTemplate = this.seriesOld.PointTemplate,
                            Stroke = profileBrush,
                            XValueBinding = this.seriesOld.XValueBinding,
                            YValueBinding = this.seriesOld.YValueBinding,
                            ItemsSource = this.seriesOld.ItemsSource,
                            StrokeThickness = this.seriesOld.StrokeThickness,
                            DashArray = new DoubleCollection { 3 },
                        };

                        foreach (var profileData in oldProfile.Data)
                        {
                            // Each point carries the profile's ProfileText as its label.
                            series.DataPoints.Add(GetDataPoint(oldProfile, profileData, oldProfile.ProfileText));
                        }

                        this.lineSeries.Series.Add(series);
                    }
                }
            }
        }

        /// <summary>
        /// Y is always MotorDepth, and X is the calibrated or uncalibrated value. For example,
        /// XCalibrated 12.3456 with ProfileName "Profile 3" gives "Conc: 12.35" and "Profile: P3";
        /// a name without that prefix, such as "Run 3", gives "Profile: PRun 3".
        /// </summary>
        private ProfileDataPoint GetDataPoint(SingleProfile profile, ProfileData profileData, string labelName)
        {
            var dataPoint = new ProfileDataPoint
            {
                YValue = profileData.MotorDepth,
                Label = labelName
            };

            if (_viewModel.ShowCalibratedData)
            {
                dataPoint.XValue = profileData.XCalibrated;
                // An empty or null profile name leaves out the Profile line of the tooltip.
                if (string.IsNullOrEmpty(profile.ProfileName))
                {
                    dataPoint.ToolTip = "Conc: " + Math.Round(profileData.XCalibrated, 2) + "\nDepth: " + profileData.MotorDepth + "\nTime: " + profileData.Time;
                }
                else
                {
                    dataPoint.ToolTip = "Conc: " + Math.Round(profileData.XCalibrated, 2) + "\nDepth: " + profileData.MotorDepth + "\nTime: " + profileData.Time + "\nProfile: P" +
                                        profile.ProfileName.Replace("Profile ", "");
                }
            }
            else
            {
                dataPoint.XValue = profileData.XUnCalibrated;
                if (string.IsNullOrEmpty(profile.ProfileName))
                {
                    dataPoint.ToolTip = "Conc: " + Math.Round(profileData.XUnCalibrated, 2) + "\nDepth: " + profileData.MotorDepth + "\nTime: " + profileData.Time;
                }
                else
                {
                    dataPoint.ToolTip = "Conc: " + Math.Round(profileData.XUnCalibrated, 2) + "\nDepth: " + profileData.MotorDepth + "\nTime: " + profileData.Time + "\nProfile: P" +
                                        profile.ProfileName.Replace("Profile ", "");
                }
            }
            return dataPoint;
        }

        /// <summary>
        /// A double click resets the zoom to default
        /// </summary>
        private void Chart_OnMouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A zoom of 1 by 1 and a zero pan offset put the chart back to its unzoomed, unpanned
            // view.
            this.lineSeries.Zoom = new Size(1, 1);
            this.lineSeries.PanOffset = new Point(0, 0);
        }

        /// <summary>
        /// Handles the Click event of the ExportAsImage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs" /> instance containing the event data.</param>
        private void ExportAsImageClick(object sender, RoutedEventArgs e)
        {
            // The element named ProfilingGrid is handed over; ImageExporter decides how and where
            // it is saved.
            var iml = new ImageExporter();
            iml.ExportUiElement(this.ProfilingGrid);
        }
    }
}
