using Suite.Module.Calibration.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Suite.Device.Enums;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;

namespace Suite.Module.Calibration.Selectors
{
    /// <summary>  
    /// Takes care of sensortemplateselection.  
    /// </summary>  
    internal class SensorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets primary sensor template
        /// </summary>
        public DataTemplate SensorTemplate { get; set; }

        /// <summary>
        /// Gets or sets light sensor template.
        /// </summary>
        public DataTemplate LightSensorTemplate { get; set; }

        /// <summary>
        /// Gets or sets firesting sensor template.
        /// </summary>
        public DataTemplate FirestingSensorTemplate { get; set; }

        /// <summary>
        /// Gets or sets firesting temperture sensor template.
        /// </summary>
        public DataTemplate FirestingTemperatureSensorTemplate { get; set; }

        /// <summary>
        /// Gets or sets expression calibration template.
        /// </summary>
        public DataTemplate ExpressionCalibrationTemplate { get; set; }

        /// <summary>
        /// Gets or sets unianp sensor template.
        /// </summary>
        public DataTemplate BriteZaSensorTemplate { get; set; }

        /// <summary>
        /// Selector method.
        /// </summary>
        /// <param name="item">The calibration view model.</param>
        /// <param name="container"> The data-bound object. </param>
        /// <returns>Gives fitting template to DataTemplateSelector => UserControl.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // A direct cast, so any item that is not an ACalibrationViewModel throws here instead
            // of reaching the null check.
            ACalibrationViewModel viewModel = (ACalibrationViewModel)item;

            if (viewModel != null)
            {
                // Sensor kind is checked before calibration type, so an NLight sensor gets the
                // light template whatever its calibration.
                if (viewModel.Sensor.Type == SensorType.Light)
                {
                    return this.LightSensorTemplate;
                }
                else if (viewModel.Sensor.Type == SensorType.O2)
                {

                    // Matches the exact type only, so a class derived from SwBriteZaMmmSensor falls
                    // through to the temperature template.
                    if (viewModel.Sensor.GetType() == typeof(SwBriteZaMmmSensor))
                    {
                        // A BriteZa sensor whose temperature type is known still ends up with the
                        // temperature template below.
                        if ((viewModel.Sensor as SwBriteZaMmmSensor).TemperatureType == BriteZaTemperatureSensorTypes.None)
                        {
                            return this.BriteZaSensorTemplate;
                        }
                    }
                    else if (viewModel.GetType() == typeof(SensorNCalibrationViewModel))
                    {
                        // Only these two device types get the primary template; other devices fall
                        // through to the temperature template.
                        if (viewModel.SensorDeviceType == Device.Enums.DeviceType.Ndis || viewModel.SensorDeviceType == Device.Enums.DeviceType.NdisSensor) 
                        {
                            return this.SensorTemplate;
                        }
                    }
                    // Every optical optode not matched above, including a
                    // SensorNCalibrationViewModel on another device, lands here.
                    return this.FirestingTemperatureSensorTemplate;
                }
                else if (viewModel.Sensor.CalibrationType == CalibrationType.Temperature)
                {
                    return this.FirestingTemperatureSensorTemplate;
                }
                else if (viewModel.Sensor.CalibrationType == CalibrationType.Standard)
                {
                    return this.FirestingSensorTemplate;
                }
                else if (viewModel.Sensor.CalibrationType == CalibrationType.Expression)
                {
                    return this.ExpressionCalibrationTemplate;
                }
                else if (viewModel.Sensor.CalibrationType == CalibrationType.TriPoint)
                {
                    // Within TriPoint calibration, only the gas-phase temperature sensor uses the
                    // temperature template.
                    if (viewModel.Sensor.Type == SensorType.Temperature)
                    {
                        return this.FirestingTemperatureSensorTemplate;
                    }
                    return this.BriteZaSensorTemplate;
                }
            }

            // Reached for a null item and for any calibration type not listed above.
            return this.SensorTemplate;
        }
    }
}
