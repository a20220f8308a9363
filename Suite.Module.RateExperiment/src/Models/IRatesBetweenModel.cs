/*
 * Declares the model behind the rates-between table: a sensor and chamber selection, flags
 * choosing which parameters appear, a sample count for each measurement's surrounding window, and
 * methods that rebuild measurements from chamber view models and render them as a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Module.ExperimentSettings.Models;

namespace Suite.Module.RateExperiment.Models
{
	public interface IRatesBetweenModel
	{
		IAppInfrastructure AppInfrastructure { get; }

		MeasurementsWrapper MeasurementsWrapper { get; set; }

		ISensor SelectedSensor { get; set; }

		decimal SelectedChamberNr { get; set; }

		bool IsRateChecked { get; set; }

		bool IsSlopeChecked { get; set; }

		bool IsConfidenceChecked { get; set; }

		bool IsMidtimeChecked { get; set; }

		bool IsStartChecked { get; set; }

		bool IsEndChecked { get; set; }

		int BeforeAfterSamples { get; set; }

		IList<MeasurementBetweenData> GetAllMeasurements();

		void RefreshMeasurements(IList<ViewModels.ChamberViewModel> chambers, List<ChamberSettings> chamberConfigurations);

		void RefreshMeasurements(IList<ViewModels.ChamberViewModel> chambers);

		void UpdateMeasurements();

		/// <summary>
		/// In the implementation in this module, getAllData true adds every parameter row
		/// regardless of the checked flags.
		/// </summary>
		DataTable GetData(bool getAllData = false);
	}
}
