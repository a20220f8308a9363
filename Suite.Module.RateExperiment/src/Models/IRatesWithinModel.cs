/*
 * Declares the model behind the rates-within table: a sensor and chamber selection, flags choosing
 * which parameters appear, and methods that collect measurements from chamber view models and
 * render them as a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using Suite.Device.Interfaces;
using Suite.Infrastructure.Interfaces;
using Suite.Module.ExperimentSettings.Models;

namespace Suite.Module.RateExperiment.Models
{
	public interface IRatesWithinModel
	{
		IAppInfrastructure AppInfrastructure { get; }

		IList<MeasurementData> Measurements { get; set; }

		ISensor SelectedSensor { get; set; }

		decimal SelectedChamberNr { get; set; }

		bool IsRateChecked { get; set; }

		bool IsSlopeChecked { get; set; }

		bool IsConfidenceChecked { get; set; }

		bool IsAvgConcChecked { get; set; }

		bool IsStartChecked { get; set; }

		bool IsEndChecked { get; set; }

		void RefreshMeasurements(IList<ViewModels.ChamberViewModel> chambers, List<ChamberSettings> chamberConfigurations);

		DataTable GetData(bool getAllData = false);
	}
}
