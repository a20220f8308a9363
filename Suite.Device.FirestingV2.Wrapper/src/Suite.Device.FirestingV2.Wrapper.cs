/*
 * Managed types over a native measurement library. A Device receives native measurement callbacks
 * as a pointer to a block of fixed-size per-channel records plus a channel count, copies each
 * record into an immutable Measurement, and raises MeasurementCompleted with the whole array. A
 * DeviceEnumerator owns a native manager pointer and exposes a device collection. Both classes
 * release native resources through the standard Dispose pattern, and the enums name register
 * indexes by explicit integer values.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Suite.Device.FirestingV2.Wrapper
{
  public unsafe class Constants
  {
    public Constants()
      : base()
    {
    }
    public static int TEMPERATURE_EXTERNAL = -300000;
    public static int TEMPERATURE_INTERNAL = -299999;
    public static int PRESSURE_INTERNAL = -1;
  }
}
namespace Suite.Device.FirestingV2.Wrapper
{
  /// <summary>
  /// Immutable snapshot of one channel's readings. Its fields are set only by the constructor and
  /// exposed through read-only properties.
  /// </summary>
  public unsafe class Measurement
  {
    private int channelId_;
    private int status_;
    private int dphi_;
    private int oxygenUMolar_;
    private int oxygenMBar_;
    private int oxygenAirSaturation_;
    private int airSaturation_;
    private int externalTemperature_;
    private int internalTemperature_;
    private int signalIntensity_;
    private int ambientLight_;
    private int pressure_;
    private int humidity_;
    private int adcInput_;
    private int oxygenPercentage_;
    /// <summary>
    /// Parameter order must match the order of the fourteen ints read from each native record in
    /// OnMeasurementCompleted, because arguments are passed positionally. Swapping two parameters
    /// silently swaps the values they receive.
    /// </summary>
    public Measurement(int channelId, int status, int dphi, int oxygenUMolar, int oxygenMBar, int oxygenAirSaturation, int externalTemperature, int internalTemperature, int signalIntensity, int ambientLight, int pressure, int humidity, int adcInput, int oxygenPercentage)
      : base()
    {
      channelId_ = channelId;
      status_ = status;
      dphi_ = dphi;
      oxygenUMolar_ = oxygenUMolar;
      oxygenMBar_ = oxygenMBar;
      oxygenAirSaturation_ = oxygenAirSaturation;
      externalTemperature_ = externalTemperature;
      internalTemperature_ = internalTemperature;
      signalIntensity_ = signalIntensity;
      ambientLight_ = ambientLight;
      pressure_ = pressure;
      humidity_ = humidity;
      adcInput_ = adcInput;
      oxygenPercentage_ = oxygenPercentage;
    }
    public int ChannelId
    {
      get
      {
        return channelId_;
      }
    }
    public int Status
    {
      get
      {
        return status_;
      }
    }
    public int Dphi
    {
      get
      {
        return dphi_;
      }
    }
    public int OxygenUMolar
    {
      get
      {
        return oxygenUMolar_;
      }
    }
    public int OxygenMBar
    {
      get
      {
        return oxygenMBar_;
      }
    }
    public int OxygenAirSaturation
    {
      get
      {
        return oxygenAirSaturation_;
      }
    }
    public int ExternalTemperature
    {
      get
      {
        return externalTemperature_;
      }
    }
    public int InternalTemperature
    {
      get
      {
        return internalTemperature_;
      }
    }
    public int SignalIntensity
    {
      get
      {
        return signalIntensity_;
      }
    }
    public int AmbientLight
    {
      get
      {
        return ambientLight_;
      }
    }
    public int Pressure
    {
      get
      {
        return pressure_;
      }
    }
    public int Humidity
    {
      get
      {
        return humidity_;
      }
    }
    public int AdcInput
    {
      get
      {
        return adcInput_;
      }
    }
    public int OxygenPercentage
    {
      get
      {
        return oxygenPercentage_;
      }
    }
  }
}
namespace Suite.Device.FirestingV2.Wrapper
{
  /// <summary>
  /// Holds the caller's array by reference without copying it, so every subscriber shares and can
  /// modify the same Measurement array.
  /// </summary>
  public unsafe class MeasurementEventArgs : System.EventArgs
  {
    private Measurement[] measurements_;
    public MeasurementEventArgs(Measurement[] measurements)
      : base()
    {
      measurements_ = measurements;
    }
    public Measurement[] Measurements
    {
      get
      {
        return measurements_;
      }
    }
  }
}
namespace Suite.Device.FirestingV2.Wrapper {
    public unsafe partial class Device : IDisposable {
        public delegate void MeasurementCompletedDelegate(MeasurementEventArgs eventArgs);

        /// <summary>
        /// Receives a pointer to the first of channelCount consecutive native records.
        /// </summary>
        private delegate void NativeMeasurementCallbackDelegate(FirestingClientLib.Measurement* measurement, int channelCount);

        /// <summary>
        /// Backing field for MeasurementCompleted. It is null when nobody is subscribed.
        /// </summary>
        private MeasurementCompletedDelegate _MeasurementCompleted;

        private string name_;

        private NativeDeviceData* nativeData_;

        private NativeMeasurementCallbackDelegate nativeMeasurementCallbackDelegate_;

        /// <summary>
        /// Returned unchanged by GetFiberType.
        /// </summary>
        private FiberType currentFiberType_;

        public FiberType GetFiberType() {
            return this.currentFiberType_;
        }

        public string Name {
            get {
                return name_;
            }
        }

        /// <summary>
        /// Both accessors lock on this instance. Delegate.Combine and Delegate.Remove each build a
        /// new delegate rather than changing the old one, so a reader holding the previous value is
        /// unaffected.
        /// </summary>
        public event MeasurementCompletedDelegate MeasurementCompleted {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add {
                _MeasurementCompleted = (MeasurementCompletedDelegate)Delegate.Combine(_MeasurementCompleted, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove {
                _MeasurementCompleted = (MeasurementCompletedDelegate)Delegate.Remove(_MeasurementCompleted, value);
            }
        }

        [SpecialName]
        protected void raise_MeasurementCompleted(MeasurementEventArgs value0) {
            // Copying the field to a local means an unsubscribe that sets the field to null
            // between the check and the call cannot cause a NullReferenceException.
            MeasurementCompletedDelegate measurementCompletedDelegate = _MeasurementCompleted;
            if (measurementCompletedDelegate != null) {
                measurementCompletedDelegate(value0);
            }
        }

        /// <summary>
        /// Channel ids are one-based and inclusive. With ChannelCount 4, ids 1 to 4 pass, while 0
        /// and 5 throw ArgumentException.
        /// </summary>
        private void ValidateChannelIdArg(int channelId) {
            if (channelId < 1 || channelId > ChannelCount) {
                throw new ArgumentException("Invalid channel id");
            }
        }

        /// <summary>
        /// A channelCount of 0 still raises the event, with an empty array. A negative count makes
        /// the array allocation throw OverflowException before any memory is read.
        /// </summary>
        private void OnMeasurementCompleted(FirestingClientLib.Measurement* measurements, int channelCount) {
            Measurement[] array = new Measurement[channelCount];
            for (int index = 0; index < channelCount; index++) {
                // Each native record is 56 bytes, which is fourteen 4-byte ints. Record 2 starts
                // at byte 112, and fields[k] is its kth int.
                int* fields = (int*)((byte*)measurements + index * 56);
                array[index] = new Measurement(fields[0], fields[1], fields[2],
                    fields[3], fields[4], fields[5], fields[6], fields[7],
                    fields[8], fields[9], fields[10], fields[11], fields[12],
                    fields[13]);
            }
            MeasurementEventArgs measurementEventArgs = new MeasurementEventArgs(array);
            raise_MeasurementCompleted(measurementEventArgs);
        }

        /// <summary>
        /// Native resources are released only when disposing is true. A call with false does
        /// nothing.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                ReleaseNativeResources();
            }
        }

        public void Dispose() {
            Dispose(true);
            // Tells the garbage collector not to run a finalizer for this object, since cleanup
            // has already happened.
            GC.SuppressFinalize(this);
        }
    }
}
namespace Suite.Device.FirestingV2.Wrapper {
    public unsafe partial class DeviceEnumerator : IDisposable {
        private IEnumerable<Device> devices_;

        /// <summary>
        /// Raw native pointer owned by this enumerator. ReleaseManager deletes it and resets it to
        /// null.
        /// </summary>
        private FirestingClientLib.Manager* manager_;

        /// <summary>
        /// Setting manager_ to null after deletion makes a second call a no-op, so repeated Dispose
        /// calls do not delete the manager twice.
        /// </summary>
        private void ReleaseManager() {
            FirestingClientLib.Manager* ptr = manager_;
            if (ptr != null) {
                DeleteManager(ptr, 1u);
                manager_ = null;
            }
            // Keeps this object reachable until the native delete has returned, so the collector
            // cannot treat it as dead partway through the release.
            GC.KeepAlive(this);
        }

        public IEnumerable<Device> Devices {
            get {
                return devices_;
            }
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                ReleaseManager();
            }
        }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    /// <summary>
    /// Values are explicit and start at 0. The names match the first nine members of the factory
    /// and field calibration enums.
    /// </summary>
    public enum CalibrationRegister {
        DPHI0 = 0,
        DPHI100 = 1,
        TemperatureLo = 2,
        TemperatureHi = 3,
        Pressure = 4,
        Humidity = 5,
        TOffset = 6,
        PercentO2 = 7,
        CalibrationTime = 8
    }

    public enum EepromRegister {
        Type = 0,
        SerialNumber = 1,
        OptoElectronicSetup = 2
    }

    /// <summary>
    /// From Factor_f onward, each value here is one lower than the member with the same name in
    /// FieldCalibrationRegister. For example, Factor_f is 9 here and 10 there, so converting
    /// between the two enums by integer value lands on the wrong member.
    /// </summary>
    public enum FactoryCalibrationRegister {
        DPHI0 = 0,
        DPHI100 = 1,
        TemperatureLo = 2,
        TemperatureHi = 3,
        Pressure = 4,
        Humidity = 5,
        TOffset = 6,
        PercentO2 = 7,
        CalibrationTime = 8,
        Factor_f = 9,
        Factor_m = 10,
        comp_m_T = 11,
        comp_tau0_T = 12,
        comp_KSV_T = 13
    }

    public enum FiberType {
        None = 0,
        TypeY = 1,
        TypeZ = 2
    }

    /// <summary>
    /// Checksum at 9 shifts every later member up by one relative to FactoryCalibrationRegister.
    /// </summary>
    public enum FieldCalibrationRegister {
        DPHI0 = 0,
        DPHI100 = 1,
        TemperatureLo = 2,
        TemperatureHi = 3,
        Pressure = 4,
        Humidity = 5,
        TOffset = 6,
        PercentO2 = 7,
        CalibrationTime = 8,
        Checksum = 9,
        Factor_f = 10,
        Factor_m = 11,
        comp_m_T = 12,
        comp_tau0_T = 13,
        comp_KSV_T = 14
    }

    /// <summary>
    /// Order differs from the SettingRegister members of similar names: Pressure is 0 here but 1
    /// there, and Temperature is 0 there.
    /// </summary>
    public enum ResultRegister {
        Pressure = 0,
        TemperatureInternal = 1,
        TemperatureExternal = 2
    }

    /// <summary>
    /// FiberType at 7 names a register index and is separate from the FiberType enum, whose values
    /// are 0 to 2.
    /// </summary>
    public enum SettingRegister {
        Temperature = 0,
        Pressure = 1,
        Salinity = 2,
        Period = 3,
        LedIntensity = 4,
        PDAampLevel = 5,
        TempPeriod = 6,
        FiberType = 7,
        BkgComp = 8,
        RefDuration = 9
    }
}
