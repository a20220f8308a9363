/*
 * Presents one BriteZa calibration as a selectable row. The first constructor copies the
 * environmental and sensor settings out of the calibration into plain properties once, so later
 * changes to the calibration object do not show in them. The second constructor keeps only the
 * calibration and its serial number. Selection goes through a veto event, and Comment writes
 * straight through to the calibration.
 */
using Suite.Device;
using Suite.Device.Enums;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.Helpers;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{
	/// <summary>
	/// Row for a BriteZa calibration. The derived getters cast Calibration to BriteZaCalibration, so
	/// rows built from a BriteZaTwoPointCalibration must not read Slope, Intercept, R2, the point
	/// count or the unit.
	/// </summary>
	class BriteZaCalibrationDataViewModel : ViewModelBase, ICalibrationDataViewModel
	{

		public BriteZaCalibrationDataViewModel(BriteZaCalibration calibration, int calibrationNumber)
		{
			Calibration = calibration;
			CalibrationNumber = calibrationNumber;
			WarnAboutSelection = true;

                // A null calibration leaves every copied property at its default and stores
                // Calibration as null.
                if (calibration != null)
                {
                    RelativeHumidity = calibration.calibration_relative_humidity;
                    Temperature = calibration.calibration_Temp;
                    TempCompensationANumber = calibration.ANumber;
                    Pressure = calibration.calibration_pressure;
                    Polarisation = calibration.Polarisation;
                    Gain = calibration.Gain;
                    SerialNumber = calibration.SerialNumber;   
                    Salinity = calibration.Salinity;                 
                }
            
          }

		public BriteZaCalibrationDataViewModel(BriteZaTwoPointCalibration calibration, int calibrationNumber)
		{
			Calibration = calibration;
			CalibrationNumber = calibrationNumber;
			WarnAboutSelection = true;
			// Read without a null check, so this constructor needs a non-null calibration.
			SerialNumber = calibration.SerialNumber;

		}
		public int Pressure { get; set; }
		public string SerialNumber { get; set; }
		public long Polarisation { get; set; }
		public long RelativeHumidity { get; set; }
		public double Temperature { get; set; }
		public double Salinity { get; set; }
		public double TempCompensationANumber { get; set; }
		public long Gain { get; set; }

		/// <summary>
		/// Reports 0 when the calibration has no point list.
		/// </summary>
		public int CalibrationPointsCount => ((BriteZaCalibration) Calibration).Points != null ? ((BriteZaCalibration)Calibration).Points.Count : 0;

		/// <summary>
		/// Re-raises IsSelected without changing it, so the owner can make bound views re-read the
		/// value.
		/// </summary>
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
				// Turning selection on raises RequestSelectionOfThisCalibration with fresh args,
				// and a handler that calls Abort keeps the row unselected. With no subscriber the
				// selection is always accepted.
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
				// Raised even after an abort, so a bound control drops back to false.
				OnPropertyChanged(() => IsSelected);
			}
		}

		public event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;

		public string Slope => ValueConverter.VisualValue(((BriteZaCalibration) Calibration).Slope);
		public string Intercept => ValueConverter.VisualValue(((BriteZaCalibration)Calibration).Intercept);
		public string R2 => ValueConverter.VisualValue(((BriteZaCalibration)Calibration).R2);

		/// <summary>
		/// Day-month-year with a 24-hour clock.
		/// </summary>
		public string Time => Calibration.TimeCreated.ToString("dd-MM-yyyy HH:mm:ss");

		public string Comment
		{
			get => Calibration.Comment;
			set => Calibration.Comment = value;
		}

		public ICalibration Calibration { get; set; }
		public bool WarnAboutSelection { get; set; }
		public int CalibrationNumber { get; set; }
		public string CalibrationUnit => EnumHelper<SensorUnit>.GetEnumDescription(((BriteZaCalibration)Calibration).Unit.ToString());
	}
}
