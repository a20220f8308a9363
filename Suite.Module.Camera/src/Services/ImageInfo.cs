/*
 * Holds one image's metadata as settable properties: ids, name, description, acquisition time,
 * magnification factors and pixel size.
 */
namespace Suite.Module.Camera.Services
{
    public class ImageInfo
    {
        public long Id { get; set; }
        public long ExperimentId { get; set; }
        /// <summary>
        /// Nullable, so an image may have no sub-experiment id.
        /// </summary>
        public long? SubExperimentId { get; set; }
        public string Image_Name { get; set; }
        public string Image_Description { get; set; }
        public long Image_ScalebarSizeum { get; set; }
        public long Camera_AcquisitionTime { get; set; }
        public double Camera_Eyepiece { get; set; }
        public double Camera_Adapter { get; set; }
        public double Camera_Zoom { get; set; }
        public double Camera_PixelSize_um { get; set; }
    }
}
