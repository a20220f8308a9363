/*
 * Turns the calibrations model's per-sensor calibration models into one view model each, and
 * publishes them as SensorCalibrations. The constructor subscribes to the model's
 * SensorCalibrationsCreated event and then calls Create. Each time the event fires, CreateView
 * rebuilds the whole list. The view model class is picked first by the sensor's CalibrationType
 * and, for some types, by the runtime type of the calibration model. Each branch casts the model
 * to the type its view model takes, so a model of another type throws InvalidCastException.
 */
using System.Collections.ObjectModel;
using Suite.Foundation;
using Suite.Infrastructure.Interfaces;
using Suite.Module.Calibration.Helpers;
using Telerik.Windows.Controls;
using Suite.Module.Calibration.Models;

namespace Suite.Module.Calibration.ViewModels
{
    public class CalibrationViewModel: ViewModelBase
    {
        private readonly IAppInfrastructure _appInfrastructure;        
        private readonly ICalibrationsModel _model;
        
        /// <summary>
        /// Replaced as a whole on each rebuild rather than cleared, and the setter raises the
        /// change so bindings move to the new instance.
        /// </summary>
        private ObservableCollection<ICalibrationViewModel> _sensorCalibrations;
        public ObservableCollection<ICalibrationViewModel> SensorCalibrations
        {
            get => _sensorCalibrations;
            set { _sensorCalibrations = value; OnPropertyChanged(()=> SensorCalibrations); }
        }
        public CalibrationViewModel(IAppInfrastructure appInfrastructure, ICalibrationsModel model)
        {
            _appInfrastructure = appInfrastructure;
            _model = model;
            // Subscribed before Create is called, so an event raised while Create runs still
            // reaches CreateView.
            _model.SensorCalibrationsCreated += (a, c) => { CreateView(); };            
            _model.Create();
        }
        private void CreateView()
        {            
            // When the model has no list yet, the previously built collection stays in place, and
            // that collection may itself be null.
            if (_model.SensorCalibrations != null)
            {
                SensorCalibrations = new ObservableCollection<ICalibrationViewModel>();

                foreach (var sensorCalibration in _model.SensorCalibrations)
                {
                    ICalibrationViewModel calibrationViewModel;
                    switch (sensorCalibration.Sensor.CalibrationType)
                    {
                        case CalibrationType.Expression:
                            // Hard cast: an Expression sensor must carry a
                            // SensorExpressionCalibrationModel, or this throws.
                            calibrationViewModel = new SensorExpressionCalibrationViewModel(_appInfrastructure, 
                                (SensorExpressionCalibrationModel)sensorCalibration);
                        break;
                        case CalibrationType.Two_BriteZa:
                            // Two_BriteZa sensors can hold either model kind, so the exact runtime
                            // type decides. A subclass of SensorTwoCalibrationModel would fall to
                            // the BriteZa branch.
                            if (sensorCalibration.GetType() == typeof(SensorTwoCalibrationModel))
                            {
                                calibrationViewModel = new SensorTwoCalibrationViewModel(_appInfrastructure, 
                                    (SensorTwoCalibrationModel)sensorCalibration);
                            }
                            else
                            {
                                calibrationViewModel = new SensorBriteZaCalibrationViewModel(_appInfrastructure,
                                    (SensorBriteZaCalibrationModel)sensorCalibration);
                            }

                        break;
                        case CalibrationType.Manual:
                        case CalibrationType.N_BriteZa:
                        // The types that CalibrationsModel.Create gives the N-point model.
                        default:
                            // Any CalibrationType not listed in another case also lands here, so
                            // its model must be a SensorNCalibrationModel for the cast to succeed.
                            calibrationViewModel = new SensorNCalibrationViewModel(_appInfrastructure, 
                                (SensorNCalibrationModel)sensorCalibration);
                        break;
                        case CalibrationType.BriteZaMultimeter:
                        case CalibrationType.Uinterference:
                        case CalibrationType.MultiPoint:
                        case CalibrationType.NitrateNewMultiPoint:
                            // CalibrationsModel.Create gives a nitrate sensor the nitrate model.
                            if (sensorCalibration is SensorBriteZaNitrateCalibrationModel nitrateCalibration)
                            {
                                // This break leaves the switch, so the BriteZa fallback below runs
                                // only for non-nitrate models.
                                calibrationViewModel = new SensorBriteZaNitrateCalibrationViewModel(_appInfrastructure, nitrateCalibration);
                                break;
                            }
                            // For these four types a model that is not the nitrate kind must be a
                            // SensorBriteZaCalibrationModel.
                            calibrationViewModel = new SensorBriteZaCalibrationViewModel(_appInfrastructure, 
                                (SensorBriteZaCalibrationModel)sensorCalibration);
                        break;
                        case CalibrationType.TwoPoint:
                            // Exact type comparison: only a SensorNCalibrationModel itself gets
                            // the N-point view model, while anything else, a subclass of it
                            // included, goes to the two-point branch.
                            if (sensorCalibration.GetType() == typeof(SensorNCalibrationModel))
                            {
                                calibrationViewModel = new SensorNCalibrationViewModel(_appInfrastructure,
                                    (SensorNCalibrationModel)sensorCalibration);
                            }
                            else
                            {
                                calibrationViewModel = new SensorTwoCalibrationViewModel(_appInfrastructure,
                                    (SensorTwoCalibrationModel)sensorCalibration);
                            }

                        break;
                    }

                    // Each Add raises a collection change, because the new collection is already
                    // published.
                    SensorCalibrations.Add(calibrationViewModel);
                }
            }
        }
    }
}
