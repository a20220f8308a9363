/*
 * Holds one channel's displayed state and its settings behind change notification. Display
 * properties only notify. Setting properties also compare the old and new value, and when
 * UpdateToSensor is on they push the channel's whole configuration out. LoadedFromSuite decides
 * the route: the suite messenger, or the data service given to the constructor, which is skipped
 * when none was given.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Suite.Device.Enums;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.BriteZa.Dashboard.Services;

namespace Suite.Module.BriteZa.Dashboard.Models
{
    /// <summary>
    /// One amplifier channel on the dashboard: its sensor, the latest value and the channel's
    /// settings. While UpdateToSensor is set, a change of a setting goes to the channel: in the
    /// suite as a MsgSelectedBriteZaSensorSettingsChanged that the sensor's calibration view
    /// applies, standing alone through the BriteZa service.
    /// </summary>
    public class DeviceModel : INotifyPropertyChanged
    {
        private readonly DataService _dataService;

        /// <summary>
        /// Backing fields of the channel settings; every one except _salinity is written through
        /// SetSetting.
        /// </summary>
        private int _polarisation, _preAmpRange, _offset, _stoxOnTime, _stoxOffTime, _salinity;
        private float _aNumber;
        private bool _useStox, _useAnalogOut, _useAnalogOutCalibrated, _analogOutputPressureCal, _analogOutputTemperatureCal,
            _useTemperatureCompensation, _useTemperatureCompensationSolubility, _channelIsActive, _displayChannelConfig, _settingsDisplayMode;
        private double _analogOutputSlope, _analogOutputOffset, _deviceValue;
        private string _deviceName, _deviceValueUnit;

        /// <summary>
        /// Public field behind LoadedFromSuite; writing it directly skips the change notification.
        /// </summary>
        public bool loadedFromSuite;

        public DeviceModel(DataService _dataService = null)
        {
            this._dataService = _dataService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checked on every settings change. Keep it false while filling the model from stored or
        /// device values, or each assignment sends the whole configuration once.
        /// </summary>
        public bool UpdateToSensor { get; set; }
        public bool IsNew { get; set; }

        public bool LoadedFromSuite
        {
            get => loadedFromSuite;
            set => Set(ref loadedFromSuite, value);
        }

        public int ChannelNumber { get; set; }
        public string DeviceSerial { get; set; }
        public string SensorSerial { get; set; }
        public string DeviceSensorSerial { get; set; }
        public string DeviceSensorFitting { get; set; }
        public string DeviceParentName { get; set; }
        public int SensorSize { get; set; }
        public int SensorFitting { get; set; }
        public BriteZaCommonSettingSensorType SensorType { get; set; }
        public SensorType Type { get; set; }
        public CalibrationType CalibrationType { get; set; }
        public BriteZaChannel BriteZaChannelType { get; set; }
        public BriteZaOptodeSensorTypes OptodeType { get; set; }
        public BriteZaTemperatureSensorTypes TemperatureType { get; set; }
        public bool IsStoxSensor { get; set; }
        public float ANumberFactory { get; set; }
        public bool DisplayOptionsInLoadedExperiment { get; set; }

        public string DeviceName { get => _deviceName; set => Set(ref _deviceName, value); }
        public double DeviceValue { get => _deviceValue; set => Set(ref _deviceValue, value); }
        public string DeviceValueUnit { get => _deviceValueUnit; set => Set(ref _deviceValueUnit, value); }
        public bool ChannelIsActive { get => _channelIsActive; set => Set(ref _channelIsActive, value); }
        public bool DisplayChannelConfig { get => _displayChannelConfig; set => Set(ref _displayChannelConfig, value); }
        public bool SettingsDisplayMode { get => _settingsDisplayMode; set => Set(ref _settingsDisplayMode, value); }

        public int Polarisation { get => _polarisation; set => SetSetting(ref _polarisation, value); }
        /// <summary>
        /// The pre-amplifier's range, one below its gain code.
        /// </summary>
        public int PreAmpRange { get => _preAmpRange; set => SetSetting(ref _preAmpRange, value); }
        public float ANumber { get => _aNumber; set => SetSetting(ref _aNumber, value); }
        public int Offset { get => _offset; set => SetSetting(ref _offset, value); }
        public bool UseStox { get => _useStox; set => SetSetting(ref _useStox, value); }
        public int StoxOnTime { get => _stoxOnTime; set => SetSetting(ref _stoxOnTime, value); }
        public int StoxOffTime { get => _stoxOffTime; set => SetSetting(ref _stoxOffTime, value); }
        public bool UseAnalogOut { get => _useAnalogOut; set => SetSetting(ref _useAnalogOut, value); }
        public bool UseAnalogOutCalibrated { get => _useAnalogOutCalibrated; set => SetSetting(ref _useAnalogOutCalibrated, value); }
        public double AnalogOutputSlope { get => _analogOutputSlope; set => SetSetting(ref _analogOutputSlope, value); }
        public double AnalogOutputOffset { get => _analogOutputOffset; set => SetSetting(ref _analogOutputOffset, value); }
        public bool AnalogOutputPressureCal { get => _analogOutputPressureCal; set => SetSetting(ref _analogOutputPressureCal, value); }
        public bool AnalogOutputTemperatureCal { get => _analogOutputTemperatureCal; set => SetSetting(ref _analogOutputTemperatureCal, value); }
        public bool UseTemperatureCompensation { get => _useTemperatureCompensation; set => SetSetting(ref _useTemperatureCompensation, value); }
        public bool UseTemperatureCompensationSolubility { get => _useTemperatureCompensationSolubility; set => SetSetting(ref _useTemperatureCompensationSolubility, value); }
        /// <summary>
        /// Salinity uses Set, so a change notifies the view but never reaches the channel.
        /// </summary>
        public int Salinity { get => _salinity; set => Set(ref _salinity, value); }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value is unchanged; the
        /// caller's member name becomes the property name.
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        private void SetSetting<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            // Compared before assigning, because afterwards the field and the value are always
            // equal.
            var changed = !EqualityComparer<T>.Default.Equals(field, value);
            Set(ref field, value, property);
            // An unchanged value sends nothing; setting Offset from 5 to 5, for example, only
            // notifies.
            if (changed && UpdateToSensor)
            {
                SendSettings();
            }
        }

        /// <summary>
        /// Sends every setting at once, not only the changed one, so the receiver always gets a
        /// complete configuration.
        /// </summary>
        private void SendSettings()
        {
            if (LoadedFromSuite)
            {
                // Goes out through the resolved messenger without SensorSerial. The UpdateToSensor
                // argument is always true here, because SendSettings runs only when it is set.
                // PreAmpRange + 1 turns the range into the gain code, so range 2 is sent as 3.
                DependencyResolver.Instance.Get<IAppInfrastructure>().Messenger.Send(new MsgSelectedBriteZaSensorSettingsChanged(DeviceSerial, ChannelNumber,
                    UseStox, StoxOnTime, StoxOffTime, Polarisation, PreAmpRange + 1, UseAnalogOut, UseTemperatureCompensation, ANumber, Offset, UpdateToSensor,
                    UseAnalogOutCalibrated, AnalogOutputOffset, AnalogOutputSlope, AnalogOutputTemperatureCal, AnalogOutputPressureCal, UseTemperatureCompensationSolubility));
            }
            else
            {
                // Without a data service, nothing is sent in this mode.
                _dataService?.SetBriteZaConfiguration(DeviceSerial, SensorSerial, ChannelNumber, UseStox, StoxOnTime, StoxOffTime, Polarisation, PreAmpRange + 1,
                    UseAnalogOut, UseTemperatureCompensation, ANumber, Offset, UseAnalogOutCalibrated, AnalogOutputOffset, AnalogOutputSlope,
                    AnalogOutputTemperatureCal, AnalogOutputPressureCal, UseTemperatureCompensationSolubility);
            }
        }
    }
}
