/*
 * Declares the persistence operations for rate experiments: creating a chamber item under an
 * experiment, saving and updating measurements and their chart points, loading stored data and
 * measurements for a chamber, and querying rate sensors, rate measurements, Daq entries and
 * devices.
 */
using System.Linq;
using System.Collections.Generic;
using System;
using Suite.Device.Interfaces;
using Suite.Module.ExperimentSettings.Models;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Module.RateExperiment.Models;
using Suite.ServiceAgent;

namespace Suite.Module.RateExperiment.Services
{
	public interface IRateExperimentService
	{
		long CreateItem(long experimentId, ChamberSettings chamber);

		void SaveMeasurement(MeasurementData measurement);

		void UpdateMeasurement(MeasurementData measurement);

		void SaveMeasurementData(MeasurementData measurementId, IList<ChartObject> dataItems);

		/// <summary>
		/// dbResource is passed by reference so the implementation can assign the object tied to
		/// the returned query.
		/// </summary>
		IQueryable<RateMeasurementData> LoadDataForChamber(long chamberId, int lower, ref IDisposable dbResource);

		/// <summary>
		/// Calibrations come from the helper passed in, and the given sensors are those the loaded
		/// measurements can refer to.
		/// </summary>
		IList<MeasurementData> Load(ChamberSettings chamber, IEnumerable<ISensor> sensors, CalibrationsHelper calibrationsHelper);

		IList<ServiceAgent.Sensor> GetRateSensors(long chamberId);

		/// <summary>
		/// Overload without a chamber id, alongside the chamber-scoped query above.
		/// </summary>
		IList<ServiceAgent.Sensor> GetRateSensors();

		IList<ServiceAgent.RateMeasurement> GetRateMeasurements(long chamberId);

		IList<ServiceAgent.Daq> GetRateDaqs(long rateId, long deviceId);

		IList<ServiceAgent.Device> GetRateDevices(long rateId);
	}
}
