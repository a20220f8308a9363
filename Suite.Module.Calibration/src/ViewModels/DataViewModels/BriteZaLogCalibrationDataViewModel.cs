/*
 * Wraps one calibration record for display and selection in a list. The constructor copies the
 * recording conditions into plain properties once, while the fit results, time, unit and point
 * count are read from the wrapped object on each access and turned into strings. Those computed
 * properties cast Calibration to BriteZaCalibration every time they are read. Selecting an item
 * raises an event so that listeners can refuse it.
 */
using Suite.Device;
using Suite.Device.Enums;
using Suite.Infrastructure.Converters;
using Suite.Infrastructure.ViewModels;
using Suite.Utilities.Helpers;
using System;

namespace Suite.Module.Calibration.ViewModels.DataViewModels
{
    class BriteZaLogCalibrationDataViewModel : ViewModelBase, ICalibrationDataViewModel
    {
        #region Members
        private bool _isSelected;
        /// <summary>
        /// Defaults to 5. Unlike the auto-properties, its setter raises a change notification.
        /// </summary>
        private Int64 calibration_type = 5;
        #endregion
        #region properties

        public BriteZaLogCalibrationDataViewModel(ICalibration calibration, int calibrationNumber)
        {
            Calibration = calibration;
            CalibrationNumber = calibrationNumber;
            WarnAboutSelection = true;
            // Fields are copied only when a calibration is given; with null every condition keeps
            // its default. The cast assumes a BriteZaCalibration, and any other type yields null
            // and throws here.
            if (calibration != null)
            {
                RelativeHumidity = (calibration as BriteZaCalibration).calibration_relative_humidity;
                Temperature = (calibration as BriteZaCalibration).calibration_Temp;
                TempCompensationANumber = (calibration as BriteZaCalibration).ANumber;
                Pressure = (calibration as BriteZaCalibration).calibration_pressure;
                Polarisation = (calibration as BriteZaCalibration).Polarisation;
                Gain = (calibration as BriteZaCalibration).Gain;
                SerialNumber = (calibration as BriteZaCalibration).SerialNumber;
                Salinity = (calibration as BriteZaCalibration).Salinity;
            }
        }
        /// <summary>
        /// These auto-properties raise no PropertyChanged, so values set after construction do not
        /// refresh bound views.
        /// </summary>
        public int Pressure { get; set; } 
        public string SerialNumber { get; set; } 
        public  Int64 Polarisation { get; set; }
        public Int64 RelativeHumidity { get ; set; }
        public double Temperature { get; set; }
        public double Salinity { get; set; }
        public double TempCompensationANumber { get; set; }
        public Int64 Gain { get; set; }
        public Int64 Calibration_type { get { return calibration_type; } set { calibration_type = value; OnPropertyChanged(() => Calibration_type); } }

        /// <summary>
        /// Gives 0 when Points is null. A non-BriteZa calibration makes the cast throw, and a null
        /// Calibration throws as well.
        /// </summary>
        public int CalibrationPointsCount => ((BriteZaCalibration)Calibration).Points != null 
            ? ((BriteZaCalibration)Calibration).Points.Count 
            : 0;
        /// <summary>
        /// Makes views re-read IsSelected without running the setter's confirmation event.
        /// </summary>
        public void UpdateSelection()
        {
            OnPropertyChanged(() => IsSelected);
        }
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Only selecting asks listeners. A handler that sets IsAborted keeps the item
                // unselected. Deselecting never asks.
                if (value)
                {
                    var confirmCalibrationSelectionEventArgs = new ConfirmCalibrationSelectionEventArgs();
                    RequestSelectionOfThisCalibration?.Invoke(this, confirmCalibrationSelectionEventArgs);
                    _isSelected = confirmCalibrationSelectionEventArgs.IsAborted ? false : value;
                }
                else
                {
                    _isSelected = value;
                }
                // Raised even when the selection was refused, so a bound control goes back to the
                // stored value.
                OnPropertyChanged(() => IsSelected);
            }
        }
        public event ConfirmCalibrationSelectionHandler RequestSelectionOfThisCalibration;
        public string Slope => ValueConverter.VisualValue(((BriteZaCalibration)Calibration).Slope);
        public string Intercept => ValueConverter.VisualValue(((BriteZaCalibration)Calibration).Intercept);
        public string R2 => ValueConverter.VisualValue(((BriteZaCalibration)Calibration).R2);
        /// <summary>
        /// Day-month-year with a 24-hour clock.
        /// </summary>
        public string Time => Calibration.TimeCreated.ToString("dd-MM-yyyy HH:mm:ss");
        public string Comment
        {
            get { return Calibration.Comment; }
            // Writes straight into the wrapped calibration, which changes that shared object, and
            // raises no notification.
            set { Calibration.Comment = value; }
        }
        public ICalibration Calibration { get; set; }
        public bool WarnAboutSelection { get; set; }
        public int CalibrationNumber { get; set; }
        /// <summary>
        /// Converts the Unit enum to its name string, then looks up that name's description.
        /// </summary>
        public string CalibrationUnit => EnumHelper<SensorUnit>.GetEnumDescription(((BriteZaCalibration)Calibration).Unit.ToString());
        
        #endregion
    }
}
