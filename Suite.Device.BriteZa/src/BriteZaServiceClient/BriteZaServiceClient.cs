/*
 * Acts as the client-side proxy for the duplex BriteZa service, built on WCF's DuplexClientBase.
 * The constructor hands the callback InstanceContext, binding and address to the base class, which
 * creates the Channel that every method here forwards to. Calls the service makes back to the
 * client arrive through the object inside that InstanceContext, not through this class. Connect,
 * Disconnect and Shutdown skip the call when Channel is null, while all other methods use Channel
 * directly. SetPolarisation and SetBriteZaConfiguration print and rethrow exceptions, and the
 * other methods let them pass to the caller unchanged.
 */
using log4net;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using System;
using System.ServiceModel;
using Suite.Device.Sensors;
using Suite.Device.BriteZa.Multimeter;

namespace Suite.Device.BriteZa.BriteZaServiceClient
{
    public class BriteZaServiceClient : DuplexClientBase<IBriteZaDuplexService>, IBriteZaDuplexService
    {
        /// <summary>
        /// callbackInstance must wrap the object that implements the callback contract, because WCF
        /// dispatches service-to-client calls to it.
        /// </summary>
        public BriteZaServiceClient(InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, EndpointAddress endpointAddress) : base(callbackInstance, binding, endpointAddress)
        {

        }

        /// <summary>
        /// The null-conditional call makes this a no-op when Channel is null rather than throwing.
        /// </summary>
        public void Connect()
        {
            Channel?.Connect();
        }
        public void Disconnect()
        {
            Channel?.Disconnect();
        }
        public void Shutdown()
        {
            Channel?.Shutdown();
        }

        /// <summary>
        /// maxPeriod and samplePeriod are passed through unchanged, so their units and meaning are
        /// whatever the service operation defines.
        /// </summary>
        public double GetLatestValue(double maxPeriod, double samplePeriod, string deviceSerial, string sensorSerial)
        {
            return Channel.GetLatestValue(maxPeriod, samplePeriod, deviceSerial, sensorSerial);
        }
        /// <summary>
        /// Returns the service's bool result as is, so a false is never turned into an exception
        /// here.
        /// </summary>
        public bool SetFieldCalibration(string device, BriteZaCalibration calibration, int channel)
        {
            return Channel.SetFieldCalibration(device, calibration, channel);
        }

        public bool SetNitrateFieldCalibration(string device, NitrateCalibration calibration, int channel)
        {
            return Channel.SetNitrateFieldCalibration(device, calibration, channel);
        }

        /// <summary>
        /// Forwards to the SetFieldCalibrationOptode overload that takes BriteZaTwoPointCalibration,
        /// so both optode calibration types reach one service operation name.
        /// </summary>
        public bool SetFieldCalibrationOptodeUni(string device, BriteZaTwoPointCalibration calibration, int channel)
        {
            return Channel.SetFieldCalibrationOptode(device, calibration, channel);
        }
        /// <summary>
        /// Uses the TwoPointCalibration overload of SetFieldCalibrationOptode, while
        /// SetFieldCalibrationOptodeUni reaches the same operation name with a
        /// BriteZaTwoPointCalibration.
        /// </summary>
        public bool SetFieldCalibrationOptode(string device, TwoPointCalibration calibration, int channel)
        {
            return Channel.SetFieldCalibrationOptode(device, calibration, channel);
        }
        public bool CalibrateHighOptode(string device)
        {
            return Channel.CalibrateHighOptode(device);
        }
        public bool CalibrateLowOptode(string device)
        {
            return Channel.CalibrateLowOptode(device);
        }
        /// <summary>
        /// Returns the service's array as is, and this method does not check its length or content.
        /// </summary>
        public double[] ReadOptodeCalibrationResult(string device)
        {
            return Channel.ReadOptodeCalibrationResult(device);
        }


        /// <summary>
        /// Each setter addresses a single sensor by device serial, sensor serial and channel
        /// together, and passes the new value to the service unchanged.
        /// </summary>
        public void SetPreAmp(string deviceSerial, string sensorSerial, int channel, int preamp)
        {
            Channel.SetPreAmp(deviceSerial, sensorSerial,  channel, preamp);
        }

        /// <summary>
        /// Exceptions are written to the console and then rethrown, so a failed polarisation change
        /// reaches the caller, like SetPreAmp.
        /// </summary>
        public void SetPolarisation(string deviceSerial, string sensorSerial, int channel, int pol)
        {
            try
            {
                Channel.SetPolarisation(deviceSerial, sensorSerial, channel, pol);
            }
            catch(Exception e)
            {
                Console.WriteLine(e.ToString());
                throw;
            }
        }

        public bool Ping()
        {
            return Channel.Ping();
        }

        public void SetANumber(string deviceSerial, string sensorSerial, int channel, float number)
        {
            Channel.SetANumber(deviceSerial, sensorSerial,  channel, number);
        }

        public void SetOffset(string deviceSerial, string sensorSerial, int channel, int offset)
        {
            Channel.SetOffset(deviceSerial, sensorSerial,  channel, offset);
        }

        /// <summary>
        /// Passes the arguments to the service in the same positional order. Many of them share a
        /// type (int, bool, double), so swapping two of them compiles but sets the wrong settings.
        /// </summary>
        public void SetBriteZaConfiguration(string deviceSerial, string sensorSerial, int channel, bool stoxactive, int stoxZeroOn, int stoxZeroOff, 
            int polarisation, int preamp, bool analogOut, bool tempCompensation, float aNumber, int offset, bool analogOutCalibrated, 
            double _analogOutOffset, double _analogOutSlope, bool analogOutTemperatureCal, bool analogOutPressureCal, bool tempCompensationSolubility)
        {
            // Like SetPolarisation, any failure is printed and then rethrown, so the caller can see
            // that the configuration was not applied.
            try
            {

                Channel.SetBriteZaConfiguration(deviceSerial, sensorSerial, channel, stoxactive, stoxZeroOn, stoxZeroOff, polarisation, preamp,
                    analogOut, tempCompensation, aNumber, offset, analogOutCalibrated, _analogOutOffset, _analogOutSlope, analogOutTemperatureCal, analogOutPressureCal, tempCompensationSolubility);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
                throw;
            }
        }

        /// <summary>
        /// Sets both STOX values and the active flag in one call, while the three methods below
        /// each change only one of them.
        /// </summary>
        public void SetStox(string deviceSerial, string sensorSerial, int channel, int stoxon, int stoxoff, bool active)
        {
            Channel.SetStox(deviceSerial, sensorSerial,  channel, stoxon, stoxoff, active);
        }
        public void SetStoxActive(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            Channel.SetStoxActive(deviceSerial, sensorSerial, channel, active);
        }
        public void SetStoxOff(string deviceSerial, string sensorSerial, int channel, int stoxoff)
        {
            Channel.SetStoxOff(deviceSerial, sensorSerial, channel,  stoxoff);
        }
        public void SetStoxOn(string deviceSerial, string sensorSerial, int channel, int stoxon)
        {
            Channel.SetStoxOn(deviceSerial, sensorSerial, channel, stoxon);
        }


        public void SetAnalogOut(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            Channel.SetAnalogOut(deviceSerial, sensorSerial, channel, active);
        }
        public void SetAnalogIn(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            Channel.SetAnalogIn(deviceSerial, sensorSerial, channel, active);
        }

        /// <summary>
        /// Sends the calibrated flag with its offset and slope in one call, so these three values
        /// reach the service together.
        /// </summary>
        public void SetAnalogOutCalibrated(string deviceSerial, string sensorSerial, int channel, bool calibrated, double offset, double slope)
        {
            Channel.SetAnalogOutCalibrated(deviceSerial, sensorSerial,  channel,  calibrated,  offset,  slope);
        }

        public void SetAnalogOutTemperature(string deviceSerial, string sensorSerial, int channel, bool analogOutTemperatureCal)
        {
            Channel.SetAnalogOutTemperature(deviceSerial, sensorSerial, channel, analogOutTemperatureCal);
        }

        public void SetAnalogOutPressure(string deviceSerial, string sensorSerial, int channel, bool analogOutPressureCal)
        {
            Channel.SetAnalogOutPressure(deviceSerial, sensorSerial, channel, analogOutPressureCal);
        }

        public void SetTemperatureCompensation(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            Channel.SetTemperatureCompensation(deviceSerial, sensorSerial, channel, active);
        }
        public void SetTemperatureCompensationSolubility(string deviceSerial, string sensorSerial, int channel, bool active)
        {
            Channel.SetTemperatureCompensationSolubility(deviceSerial, sensorSerial, channel, active);
        }
        public void SetOptoPeriod(string deviceSerial, string sensorSerial, int channel, int seconds)
        {
            Channel.SetOptoPeriod(deviceSerial, sensorSerial, channel, seconds);
        }

        /// <summary>
        /// Forwards to the same SetANumber operation as the SetANumber method above, so the two are
        /// interchangeable.
        /// </summary>
        public void SetSetANumber(string deviceSerial, string sensorSerial, int channel, float anumber)
        {
            Channel.SetANumber(deviceSerial, sensorSerial, channel, anumber);
        }

        /// <summary>
        /// Both this and GetDevice take no arguments and return a DeviceContract, and the service
        /// decides what each one fills in.
        /// </summary>
        public DeviceContract GetDevices()
        {
            return Channel.GetDevices();
        }

        public DeviceContract GetDevice()
        {
            return Channel.GetDevice();
        }


        public void Enumerate()
        {
            Channel.Enumerate();
        }
    }
}
