/*
 * Declares the data operations for slope experiments: saving slopes and their data points, adding,
 * updating, cloning and loading calculations, and querying overview rows, steady-state and slope
 * points, sensors and devices by experiment, sensor or slope id. Most calls return materialised
 * lists, while the two LoadDataFor methods return queries tied to a database resource.
 */
using Suite.Device.Interfaces;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Module.SlopeExperiment.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Suite.Module.SlopeExperiment.Services
{
    using ServiceAgent;

    public interface ISlopeExperimentService
    {
        void AddCalculation(SlopeCalculation measurement);

        void CloneCalculation(SlopeCalculation measurement, AppMode appMode, IAppInfrastructure appInfrastructure);

        SlopeCalculation LoadCalculations(long slopeCalculationId);

        IList<SlopeData> LoadCalculationData(long slopeId);

        Slope LoadSlope(long slopeId);

        long SaveSlope(long experimentId, long sensorId, long lightSensorId, long motorPositionId);

        void SaveSlopeData(long slopeId, IList<SlopeData> slopePoints);

        void UpdateCalculation(SlopeCalculation measurement);

        IList<SlopeOverviewModel> GetOverviewData(long experimentId, long sensorId);

        IList<Point> GetSteadyStates(long experimentId, long sensorId);

        IList<Point> GetSlopes(long experimentId, long sensorId);

        int LoadMotorZDepth(long slopeId);

        IList<Sensor> GetSlopeSensors(long id);

        IList<Device> GetSlopeDevices(long slopeId);

        /// <summary>
        /// The result is a deferred IQueryable, so the dbResource handed back through ref has to
        /// stay undisposed until the query has been enumerated, and the caller then disposes it.
        /// </summary>
        IQueryable<SlopeData> LoadDataForSlope(long slopeId, int lower, ref IDisposable dbResource);

        /// <summary>
        /// Follows the same ref resource pattern as LoadDataForSlope, but selects by device and
        /// sensor instead of slope.
        /// </summary>
        IQueryable<SlopeData> LoadDataForDevice(long deviceId, long sensorId, int lower, ref IDisposable dbResource);
    }
}
