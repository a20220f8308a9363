using System;
using System.Collections.Generic;
using System.Linq;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;

namespace Suite.Device.BriteZa.BriteZaDevice
{
    /// <summary>
    /// Sends a calibration of a sensor to the service; true when the service took it.
    /// </summary>
    public delegate bool CalibrationEventHandler(string deviceSerial, ICalibration calibration, int channel);

    /// <summary>
    /// Asks the service to restart its connection watchdog.
    /// </summary>
    public delegate void ResetBriteZaConnection();

    /// <summary>
    /// An amplifier as the application sees it: built from the device list the BriteZa service
    /// sends, the application-side twin of the service's MultimeterDevice. Values arrive with the
    /// service's stream, and calibrations go back through calibrationDelegate.
    /// </summary>
    public class BriteZaMmm : IDAQDevice
    {
        /// <summary>
        /// Where an optode channel's calibration takes the air pressure from: the amplifier's
        /// pressure channel or a value entered by hand.
        /// </summary>
        public enum PressureMode
        {
            Manual,
            Auto
        }

        public CalibrationEventHandler calibrationDelegate;
        public MultimeterDevice.BriteZaEepromEventHandler EepromDelegate;

        public string DisplayName { get; set; }
        public string DeviceDescription { get; set; }
        public string SerialNumber { get; set; }
        public DeviceInfo BriteZaDeviceInfo { get; set; }
        public IEnumerable<ISensor> Sensors { get; set; } = new List<ISensor>();
        public long Id { get; set; }
        public DeviceType DeviceType { get; set; } = DeviceType.BriteZaMultimeter;
        public bool CanPushCalibrations { get; set; } = true;
        public string ConnectionPort { get; set; }
        public bool IsAlive => true;

        public string Name
        {
            get { return DisplayName; }
            set { DisplayName = value; }
        }

        /// <summary>
        /// Sends an electrochemical calibration to the sensor on its channel.
        /// </summary>
        public void UpdateChannelSettings(BriteZaCalibration calibration)
        {
            calibrationDelegate?.Invoke(SerialNumber, calibration, calibration.Channel);
        }

        /// <summary>
        /// Sends an optode calibration to the sensor on the channel.
        /// </summary>
        public void UpdateChannelSettings(TwoPointCalibration calibration, int channel)
        {
            calibrationDelegate?.Invoke(SerialNumber, calibration, channel);
        }

        public void UpdateChannelSettings(int channel)
        {
        }

        public ISensor GetSensor(int channelNr)
        {
            return Sensors.FirstOrDefault(s => s.ChannelNumber == channelNr);
        }

        public int GetNumberOfChannels()
        {
            return Sensors.Count();
        }

        public bool Connect()
        {
            return true;
        }

        public bool Disconnect()
        {
            return false;
        }

        public bool SendInitCommand()
        {
            return true;
        }

        public bool StartIOBackground()
        {
            return true;
        }

        public bool StopIOBackground()
        {
            return true;
        }

        public int GetBatteryStatus()
        {
            return 100;
        }

        public string GetExtPowerStatus()
        {
            return "External";
        }

        public int InWord(int portNum)
        {
            throw new NotSupportedException();
        }

        public void OutWord(int portNum, int portVal)
        {
            throw new NotSupportedException();
        }

        public void ALoadQueue(IList<ISensor> channelSettings)
        {
            throw new NotSupportedException();
        }
    }
}
