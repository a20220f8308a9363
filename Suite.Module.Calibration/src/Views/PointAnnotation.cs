using System.Timers;
using System.Windows;
using System.Windows.Input;
using Suite.Device;
using Telerik.Charting;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ChartView;

namespace Suite.Module.Calibration.Views
{
    /// <summary>
    /// The delete button of a calibration point clicked in a chart: shown beside the point, with
    /// the once-a-second timer that the chart's view closes it with.
    /// </summary>
    internal static class PointAnnotation
    {
        /// <summary>
        /// Shows the button of the clicked point's template (sender) and gives the calibration
        /// point it stands for.
        /// </summary>
        public static CalibrationPoint Show(object sender, RadCartesianChart chart, DataTemplate button, ref CartesianCustomAnnotation annotation, ref Timer timer,
            MouseEventHandler enter, MouseEventHandler leave, ElapsedEventHandler tick)
        {
            var dataPoint = (ScatterDataPoint)((FrameworkElement)sender).DataContext;
            if (annotation == null)
            {
                annotation = new CartesianCustomAnnotation();
                annotation.MouseEnter += enter;
                chart.Annotations.Add(annotation);
                timer = new Timer(1000);
                timer.Elapsed += tick;
            }
            annotation.MouseLeave -= leave;
            annotation.MouseLeave += leave;
            annotation.HorizontalValue = dataPoint.XValue;
            annotation.VerticalValue = dataPoint.YValue;
            annotation.Content = button.LoadContent();
            timer.Start();
            return dataPoint.DataItem as CalibrationPoint;
        }
    }
}
