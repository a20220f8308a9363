/*
 * Shows a sensor's expression-based calibrations and lets the user create new ones or go back to
 * older ones. The constructor sets up the command, builds the numbered row list from the model and
 * looks up the most recent stored expression calibration as LastCalibration. It then rebuilds the
 * list whenever the shared calibrations helper raises Updated. Applying an expression has the
 * model evaluate it, then registers the result with the helper as the selected calibration and
 * appends a new row.
 */
using System;
using System.Windows.Input;
using Suite.Device;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Calibration.ViewModels
{
    public class SensorExpressionCalibrationViewModel : ACalibrationViewModel
    {
        readonly Infrastructure.Interfaces.IAppInfrastructure _appInfrastructure;
        readonly SensorExpressionCalibrationModel _model;
        /// <summary>
        /// Initial text in the expression box; it is passed unchanged to the model's
        /// CalculateLatestExpression when the command runs.
        /// </summary>
        public string Expression { get; set; } = "2 * x + 2 * Math.pow(x, 2) + 2 * Math.pow(x, 3)";

        public SensorExpressionCalibrationViewModel(Infrastructure.Interfaces.IAppInfrastructure appInfrastructure, SensorExpressionCalibrationModel model) : base(appInfrastructure, model)
        {
            _model = model;
            _appInfrastructure = appInfrastructure;

            ExpressionCalibrationCommand = new RelayCommand((param) =>
            {
                ApplyExpressionCalibration();
            });
            
            LoadCalibrationData();
            SetLastCalibration();
            IsCalibratingAllowed = true;

            // Each Updated event rebuilds the whole Calibrations collection from
            // _model.Calibrations, replacing the row objects held before.
            _appInfrastructure.CalibrationsHelper.Updated += (s, e) =>
            {
                LoadCalibrationData();
            };
        }

        void ApplyExpressionCalibration()
        {
            ExpressionCalibrationS expressionCalibration = _model.CalculateLatestExpression(this.Expression);
            // A null result means the expression gave no value, so the user is alerted and nothing
            // is stored, selected or added.
            if (expressionCalibration == null)
            {
                Telerik.Windows.Controls.RadWindow.Alert("The expression gives no value: " + this.Expression);
                return;
            }

            // The row number continues the 1-based numbering from LoadCalibrationData, so with
            // three rows the new one is numbered 4. The selection warning is off while the row is
            // being set up.
            SelectedCalibration = new ExpressionCalibrationDataViewModel(expressionCalibration, Calibrations.Count + 1)
            {
                WarnAboutSelection = false
            };
            _appInfrastructure.CalibrationsHelper.AddCalibration(Sensor, SelectedCalibration.Calibration, true);

            _model.SelectedCalibration = (SelectedCalibration.Calibration as ExpressionCalibrationS);
            _appInfrastructure.CalibrationsHelper.SetSelectedCalibration(Sensor, _model.SelectedCalibration);
            _appInfrastructure.Messenger.Send(new Infrastructure.Messages.MsgCommentsChanged());

            // The handler is attached the same way LoadCalibrationData attaches it, so this new
            // row can later ask to be selected like the others.
            SelectedCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;

            Calibrations.Add(SelectedCalibration);

            SelectedCalibration.IsSelected = true;

            OnPropertyChanged(() => IsCalibrated);

            // The warning is switched back on only after the row is selected, so later selection
            // changes by the user still warn.
            SelectedCalibration.WarnAboutSelection = true;
        }

        void SetLastCalibration()
        {
            // Only the device whose Id matches Device.Id is used, and only when the sensor uses
            // expression calibration. If several devices match, the last one with a stored
            // calibration wins.
            foreach (AppDaqDevice device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (device.Device.Id == Device.Id && Sensor.CalibrationType == CalibrationType.Expression)
                {
                    var dbSensorExpressionCalibration = _appInfrastructure.CalibrationsHelper.GetLastExpressionCalibration(device.Device.SerialNumber, Sensor);
                    if (dbSensorExpressionCalibration != null)
                    {
                        ExpressionCalibrationS sensorExpressionCalibration = new ExpressionCalibrationS
                        {
                            TimeCreated = UnixTimeConverter.FromDBTime(dbSensorExpressionCalibration.TimeCreated),
                            Expression = dbSensorExpressionCalibration.Expression,
                            Id = dbSensorExpressionCalibration.Id,
                            Comment = _model.GetCommentFromCommonDatabase((int)dbSensorExpressionCalibration.CommentId),
                            Unit = Sensor.Unit,
                        };

                        // Index 0 sets the imported calibration apart from the list rows, which
                        // are numbered from 1.
                        LastCalibration = new ExpressionCalibrationDataViewModel(sensorExpressionCalibration, 0);
                        LastCalibration.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                        LastCalibration.Comment += " - Imported";
                        LastCalibration.Calibration = sensorExpressionCalibration;
                    }
                }
            }
        }

        void LoadCalibrationData()
        {
            var collection = new System.Collections.ObjectModel.ObservableCollection<ICalibrationDataViewModel>();
            // Numbering starts at 1. When the model has no list, the result is an empty
            // collection. Entries that are not ExpressionCalibrationS reach the row constructor as
            // null.
            var i = 1;
            if (_model.Calibrations != null)
                foreach (var cal in _model.Calibrations)
                {
                    var vm = new ExpressionCalibrationDataViewModel(cal as ExpressionCalibrationS, i);

                    vm.RequestSelectionOfThisCalibration += OnRequestSelectionOfThisCalibration;
                    collection.Add(vm);
                    i++;
                }
            
            Calibrations = collection;

            OnPropertyChanged("Calibrations");
        }

        protected override void ApplyOldCalibration()
        {
            // Uses the currently selected row. The as-cast yields null when that row's calibration
            // is not an ExpressionCalibrationS.
            _model.UseExpression(SelectedCalibration.Calibration as ExpressionCalibrationS);
            OnPropertyChanged(() => IsCalibrated);
        }

        public ICommand ExpressionCalibrationCommand { get; set; }
    }
}
