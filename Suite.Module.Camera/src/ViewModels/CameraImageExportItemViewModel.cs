/*
 * Wraps one stored image record as a row for the export grid. The constructor copies the record's
 * identity, text and camera optics, and computes the magnifications once. The two Print properties
 * build display text from these values. SuiteData is assigned separately after construction and
 * must be non-null before PrintSuiteData is read, because that getter reads its sensor list
 * directly.
 */
using System;
using Suite.Module.Camera.Services;
using Suite.Foundation.Converters;

namespace Suite.Module.Camera.ViewModels
{
    public class CameraImageExportItemViewModel
    {
        public CameraImageExportItemViewModel(ImageInfo imageInfo)
        {
            // Each new row defaults to exporting with a scale bar.
            ExportWithScaleBar = true;

            ContentId = imageInfo.Id;
            DatabaseName = imageInfo.Image_Name;
            DatabaseDescription = imageInfo.Image_Description;
            AcquisitionTime = UnixTimeConverter.FromDBTime(imageInfo.Camera_AcquisitionTime);

            OpticalMagnification = imageInfo.Camera_Eyepiece * imageInfo.Camera_Zoom;
            // The adapter factor applies only to the total: an eyepiece of 10, zoom of 2 and
            // adapter of 0.5 give an optical magnification of 20 and a total of 10.
            TotalMagnification = imageInfo.Camera_Eyepiece * imageInfo.Camera_Zoom * imageInfo.Camera_Adapter;
            ScalebarSizeum = imageInfo.Image_ScalebarSizeum;
            CameraPixelSizeum = imageInfo.Camera_PixelSize_um;
        }

        public bool ExportWithScaleBar { get; set; }

        public long ContentId { get; private set; }
        public string DatabaseName { get; private set; }
        public string DatabaseDescription { get; private set; }
        public DateTime AcquisitionTime { get; private set; }

        public double OpticalMagnification { get; private set; }
        public double TotalMagnification { get; private set; }
        public double CameraPixelSizeum { get; private set; }

        public long ScalebarSizeum { get; private set; }

        public SuiteData SuiteData { get; set; }

        public string PrintDescription
        {
            get
            {
                // Builds three lines: the stored description, the acquisition time and the optical
                // magnification. A null description leaves the first line empty.
                return
                    $"{DatabaseDescription}\n" +
                    $"Acquisition time: {AcquisitionTime.ToString("yyyy-MM-dd:HH:mm:ss")}\n" +
                    $"Optical magnification: {OpticalMagnification}";
            }
        }

        public string PrintSuiteData
        {
            get
            {
                var output = "";

                // An empty sensor list yields an empty string, with no Sensors header.
                if (SuiteData.SensorDatas.Count > 0)
                {
                    output += $"Sensors:\n";

                    foreach (var sensor in SuiteData.SensorDatas)
                    {
                        output += $"{sensor.Name} - ";
                        output += $"Measurement time: {sensor.Time.ToString("yyyy-MM-dd:HH:mm:ss")}";
                        // Missing readings print N/A, and present ones use the N2 format, which
                        // gives two decimals in the current culture.
                        output += $", Raw: {(sensor.RawSensorSignal == null ? "N/A" : sensor.RawSensorSignal.Value.ToString("N2"))}";
                        output += $", Calibrated: {(sensor.CalibratedSensorSignal == null ? "N/A" : sensor.CalibratedSensorSignal.Value.ToString("N2"))}";

                        // The motor fields are appended only when all three values are present;
                        // otherwise the sensor's line ends after the calibrated reading.
                        if (sensor.MotorXPosition != null && sensor.MotorYPosition != null && sensor.Depth != null)
                        {
                            output += $", Motor Z Depth: {sensor.Depth.Value}";
                            output += $", Motor X Depth: {sensor.MotorXPosition.Value}";
                            output += $", Motor Y Depth: {sensor.MotorYPosition.Value}";
                        }
                        output += "\n";
                    }
                }

                return output;
            }
        }
    }
}
