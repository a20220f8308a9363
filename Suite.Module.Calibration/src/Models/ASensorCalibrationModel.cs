/*
 * Wraps one sensor on one device for calibration. The constructor picks a starting calibration
 * from the shared calibrations helper. The save and comment methods pass calibrations to the
 * calibration service: some go into the experiment's working store, and some go into a common
 * database once per matching DAQ device. The experiment id is read once at construction and is
 * used for every later comment and BriteZa save. Subclasses decide how an experiment is
 * recalibrated and may override the two virtual save paths.
 */
using log4net;
using System.Collections.Generic;
using Suite.Device;
using Suite.Device.Enums.SensorProperties;
using Suite.Device.Interfaces;
using Suite.Foundation;
using Suite.Infrastructure;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Module.Calibration.Services;
using System.Linq;

namespace Suite.Module.Calibration.Models
{
    public abstract class ASensorCalibrationModel
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly ICalibrationService _service;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Captured once in the constructor, so if the experiment settings change afterwards this
        /// model keeps writing under the old id.
        /// </summary>
        private readonly long _experimentId;
        private ICalibration _selectedCalibration;
        private SensorPropertiesHelper _sensorPropertiesHelper;
        public IDevice Device { get; set; }
        public long DeviceID { get { return Device.Id; } }
        public ISensor Sensor { get; set; }
        public ICalibration SelectedCalibration
        {
            get 
            { 
                return _selectedCalibration;
            } 
            set 
            { 
                _selectedCalibration = value; 
            } 
        }
        
        /// <summary>
        /// Both properties ask the helper again on each read, keyed by Sensor, so they follow the
        /// helper's current data and depend on Sensor being assigned first.
        /// </summary>
        public IList<ICalibration> Calibrations { get { return _appInfrastructure.CalibrationsHelper.GetCalibrations(Sensor); } }
        public bool IsCalibrated { get { return _appInfrastructure.CalibrationsHelper.IsCalibrated(Sensor); } } 

        public int ChannelNumber { get; set; }

        public ASensorCalibrationModel(ICalibrationService service, IAppInfrastructure appInfrastructure, ISensor sensor, IDevice device, int channelNumber)
        {
            Log.Info("Creating Sensor calibration.");
            _service = service;
            _appInfrastructure = appInfrastructure;
            _experimentId = _appInfrastructure.ExperimentSettings.ExperimentId;

            // Sensor must be assigned before the Calibrations check below, because that property
            // looks calibrations up in the helper by Sensor.
            this.Sensor = sensor;
            this.Device = device;

            this.ChannelNumber = channelNumber;

            // A selection already stored in the helper takes priority; otherwise the last entry of
            // the list is chosen. If the helper returns no list at all, SelectedCalibration stays
            // null.
            if (this.Calibrations != null)
            {
                if (_appInfrastructure.CalibrationsHelper.GetSelectedCalibration(sensor) != null)
                {
                    SelectedCalibration = _appInfrastructure.CalibrationsHelper.GetSelectedCalibration(sensor);
                    return;
                }
                
                //Set the selected calibration to the most recent one
                this.SelectedCalibration = this.Calibrations[this.Calibrations.Count - 1];

            }
        }


        /// <summary>
        /// Updates the comment of the calibration to current experiment id and saves it in our working database and common experiment database.
        /// </summary>
        /// <param name="calibration"></param>
        public void UpdateCalibrationComment(ICalibration calibration)
        {
            Log.Info("Updating calibration comment, calibrationId:" + calibration.Id.ToString());
            // The comment is written to the working store under the captured experiment id, and
            // listeners are told that comments changed, before any common-database copy is made.
            _service.UpdateCalibrationComment(_experimentId, calibration);
            _appInfrastructure.Messenger.Send(new MsgCommentsChanged());

            //Save to common experiment database
            foreach (var daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                // Every experiment DAQ entry whose device id matches this model's device gets its
                // own save, so two entries sharing an id cause two saves.
                if (daq.Device.Id == this.Device.Id)
                {
                    // The dispatch compares exact runtime types, so a subclass of one of these
                    // classes matches no branch. An NPointCalibration is not saved here; the
                    // overload that takes points handles that type.
                    if (calibration.GetType() == typeof(TwoPointCalibration))
                    {
                        _service.SaveFirestingCalibrationToCommonDatabase(this.Sensor, daq, calibration as TwoPointCalibration);
                    }
                    else if (calibration.GetType() == typeof(ExpressionCalibrationS))
                    {
                        _service.SaveExpressionCalibrationToCommonDatabase(this.Sensor, daq, calibration as ExpressionCalibrationS);
                    }
                    else if (calibration.GetType() == typeof(BriteZaCalibration))
                    {
                        // BriteZa calibrations carry their points with them, so they are copied and
                        // saved too.
                        _service.SaveBriteZaCalibrationToCommonDatabase(this.Sensor, daq, calibration as BriteZaCalibration, ((((BriteZaCalibration)calibration).Points).ToList<CalibrationPoint>()));
                    }
                }
            }
        }

        /// <summary>
        /// Overload for point-based calibrations; the given points replace a BriteZa calibration's
        /// own points before saving.
        /// </summary>
        public void UpdateCalibrationComment(ICalibration calibration, List<CalibrationPoint> points)
        {
            // Assigning the points first means the single-argument call below already saves them
            // with a BriteZa calibration. For other types the points reach the common database
            // only through the loop below, and only for NPointCalibration.
            if (calibration.GetType() == typeof(BriteZaCalibration))
            {
                ((BriteZaCalibration)calibration).Points = points;
            }
            

            // This call already writes a BriteZa calibration to the shared store, so the loop below
            // writes it a second time.
            UpdateCalibrationComment(calibration);
            //Save to common experiment database
            foreach (var daq in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (daq.Device.Id == this.Device.Id)
                {
                    if (calibration.GetType() == typeof(NPointCalibration))
                    {
                        _service.SaveCalibrationToCommonDatabase(this.Sensor, daq, calibration as NPointCalibration, points);
                    }
                    else if (calibration.GetType() == typeof(BriteZaCalibration))
                    {
                        _service.SaveBriteZaCalibrationToCommonDatabase(this.Sensor, daq, calibration as BriteZaCalibration, points);
                    }
                }
            }
        }

        public string GetCommentFromCommonDatabase(int commentId)
        {
            return _service.GetCommentFromCommonDatabase(commentId);
        }

        public virtual void SaveCalibration(ICalibration lastCalibration)
        {

            // The as-cast yields null for anything that is neither a TwoPointCalibration nor a
            // subclass of it, and that null is passed on to the service.
            _service.SaveFirestingCalibration(lastCalibration as TwoPointCalibration);
        }

        public virtual void SaveBriteZaCalibration(ICalibration lastCalibration)
        {
            var npoint = lastCalibration as BriteZaCalibration;
            List<CalibrationPoint> list = null;
            // When the calibration has no point list, a single point with signal and concentration
            // zero is sent instead, so the service never receives a null list; an empty list is
            // passed through unchanged.
            if (npoint.Points != null)
            {
                list = (((BriteZaCalibration)lastCalibration).Points).ToList<CalibrationPoint>();
            }
            else
            {
                var p = new CalibrationPoint();
                p.Signal = 0;
                p.Concentration = 0;
                list = new List<CalibrationPoint>();
                list.Add(p);
            }
            _service.AddCalibrationBriteZa(_experimentId, Sensor.Id, lastCalibration as BriteZaCalibration, list);
        }

        public abstract bool RecalibrateExperiment();
    }
}
