/*
 * Shows one N-point calibration as a selectable row. The point count, slope, intercept, R2 and
 * unit are read from the calibration on every access and formatted for display. Selection can be
 * vetoed through RequestSelectionOfThisCalibration.
 */
using Suite.Device;
using Suite.Device.Enums;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.Helpers;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{
	class NPointCalibrationDataViewModel : ViewModelBase, ICalibrationDataViewModel
	{
		public NPointCalibrationDataViewModel(NPointCalibration calibration, int calibrationNumber)
		{
			Calibration = calibration;
			CalibrationNumber = calibrationNumber;
			WarnAboutSelection = true;
		}

		/// <summary>
		/// Yields 0 when Points is null.
		/// </summary>
		public int CalibrationPointsCount => ((NPointCalibration)Calibration).Points != null ? ((NPointCalibration)Calibration).Points.Count : 0;

		public void UpdateSelection()
		{
			OnPropertyChanged(() => IsSelected);
		}

		private bool _isSelected;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (value)
				{
					var args = new ConfirmCalibrationSelectionEventArgs();
					RequestSelectionOfThisCalibration?.Invoke(this, args);
					// Without a subscriber, selection is always accepted.
					_isSelected = args.IsAborted ? false : value;
				}
				else
				{
					_isSelected = value;
				}
				OnPropertyChanged(() => IsSelected);
			}
		}

		public event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;

		/// <summary>
		/// Each getter casts Calibration to NPointCalibration, so assigning another calibration
		/// type makes them throw InvalidCastException.
		/// </summary>
		public string Slope => ValueConverter.VisualValue(((NPointCalibration) Calibration).Slope);
		public string Intercept => ValueConverter.VisualValue(((NPointCalibration)Calibration).Intercept);
		public string R2 => ValueConverter.VisualValue(((NPointCalibration)Calibration).R2);

		public string Time => Calibration.TimeCreated.ToString("dd-MM-yyyy HH:mm:ss");

		public string Comment
		{
			get => Calibration.Comment;
			set => Calibration.Comment = value;
		}

		public ICalibration Calibration { get; set; }
		public bool WarnAboutSelection { get; set; }
		public int CalibrationNumber { get; set; }
		/// <summary>
		/// Shows the Description text of the calibration's SensorUnit through EnumHelper.
		/// </summary>
		public string CalibrationUnit => EnumHelper<SensorUnit>.GetEnumDescription(((NPointCalibration)Calibration).Unit.ToString());
	}
}
