using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using log4net;
using Newtonsoft.Json;
using Suite.Device.Enums;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter.Driver;
using Suite.Device.BriteZa.Multimeter.Helpers;
using static Suite.Device.BriteZa.Multimeter.Helpers.Stox;
using Suite.Foundation;
using Suite.Utilities;
using Suite.Utilities.Helpers;

namespace Suite.Device.BriteZa.Multimeter
{
    /// <summary>
    /// One measuring channel of the amplifier: holds the decoded sensor storage, type, calibration
    /// flags and the latest readings, and buffers timestamped samples for collection.
    /// </summary>
    public class MultimeterSensor : Sensor
    {

        private static readonly ILog Log =
           LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Raised with the sensor serial, a device string and the channel number whenever IsActive
        /// actually changes value.
        /// </summary>
        public delegate void EepromChangeEventHandler(string sensorSerial, string device, int channel);
        private EepromChangeEventHandler eepromChangeDelegate = null;
        public EepromChangeEventHandler EepromChangedDelegate
        {
            get { return eepromChangeDelegate; }
            set { eepromChangeDelegate = value; }
        }
        public SensorEeprom Eeprom = null;
        public SensorEeprom EepromOptical = null;
        private StoxSettings stox;
        private BriteZaSensorType briteZaSensorType = BriteZaSensorType.NONE;

        public AnalogInSettings AnalogInChannelSettings { get; set; }

        /// <summary>
        /// Common sensor type, for example Ammonium is a nh4 sensor
        /// </summary>
        public Enums.BriteZaCommonSettingSensorType commonSensorType { get; set; }

        public Enums.BriteZaSensorType BriteZaSensorType
        {
            get { return briteZaSensorType; }
            set { briteZaSensorType = value; }
        }



        /// <summary>
        /// converts to the suite type
        /// </summary>
        /// <param name="sType"></param>
        private void ConvertType(BriteZaSensorType sType)
        {
            // Maps the amplifier's reported type to the suite type, unit and display name; the
            // name is set only in branches that assign it, so UNKNOWN_SENSOR, OPTODE_TEMPERATURE,
            // NONE and the default keep any earlier Name.
            switch (sType)
            {
                case BriteZaSensorType.ELECTROCHEMICAL_NOSE:
                    Type = SensorType.NOX;
                    // The name takes the form "Sensor {Number} - {description of Type}", for
                    // example "Sensor 3 - " followed by the enum description.
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.NO3:
                    Type = SensorType.NO3;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.ELECTROCHEMICAL_AMMONIUM:
                    Type = SensorType.pH;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.UNKNOWN_SENSOR:
                    Type = SensorType.pH;
                    break;
                case BriteZaSensorType.pH_Microelectrode:
                    Type = SensorType.Redox;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.Redox_Microelectrode:
                    Type = SensorType.Redox;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                // OPTODE_TEMPERATURE and NONE map to the same type but use different unit scalings
                // (times 1 against times 100).
                case BriteZaSensorType.OPTODE_TEMPERATURE:
                    Type = SensorType.Temperature;
                    Unit = SensorUnit.Temperature;
                    break;
                case BriteZaSensorType.NONE:
                    Type = SensorType.Temperature;
                    Unit = SensorUnit.DegreecelsiusTimes100;
                    break;
                case BriteZaSensorType.TEMPERATURE:
                    Type = SensorType.Temperature;
                    Unit = SensorUnit.DegreecelsiusTimes100;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.PRESSURE:
                    Type = SensorType.Pressure;
                    Unit = SensorUnit.MillibarAbsolutTimes100;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                // PAR takes the pressure type and unit here, so it shows up as a pressure sensor.
                case BriteZaSensorType.PAR:
                    Type = SensorType.Pressure;
                    Unit = SensorUnit.MillibarAbsolutTimes100;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.CO2:
                    Type = SensorType.CO2;
                    Unit = SensorUnit.ppm;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.O2_Microsensor:
                    Type = SensorType.O2;
                    Unit = SensorUnit.NA;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.SALINITY_SOLUBILITY:
                    Type = SensorType.Salinity;
                    Unit = SensorUnit.PSUTimes10;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.OXYGEN_SOLUBILITY:
                    Type = SensorType.Solubility;
                    Unit = SensorUnit.MicroMolPerLiterTimes10;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.STOX:
                    Type = SensorType.STOX;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                case BriteZaSensorType.DISABLED:
                    Type = SensorType.None;
                    Name = "Sensor " + Number + " - " + EnumHelper<Enums.SensorType>.GetEnumDescription(Type.ToString());
                    break;
                // Any value not listed becomes Unknown with a micromol unit; this includes the 255
                // that SetSensorType uses when no fitting byte was received.
                default:
                    Type = SensorType.None;
                    Unit = SensorUnit.MicroMolPerLiterTimes10;
                    break;
            }

        }
        public bool AnalogOut { get; set; }
        public bool AnalogIn { get; set; }

        /// <summary>
        /// Analog offset.
        /// </summary>
        public double AnalogOutOffset { get; set; }

        /// <summary>/// Analog slope.
        /// </summary>
        public double AnalogOutSlope { get; set; }

        /// <summary>
        /// Keep track of analog out calibrated status.
        /// </summary>
        public bool AnalogOutCalibrated { get; set; }

        /// <summary>
        /// Property used for storing if pressure calibration is
        /// used or not.
        /// </summary>
        public bool AnalogOutPressureCal { get; set; }

        /// <summary>
        /// Property used for storing if temperature calibration is
        /// used or not.
        /// </summary>
        public bool AnalogOutTemperatureCal { get; set; }

        /// <summary>
        /// Temperature compensation property
        /// </summary>
        public bool UseTemperatureCompensation { get; set; }

        /// <summary>
        /// Temperature compensation property
        /// </summary>
        public bool UseTemperatureCompensationSolubility { get; set; }

        /// <summary>
        /// Sensor size (nose only)
        /// </summary>
        public int SensorSize { get; set; }

        /// <summary>
        /// Sensor fitting type (nose only)
        /// </summary>
        public int SensorFitting { get; set; }

        /// <summary>
        /// The serial number of the sensor is parsed to this property.
        /// </summary>
        private string serialNumber = null;
        public string SerialNumber
        {
            get { return serialNumber; }
            set { serialNumber = value; }
        }

        /// <summary>
        /// Convert the raw binary value to a format that matches the pattern printed on the optode guts.
        /// </summary>
        /// <param name="raw"></param>
        /// <returns></returns>
        public string ConvertOptodeSerial(string raw)
        {
            // On any parse failure the raw string is returned unchanged and a warning is logged.
            string cook = raw;
            try
            {
                // int.Parse throws for values above int.MaxValue, so a serial whose top bit is set
                // falls back to the raw string.
                int number = int.Parse(raw);
                // The top byte gives the hardware group, the next byte the PCB and the low 16 bits
                // the form number; 0x01020003 becomes 100000*1 + 1000*2 + 3 = "102003".
                long hw = (0xFF000000 & number) >> 24;//3 bytes 100000
                int pcb = (0x00FF0000 & number) >> 16;//2 bytes 1000
                int form = (0x0000FFFF & number);     //1 bytes 1
                cook = (100000 * hw + 1000 * pcb + form).ToString();
            }
            catch (Exception exp)
            {
                Log.Warn(exp.ToString());
            }
            return cook;
        }

        /// <summary>
        /// Get / set stox configuration to ON
        /// </summary>
        public int StoxOn { get; set; }

        /// <summary>
        /// Get / set stox configuration to OFF
        /// </summary>
        public int StoxOff { get; set; }

        /// <summary>
        /// Get / set stox configuration to OFF
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Get / set stox configuration to active
        /// </summary>
        public int StoxParentChannel { get; set; }

        #region Data Members.
        /// <summary>
        /// Replaced as a whole by SensorSampleValuesExchange rather than edited in place, so
        /// readers never see a half-written array.
        /// </summary>
        private double[] SensorSampleValues = new double[20];
        private List<SensorData> dataBuffer = new List<SensorData>();
        private double SensorValue;
        private object MonitorStox = new object();
        private double StoxSensorValue;
        /// <summary>
        /// StoxSensorValueExchange scales each stox zero reading by this factor, so a reading of 5
        /// is stored as 500.
        /// </summary>
        private int stoxRefMultiplier = 100;
        private double previousStoxValue=0;
        private object MonitorOptodeStatus = new object();
        private int OptodeStatusSensorValue;
        private bool isActive = false;
        private SensorData PressureMeasurement;
        private readonly object _monitor = new object();
        private readonly int _boardNumber = 0;
        #endregion
        #region Stox constructor

        /// <summary>
        /// Creates a new instance of the Multimeter Stox Sensor class.
        /// </summary>
        /// <param name="channelNumber">The sensor channel number.</param>
        /// <param name="limit">The sampling limit.</param>
        /// <param name="parent_channel">The parent channel number.</param>
        public MultimeterSensor(int channelNumber, double limit, int parent_channel)
            : base(channelNumber, limit)
        {
            this.ChannelNumber = channelNumber;
            this.StoxParentChannel = parent_channel;
            // With parent channel 2 this gives the comment "2 - Stox ref. - (ch: 2)" and the name
            // "Stox (ch: 2)".
            this.Comment = StoxParentChannel.ToString()+" - Stox ref. - (ch: " + StoxParentChannel.ToString()+")";
            this.Name = "Stox (ch: " + StoxParentChannel.ToString() + ")";
            this.IsCalibrated = true;
            this.Limit = limit;
            this.RawUnit = SensorUnit.NA;
            this.Unit = SensorUnit.NA;
            this.CalibrationType = Foundation.CalibrationType.Raw;
            this.Type = SensorType.STOX;
        }

        #endregion

        /// <summary>
        /// Constructor for the multimeter sensor class.
        /// </summary>
        /// <param name="channelNumber"></param>
        /// <param name="limit"></param>
        public MultimeterSensor(int channelNumber, double limit)
            : base(channelNumber, limit)
        {
            this.ChannelNumber = channelNumber;
            this.IsDataAvailable = true;
            this.CalibrationType = Foundation.CalibrationType.None;
        }

        /// <summary>
        /// Replaces the stored data and decodes it again at once, so the type-derived fields always
        /// match the latest package.
        /// </summary>
        public void SetEeprom(EepromPackage sensorEeprom)
        {
            Log.Debug(string.Format("Set eeprom for channel {0}", this.ChannelNumber));
            this.Eeprom = new SensorEeprom(sensorEeprom);
            SetSensorDetails();

        }

        private void SetSensorDetails()
        {
            // The top byte of the format field gives the fitting and the byte below it the size;
            // for 0x0305xxxx that is fitting 3 and size 5.
            var format = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_format_type);

            var fitting = format >> 24; //byte3+byte2
            var size = (format >> 16) & 0xFF; ////byte2+byte1
            SensorSize = (int)size.Value;
            SensorFitting = (int)fitting.Value;

            var temperatureCompensationInFactory = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_fac_temp_comp_aNumber1);
            // The stored 32-bit field holds the bit pattern of an IEEE single, not an integer
            // value.
            base.ANumberFactory = temperatureCompensationConverter((int)temperatureCompensationInFactory.Value);

            var temperatureCompensation = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_temp_comp_aNumber1);
            base.ANumber = temperatureCompensationConverter((int)temperatureCompensation.Value);

            var nitrate = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_interference_k_c);
            var nitrite = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_interference_k_c2);
            var cbg = Eeprom.ReadEepromField(SensorElectroChemicalEeprom.eeprom_field_interference_cbg);

            Log.Info($"NO3 interferents: {nitrate} and {nitrite}, Cbg: {cbg}");

            // --- NO3 / NO2 ---
            byte[] data1 = BitConverter.GetBytes((int)nitrate);
            var pair1 = NitrateHelper.DecodeFromHalfs(data1);
            base.InterferenceC1 = pair1.Item1; // typisk Cno3
            base.InterferenceK1 = pair1.Item2; // typisk Cno2
            Log.Info($"NO3,NO2 interferents decoded: {InterferenceC1} and {InterferenceK1}");

            // --- NO3 / Cl ---
            byte[] data2 = BitConverter.GetBytes((int)nitrite);
            var pair2 = NitrateHelper.DecodeFromHalfs(data2);
            base.InterferenceC2 = pair2.Item1; // typisk Cno3b
            base.InterferenceK2 = pair2.Item2; // typisk Cl
            Log.Info($"NO3,Cl interferents decoded: {InterferenceC2} and {InterferenceK2}");

            // --- CBG + CalibrationType ---
            byte[] data3 = BitConverter.GetBytes((int)cbg);
            base.InterferenceCBG = NitrateHelper.DecodeHalfFromBytes(data3);
            base.CalibrationType = (Foundation.CalibrationType)data3[2];
            Log.Info($"NO3 Cbg+CalibType decoded: Cbg={InterferenceCBG}, CalibType={CalibrationType}");

        }




        private float temperatureCompensationConverter(int val)
        {
            
                // Reinterprets the bits without any numeric conversion; for example 0x3F800000
                // gives 1.0f.
                var compensation = BitConverter.ToSingle(BitConverter.GetBytes((UInt32)val), 0);
                return compensation;
        }

        public void SetEepromOptical(EepromPackage sensorEeprom)
        {
            this.EepromOptical = new SensorEeprom(sensorEeprom, SensorEeprom.EepromType.Optical);
            SetSensorTypeOptical();
        }

        private void SetSensorTypeOptical()
        {
            var format = EepromOptical.ReadEepromFieldOptical
                (SensorOpticalEeprom.reg5_format_type);
            // The optode type sits in bits 8 to 15 of the format field.
            var fitting = format >> 8; //byte1
            this.OptodeType = (BriteZaOptodeSensorTypes)fitting.Value;
        }

        public BriteZaSensorType DeviceBriteZaSensorType { get; set; }

        public int ChannelType { get; set; }

        /// <summary>
        /// Values 0 to 127 give type 1 and values 128 to 254 give type 0; 255 and above leave
        /// ChannelType unchanged.
        /// </summary>
        public void SetChannelType(int typeNumber)
        {
            if (typeNumber <= 127)
            {
                ChannelType = 1;
                return;
            }
            if (typeNumber >= 128 && typeNumber < 255)
            {
                ChannelType = 0;
            }
        }
        public void SetSensorType(SensorTypePackage typePackage)
        {
            // The type comes from the second element; with fewer than two elements the value falls
            // back to 255, which ConvertType maps to Unknown.
            var types = typePackage.getsensortype;
            var fitting = 255;

            if (types.Length > 1)
            {
                fitting = types[1];
            }
            BriteZaSensorType sensorType = (BriteZaSensorType)fitting;
            DeviceBriteZaSensorType = sensorType;
            ConvertType(DeviceBriteZaSensorType);
            Log.Info($"Setting sensor {SerialNumber} to sensor type {DeviceBriteZaSensorType.ToString()}");
        }
        /// <summary>
        /// Also moves LastSignalTime forward, and returns the previous value rather than the new
        /// one.
        /// </summary>
        public double SensorValueExchange(SensorData sensorData)
        {
            LastSignalTime = sensorData.Time;
            return Interlocked.Exchange(ref SensorValue, sensorData.Value);
        }
        #region Class Functions
        /// <summary>
        /// Returns the last measured value of the current sensor.
        /// </summary>
        /// <param name="maxPeriod">The maximum period.</param>
        /// <param name="samplePeriod">The sample frequency.</param>
        /// <returns>A double containing the sensor data.</returns>
        public override double GetLastValue(double maxPeriod, double samplePeriod)
        {
            // Reads under a lock, while the writer swaps the value with Interlocked and does not
            // take this lock.
            lock (Monitor)
            {
                return this.SensorValue;
            }
        }
        #endregion
        public double[] SensorSampleValuesExchange(double[] sensorData)
        {
            return Interlocked.Exchange(ref SensorSampleValues, sensorData);
        }

        #region Class Functions
        /// <summary>
        /// Returns the last measured value of the current sensor.
        /// </summary>
        /// <param name="maxPeriod">The maximum period.</param>
        /// <param name="samplePeriod">The sample frequency.</param>
        /// <returns>A double containing the sensor data.</returns>
        public double[] GetLastSampleValues(double maxPeriod, double samplePeriod)
        {
            lock (Monitor)
            {
                // The caller receives the live array reference and not a copy.
                return this.SensorSampleValues;
            }
        }

        /// <summary>
        /// Each sample gets a timestamp offset from the given time by (990 / count) * (i + 1 -
        /// count) ms; with 10 samples the offsets run from -99*9 to 0 ms. An empty array divides by
        /// zero.
        /// </summary>
        public void AddToSamplesBuffer(double[] sensorData, DateTime latestValueTimeStamp){
            lock(_monitor){
                int sampleSize = sensorData.Length;
                int totalIntervall = 990 / sampleSize;
                for(int i = 0; i < sampleSize; i++){
                    int rev = (i + 1) - sampleSize;
                    dataBuffer.Add(new SensorData() {
                        ChannelNumber = this.ChannelNumber,
                        Time = latestValueTimeStamp.AddMilliseconds(totalIntervall*rev),
                        Value = sensorData[i]
                    });
                }
            }

        }

        /// <summary>
        /// Hands back the buffered samples and starts a new list, so each sample is returned once.
        /// This method and AddToSamplesBuffer lock the same monitor object.
        /// </summary>
        public SensorData[] GetBuffer(){
            lock(_monitor)
            {
                SensorData[] valueArray = dataBuffer.ToArray();
                dataBuffer.Clear();
                dataBuffer = null;
                dataBuffer = new List<SensorData>();
                return valueArray;
            }
        }
        #endregion 
        public double StoxSensorValueExchange(int stoxZero)
        {
            // Stores the new zero times 100 and returns the previous stored value, which is also
            // kept in previousStoxValue.
            double xchange = Interlocked.Exchange(ref StoxSensorValue, stoxZero * stoxRefMultiplier);
            previousStoxValue = xchange;
            return xchange;
        }
        #region Class Functions
        /// <summary>
        /// Returns the last measured value of the current sensor.
        /// </summary>
        /// <returns>A double containing the sensor data.</returns>
        public double GetLastValueStoxZero()
        {
            lock (MonitorStox)
            {
                return this.StoxSensorValue;
            }
        }
        #endregion

        public int OptodeStatusSensorValueExchange(int optodestatus)
        {
            return Interlocked.Exchange(ref OptodeStatusSensorValue, optodestatus);
        }
        #region Class Functions
        /// <summary>
        /// Returns the last measured value of the current sensor.
        /// </summary>
        /// <returns>An int containing the optode status.</returns>
        public int GetLastValueOptodeStatus()
        {
            lock (MonitorOptodeStatus)
            {
                return this.OptodeStatusSensorValue;
            }
        }
        #endregion

        public bool IsInserted { get; set; }
        /// <summary>
        /// Only a real change raises the change delegate; setting the same value again does
        /// nothing.
        /// </summary>
        public bool IsActive
        {
            get { return this.isActive; }
            set
            {
                if (this.isActive != value)
                {
                    this.isActive = value;
                    if (eepromChangeDelegate != null)
                    {
                        eepromChangeDelegate.Invoke(this.SerialNumber, "-654321", this.ChannelNumber);
                    }
                }
            }
        }
        public BriteZaTemperatureSensorTypes TemperatureType { get; set; }

        public BriteZaOptodeSensorTypes OptodeType { get; set; }

        /// <summary>
        /// Always reports the current clock time, so the time assigned in SensorValueExchange is
        /// never read back through this property.
        /// </summary>
        public override DateTime LastSignalTime
        {
            get
            {
                return SteadyClock.Now;
            }
        }

        public StoxSettings Stox
        {
            get
            {
                return stox;
            }

            set
            {
                stox = value;
            }
        }
    }

    /// <summary>
    /// Analog input configuration for a channel, as reported by the firmware.
    /// </summary>
    public class AnalogInSettings
    {
        /// <summary>
        /// Is channel signal available from firmware
        /// </summary>
        public bool AnalogInIsChannelActivatedInFirmware { get; set; }

        /// <summary>
        /// Is channel signal available from firmware
        /// </summary>
        public AnalogInChannelAvailableInFirmware AnalogInChannelIsAvailableInFirmware { get; set; }

        public AnalogInChannel analogInChannel { get; set; }

        /// <summary>
        /// We have to reset the device if set AnalogInChannel{N}={disable|current|voltage} on channel 1-5
        /// </summary>
        public bool DeviceResetRequired { get; set; }
    }

}
