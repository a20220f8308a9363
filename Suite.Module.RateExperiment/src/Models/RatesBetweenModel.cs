/*
 * Builds the rates-between table. Refresh collects each chamber measurement that has points and a
 * µmol/L sensor, keeping it in a private list and in two wrappers: one holds all of them, the
 * other only those from SelectedSensor. UpdateMeasurements rebuilds just the selected wrapper from
 * the cached list, so changing the sensor needs no new chamber data. GetData turns the selected
 * wrapper into a DataTable with one row per chamber and parameter and one column per measurement
 * label. SelectedSensor and BeforeAfterSamples are read while the wrappers fill, so set them
 * before refreshing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Suite.Device.Enums;
using Telerik.Charting;
using ViewModelBase = GalaSoft.MvvmLight.ViewModelBase;

namespace Suite.Module.RateExperiment.Models
{
	public class RatesBetweenModel : IRatesBetweenModel
	{
		public Infrastructure.Interfaces.IAppInfrastructure AppInfrastructure { get; }

		public MeasurementsWrapper MeasurementsWrapper { get; set; }

		/// <summary>
		/// Holds every accepted measurement whatever its sensor; GetAllMeasurements returns its
		/// list.
		/// </summary>
		public MeasurementsWrapper AllMeasurements { get; set; }

		/// <summary>
		/// Cache of accepted measurements that UpdateMeasurements re-filters; it is cleared on each
		/// refresh with a non-null chamber list.
		/// </summary>
		private readonly IList<MeasurementData> _measurements;

		public Device.Interfaces.ISensor SelectedSensor { get; set; }

		public decimal SelectedChamberNr { get; set; }

		public bool IsRateChecked { get; set; }

		public bool IsSlopeChecked { get; set; }

		public bool IsConfidenceChecked { get; set; }

		public bool IsMidtimeChecked { get; set; }

		public bool IsStartChecked { get; set; }

		public bool IsEndChecked { get; set; }

		public int BeforeAfterSamples { get; set; }

		/// <summary>
		/// Defines the rows of GetData; it stays empty until the two-argument overload sets it, so
		/// GetData produces only the three fixed columns and no rows before then.
		/// </summary>
		private IList<ExperimentSettings.Models.ChamberSettings> ChamberConfigurations { get; set; }

		/// <summary>
		/// Rate is the only parameter shown at first, and each measurement's surrounding window
		/// defaults to 20 samples.
		/// </summary>
		public RatesBetweenModel(Infrastructure.Interfaces.IAppInfrastructure appInfrastructure, Services.IRateExperimentService service)
		{
			AppInfrastructure = appInfrastructure;
			ChamberConfigurations = new List<ExperimentSettings.Models.ChamberSettings>();
			MeasurementsWrapper = new MeasurementsWrapper();
			AllMeasurements = new MeasurementsWrapper();
			_measurements = new List<MeasurementData>();
			IsRateChecked = true;
			IsConfidenceChecked = false;
			IsStartChecked = false;
			IsEndChecked = false;
			BeforeAfterSamples = 20;
		}

		public void RefreshMeasurements(IList<ViewModels.ChamberViewModel> chambers, List<ExperimentSettings.Models.ChamberSettings> chamberConfigurations)
		{
			Refresh(chambers);
			// Assigned after Refresh returns, so a null chamber list keeps the old measurements
			// but still replaces the configurations.
			ChamberConfigurations = chamberConfigurations;
		}

		public void RefreshMeasurements(IList<ViewModels.ChamberViewModel> chambers)
		{
			Refresh(chambers);
		}

		private void Refresh(IList<ViewModels.ChamberViewModel> chambers)
		{
			if (chambers == null)
			{
				return;
			}
			_measurements.Clear();
			// Fresh wrappers keep measurements from an earlier refresh out of the new result.
			MeasurementsWrapper = new MeasurementsWrapper();
			AllMeasurements = new MeasurementsWrapper();
			foreach (var measurements in chambers.Select(chamber => chamber.Measurements))
			{
				foreach (var measurement in measurements)
				{

					// Measurements without points, or whose sensor unit is not µmol/L, are left
					// out of all three collections.
					if (measurement.Points == null || measurement.Points.Count <= 0 || measurement.Sensor.Unit != SensorUnit.umolL)
					{
						continue;
					}
					_measurements.Add(measurement);
					AllMeasurements.AddMeasurement(measurement, BeforeAfterSamples);
					// Interface operands compare by reference, so SelectedSensor must be the same
					// instance the measurement carries; a null selection matches nothing here.
					if (SelectedSensor == measurement.Sensor)
					{
						MeasurementsWrapper.AddMeasurement(measurement, BeforeAfterSamples);
					}
				}
			}
		}

		public IList<MeasurementBetweenData> GetAllMeasurements()
		{
			return AllMeasurements.Measurements;
		}

		public void UpdateMeasurements()
		{
			// Only the selected wrapper is rebuilt, with the current SelectedSensor and
			// BeforeAfterSamples; AllMeasurements keeps what the last refresh built.
			MeasurementsWrapper = new MeasurementsWrapper();
			foreach (var measurement in _measurements)
			{
				if (SelectedSensor == measurement.Sensor)
				{
					MeasurementsWrapper.AddMeasurement(measurement, BeforeAfterSamples);
				}
			}
		}

		public DataTable GetData(bool getAllData = false)
		{
			var dataTable = new DataTable();
			// Without a wrapper list the table comes back with no columns at all, not even the
			// three fixed ones.
			if (MeasurementsWrapper?.Measurements != null)
			{
				dataTable.Columns.Add("Chamber", typeof(double)); // 0
				dataTable.Columns.Add("Parameter", typeof(string)); // 1
				dataTable.Columns.Add("Unit", typeof(string)); // 2

				var parametersAsString = new List<string>();
				var unitsAsString = new List<string>();

				// The order of these checks sets the row order within each chamber: Rate, Slope,
				// confidence, Start, End, Mid-Time.
				if (IsRateChecked || getAllData)
				{
					parametersAsString.Add("Rate");
					unitsAsString.Add("nmol/h");
				}
				if (IsSlopeChecked || getAllData)
				{
					parametersAsString.Add("Slope");
					unitsAsString.Add("µM/s");
				}
				if (IsConfidenceChecked || getAllData)
				{
					parametersAsString.Add("95% C.L");
					unitsAsString.Add("nmol/h");
				}
				if (IsStartChecked || getAllData)
				{
					parametersAsString.Add("Start");
					unitsAsString.Add("hh:mm:ss");
				}
				if (IsEndChecked || getAllData)
				{
					parametersAsString.Add("End");
					unitsAsString.Add("hh:mm:ss");
				}
				if (IsMidtimeChecked || getAllData)
				{
					parametersAsString.Add("Mid-Time Conc.");
					unitsAsString.Add("nmol/L");
				}
				// Example: two chambers with Rate and Slope checked give four rows, chamber 1
				// Rate, chamber 1 Slope, chamber 2 Rate, chamber 2 Slope.
				foreach (var chamber in ChamberConfigurations)
				{

					for (int i = 0; i < parametersAsString.Count; i++)
					{

						var dr = dataTable.NewRow();
						dr["Chamber"] = chamber.Number;
						dr["Parameter"] = parametersAsString[i];
						dr["Unit"] = unitsAsString[i];

						foreach (var measurement in MeasurementsWrapper.Measurements)
						{
							// The sensor test repeats the one applied when the wrapper was filled,
							// so only the chamber match narrows the cells here.
							if (measurement.Chamber.Number == chamber.Number && SelectedSensor == measurement.Sensor)
							{
								// Each measurement label becomes a column the first time a row
								// needs it; rows added earlier hold DBNull there, and two
								// measurements sharing a label in one chamber write the same cell,
								// the later one winning.
								var currentHeader = measurement.Label;
								if (!dataTable.Columns.Contains(currentHeader))
								{
									dataTable.Columns.Add(currentHeader);
								}

								switch (parametersAsString[i])
								{
									case "Rate":
										dr[currentHeader] = measurement.Rate;
										break;
									case "Slope":
										dr[currentHeader] = measurement.Slope;
										break;
									case "95% C.L":
										dr[currentHeader] = measurement.Confidence;
										break;
									case "Start":
										// Times are written in 24-hour form and the date is
										// dropped.
										dr[currentHeader] = measurement.Start.ToString("HH:mm:ss");
										break;
									case "End":
										dr[currentHeader] = measurement.End.ToString("HH:mm:ss");
										break;
									case "Mid-Time Conc.":
										dr[currentHeader] = measurement.MidtimeConc;
										break;
								}
							}
						}
						dataTable.Rows.Add(dr);
					}
				}
			}

			return dataTable;
		}
	}
}
