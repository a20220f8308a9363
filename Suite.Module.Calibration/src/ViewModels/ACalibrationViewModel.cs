/*
 * Keeps one sensor's list of calibrations, built from the device EEPROM's factory and user slots
 * and from the newest calibration stored locally, and lets the user select, apply or push one of
 * them. EEPROM events from Firesting and BriteZa devices arrive through delegates attached when
 * the view model is created. Each handler rebuilds the list, broadcasts MsgDeviceChanged and logs
 * a calibration comment through the shared messenger. RetrieveLastCalibrationClick is the main
 * refresh path: it rebuilds the EEPROM entries through RetrieveCalibrations and then adds the
 * local calibration. EEPROM entries are found again by the comment tags that the retrieve methods
 * write, and the get, remove and replace helpers match on that text. Choosing an entry opens a
 * modal confirmation unless its WarnAboutSelection is off, and then the subclass's
 * ApplyOldCalibration runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;
using Suite.Device;
using Suite.Device.Enums;
using Suite.Device.Enums.SensorProperties;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Device.MiniDataLogger;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Foundation;
using Suite.Foundation.Converters;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Helpers;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.Messages;
using Suite.Infrastructure.ViewModels;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels.DataViewModels;
using Suite.Module.Calibration.Views;
using Suite.ServiceAgent;
using Suite.Utilities;
using Suite.Utilities.Helpers;
using Telerik.Windows.Controls;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Calibration.ViewModels
{
    /// <summary>
    /// Subclasses supply only ApplyOldCalibration. All device and sensor access goes through the
    /// model passed to the constructor, so Device and Sensor always reflect what the model
    /// currently holds.
    /// </summary>
    public abstract class ACalibrationViewModel : Suite.Infrastructure.ViewModels.ViewModelBase, ICalibrationViewModel
    {
        /// <summary>
        /// Turns the BriteZa sensor's size and fitting ids into description text for the comments
        /// logged by onBriteZaEepromChanged.
        /// </summary>
        private Suite.Device.Enums.SensorProperties.SensorPropertiesHelper sensorPropertiesHelper;
        /// <summary>
        /// Key of the last Firesting EEPROM event seen by displayCalibrationWarning. A reminder
        /// opens only for a connect event whose key differs from it.
        /// </summary>
        private string LatestWarning = "";
        private string LatestBriteZaWarning = "";
        /// <summary>
        /// Text of the last calibration comment sent to the messenger. The Firesting and BriteZa
        /// handlers share it, so the same text is not sent twice in a row by either handler.
        /// </summary>
        private string LatestComment = "";
        private string LatestBriteZaComment = "";
        /// <summary>
        /// These three values are cached from the last Connected or Changed BriteZa event. Other
        /// events reuse them when they build the comment text.
        /// </summary>
        private string LatestType;
        private string LatestSensorSerial;
        private string LatestCustomization;
        /// <summary>
        /// A single logger named after the declaring type, shared by every instance and subclass.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected virtual string DialogContent { get; } = "";
        /// <summary>
        /// Holds the confirmation dialog opened by the latest requestUseOfCalibration, so the close
        /// and cancel handlers can close it. It is not cleared after the dialog closes.
        /// </summary>
        private CalibrationWarningDialogView calibrationWarningWindow;

        /// <summary>
        /// Chooses which EEPROM slot is read. FactoryCalibration entries are tagged "Factory
        /// calibration (eeprom)" and FieldCalibration entries "User calibration (eeprom)".
        /// </summary>
        public enum CalibrationRetrievalType
        {
            FactoryCalibration,
            FieldCalibration,
        }
        private readonly EventWaitHandle waitHandle = new AutoResetEvent(false);

        private ISensor iSensor;

        /// <summary>
        /// Set from the CallBack flag of each MsgCloseFinishedPane that arrives.
        /// </summary>
        private bool Handle { get; set; }
        /// <summary>
        /// The list bound to the UI. Entries are told apart by their comment text, not by their
        /// type, so the EEPROM tags must stay in each entry's Comment for the helpers to find them.
        /// </summary>
        private ObservableCollection<ICalibrationDataViewModel> _calibrations =
          new ObservableCollection<ICalibrationDataViewModel>();
        public bool canPushCalibrations;
        private readonly IAppInfrastructure _appInfrastructure;
        /// <summary>
        /// Supplies Device and Sensor and stores calibrations through SaveCalibration and
        /// SaveBriteZaCalibration.
        /// </summary>
        private readonly ASensorCalibrationModel _model;
        /// <summary>
        /// Registered for MsgCloseFinishedPane. It copies the message's CallBack flag into Handle.
        /// </summary>
        private void SelectFolderHandler(MsgCloseFinishedPane msg)

        {

            Handle = msg.CallBack;

            long setSensor = msg.Sensor.Id;

            long currentSensor = _model.Sensor.Id;

        }

        private ICalibrationDataViewModel _selectedCalibration;
        /// <summary>
        /// Backing fields for the three flag properties further down. Each setter raises its own
        /// change notification.
        /// </summary>
        private bool _isCalibrationAllowed;
        private bool _canRetrieveLastCalibration;
        private bool _canRecalculate;
        /// <summary>
        /// Both fields are assigned before anything is registered, because the messenger handlers
        /// and SetupEepromEventListener read _appInfrastructure, and the attached handlers read
        /// Device and Sensor through the model.
        /// </summary>
        public ACalibrationViewModel(IAppInfrastructure appInfrastructure, ASensorCalibrationModel model)

        {
            _model = model;

            _appInfrastructure = appInfrastructure;
            sensorPropertiesHelper = new SensorPropertiesHelper();
           // The messenger keeps this view model as the recipient of both messages. Every instance
           // gets every BriteZa settings message, and BriteZaSensorSettingsChanged filters by
           // channel and device serial itself.
           _appInfrastructure.Messenger.Register<MsgCloseFinishedPane>(this, SelectFolderHandler);
           _appInfrastructure.Messenger.Register<MsgSelectedBriteZaSensorSettingsChanged>(this, BriteZaSensorSettingsChanged);




            // Both commands ignore their parameter and call the click handlers directly. No
            // can-execute delegate is passed, so the commands are enabled by binding to the flags
            // set just below.
            RetrieveLastCalibrationCommand = new RelayCommand(param => this.RetrieveLastCalibrationClick());
            PushCalibrationCommand = new RelayCommand(param => this.PushCalibrationClick());
            // Both flags start false, and because the setters raise notifications, bound controls
            // start disabled until the mode check turns them on.
            CanRetrieveLastCalibration = false;
            IsCalibratingAllowed = false;
            // Outside Laborator mode, calibrating and retrieving are enabled from the start.
            if (_appInfrastructure.AppMode != AppMode.Loaded)
            {
                IsCalibratingAllowed = true;
                CanRetrieveLastCalibration = true;
            }
            // Called last, so the EEPROM handlers are attached only after the commands and flags
            // exist.
            SetupEepromEventListener();
        }
        /// <summary>
        /// Firesting handlers are always added. The BriteZa handler is added only when none is
        /// attached yet, so when several view models share a device, only the first one subscribes.
        /// </summary>
        private void SetupEepromEventListener()
        {
            // Every experiment device is visited, not only this view model's device. The handlers
            // check device identity and channel themselves when an event arrives.
            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                // GetType equality matches only the exact type, so a subclass of FirestingDeviceV2
                // gets no handler. A multicast delegate runs its handlers in the order they were
                // added, so onEepromChanged updates the list before displayCalibrationWarning
                // opens its modal reminder.
                if (device.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    ((FirestingDeviceV2)device.Device).eepromDelegate += this.onEepromChanged;
                    ((FirestingDeviceV2)device.Device).eepromDelegate += this.displayCalibrationWarning;
                }
                else if (device.Device.GetType() == typeof(BriteZaMmm))
                {
                    if ((device.Device as BriteZaMmm).EepromDelegate == null)
                    {
                        Log.Debug("SetupEepromEventListener is null");
                        (device.Device as BriteZaMmm).EepromDelegate += this.onBriteZaEepromChanged;
                        Log.Debug("SetupEepromEventListener was null - added handler");
                    }
                    else
                    {
                        Log.Debug("SetupEepromEventListener isn't null");
                    }

                }
            }
        }
        /// <summary>
        /// Shows the calibration reminder once per distinct channel, serial, device and event
        /// combination. Repeat connect events for the same sensor are suppressed by LatestWarning.
        /// </summary>
        private void displayCalibrationWarning(string channel, string serial, FirestingDeviceV2.EepromEvent _event, string deviceSerial)
        {
            // Every view model subscribed to a Firesting device receives each event. This test and
            // the one below pick out the view model that owns the channel.
            if (this.Device.GetType() != typeof(FirestingDeviceV2))
            {
                return;
            }

            try
            {
                // The key joins channel, sensor serial, device serial and event name with no
                // separator. Example: channel "2", serial "123", device serial "D1" and
                // wasConnected give "2123D1wasConnected".
                string newVal = channel + serial.ToString() + deviceSerial + _event.ToString();
                FirestingDeviceV2 tmp = (FirestingDeviceV2)this.Device;
                // SensorType returns the enum description text, so the temperature test compares
                // against that text.
                if (tmp.DisplayChannelNumber == channel && SensorType != "Temperature" && deviceSerial == tmp.SerialNumber)
                {
                    if ((_event == FirestingDeviceV2.EepromEvent.wasConnected) && newVal != LatestWarning)
                    {
                        // The using block disposes the window once ShowDialog returns. startTimer
                        // is called before the modal loop starts, and the handler is blocked until
                        // the window closes.
                        using (CalibrationWarningInformationView warningWindow = new CalibrationWarningInformationView())
                        {
                            warningWindow.startTimer();
                            warningWindow.ShowDialog();
                        }
                    }
                }
                // LatestWarning is updated for every event, so a removal followed by a reconnect
                // shows the reminder again.
                LatestWarning = newVal;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        /// <summary>
        /// BriteZa version of displayCalibrationWarning. Its key is built from the sensor serial,
        /// device serial and event name, and the channel argument is not part of it.
        /// </summary>
        private void displayCalibrationWarningBriteZa(int serial,
            int channel,
            MultimeterDevice.EepromEvent _event,
            string deviceSerial)
        {
            if (this.Device.GetType() != typeof(BriteZaMmm))
            {
                return;
            }

            try
            {
                string newVal = serial.ToString() + deviceSerial + _event.ToString();
                BriteZaMmm tmp = (BriteZaMmm)this.Device;

                // Unlike the Firesting version there is no channel test here, so only the device
                // serial and the sensor type filter the event.
                if (SensorType != "Temperature" && deviceSerial == tmp.SerialNumber)
                {
                    if ((_event == MultimeterDevice.EepromEvent.Connected) && newVal != LatestWarning)
                    {
                        CalibrationWarningInformationView warningWindow =
                            new CalibrationWarningInformationView();
                        warningWindow.startTimer();
                        warningWindow.ShowDialog();
                    }
                }
                LatestBriteZaWarning = newVal;
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        /// <summary>
        /// Firesting EEPROM handler. It acts only for this view model's channel and device, and
        /// never for temperature sensors. An empty channel means the device-level optode, reported
        /// as channel 0.
        /// </summary>
        private void onEepromChanged(string channel, string serial, FirestingDeviceV2.EepromEvent _event, string deviceSerial)
        {
            // The same exact-type and device filter as displayCalibrationWarning. It must pass
            // before the cast below.
            if (this.Device.GetType() != typeof(FirestingDeviceV2))
            {
                return;
            }
            
            FirestingDeviceV2 tmp = (FirestingDeviceV2)this.Device;
            if (tmp.DisplayChannelNumber == channel && SensorType != "Temperature" && deviceSerial == tmp.SerialNumber)
            {
                // wasConnected sets the flag true and any other event sets it false. The setter
                // only raises notifications, and bindings then read the getter, which asks the
                // device directly.
                CanPushCalibrations = _event == FirestingDeviceV2.EepromEvent.wasConnected;

                

                string newComment = "";
                // Example: channel "3" gives "Op 3" and an empty channel gives "Op". In the
                // format, argument 3 is the device serial, 1 the optode serial and 2 the event
                // name.
                string ch = channel == "" ? "Op" : "Op " + channel;
                newComment = string.Format("Device: Channel: {0}, Serial#: {3}, Optode#: {1} - {2}", ch, serial, _event.ToString(), tmp.SerialNumber);

            
                // The list is rebuilt here, synchronously, before MsgDeviceChanged and the comment
                // message are sent.
                RetrieveLastCalibrationClick();
                if (channel == "") channel = "0";
                Log.Debug("OndeviceChanged ACalibrationViewModel 1 - channel: " + channel);
                // This runs after the empty channel was mapped to "0", so int.Parse gets a number
                // for the device-level optode.
                _appInfrastructure.Messenger.Send(new MsgDeviceChanged(int.Parse(channel), serial, _event));
                // Identical consecutive comments are logged only once.
                if (newComment != LatestComment)
                {
                    _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                        newComment, CommentType.Calibration));
                    LatestComment = newComment;
                }
            }
        }
        /// <summary>
        /// BriteZa EEPROM handler. Because only one view model subscribes per device, events for
        /// other channels arrive here too and are handled through the device's Sensors list.
        /// </summary>
        private void onBriteZaEepromChanged(string serial,
            int channel,
            MultimeterDevice.EepromEvent _event,
            string deviceSerial)
        {
            Log.Debug("onBriteZaEepromChanged");
            Log.Debug("OnDeviceChanged: " + deviceSerial + " channel: " + channel.ToString()
                + " (my channel!: " + Sensor.ChannelNumber.ToString() + ")");
            // This test comes after the logging, which already reads Sensor.ChannelNumber. On a
            // device that is not exactly BriteZaMmm the handler stops here.
            if (this.Device.GetType() != typeof(BriteZaMmm))
            {
                return;
            }
            // A channel mismatch is only logged and the handler carries on, because this single
            // subscriber also serves the device's other channels.
            if ((Sensor as SwBriteZaMmmSensor).ChannelNumber != channel)
            {
                Log.Info("Sensor channel: " + Sensor.ChannelNumber.ToString() + ", event channel: "
                    + channel.ToString());
            }

            // Events from other BriteZa devices end here.
            if ((this.Device as BriteZaMmm).SerialNumber != deviceSerial)
            {
                return;
            }
            BriteZaMmm tmp = (BriteZaMmm)this.Device;
            // Removing channel 0 clears this list whatever channel this view model shows.
            if (channel == 0 && _event == MultimeterDevice.EepromEvent.Disconnected)
            {
                Log.Debug("1.1 Calibrations.Clear();");
                Calibrations.Clear();
            }
            // A removal on this view model's own channel also clears its list.
            if ((Sensor as SwBriteZaMmmSensor).ChannelNumber == channel && _event == MultimeterDevice.EepromEvent.Disconnected)
            {
                Log.Debug("2.2 Calibrations.Clear();");
                Calibrations.Clear();
            }
            // After the return above this test always holds, so the block runs for every event
            // from this device.
            if (deviceSerial == tmp.SerialNumber)
            {
                // Connected sets the flag true, while Changed and Disconnected set it false. The
                // getter still answers from the sensor's active state and common type.
                CanPushCalibrations = _event == MultimeterDevice.EepromEvent.Connected;

                // sni is this view model's sensor, not the sensor on the event's channel. The
                // size, fitting and type shown in the comment therefore describe this view model's
                // sensor.
                var sni = (Sensor as BriteZaMmmSensor);
                string sensorSize = sensorPropertiesHelper.GetSensorPropertiesSize(sni.SensorSizeId).Description;
                string sensorFitting = sensorPropertiesHelper.GetSensorPropertiesFitting(sni.SensorFittingId).Description;
                string sensorType = GetEnumDescription<SensorType>((int)(Sensor as BriteZaMmmSensor).Type);
                // The sensor serial is padded to six digits. Example: 42 becomes "000042".
                string sensorSerialNumber = (Sensor as BriteZaMmmSensor).SensorSerial.ToString().PadLeft(6, '0');
                // For Connected the cache is filled first. When the else branch below reads it
                // back, it gets this event's type and fitting.
                if (_event == MultimeterDevice.EepromEvent.Connected)
                {
                    LatestType = sensorType;
                    LatestSensorSerial = serial;
                    LatestCustomization = sensorFitting;
                    RefreshFieldCalibration();
                    RetrieveLastCalibrationClick();
                }
                // wasConnected also reaches the else branch here, so its freshly read type, serial
                // and fitting are swapped for the values cached from the last event.
                if (_event == MultimeterDevice.EepromEvent.Changed)
                {
                    // Changed takes the same steps as Connected: fill the cache, refresh the field
                    // slot, then run the full retrieval.
                    LatestType = sensorType;
                    LatestSensorSerial = serial;
                    LatestCustomization = sensorFitting;
                    RefreshFieldCalibration();
                    RetrieveLastCalibrationClick();
                }
                else
                {
                    // For Disconnected the comment below uses none of these values, only the
                    // channel, the event name and the device name.
                    sensorType = LatestType;
                    sensorSerialNumber = LatestSensorSerial;
                    sensorFitting = LatestCustomization;
                }

                


                string newComment = "";
                // The channel appears as a bare number, without the "Op" prefix used for
                // Firesting.
                string ch = channel.ToString();
                if (_event == MultimeterDevice.EepromEvent.Disconnected)
                {
                    // Example: channel 2 on a device named M gives "Device: M Channel: 2,
                    // Disconnected - Sensor was removed."
                    newComment = string.Format("Device: {2} Channel: {0}, {1} - Sensor was removed.",
                        ch,
                        _event.ToString(),
                        this.Device.Name);
                }
                else
                {
                    // The placeholders map as follows: 0 is the channel, 1 the "Was inserted / "
                    // text plus the event name, 2 the sensor serial from the event, 3 the device
                    // name, and 4 to 6 the type, size and fitting.
                    newComment = string.Format("Device: {3} Channel: {0}, sn#: {2} ({4}, {5}, {6}) - {1}",
                        ch,
                        "Was inserted / " + _event.ToString(),
                        serial,
                        this.Device.Name,
                        sensorType,
                        sensorSize,
                        sensorFitting);
                }

                // First() throws if the device has no sensor on the event's channel.
                ISensor sensor = (tmp as BriteZaMmm).Sensors.First(d => d.ChannelNumber == channel);
                // This sensor sits on the event's channel and can differ from this view model's
                // Sensor. The settings sent below are read from it.
                Log.Debug("OndeviceChanged ACalibrationViewModel 2 - channel: " + sensor.ChannelNumber.ToString());
                // The message carries the device serial, channel, sensor serial and event. The
                // branches below add settings according to the common sensor type.
                MsgDeviceChanged fromUni = new MsgDeviceChanged(deviceSerial, channel, serial, _event);
                // A common sensor type other than these three branches, or an optode on
                // Disconnected, sends no MsgDeviceChanged and logs no comment.
                if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical)
                {
                    // Polarisation and PreAmp are decimals on the sensor, so the int casts drop
                    // any fraction toward zero. Example: 0.8 becomes 0.
                    fromUni.Polarisation = (int)(sensor as SwBriteZaMmmSensor).Polarisation;
                    fromUni.PreAmp = (int)(sensor as SwBriteZaMmmSensor).PreAmp;
                    fromUni.ANumber = (sensor as SwBriteZaMmmSensor).ANumber;
                    fromUni.ANumberFactory = (sensor as SwBriteZaMmmSensor).ANumberFactory;
                    fromUni.AnalogOut = (sensor as SwBriteZaMmmSensor).UseAnalogOut;
                    fromUni.AnalogOutCalibrated = (sensor as SwBriteZaMmmSensor).UseAnalogOutCalibrated;
                    fromUni.AnalogOutCalibratedSlope = (sensor as SwBriteZaMmmSensor).AnalogOutSlope;
                    fromUni.AnalogOutCalibratedOffset = (sensor as SwBriteZaMmmSensor).AnalogOutOffset;
                    fromUni.ChannelIsActive = (sensor as SwBriteZaMmmSensor).IsActive;
                    fromUni.Offset = (sensor as SwBriteZaMmmSensor).Offset;


                    fromUni.IsStoxSensor = (sensor as SwBriteZaMmmSensor).CanStox;
                    fromUni.StoxOffTime = (sensor as SwBriteZaMmmSensor).StoxOffTimeSeconds;
                    fromUni.StoxOnTime = (sensor as SwBriteZaMmmSensor).StoxOnTimeSeconds;
                    fromUni.StoxIsActive = (sensor as SwBriteZaMmmSensor).StoxIsActive;
                    fromUni.UseTemperatureCompensation = (sensor as SwBriteZaMmmSensor).UseTemperatureCompensation;
                    fromUni.UseTemperatureCompensationSolubility = (sensor as SwBriteZaMmmSensor).UseTemperatureCompensationSolubility;
                    fromUni.Salinity = (int)(sensor as SwBriteZaMmmSensor).Salinity;

                    // On BriteZa the field calibration is refreshed only when the listed user
                    // calibration's time differs from the one on the sensor.
                    if (Calibrations.Any(c => (c as BriteZaCalibrationDataViewModel).Calibration.Comment.ToLower().Contains("user calibration")))
                    {
                        // Only the first entry whose comment contains "user calibration" is
                        // compared. Both lookups cast every entry they inspect to
                        // BriteZaCalibrationDataViewModel.
                        if ((Calibrations.First(c => (c as BriteZaCalibrationDataViewModel).Calibration.Comment.ToLower().Contains("user calibration")) as BriteZaCalibrationDataViewModel).Calibration.TimeCreated != (sensor as SwBriteZaMmmSensor).FieldCalibration.TimeCreated)
                        {
                            RefreshFieldCalibration();
                        }
                    }

                    // Sent after any refresh. The comment is sent afterwards, and only when its
                    // text differs from the last one.
                    _appInfrastructure.Messenger.Send(fromUni);
                    if (newComment != LatestComment)
                    {
                        _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                            newComment, CommentType.Calibration));
                        LatestComment = newComment;
                    }
                }
                else if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode &&
                    _event != MultimeterDevice.EepromEvent.Disconnected)
                {
                    // Only the four analog-out values are copied for optodes, and the slope and
                    // offset are logged so the values sent can be traced.
                    fromUni.AnalogOut = (sensor as SwBriteZaMmmSensor).UseAnalogOut;
                    fromUni.AnalogOutCalibrated = (sensor as SwBriteZaMmmSensor).UseAnalogOutCalibrated;
                    fromUni.AnalogOutCalibratedSlope = (sensor as SwBriteZaMmmSensor).AnalogOutSlope;
                    fromUni.AnalogOutCalibratedOffset = (sensor as SwBriteZaMmmSensor).AnalogOutOffset;
                    Log.Info(string.Format("Acalibration on devicechanged analog slope/offset: {0}/{1}", (sensor as SwBriteZaMmmSensor).AnalogOutSlope, (sensor as SwBriteZaMmmSensor).AnalogOutOffset));

                    // Unlike the electrochemical branch, a changed user calibration here runs the
                    // full RetrieveLastCalibrationClick. That also reloads the factory entry and
                    // the local calibration.
                    if (Calibrations.Any(c => c.Calibration.Comment.ToLower().Contains("user calibration")))
                    {
                        if (Calibrations.First(c => c.Calibration.Comment.ToLower().Contains("user calibration")).Calibration.TimeCreated != (
                            sensor as SwBriteZaMmmSensor).FieldCalibration.TimeCreated)
                        {
                            RetrieveLastCalibrationClick();
                        }
                    }

                    _appInfrastructure.Messenger.Send(fromUni);
                    if (newComment != LatestComment)
                    {
                        _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                            newComment, CommentType.Calibration));
                        LatestComment = newComment;
                    }
                }
                else if ((sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.PIVOTAS)
                {
                    // PIVOTAS sends only the two analog flags. Unlike the optode branch, it also
                    // runs on Disconnected.
                    fromUni.AnalogOut = (sensor as SwBriteZaMmmSensor).UseAnalogOut;
                    fromUni.AnalogOutCalibrated = (sensor as SwBriteZaMmmSensor).UseAnalogOutCalibrated;

                    _appInfrastructure.Messenger.Send(fromUni);
                    if (newComment != LatestComment)
                    {
                        _appInfrastructure.Messenger.Send(new MsgAddComment(SteadyClock.Now,
                            newComment, CommentType.Calibration));
                        LatestComment = newComment;
                    }
                }
            }
            Log.Debug("OnDeviceChanged: END");
        }

        /// <summary>
        /// Boxes the int and unboxes it as T. This succeeds only when T is an enum whose underlying
        /// type is int.
        /// </summary>
        public static string GetEnumDescription<T>(int value)
        {
            // Example: for an enum E with a member A = 1, GetEnumDescription<E>(1) unboxes to E.A
            // and returns A's description, or "A" if it has none.
            return GetEnumDescription((Enum)(object)(T)(object)value);
        }
        
        /// <summary>
        /// Returns the Description attribute text when the enum field has one, and otherwise the
        /// member name.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            // GetField returns null when value.ToString() is not a declared member name, as with
            // an undefined number or a combination of flags, and the chained call then throws.
            var attributes = value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false) as DescriptionAttribute[];

            if (attributes != null && attributes.Any())
            {
                // Only the first attribute is used, and inherited attributes are not looked up.
                return attributes.First().Description;
            }

            return value.ToString();
        }

        /// <summary>
        /// Sends the selected calibration to this view model's device. It needs a non-empty list
        /// and a device that reports CanPushCalibrations.
        /// </summary>
        private void PushCalibrationClick()
        {
            // The device list is scanned for this view model's device id, and the steps run once
            // for each matching entry.
            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (device.Device.Id == this.Device.Id)
                {
                    if (Calibrations.Count > 0)
                    {
                        // This is the device's own CanPushCalibrations, not the property of the
                        // same name on this view model.
                        if (device.Device.CanPushCalibrations)
                        {
                            if (device.Device.GetType() == typeof(BriteZaMmm))
                            {
                                // A BriteZa push needs a selection. With none the method returns
                                // before the sensor id update at the end.
                                if (SelectedCalibration == null)
                                {
                                    return;
                                }
                                // Two-point models send the selected calibration as a
                                // TwoPointCalibration for this sensor's channel, then re-read the
                                // field slot so the list reflects what the device now holds.
                                if (_model is SensorTwoCalibrationModel)
                                {

                                    // The wait cursor is set through the application dispatcher
                                    // because this can run off the UI thread. It is reset after
                                    // the push, but an exception in UpdateChannelSettings would
                                    // leave it set.
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Mouse.OverrideCursor = Cursors.Wait;
                                    });

                                    (device.Device as BriteZaMmm).UpdateChannelSettings(
                                       (TwoPointCalibration)SelectedCalibration.Calibration, Sensor.ChannelNumber);
                                    RefreshFieldCalibration();

                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        Mouse.OverrideCursor = null;
                                    });
                                }
                                else
                                {

                                    // Other models send a BriteZaCalibration. Humidity is set to
                                    // 100 and the channel is taken from this sensor before
                                    // sending, and the list is not refreshed afterwards.
                                    ICalibration cal = (SelectedCalibration as BriteZaCalibrationDataViewModel).Calibration;
                                    var temp = (cal as BriteZaCalibration).calibration_Temp;
                                    var press = (cal as BriteZaCalibration).calibration_pressure;
                                    (cal as BriteZaCalibration).calibration_relative_humidity = 100;
                                    (cal as BriteZaCalibration).Channel = (Sensor as SwBriteZaMmmSensor).ChannelNumber;
                                    (device.Device as BriteZaMmm).UpdateChannelSettings((BriteZaCalibration)cal);
                                }
                            }
                            else
                            {

                                // Other device types are sent UpdateChannelSettings(1), and then
                                // the field slot is re-read.
                                device.Device.UpdateChannelSettings(1);
                                RefreshFieldCalibration();
                            }
                        }
                    }
                    // This runs whenever the device matches, even when nothing was pushed because
                    // the list was empty or pushing was not allowed.
                    if (this.LastCalibration != null)
                    {
                        this.LastCalibration.Calibration.SensorId = Sensor.Id;
                    }
                }
            }
        }
        /// <summary>
        /// Re-reads the field calibration for this view model's device only. Firesting always goes
        /// through AddToCalibrations. On BriteZa the entry is swapped only when
        /// AreCalibrationsIdentical reports a difference from the listed one.
        /// </summary>
        protected void RefreshFieldCalibration()
        {
            ICalibrationDataViewModel cal = null;
            foreach (var dev in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (dev.Device.Id == this.Device.Id)
                {
                    if (dev.Device.GetType() == typeof(FirestingDeviceV2))
                    {
                        cal = RetrieveCalibration(CalibrationRetrievalType.FieldCalibration);
                        AddToCalibrations(cal);
                    }
                    else if (dev.Device.GetType() == typeof(BriteZaMmm))
                    {
                        foreach (ISensor sensor in dev.Sensors)
                        {
                            // Only the channel that matches this view model's sensor is re-read.
                            // The read uses Sensor rather than the loop variable, so it is the
                            // same sensor that matched.
                            if (sensor.ChannelNumber == Sensor.ChannelNumber)
                            {
                                cal = RetrieveBriteZaCalibration(CalibrationRetrievalType.FieldCalibration, Sensor);

                                if (cal != null)
                                {
                                    // With no user entry listed, GetFieldCalibration returns null,
                                    // the test reports a difference, and the device entry is
                                    // added.
                                    if (AreCalibrationsIdentical(GetFieldCalibration(), cal.Calibration) == false)
                                    {
                                        // The old entry is removed first, so AddToCalibrations
                                        // finds no tagged entry and appends. The new entry
                                        // therefore goes to the end of the list rather than to the
                                        // old position.
                                        RemoveFieldCalibrationFromList();
                                        Log.Debug("ACalibrationViewmodel AddCalibration for channel: " + sensor.ChannelNumber.ToString());
                                        AddToCalibrations(cal);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Single() throws if two entries carry the tag. AddToCalibrations keeps at most one, but
        /// the direct Calibrations.Add calls in RetrieveCalibrations do not enforce that.
        /// </summary>
        private void RemoveFieldCalibrationFromList()
        {
            if (Calibrations.Any(s => s.Comment.ToLower().Contains("user calibration (eeprom)")))
            {
                Calibrations.Remove(Calibrations.Where(s => s.Comment.ToLower().Contains("user calibration (eeprom)")).Single());
            }
        }
        /// <summary>
        /// Factory version of RemoveFieldCalibrationFromList. Single() throws if two entries carry
        /// the factory tag.
        /// </summary>
        private void RemoveFactoryCalibrationFromList()
        {
            if (Calibrations.Any(s => s.Comment.ToLower().Contains("factory calibration (eeprom)")))
            {
                Calibrations.Remove(Calibrations.Where(s => s.Comment.ToLower().Contains("factory calibration (eeprom)")).Single());
            }
        }
        /// <summary>
        /// Two calibrations match when their creation time, sensor id and unit are equal. The
        /// measured values themselves are not compared. A null on either side always counts as
        /// different, so the caller replaces the entry.
        /// </summary>
        private bool AreCalibrationsIdentical(ICalibration cal_1, ICalibration cal_2)
        {
            // Example: two calibrations created at the same moment for sensor 5, both in mmHg, are
            // reported identical even if their readings differ.
            if (cal_1 == null || cal_2 == null)
            {
                return false;
            }
            else if (cal_1.TimeCreated == cal_2.TimeCreated &&
                cal_1.SensorId == cal_2.SensorId &&
                cal_1.Unit == cal_2.Unit)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the first entry tagged as an EEPROM user calibration, or null if the list has
        /// none.
        /// </summary>
        private ICalibration GetFieldCalibration()
        {
            ICalibration cal = null;
            // ToLower makes the match case-insensitive, so the "User calibration (eeprom)" tag
            // written by the retrieve methods is found.
            if (Calibrations.Any(s => s.Comment.ToLower().Contains("user calibration (eeprom)")))
            {
                cal = Calibrations.Where(s => s.Comment.ToLower().Contains("user calibration (eeprom)")).First().Calibration;
            }
            return cal;
        }
        /// <summary>
        /// Factory version of GetFieldCalibration. It returns the first entry with the factory
        /// EEPROM tag, or null.
        /// </summary>
        private ICalibration GetFactoryCalibration()
        {
            ICalibration cal = null;
            if (Calibrations.Any(s => s.Comment.ToLower().Contains("factory calibration (eeprom)")))
            {
                cal = Calibrations.Where(s => s.Comment.ToLower().Contains("factory calibration (eeprom)")).First().Calibration;
            }
            return cal;
        }

        /// <summary>
        /// Keeps at most one EEPROM user calibration in the list. If one exists it is replaced in
        /// place, so its position is kept. If none exists the new one is appended. Either way it
        /// becomes LastCalibration and is saved to the database.
        /// </summary>
        private void AddToCalibrations(ICalibrationDataViewModel cal)
        {
            // cal must not be null, because its CalibrationNumber is read before any other check.
            Log.Debug(string.Format("AddToCalibrations {0}", cal.CalibrationNumber));
            // A creation year of 1970 marks an empty EEPROM slot. Such entries are never listed or
            // saved.
            if (cal.Calibration.TimeCreated.Year == 1970)
            {
                Log.Debug("Rejecting calibration due to time stamp");
                return;
            }

            // The match is on comment text, so the "(eeprom)" and "user calibration" tags written
            // by RetrieveCalibration must stay in step with these checks.
            if (Calibrations.Any(c => c.Comment.ToLower().Contains("(eeprom)") && c.Comment.ToLower().Contains("user calibration")))
            {
                // Every entry that carries both tags is replaced by the same cal. Assigning by
                // index raises a Replace change, so bound views update that row in place.
                for (int i = 0; i < Calibrations.Count; i++)
                {
                    if (Calibrations[i].Comment.ToLower().Contains("(eeprom)") && Calibrations[i].Comment.ToLower().Contains("user calibration"))
                    {
                        Calibrations[i] = cal;
                        Log.Debug(string.Format("AddToCalibrations REPLACING"));
                    }
                }
            }
            else
            {
                Log.Debug(string.Format("AddToCalibrations ADDING {0}", cal.CalibrationNumber));
                Calibrations.Add(cal);
            }
            // LastCalibration is set and the save runs on both the replace and the add path, but
            // not in the rejected 1970 case.
            this.LastCalibration = cal;
            this._model.SaveCalibration(cal.Calibration);
        }
        /// <summary>
        /// Loads the newest Firesting-type calibration from the local database, marks it "(local)",
        /// selects it and saves it. It adds nothing when the EEPROM or sensor serial is "0" or
        /// empty.
        /// </summary>
        private void GetLastLocalCalibration()
        {
            // The loop only locates this view model's device. The branches below use the matched
            // entry or this.Device.
            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)

            {
                if (device.Device.Id == this.Device.Id)
                {

                    // Only two-point sensors load a local calibration here, and other calibration
                    // types add nothing.
                    if (this.Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                    {
                        // Any device that is not exactly BriteZaMmm is treated as
                        // FirestingDeviceV2. For another type the as-cast gives null and reading
                        // EepromSerialNumber throws.
                        if (device.Device.GetType() != typeof(BriteZaMmm))
                        {
                            FirestingCalibration fireCal = _appInfrastructure.CalibrationsHelper.GetLastFirestingCalibration((device.Device as FirestingDeviceV2).EepromSerialNumber, this.Sensor);

                            string eepromSerialNumber = (device.Device as FirestingDeviceV2).EepromSerialNumber;
                            {
                                if (eepromSerialNumber == "0" || eepromSerialNumber == "")
                                {
                                    fireCal = null;
                                }
                            }

                            if (fireCal != null)
                            {
                                // The database record is copied into a TwoPointCalibration. Its
                                // time goes through UnixTimeConverter.FromDBTime, ExperimentId is
                                // set to 0, Unit is set to mmHg, and the comment is read from the
                                // common database by the record's CommentId.
                                TwoPointCalibration cal = new TwoPointCalibration
                                {
                                    TimeCreated = UnixTimeConverter.FromDBTime(fireCal.TimeCreated),
                                    TemperatureHigh = (int)fireCal.TemperatureHigh,
                                    TemperatureLow = (int)fireCal.TemperatureLow,
                                    Dphi100 = (int)fireCal.DPHI100,
                                    Dphi0 = (int)fireCal.DPHI0,
                                    FiberType = fireCal.FiberType,
                                    Comment = _model.GetCommentFromCommonDatabase((int)fireCal.CommentId),
                                    BkgComp = fireCal.BkgComp,
                                    Id = fireCal.Id,
                                    CommentId = fireCal.CommentId,
                                    SensorId = fireCal.SensorId,
                                    TempPeriod = fireCal.TempPeriod,
                                    RefDuration = fireCal.RefDuration,
                                    Pressure = fireCal.Pressure,
                                    Humidity = fireCal.Humidity,
                                    Period = fireCal.TempPeriod,
                                    Salinity = fireCal.Salinity,
                                    LedIntensity = fireCal.LedIntensity,
                                    PDAampLevel = fireCal.PDAampLevel,
                                    ExperimentId = 0,
                                    Unit = SensorUnit.mmHg,
                                    comp_KSV_T = fireCal.comp_KSV_T,
                                    comp_tau0_T = fireCal.comp_tau0_T,
                                    comp_m_T = fireCal.comp_m_T,
                                    Factor_f = fireCal.Factor_f,
                                    Factor_m = fireCal.Factor_m
                                };


                                // The entry is numbered one past the list count. Example: with two
                                // entries listed, the local one becomes number 3. Its selection
                                // requests go to OnRequestSelectionOfThisCalibration, as for
                                // EEPROM entries.
                                LastCalibration = new TwoPointCalibrationDataViewModel(cal, Calibrations.Count + 1);
                                LastCalibration.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);

                                LastCalibration.Comment = LastCalibration.Comment + " (local)";

                                // The sensor id is taken from the device's first sensor, not from
                                // this view model's Sensor.
                                cal.SensorId = this.Device.Sensors.ElementAt(0).Id;
                                // Warnings are switched off while IsSelected is set, so the
                                // automatic selection does not open the confirmation dialog. They
                                // are switched back on afterwards for user clicks.
                                LastCalibration.WarnAboutSelection = false;
                                LastCalibration.IsSelected = true;
                                LastCalibration.Calibration = cal;
                                LastCalibration.WarnAboutSelection = true;
                                Log.Debug(string.Format("1) GetLastLocalCalibration SAVING & ADDING {0}", LastCalibration.CalibrationNumber));
                                // The entry is added with Calibrations.Add rather than
                                // AddToCalibrations, so neither the 1970 test nor the
                                // replace-in-place rule applies to it.
                                this.Calibrations.Add(LastCalibration);
                                this._model.SaveCalibration(cal);
                            }
                        }
                        else
                        {
                            // The BriteZa path looks the record up by the device serial, and drops
                            // it when the sensor's own serial is "0" or empty.
                            ServiceAgent.FirestingCalibration latestUniCalib =
                                _appInfrastructure.CalibrationsHelper.GetLastFirestingCalibration(
                                    (this.Device as BriteZaMmm).SerialNumber,
                                    this.Sensor);
                            string sn = (Sensor as BriteZaMmmSensor).SensorSerial.ToString();
                            {
                                if (sn == "0" || sn == "")
                                {
                                    latestUniCalib = null;
                                }
                            }

                            if (latestUniCalib != null)
                            {
                                TwoPointCalibration cal = new TwoPointCalibration
                                {
                                    TimeCreated = UnixTimeConverter.FromDBTime(latestUniCalib.TimeCreated),
                                    TemperatureHigh = (int)latestUniCalib.TemperatureHigh,
                                    TemperatureLow = (int)latestUniCalib.TemperatureLow,
                                    Dphi100 = (int)latestUniCalib.DPHI100,
                                    Dphi0 = (int)latestUniCalib.DPHI0,
                                    FiberType = latestUniCalib.FiberType,
                                    Comment = _model.GetCommentFromCommonDatabase((int)latestUniCalib.CommentId),
                                    BkgComp = latestUniCalib.BkgComp,
                                    Id = latestUniCalib.Id,
                                    CommentId = latestUniCalib.CommentId,
                                    SensorId = latestUniCalib.SensorId,
                                    TempPeriod = latestUniCalib.TempPeriod,
                                    RefDuration = latestUniCalib.RefDuration,
                                    Pressure = latestUniCalib.Pressure,
                                    Humidity = latestUniCalib.Humidity,
                                    Period = latestUniCalib.TempPeriod,
                                    Salinity = latestUniCalib.Salinity,
                                    LedIntensity = latestUniCalib.LedIntensity,
                                    PDAampLevel = latestUniCalib.PDAampLevel,
                                    ExperimentId = 0,
                                    Unit = SensorUnit.mmHg,
                                    comp_KSV_T = latestUniCalib.comp_KSV_T,
                                    comp_tau0_T = latestUniCalib.comp_tau0_T,
                                    comp_m_T = latestUniCalib.comp_m_T,
                                    Factor_f = latestUniCalib.Factor_f,
                                    Factor_m = latestUniCalib.Factor_m
                                };

                                // The same steps as the Firesting path: numbered Count + 1, tagged
                                // " (local)", preselected without a dialog, appended and saved.
                                LastCalibration = new TwoPointCalibrationDataViewModel(cal, Calibrations.Count + 1);
                                LastCalibration.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);

                                LastCalibration.Comment = LastCalibration.Comment + " (local)";

                                cal.SensorId = this.Device.Sensors.ElementAt(0).Id;
                                LastCalibration.WarnAboutSelection = false;
                                LastCalibration.IsSelected = true;
                                LastCalibration.Calibration = cal;
                                LastCalibration.WarnAboutSelection = true;
                                Log.Debug(string.Format("2) GetLastLocalCalibration SAVING & ADDING {0}", LastCalibration.CalibrationNumber));
                                this.Calibrations.Add(LastCalibration);
                                this._model.SaveCalibration(cal);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Handles only Dissolution0 sensors. It returns with nothing added when the database has
        /// no calibration for this device serial and sensor.
        /// </summary>
        private void GetLastLocalBriteZaCalibration()
        {
            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (device.Device.Id == this.Device.Id)
                {
                    // Only Dissolution0 sensors load here. The stored record is used as it is,
                    // without the field copy the two-point loader does.
                    if (this.Sensor.CalibrationType == Foundation.CalibrationType.Dissolution0)
                    {
                        BriteZaCalibration latestUniCalib = _appInfrastructure.CalibrationsHelper.GetLastBriteZaCalibration(
                            (device.Device as BriteZaMmm).SerialNumber,
                            this.Sensor);
                        string sn = (Sensor as BriteZaMmmSensor).SensorSerial;

                        if (latestUniCalib == null)
                        {
                            return;
                        }
                        BriteZaCalibration cal = latestUniCalib;
                        // The same numbering and preselection as GetLastLocalCalibration.
                        // LastCalibration points to this new entry even when
                        // AddAndSaveCalibrationIfNew adds nothing, because an equal entry is
                        // already listed.
                        LastCalibration = new BriteZaCalibrationDataViewModel(cal, Calibrations.Count + 1);
                        LastCalibration.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);
                        LastCalibration.Comment = LastCalibration.Comment + " (local)";
                        cal.SensorId = this.Device.Sensors.ElementAt(0).Id;
                        LastCalibration.WarnAboutSelection = false;
                        LastCalibration.IsSelected = true;
                        LastCalibration.Calibration = cal;
                        LastCalibration.WarnAboutSelection = true;
                        Log.Debug(string.Format("GetLastLocalBriteZaCalibration IF NEW SAVING & ADDING {0}", LastCalibration.CalibrationNumber));
                        AddAndSaveCalibrationIfNew(LastCalibration);
                    }
                }
            }
        }
        /// <summary>
        /// Adds and saves only when no listed calibration matches on serial, creation time, slope,
        /// intercept, pressure and temperature. The casts assume every entry in the list is a
        /// BriteZaCalibration.
        /// </summary>
        private void AddAndSaveCalibrationIfNew(ICalibrationDataViewModel icdvm)
        {
            // newCal is the negation of Any, so it is true when no entry matches on all six
            // fields. Example: an empty list makes Any false, so the entry is added.
            bool newCal =
                Calibrations.Any(s => ((BriteZaCalibration)s.Calibration).SerialNumber == ((BriteZaCalibration)icdvm.Calibration).SerialNumber &&
                s.Calibration.TimeCreated == icdvm.Calibration.TimeCreated &&
                ((BriteZaCalibration)s.Calibration).Slope == ((BriteZaCalibration)icdvm.Calibration).Slope &&
                ((BriteZaCalibration)s.Calibration).Intercept == ((BriteZaCalibration)icdvm.Calibration).Intercept &&
                (s.Calibration as BriteZaCalibration).calibration_pressure == (icdvm.Calibration as BriteZaCalibration).calibration_pressure &&
                (s.Calibration as BriteZaCalibration).calibration_Temp == (icdvm.Calibration as BriteZaCalibration).calibration_Temp) == false;
            if (newCal)
            {
                Log.Debug(string.Format("AddAndSaveCalibrationIfNew NEW SAVING & ADDING {0}", icdvm.CalibrationNumber));
                Calibrations.Add(icdvm);
                // Saved with SaveBriteZaCalibration, unlike the two-point paths, which use
                // SaveCalibration.
                this._model.SaveBriteZaCalibration(icdvm.Calibration);
            }
        }

        /// <summary>
        /// Rebuilds the EEPROM entries, and does nothing in Laborator mode. For Firesting the list
        /// is cleared and refilled with factory then field. For BriteZa only entries that changed
        /// are swapped, so local entries stay.
        /// </summary>
        public void RetrieveCalibrations()
        {
            // Exact type tests. A device of any other type leaves the list unchanged.
            if (this.Device.GetType() == typeof(FirestingDeviceV2))
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    Log.Debug("3.3 Calibrations.Clear();");
                    Calibrations.Clear();
                    // Example: after Clear the factory entry is built while Count is 0, so it is
                    // numbered 1, and once it is added the field entry becomes number 2. If the
                    // factory slot is empty, the field entry is number 1.
                    ICalibrationDataViewModel fromDevice = RetrieveCalibration(CalibrationRetrievalType.FactoryCalibration);
                    if (fromDevice != null)
                    {
                        Log.Debug(string.Format("RetrieveCalibrations FACTORY SAVING & ADDING {0}", fromDevice.CalibrationNumber));
                        // These entries go in through Calibrations.Add, so the year test in
                        // AddToCalibrations does not run for them.
                        Calibrations.Add(fromDevice);
                        this._model.SaveCalibration(fromDevice.Calibration);
                    }
                    ICalibrationDataViewModel fromDevice2 = RetrieveCalibration(CalibrationRetrievalType.FieldCalibration);
                    {
                        if (fromDevice2 != null)
                        {
                            Log.Debug(string.Format("RetrieveCalibrations FIELD SAVING & ADDING {0}", fromDevice2.CalibrationNumber));
                            Calibrations.Add(fromDevice2);
                            this._model.SaveCalibration(fromDevice2.Calibration);
                        }
                    }
                }
            }
            else if (this.Device.GetType() == typeof(BriteZaMmm))
            {
                if (_appInfrastructure.AppMode != AppMode.Loaded)
                {
                    // The BriteZa paths depend on the common sensor type, and PIVOTAS and other
                    // types change nothing here.
                    if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical)
                    {
                        // Electrochemical entries are built by RetrieveBriteZaCalibration, so the
                        // wrapper type follows the sensor's calibration type.
                        ICalibrationDataViewModel cal =
                            RetrieveBriteZaCalibration(CalibrationRetrievalType.FieldCalibration, Sensor);

                        if (cal != null)
                        {
                            ICalibration icurr = GetFieldCalibration();
                            // For electrochemical sensors the device calibration is added only
                            // when a user EEPROM entry is already listed. With an empty list
                            // nothing is added here.
                            if (icurr != null)
                            {
                                if (AreCalibrationsIdentical(icurr, cal.Calibration) == false)
                                {
                                    RemoveFieldCalibrationFromList();
                                    Log.Debug(string.Format("111: ELECTRO RetrieveCalibrations FIELD SAVING & ADDING {0}", icurr.Id));
                                    Calibrations.Add(cal);
                                    this._model.SaveBriteZaCalibration(cal.Calibration);
                                }
                            }
                        }
                    }
                    else if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)
                    {
                        // Optode entries are built by RetrieveCalibration, which reads this
                        // sensor's slots and wraps them as TwoPointCalibrationDataViewModel.
                        ICalibrationDataViewModel cald =
                            RetrieveCalibration(CalibrationRetrievalType.FactoryCalibration);

                        if (cald != null)
                        {
                            ICalibration icurr = GetFactoryCalibration();

                            // The factory and field checks run separately, so a change in one does
                            // not touch the other list entry.
                            if (AreCalibrationsIdentical(cald.Calibration, icurr) == false)
                            {
                                // Example: on a first run with an empty list, icurr is null, so
                                // the check reports a difference, the remove finds nothing, and
                                // the factory entry is added. The field entry below takes the same
                                // path.
                                RemoveFactoryCalibrationFromList();
                                Log.Debug(string.Format("222: OPTO RetrieveCalibrations FACTORY SAVING & ADDING {0}", cald.CalibrationNumber));
                                Calibrations.Add(cald);
                                this._model.SaveCalibration(cald.Calibration);
                            }
                        }

                        ICalibrationDataViewModel cal =
                            RetrieveCalibration(CalibrationRetrievalType.FieldCalibration);

                        if (cal != null)
                        {
                            ICalibration icurr = GetFieldCalibration();

                            if (AreCalibrationsIdentical(cal.Calibration, icurr) == false)
                            {
                                RemoveFieldCalibrationFromList();
                                Log.Debug(string.Format("333: OPTO RetrieveCalibrations FIELD SAVING & ADDING {0}", cal.CalibrationNumber));
                                Calibrations.Add(cal);
                                this._model.SaveCalibration(cal.Calibration);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reloads device calibrations first, then adds the latest locally stored one.
        /// Dispatcher.CurrentDispatcher is the current thread's dispatcher, so Invoke runs on the
        /// calling thread.
        /// </summary>
        public void RetrieveLastCalibrationClick()
        {
            if (this.Device.GetType() == typeof(FirestingDeviceV2))
            {
                // RetrieveCalibrations runs first, so for Firesting the local entry is appended
                // after the rebuilt factory and field entries.
                RetrieveCalibrations();
                Dispatcher.CurrentDispatcher.Invoke(() =>
                {
                    GetLastLocalCalibration();
                });
            }
            else if (this.Device.GetType() == typeof(BriteZaMmm))
            {
                RetrieveCalibrations();
                // Optode channels load the two-point local calibration without changing
                // SelectedCalibration. The electrochemical and PIVOTAS paths below set it from
                // LastCalibration.
                if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.optode)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        GetLastLocalCalibration();
                    });
                }
                else if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.electrochemical)
                {
                    // Skips reselection after the user has cleared the selection on purpose.
                    if (CalibrationIsDeselected == false)
                    {
                        // SelectedCalibration is set from LastCalibration even when
                        // GetLastLocalBriteZaCalibration returned early. It can then be an earlier
                        // entry or null, and null sets CalibrationIsDeselected.
                        Dispatcher.CurrentDispatcher.Invoke(() =>
                        {
                            GetLastLocalBriteZaCalibration();
                            SelectedCalibration = LastCalibration;
                        });
                    }
                }
                else if ((Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType == BriteZaCommonSettingSensorType.PIVOTAS)
                {
                    // PIVOTAS sensors apply the last local calibration right away, without the
                    // confirmation dialog.
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                    {
                        // The selection is stored before ApplyOldCalibration, the same order the
                        // confirm handler uses.
                        GetLastLocalBriteZaCalibration();
                        SelectedCalibration = LastCalibration;
                        ApplyOldCalibration();
                    });
                }
            }
            else
            {
                // For other device types the stored LastCalibration is numbered one past the last
                // list entry, or 1 for an empty list. Example: if the last entry is number 3, it
                // becomes 4. It is then saved and appended once for each matching device.
                CanRetrieveLastCalibration = false;
                // Without a stored LastCalibration the user gets an alert and nothing else
                // changes, though CanRetrieveLastCalibration has already been set to false.
                if (this.LastCalibration == null)
                {
                    RadWindow.Alert("This sensor has no previous calibration!");
                    return;
                }
                else
                {
                    foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
                    {
                        if (device.Device.Id == this.Device.Id)
                        {
                            if (Calibrations.Count > 0)
                            {
                                LastCalibration.CalibrationNumber = Calibrations[Calibrations.Count - 1].CalibrationNumber + 1;
                            }
                            else
                            {
                                LastCalibration.CalibrationNumber = 1;
                            }
                            LastCalibration.Calibration.SensorId = Sensor.Id;
                            _model.SaveCalibration(LastCalibration.Calibration);
                            Calibrations.Add(LastCalibration);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Broadcasts the channel settings as a wasChanged device event. Polarisation, gain and
        /// A-number are filled in only when the calibration is a plain BriteZaCalibration.
        /// </summary>
        private void UpdateBriteZa(ICalibrationDataViewModel calibration)
        {
            var dev = this.Device;
            // Sensor must be a BriteZaMmmSensor. The device serial and sensor serial in the
            // message come from the sensor, not from the calibration.
            BriteZaMmmSensor sensor = Sensor as BriteZaMmmSensor;
            string devSerial = sensor.DeviceSerial;
            string sensorSerial = sensor.SensorSerial;
            MultimeterDevice.EepromEvent _event = MultimeterDevice.EepromEvent.Changed;
            ICalibration cal;
            // The calibration is picked by the wrapper's exact type. In the first branch the
            // as-cast gives null when the wrapped calibration is not a BriteZaTwoPointCalibration,
            // and cal.GetType() below then throws.
            if (calibration.GetType() == typeof(TwoPointCalibrationDataViewModel))
            {
                cal = (calibration as TwoPointCalibrationDataViewModel).Calibration as BriteZaTwoPointCalibration;
            }
            else if (calibration.GetType() == typeof(BriteZaTwoPointCalibrationDataViewModel))
            {
                cal = (calibration as BriteZaTwoPointCalibrationDataViewModel).Calibration;
            }
            else
            {
                cal = (calibration as BriteZaCalibrationDataViewModel).Calibration as BriteZaCalibration;
            }

            Log.Debug("OndeviceChanged ACalibrationViewModel 3 - channel: " + sensor.ChannelNumber.ToString());
            // The channel is set after construction because this constructor overload takes no
            // channel.
            MsgDeviceChanged tmp = new MsgDeviceChanged(devSerial, sensorSerial, _event);
            tmp.channel = sensor.ChannelNumber;
            // Exact type test, so for any other calibration type, subclasses included,
            // polarisation, gain and A-number are left unset in the message.
            if (cal.GetType() == typeof(BriteZaCalibration))
            {
                tmp.Polarisation = (cal as BriteZaCalibration).Polarisation;
                tmp.PreAmp = (cal as BriteZaCalibration).Gain;
                tmp.ANumber = (cal as BriteZaCalibration).ANumber;
            }
            // The analog flags, offset, Stox and temperature compensation settings come from the
            // sensor's current state, whichever calibration was chosen.
            tmp.AnalogOut = sensor.UseAnalogOut;
            tmp.AnalogOutCalibrated = sensor.UseAnalogOutCalibrated;

            tmp.Offset = (Sensor as SwBriteZaMmmSensor).Offset;
            tmp.IsStoxSensor = sensor.CanStox;
            tmp.StoxOffTime = (sensor as BriteZaMmmSensor).StoxOffTimeSeconds;
            tmp.StoxOnTime = (sensor as BriteZaMmmSensor).StoxOnTimeSeconds;
            tmp.StoxIsActive = (sensor as BriteZaMmmSensor).StoxIsActive;
            tmp.UseTemperatureCompensation = (sensor as BriteZaMmmSensor).UseTemperatureCompensation;
            tmp.UseTemperatureCompensationSolubility = (sensor as BriteZaMmmSensor).UseTemperatureCompensationSolubility;

            _appInfrastructure.Messenger.Send(tmp);
        }

        /// <summary>
        /// BriteZa settings are broadcast only for models that are neither two-point nor N-point.
        /// They go out before selection, so listeners get the channel settings first.
        /// </summary>
        private void OnRetrieveCalibrationConfirmClosed(object sender, WindowClosedEventArgs e, ConfirmCalibrationSelectionEventArgs confirmArgs, ICalibrationDataViewModel calibration)
        {
            if ((_model is SensorTwoCalibrationModel) == false
                && (_model is SensorNCalibrationModel) == false)
            {
                UpdateBriteZa(calibration);
            }

            // The selection is stored before the subclass's ApplyOldCalibration runs, the
            // experiment is recalibrated afterwards, and the dialog is closed last.
            SelectedCalibration = calibration;
            ApplyOldCalibration();
            _model.RecalibrateExperiment();
            if (calibrationWarningWindow != null)
            {
                calibrationWarningWindow.Close();
            }
        }

        /// <summary>
        /// The same selection, apply and recalibrate steps, without the BriteZa broadcast and
        /// without closing a dialog.
        /// </summary>
        private void OnRetrieveCalibrationConfirmClosed(ConfirmCalibrationSelectionEventArgs confirmArgs, ICalibrationDataViewModel calibration)
        {
            SelectedCalibration = calibration;
            ApplyOldCalibration();
            _model.RecalibrateExperiment();
        }

        /// <summary>
        /// Builds a list entry from the factory or field calibration stored in EEPROM. It returns
        /// null when the device has none. The returned entry is numbered one past the current list
        /// count and is not yet added to the list.
        /// </summary>
        public ICalibrationDataViewModel RetrieveCalibration(CalibrationRetrievalType cal_type)
        {
            ICalibration cal = null;
            ICalibrationDataViewModel calib = null;

            // Only the device whose id matches builds an entry. An empty slot returns null at
            // once, and the remaining devices are not visited.
            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                if (device.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    if (device.Device.Id == this.Device.Id)
                    {
                        if (cal_type == CalibrationRetrievalType.FactoryCalibration)
                        {
                            // For Firesting both slots are read from the device itself.
                            cal = (device.Device as FirestingDeviceV2).FactoryCalibration;
                        }
                        if (cal_type == CalibrationRetrievalType.FieldCalibration)
                        {
                            cal = (device.Device as FirestingDeviceV2).FieldCalibration;
                        }

                        if (cal == null)
                        {
                            return calib;
                        }

                        // This comment tag is the key that the remove, get and replace helpers use
                        // to find EEPROM entries.
                        cal.Comment = cal_type == CalibrationRetrievalType.FactoryCalibration ? "Factory calibration (eeprom)" : "User calibration (eeprom)";
                        ((TwoPointCalibration)cal).FiberType = "0";
                        // The cast requires a TwoPointCalibration, and any other type throws
                        // InvalidCastException. The entry is numbered one past the current count.
                        calib = new TwoPointCalibrationDataViewModel((TwoPointCalibration)cal, Calibrations.Count + 1);
                        // SensorId is taken from the device's first sensor, whichever channel the
                        // entry belongs to.
                        calib.Calibration.SensorId = this.Device.Sensors.ElementAt(0).Id;

                        // With this subscription, a user selecting the entry asks through
                        // OnRequestSelectionOfThisCalibration before it is used.
                        calib.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);
                    }
                }
                else if (device.Device.GetType() == typeof(BriteZaMmm))
                {
                    // BriteZa calibrations come from this view model's sensor and not from the
                    // device, so with several channels each view model reads its own.
                    var sensor = this.Sensor;
                    if (device.Device.Id == this.Device.Id)
                    {
                        if (cal_type == CalibrationRetrievalType.FactoryCalibration)
                        {
                            cal = (Sensor as SwBriteZaMmmSensor).FactoryCalibration;
                        }
                        if (cal_type == CalibrationRetrievalType.FieldCalibration)
                        {
                            cal = (Sensor as SwBriteZaMmmSensor).FieldCalibration;
                        }

                        if (cal == null)
                        {
                            return calib;
                        }

                        cal.Comment = cal_type == CalibrationRetrievalType.FactoryCalibration ? "Factory calibration (eeprom)" : "User calibration (eeprom)";
                        ((TwoPointCalibration)cal).FiberType = "0";
                        // BriteZa slots must also be TwoPointCalibration instances here, and they
                        // get the same wrapper type as Firesting entries.
                        calib = new TwoPointCalibrationDataViewModel((TwoPointCalibration)cal, Calibrations.Count + 1);
                        calib.Calibration.SensorId = this.Device.Sensors.ElementAt(0).Id;

                        calib.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);
                    }
                }
            }
            return calib;
        }

        /// <summary>
        /// Chooses the view model type from the sensor's calibration type. Firesting gives a
        /// two-point entry and Dissolution0 gives a BriteZa entry. Any other type returns null.
        /// </summary>
        public ICalibrationDataViewModel RetrieveBriteZaCalibration(CalibrationRetrievalType cal_type, ISensor sensor)
        {
            ICalibration cal = null;
            ICalibrationDataViewModel calib = null;


            foreach (var device in _appInfrastructure.DeviceManager.ExperimentDaqDevices)
            {
                // The device is matched by its DeviceType value, not by its runtime type as the
                // other methods do.
                if (device.Device.DeviceType == Suite.Device.Enums.DeviceType.BriteZaMultimeter)
                {
                    if (device.Device.Id == this.Device.Id)
                    {
                        // Dissolution0 and TwoPoint read the same two slots. Any other calibration
                        // type leaves cal null, and the method returns null.
                        if (sensor.CalibrationType == Foundation.CalibrationType.Dissolution0)
                        {
                            if (cal_type == CalibrationRetrievalType.FactoryCalibration)
                            {
                                cal = (sensor as SwBriteZaMmmSensor).FactoryCalibration;
                            }
                            if (cal_type == CalibrationRetrievalType.FieldCalibration)
                            {
                                cal = (sensor as SwBriteZaMmmSensor).FieldCalibration;
                            }
                        }
                        else if (sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                        {
                            if (cal_type == CalibrationRetrievalType.FactoryCalibration)
                            {
                                cal = (sensor as SwBriteZaMmmSensor).FactoryCalibration;
                            }
                            if (cal_type == CalibrationRetrievalType.FieldCalibration)
                            {
                                cal = (sensor as SwBriteZaMmmSensor).FieldCalibration;
                            }
                        }

                       
                        if (cal == null)
                        {
                            return calib;
                        }

                        cal.Comment = cal_type == CalibrationRetrievalType.FactoryCalibration ? 
                            "Factory calibration (eeprom)" : 
                            "User calibration (eeprom)";

                        // Two-point sensors get a BriteZaTwoPointCalibrationDataViewModel, which
                        // UpdateBriteZa recognises by exact type. Dissolution0 sensors get a
                        // BriteZaCalibrationDataViewModel.
                        if (sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                        {
                            ((TwoPointCalibration)(cal as ICalibration)).FiberType = "0";
                            // The slot must be a BriteZaTwoPointCalibration here, and a
                            // BriteZaCalibration in the else branch, or the cast throws.
                            calib = new BriteZaTwoPointCalibrationDataViewModel((BriteZaTwoPointCalibration)cal, Calibrations.Count + 1);
                            calib.Calibration.SensorId = this.Device.Sensors.ElementAt(0).Id;
                            calib.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);
                        }
                        else
                        {
                            calib = new BriteZaCalibrationDataViewModel((BriteZaCalibration)cal, Calibrations.Count + 1);
                            calib.Calibration.SensorId = this.Device.Sensors.ElementAt(0).Id;
                            calib.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);
                        }
                    }
                }
            }
            return calib;
        }
        /// <summary>
        /// Wraps an existing calibration as a BriteZa list entry. Only FieldCalibration is
        /// supported: with any other type calib stays null and setting Comment throws.
        /// </summary>
        public ICalibrationDataViewModel MakeFieldBriteZaCalibration(CalibrationRetrievalType cal_type, ICalibration cal)
        {
            ICalibration cal2 = cal;
            ICalibration calib = null;

            if (cal_type == CalibrationRetrievalType.FieldCalibration)
            {
                calib = cal2;
            }

            calib.Comment = cal_type == CalibrationRetrievalType.FactoryCalibration ? "Factory calibration (eeprom)" : "User calibration (eeprom)";
            // The entry is numbered one past the list count and, like the entries from the other
            // builders, is not added to the list.
            BriteZaCalibrationDataViewModel cald3 = new BriteZaCalibrationDataViewModel((BriteZaCalibration)calib, Calibrations.Count + 1);
            cald3.Calibration.SensorId = this.Device.Sensors.ElementAt(0).Id;

            cald3.RequestSelectionOfThisCalibration += new ConfirmCalibrationSelectionHandler(OnRequestSelectionOfThisCalibration);

            return cald3;
        }

        /// <summary>
        /// Entries with WarnAboutSelection off are selected without the confirmation dialog. The
        /// local loaders rely on this when they preselect.
        /// </summary>
        protected void OnRequestSelectionOfThisCalibration(object sender, ConfirmCalibrationSelectionEventArgs confirmArgs)
        {
            // A sender that is not an ICalibrationDataViewModel is ignored.
            ICalibrationDataViewModel calibration = sender as ICalibrationDataViewModel;
            if (calibration != null && calibration.WarnAboutSelection)
            {
                requestUseOfCalibration(confirmArgs, calibration);
            }

        }

        /// <summary>
        /// This parameterless overload has an empty body and is not the one the cancel subscription
        /// in requestUseOfCalibration binds to.
        /// </summary>
        private void ViewModel_CancelWindow()
        {
            
        }

        /// <summary>
        /// Opens a modal confirmation. A unit warning is shown when the sensor's units differ from
        /// the calibration's unit description. Confirming applies the calibration and recalibrates
        /// the experiment.
        /// </summary>
        private void requestUseOfCalibration(ConfirmCalibrationSelectionEventArgs confirmArgs, ICalibrationDataViewModel calibration)
        {
            // The dialog comes from DependencyResolver, and its DataContext must be a
            // CalibrationWarningViewModel for the cast below.
            calibrationWarningWindow = (CalibrationWarningDialogView)DependencyResolver.Instance.Get<CalibrationWarningDialogView>(DependencyResolver.Instance.AppContext);

            CalibrationWarningViewModel vm = (CalibrationWarningViewModel)calibrationWarningWindow.DataContext;
            string sensorUnit = SensorsHelper.GetSensorUnits(Sensor);
            // Units are compared as text: the sensor's units string against the Description of the
            // calibration's SensorUnit. Any difference turns on the unit warning in the dialog.
            string calUnit = EnumHelper<SensorUnit>.GetEnumDescription(calibration.Calibration.Unit.ToString());
            if (sensorUnit != calUnit)
            {
                vm.DisplayCalibrationUnitWarning = true;
            }
            else
            {
                vm.DisplayCalibrationUnitWarning = false;
            }

            Dispatcher.CurrentDispatcher.Invoke(() =>
            {
                // SingleOrDefault throws if more than one window reports IsActive. With no active
                // window the owner is null.
                calibrationWarningWindow.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            });

            // new EventHandler(ViewModel_CancelWindow) can only bind to the overload taking sender
            // and EventArgs, which closes the dialog. The parameterless overload does not match
            // the delegate.
            vm.CancelWindow += new EventHandler(ViewModel_CancelWindow);
            // A new lambda is attached on each call. It passes null for the sender and window
            // arguments, and only the calibration is used further on.
            vm.CloseWindow += (object a, EventArgs b) => this.OnRetrieveCalibrationConfirmClosed(null, null, confirmArgs, calibration);

            // ShowDialog blocks until the dialog closes, so the selection request returns only
            // after the user confirms or cancels.
            calibrationWarningWindow.ShowDialog();
        }

        /// <summary>
        /// Closes the dialog held in calibrationWarningWindow. Cancelling runs none of the apply or
        /// recalibrate steps.
        /// </summary>
        private void ViewModel_CancelWindow(object sender, EventArgs e)
        {
            if (calibrationWarningWindow != null)
            {
                calibrationWarningWindow.Close();
            }

        }

        /// <summary>
        /// Read from the model on each access, so a change to the model's device shows here at
        /// once.
        /// </summary>
        protected IDevice Device { get { return _model.Device; } }
        public DeviceType SensorDeviceType { get { return Device.DeviceType; } }

        public ISensor Sensor { get { return _model.Sensor; } }

        /// <summary>
        /// The getter works the value out from the device or sensor state and ignores the backing
        /// field. The setter only stores the value and raises notifications for this property and
        /// CalibratingAvailable, so callers force the UI to re-read.
        /// </summary>
        public bool CanPushCalibrations
        {
            get
            {
                if (this._model.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    return (this._model.Device as FirestingDeviceV2).EEPromIsConnected;
                }
                else if (this._model.Device.GetType() == typeof(BriteZaMmm))
                {
                    // BriteZa channels can push only when the channel is active and its common
                    // sensor type is neither PIVOTAS nor NONE.
                    return ((this.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.PIVOTAS) && 
                        ((this.Sensor as SwBriteZaMmmSensor).BriteZaCommonSensorType != BriteZaCommonSettingSensorType.not_present) && 
                        (this.Sensor as SwBriteZaMmmSensor).IsActive;
                }
                return false;

            }
            set
            {
                canPushCalibrations = value;
                OnPropertyChanged(() => this.CanPushCalibrations);
                OnPropertyChanged(() => this.CalibratingAvailable);
            }
        }
        /// <summary>
        /// Firesting devices need a connected EEPROM, and every other device type reports true. The
        /// CanPushCalibrations setter raises the change notification for this property.
        /// </summary>
        public bool CalibratingAvailable
        {
            get
            {
                if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    if ((this.Device as FirestingDeviceV2).EEPromIsConnected)
                    {
                        return true;
                    }
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The result depends on the device type. Temperature sensors on MiniDataLogger and
        /// Firesting devices always count as calibrated. Firesting outside Laborator mode needs the
        /// EEPROM. Any other device falls back to the model.
        /// </summary>
        public bool IsCalibrated
        {
            get
            {
                // Exact type tests. Temperature sensors on the MiniDataLogger Device type count as
                // calibrated without asking the model.
                if (this.Device.GetType() == typeof(Suite.Device.MiniDataLogger.Device) && this.Sensor.Type == Suite.Device.Enums.SensorType.Temperature)
                {
                    return true;
                }
                else if (this.Device.GetType() == typeof(FirestingDeviceV2))
                {
                    if (this.Sensor.GetType() == typeof(FirestingV2TemperatureSensor))
                    {
                        return true;
                    }
                    // In Laborator mode a Firesting non-temperature sensor falls through to the
                    // model's IsCalibrated.
                    if (_appInfrastructure.AppMode != AppMode.Loaded)
                    {
                        return (this.Device as FirestingDeviceV2).EEPromIsConnected;
                    }
                }
                else if (this.Device.GetType() == typeof(BriteZaMmm))
                {
                    // For BriteZa each path below returns, so the model fallback at the end is
                    // never reached.
                    if ((_model.Sensor as BriteZaMmmSensor).IsActive)
                    {
                        if (_model is SensorBriteZaCalibrationModel anno)
                        {
                            if ((_model as SensorBriteZaCalibrationModel).SelectedBriteZaCalibration != null)
                            {
                                var cal =
                                    (_model as SensorBriteZaCalibrationModel).SelectedBriteZaCalibration;
                                // A timestamp in 1970 is treated as a never-written calibration.
                                // AddToCalibrations uses the same year test to reject entries.
                                if (cal != null && cal.TimeCreated.Year > 1970)
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            return false;
                        }
                        
                        // An active channel whose model is not a SensorBriteZaCalibrationModel
                        // counts as calibrated without any further check.
                        return true;
                    }
                    else if (Sensor.CalibrationType == Foundation.CalibrationType.TwoPoint)
                    {
                        // Inactive two-point channels count as calibrated.
                        return true;
                    }
                    else if (_model is SensorBriteZaCalibrationModel last && (_model as SensorBriteZaCalibrationModel).SelectedBriteZaCalibration != null)
                    {
                        // Otherwise an inactive channel counts as calibrated when the BriteZa
                        // model has any selection, and the 1970 test used for active channels is
                        // not applied here.
                        return true;
                    }
                    else if (Sensor.IsCalibrated == true)
                    {
                        // Last, the sensor's own IsCalibrated flag decides.
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                // Reached for other device types and for Firesting non-temperature sensors in
                // AppMode.Loaded.
                return _model.IsCalibrated;
            }
        }

        public string SensorName
        {
            get { return _model.Sensor.Name; }
        }
        /// <summary>
        /// Returns the enum's description text. The EEPROM handlers compare this text with
        /// "Temperature", so they depend on that description.
        /// </summary>
        public string SensorType
        {
            get { return EnumHelper<SensorType>.GetEnumDescription(Sensor.Type.ToString()); }
        }

        public ICommand PushCalibrationCommand { get; private set; }

        public ICommand RetrieveLastCalibrationCommand { get; private set; }
        public ICommand RecalculateCommand { get;  private set; }
        /// <summary>
        /// Set by AddToCalibrations and the local loaders, and read by RetrieveLastCalibrationClick
        /// and PushCalibrationClick. It is a plain auto-property, so setting it raises no
        /// notification.
        /// </summary>
        public ICalibrationDataViewModel LastCalibration { get; set; }

        public bool IsCalibratingAllowed
        {
            get { return _isCalibrationAllowed; }
            // The setter raises PropertyChanged even when the value does not change. The same
            // holds for the other flag setters below.
            set
            {
                _isCalibrationAllowed = value;
                OnPropertyChanged(() => IsCalibratingAllowed);
            }
        }
        public bool CanRetrieveLastCalibration
        {
            get { return _canRetrieveLastCalibration; }
            set
            {
                _canRetrieveLastCalibration = value;
                OnPropertyChanged(() => CanRetrieveLastCalibration);
            }
        }
        public bool CanRecalculate
        {
            get { return _canRecalculate; }
            set
            {
                _canRecalculate = value;
                OnPropertyChanged(() => CanRecalculate);
            }
        }
        public ObservableCollection<ICalibrationDataViewModel> Calibrations
        {
            get
            {
                return _calibrations;
            }
            // Replacing the whole collection raises a notification for the property. The handlers
            // in this class change the collection in place, which ObservableCollection reports by
            // itself.
            set
            {
                _calibrations = value;
                OnPropertyChanged(() => Calibrations);
            }
        }

        public ICalibrationDataViewModel SelectedCalibration
        {
            get
            {
                return _selectedCalibration;
            }
            set
            {
                // Clearing the selection sets CalibrationIsDeselected and raises no change
                // notification. RetrieveLastCalibrationClick reads that flag so it won't reselect
                // a calibration for electrochemical sensors the user deselected. Nothing in the
                // shown code sets the flag back to false.
                if (value == null)
                {
                    _selectedCalibration = null;
                    CalibrationIsDeselected = true;
                }
                else
                {
                    _selectedCalibration = value;
                    // Units are checked before the change notification, so bindings to
                    // IsCalibratingAllowed already see the new state when the selection updates.
                    EvaluateExperimentUnits();
                    OnPropertyChanged(() => SelectedCalibration);
                    // In this branch value is never null, so CanRecalculate always becomes true
                    // here. Clearing the selection leaves CanRecalculate as it was.
                    CanRecalculate = value != null;
                }
            }
        }

        /// <summary>
        /// Enables calibrating only when the selected calibration's unit description equals the
        /// sensor's unit text. On a mismatch it always disables. On a match it enables only outside
        /// Laborator mode, so a match in Laborator mode leaves the flag as it was.
        /// </summary>
        private void EvaluateExperimentUnits()
        {
            // The sensor's units are read on each call. With no selection, IsCalibratingAllowed is
            // left unchanged.
            string expUnit = SensorsHelper.GetSensorUnits(this.Sensor);
            if (this.SelectedCalibration != null)
            {
                string calUnit = EnumHelper<SensorUnit>.GetEnumDescription(this.SelectedCalibration.Calibration.Unit.ToString());
                if (calUnit != expUnit)
                {
                    IsCalibratingAllowed = false;
                }
                else if (calUnit == expUnit && _appInfrastructure.AppMode != AppMode.Loaded)
                {
                    IsCalibratingAllowed = true;
                }
            }
        }

        /// <summary>
        /// Implemented by subclasses. In the calls shown here it always runs after
        /// SelectedCalibration has been set.
        /// </summary>
        protected abstract void ApplyOldCalibration();

        public bool CalibrationIsDeselected { get; set; }

        /// <summary>
        /// Copies only the changed settings from the message onto the matching channel, on the UI
        /// thread, and then writes the full configuration to the device. Failures are logged and
        /// not rethrown.
        /// </summary>
        private void BriteZaSensorSettingsChanged(MsgSelectedBriteZaSensorSettingsChanged obj)
        {
            // Exact type test, so only SwBriteZaMmmSensor itself takes part, not its subclasses.
            if (this.Sensor.GetType() != typeof(SwBriteZaMmmSensor))
            {
                return;
            }
            // Every view model receives this message. The channel number and device serial
            // together pick the one channel to update.
            if (((this.Sensor as SwBriteZaMmmSensor).ChannelNumber == obj.ChannelNumber) &&
                ((this.Sensor as SwBriteZaMmmSensor).DeviceSerial == obj.DeviceSerial))
            {
                try
                {
                    SwBriteZaMmmSensor _sensor = this.Sensor as SwBriteZaMmmSensor;
                    Log.Info("Updating channel " + _sensor.ChannelNumber.ToString());
                    // Invoke runs the block on the application's UI thread and waits for it, so an
                    // exception thrown inside reaches the catch below.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Polarisation and PreAmp are compared after the message values are
                        // converted to decimal, so equal values do not call a setter.
                        if (_sensor.Polarisation != (decimal)obj.Polarisation)
                        {
                            _sensor.Polarisation = (decimal)obj.Polarisation;
                        }
                        if (_sensor.PreAmp != (decimal)obj.PreAmp)
                        {
                            _sensor.PreAmp = (decimal)obj.PreAmp;
                        }
                        // The three Stox values are written together whenever any one of them
                        // differs.
                        if (_sensor.StoxOnTimeSeconds != obj.StoxZeroOn ||
                        _sensor.StoxOffTimeSeconds != obj.StoxZeroOff ||
                        _sensor.StoxIsActive != obj.Stox)
                        {
                            _sensor.StoxOnTimeSeconds = obj.StoxZeroOn;
                            _sensor.StoxOffTimeSeconds = obj.StoxZeroOff;
                            _sensor.StoxIsActive = obj.Stox;
                        }
                        if (_sensor.UseTemperatureCompensation != obj.TempCompensation)
                        {
                            _sensor.UseTemperatureCompensation = obj.TempCompensation;
                        }
                        if (_sensor.UseTemperatureCompensationSolubility != obj.TempCompensationSolubility)
                        {
                            _sensor.UseTemperatureCompensationSolubility = obj.TempCompensationSolubility;
                        }
                        if (_sensor.UseAnalogOut != obj.AnalogOut)
                        {
                            _sensor.UseAnalogOut = obj.AnalogOut;
                        }
                        if (_sensor.UseAnalogOutCalibrated != obj.AnalogOutCalibrated)
                        {
                            _sensor.UseAnalogOutCalibrated = obj.AnalogOutCalibrated;
                        }
                        if (_sensor.AnalogOutOffset != obj.AnalogOutOffset)
                        {
                            _sensor.AnalogOutOffset = obj.AnalogOutOffset;
                        }
                        if (_sensor.AnalogOutSlope != obj.AnalogOutSlope)
                        {
                            _sensor.AnalogOutSlope = obj.AnalogOutSlope;
                        }
                        if (_sensor.AnalogOutPressureCal != obj.AnalogOutputPressureCal)
                        {
                            _sensor.AnalogOutPressureCal = obj.AnalogOutputPressureCal;
                        }
                        if (_sensor.AnalogOutTemperatureCal != obj.AnalogOutTemperatureCal)
                        {
                            _sensor.AnalogOutTemperatureCal = obj.AnalogOutTemperatureCal;
                        }
                        if (_sensor.ANumber != obj.ANumber)
                        {
                            // AnumberSensor is set before ANumber, so both hold the new value once
                            // ANumber's setter runs.
                            _sensor.AnumberSensor = (double)obj.ANumber;
                            _sensor.ANumber = obj.ANumber;
                        }
                        if (_sensor.Offset != obj.Offset)
                        {
                            _sensor.Offset = obj.Offset;
                        }

                    // The device write runs inside the same UI-thread block after all the
                    // properties are set, and it happens even when no value changed.
                    _sensor.UpdateChannelSettings("setuniampconfiguration");
                    });
                }
                catch (Exception e)
                {
                    // Only the exception text is logged, and the sender of the message gets no
                    // report of the failure.
                    Log.Error(e.ToString());
                }
             }
        }
    }
}
