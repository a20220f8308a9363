using System;
using System.Collections.Generic;
using System.ComponentModel;
using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Factory;
using Suite.Infrastructure;
using Suite.Infrastructure.Contracts;
using Suite.Module.Calibration.Data.Contracts;
using Suite.Module.Calibration.Data.EFContext;
using Suite.Module.Calibration.Models;
using Suite.Tools.DataAccessHelpers;
using Suite.Tools.TemperatureCompensationHelper;
using Suite.Utilities;
using Cyveto.Science.Core.Data;

namespace Suite.Module.Calibration.Services
{
    /// <summary>
    /// Persists sensor calibrations to the experiment store and to a common database, and loads or
    /// recalibrates recorded data.
    /// </summary>
    public interface ICalibrationService
    {
        void AddCalibration(long experimentId, long sensorId, NPointCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void AddCalibrationBriteZa(long experimentId, long sensorId, BriteZaCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void UpdateCalibrationComment(long experimentId, ICalibration calibration);
        void AddLightCalibration(long experimentId, long sensorId, NPointCalibration calibration,
            List<CalibrationPoint> calibrationPoints);
        void SaveCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, NPointCalibration calibration,
            List<CalibrationPoint> calibrationData);
        void SaveFirestingCalibration(TwoPointCalibration calibration);
        void SaveBriteZaTwoPointCalibration(BriteZaTwoPointCalibration calibration,long sensorId);
        void SaveBriteZaTwoPointCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device,BriteZaTwoPointCalibration calibration);
        void SaveBriteZaCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, BriteZaCalibration calibration,
            List<CalibrationPoint> calibrationData);

        void SaveFirestingCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device,
            TwoPointCalibration calibration);

        string GetCommentFromCommonDatabase(int commentId);

        AllTimeStampedDataPoints LoadAllData(long sensorId,bool calibrated);

        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data);

        /// <summary>
        /// Same as the overload without a worker, but reports progress through the given
        /// BackgroundWorker.
        /// </summary>
        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data, BackgroundWorker bw);

        /// <summary>
        /// Recalibrates the stored data using the calibration with the given id rather than without
        /// one.
        /// </summary>
        void UpdateAllCalibratedData(long sensorId, AllTimeStampedDataPoints data,long calibrationId, BackgroundWorker bw);

        /// <summary>
        /// Size of the stored binary data for the sensor, in bytes; the samples overload gives the
        /// count.
        /// </summary>
        long GetBinaryDataAmountBytes(long sensorId);
        long GetBinaryDataAmountSamples(long sensorId);
        /// <summary>
        /// Reads binary logger data starting at lower; calibrated selects raw or calibrated values.
        /// </summary>
        SampleData LoadAllLoggerDataBinary(long sensorId, DateTime startTime, int lower,bool calibrated);
        void UpdateLoggerCal(long sensorId, List<double> cal);
        void SaveExpressionCalibration(ISensor sensor, ExpressionCalibrationS calibration);
        void SaveExpressionCalibrationToCommonDatabase(ISensor sensor, AppDaqDevice device, ExpressionCalibrationS calibration);
    }
    /// <summary>
    /// Binary logger samples returned together with their sample rate.
    /// </summary>
    public struct SampleData
    {
        public int SampleRate;
        public IList<double> Samples;
    }
}
