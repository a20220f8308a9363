/*
 * Returns the SensorType member list for any bound value, cached after the first Convert. Also
 * declares a plain EnumMemberViewModel holding a name, a value and a description.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using Suite.Device.Enums;
using Suite.Utilities.Helpers;
using Telerik.Windows.Data;

namespace Suite.Module.Instruments.Converters
{
    public class SensorTypeConverter : IValueConverter
    {
        private IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> _sensorTypes;

        public object Convert(object sensorType, Type targetType,
             object parameter, CultureInfo culture)
        {
            return _sensorTypes ?? (_sensorTypes = EnumDataSource.FromType<SensorType>());
        }

        public object ConvertBack(object value, Type targetType,
              object parameter, CultureInfo culture)
        {
            return value;
        }
    }
    /// <summary>
    /// Inside this namespace the unqualified name EnumMemberViewModel binds to this class, not to
    /// Telerik's, so the Telerik type has to be written fully qualified where it is meant.
    /// </summary>
    public class EnumMemberViewModel
    {
        public string Name { get; set; }
        public object Value { get; set; }
        public string Description { get; set; }
    }
}
