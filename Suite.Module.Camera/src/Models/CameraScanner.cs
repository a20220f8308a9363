/*
 * Builds the list of connected cameras by querying two vendor libraries in turn. It checks uEye
 * cameras through their persistent memory and AxioCam devices through the peak device manager.
 * Each found device becomes a DetectedCamera with availability, serial number and connection info.
 * Scan joins both lists, and a failure anywhere in the AxioCam pass produces a user alert and no
 * AxioCam entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using peak;
using peak.core;
using peak.core.nodes;
using Suite.Module.Camera.Helpers;
using Suite.Module.Camera.Models.Interfaces;
using Telerik.Windows.Controls;
using uEye;

// ReSharper disable once CheckNamespace
namespace Suite.Module.Camera.Models
{
    public class CameraScanner : ICameraScanner
    {
        private static readonly log4net.ILog Log =
            log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Overwritten for every openable AxioCam in a scan, so after the loop it holds the last
        /// opened device and its first remote node map.
        /// </summary>
        private peak.core.Device device;
        private NodeMap nodeMapRemoteDevice;

        /// <summary>
        /// Every camera in the uEye list is returned, available or not; only a successful Init
        /// reads its memory.
        /// </summary>
        private IEnumerable<IDetectedCamera> UEyeCameraScan()
        {
            Info.Camera.GetCameraList(out var cameraList);
            var uEyeDetectedCameras = new List<IDetectedCamera>();
            foreach (var camera in cameraList)
            {
                var detectedCamera = new DetectedCamera { CameraModel = camera.Model };
                var connectionInfo = new uEyeCameraConnectionInfo {DeviceId = camera.DeviceID};
                detectedCamera.ConnectionInfo = connectionInfo;
                var testCamera = new uEye.Camera();

                if (testCamera.Init(camera.DeviceID | 0x8000) == Defines.Status.Success)
                {
                    // The memory read at offset 0 feeds both the UniCam check and the serial read,
                    // so it must be 64 bytes or those helpers throw.
                    testCamera.PersistentMemory.Read(out var testMemory, 0);
                    detectedCamera.IsAvailable = true;
                    detectedCamera.IsUniCam = uEyeValidationHelper.CheckIfIsUniCam(testMemory);
                    detectedCamera.SerialNumber = uEyeValidationHelper.GetSerialNumber(testMemory);
                    testCamera.Exit();
                }
                else
                {
                    detectedCamera.IsAvailable = false;
                    detectedCamera.IsUniCam = IsUniCamLogic.Unknown;
                    detectedCamera.SerialNumber = "Unknown";
                    Log.Warn("Found a camera but it is not available.");
                }

                uEyeDetectedCameras.Add(detectedCamera);
            }

            return uEyeDetectedCameras;
        }

        private IEnumerable<IDetectedCamera> AxioCamR2CameraScan()
        {
            bool hasError = false;
            List<IDetectedCamera> axioCamDetectedCameras = null;
            try
            {
                Library.Initialize();
                var dm = DeviceManager.Instance();
                dm.Update();

                // When no devices are found the library is closed here, the loops below do
                // nothing, and it is closed again at the end.
                if (!dm.Devices().Any())
                {
                    Library.Close();
                }

                // List all available devices
                uint i = 0;
                foreach (DeviceDescriptor d in dm.Devices())
                {
                    Log.Info(i + ": " + d.ModelName() + " (" + d.ParentInterface().DisplayName() + "; " + d.ParentInterface().ParentSystem().DisplayName() + " v." + d.ParentInterface().ParentSystem().Version() + ")");
                    i++;
                }

                var scanDevices = dm.Devices();
                axioCamDetectedCameras = new List<IDetectedCamera>();
                foreach (DeviceDescriptor d in scanDevices)
                {
                    var detectedCamera = new DetectedCamera { CameraModel = d.ModelName(), CameraType = CameraType.AxioCam105R2 };
                    // Every AxioCam entry gets device id 0 regardless of how many are found.
                    var connectionInfo = new AxioCamConnectionInfo { DeviceId = 0 };
                    detectedCamera.ConnectionInfo = connectionInfo;
                    if (d.IsOpenable())
                    {
                        detectedCamera.IsAvailable = true;
                        // If OpenDevice returns null the node map from a previously opened device
                        // is still read for the serial.
                        device = d.OpenDevice(DeviceAccessType.Control);
                        if (device != null)
                        {
                            nodeMapRemoteDevice = device.RemoteDevice().NodeMaps()[0];
                        }

                        detectedCamera.SerialNumber = nodeMapRemoteDevice.FindNode<StringNode>("DeviceUserID")
                            .Value();
                    }
                    else
                    {
                        detectedCamera.IsAvailable = false;
                        detectedCamera.IsUniCam = IsUniCamLogic.Unknown;
                        detectedCamera.SerialNumber = "Unknown";
                        Log.Warn("Found a camera but it is not available.");
                    }


                    // Only serials of exactly six characters that parse as an int are kept;
                    // "012345" passes, "12A456" fails, and unavailable cameras labelled "Unknown"
                    // (seven characters) are always excluded.
                    if (detectedCamera.SerialNumber.Length == 6)
                    {
                        // Check that it can actually be parsed
                        var serialasstring = detectedCamera.SerialNumber;
                        int parseresult = 0;
                        if (int.TryParse(serialasstring, out parseresult))
                        {
                            axioCamDetectedCameras.Add(detectedCamera);
                        }
                    }
                    // else, exclude
                }

                Library.Close();



            }

            catch (Exception)
            {
                hasError = true;
            }

            if (hasError)
            {
                AlertInitializationFailed();
            }

            return axioCamDetectedCameras;
        }

        private static void AlertInitializationFailed()
        {
            // Invoke runs the alert on the UI thread and waits for it; the owner is the active
            // window, or none.
            Application.Current.Dispatcher.Invoke(() =>
            {
                RadWindow.Alert(new DialogParameters
                {
                    Content =
                        "SensorTrace Suite was unable to initialize any connected cameras. \n\nIf the application was just installed you may\r\n need to restart the computer to ensure the camera drivers are loaded correctly.",
                    Header = "SensorTrace Suite error",
                    Owner = Application.Current.Windows.OfType<System.Windows.Window>()
                        .SingleOrDefault(x => x.IsActive)
                });
            });
        }

        /// <summary>
        /// uEye results come first; a null AxioCam result adds nothing, while an exception from the
        /// uEye pass is not caught here.
        /// </summary>
        public IEnumerable<IDetectedCamera> Scan()
        {
            var detectedCameras = new List<IDetectedCamera>();
            detectedCameras.AddRange(UEyeCameraScan());
            var axioCameras = AxioCamR2CameraScan();
            if (axioCameras != null)
            {
                detectedCameras.AddRange(axioCameras);
            }
            return detectedCameras;
        }
    }
}
