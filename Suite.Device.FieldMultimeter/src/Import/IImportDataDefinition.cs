/*
 * Declares the import file kinds, the calibration records an importer reads, with manual
 * calibrations adding their points, and a cancellation flag that Transformer checks before each
 * byte it reads.
 */
using System;
using System.Collections.Generic;
using Suite.Device.Enums;
using Suite.Foundation;

namespace Suite.Device.FieldMultimeter.Import
{
    public enum ImportFileType
    {
        DefaultDataFile,
        FieldOptodeMeterDataFile,
        AanderaaOptodeDataFile
    }

    public interface ICalibration
    {
        string Locator { get; }

        int ChannelIdx { get; }

        CalibrationType Type { get; }

        DateTime CreationTimestamp { get; }
    }

    public interface IManualCalibration : ICalibration
    {
        IList<CalibrationPoint> Points { get; }
    }

    public interface ICancellationToken
    {
        bool IsCancelling { get; }
    }
}
