/*
 * Discovers motor axes on every serial port. Each port is opened at 19200 baud, 8N1, through one
 * Communicator, which is probed for X, Y and Z by building a MotorDevice for each axis. Every axis
 * that answers is returned and triggers a firmware read. Ports with no answering axis are
 * disconnected, while ports with at least one stay open for the returned devices. The firmware
 * string is parsed into a revision number, and if that number is on the known problem list a modal
 * warning dialog is shown on the UI thread before enumeration continues.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using log4net;
using System.Windows;
using Suite.Device.Motor.Views;
using Suite.Device.Motor.ViewModels;

namespace Suite.Device.Motor
{
    public class MotorDeviceEnumerator : IDeviceEnumerator
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private SerialPorts _serialPorts;
        /// <summary>
        /// Compared to the parsed revision by exact double equality, so the text "4.03" matches
        /// this entry.
        /// </summary>
        private readonly List<double> KnownProblematicFirmwareRevisions = new List<double> { 4.03 };

        public MotorDeviceEnumerator()
        {
            Exceptions = new List<string>();
        }

        public IEnumerable<ICOMDevice> FindDevices()
        {
            var devices = new List<ICOMDevice>();
            if (GetSerialPorts() != null)
            {
                var axes = new[] {MotorAxis.X, MotorAxis.Y, MotorAxis.Z};

                foreach (var port in GetSerialPorts().GetPortNames())
                {
                    // One Communicator per port is shared by all axis devices found on it.
                    var communicator = new Communicator(port);
                    communicator.Connect();
                    if (communicator.IsConnected)
                    {
                        bool foundMotorAxis = false;

                        foreach (var axis in axes)
                        {
                            var device = new MotorDevice(communicator, axis);

                            if (device.CheckIfAxisExists())
                            {
                                devices.Add(device);
                                foundMotorAxis = true;

                                // The firmware is read once for each found axis, so a problematic
                                // revision can show the warning once for every axis on a port.
                                if (foundMotorAxis)
                                {
                                    var firmwareString = device.CheckFirmwareVersion();
                                    SetFirmwareRevision(firmwareString);
                                }
                            }
                        }
                        // Releases ports where no axis answered.
                        if (!foundMotorAxis)
                        {
                            communicator.Disconnect();
                        }
                    }
                }
            }
            else
            {
                Log.Warn("Failed to initialize motor serial ports.");
            }
            return devices;
        }


        /// <summary>
        /// Last parsed revision; each successfully parsed firmware string overwrites it.
        /// </summary>
        private double FirmwareRevision { get; set; }

        /// <summary>
        /// Parses the firmware revision number from the firmware string received from a DIVA device
        /// </summary>
        private void SetFirmwareRevision(string firmwareText)
        {
            try
            {
                // Splitting on commas and spaces keeps empty entries, so a comma followed by a
                // space shifts every later token by one index.
                var firmwareRevisionSplit = firmwareText.Split(new char[] { ',', ' ' });

                // Expects token 1 to contain diva, token 2 to contain micos and token 4 to hold
                // the revision, matched case-insensitively. Otherwise nothing is recorded and no
                // warning can follow.
                if (firmwareRevisionSplit != null &&
                    firmwareRevisionSplit.Length >= 5 &&
                    firmwareRevisionSplit[1].ToLower().Contains("diva") &&
                    firmwareRevisionSplit[2].ToLower().Contains("micos")

                    )
                {
                    // Invariant culture makes "4.03" parse with a dot on any system locale. A
                    // malformed number throws and is logged below.
                    FirmwareRevision = Double.Parse(firmwareRevisionSplit[4], CultureInfo.InvariantCulture);

                    AssessFirmwareVersion();
                }
            }
            catch (Exception ex)
            {
                // Also reached when firmwareText is null, since Split is then called on a null
                // reference.
                Log.Error("Error while trying to parse the Lab MC firmware revision " + firmwareText);
                Log.Error(ex);
            }
        }

        private void AssessFirmwareVersion()
        {
            var firmwareRevision = FirmwareRevision;

            if (KnownProblematicFirmwareRevisions.Contains(firmwareRevision))
            {
                Log.Info("Lab MC firmware version is found to be problematic due to known bugs contained in this revision. We will display a cautionary warning.");

                // Invoke blocks until the delegate finishes, and ShowDialog is modal, so
                // FindDevices waits until the user closes the warning.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    var motorWarningView = new MotorWarningDialogView();

                    // Relies on the view's DataContext being a MotorWarningDialogViewModel; the as
                    // cast gives null otherwise.
                    var motorWarningViewModel = motorWarningView.DataContext as MotorWarningDialogViewModel;

                    motorWarningViewModel.CloseWindow += (object e, EventArgs v) =>
                    {
                        motorWarningView.Close();
                    };

                    // Owner is the active window, or null if none is active, in which case
                    // CenterOwner has nothing to center on.
                    motorWarningView.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                    motorWarningView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                    motorWarningView.ShowDialog();
                }));
            }
        }

        public List<string> Exceptions { get; set; }

        private ICOMDevice LookForMotorAxisOnPort(ICommunicator communicator, MotorAxis axis)
        {
            // A null communicator yields null, as does a port where the axis does not answer.
            if (communicator != null)
            {
                var device = new MotorDevice(communicator, axis);

                if (device.CheckIfAxisExists())
                {
                    return device;
                }
            }
            return null;
        }

        private SerialPorts GetSerialPorts()
        {
            if (_serialPorts == null)
            {
                // Created once on first use and reused by later scans.
                _serialPorts = new SerialPorts(19200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
            }
            return _serialPorts;
        }
    }
}
