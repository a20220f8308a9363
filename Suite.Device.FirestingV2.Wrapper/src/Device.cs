using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using FirestingClientLib;

namespace Suite.Device.FirestingV2.Wrapper
{
    /// <summary>
    /// The native side of a Device: its opened port and the function pointer the library calls
    /// with each measurement.
    /// </summary>
    internal unsafe struct NativeDeviceData
    {
        public FirestingClientLib.Device* device;
        public IntPtr measurementCallback;
    }

    public unsafe partial class Device
    {
        internal Device(FirestingClientLib.Device* device)
        {
            nativeData_ = (NativeDeviceData*)Marshal.AllocHGlobal(sizeof(NativeDeviceData));
            nativeData_->device = device;
            nativeMeasurementCallbackDelegate_ = OnMeasurementCompleted;
            nativeData_->measurementCallback = Marshal.GetFunctionPointerForDelegate(nativeMeasurementCallbackDelegate_);
            name_ = device->PortName;
            currentFiberType_ = (FiberType)device->GetRegister(1, RegisterBank.Setting, (int)SettingRegister.FiberType);
        }

        public int ChannelCount {
            get {
                return nativeData_->device->ChannelCount;
            }
        }

        /// <summary>
        /// Serial number of the meter the port belongs to.
        /// </summary>
        public string SerialNumber {
            get {
                return nativeData_->device->SerialNumber.ToString();
            }
        }

        /// <summary>
        /// Measurements include only the enabled channels.
        /// </summary>
        public void EnableChannel(int channelId) {
            ValidateChannelIdArg(channelId);
            nativeData_->device->EnableChannel(channelId);
        }

        public void MeasureAirPressure() {
            nativeData_->device->MeasureAirPressure();
        }

        public void MeasureTemperature() {
            nativeData_->device->MeasureTemperature();
        }

        /// <summary>
        /// Starts a measurement of the enabled channels; MeasurementCompleted brings its records.
        /// </summary>
        public void MeasureAsync() {
            nativeData_->device->MeasureAsync(nativeData_->measurementCallback);
        }

        /// <summary>
        /// Drops the measurement still running, so no MeasurementCompleted follows it.
        /// </summary>
        public void Stop() {
            nativeData_->device->Stop();
        }

        /// <summary>
        /// Takes the channel's phase as the 100 % air saturation point into the calibration
        /// registers, with its temperature and pressure.
        /// </summary>
        public void CalibrateHi(int channelId, int repetitionCount, int restingPeriodDs) {
            ValidateChannelIdArg(channelId);
            nativeData_->device->CalibrateHi(channelId, repetitionCount);
        }

        /// <summary>
        /// Takes the channel's phase as the 0 % point into the calibration registers.
        /// </summary>
        public void CalibrateLo(int channelId, int repetitionCount, int restingPeriodDs) {
            ValidateChannelIdArg(channelId);
            nativeData_->device->CalibrateLo(channelId, repetitionCount);
        }

        /// <summary>
        /// Sets the fibre type the channel measures with.
        /// </summary>
        public void SetSensorCode(int channelId, int sensorCode) {
            SetRegister(channelId, SettingRegister.FiberType, sensorCode);
            currentFiberType_ = (FiberType)sensorCode;
        }

        public int GetRegister(int channelId, CalibrationRegister register) {
            return ReadRegister(channelId, RegisterBank.Calibration, (int)register);
        }

        public int GetRegister(int channelId, ResultRegister register) {
            return ReadRegister(channelId, RegisterBank.Result, (int)register);
        }

        public int GetRegister(int channelId, EepromRegister register) {
            return ReadRegister(channelId, RegisterBank.Eeprom, (int)register);
        }

        public int GetRegister(int channelId, FactoryCalibrationRegister register) {
            return ReadRegister(channelId, RegisterBank.FactoryCalibration, (int)register);
        }

        public int GetRegister(int channelId, FieldCalibrationRegister register) {
            return ReadRegister(channelId, RegisterBank.FieldCalibration, (int)register);
        }

        public void SetRegister(int channelId, SettingRegister register, int value) {
            ValidateChannelIdArg(channelId);
            nativeData_->device->SetRegister(channelId, RegisterBank.Setting, (int)register, value);
        }

        public void SetRegister(int channelId, CalibrationRegister register, int value) {
            ValidateChannelIdArg(channelId);
            nativeData_->device->SetRegister(channelId, RegisterBank.Calibration, (int)register, value);
        }

        private int ReadRegister(int channelId, RegisterBank bank, int index) {
            ValidateChannelIdArg(channelId);
            return nativeData_->device->GetRegister(channelId, bank, index);
        }

        private void ReleaseNativeResources() {
            if (nativeData_ != null) {
                FirestingClientLib.Device.Release(nativeData_->device);
                Marshal.FreeHGlobal((IntPtr)nativeData_);
                nativeData_ = null;
            }
        }
    }

    public unsafe partial class DeviceEnumerator {
        public DeviceEnumerator() {
            manager_ = Manager.Create();
            devices_ = new List<Device>();
        }

        /// <summary>
        /// Opens the ports found: with legacy those of the first-generation meters (one port for
        /// several channels), else those of the Opto-F meters (one port per channel).
        /// </summary>
        public void Enumerate(bool legacy) {
            int count = manager_->Enumerate(legacy);
            var devices = new List<Device>();
            for (int index = 0; index < count; index++) {
                devices.Add(new Device(manager_->GetDevice(index)));
            }
            devices_ = devices;
        }

        private static void DeleteManager(Manager* manager, uint flags) {
            Manager.Destroy(manager);
        }
    }
}
