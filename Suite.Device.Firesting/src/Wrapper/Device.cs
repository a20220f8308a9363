/*
 * Gives first-generation meters, which carry several channels on one port, their own register
 * names and calls on top of the Opto-F wrapper device. Each enum value equals the wrapper register
 * number it stands for, so every call casts the enum straight across and forwards it, with the
 * channel, to the wrapped device. Measuring, enabling channels and stopping pass through
 * unchanged, so the wrapped device's channel checks and order of calls apply here as well.
 */
using TelvaLio.OptodeSupport;
using V2 = Suite.Device.FirestingV2.Wrapper;

namespace Suite.Device.Firesting.Wrapper
{
    /// <summary>
    /// Setting registers of a first-generation meter, numbered as the meter stores them; those the
    /// Opto-F wrapper also names share its numbers.
    /// </summary>
    public enum SettingRegister
    {
        OperationTemperatureSource = (int)V2.SettingRegister.Temperature,
        OperationAirPressureSource = (int)V2.SettingRegister.Pressure,
        Period = (int)V2.SettingRegister.Period,
        LightIntensity = (int)V2.SettingRegister.LedIntensity,
        /// <summary>
        /// From here on the registers have no wrapper name, and the casts in SetRegister pass them
        /// through as plain numbers, 10 to 15.
        /// </summary>
        LightFreqFactor = 10,
        LightFreqBase = 11,
        LightScalingCycleCount = 12,
        LightMeasurementDelay = 13,
        TemperatureScalingCycleCount = 14,
        Interval = 15
    }

    /// <summary>
    /// PhaseLO and PhaseHI hold the phases of the 0 % and 100 % points (m°), BackgroundHI the
    /// oxygen content of the 100 % point's air (thousandths of a percent).
    /// </summary>
    public enum CalibrationRegister
    {
        PhaseLO = (int)V2.CalibrationRegister.DPHI0,
        PhaseHI = (int)V2.CalibrationRegister.DPHI100,
        BackgroundHI = (int)V2.CalibrationRegister.PercentO2,
        /// <summary>
        /// Has no wrapper name, so it is read and written as register 9 of the calibration bank.
        /// </summary>
        BackgroundLO = 9
    }

    public enum ResultRegister
    {
        TotalAirPressure = (int)V2.ResultRegister.Pressure
    }

    /// <summary>
    /// A first-generation meter: several channels on one port, reached through the same client
    /// library as the Opto-F meters.
    /// </summary>
    public class Device
    {
        /// <summary>
        /// The one wrapped device, and every member below reads from or calls through it.
        /// </summary>
        private readonly V2.Device _device;

        public Device(V2.Device device)
        {
            _device = device;
        }

        public string Name
        {
            get { return _device.Name; }
        }

        public int ChannelCount
        {
            get { return _device.ChannelCount; }
        }

        /// <summary>
        /// Adding or removing a handler acts on the wrapped device's own event, so that device
        /// calls the handler, and the handler must be removed with the same delegate.
        /// </summary>
        public event V2.Device.MeasurementCompletedDelegate MeasurementCompleted
        {
            add { _device.MeasurementCompleted += value; }
            remove { _device.MeasurementCompleted -= value; }
        }

        public void EnableChannel(int channel)
        {
            _device.EnableChannel(channel);
        }

        /// <summary>
        /// Takes the register before the channel, unlike GetRegister and the wrapped device, which
        /// both take the channel first.
        /// </summary>
        public void SetRegister(SettingRegister register, int channel, int value)
        {
            _device.SetRegister(channel, (V2.SettingRegister)register, value);
        }

        public void SetRegister(CalibrationRegister register, int channel, int value)
        {
            _device.SetRegister(channel, (V2.CalibrationRegister)register, value);
        }

        public int GetRegister(int channel, CalibrationRegister register)
        {
            return _device.GetRegister(channel, (V2.CalibrationRegister)register);
        }

        public int GetRegister(int channel, ResultRegister register)
        {
            return _device.GetRegister(channel, (V2.ResultRegister)register);
        }

        public void MeasureAirPressure()
        {
            _device.MeasureAirPressure();
        }

        public void MeasureTemperature()
        {
            _device.MeasureTemperature();
        }

        public void MeasureAsync()
        {
            _device.MeasureAsync();
        }

        public void Stop()
        {
            _device.Stop();
        }

        public void CalibrateHi(int channel, int repetitionCount, int restingPeriodDs)
        {
            _device.CalibrateHi(channel, repetitionCount, restingPeriodDs);
        }

        public void CalibrateLo(int channel, int repetitionCount, int restingPeriodDs)
        {
            _device.CalibrateLo(channel, repetitionCount, restingPeriodDs);
        }

        public void SetSensorCode(int channel, int sensorCode)
        {
            _device.SetSensorCode(channel, sensorCode);
        }

        /// <summary>
        /// Checks the code without asking the meter; SetSensorCode forwards its code without this
        /// check.
        /// </summary>
        public bool IsValidSensorCode(int sensorCode)
        {
            return SensorCodeValidate.IsValidSensorCode(sensorCode);
        }
    }
}
