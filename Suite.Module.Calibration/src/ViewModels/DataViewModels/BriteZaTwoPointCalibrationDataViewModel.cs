/*
 * Shows one two-point calibration as a selectable row, formatting its stored values for display on
 * every read. Selection goes through the same veto event as the other calibration rows, and
 * Comment edits write straight into the calibration.
 */
using System;
using System.Globalization;
using Suite.Device;
using Suite.Infrastructure.ViewModels;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{

	/// <summary>
	/// Row for a two-point calibration shown as a BriteZa entry. Calibration must be a
	/// TwoPointCalibration, or every derived getter throws.
	/// </summary>
	class BriteZaTwoPointCalibrationDataViewModel: ViewModelBase, ICalibrationDataViewModel
	{
		public BriteZaTwoPointCalibrationDataViewModel(TwoPointCalibration calibration, int calibrationNumber)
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
				// A handler can veto selection by calling Abort; the row then stays unselected,
				// and the change is still raised so the view reverts.
				if (value)
				{
					var args = new ConfirmCalibrationSelectionEventArgs();
					RequestSelectionOfThisCalibration?.Invoke(this, args);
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
		/// The constructor does not set it, so it stays null until assigned.
		/// </summary>
		public string SerialNumber { get; set; }

		/// <summary>
		/// Divides the stored value by 1000 and rounds to two decimals with invariant formatting,
		/// so 25347 gives "25.35".
		/// </summary>
		public string TempHigh => Math.Round(((TwoPointCalibration)Calibration).TemperatureHigh / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string TempLow => Math.Round(((TwoPointCalibration)Calibration).TemperatureLow / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string FiberType => ((TwoPointCalibration)Calibration).FiberType;
		public string Dphi100 => Math.Round(((TwoPointCalibration)Calibration).Dphi100 / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		public string Dphi0 => Math.Round(((TwoPointCalibration)Calibration).Dphi0 / 1000d, 2).ToString(CultureInfo.InvariantCulture);
		/// <summary>
		/// Unlike the other values, printed as stored and with the current culture.
		/// </summary>
		public string Pressure => ((TwoPointCalibration)Calibration).Pressure.ToString();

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
