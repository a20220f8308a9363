/*
 * Writes a STOX analysis to an export sink as two section groups. The first group has one record
 * per detected measurement, holding its zero, measurement and delta statistics. The second group
 * has one record per point of the model's calculated data. The constructor finds the sensor name
 * through the experiment database, and the second group's title uses it. ExportData follows the
 * same sink order for each group: begin group, declare fields, begin section, write records, end
 * section, end group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Module.DataLogger.Interfaces;
using Suite.Module.Export.Models;
using Suite.ServiceAgent;

namespace Suite.Module.DataLogger.Models
{
	public class StoxExportModel : AExportModel
	{
		string name;
		readonly IResultModel _model;
		readonly long _id;

		public StoxExportModel(IResultModel model, IAppInfrastructure appInfrastructure, long id) : base(appInfrastructure)
		{
			this._model = model;
			_id = id;
			var _ = SuiteConnection.ConnectionString;
			// Two chained lookups: the settings row with this id gives a sensor id, and that id
			// gives the sensor's name. Single throws if either query matches no row or more than
			// one row.
			using (var experimentDb = new ExperimentDB(SuiteConnection.ConnectionString))
			{
				var sensorId = experimentDb.StoxAnalysisSettings.Where(s => s.Id == id).Select(s => s.SensorId).Single();
				var sensorName = experimentDb.Sensors.Where(s => s.Id == sensorId).Select(s => s.Name).Single();
				name = sensorName;
			}
		}

		protected override void ExportData(IExportWriter sink)
		{
			List<Measurement> Measurements = _model.Measurements;

			sink.BeginSectionGroup("Stox Analysis " + _id);

			sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
			sink.DeclareField("Time since start (s)", ExportedFieldType.Decimal);
			sink.DeclareField("Mean of Zero (mv)", ExportedFieldType.Decimal);
			sink.DeclareField("Standard Deviation of Zero*", ExportedFieldType.Decimal);
			sink.DeclareField("Mean of Measurement (mv)", ExportedFieldType.Decimal);
			sink.DeclareField("Standard Deviation of Measurement*", ExportedFieldType.Decimal);
			sink.DeclareField("Delta Mean (mv)", ExportedFieldType.Decimal);
			sink.DeclareField("Delta Standard Deviation", ExportedFieldType.Decimal);
			// The footnote is declared as a string column, so each record below adds an empty
			// string to keep its field count equal to the declarations.
			sink.DeclareField("*Standard Deviation is calculated as a population", ExportedFieldType.String);

			sink.BeginSection();
			// Elapsed times count from the first measurement's stop time, so an empty Measurements
			// list throws here.
			long start = Measurements[0].Stop.Ticks;

			foreach (var meas in Measurements)
			{
				sink.BeginRecord();
				sink.AddField(meas.Stop);
				// Ticks are 100 ns each, so dividing by 10,000,000 gives whole seconds, truncated
				// by long division: 25,000,000 ticks export as 2.
				sink.AddField((meas.Stop.Ticks - start) / 10000000);
				sink.AddField(meas.ZeroMean3D);
				sink.AddField(meas.ZeroStdDev3D);
				sink.AddField(meas.MeasurementMean3D);
				sink.AddField(meas.MeasurementStdDev3D);
				sink.AddField(meas.DeltaMean3D);
				sink.AddField(meas.DeltaStdDev3D);
				sink.AddField("");
				sink.EndRecord();
			}

			sink.EndSection();
			sink.EndSectionGroup();

			string CombinedChannelStringRaw = Suite.Module.Common.Converters.ConvertSuperAndSubScript.Convert("Raw, STOX (MilliVolt)");
			string ReferenceChannelStringRaw = Suite.Module.Common.Converters.ConvertSuperAndSubScript.Convert("Raw, STOX Reference (MilliVolt)");

			sink.BeginSectionGroup($"Stox data ({name})");

			sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
			sink.DeclareField("Time since start (s)", ExportedFieldType.Decimal);
			sink.DeclareField(CombinedChannelStringRaw, ExportedFieldType.Decimal);
			sink.DeclareField(ReferenceChannelStringRaw, ExportedFieldType.Decimal);


			sink.BeginSection();
			// The raw data section measures elapsed time from its own first calculated point, not
			// from the first measurement.
			start = _model.CalculatedData[0].Category.Ticks;
			foreach (var data in _model.CalculatedData)
			{
				sink.BeginRecord();
				sink.AddField(data.Category);
				sink.AddField((data.Category.Ticks - start) / 10000000);
				sink.AddField(data.ValueY);
				sink.AddField(data.ValueY2);
				sink.EndRecord();
			}

			sink.EndSection();
			sink.EndSectionGroup();
		}
	}
}
