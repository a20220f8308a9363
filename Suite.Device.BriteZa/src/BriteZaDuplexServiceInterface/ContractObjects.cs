/*
 * Defines the data-contract types that carry device and sensor state between the duplex service
 * and its clients. DeviceContract bundles a full device list with added and removed lists, an
 * event kind and a channel. Each BritezaDeviceObj holds one device and its DeviceSensor entries,
 * and each DeviceSensor is a flat snapshot of one channel's settings, calibration numbers and
 * latest readings. DeviceUpdateEvent is a separate single-value message whose members are exposed
 * through properties rather than fields.
 */
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Suite.Device.BriteZa.BriteZaDuplexServiceInterface
{
    /// <summary>
    /// Sent whole, so the receiver gets the current Devices list and the AddedDevices and
    /// RemovedDevices changes together in one message. The field initializers only run when the
    /// object is built in code, because DataContractSerializer skips constructors and initializers
    /// when it reads a message, so a received list can still be null if the sender sent null.
    /// </summary>
    [DataContract]
    public class DeviceContract
    {
        [DataMember]
        public List<BritezaDeviceObj> Devices=new List<BritezaDeviceObj>();
        [DataMember]
        public List<BritezaDeviceObj> RemovedDevices = new List<BritezaDeviceObj>();
        [DataMember]
        public List<BritezaDeviceObj> AddedDevices = new List<BritezaDeviceObj>();
        [DataMember]
        public BriteZaServiceClient.DeviceEvent deviceEvent;
        [DataMember]
        public int Channel;
    }
    /// <summary>
    /// None of these lists is initialized, so each stays null until the code that raises the event
    /// sets it.
    /// </summary>
    [DataContract]
    public class DeviceListEventArgs : EventArgs
    {
        [DataMember]
        public List<BritezaDeviceObj> Devices;
        [DataMember]
        public List<BritezaDeviceObj> RemovedDevices;
        [DataMember]
        public List<BritezaDeviceObj> AddedDevices;
    }

    /// <summary>
    /// Identifies a device by serial and channel. The sensors list starts empty so code that builds
    /// one can add to it at once.
    /// </summary>
    [DataContract]
    public class BritezaDeviceObj
    {
        [DataMember]
        public string serial;
        [DataMember]
        public int channel;
        [DataMember]
        public string name;
        [DataMember]
        public string description;
        [DataMember]
        public string devicetype;


        [DataMember]
        public List<DeviceSensor> sensors = new List<DeviceSensor>();
        [DataMember]
        public BriteZa.Multimeter.DeviceInfo BriteZaDeviceInfo;
    }


    /// <summary>
    /// Some calibration values come in pairs, such as ANumber with ANumberFactory and BNumber with
    /// BNumberFactory, so the current value and the factory value travel side by side.
    /// </summary>
    [DataContract]
    public class DeviceSensor : EventArgs
    {

        [DataMember]
        public  string Name ;
        [DataMember]
        public  int Number ;
        [DataMember]
        public  decimal PreAmp ;
        [DataMember]
        public  int Polarisation ;
        [DataMember]
        public  float ANumber ;
        [DataMember]
        public  float ANumberFactory ;
        [DataMember]
        public  double BNumber ;
        [DataMember]
        public double BNumberFactory;
        [DataMember]
        public string RawUnit;
        [DataMember]
        public string Unit;
        [DataMember]
        public bool IsCalibrated ;
        [DataMember]
        public DateTime LastSignalTime;
        [DataMember]
        public int Id;
        [DataMember]
        public double Limit;
        [DataMember]
        public double Gain;
        [DataMember]
        public string Comment;
        [DataMember]
        public string CalibrationType ;
        [DataMember]
        public string TemperatureType ;
        [DataMember]
        public string OptodeType ;
        [DataMember]
        public int OptodeStatus ;
        [DataMember]
        public string deviceSerial;
        [DataMember]
        public string sensorSerial;
        [DataMember]
        public int sensorChannelNumber;
        [DataMember]
        public string sensorType;
        [DataMember]
        public string commonBriteZaType;
        [DataMember]
        public double LatestValue;
        [DataMember]
        public double[] SampleValues;
        [DataMember]
        public bool IsActive;
        [DataMember]
        public bool AnalogOut;
        [DataMember]
        public bool AnalogOutCalibrated;
        [DataMember]
        public double AnalogOutSlope;
        [DataMember]
        public double AnalogOutOffset;
        [DataMember]
        public bool AnalogOutPressureCal;
        [DataMember]
        public bool AnalogOutTemperatureCal;
        [DataMember]
        public bool UseTemperatureCompensation;
        [DataMember]
        public bool UseTemperatureCompensationSolubility;
        [DataMember]
        public int[] StoxSettings;
        [DataMember]
        public int StoxParentChannel;
        [DataMember]
        public int StoxReferenceSignal;
        [DataMember]
        public int Offset;
        [DataMember]
        public int SensorSize;
        [DataMember]
        public int SensorFitting;
        [DataMember]
        public int channeltype;
        /// <summary>
        /// Raw EEPROM contents as entries keyed by the enum members of the sensor's EEPROM layout,
        /// with one dictionary for electrochemical sensors and one for optical sensors.
        /// </summary>
        [DataMember]
        public Dictionary<SensorElectroChemicalEeprom, long> Eeprom;
        [DataMember]
        public Dictionary<SensorOpticalEeprom, long> EepromOptical;
        [DataMember]
        public AnalogInSettings AnalogInChannelSettings ;
        // Interference data------
        [DataMember]
        public SensorData[] Buffer;
        [DataMember]
        public double Interference_k1;
        [DataMember]
        public double Interference_c1;
        [DataMember]
        public double Interference_k2;
        [DataMember]
        public double Interference_c2;
        [DataMember]
        public double Interference_cbg;
    }

    /// <summary>
    /// The public properties carry the DataMember attributes, so the private backing fields are not
    /// serialized themselves.
    /// </summary>
    [DataContract]
    public class DeviceUpdateEvent
    {
        private string serial;
        private string channel_description;
        private double sensorValue;


        /// <summary>
        /// Fills both strings with fixed text so a freshly built event never has a null Serial or
        /// Channel_description, while SensorValue keeps its default of 0.
        /// </summary>
        public DeviceUpdateEvent()
        {
             Serial = "serienummmer";
            Channel_description = "Channel description";
        }
         [DataMember]
        public string Serial
        {
            get { return serial; }
            set { serial = value; }
        }
        [DataMember]
        public string Channel_description
        {
            get { return channel_description; }
            set { channel_description = value; }
        }
        [DataMember]
        public double SensorValue
        {
            get { return sensorValue; }
            set { sensorValue = value; }
        }
    }
}
