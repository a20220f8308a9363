/*
 * Converts either a list of SensorUnit values into display items or a single SensorUnit into its
 * name. A list yields one EnumMemberViewModel per unit, in list order, carrying the enum name, the
 * boxed unit and its EnumHelper description.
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
    public class SensorUnitConverter : IValueConverter
    {
        /// <summary>
        /// Replaced with a new list on each list conversion; earlier results are not reused.
        /// </summary>
        private IList<EnumMemberViewModel> _sensorUnits;

        public object Convert(object sensorUnitsObj, Type targetType,
             object parameter, CultureInfo culture)
        {
            string sensorUnits = null;
            // Any input that is not an IList<SensorUnit> is unboxed as a SensorUnit, so null
            // throws NullReferenceException and any other type throws InvalidCastException.
            if (sensorUnitsObj is IList<SensorUnit>)
            {
                var sensorUnitsTypes = (IList<SensorUnit>)sensorUnitsObj;
                if (sensorUnitsTypes != null)
                {
                    _sensorUnits = new List<EnumMemberViewModel>();
                    foreach (var sensorUnitsType in sensorUnitsTypes)
                    {
                        var name = sensorUnitsType.ToString();
                        var sensorUnit = sensorUnitsType;
                        var unitDescription = EnumHelper<SensorUnit>.GetEnumDescription(sensorUnit.ToString());

                        var sensorValue = new EnumMemberViewModel();
                        sensorValue.Name = name;
                        sensorValue.Value = sensorUnit;
                        sensorValue.Description = unitDescription;
                        _sensorUnits.Add(sensorValue);
                    }

                    return _sensorUnits;
                }
            }
            else
            {
                // Returns the enum name, not its description.
                sensorUnits = ((SensorUnit)sensorUnitsObj).ToString(); 
            }

            return sensorUnits;
        }

        public object ConvertBack(object value, Type targetType,
              object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
