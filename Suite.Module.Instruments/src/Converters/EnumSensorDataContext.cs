/*
 * Supplies enum member lists for SensorType, DeviceRange and SensorUnit as bindable item sources.
 * Each list is built by Telerik's EnumDataSource.FromType on the first read of its property and
 * returned from the same field afterwards.
 */
using System.Collections.Generic;
using Suite.Infrastructure.ViewModels;
using Telerik.Windows.Data;
using Suite.Device.Enums;

namespace Suite.Module.Instruments.Converters
{
    public class EnumSensorDataContext : ViewModelBase
    {
        private IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> _sensorTypes;

        public IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> SensorTypes
        {
            get
            {
                // The null check makes only the first read build the list; every later read
                // returns the same instance, so several bindings to one property share one
                // sequence.
                if (_sensorTypes == null)
                {
                    _sensorTypes = EnumDataSource.FromType<SensorType>();
                }
                return _sensorTypes;
            }
        }

        private IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> _sensorRanges;

        public IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> SensorRanges
        {
            get
            {
                if (_sensorRanges == null)
                {
                    _sensorRanges = EnumDataSource.FromType<DeviceRange>();
                }
                return _sensorRanges;
            }
        }


        private IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> _sensorUnits;

        public IEnumerable<Telerik.Windows.Data.EnumMemberViewModel> SensorUnits
        {
            get
            {
                if (_sensorUnits == null)
                {
                    _sensorUnits = EnumDataSource.FromType<SensorUnit>();
                }
                return _sensorUnits;
            }
        }
    }
}
