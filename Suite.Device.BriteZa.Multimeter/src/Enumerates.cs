/*
 * Declares the enums the multimeter driver uses for analog-in channel identity and firmware
 * status, for the slot index of each value in the electro-chemical and optical sensor EEPROM maps,
 * and for the device run state, plus a delegate that passes a device string and a channel number.
 * All are plain int-backed enums, so a cast gives the number a member stands for. Both EEPROM maps
 * number their members 0 to 31 without gaps, and in each one the user or field calibration block
 * repeats a factory block in the same order at a fixed offset.
 */
using System.Linq;
using Newtonsoft.Json;



namespace Suite.Device.BriteZa.Multimeter
{
    /// <summary>
    /// Enable or Disable  AnalogIn
    /// </summary>
    public enum AnalogInChannel
    {
        /// <summary>
        /// Unknown is 0, so a default-initialized AnalogInChannel reads as Unknown.
        /// </summary>
        [JsonProperty("unknown")]
        Unknown = 0,

        /// <summary>
        /// The two literals are joined at compile time into one constant, as attribute arguments
        /// must be constants. Values 1 and 2 here differ from the 8 and 9 of
        /// AnalogChannelsPackage.AnalogChannel, so casting one enum to the other does not give the
        /// channel number that package sends.
        /// </summary>
        [JsonProperty("Ana_" +
                      "log_In_Channel_1")]
        Analog_In_Channel_1 = 1,

        [JsonProperty("Analog_In_Channel_2")]
        Analog_In_Channel_2 = 2,
    }

    /// <summary>
    /// AnalogIn first  time activation
    /// </summary>
    public enum AnalogInChannelActivatedInFirmware
    {
        /// <summary>
        /// First time  is unknown
        /// </summary>
        [JsonProperty("unknown")]
        Unknown = 0,

        /// <summary>
        /// Activated  previously
        /// </summary>
        [JsonProperty("yes")]
        Yes = 1,

        /// <summary>
        /// First activation
        /// </summary>
        [JsonProperty("no")]
        No = 2,
    }

    /// <summary>
    /// AnalogIn available in Device?
    /// </summary>
    public enum AnalogInChannelAvailableInFirmware
    {
        /// <summary>
        /// Unknown - must activate
        /// </summary>
        [JsonProperty("unknown")]
        Unknown = 0,

        /// <summary>
        /// AnalogIn channels are available.
        /// Response for "FORCE"  from device
        /// </summary>
        [JsonProperty("Yes")]
        Yes = 1,

        /// <summary>
        /// AnalogIn channels are NOT available in firmware.
        /// Response for "OK"  from device
        /// </summary>
        [JsonProperty("No")]
        No = 2,
    };

    /// <summary>
    /// Electro-Chemical Eeprom used to find values from EEPROM
    /// </summary>
    public enum SensorElectroChemicalEeprom
    {
        /// <summary>
        /// Each member's value is its slot in the sensor EEPROM, running 0 to 31 without gaps, so
        /// renumbering any member shifts every index after it.
        /// </summary>
        [JsonProperty("eeprom_format_type")]
        eeprom_format_type = 0,  // FACTORY

        /// <summary>
        /// Slot 1 is the same number SensorSerialPackage puts in the second geteeprom element to
        /// request the serial.
        /// </summary>
        [JsonProperty("eeprom_serial_no")]
        eeprom_serial_no = 1, // FACTORY

        [JsonProperty("eeprom_preamp_setup")]
        eeprom_preamp_setup = 2, // FACTORY

        [JsonProperty("eeprom_fac_temp_comp_aNumber1")]
        eeprom_fac_temp_comp_aNumber1 = 3,  // FACTORY

        [JsonProperty("eeprom_fac_temp_comp_as")]
        eeprom_fac_temp_comp_as = 4,  // FACTORY

        [JsonProperty("eeprom_fac_temp_comp_bs")]
        eeprom_fac_temp_comp_bs = 5,  // FACTORY

        [JsonProperty("eeprom_fac_calibration_Slope_Intercept")]
        eeprom_fac_calibration_Slope_Intercept = 6,  // FACTORY 

        [JsonProperty("eeprom_fac_calibration_Temp")]
        eeprom_fac_calibration_Temp = 7,   // FACTORY

        [JsonProperty("eeprom_fac_calibration_pressure")]
        eeprom_fac_calibration_pressure = 8,   // FACTORY

        [JsonProperty("eeprom_fac_calibration_relative_humidity")]
        eeprom_fac_calibration_relative_humidity = 9,    // FACTORY

        [JsonProperty("eeprom_fac_calibration_time")]
        eeprom_fac_calibration_time = 10,    // FACTORY

        [JsonProperty("eeprom_crc_factory_settings")]
        eeprom_crc_factory_settings = 11,    // FACTORY

        /// <summary>
        /// Slots 12 to 21 repeat factory slots 2 to 11 in the same order, so a user slot is its
        /// factory slot plus 10; for example eeprom_fac_calibration_Temp 7 pairs with
        /// eeprom_field_calibration_Temp 17.
        /// </summary>
        [JsonProperty("eeprom_field_preamp_setup")]
        eeprom_field_preamp_setup = 12, // USER

        [JsonProperty("eeprom_field_temp_comp_aNumber1")]
        eeprom_field_temp_comp_aNumber1 = 13,   // USER

        [JsonProperty("eeprom_field_temp_comp_as")]
        eeprom_field_temp_comp_as = 14,   // USER

        [JsonProperty("eeprom_field_temp_comp_bs")]
        eeprom_field_temp_comp_bs = 15,   // USER

        [JsonProperty("eeprom_field_calibration_Slope_Intercept")]
        eeprom_field_calibration_Slope_Intercept = 16,    // USER

        [JsonProperty("eeprom_field_calibration_Temp")]
        eeprom_field_calibration_Temp = 17,   // USER

        [JsonProperty("eeprom_field_calibration_pressure")]
        eeprom_field_calibration_pressure = 18,    // USER

        [JsonProperty("eeprom_field_calibration_relative_humidity")]
        eeprom_field_calibration_relative_humidity = 19,   // USER

        [JsonProperty("eeprom_field_calibration_time")]
        eeprom_field_calibration_time = 20,   // USER

        [JsonProperty("eeprom_crc_field_settings")]
        eeprom_crc_field_settings = 21,   // USER

        /// <summary>
        /// Slots 22 to 26 each have a single copy, with no factory or user twin.
        /// </summary>
        [JsonProperty("eeprom_flags")]
        eeprom_flags = 22,   // -SHARE Bits that may be shared between FACT & USER

        [JsonProperty("eeprom_stox_flags")]
        eeprom_stox_flags = 23,   // -SHARE
       
        [JsonProperty("eeprom_first_time_used")]
        eeprom_first_time_used = 24,   // -SHARE

        [JsonProperty("eeprom_minimum_temp")]
        eeprom_minimum_temp = 25,   // SHARE to be used by STATS

        [JsonProperty("eeprom_maximum_temp")]
        eeprom_maximum_temp = 26,    // SHARE to be used by STATS

        /// <summary>
        /// Reserved slot 27 holds its place so that the interference entries stay at 28 to 30, with
        /// reserved5 taking the last slot, 31.
        /// </summary>
        [JsonProperty("reserved1")]
        reserved1 = 27,
       
        [JsonProperty("eeprom_field_interference_k_c")]
        eeprom_field_interference_k_c = 28,
       
        [JsonProperty("eeprom_field_interference_k_c2")]
        eeprom_field_interference_k_c2 = 29,

       [JsonProperty("eeprom_field_interference_cbg")]
        eeprom_field_interference_cbg= 30,

        [JsonProperty("reserved5")]
        reserved5 = 31
    }

/// <summary>
/// Optical Eeprom used to find values from EEPROM
/// </summary>
public enum SensorOpticalEeprom
    {
        /// <summary>
        /// The optical map follows the same scheme as the electro-chemical one: each value is its
        /// slot, 0 to 31 with no gaps.
        /// </summary>
        [JsonProperty("reg5_format_type")]
        reg5_format_type = 0,

        /// <summary>
        /// This and every later property string begins with a space, unlike reg5_format_type, so
        /// text compared against these strings must include that space.
        /// </summary>
        [JsonProperty(" reg5_serial_no")]
        reg5_serial_no = 1,

        [JsonProperty(" reg5_opto_setup")]
        reg5_opto_setup = 2,

        [JsonProperty(" reg5_calibration_factor_f")]
        reg5_calibration_factor_f = 3,

        [JsonProperty(" reg5_calibration_factor_m")]
        reg5_calibration_factor_m = 4,

        [JsonProperty(" reg5_temp_comp_tau0_T")]
        reg5_temp_comp_tau0_T = 5,

        [JsonProperty(" reg5_temp_comp_KSV_T")]
        reg5_temp_comp_KSV_T = 6,

        [JsonProperty(" reg5_temp_comp_f_T")]
        reg5_temp_comp_f_T = 7,

        [JsonProperty(" reg5_temp_comp_m_T")]
        reg5_temp_comp_m_T = 8,

        [JsonProperty(" reg5_calibration_phi0")]
        reg5_calibration_phi0 = 9,

        [JsonProperty(" reg5_calibration_phi100")]
        reg5_calibration_phi100 = 10,

        [JsonProperty(" reg5_calibration_T0")]
        reg5_calibration_T0 = 11,

        [JsonProperty(" reg5_calibration_T100")]
        reg5_calibration_T100 = 12,

        [JsonProperty(" reg5_calibration_pressure")]
        reg5_calibration_pressure = 13,

        [JsonProperty(" reg5_calibration_relative_humidity")]
        reg5_calibration_relative_humidity = 14,

        [JsonProperty(" reg5_calibration_time")]
        reg5_calibration_time = 15,

        [JsonProperty(" reg5_crc_factory_settings")]
        reg5_crc_factory_settings = 16,

        /// <summary>
        /// Field slots 17 to 24 repeat factory slots 9 to 16 in order, so a field slot is its
        /// factory slot plus 8; for example reg5_calibration_T0 11 pairs with
        /// reg5_field_calibration_T0 19.
        /// </summary>
        [JsonProperty(" reg5_field_calibration_phi0")]
        reg5_field_calibration_phi0 = 17,

        [JsonProperty(" reg5_field_calibration_phi100")]
        reg5_field_calibration_phi100 = 18,

        [JsonProperty(" reg5_field_calibration_T0")]
        reg5_field_calibration_T0 = 19,

        [JsonProperty(" reg5_field_calibration_T100")]
        reg5_field_calibration_T100 = 20,

        [JsonProperty(" reg5_field_calibration_pressure")]
        reg5_field_calibration_pressure = 21,

        [JsonProperty(" reg5_field_calibration_relative_humidity")]
        reg5_field_calibration_relative_humidity = 22,


        [JsonProperty(" reg5_field_calibration_time")]
        reg5_field_calibration_time = 23,

        [JsonProperty(" reg5_field_crc_settings")]
        reg5_field_crc_settings = 24,

        /// <summary>
        /// Slots 25 to 28 have no factory twin.
        /// </summary>
        [JsonProperty(" reg5_first_time_used")]
        reg5_first_time_used = 25,

        [JsonProperty(" reg5_number_of_measurements")]
        reg5_number_of_measurements = 26,

        [JsonProperty(" reg5_minimum_temp")]
        reg5_minimum_temp = 27,

        [JsonProperty(" reg5_maximum_temp")]
        reg5_maximum_temp = 28,

        [JsonProperty(" reserved1")]
        reserved1 = 29,

        [JsonProperty(" reserved2")]
        reserved2 = 30,

        [JsonProperty(" reserved3")]
        reserved3 = 31 // Size MUST be 32 at this moment
    }

/// <summary>
/// Current state of device
/// </summary>
public enum BriteZaDeviceState
    {
        /// <summary>
        /// Started is 0 and Unknown is 3, so a default-initialized BriteZaDeviceState reads as
        /// Started, not Unknown.
        /// </summary>
        Started = 0,

        Stopped = 1,

        Paused = 2,

        Unknown = 3
    }

    /// <summary>
    /// Handlers receive the device as a string and the channel as an int, and return nothing.
    /// </summary>
    public delegate void UpdateDeviceSensor(string device, int channel);

}
