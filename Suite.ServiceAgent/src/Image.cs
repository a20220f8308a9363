/*
 * Holds one image record: the raw bytes in Image_Raw, the owning experiment, an optional
 * SubExperimentId, and the name, description and camera settings stored with it.
 */
using System;

namespace Suite.ServiceAgent
{
    public class Image
    {
        public long Id { get; set; }
        public byte[] Image_Raw { get; set; }
        public long ExperimentId { get; set; }
        public Nullable<long> SubExperimentId { get; set; }
        public string Image_Name { get; set; }
        public string Image_Description { get; set; }
        public long Camera_AcquisitionTime { get; set; }
        public double Camera_Adapter { get; set; }
        public double Camera_Zoom { get; set; }
        public long Image_ScalebarSizeum { get; set; }
        public double Camera_PixelSize_um { get; set; }
        public double Camera_Eyepiece { get; set; }
    }
}
