/*
 * Defines the WCF duplex contract pair for the service layer. IBriteZaDuplexService carries
 * client-to-service calls, and IBriteZaDuplexCallback carries service-to-client pushes over the
 * same session channel. Operations marked IsOneWay return nothing and do not wait for the other
 * side, so a failure there is not reported to the caller. Request-reply operations such as
 * GetLatestValue and the calibration methods do return a result or a fault. The ServiceKnownType
 * lists tell the serializer which concrete types may be sent, for example in place of the declared
 * ICalibration, and a type missing from them cannot be serialized through the contract.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.BriteZaServiceClient;
using Suite.Device.Enums;

/// <summary>
/// This is the interface for the service layer for the briteZaServiceLibrary.
/// We will use a namp space format for the interface.
/// </summary>

namespace Suite.Device.BriteZa.BriteZaDuplexServiceInterface
{
    /// <summary>
    /// This is the callback from the wcf host when data is fetched. 
    /// </summary>

    [ServiceContract(CallbackContract = typeof(IBriteZaDuplexCallback))]
    [ServiceKnownType(typeof(DeviceContract))]
    [ServiceKnownType(typeof(DeviceListEventArgs))]
    [ServiceKnownType(typeof(DeviceUpdateEvent))]
    [ServiceKnownType(typeof(BritezaDeviceObj))]
    [ServiceKnownType(typeof(BriteZaCalibration))]
    [ServiceKnownType(typeof(NitrateCalibration))]
    [ServiceKnownType(typeof(NitrateCalibrationType))]
    [ServiceKnownType(typeof(NitrateCalibrationPoint))]
    [ServiceKnownType(typeof(NPointCalibration))]
    [ServiceKnownType(typeof(DeviceSensor))]
    [ServiceKnownType(typeof(NPointCalibration))]
    [ServiceKnownType(typeof(ICalibration))]
    [ServiceKnownType(typeof(Enums.SensorUnit))]
    [ServiceKnownType(typeof(SensorElectroChemicalEeprom))]
    [ServiceKnownType(typeof(SensorOpticalEeprom))]
    [ServiceKnownType(typeof(DeviceEvent))]
    [ServiceKnownType(typeof(DeviceInfo))]
    [ServiceKnownType(typeof(Version))]
    public interface IBriteZaDuplexCallback
    {
        /// <summary>
        /// One-way, so the service is not blocked while the client handles the call, and a
        /// client-side exception is not passed back to the service.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendUpdatedList(List<string> items);

        /// <summary>
        /// BritezaDeviceObj is in this contract's known-type list, which lets the list elements be
        /// serialized.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendStream(List<BritezaDeviceObj> devices);

        /// <summary>
        /// Takes a single DeviceContract, the same type that GetDevice and GetDevices return on the
        /// service contract.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SendDeviceList(DeviceContract devices);

    }



    /// <summary>
    /// Name and Namespace fix the contract's wire identity, so clients built against these values
    /// must change if they change. Because of CallbackContract, the host needs a binding that
    /// supports duplex. This known-type list is not the same as the callback's: it adds the
    /// two-point calibration types, AnalogInSettings and SensorData.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IBriteZaDuplexCallback), Namespace = "http://localhost:9001/BriteZaService/BriteZaDuplexService", Name = "BriteZaDuplexService")]
    [ServiceKnownType(typeof(DeviceContract))]
    [ServiceKnownType(typeof(DeviceListEventArgs))]
    [ServiceKnownType(typeof(DeviceUpdateEvent))]
    [ServiceKnownType(typeof(BritezaDeviceObj))]
    [ServiceKnownType(typeof(BriteZaCalibration))]
    [ServiceKnownType(typeof(NitrateCalibration))]
    [ServiceKnownType(typeof(NitrateCalibrationType))]
    [ServiceKnownType(typeof(NitrateCalibrationPoint))]
    [ServiceKnownType(typeof(NPointCalibration))]
    [ServiceKnownType(typeof(BriteZaTwoPointCalibration))]
    [ServiceKnownType(typeof(TwoPointCalibration))]
    [ServiceKnownType(typeof(Enums.SensorUnit))]
    [ServiceKnownType(typeof(ICalibration))]
    [ServiceKnownType(typeof(SensorElectroChemicalEeprom))]
    [ServiceKnownType(typeof(SensorOpticalEeprom))]
    [ServiceKnownType(typeof(DeviceSensor))]
    [ServiceKnownType(typeof(DeviceEvent))]
    [ServiceKnownType(typeof(DeviceInfo))]
    [ServiceKnownType(typeof(Version))]
    [ServiceKnownType(typeof(AnalogInSettings))]
    [ServiceKnownType(typeof(Suite.Device.Sensors.SensorData))]


    /// <summary>
    /// This interface holds the contracts to communicate with the service layer. 
    /// </summary>
    public interface IBriteZaDuplexService
    {
        // Device Interface

        [OperationContract(IsOneWay = true)]
        void Connect();
        /// <summary>
        /// One-way like Connect, so the client gets no confirmation that the disconnect happened.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void Disconnect();
        [OperationContract(IsOneWay = true)]
        void Shutdown();
        /// <summary>
        /// Request-reply, so the caller blocks until the double or a fault comes back.
        /// </summary>
        [OperationContract]
        double GetLatestValue(double maxPeriod, double samplePeriod, string deviceSerial, string sensorSerial);

        // Set configuration of device parameters

        [OperationContract] bool SetFieldCalibration(string device, BriteZaCalibration calibration, int channel);
        /// <summary>
        /// The calibration setters report success as a bool. They pick the target by device string
        /// and channel.
        /// </summary>
        [OperationContract] bool SetNitrateFieldCalibration(string device, NitrateCalibration calibration, int channel);
        /// <summary>
        /// Takes BriteZaTwoPointCalibration, while SetFieldCalibrationOptode below takes
        /// TwoPointCalibration. Both are listed as known types on this contract only.
        /// </summary>
        [OperationContract] bool SetFieldCalibrationOptodeUni(string device, BriteZaTwoPointCalibration calibration, int channel);
        [OperationContract] bool SetFieldCalibrationOptode(string device, TwoPointCalibration calibration, int channel);
        /// <summary>
        /// CalibrateHighOptode and CalibrateLowOptode take only the device, with no channel.
        /// </summary>
        [OperationContract] bool CalibrateHighOptode(string device);
        [OperationContract] bool CalibrateLowOptode(string device);
        /// <summary>
        /// Returns the optode calibration result as a plain double array.
        /// </summary>
        [OperationContract] double[] ReadOptodeCalibrationResult(string device);

        /// <summary>
        /// From here on, the configuration setters are one-way. A wrong serial or channel gives the
        /// caller no error, and it gets no sign that the write succeeded.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetPreAmp(string deviceSerial, string sensorSerial, int channel, int preamp);
        [OperationContract(IsOneWay = true)]
        void SetANumber(string deviceSerial, string sensorSerial, int channel, float number);
        [OperationContract(IsOneWay = true)]
        void SetPolarisation(string deviceSerial, string sensorSerial, int channel, int pol);
        /// <summary>
        /// Sets every channel setting in one call, including the values that the single-field
        /// setters below also change.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetBriteZaConfiguration(string deviceSerial, string sensorSerial, int channelNumber, bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation, float aNumber, int offset, bool analogOutCalibrated, double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal, bool analogOutPressureCal, bool tempCompensationSolubility);
        /// <summary>
        /// Sets the on value, off value and active flag together. SetStoxActive, SetStoxOn and
        /// SetStoxOff change each one separately.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetStox(string deviceSerial, string sensorSerial, int channel, int stoxon, int stoxoff, bool active);
        [OperationContract(IsOneWay = true)]
        void SetStoxActive(string deviceSerial, string sensorSerial, int channel, bool active);
        [OperationContract(IsOneWay = true)]
        void SetStoxOn(string deviceSerial, string sensorSerial, int channel, int stoxon);
        [OperationContract(IsOneWay = true)]
        void SetStoxOff(string deviceSerial, string sensorSerial, int channel, int stoxof);
        [OperationContract(IsOneWay = true)]
        void SetOffset(string deviceSerial, string sensorSerial, int channel, int offset);
        [OperationContract(IsOneWay = true)]
        void SetAnalogOut(string deviceSerial, string sensorSerial, int channel, bool active);
        [OperationContract(IsOneWay = true)]
        void SetAnalogIn(string deviceSerial, string sensorSerial, int channel, bool active);
        /// <summary>
        /// The offset and slope are sent together with the calibrated flag.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetAnalogOutCalibrated(string deviceSerial, string sensorSerial, int channel, bool calibrated , double offset, double slope);
        [OperationContract(IsOneWay = true)]
        void SetAnalogOutTemperature(string deviceSerial, string sensorSerial, int channel, bool analogOutTemperatureCal);
        [OperationContract(IsOneWay = true)]
        void SetAnalogOutPressure(string deviceSerial, string sensorSerial, int channel, bool analogOutPressureCal);
        [OperationContract(IsOneWay = true)]
        void SetTemperatureCompensation(string deviceSerial, string sensorSerial, int channel, bool active);
        [OperationContract(IsOneWay = true)]
        void SetTemperatureCompensationSolubility(string deviceSerial, string sensorSerial, int channel, bool active);
        /// <summary>
        /// The period is given in whole seconds.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void SetOptoPeriod(string deviceSerial, string sensorSerial, int channel, int seconds);

        // Service interface:

        /// <summary>
        /// This will represent a simple ping to the device returning true if the service is up. 
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool Ping();

        /// <summary>
        /// This will fetch a SingleDevice if connected...
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        DeviceContract GetDevice();

        /// <summary>
        /// This will fetch a Device List
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        DeviceContract GetDevices();

        /// <summary>
        /// This will query for devices in the service layer.
        /// </summary>

        [OperationContract(IsOneWay = true)]
        void Enumerate();

    }
}
