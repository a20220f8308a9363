/*
 * Manages the N-point linear calibration of one sensor channel. Points are taken from the sensor's
 * latest reading or loaded from a stored calibration, and adding or deleting a point refits a line
 * through concentration and signal in CalculateLatestRate once two or more points remain; the fit
 * becomes the selected calibration. SaveNewCalibration stores a fit and records its comment id,
 * and AddCalibration then registers a fit under that id, so the two must run in that order.
 * RecalibrateExperiment rewrites all stored data of the sensor with the selected calibration.
 * Light sensors use a two-point form whose off and on signals sit at concentrations -1 and 1.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using log4net;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.Sensors;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Calibration.Events;
using Suite.Module.Calibration.Services;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using Suite.Utilities.Progressdialog;
using Cyveto.Science;

namespace Suite.Module.Calibration.Models
{
	public class SensorNCalibrationModel : ASensorCalibrationModel
	{
		/// <summary>
		/// Raised after each AddPoint and twice by AddPointRedox, once per point, carrying the
		/// selection as it stands after the refit.
		/// </summary>
		public event Events.EventHandlers.PointAddedEventHandler PointAdded;
		public event EventHandler LightCalibrationChanged;
		public event EventHandler CalibrationRetrieved;
		public event EventHandler ClearAllCalibrationPoints;

		private readonly ICalibrationService _service;
		private readonly IAppInfrastructure _appInfrastructure;

		private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Typed view of the base selection; the as cast yields null for a calibration that is not
		/// an NPointCalibration.
		/// </summary>
		public new NPointCalibration SelectedCalibration { get => base.SelectedCalibration as NPointCalibration; private set => base.SelectedCalibration = value; }

		public double Concentration { get; set; }

		/// <summary>
		/// LoadCalibrationPoints and UpdateLightCalibrationPoints can replace this list with a new
		/// one, so anything holding the old reference stops seeing changes.
		/// </summary>
		public List<CalibrationPoint> CalibrationPoints { get; private set; }

		public SensorNCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure, ISensor sensor, IDevice device, int channelNumber)
			: base(service, appInfrastructure, sensor, device, channelNumber)
		{
			Log.Info("Creating Sensor calibration.");
			
			_service = service;
			_appInfrastructure = appInfrastructure;

			Sensor = sensor;
			Device = device;
			ChannelNumber = channelNumber;

			SelectedCalibration = base.SelectedCalibration as NPointCalibration;

			CalibrationPoints = new List<CalibrationPoint>();

			// A selection remembered by CalibrationsHelper wins over the last stored calibration,
			// and the chosen calibration's points become the working list.
			if (Calibrations != null)
			{
				if(_appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) != null)
				{
					SelectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(Sensor) as NPointCalibration;
				}
				else
				{
					SelectedCalibration = Calibrations[Calibrations.Count - 1] as NPointCalibration;
				}
		
				LoadCalibrationPoints(SelectedCalibration);
			}
		}

		/// <summary>
		/// The signal is the sensor's latest reading. A single point gives no fit, so the selection
		/// stays as it was. From two points on, the selection becomes the new fit, or null if the
		/// fit has a NaN.
		/// </summary>
		public void AddPoint(double concentration)
		{
			var signal = Sensor.GetLastValue(1, 1);
			var point = new CalibrationPoint { Concentration = concentration, Signal = signal, Time = SteadyClock.Now };

			CalibrationPoints.Add(point);

			if (CalibrationPoints.Count >= 2)
			{
				SelectedCalibration = CalculateLatestRate();
			}
			
			PointAdded?.Invoke(this, new PointEventArgs { Point = point, Calibration = SelectedCalibration });
		}

		/// <summary>
		/// The calibration unit is turned into its enum description so it can be compared with the
		/// sensor's unit text; a mismatch clears every point.
		/// </summary>
		private void EvaluateExperimentUnits()
		{
			var sensorUnit = SensorsHelper.GetSensorUnits(Sensor);
			if (sensorUnit != EnumHelper<SensorUnit>.GetEnumDescription(SelectedCalibration.Unit.ToString()))
			{
				ClearPoints();
			}
		}

		/// <summary>
		/// Builds a two-point calibration from one reading. With Concentration 200 and a signal of
		/// 150, the points are (50, 0) and (200, 150): both differ by 150 in concentration and in
		/// signal.
		/// </summary>
		public void AddPointRedox(double concentration, double temperature)
		{
			ClearPoints();

			var signal = Sensor.GetLastValue(1, 1);
			var concentrationZero = Concentration - signal;
			var point0 = new CalibrationPoint { Concentration = concentrationZero, Signal = 0, Time = SteadyClock.Now };

			CalibrationPoints.Clear();

			CalibrationPoints.Add(point0);

			var point1 = new CalibrationPoint { Concentration = Concentration, Signal = signal, Time = SteadyClock.Now };

			CalibrationPoints.Add(point1);

			if (CalibrationPoints.Count >= 2)
			{
				SelectedCalibration = CalculateLatestRate();
			}
			
			PointAdded?.Invoke(this, new PointEventArgs { Point = point0, Calibration = SelectedCalibration });
			PointAdded?.Invoke(this, new PointEventArgs { Point = point1, Calibration = SelectedCalibration });
		}

		/// <summary>
		/// Points are matched by equal signal and concentration, not by reference, and only the
		/// first match is removed. The break is needed because removing from the list invalidates
		/// the running foreach. If fewer than two points remain, the previous fit stays selected.
		/// </summary>
		public void DeletePoint(CalibrationPoint pointToDelete)
		{
			if (CalibrationPoints != null && pointToDelete != null)
			{
				foreach (var calibrationPoint in CalibrationPoints)
				{
					if (calibrationPoint.Signal.Equals(pointToDelete.Signal))
					{
						if (calibrationPoint.Concentration.Equals(pointToDelete.Concentration))
						{
							CalibrationPoints.Remove(calibrationPoint);
							break;
						}
					}
				}

				if (CalibrationPoints.Count >= 2)
				{
					SelectedCalibration = CalculateLatestRate();
				}
			}
		}

		public void ClearPoints()
		{
			SelectedCalibration = null;
			CalibrationPoints.Clear();

			ClearAllCalibrationPoints?.Invoke(this, null);
		}

		/// <summary>
		/// Comment id of the fit stored by the last successful SaveNewCalibration; AddCalibration
		/// copies it onto its own fit.
		/// </summary>
		public long CurrentCommentId { get; set; }
		
		/// <summary>
		/// Refits the current points and stores the fit with its points in the common database for
		/// each matching experiment device, then in the experiment. Returns the fit's Id after
		/// those calls, or logs a warning and returns 0 when the fit has a NaN.
		/// </summary>
		public long SaveNewCalibration()
		{
			var nPointCalibration = CalculateLatestRate();

			if (nPointCalibration != null)
			{
				foreach (var appDevice in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
				{
					if (appDevice.Device.Id == Device.Id)
					{
						_service.SaveCalibrationToCommonDatabase(Sensor, appDevice, nPointCalibration, CalibrationPoints);
					}
				}

				_service.AddCalibration(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, nPointCalibration, CalibrationPoints);

				CurrentCommentId = nPointCalibration.CommentId;

				return nPointCalibration.Id;
			}

			Log.Warn("Failed to add new calibration.");
			return 0;
		}

		/// <summary>
		/// Builds a fresh fit from the working points instead of reusing the one SaveNewCalibration
		/// stored. It stamps that fit with the given id and the saved comment id, so
		/// SaveNewCalibration must have run first on the same points.
		/// </summary>
		public void AddCalibration(long calibrationId)
		{
			var nPointCalibration = CalculateLatestRate();

			nPointCalibration.Id = calibrationId;
			nPointCalibration.CommentId = CurrentCommentId;

			_appInfrastructure.CalibrationsHelper.AddCalibration(Sensor, nPointCalibration, true);

			// The comment and the selection each get their own list of the points, so later
			// additions to or removals from the working list leave them unchanged.
			UpdateCalibrationComment(nPointCalibration, new List<CalibrationPoint>(CalibrationPoints));

			_appInfrastructure.DeviceManager.UpdateCalibrations(_appInfrastructure.CalibrationsHelper, Sensor, nPointCalibration);

			SelectedCalibration = nPointCalibration;
			SelectedCalibration.Points = new List<CalibrationPoint>(CalibrationPoints);
		}

		/// <summary>
		/// Pages through all logger samples until an empty page arrives, maps each sample through
		/// the selected N-point calibration, and writes the list back in one call.
		/// </summary>
		private bool RecalculateBinaryData()
		{
			var nCalibration = SelectedCalibration;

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
				binaryData[i] = _appInfrastructure.CalibrationsHelper.GetNCalibratedValue(binaryData[i], nCalibration);
			}
			_service.UpdateLoggerCal(Sensor.Id, binaryData);

			return true;
		}

		private bool RecalculateNonBinaryData(BackgroundWorker bw)
		{
			var nCalibration = SelectedCalibration;

			var data = _service.LoadAllData(Sensor.Id, false);
			ProgressDialog.Report(bw, "Step 1/3: Recalibrating...");
			
			for (var j = 0; j < data.allSeries.Count; j++)
			{
				for(var i = 0; i < data.allSeries[j].Count; i++)
				{
					var pointSet = data.allSeries[j][i];
					if (pointSet.value != null)
					{
						pointSet.value = _appInfrastructure.CalibrationsHelper.GetNCalibratedValue(pointSet.value.Value, nCalibration);
					}
				}
			}

			_service.UpdateAllCalibratedData(Sensor.Id, data, nCalibration.Id, bw);

			return true;
		}

		public override bool RecalibrateExperiment()
		{
			var nCalibration = SelectedCalibration;
			if (nCalibration == null)
			{
				throw new ArgumentNullException("nPointCalibration");
			}

			// A null Points list makes the lifted comparison false, so recalculation still runs;
			// only an empty list returns false without touching data.
			if (nCalibration.Points?.Count <= 0)
			{
				return false;
			}
			
			ProgressDialog.Execute(Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive), "Recalculating data", bw =>
			{
				RecalculateBinaryData();
				RecalculateNonBinaryData(bw);
			}, ProgressDialogSettings.WithSubLabel);

			_appInfrastructure.Messenger.Send(new MsgCalibrationChanged());

			return true;
		}

		/// <summary>
		/// Stores an existing calibration with its own points, unlike SaveNewCalibration, which
		/// uses the working list. Anything that is not an NPointCalibration only logs a warning.
		/// </summary>
		public override void SaveCalibration(ICalibration iCalibration)
		{
			var nPointCalibration = iCalibration as NPointCalibration;
			if (nPointCalibration != null)
			{
				_service.AddCalibration(_appInfrastructure.ExperimentSettings.ExperimentId, Sensor.Id, nPointCalibration, nPointCalibration.Points.ToList());

				Log.Info("Saved old calibration to db.");
			}
			else
			{
				Log.Warn("Failed to add new calibration.");
			}
		}

		public void ApplyCalibration(NPointCalibration selectedCalibration)
		{
			Log.Info("Apply calibration, calibrationId:" + selectedCalibration.Id);

			SelectedCalibration = selectedCalibration;
			Sensor.IsCalibrated = true;

			LoadCalibrationPoints(selectedCalibration);
			_appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, selectedCalibration);

			CalibrationRetrieved?.Invoke(this, null);

			_appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
			_appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, Sensor.Name + ": Applied calibration " + selectedCalibration.Id.ToString(), CommentType.Calibration));
		}

		/// <summary>
		/// The array named timeStamp holds the points' concentrations and oxi their signals, in
		/// list order. A NaN in slope, intercept or r2 yields null instead of a calibration.
		/// </summary>
		private NPointCalibration CalculateLatestRate()
		{
			NPointCalibration calibration = null;

			int n = CalibrationPoints.Count;

			var timeStamp = new double[n];
			var oxi = new double[n];

			for (var i = 0; i < n; i++)
			{
				timeStamp[i] = CalibrationPoints[i].Concentration;
				oxi[i] = CalibrationPoints[i].Signal;
			}

			double intercept, slope, r2;
			Science.LinearRegression(timeStamp, oxi, 0, timeStamp.Length, out r2, out intercept, out slope);

			if (!Double.IsNaN(slope) && !Double.IsNaN(r2) && !Double.IsNaN(intercept))
			{
				calibration = new NPointCalibration(_appInfrastructure.ExperimentSettings.ExperimentId)
				{					
					TimeCreated = SteadyClock.Now,
					Slope = slope,
					Intercept = intercept,
					R2 = r2,
					Unit = Sensor.Unit
				};
				if (string.IsNullOrEmpty(calibration.Comment))
				{
					calibration.Comment = Sensor.Name;
				}
			}

			return calibration;
		}

		public void LoadSelectedCalibrationPoints(NPointCalibration calibration)
		{
			SelectedCalibration = calibration;
			LoadCalibrationPoints(SelectedCalibration);
		}

		/// <summary>
		/// Does nothing when the calibration or its Points is null. The new list holds the same
		/// point objects, so the light case also rewrites concentrations on the calibration's
		/// stored points: off becomes -1 and on becomes 1, and their signals are copied into the
		/// light sensor. Any other point count is only logged but still becomes the working list.
		/// </summary>
		private void LoadCalibrationPoints(NPointCalibration selectedCalibration)
		{
			if (selectedCalibration?.Points != null)
			{
				var points = new List<CalibrationPoint>(selectedCalibration.Points);

				if (Sensor.Type == SensorType.Light)
				{
					if (points.Count == 2)
					{
						points[0].Concentration = -1;
						points[1].Concentration = 1;
						var lightSensor = (LightSensorSpecific)Sensor.SensorSpecific;
						lightSensor.LightOffSignal = points[0].Signal;
						lightSensor.LightOnSignal = points[1].Signal;
						UpdateLightCalibrationPoints(lightSensor);
					}
					else
					{
						Log.Warn("Light Calibration points should be only two.");
					}
				}
				
				CalibrationPoints = points;
			}
		}

		/// <summary>
		/// Stores the sensor's latest reading as the light-on signal and returns it;
		/// CalibrateLightOff does the same for the off signal.
		/// </summary>
		public double CalibrateLightOn()
		{
			var lightSensor = (LightSensorSpecific)Sensor.SensorSpecific;
			lightSensor.LightOnSignal = Sensor.GetLastValue(1, 1);
			return lightSensor.LightOnSignal.Value;
		}

		public double CalibrateLightOff()
		{
			var lightSensor = (LightSensorSpecific)Sensor.SensorSpecific;
			lightSensor.LightOffSignal = Sensor.GetLastValue(1, 1);
			return lightSensor.LightOffSignal.Value;
		}

		/// <summary>
		/// True only when both light signals are set. The direct cast throws for a SensorSpecific
		/// of another type; only a null one gives false.
		/// </summary>
		public bool CanApplyLightSensorCalibration
		{
			get
			{
				var lightSensor = (LightSensorSpecific)Sensor.SensorSpecific;
				if (lightSensor != null)
				{
					if (lightSensor.LightOffSignal.HasValue)
					{
						if (lightSensor.LightOnSignal.HasValue)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// The signals are set and the points rebuilt before AddLightCalibration receives them.
		/// When nothing is selected, a calibration with the sensor's unit is created first, so
		/// there is one to store and select.
		/// </summary>
		public void ApplyLightSensorCalibration(double lightOnSignal, double lightOffSignal)
		{
			var lightSensor = (LightSensorSpecific)Sensor.SensorSpecific;
			if (lightSensor != null)
			{
				lightSensor.LightOnSignal = lightOnSignal;
				lightSensor.LightOffSignal = lightOffSignal;
				Sensor.IsCalibrated = true;
				lightSensor.IsCalibrated = true;
				UpdateLightCalibrationPoints(lightSensor);

				var experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;

				if (SelectedCalibration == null)
				{
					SelectedCalibration = new NPointCalibration(_appInfrastructure.ExperimentSettings.ExperimentId);
					SelectedCalibration.Unit = Sensor.Unit;
				}

				_service.AddLightCalibration(experimentId, Sensor.Id, SelectedCalibration, CalibrationPoints);
				_appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, SelectedCalibration);

				_appInfrastructure.Messenger.Send(new MsgCalibrationChanged());
				_appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now, "Calibrated " + Sensor.Name, CommentType.Calibration));

				LightCalibrationChanged?.Invoke(this, null);
			}
		}

		/// <summary>
		/// Needs both signals; otherwise the points stay untouched. With an off signal of 0.2 and
		/// an on signal of 3.5, the working list becomes exactly (-1, 0.2) and (1, 3.5), replacing
		/// any earlier points.
		/// </summary>
		private void UpdateLightCalibrationPoints(LightSensorSpecific lightSensor)
		{
			if (lightSensor != null)
			{
				if (lightSensor.LightOffSignal.HasValue)
				{
					if (lightSensor.LightOnSignal.HasValue)
					{
						if (CalibrationPoints == null || CalibrationPoints.Count == 0)
						{
							CalibrationPoints = new List<CalibrationPoint> { new CalibrationPoint(), new CalibrationPoint() };
						}
						else
						{
							CalibrationPoints.Clear();
							CalibrationPoints.Add(new CalibrationPoint());
							CalibrationPoints.Add(new CalibrationPoint());
						}
						CalibrationPoints[0].Concentration = -1;
						CalibrationPoints[0].Signal = lightSensor.LightOffSignal.Value;
						CalibrationPoints[1].Concentration = 1;
						CalibrationPoints[1].Signal = lightSensor.LightOnSignal.Value;
					}
				}
			}
		}
	}
}
