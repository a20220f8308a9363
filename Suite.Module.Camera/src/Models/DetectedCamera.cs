/*
 * Plain property holder that the camera scanner fills with one device's identity, availability,
 * UniCam check result, type and connection details.
 */
using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.Models
{
    public class DetectedCamera : IDetectedCamera
    {
        public string SerialNumber { get; set; }
        public bool IsAvailable { get; set; }
        public string CameraModel { get; set; }
        public IsUniCamLogic IsUniCam { get; set; }
        public CameraType CameraType { get; set; }
        public CameraConnectionInfo ConnectionInfo { get; set; }
    }
}
