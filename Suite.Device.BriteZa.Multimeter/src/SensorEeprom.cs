#region references

using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.BriteZa.Multimeter.Driver;

#endregion

namespace Suite.Device.BriteZa.Multimeter
{
    /// <summary>
    ///     EERPOM for Electro chemical Sensor parameters.
    /// </summary>
    public class SensorEeprom
    {
        public enum EepromType
        {
            ElectroChemical,
            Optical
        }

        EepromPackage eepromPackage;
        public Dictionary<SensorElectroChemicalEeprom, long> Eeprom;
        public Dictionary<SensorOpticalEeprom, long> EepromOptical;

        /// <summary>
        ///     Constructor
        /// </summary>
        /// <param name="sensorEeprom"></param>
        public SensorEeprom(EepromPackage sensorEeprom)
        {
            SetEeprom(sensorEeprom);
        }

        /// <summary>
        ///     Overloaded constructor with input type.
        /// </summary>
        /// <param name="sensorEeprom"></param>
        /// <param name="_type"></param>
        public SensorEeprom(EepromPackage sensorEeprom, EepromType _type)
        {
            // Any type other than Optical, including an undefined enum value, is parsed as
            // electrochemical.
            switch (_type)
            {
                case EepromType.Optical:
                    SetEepromOptical(sensorEeprom);
                    break;
                default:
                    SetEeprom(sensorEeprom);
                    break;
            }
        }

        // constructor used to defind dictionary custom is null
        public SensorEeprom()
        {
            // Only the electrochemical dictionary is created, so optical reads from an instance
            // built this way always return null.
            Eeprom = new Dictionary<SensorElectroChemicalEeprom, long>();
        }
        // 2nd override constructor with custom dictionary.

        public SensorEeprom(Dictionary<SensorElectroChemicalEeprom, long> _Eeprom)
        {
            Eeprom = _Eeprom;
        }

        // overide constructor custom dictionary optical

        public SensorEeprom(Dictionary<SensorOpticalEeprom, long> _Eeprom)
        {
            EepromOptical = _Eeprom;
        }

        /// <summary>
        ///     Converts the read data and stores in dictionary pair.
        /// </summary>
        /// <param name="sensorEeprom"></param>
        public void SetEeprom(EepromPackage sensorEeprom)
        {
            Eeprom = new Dictionary<SensorElectroChemicalEeprom, long>();

            // firmware contains data of length (eeprom structure length + 1)
            // eeprom record is '0' which is fixed.  ignore
            eepromPackage = sensorEeprom;

            var data = eepromPackage.geteeprom.Skip(1).ToArray();
            // The last element after the skipped leading record is never stored, so a package of n
            // values yields n - 2 fields, and fewer than 3 values yield an empty dictionary. Keys
            // are array positions cast to the enum, so index 0 becomes the enum member with value
            // 0.
            for (var i = 0; i < data.Length - 1; i++)
            {
                /// key is index of data array.
                /// corresponds to standard eeprom defination (based on electrochem.xlsx.)
                /// so values of key are fixed.  update them if anything changes.
                Eeprom.Add((SensorElectroChemicalEeprom) i, data[i]);
            }
        }

        /// <summary>
        ///     Converts the read data and stores in dictionary pair.
        /// </summary>
        /// <param name="sensorEeprom"></param>
        public void SetEepromOptical(EepromPackage sensorEeprom)
        {
            EepromOptical = new Dictionary<SensorOpticalEeprom, long>();

            // firmware contains data of length (eeprom structure length + 1)
            // eeprom record is '0' which is fixed.  ignore
            eepromPackage = sensorEeprom;

            var data = eepromPackage.geteeprom.Skip(1).ToArray();
            // Same as the electrochemical loop: the final element is left out and each position is
            // cast directly to the optical enum, so the enum values must match the memory layout
            // in order.
            for (var i = 0; i < data.Length - 1; i++)
            {
                /// key is index of data array.
                /// corresponds to standard eeprom defination (based on electrochem.xlsx.)
                /// so values of key are fixed.  update them if anything changes.
                EepromOptical.Add((SensorOpticalEeprom) i, data[i]);
            }
        }

        /// <summary>
        ///     Reads the eeprom data for the specified field.
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        public long? ReadEepromField(SensorElectroChemicalEeprom field)
        {
            // A missing key, or a dictionary that was never built by this constructor path, is
            // turned into null instead of an exception; callers cannot tell these two cases apart.
            try
            {
                return Eeprom[field];
            }
            catch (Exception)
            {
            }
            return null;
        }

        public long? ReadEepromFieldOptical(SensorOpticalEeprom field)
        {
            // Null is returned both when the field is absent and when only the electrochemical
            // dictionary was filled, since the optical one then stays null.
            try
            {
                return EepromOptical[field];
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
