/*
 * Builds the rates-within table. RefreshMeasurements stores the chamber configurations and
 * collects each measurement that has points and a µmol/L sensor. GetData lays these out with one
 * row per chamber and chosen parameter and one column per measurement number, filling only cells
 * from SelectedSensor. DoCalculations is called on each stored measurement each time GetData
 * builds a row, so calculated values are refreshed before they are read.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Suite.Module.RateExperiment.Models
{
	public class RatesWithinModel : IRatesWithinModel
	{
		public Infrastructure.Interfaces.IAppInfrastructure AppInfrastructure { get; }

		public IList<MeasurementData> Measurements { get; set; }

		public Device.Interfaces.ISensor SelectedSensor { get; set; }

		public decimal SelectedChamberNr { get; set; }

		public bool IsRateChecked { get; set; }

		public bool IsSlopeChecked { get; set; }

		public bool IsConfidenceChecked { get; set; }

		public bool IsAvgConcChecked { get; set; }

		public bool IsStartChecked { get; set; }

		public bool IsEndChecked { get; set; }

		/// <summary>
		/// Defines the rows of GetData; it is empty until RefreshMeasurements sets it.
		/// </summary>
		private IList<ExperimentSettings.Models.ChamberSettings> ChamberConfigurations { get; set; }

		public RatesWithinModel(Infrastructure.Interfaces.IAppInfrastructure appInfrastructure)
		{
			AppInfrastructure = appInfrastructure;

			IsRateChecked = true;
			IsConfidenceChecked = false;
			IsAvgConcChecked = false;
			IsStartChecked = false;
			IsEndChecked = false;
			ChamberConfigurations = new List<ExperimentSettings.Models.ChamberSettings>();
		}

		public void RefreshMeasurements(System.Collections.Generic.IList<ViewModels.ChamberViewModel> chambers, List<ExperimentSettings.Models.ChamberSettings> chamberConfigurations)
		{
			// Stored before the null check, so a null chamber list replaces the configurations yet
			// keeps the previous Measurements.
			ChamberConfigurations = chamberConfigurations;
			if (chambers == null)
			{
				return;
			}
			// A new list replaces the old one on each non-null refresh; Measurements stays null
			// until the first one.
			Measurements = new List<MeasurementData>();
			foreach (var measurements in chambers.Select(chamber => chamber.Measurements))
			{
				foreach (var measurement in measurements)
				{
					if (measurement.Points != null && measurement.Points.Count > 0)
					{
						if (measurement.Sensor.Unit == Device.Enums.SensorUnit.umolL)
						{
							Measurements.Add(measurement);
						}
					}
				}
			}
		}

		public DataTable GetData(bool getAllData = false)
		{
			var dataTable = new DataTable();
			// The three fixed columns are always present, even when there are no measurements.
			dataTable.Columns.Add("Chamber", typeof(double));
			dataTable.Columns.Add("Parameter", typeof(string));
			dataTable.Columns.Add("Unit", typeof(string));
			if (Measurements != null && Measurements.Count > 0)
			{
				var parametersAsString = new List<string>();
				var unitsAsString = new List<string>();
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
				// Average concentration is the last parameter row for each chamber.
				if (IsAvgConcChecked || getAllData)
				{
					parametersAsString.Add("Avg.Conc");
					unitsAsString.Add("nmol/L");
				}
				foreach (var chamber in ChamberConfigurations)
				{
					for (var i = 0; i < parametersAsString.Count; i++)
					{
						var dr = dataTable.NewRow();
						dr["Chamber"] = chamber.Number;
						dr["Parameter"] = parametersAsString[i];
						dr["Unit"] = unitsAsString[i];
						foreach (MeasurementData measurement in Measurements)
						{
							// Runs before the sensor and chamber filters, for every measurement on
							// every row: 3 chambers, 2 parameters and 10 measurements give 60
							// calls.
							measurement.DoCalculations();
							if (SelectedSensor != measurement.Sensor)
							{
								continue;
							}
							// The chamber match uses the measurement's ChamberNumber, not a nested
							// chamber object.
							var measurementNumber = measurement.MeasurementNumber;
							if (measurement.ChamberNumber != chamber.Number)
							{
								continue;
							}
							// Header is "M" plus the number with no space, so measurement 4 gives
							// "M4"; same-numbered measurements from different chambers share one
							// column on different rows.
							var currentHeader = "M" + measurementNumber;
							if (!dataTable.Columns.Contains("M" + measurementNumber))
							{
								dataTable.Columns.Add("M" + measurementNumber);
							}

							switch (parametersAsString[i])
							{
								case "Rate":
									dr[currentHeader] = measurement.RateWithin;
									break;
								case "Slope":
									dr[currentHeader] = measurement.Slope;
									break;
								case "95% C.L":
									dr[currentHeader] = measurement.Confidence;
									break;
								case "Start":
									dr[currentHeader] = measurement.Start.ToString("HH:mm:ss");
									break;
								case "End":
									dr[currentHeader] = measurement.End.ToString("HH:mm:ss");
									break;
								case "Avg.Conc":
									dr[currentHeader] = measurement.AverageConc;
									break;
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
