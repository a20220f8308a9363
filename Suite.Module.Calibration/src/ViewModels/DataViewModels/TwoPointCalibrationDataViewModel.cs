/*
 * Shows one two-point calibration as a selectable row, formatting its temperatures, Dphi values,
 * fiber type and pressure from the calibration on every read. Every derived getter casts
 * Calibration to TwoPointCalibration, so the property must hold that type.
 */
using System;
using System.Globalization;
using Suite.Device;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{

	class TwoPointCalibrationDataViewModel: ViewModelBase, ICalibrationDataViewModel
	{
		public TwoPointCalibrationDataViewModel(TwoPointCalibration calibration, int calibrationNumber)
		{
			Calibration = calibration;
			CalibrationNumber = calibrationNumber;
			WarnAboutSelection = true;
		}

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
					// If the subscriber aborts, _isSelected stays false, but IsSelected is still
					// raised below.
					_isSelected = args.IsAborted ? false : value;
				}
				else
				{
					_isSelected = value;
				}
				OnPropertyChanged(() => IsSelected);
			}
		}

		/// <summary>
		/// Divides by 1000 and rounds to two decimals in invariant culture, so 21504 gives 21.5 and
		/// prints "21.5".
		/// </summary>
		public string TempHigh => Math.Round(((TwoPointCalibration)Calibration).TemperatureHigh / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string TempLow => Math.Round(((TwoPointCalibration)Calibration).TemperatureLow / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string FiberType => ((TwoPointCalibration)Calibration).FiberType;
		public string Dphi100 => Math.Round(((TwoPointCalibration)Calibration).Dphi100 / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string Dphi0 => Math.Round(((TwoPointCalibration)Calibration).Dphi0 / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string Pressure => ((TwoPointCalibration)Calibration).Pressure.ToString();

		/// <summary>
		/// Comment reads and writes this object directly, so edits land on the calibration itself.
		/// </summary>
		public ICalibration Calibration { get; set; }
		public bool WarnAboutSelection { get; set; }
		public int CalibrationNumber { get; set; }

		public string Time => Calibration.TimeCreated.ToString("dd-MM-yyyy HH:mm:ss");

		public string Comment
		{
			get => Calibration.Comment;
			set => Calibration.Comment = value;
		}

		public event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;
	}
}
