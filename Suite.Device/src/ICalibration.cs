/*
 * Contract for a calibration record: its id, creation time, the sensor, experiment and comment it
 * links to, and its unit.
 */
using Suite.Device.Enums;
using System;

namespace Suite.Device
{
    public interface ICalibration
    {
        long Id { get; set; }
        DateTime TimeCreated { get; set; }
        long CommentId { get; set; }
        long SensorId { get; set; }
        string Comment { get; set; }
        long ExperimentId { get; set; }
        SensorUnit Unit { get; set; }
    }
}
