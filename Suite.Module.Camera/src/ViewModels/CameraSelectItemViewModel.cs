using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.ViewModels
{
    /// <summary>
    /// One row of the camera selector: a camera the scan found.
    /// </summary>
    public class CameraSelectItemViewModel
    {
        public CameraSelectItemViewModel(IDetectedCamera detectedCamera)
        {
            DetectedCamera = detectedCamera;
        }

        public IDetectedCamera DetectedCamera { get; }

        public string CameraModel => DetectedCamera.CameraModel;

        public string SerialNumber => DetectedCamera.SerialNumber;

        public bool IsAvailable => DetectedCamera.IsAvailable;

        public IsUniCamLogic IsUniCam => DetectedCamera.IsUniCam;
    }
}
