/*
 * Declares the contract for a single chamber's model: its settings, sensor, chart and chamber view
 * models, measurement intervals with their calculation and measurement time windows, logging
 * control, calculation, calibrated display and export. Consumers subscribe to CalculationChanged
 * and ChamberMeasured to learn of new calculations and measured series. Every member is declared
 * without a body, so call order and lifetime rules belong to the implementing class.
 */
using System.Collections.Generic;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Module.ExperimentSettings.Models;
using Suite.Module.RateExperiment.Events;
using System;

namespace Suite.Module.RateExperiment.Models
{
	public interface IChamberModel
	{
		void Refresh();

		ViewModels.ChartViewModel Chart { get; set; }

		IList<ViewModels.ChamberViewModel> ChamberList { get; set; }

		IList<ChamberSettings> ChamberSettingsList { get; set; }

		ISensor Sensor { get; set; }

		double Frequency { get; set; }

		bool CanMeasure { get; }

		bool IsCalibrated { get; }

		bool IsMeasuring { get; }

		decimal ChamberNumber { get; set; }
		string ChamberName { get; set; }

		bool UseActualMeasurement { get; set; }

		DateTime CalculateStart { get; set; }

		DateTime CalculateEnd { get; set; }

		DateTime MeasureStart { get; set; }

		DateTime MeasureEnd { get; set; }

		void AddComment(DateTime time, string comment);

		Calculation Calculation { get; set; }

		event EventHandler CalculationChanged;

		/// <summary>
		/// Handlers receive ChamberMeasuredEventArgs, whose ChamberData holds the measured
		/// SensorChartSeriesModel.
		/// </summary>
		event EventHandlers.ChamberMeasuredEventHandler ChamberMeasured;

		void Disconnect();

		void Load();

		void StartLogging();

		void StopLogging();

		void CreateSeries();

		void CreateItem();

		void Calculate(bool isManualCalculate);

		IList<MeasurementData> Measurements { get; set; }

		void ShowCalibratedData(bool calibrated);

		IList<ChartObject> GetLastSensorsData();

		IList<ChartObject> GetLoadedPoints();

		double ChamberVolume { get; }

		ChamberSettings Chamber { get; set; }

		bool IsExportSeperate { get; set; }

		void Export();
	}
}
