/*
 * Attached property that lets any WPF element show a tooltip describing a sensor, with the text
 * rebuilt each time the tooltip opens. Setting the property hooks the element's ToolTipOpening and
 * ToolTipClosing events. Opening composes the text from the sensor and the current device that
 * owns it, and closing empties it again.
 */
using System.Linq;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Suite.Device.Interfaces;
using System.Text;

namespace Suite.Device.Plugins
{
    /// Behavior which is assigned for controls which wish to display a tooltip when
    /// the pointer hovers over them. This is based on an article on CodeProject.
    // See https://www.codeproject.com/Articles/837696/Attached-Behavior-for-Dynamic-DataTemplates-in-Wpf
    public class SensorLabelBehavior
    {
        public static readonly DependencyProperty SensorProperty =
            DependencyProperty.RegisterAttached(
                "Sensor", typeof(ISensor), typeof(SensorLabelBehavior),
                new PropertyMetadata(SensorPropertyChanged));

        public static ISensor GetSensor(FrameworkElement element) => element?.GetValue(SensorProperty) as ISensor;

        public static void SetSensor(FrameworkElement element, ISensor value) => element?.SetValue(SensorProperty, value);

        private static void SensorPropertyChanged(DependencyObject target, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Handlers are removed before being added, so setting the property again does not
            // attach them twice; removing a handler that was never added does nothing. A null new
            // value leaves them detached.
            var element = target as FrameworkElement;
            if (element != null)
            {
                // De-register old items
                element.ToolTipOpening  -= OnToolTipOpening;
                element.ToolTipClosing  -= OnToolTipClosing;

                if (eventArgs.NewValue != null)
                {
                    // Initialise
                    element.ToolTip = string.Empty;

                    // The empty ToolTip set above gives the element a non-null tooltip, which WPF
                    // needs before it raises ToolTipOpening.
                    element.ToolTipOpening  += OnToolTipOpening;
                    element.ToolTipClosing  += OnToolTipClosing;
                }
            }
        }

        private static void OnToolTipOpening(object sender, ToolTipEventArgs eventArgs)
        {
            var element = sender as FrameworkElement;
            Trace.Assert(element != null);

            ISensor sensor = GetSensor(element);
            if (sensor != null)
            {
                var sb = new StringBuilder();
                sb.Append("Sensor type: " + sensor.Type.ToString());

                // This picks the first current device whose Sensors holds this same sensor
                // reference. The text starts with the sensor type line, then adds the instrument
                // name and the comment, each on a new line and each skipped when absent.
                var device = CurrentDeviceHolder.CurrentDevices.FirstOrDefault(
                        d => d.Sensors.Any(s => s == sensor)
                    );
                if (device != null)
                {
                    sb.AppendLine();
                    sb.Append("Instrument: " + device.Name);
                }
                if (!string.IsNullOrWhiteSpace(sensor.Comment))
                {
                    sb.AppendLine();
                    sb.Append(sensor.Comment);
                }

                element.ToolTip = sb.ToString();
            }
        }

        private static void OnToolTipClosing(object sender, ToolTipEventArgs eventArgs)
        {
            var element = sender as FrameworkElement;
            Trace.Assert(element != null);

            // The tooltip is reset to an empty string rather than null, so the next hover still
            // raises ToolTipOpening and rebuilds the text from current data.
            element.ToolTip = string.Empty;
        }
    }
}
