/*
 * Chooses LightSensorTemplate for items that wrap a light sensor. Every other item gets
 * SensorTemplate, including a null item or one with no sensor.
 */
using System.Windows;
using System.Windows.Controls;
using Suite.Device.Enums;
using Suite.Module.Sensors.ViewModels;

namespace Suite.Module.Sensors.Selectors
{
    class SensorTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SensorTemplate { get; set; }
        public DataTemplate LightSensorTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items must be SensorViewModel or null, because the direct cast throws for any other
            // type.
            var data = (SensorViewModel) item;
            return data?.Sensor != null && data.Sensor.Type == SensorType.Light ? LightSensorTemplate : SensorTemplate;
        }
    }
}
