/*
 * Calibrates one sensor channel by applying an expression to each raw value instead of a fitted
 * line. The constructor picks the starting selection. CalculateLatestExpression checks a new
 * expression, stores it and selects it. UseExpression makes a calibration the sensor's active one
 * and announces it. RecalibrateExperiment rewrites every logged and stored series of the sensor
 * through the selected expression behind a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using log4net;
using Suite.Device;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Services;
using Suite.Utilities;
using Suite.Utilities.Progressdialog;

namespace Suite.Module.Calibration.Models
{
	public class SensorExpressionCalibrationModel : ASensorCalibrationModel
	{
		private readonly ExpressionCalibrationHelper _expressionCalibrationHelper = new ExpressionCalibrationHelper();

		private readonly ICalibrationService _service;
		private readonly IAppInfrastructure _appInfrastructure;

		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Hides the base property behind a typed view; the as cast gives null whenever the base
		/// holds a calibration of another type.
		/// </summary>
		public new ExpressionCalibrationS SelectedCalibration { get => base.SelectedCalibration as ExpressionCalibrationS; set => base.SelectedCalibration = value; }

		public SensorExpressionCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure , ISensor sensor, IDevice device, int channelNumber):base(service, appInfrastructure ,sensor, device, channelNumber)
		{
			Log.Info("Creating Sensor calibration.");

			_service = service;
			_appInfrastructure = appInfrastructure;

			SelectedCalibration = base.SelectedCalibration as ExpressionCalibrationS;

			// A selection remembered by CalibrationsHelper for this sensor wins; otherwise the
			// last entry of Calibrations is taken.
			if(Calibrations != null)
			{
				if (_appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) != null)
				{
					SelectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) as ExpressionCalibrationS;
				}
				else
				{
					SelectedCalibration = Calibrations[Calibrations.Count - 1] as ExpressionCalibrationS;
				}
			}
		}

		/// <summary>
		/// Reads logger samples page by page, moving the offset on by each page's size until an
		/// empty page comes back. It then maps every sample through the expression and writes the
		/// whole list back in one call.
		/// </summary>
		private bool RecalculateBinaryData()
		{
			var exCalibration = SelectedCalibration;

			var binaryData = new List<double>();
			var offset = 0;
			SampleData result;
			do
			{
				result = _service.LoadAllLoggerDataBinary(Sensor.Id, DateTime.MinValue, offset, false);
				binaryData.AddRange(result.Samples);
				offset += result.Samples.Count;
			} while (result.Samples.Count != 0);

			for (var i = 0; i < binaryData.Count; i++)
			{
				binaryData[i] = _expressionCalibrationHelper.ApplyExpression(exCalibration.Expression,binaryData[i]);
			}
			_service.UpdateLoggerCal(Sensor.Id, binaryData);

			return true;
		}

		private bool RecalculateNonBinaryData()
		{
			var exCalibration = SelectedCalibration;

			var data = _service.LoadAllData(Sensor.Id, false);

			for (var j = 0; j<data.allSeries.Count; j++)
			{
				for (var i = 0; i<data.allSeries[j].Count; i++)
				{
					var pointSet = data.allSeries[j][i];
					// Null values stay null; only present values are recalculated.
					if (pointSet.value != null)
					{
						pointSet.value = _expressionCalibrationHelper.ApplyExpression(exCalibration.Expression, pointSet.value.Value);
					}
				}
			}

			_service.UpdateAllCalibratedData(Sensor.Id, data);

			return true;
		}

		/// <summary>
		/// Throws when nothing is selected. Returns false without touching data when
		/// VerifyExpression rejects the expression. Otherwise binary logger data is rewritten
		/// before the other series.
		/// </summary>
		public override bool RecalibrateExperiment()
		{
			var exCalibration = SelectedCalibration;
			if (exCalibration == null)
			{
				throw new ArgumentNullException("expCalibration");
			}

			if (!_expressionCalibrationHelper.VerifyExpression(exCalibration.Expression))
			{
				return false;
			}

			// The dialog is owned by the active window; SingleOrDefault gives null when no window
			// is active.
			ProgressDialog.Execute(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive), "Recalculating data", bw =>
			{
				RecalculateBinaryData();
				RecalculateNonBinaryData();
			}, ProgressDialogSettings.WithSubLabel);

			return true;
		}

		public override void SaveCalibration(ICalibration lastCalibration)
		{
			_service.SaveExpressionCalibration(Sensor, lastCalibration as ExpressionCalibrationS);
		}

		/// <summary>
		/// Null, and nothing stored, for an expression that gives no number.
		/// </summary>
		public ExpressionCalibrationS CalculateLatestExpression(string expression)
		{
			if (!_expressionCalibrationHelper.VerifyExpression(expression))
			{
				return null;
			}
			// The new record takes the sensor's name as its comment and the sensor's current unit.
			var eC = new ExpressionCalibrationS
			{
				TimeCreated = SteadyClock.Now,
				Expression = expression,
				Comment = Sensor.Name,
				CommentId = 0,
				ExperimentId = _appInfrastructure.ExperimentSettings.ExperimentId,
				SensorId = Sensor.Id,
				Unit = Sensor.Unit
			};
			// The record is saved to both stores only for experiment devices whose Id matches this
			// model's device. It becomes selected even when no device matches, but it is not
			// applied until UseExpression.
			foreach (var appDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
			{
				if (appDevice.Device.Id == Device.Id)
				{
					_service.SaveExpressionCalibrationToCommonDatabase(Sensor, appDevice, eC);
					_service.SaveExpressionCalibration(Sensor, eC);
				}
			}
			SelectedCalibration = eC;
			return eC;
		}

		/// <summary>
		/// Selects the calibration and stores that choice in CalibrationsHelper before the messages
		/// go out, then marks the sensor calibrated and switches its unit to the calibration's
		/// unit.
		/// </summary>
		public void UseExpression(ExpressionCalibrationS calibration)
		{
			SelectedCalibration = calibration;

			_appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, SelectedCalibration);

			_appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgCalibrationChanged());
			_appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgAddComment(SteadyClock.Now, Sensor.Name + ": Applied calibration " + SelectedCalibration.Id.ToString(), Infrastructure.Enums.CommentType.Calibration));

			Sensor.IsCalibrated = true;
			Sensor.Unit = calibration.Unit;
		}
	}
}
