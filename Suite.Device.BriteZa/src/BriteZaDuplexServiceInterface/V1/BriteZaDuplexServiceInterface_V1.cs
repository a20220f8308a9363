using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.BriteZaServiceClient;
using Suite.Device.Enums;

namespace Suite.Device.BriteZa.BriteZaDuplexServiceInterface.V1
{
    // V1

    public static class Global
    {
        /// <summary>
        /// ServiceName and ServiceEndpoint become the contract Name and Namespace of the web API,
        /// so changing them changes the contract identity seen by clients.
        /// </summary>
        public const string ServiceName = "BritezaAPIV1";
        public const string ServiceEndpoint = "http://localhost:9001/BriteZaService/api/v1";

    }

    /// <summary>
    /// SessionMode.NotAllowed makes each request independent, which suits plain HTTP GET calls with
    /// no per-client state.
    /// </summary>
    [ServiceContract(Namespace = Global.ServiceEndpoint, Name = Global.ServiceName, SessionMode = SessionMode.NotAllowed)]
    [ServiceKnownType(typeof(SensorReading))]
    [ServiceKnownType(typeof(BriteZaSensor))]
    [ServiceKnownType(typeof(BriteZaDevice))]
    [ServiceKnownType(typeof(BriteZaDevices))]
    public interface IBriteZaHttpApiServiceV1
    {

        /// <summary>
        /// This exposes the V1/LatestValue API endpoint A - GET
        /// </summary>
        /// <param name="deviceSerial">Serial string for the device</param>
        /// <param name="sensorSerial">SerialSerial string for the sensor</param>
        /// <param name="channelNumber">Channel number for the sensor</param>
        /// <returns>Returns a SensorReading containing DeviceSerial, SensorSerial, and Value of Measurement</returns>

        [OperationContract(Name = "LatestValue")]
        [WebInvoke(UriTemplate = "LatestValue?deviceSerial={deviceSerial}&sensorSerial={sensorSerial}&channelNumber={channelNumber}", Method = "GET")]
        SensorReading V1_GetLatestValue(string deviceSerial, string sensorSerial, string channelNumber);

        /// <summary>
        /// This will return the connected devices.
        /// </summary>
        /// <returns>Returns a List of Devices including hardware version and firmware version</returns>

        [OperationContract(Name = "Devices")]
        [WebInvoke(UriTemplate = "Devices", Method = "GET")]
        BriteZaDevices V1_GetDevices();

    }
}
