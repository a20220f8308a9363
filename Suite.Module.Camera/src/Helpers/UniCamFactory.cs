/*
 * Turns a scanned camera descriptor into a usable camera model by checking its CameraType, and
 * hands that same descriptor to the chosen model's constructor.
 */
using System;
using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.Helpers
{
    public static class UniCamFactory
    {
        private static readonly log4net.ILog Log =
       log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// DinoLite is recognised but throws NotImplementedException, and any other type is logged
        /// and throws ArgumentException, so callers must handle both.
        /// </summary>
        public static IUniCam Create(IDetectedCamera detectedCamera)
        {
            // The checks run in this order and each compares one enum value, so any CameraType
            // that matches none of them falls through to the final else.
            if (detectedCamera.CameraType == CameraType.uEyeCamera)
            {
                return new Models.uEyeUniCam(detectedCamera);
            }
            else if (detectedCamera.CameraType == CameraType.AxioCam105R2)
            {
                return new Models.AxioCam105R2(detectedCamera);
            }
            else if (detectedCamera.CameraType == CameraType.DinoLiteCamera)
            {
                throw new NotImplementedException("DinoLite camera not supported yet.");
            }
            else
            {
                // Enum.GetName returns null for a value with no named member, so the logged
                // message then ends after the colon.
                Log.Error("Invalid camera type: " + Enum.GetName(typeof(CameraType),detectedCamera.CameraType));
                throw new ArgumentException("Invalid camera type specified when creating with factory method");
            }
        }
    }
}
