/*
 * Streams calibrations from a paged source into one export section, writing one record for each
 * calibration of each fetched item. Fields are declared first and the section opens only after
 * them; each record then adds its values in the same nine-field order.
 */
using System.Collections.Generic;
using Suite.Device;
using Suite.Infrastructure.Helpers;
using Suite.ServiceAgent;

namespace Suite.Module.Export.Models
{
	public partial class CalibrationDataExporter : IExporter<IExportItemSource<AppCalibration>>
	{
		/// <summary>
		/// One record per calibration of each experiment sensor: the line of an n-point
		/// calibration, the expression of an expression calibration, and whether it is the
		/// sensor's selected one.
		/// </summary>
		public void Export(IExportItemSource<AppCalibration> source, IExportWriter sink)
		{
			sink.BeginSectionGroup("Calibrations");

			// Declaration order fixes column order; every record below must add exactly these nine
			// values in this order, which the CSV writer checks.
			sink.DeclareField("Sensor name", ExportedFieldType.String);
			sink.DeclareField("Time (YYYY-MM-DD hh:mm:ss)", ExportedFieldType.DateTime);
			sink.DeclareField("Unit", ExportedFieldType.String);
			sink.DeclareField("Slope", ExportedFieldType.Decimal);
			sink.DeclareField("Intercept", ExportedFieldType.Decimal);
			sink.DeclareField("R2", ExportedFieldType.Decimal);
			sink.DeclareField("Expression", ExportedFieldType.String);
			sink.DeclareField("Selected", ExportedFieldType.String);
			sink.DeclareField("Comment", ExportedFieldType.String);

			sink.BeginSection();

			IList<AppCalibration> items = new List<AppCalibration>();
			while (true)
			{
				source.FetchPart(items);
				// Fetching repeats until a call leaves the list empty, which is the loop's only
				// exit.
				if (items.Count == 0)
				{
					break;
				}

				foreach (AppCalibration appCalibration in items)
				{
					foreach (var calibration in appCalibration.Calibrations)
					{
						// Each cast yields null for other calibration types, so the type-specific
						// columns receive null instead of throwing.
						var line = calibration as NPointCalibration;
						var expression = calibration as ExpressionCalibrationS;

						sink.BeginRecord();
						sink.AddField(appCalibration.Sensor.Name);
						sink.AddField(calibration.TimeCreated);
						sink.AddField(calibration.Unit.ToString());
						sink.AddField(line?.Slope);
						sink.AddField(line?.Intercept);
						sink.AddField(line?.R2);
						sink.AddField(expression?.Expression);
						sink.AddField(calibration == appCalibration.SelectedCalibration ? "Yes" : "No");
						sink.AddField(calibration.Comment);
						sink.EndRecord();
					}
				}
			}

			sink.EndSection();
			sink.EndSectionGroup();
		}
	}
}
