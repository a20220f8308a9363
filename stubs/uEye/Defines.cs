// Stand-in for the uEye camera SDK for .NET: its status codes and enumerations, the camera list
// (uEye.Info) and the types it hands out (uEye.Types).
using System;

namespace uEye
{
    public static class Defines
    {
        public enum Status
        {
            Success = 0,
            NoSuccess = -1
        }

        public enum DeviceEnumeration
        {
            UseDeviceId = 0x8000
        }

        public enum DisplayMode
        {
            DiB
        }

        public static class Whitebalance
        {
            public enum Type
            {
                ColorTemperature
            }
        }
    }

    public static class Info
    {
        public static class Camera
        {
            /// <summary>
            /// Lists the one simulated camera, whether or not it is open.
            /// </summary>
            public static Defines.Status GetCameraList(out Types.CameraInformation[] cameraList)
            {
                cameraList = new[] { new Types.CameraInformation { DeviceID = uEye.Camera.SimulatedDeviceId, Model = "Simulated camera" } };
                return Defines.Status.Success;
            }
        }
    }
}

namespace uEye.Types
{
    public class CameraInformation
    {
        public int DeviceID { get; set; }
        public string Model { get; set; }
    }

    public class Range<T>
    {
        public Range(T minimum, T maximum, T increment)
        {
            Minimum = minimum;
            Maximum = maximum;
            Increment = increment;
        }

        public T Minimum { get; }
        public T Maximum { get; }
        public T Increment { get; }
    }
}
