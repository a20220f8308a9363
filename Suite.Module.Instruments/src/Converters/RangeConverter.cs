/*
 * Ignores the bound value and returns the DeviceRange member list as an item source, built on the
 * first Convert and cached per converter instance; ConvertBack returns its input unchanged.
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
    public class RangeConverter : IValueConverter
    {
        private IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> _sensorRanges;

        public object Convert(object rangesObj, Type targetType,
             object parameter, CultureInfo culture)
        {
            return _sensorRanges ?? (_sensorRanges = EnumDataSource.FromType<DeviceRange>());
        }

        public object ConvertBack(object value, Type targetType,
              object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
