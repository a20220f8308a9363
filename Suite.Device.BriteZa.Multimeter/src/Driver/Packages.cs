using System;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO.Ports;
using Suite.Device;
using System.Reflection;
using Suite.Foundation;
using Suite.Utilities;
using System.Text.RegularExpressions;



namespace Suite.Device.BriteZa.Multimeter.Driver
{
    /// <summary>
    /// First time type streamed from server. Contains the active channels of the device.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChannelsPackage : IPackage
    {
        /// <summary>
        /// Active channels of the device.
        /// </summary>
        [JsonProperty("getactivechannels", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getactivechannels = new int[] { };

        /// <summary>
        /// Temperature type of the device.
        /// </summary>
        [JsonProperty("gettemptype", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string gettemptype = "";
    }

    /// <summary>
    /// Package used for first time start
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ActivateAnalogInPackage : IPackage
    {
        /// <summary>
        /// Sent as a one-element array holding 1 or 0. The default instance keeps an empty array,
        /// which DefaultValueHandling.Ignore does not drop, so the key is still written as an empty
        /// list.
        /// </summary>
        [JsonProperty("activateanalogin", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] activateanalogin = new int[] { };

        /// <summary>
        /// Package used for first time start
        /// </summary>
        /// <param name="activate"></param>
        public ActivateAnalogInPackage(bool activate)
        {
            // The array is replaced rather than filled because the field initializer leaves it
            // with zero length, and writing index 0 there would throw.
            activateanalogin = new int[1];
            activateanalogin[0] = activate ? 1 : 0;
        }

        /// <summary>
        /// Parameterless constructor lets JsonConvert build the object when a reply is read back
        /// into this type.
        /// </summary>
        public ActivateAnalogInPackage()
        {
        }
    }

    /// <summary>
    /// Ask for analog channels device
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnalogChannelsPackage : IPackage
    {
        /// <summary>
        /// These values are the channel numbers sent to the device, not ordinals. AnalogIn1 is 8
        /// and AnalogIn2 is 9, so casting the enum to int gives the wire value directly.
        /// </summary>
        public enum AnalogChannel
        {
            AnalogIn1 = 8,
            AnalogIn2 = 9
        }

        /// <summary>
        /// Common settings of the analog channel.
        /// </summary>
        [JsonProperty("getcommonsettings", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getcommonsettings = new int[1];

        /// <summary>
        /// With this constructor getcommonsettings stays as one element set to 0, so the request
        /// asks about channel 0 unless a value is written in.
        /// </summary>
        public AnalogChannelsPackage()
        {

        }
        public AnalogChannelsPackage( AnalogChannel channel)
        {
            // The cast sends the enum's numeric value, so AnalogIn2 goes out as 9.
            getcommonsettings[0] =(int) channel;
        }
    }

    /// <summary>
    /// Ask for device info
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class DevicePackage : IPackage
    {
        /// <summary>
        /// Options device
        /// </summary>
        [JsonProperty("getchannelflags", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int getchannelflags = 0;

        /// <summary>
        /// Device name
        /// </summary>
        [JsonProperty("getdevicename", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string getdevicename = "";

        /// <summary>
        /// Device serial number
        /// </summary>
        [JsonProperty("getserial", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string getserial = "";

        /// <summary>
        /// Hardware version
        /// </summary>
        [JsonProperty("gethwversion", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] gethwversion = new int[] { };

        /// <summary>
        /// Firmware version of device remote version
        /// </summary>
        [JsonProperty("getfwversion", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getfwversion = new int[] { };
    }

    /// <summary>
    /// Setting common settings
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CommonSettingsPackage : IPackage
    {
        /// <summary>
        /// Common out settings
        /// </summary>
        [JsonProperty("getcommonsettings", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getcommonsettings = new int[1];

        /// <summary>
        /// Set channel
        /// </summary>
        /// <param name="_channel"></param>
        public CommonSettingsPackage(int _channel)
        {
            // This type has no parameterless constructor, so Newtonsoft.Json builds it through
            // this one when reading a reply. The array is first filled with the channel from the
            // JSON and then replaced by the array parsed from the reply.
            getcommonsettings[0] = _channel;
        }
    }

    /// <summary>
    /// Write analog calibration
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CalibrationPackage : IPackage
    {
        /// <summary>
        /// calibration data to write
        /// </summary>
        [JsonProperty("setcalibration", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public float[] setcalibration = new float[15];

        /// <summary>
        /// Calibration settings
        /// </summary>
        /// <param name="calibration"></param>
        public CalibrationPackage(int _channel, BriteZaCalibration calibration)
        {
            // Every slot is a float because the message is one float array. Integer fields such as
            // the channel and the epoch seconds are carried as floats, and at large magnitudes
            // they lose precision.
            setcalibration[0] = _channel;
            setcalibration[1] = calibration.PolarisationLocal;
            setcalibration[2] = calibration.GainLocal;
            setcalibration[3] = calibration.calibrationUnitLocal;
            setcalibration[4] = calibration.anumberLocal;
            // Salinity is sent multiplied by 1000. For example, 35.5 goes out as 35500.
            setcalibration[5] = calibration.Salinity * 1000f;
            // Slots 6 to 8 are always sent as zero, which keeps slope and intercept at indices 9
            // and 10.
            setcalibration[6] = 0f;
            setcalibration[7] = 0f;
            setcalibration[8] = 0f;
            setcalibration[9] = (float)calibration.SlopeLocal;
            setcalibration[10] = (float)calibration.InterceptLocal;
            // Temperature is scaled by 1000 and then truncated toward zero, not rounded. For
            // example, 21.4567 becomes 21456.
            setcalibration[11] = (int)(calibration.calibration_Temp * 1000);
            // The cast to int drops the fractional part of the pressure before it is stored as a
            // float.
            setcalibration[12] = (int)calibration.calibration_pressureLocal;
            setcalibration[13] = calibration.calibration_relative_humidity;
            DateTime calTime = calibration.TimeCreatedLocal;
            // ToUniversalTime treats an Unspecified kind as local time. The int cast truncates
            // partial seconds. For example, 2000-01-01T00:00:00Z gives 946684800 seconds.
            int seconds = (int)calTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1)).TotalSeconds;//epoch is 1970
            // An epoch value of 946684800 is above 2^24, so as a float it rounds to a multiple of
            // 64 seconds.
            setcalibration[14] = seconds;
        }

        /// <summary>
        /// Deserialization entry point; setcalibration keeps 15 zeros until the JSON overwrites it.
        /// </summary>
        public CalibrationPackage()
        {
        }
    }


    /// <summary>
    /// Write single value to Electro-chemical EEPROM.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetEepromSinglePackage : IPackage
    {
        /// <summary>
        /// EEPROM data to write
        /// </summary>
        [JsonProperty("seteeprom", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public float[] seteeprom = new float[3];

        /// <summary>
        /// Single EEPROM value
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="value1"></param>
        /// <param name="value2"></param>
        public SetEepromSinglePackage(int _channel, int value1, int value2)
        {
            // The two int values are widened to float on the wire, so values above 2^24 in
            // magnitude lose precision.
            seteeprom[0] = _channel;
            seteeprom[1] = value1;
            seteeprom[2] = value2;
        }

        /// <summary>
        /// Without arguments, seteeprom holds three zeros.
        /// </summary>
        public SetEepromSinglePackage()
        {
        }
    }
    /// <summary>
    /// Write Optode calibration to EEPROM
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CalibrationOptodePackage : IPackage
    {
        /// <summary>
        /// calibration data to write
        /// </summary>
        [JsonProperty("setcalibration", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public float[] setcalibration = new float[15];

        /// <summary>
        /// Calibration settings
        /// </summary>
        /// <param name="calibration"></param>
        public CalibrationOptodePackage(int _channel, BriteZaTwoPointCalibration calibration)
        {
        }

        /// <summary>
        /// Both constructors leave setcalibration as 15 zeros, so this package always sends an
        /// all-zero array.
        /// </summary>
        public CalibrationOptodePackage()
        {
        }
    }


    /// <summary>
    /// Write register
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptoWritePackage : IPackage
    {
        /// <summary>
        /// command, channel and register are private and not marked JsonProperty, so under OptIn
        /// only OPTO is serialized.
        /// </summary>
        private string command;
        /// <summary>
        /// Every write goes to channel 1 and register 5. Register 5 matches the reg5_ fields of
        /// SensorOpticalEeprom.
        /// </summary>
        private int channel = 1;
        private int register = 5;


        /// <summary>
        /// Optode register write command
        /// </summary>
        [JsonProperty("opto", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] OPTO = new string[] { "" };

        /// <summary>
        /// Keeps OPTO as a single empty string.
        /// </summary>
        public OptoWritePackage()
        {
        }

        /// <summary>
        /// field selects the register entry and value is written as an integer.
        /// </summary>
        public OptoWritePackage(int field, int value)
        {
            // The trailing carriage return is part of the command text. For example, field 3 and
            // value 7 give "UWRT 1 5 3 7\r".
            command = String.Format("UWRT {0} {1} {2} {3}\r", channel, register, field, value);
            OPTO[0] = command;
        }

    }

    /// <summary>
    /// Optode period
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptoPeriodPackage : IPackage
    {

        /// <summary>
        /// Set Optode Period
        /// </summary>
        [JsonProperty("setoptoperiod", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setoptoperiod = new int[1];

        /// <summary>
        /// Only constructor, so deserializing a reply also runs through here. period_seconds then
        /// defaults to 0 before the JSON replaces the array.
        /// </summary>
        public OptoPeriodPackage(int period_seconds)
        {
            setoptoperiod[0] = period_seconds;
        }

    }
    /// <summary>
    /// Optode high point calibration
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptoCalibrateHighPackage : IPackage
    {
        /// <summary>
        /// These private fields are not serialized. channel and register are never read here,
        /// because the command text hardcodes channel 1.
        /// </summary>
        private string command;
        private int channel = 1;
        private int register = 5;


        /// <summary>
        /// Optode high point calibration command
        /// </summary>
        [JsonProperty("opto", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] OPTO = new string[] { "" };

        /// <summary>
        /// Keeps OPTO as a single empty string.
        /// </summary>
        public OptoCalibrateHighPackage()
        {
        }

        /// <summary>
        /// For example, 3 repetitions and a rest of 10 give "UCHI 1 3 10\r".
        /// </summary>
        public OptoCalibrateHighPackage(int repetitions, int rest)
        {
            // The carriage return ends the command.
            command = String.Format("UCHI 1 {0} {1}\r", repetitions, rest);
            OPTO[0] = command;
        }

    }
    /// <summary>
    /// Optode low point calibration
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptoCalibrateLowPackage : IPackage
    {
        /// <summary>
        /// These private fields are not serialized, and channel and register are unused because the
        /// command hardcodes 1.
        /// </summary>
        private string command;
        private int channel = 1;
        private int register = 5;


        /// <summary>
        /// Optode low point calibration command
        /// </summary>
        [JsonProperty("opto", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] OPTO = new string[] { "" };

        /// <summary>
        /// Keeps OPTO as a single empty string.
        /// </summary>
        public OptoCalibrateLowPackage()
        {
        }

        /// <summary>
        /// For example, 3 repetitions and a rest of 10 give "UCLO 1 3 10\r".
        /// </summary>
        public OptoCalibrateLowPackage(int repetitions, int rest)
        {
            // The carriage return ends the command.
            command = String.Format("UCLO 1 {0} {1}\r", repetitions, rest);
            OPTO[0] = command;
        }
    }

    /// <summary>
    /// Get Optode TWO point result
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OptoCalibrateResultPackage : IPackage
    {
        /// <summary>
        /// Not serialized; it only stages the text before it is copied into OPTO.
        /// </summary>
        private string command;

        /// <summary>
        /// Optode calibration result command
        /// </summary>
        [JsonProperty("opto", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string[] OPTO = new string[] { "" };

        /// <summary>
        /// Being the only constructor, deserialization also starts from this fixed request. The
        /// array then gets replaced by the reply's opto value.
        /// </summary>
        public OptoCalibrateResultPackage()
        {
            // Fixed request with no arguments, so the format call just returns the literal.
            command = String.Format("URMR 1 1 0 2\r");
            OPTO[0] = command;
        }
    }


    /// <summary>
    /// Ask for  Common Settings
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SettingsPackage : IPackage
    {
        /// <summary>
        /// Common out settings
        /// </summary>
        [JsonProperty("getcommonsettings", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getcommonsettings = new int[1];

        /// <summary>
        /// Ask for sensor type
        /// </summary>
        [JsonProperty("getchanneltype", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getchanneltype = new int[1];

        /// <summary>
        /// Get the common settings
        /// </summary>
        /// <param name="_channel"></param>
        public SettingsPackage(int _channel)
        {
            // Both keys carry the same channel in one message, so a single request returns the
            // settings and the sensor type.
            getcommonsettings[0] = _channel;
            getchanneltype[0] = _channel;
        }
    }

    /// <summary>
    /// Settings to and Activation of STOX for specified  channel
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetStoxPackage : IPackage
    {
        /// <summary>
        /// How long the STOX should be ON in sec.
        /// Min. Value: 0
        /// Max Value: 65.535  (just short of 18 hours))
        /// To Disable set value to 0.
        /// </summary>
        [JsonProperty("stox", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] stox = new int[4];

        /// <summary>
        /// Ask to Set and activate STOX
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="ontimeS"></param>
        /// <param name="offtimeS"></param>
        /// <param name="active"></param>
        public SetStoxPackage(int _channel, int ontimeS, int offtimeS, bool active)
        {
            // The bool goes to slot 3, the same slot StoxPackage fills with its int persist.
            var persist = active ? 1 : 0;
            // Order is channel, on seconds, off seconds, then flag. The device reads by position.
            stox[0] = _channel;
            stox[1] = ontimeS;
            stox[2] = offtimeS;
            stox[3] = persist;
        }
        /// <summary>
        ///  Ask for STOX settings of channel
        /// </summary>
        /// <param name="_channel"></param>
        public SetStoxPackage(int _channel)
        {
            // A single-element array is a read request. Sending all four values sets them instead.
            stox = new int[] { _channel };
        }

        /// <summary>
        /// Deserialization entry; stox holds four zeros.
        /// </summary>
        public SetStoxPackage()
        {
        }
    }

    /// <summary>
    /// Turn STOX on or off without Setting values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetStoxOffPackage : IPackage
    {
        /// <summary>
        /// Setting to Turn ON/OFF 
        /// </summary>
        [JsonProperty("stoxon", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] stoxon = new int[3];


        /// <summary>
        /// Ask to turn STOX on or off
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="active"></param>
        public SetStoxOffPackage(int _channel, bool active)
        {

            // SetStoxOffPackage and StoxOnPackage build the same stoxon message.
            stoxon[0] = _channel;
            stoxon[1] = active ? 1 : 0;
            stoxon[2] = 1; // Always 1 = do not change defaults  
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetStoxOffPackage()
        {
        }

    }

    /// <summary>
    /// Activate STOX without Setting values.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StoxOnPackage : IPackage
    {
        /// <summary>
        /// Setting to Turn ON/OFF 
        /// </summary>
        [JsonProperty("stoxon", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] stoxon = new int[3];


        /// <summary>
        /// Activate STOX without Setting values.
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="active"></param>
        public StoxOnPackage(int _channel, bool active)
        {

            // Same layout as SetStoxOffPackage: channel, on or off, then the fixed third value.
            stoxon[0] = _channel;
            stoxon[1] = active ? 1 : 0;
            stoxon[2] = 1; // Always 1 = do not change defaults  
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public StoxOnPackage()
        {
        }

    }



    /// <summary>
    /// Ask to set or get STOX
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class StoxPackage : IPackage
    {
        /// <summary>
        /// What to set and how.
        /// </summary>
        [JsonProperty("stox", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] stox = new int[4];

        /// <summary>
        /// Ask to Set STOX
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="ontimeS"></param>
        /// <param name="offtimeS"></param>
        /// <param name="persist"></param>
        public StoxPackage(int _channel, int ontimeS, int offtimeS, int persist)
        {
            // persist is passed through unchanged, so the caller must supply the value the device
            // expects.
            stox[0] = _channel;
            stox[1] = ontimeS;
            stox[2] = offtimeS;
            stox[3] = persist;
        }
        /// <summary>
        ///  Ask for STOX settings of channel
        /// </summary>
        /// <param name="_channel"></param>
        public StoxPackage(int _channel)
        {
            // A one-element array asks for the current STOX settings rather than setting them.
            stox = new int[] { _channel };
        }

        /// <summary>
        /// Deserialization entry; stox holds four zeros.
        /// </summary>
        public StoxPackage()
        {
        }
    }

    /// <summary>
    /// Ask to Set I2C common settings and enable sensor
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetCommonSettingsPackage : IPackage
    {
        /// <summary>
        /// First value is channel (1-8), second enabe 1 of 0
        /// </summary>
        [JsonProperty("setcommonsettings", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setcommonsettings = new int[2];


        /// <summary>
        /// Activate Channel
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="_active"></param>
        public SetCommonSettingsPackage(int _channel, bool _active)
        {
            // The JSON carries 1 or 0 rather than a boolean.
            int active = _active ? 1 : 0;  // convert to int

            // The array is replaced, so its length always matches the two-value layout.
            setcommonsettings = new int[] { _channel, active };
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetCommonSettingsPackage()
        {
        }
    }

    /// <summary>
    /// Ask to set or get analog out
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnalogOutPackage : IPackage
    {
        /// <summary>
        /// First value is channel  (1 - 8), second is if on(1) or off(0)
        /// </summary>
        [JsonProperty("analogout", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] analogout = new int[2];

        /// <summary>
        /// Ask to turn analog out on or off
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="_active"></param>
        public AnalogOutPackage(int _channel, bool _active)
        {
            // The JSON carries 1 or 0 rather than a boolean.
            int active = _active ? 1 : 0;  // convert to int

            // Two values set the output. The one-value form below only reads it.
            analogout = new int[] { _channel, active };
        }
        /// <summary>
        /// Ask for analog out of channel
        /// </summary>
        /// <param name="_channel"></param>
        public AnalogOutPackage(int _channel)
        {
            // A single channel value is a query.
            analogout = new int[] { _channel };
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public AnalogOutPackage()
        {
        }
    }

    /// <summary>
    /// Ask for calibrated analog out
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AnalogOutCalibratedPackage : IPackage
    {
        /// <summary>
        /// Value is channel  (1 - 8)
        /// </summary>
        [JsonProperty("analogoutcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double[] analogoutcal = new double[1];

        /// <summary>
        /// Ask for calibrated analog out of channel
        /// </summary>
        /// <param name="_channel"></param>
        public AnalogOutCalibratedPackage(int _channel)
        {
            // The channel is sent as a double because this key shares its array type with the
            // four-value setter.
            analogoutcal[0] = _channel;
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public AnalogOutCalibratedPackage()
        {
        }
    }

    /// <summary>
    /// Ask to set calibrated analog out
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetAnalogOutCalibratedPackage : IPackage
    {
        /// <summary>
        /// Channel  (1 - 8), on(1) or off(0), offset and slope
        /// </summary>
        [JsonProperty("analogoutcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public double[] analogoutcal = new double[4];

        /// <summary>
        /// Ask to set calibrated analog out
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="_active"></param>
        /// <param name="offset"></param>
        /// <param name="slope"></param>
        public SetAnalogOutCalibratedPackage(int _channel, bool _active, double offset, double slope)
        {
            // The flag goes out as 1.0 or 0.0 because the whole array is double.
            double assert = Convert.ToDouble(_active ? 1 : 0);

            // Order is channel, flag, offset, slope. The device reads by position.
            analogoutcal = new double[] { _channel, assert, offset, slope };
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetAnalogOutCalibratedPackage()
        {
        }
    }

    /// <summary>
    /// Send ready device single analog out per channel
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ChannelPackage : IPackage
    {
        /// <summary>
        /// Value is channel
        /// </summary>
        [JsonProperty("analogout", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal[] analogout = new decimal[1];


        /// <summary>
        /// Ask for analogout of channel
        /// </summary>
        /// <param name="_channel"> 1 to 8</param>
        public ChannelPackage(int _channel)
        {
            // Only constructor, so deserialization also passes through it with 0 before the array
            // is replaced.
            analogout[0] = Convert.ToDecimal(_channel);
        }

    }

    /// <summary>
    /// Package to set activation of Temperature calibrated for Analog out
    /// </summary> 
    [JsonObject(MemberSerialization.OptIn)]
    public class SetAnalogOutTemperaturePackage : IPackage
    {
        /// <summary>
        /// First value is channel, 2Nd is on/ Off
        /// </summary>
        [JsonProperty("analogout_useTcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal[] analogout_useTcal = new decimal[2];


        /// <summary>
        /// Ask to turn temperature calibration of analogout On/off
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="useTcal"></param>
        public SetAnalogOutTemperaturePackage(int _channel, bool useTcal)
        {
            // Decimal serializes the channel as a plain number with no exponent. For example, 3 is
            // written as 3.
            analogout_useTcal[0] = Convert.ToDecimal(_channel);
            // The flag is sent as 1 or 0.
            analogout_useTcal[1] = useTcal ? Decimal.One : Decimal.Zero;
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetAnalogOutTemperaturePackage()
        {
        }

    }

    /// <summary>
    /// Ask to Set and activate Analog Channel
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetAnalogInChannelPackage : IPackage
    {
        /// <summary>
        /// First value is channel, second is the input setting (5 when on, 0 when off)
        /// </summary>
        [JsonProperty("setcommonsettings", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setcommonsettings = new int[2];


        /// <summary>
        /// Ask to Set and Enable Analog In Channel
        /// </summary>
        /// <param name="_channel"></param>
        public SetAnalogInChannelPackage(int _channel, bool active)
        {
            // "On" is sent as 5, not 1, in the second slot of setcommonsettings, unlike
            // SetCommonSettingsPackage.
            var x = active ? 5 : 0;
            // A raw int channel is used, so the caller must pass 8 or 9 to reach an analog input.
            setcommonsettings[0] = _channel;
            setcommonsettings[1] = x;
        }
        /// <summary>
        /// Ask to Set and Enable Analog In Channel
        /// </summary>
        /// <param name="_channel"></param>
        public SetAnalogInChannelPackage(AnalogChannelsPackage.AnalogChannel _channel, bool enabled)
        {
            // Same 5 or 0 encoding as the int overload.
            var active = enabled ? 5 : 0;
            // The cast yields 8 or 9.
            setcommonsettings[0] = (int)_channel;
            setcommonsettings[1] = active;
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetAnalogInChannelPackage()
        {
        }
    }

    /// <summary>
    /// Package to set activation of Pressure calibrated for Analog out
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SetAnalogOutPressurePackage : IPackage
    {
        /// <summary>
        /// First value is channel, 2Nd is on/ Off
        /// </summary>
        [JsonProperty("analogout_usePcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal[] analogout_usePcal = new decimal[2];


        /// <summary>
        /// Ask to turn pressure calibration of analogout On/off
        /// </summary>
        /// <param name="_channel"></param>
        /// <param name="usePcal"></param>
        public SetAnalogOutPressurePackage(int _channel, bool usePcal)
        {
            // Same layout as the temperature variant, but under the usePcal key.
            analogout_usePcal[0] = Convert.ToDecimal(_channel);
            // The flag is sent as 1 or 0.
            analogout_usePcal[1] = usePcal ? Decimal.One : Decimal.Zero;
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public SetAnalogOutPressurePackage()
        {
        }

    }

    /// <summary>
    /// Get analog Pressure and Temperature modes
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GetAnalogOutModesPackage : IPackage
    {
        /// <summary>
        /// Ask for temperature mode of channel
        /// </summary>
        [JsonProperty("analogout_useTcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal[] analogout_useTcal = new decimal[1];

        /// <summary>
        /// Ask for pressure mode of channel
        /// </summary>
        [JsonProperty("analogout_usePcal", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public decimal[] analogout_usePcal = new decimal[1];

        /// <summary>
        /// Ask for analog out modes of channel
        /// </summary>
        /// <param name="_channel"></param>
        public GetAnalogOutModesPackage(int _channel)
        {
            // Both keys carry the same channel, so one request returns both modes.
            analogout_useTcal[0] = Convert.ToDecimal(_channel);
            analogout_usePcal[0] = Convert.ToDecimal(_channel);
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public GetAnalogOutModesPackage()
        {
        }
    }

    /// <summary>
    /// Ask to Set and Activate Polarisation for Clark
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PolarisationPackage : IPackage
    {
        /// <summary>
        /// Array index 0 holds the value for the channel .
        /// Array idex 1 holds the polarisation enum value.
        /// Array index 2 holds active or not. Must be 1 for active
        /// </summary>
        [JsonProperty("setpolarisation", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setpolarisation = new int[3];

        /// <summary>
        /// Constructor for setting polarisation value
        /// </summary>
        /// <param name="_channel"> 1-8</param>
        /// <param name="_pol"> enum value of the polarisation required</param>
        public PolarisationPackage(int _channel, int _pol)
        {
            // Three values set the polarisation. The single-value constructor only queries it.
            setpolarisation[0] = _channel;
            setpolarisation[1] = _pol;
            // Must be 1 for the set to take effect.
            setpolarisation[2] = 1;  //Flag to say command is to set multimeter settings, such as polarisation
        }
        /// <summary>
        /// Constructor for getting polarisation value
        /// </summary>
        /// <param name="_channel"> 1-8</param>
        public PolarisationPackage(int _channel)
        {
            // A query sends only the channel, under the same setpolarisation key.
            setpolarisation = new int[] { _channel };
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public PolarisationPackage()
        {
        }
    }

    /// <summary>
    /// Ask to get Current Polarisation setting for chosen channel.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GetPolarisationPackage : IPackage
    {
        /// <summary>
        /// A query uses the setpolarisation key with only the channel, matching the one-value form
        /// of PolarisationPackage.
        /// </summary>
        [JsonProperty("setpolarisation", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setpolarisation = new int[1];

        /// <summary>
        /// Constructor for getting polarisation value
        /// </summary>
        /// <param name="_channel"> 1-8</param>
        public GetPolarisationPackage(int _channel)
        {
            // Only the channel is sent.
            setpolarisation[0] = _channel;
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public GetPolarisationPackage()
        {
        }

    }

    /// <summary>
    /// Ask to get amp range for channel
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GetPreAmpPackage : IPackage
    {
        /// <summary>
        /// Value is channel
        /// </summary>
        [JsonProperty("setpreamprange", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setpreamprange = new int[1];

        /// <summary>
        /// A one-element array is a read of the current range.
        /// </summary>
        public GetPreAmpPackage(int _channel)
        {
            // Only the channel is sent.
            setpreamprange[0] = _channel;
        }
    }

    /// <summary>
    /// Ask to set amp range for channel.  Oxygen Sensors only!
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PreAmpPackage : IPackage
    {
        /// <summary>
        /// First value is channel 0 = all channels different amp settings, 1 is all the same.
        /// 2nd number is range, see enum AmpGain
        /// 3rd  Active enables setting
        /// </summary>
        [JsonProperty("setpreamprange", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] setpreamprange = new int[3];

        /// <summary>
        /// Set an Auto range for channel
        /// </summary>
        /// <param name="_channel"> 0 to 8, 0 is all channels, 1 is the primary channel </param>
        /// <param name="_preamp"> enum value of Auto Range ampluifier</param>
        public PreAmpPackage(int _channel, int _preamp)
        {
            // Channel 0 addresses all channels, per the parameter notes.
            setpreamprange[0] = _channel;
            setpreamprange[1] = _preamp;
            // Must be 1 for the range to be applied.
            setpreamprange[2] = 1;  // Active = may be used
        }
        /// <summary>
        ///  Ask for amp range of channel
        /// </summary>
        /// <param name="_channel"> 0 to 8, 0 is all channels, 1 is the primary channel </param>
        public PreAmpPackage(int _channel)
        {
            // A single value is a query.
            setpreamprange = new int[] { _channel };
        }

        /// <summary>
        /// Deserialization entry point.
        /// </summary>
        public PreAmpPackage()
        {
        }
    }

    /// <summary>
    /// A reply-only shape that holds just the serial. Reader also returns it with an empty serial
    /// for unknown types.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SerialPackage : IPackage
    {
        /// <summary>
        /// Device serial number
        /// </summary>
        [JsonProperty("getserial", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string getserial = "";
    }

    /// <summary>
    /// Reads a channel's sensor memory. It is a long array so large memory words parse without
    /// overflow.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class EepromPackage : IPackage
    {
        /// <summary>
        /// EEPROM  values
        /// </summary>
        [JsonProperty("geteeprom", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long[] geteeprom = new long[1];

        /// <summary>
        /// Read the EEprom of the chosen channel
        /// </summary>
        /// <param name="channel"></param>
        public EepromPackage(int channel)
        {
            // Only constructor, so deserialization also starts with the channel set to 0.
            geteeprom[0] = channel;

        }
    }

    /// <summary>
    /// Same geteeprom key as EepromPackage, with a second value that selects the serial.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SensorSerialPackage : IPackage
    {
        /// <summary>
        /// EEPROM  values
        /// </summary>
        [JsonProperty("geteeprom", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public long[] geteeprom = new long[2];

        /// <summary>
        /// Read the sensor serial from the EEprom of the chosen channel
        /// </summary>
        /// <param name="channel"></param>
        public SensorSerialPackage(int channel)
        {
            // Slot 0 is the channel.
            geteeprom[0] = channel;
            // 1 is the serial entry, matching eeprom_serial_no in SensorElectroChemicalEeprom.
            geteeprom[1] = 1; // get serial
        }
    }
    /// <summary>
    /// Asks the sensor type of one channel.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class SensorTypePackage : IPackage
    {
        /// <summary>
        /// Get the sensor type
        /// </summary>
        [JsonProperty("getsensortype", NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int[] getsensortype = new int[1];

        /// <summary>
        /// Constructor to get sensor type
        /// </summary>
        /// <param name="channel"></param>
        public SensorTypePackage(int channel)
        {
            // Only the channel is sent.
            getsensortype[0] = channel;
        }
    }

    /// <summary>
    /// Reader json package
    /// </summary>
    public class CommandReader : IDisposable
    {
        /// <summary>
        /// The logger is named after the declaring class.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        // This regex matches: "opto": "UWRT 1 1 5 1\r"
        private static readonly Regex OptoScalarToArray = new Regex(@"(\""opto\""\s*:\s*)\""([^\""]+)\""",
            RegexOptions.IgnoreCase);

        /// <summary>
        /// Counts parse failures over the reader's lifetime. It only appears in log lines.
        /// </summary>
        private int jsonErrorCounter;

        /// <summary>
        /// Read the json package type and calls the appropriate method to read the json
        /// </summary>
        /// <param name="type">type of package to read</param>
        /// <param name="_json">json string</param>
        /// <returns></returns>
        public IPackage Reader(Type type, string _json)
        {
            // Remains null if parsing throws, so callers must handle a null result.
            IPackage type_package = null;
            // Holds the cleaned text and is also logged on failure.
            string my_json;
            // "-inf" is not valid JSON, so it becomes NaN, which Newtonsoft.Json accepts. "(null)"
            // is removed entirely, so a value made only of it is left empty.
            my_json = _json.Replace("-inf", "NaN").Replace("(null)", "");
            // A scalar "opto" value is turned into an array: "opto": ["UWRT 1 1 5 1\r"]
            my_json = OptoScalarToArray.Replace(my_json, "${1}[\"${2}\"]");

            // Locking on this serializes reads that share the counter. Outside code that locks the
            // same instance blocks it too.
            lock (this)
            {
                // Any exception is logged and swallowed, and null is returned.
                try
                {
                    // Each type has its own branch so DeserializeObject gets a concrete type.
                    // Adding a package type means adding a branch here.
                    if (type == typeof(DevicePackage))
                    {
                        // A reply missing a key keeps the field initializer's value.
                        type_package = JsonConvert.DeserializeObject<DevicePackage>(my_json);
                    }
                    else if (type == typeof(SettingsPackage))
                    {
                        // Like the other constructor-only types, this one is built through its
                        // constructor, with channel 0, before the JSON fields are applied.
                        type_package = JsonConvert.DeserializeObject<SettingsPackage>(my_json);
                    }
                    else if (type == typeof(SerialPackage))
                    {
                        // Reply-only type.
                        type_package = JsonConvert.DeserializeObject<SerialPackage>(my_json);
                    }
                    else if (type == typeof(DataPackage))
                    {
                        // DataPackage is listed here but declared outside this file.
                        type_package = JsonConvert.DeserializeObject<DataPackage>(my_json);
                    }
                    else if (type == typeof(ChannelsPackage))
                    {
                        // Keys absent from the reply keep their empty defaults.
                        type_package = JsonConvert.DeserializeObject<ChannelsPackage>(my_json);
                    }
                    else if (type == typeof(AnalogChannelsPackage))
                    {
                        // Reads the analog channel settings reply.
                        type_package = JsonConvert.DeserializeObject<AnalogChannelsPackage>(my_json);
                    }
                    else if (type == typeof(CommonSettingsPackage))
                    {
                        // Reads the common settings reply.
                        type_package = JsonConvert.DeserializeObject<CommonSettingsPackage>(my_json);
                    }
                    else if (type == typeof(EepromPackage))
                    {
                        // Reads the sensor memory reply.
                        type_package = JsonConvert.DeserializeObject<EepromPackage>(my_json);
                    }
                    else if (type == typeof(SensorSerialPackage))
                    {
                        // Reads the sensor serial reply.
                        type_package = JsonConvert.DeserializeObject<SensorSerialPackage>(my_json);
                    }
                    else if (type == typeof(SensorTypePackage))
                    {
                        // Reads the sensor type reply.
                        type_package = JsonConvert.DeserializeObject<SensorTypePackage>(my_json);
                    }
                    else if (type == typeof(StoxPackage))
                    {
                        // Reads the STOX settings reply.
                        type_package = JsonConvert.DeserializeObject<StoxPackage>(my_json);
                    }
                    else if (type == typeof(SetStoxPackage))
                    {
                        // Reads the STOX set reply.
                        type_package = JsonConvert.DeserializeObject<SetStoxPackage>(my_json);
                    }
                    else if (type == typeof(StoxOnPackage))
                    {
                        // Reads the STOX on or off reply.
                        type_package = JsonConvert.DeserializeObject<StoxOnPackage>(my_json);
                    }
                    else if (type == typeof(CalibrationPackage))
                    {
                        // Reads the calibration reply.
                        type_package = JsonConvert.DeserializeObject<CalibrationPackage>(my_json);
                    }
                    else if (type == typeof(AnalogOutPackage))
                    {
                        // Reads the analog out reply.
                        type_package = JsonConvert.DeserializeObject<AnalogOutPackage>(my_json);
                    }
                    else if (type == typeof(ActivateAnalogInPackage))
                    {
                        // Reads the analog in activation reply.
                        type_package = JsonConvert.DeserializeObject<ActivateAnalogInPackage>(my_json);
                    }
                    else if (type == typeof(SetCommonSettingsPackage))
                    {
                        // Reads the set common settings reply.
                        type_package = JsonConvert.DeserializeObject<SetCommonSettingsPackage>(my_json);
                    }
                    else if (type == typeof(AnalogOutCalibratedPackage))
                    {
                        // Reads the calibrated analog out reply.
                        type_package = JsonConvert.DeserializeObject<AnalogOutCalibratedPackage>(my_json);
                    }
                    else if (type == typeof(SetAnalogOutPressurePackage))
                    {
                        // Reads the pressure mode reply.
                        type_package = JsonConvert.DeserializeObject<SetAnalogOutPressurePackage>(my_json);
                    }
                    else if (type == typeof(SetAnalogOutTemperaturePackage))
                    {
                        // Reads the temperature mode reply.
                        type_package = JsonConvert.DeserializeObject<SetAnalogOutTemperaturePackage>(my_json);
                    }
                    else if (type == typeof(GetAnalogOutModesPackage))
                    {
                        // Reads the analog out modes reply.
                        type_package = JsonConvert.DeserializeObject<GetAnalogOutModesPackage>(my_json);
                    }
                    else if (type == typeof(SetAnalogOutCalibratedPackage))
                    {
                        // Reads the set calibrated analog out reply.
                        type_package = JsonConvert.DeserializeObject<SetAnalogOutCalibratedPackage>(my_json);
                    }
                    else if (type == typeof(PolarisationPackage))
                    {
                        // Reads the polarisation reply.
                        type_package = JsonConvert.DeserializeObject<PolarisationPackage>(my_json);
                    }
                    else if (type == typeof(GetPolarisationPackage))
                    {
                        // Reads the polarisation query reply.
                        type_package = JsonConvert.DeserializeObject<GetPolarisationPackage>(my_json);
                    }
                    else if (type == typeof(PreAmpPackage))
                    {
                        // Reads the gain range reply.
                        type_package = JsonConvert.DeserializeObject<PreAmpPackage>(my_json);
                    }
                    else if (type == typeof(GetPreAmpPackage))
                    {
                        // Reads the gain range query reply.
                        type_package = JsonConvert.DeserializeObject<GetPreAmpPackage>(my_json);
                    }
                    else if (type == typeof(ChannelPackage))
                    {
                        // Reads the single analog out reply.
                        type_package = JsonConvert.DeserializeObject<ChannelPackage>(my_json);
                    }
                    else if (type == typeof(OptoCalibrateResultPackage))
                    {
                        // Works only because the regex above turns a scalar opto string into the
                        // array this field expects.
                        type_package = JsonConvert.DeserializeObject<OptoCalibrateResultPackage>(my_json);
                    }
                    else if (type == typeof(DataPackageStox))
                    {
                        // DataPackageStox is declared outside this file.
                        type_package = JsonConvert.DeserializeObject<DataPackageStox>(my_json);
                    }
                    else if (type == typeof(OptoPeriodPackage))
                    {
                        // Reads the optical period reply.
                        type_package = JsonConvert.DeserializeObject<OptoPeriodPackage>(my_json);
                    }

                    else
                    {
                        // Unknown types get a non-null placeholder with an empty serial, not null.
                        // Callers tell it apart by its type.
                        type_package = new SerialPackage()
                        {
                            getserial = ""  // is Empty
                        };
                    }
                }
                catch (Exception ex)
                {
                    // The counter is incremented inside the lock, so logged numbers never repeat.
                    jsonErrorCounter++;
                    // The full exception text, including the stack trace, is logged first.
                    Log.Error(ex.ToString());
                    // The cleaned JSON is logged, not the raw input.
                    Log.Error(jsonErrorCounter.ToString() + ": Type: " + type.ToString() + "  -  JSON: " + my_json);
                }

            }
            // Null after a failure, a SerialPackage for unknown types, otherwise the parsed
            // package.
            return type_package;
        }

        /// <summary>
        /// Read the json streamed with the specified interface type.
        /// </summary>
        /// <param name="type_package">Interface of object to use in parse</param>
        /// <param name="json">json to parse</param>
        /// <returns></returns>
        public IPackage Reader(IPackage type_package, string json)
        {
            // Unlike the type overload, this one neither cleans the text nor catches errors, so
            // bad JSON throws to the caller.
            lock (this)
            {
                // Creates an object that is discarded right away.
                new JObject();
                // With no template, the untyped overload yields a JToken. Casting that to IPackage
                // throws InvalidCastException for object input.
                if (type_package == null)
                {
                    return (IPackage)JsonConvert.DeserializeObject(json);
                }
                // Only the runtime type of the argument is used. Its field values are not copied
                // into the result.
                return (IPackage)JsonConvert.DeserializeObject(json, type_package.GetType());
            }
        }

        #region IDisposable Support

        /// <summary>
        /// Set once and never cleared, so repeat Dispose calls do nothing.
        /// </summary>
        private bool disposedValue; // To detect redundant calls

        /// <summary>
        /// Holds no resources; it only records that disposal happened.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against repeated disposal.
            if (!disposedValue)
            {
                // Records that Dispose has run.
                disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            // There is no finalizer, so this call has no effect, but it keeps the standard
            // pattern.
            GC.SuppressFinalize(this);
        }


        #endregion
    }

    /// <summary>
    /// Time conversion shared by the drivers.
    /// </summary>
    public static class Helpers
    {
        /// <summary>
        /// Returns whole seconds since 1970-01-01 in the same kind as target. For example,
        /// 1970-01-02 00:00 gives 86400.
        /// </summary>
        public static long ToUnixTimestamp(DateTime target)
        {
            // Using target.Kind means no time zone shift happens. A local time yields local epoch
            // seconds, unlike the UTC conversion in CalibrationPackage.
            var date = new DateTime(1970, 1, 1, 0, 0, 0, target.Kind);
            // Convert.ToInt64 rounds to the nearest second with ties to even, rather than
            // truncating. For example, 1.5 seconds gives 2.
            return Convert.ToInt64((target - date).TotalSeconds);
        }
    }
}
