/*
 * Declares the version 1 contract shapes that reduce the internal device and sensor objects to a
 * few public fields. BriteZaDevice is built from a BritezaDeviceObj and makes one BriteZaSensor
 * from each of its DeviceSensor entries, so the device's serial and name and a subset of each
 * sensor's settings are all that carry over. SensorReading and BriteZaDevices wrap a single
 * reading string and a device list.
 */
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Device.BriteZa.BriteZaDuplexServiceInterface.V1
{
    [DataContract(Namespace = "http://localhost:9001/BriteZaService/api/v1")]
    public class SensorReading
    {
        [DataMember]
        public string Reading;
    }

    [DataContract(Namespace = "http://localhost:9001/BriteZaService/api/v1")]
    public class BriteZaDevices
    {
        [DataMember]
        public List<BriteZaDevice> Devices=new List<BriteZaDevice>();
    }

    [DataContract(Namespace = "http://localhost:9001/BriteZaService/api/v1")]
    public class BriteZaDevice
    {
        [DataMember]
        public string DeviceSerial;
        [DataMember]

        public string Name;
        [DataMember]

        public List<BriteZaSensor> Sensors = new List<BriteZaSensor>();
        /// <summary>
        /// Being private, it forces code outside the class to build a device from a
        /// BritezaDeviceObj, while DataContractSerializer does not need it when it reads messages.
        /// </summary>
        private BriteZaDevice()
        {

        }
        public BriteZaDevice(BritezaDeviceObj devObj)
        {
            DeviceSerial = devObj.serial;
            Name = devObj.name;

            // Replaces the initialized list and adds one BriteZaSensor per DeviceSensor in the
            // same order. If devObj.sensors is null, the foreach throws a NullReferenceException.
            Sensors = new List<BriteZaSensor>();
            foreach (var _sensor in devObj.sensors)
            {
                Sensors.Add(new BriteZaSensor(_sensor));
            }
        }
    }

    [DataContract(Namespace = "http://localhost:9001/BriteZaService/api/v1")]
    public class BriteZaSensor
    {

        [DataMember]
        public bool AnalogOut;
        [DataMember]
        public int Channel;
        [DataMember]
        public bool IsCalibrated;
        [DataMember]
        public double Gain;
        [DataMember]

        public string Name;
        [DataMember]

        public string SensorSerial;
        [DataMember]
        public string SensorType;
        [DataMember]

        public bool UseTemperatureCompensation;
        [DataMember]

        public string Unit;

        public BriteZaSensor()
        {

        }
        public BriteZaSensor(DeviceSensor devSensorObj)
        {
            AnalogOut = devSensorObj.AnalogOut;
            // Channel comes from sensorChannelNumber, not from DeviceSensor.Number.
            Channel = devSensorObj.sensorChannelNumber;
            IsCalibrated = devSensorObj.IsCalibrated;
            Name = devSensorObj.Name;
            Gain = devSensorObj.Gain;
            SensorSerial = devSensorObj.sensorSerial;
            // A serial of "0" and a missing serial both become "None", so "0" becomes "None" and
            // "A12" stays "A12".
            if (SensorSerial == "0" || SensorSerial == null) SensorSerial = "None";
            SensorType = devSensorObj.sensorType;
            UseTemperatureCompensation = devSensorObj.UseTemperatureCompensation;
            Unit = devSensorObj.Unit;
        }
    }
}
