using Suite.Device;
using Suite.Device.Firesting;
using Suite.Device.Interfaces;
using Suite.Device.BriteZa.Multimeter;
using Suite.Infrastructure.Enums;
using System;
using System.Collections.Generic;

namespace Suite.Infrastructure.Messages
{
    /* STATUSBAR */
    public class MsgAddStatusBarItem
    {
        /// <summary>
        /// BatteryStatusDevice may be left null when the item type has no device behind it.
        /// </summary>
        public StatusBarType Type { get; set; }
        public IDAQDevice BatteryStatusDevice { get; set; }
    }

    /// <summary>
    /// Adds an Analysis settings
    /// </summary>
    public class MsgAddAnalysisDescription
    {
        public long ProfileAnalysisSettingsId { get; set; }
        public string AnalysisName { get; set; }
    }

    /// <summary>
    /// Adds a logger Experiment description
    /// </summary>
    public class MsgAddLoggerExperiment
    {
        public long LoggerExperimentId { get; set; }
        public string LoggerExperimentName { get; set; }
    }

    /// <summary>
    /// Adds a Calculation description
    /// </summary>
    public class MsgAddPhotoCalculation
    {
        public long PhotoCalculationId { get; set; }
        public string PhotoCalculationName { get; set; }
    }

    /// <summary>
    /// Adds a Profiling description
    /// </summary>
    public class MsgAddProfileDescription
    {
        public long ProfileId { get; set; }
        public string ProfileName { get; set; }
    }

    /// <summary>
    /// Adds a Profiling  Experiment description
    /// </summary>
    public class MsgAddProfileExperimentDescription
    {
        public long ProfileExperimentId { get; set; }
        public string ProfileExperimentName { get; set; }
    }

    /// <summary>
    /// Occurs if a settings of an attached camera is changed
    /// </summary>
    public class MsgCameraSettingsChanged
    {
    }

    public class MsgChangeLoggerState
    {
        /// <summary>
        /// A public field rather than a property; the parameterless constructor leaves it false.
        /// </summary>
        public bool WakeLoggers;

        public MsgChangeLoggerState()
        {
        }

        public MsgChangeLoggerState(bool wakeLoggers)
        {
            WakeLoggers = wakeLoggers;
        }
    }

    public class MsgChangeDeviceStreamingInterval
    {
        public int IntervalMs { get; set; } 
        /// <summary>
        /// The interval is in milliseconds, as the property name says.
        /// </summary>
        public MsgChangeDeviceStreamingInterval(int _intervalMs)
        {
            IntervalMs = _intervalMs;
        }    
    }

    /// <summary>
    /// Message to delete a specific list of camera images
    /// </summary>
    public class MsgDeleteCameraImages
    {
        /// <summary>
        /// Gets or sets the image ids to delete
        /// </summary>
        public IEnumerable<long> ImageIds { get; set; }
    }

    /// <summary>
    /// Message to delete all camera images attached to specific subexperiment
    /// </summary>
    public class MsgDeleteCameraImagesAttachedToSubExperimentcs
    {
        /// <summary>
        /// Gets or sets the id of the experiment
        /// </summary>
        public long ExperimentId { get; set; }

        /// <summary>
        /// Nullable; null means no sub-experiment is given.
        /// </summary>
        public long? SubExperimentId { get; set; }
    }

    /// <summary>
    /// Message to clear a specific Stox analysis
    /// </summary>
    public class MsgClearStoxAnalysis
    {
        /// <summary>
        /// Gets or sets the id of the analysis
        /// </summary>
        public long AnalysisId { get; set; }
    }

    /// <summary>
    /// Message to delete a specific Stox analysis
    /// </summary>
    public class MsgDeleteStoxAnalysis
    {
        /// <summary>
        /// Gets or sets the id of the analysis
        /// </summary>
        public long AnalysisId { get; set; }
    }


    /// <summary>
    /// Represents the contents of a device changed message.
    /// </summary>
    public class MsgDeviceChanged
    {
        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public int channel { get; set; }

        /// <summary>
        /// Gets the eeprom.
        /// </summary>
        /// <value>
        /// The eeprom.
        /// </value>
        public string eeprom { get; set; }

        /// <summary>
        /// Occurs when [eeprom changed].
        /// </summary>
        public FirestingDeviceV2.EepromEvent eepromEvent { get; set; }

        /// <summary>
        /// Separate from eepromEvent because each device class declares its own EepromEvent type;
        /// which of the two is meaningful depends on the constructor used.
        /// </summary>
        public MultimeterDevice.EepromEvent eepromEventBriteZa { get; set; }

        public int Polarisation;
        public int PreAmp;
        public float ANumber;
        public float ANumberFactory;
        public double BNumber;
        public double BNumberFactory;

        public int Offset;
        public bool AnalogOut;
        public bool AnalogOutCalibrated;
        public double AnalogOutCalibratedSlope;
        public double AnalogOutCalibratedOffset;
        public bool ChannelIsActive;

        public bool IsStoxSensor;
        public bool StoxIsActive;
        public int StoxOnTime;
        public int StoxOffTime;

        public string deviceSerial { get; set; }
        public bool UseTemperatureCompensation;
        public bool UseTemperatureCompensationSolubility;
        public int Salinity;

        /// <summary>
        /// The parameterless constructor leaves every field at its default, so a sender must fill
        /// in the device and channel values it means to report.
        /// </summary>
        public MsgDeviceChanged()
        {
        }

        /// <summary>
        /// This overload identifies the device by serial and leaves channel at 0, and it fills only
        /// the event for the multimeter device.
        /// </summary>
        public MsgDeviceChanged(string _device, string _eepromserial, MultimeterDevice.EepromEvent _event)
        {
            deviceSerial = _device;
            eeprom = _eepromserial;
            eepromEventBriteZa = _event;
        }

        /// <summary>
        /// This overload fills only the event for the Firesting device; deviceSerial stays null and
        /// eepromEventBriteZa keeps its default.
        /// </summary>
        public MsgDeviceChanged(int _channel, string _eepromserial, FirestingDeviceV2.EepromEvent _event)
        {
            channel = _channel;
            eeprom = _eepromserial;
            eepromEvent = _event;
        }

        /// <summary>
        /// Same as the serial-only overload, with the channel added.
        /// </summary>
        public MsgDeviceChanged(string _device, int _channel, string _eepromserial, MultimeterDevice.EepromEvent _event)
        {
            channel = _channel;
            deviceSerial = _device;
            eeprom = _eepromserial;
            eepromEventBriteZa = _event;
        }
    }

    /// <summary>
    /// Represents the contents of a eeprom changed message.
    /// </summary>
    public class MsgEepromChangeDetected
    {
        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        public int channel { get; set; }

        /// <summary>
        /// Gets the new eeprom Id.
        /// </summary>
        /// <value>
        /// The new eeprom serial.
        /// </value>
        public int eeprom { get; set; }

        /// <summary>
        /// "Action to trigger for eeprom change
        /// </summary>
        public FirestingDeviceV2.EepromEvent eepromEvent { get; set; }
        
        /// <summary>
        /// Unlike MsgDeviceChanged, the eeprom id here is an int rather than a string.
        /// </summary>
        public MsgEepromChangeDetected(int _channel, int _eepromserial, FirestingDeviceV2.EepromEvent _event)
        {
            channel = _channel;
            eeprom = _eepromserial;
            eepromEvent = _event;
        }
    }

    /// <summary>
    /// Message to close panel by search for panel header 
    /// </summary>
    public class MsgClosePane
    {
        /// <summary>
        /// Gets the Header of the panel
        /// </summary>
        public string PaneHeader { get; set; }

        /// <summary>
        /// Carried along with PaneHeader so the receiver has more than the header to go on when
        /// choosing the pane.
        /// </summary>
        public ExperimentType Type { get; set; }

        public ISensor Sensor { get; set; }
    }

    /// <summary>
    /// Message to close the current active pane
    /// </summary>
    public class MsgCloseFinishedPane
    {
        /// <summary>
        /// Both values are read-only after construction.
        /// </summary>
        public bool CallBack { get; }

        public ISensor Sensor { get; }

        /// <summary>
        /// Both values are fixed at construction because the properties have getters only.
        /// </summary>
        public MsgCloseFinishedPane(bool callback, ISensor sensor)
        {
            CallBack = callback;
            Sensor = sensor;
        }
    }

    /// <summary>
    /// An event when the user wants to delete a logger exeriment by database
    /// </summary>
    public class MsgDeleteLoggerExepriment
    {
        /// <summary>
        /// Gets the logger experi,ent by indentification number
        /// </summary>
        public long LoggerExperimentId { get; set; }
    }

    /// <summary>
    /// An event when the user wants to delete a photo experiment
    /// </summary>
    public class MsgDeletePhotoExperiment
    {
        /// <summary>
        /// Gets the experiment id
        /// </summary>
        public long PhotoExperimentId { get; set; }
    }

    public class MsgDeletePhotoCalculation
    {
        public long CalculationId { get; set; }
    }

    public class MsgDeleteProfile
    {
        public long ProfileId { get; set; }
    }

    public class MsgDeleteProfileAnalysisSettingscs
    {
        public long ProfileAnalysisSettingsId { get; set; }
    }

    public class MsgDeleteProfileExperiment
    {
        public long ProfileExperimentId { get; set; }
    }

    /// <summary>
    /// Message to load the camera image exporter for a specific set of camera image ids
    /// </summary>
    public class MsgLoadCameraImageExporter
    {
        /// <summary>
        /// Gets or sets the ids of the camera images
        /// </summary>
        public IEnumerable<long> ImageIds { get; set; }
    }

    public class MsgLoadProfileAnalyseSettings
    {
        public long ProfileAnalysisSettingsId { get; set; }
        public long ProfileExperimentId { get; set; }
        public string AnalyseDescription { get; set; }
    }

    public class MsgAddComment
    {
        /// <summary>
        /// Time, Comment and Type are always assigned; only the description link is optional.
        /// </summary>
        public MsgAddComment(DateTime time, string comment, CommentType type, long descriptionLinkId = -1L)
        {
            Time = time;
            Comment = comment;
            Type = type;
            // The -1 default acts as a "no link" marker: when it is passed, DescriptionLinkId is
            // left untouched and keeps the long default of 0, so receivers never see -1 here.
            if (descriptionLinkId != -1L)
                DescriptionLinkId = descriptionLinkId;
        }

        public DateTime Time { get; set; }

        public string Comment { get; set; }

        public CommentType Type { get; set; }

        public long DescriptionLinkId { get; set; }
    }

    /// <summary>
    /// Message to close the application
    /// </summary>
    public class MsgCloseApplication
    {
    }

    /// <summary>
    /// Message if a profiling section is deleted
    /// </summary>
    public class MsgProfilingSectionDeleted
    {
        /// <summary>
        /// The list starts empty rather than null, so receivers can enumerate it without a null
        /// check.
        /// </summary>
        public MsgProfilingSectionDeleted()
        {
            ProfileIds = new List<long>();
        }

        public DeleteType TypeDeleted { get; set; }

        public long Id { get; set; }

        public List<long> ProfileIds { get; set; }
    }

    /// <summary>
    /// Represents a type for message that shows state
    /// of measuring or not
    /// </summary>
    public class MsgMeasuringStateChanged
    {
        /// <summary>
        /// IsMeasuring is fixed at construction; subscribers read the state and cannot change it on
        /// an instance of this exact type.
        /// </summary>
        public MsgMeasuringStateChanged(bool isMeasuring)
        {
            IsMeasuring = isMeasuring;
        }

        /// <summary>
        /// Gets IsMeasuring property
        /// </summary>
        public bool IsMeasuring { get; protected set; }

        /// <summary>
        /// Only the class itself or a subclass can set this, and the only constructor never does,
        /// so a plain instance always carries null here.
        /// </summary>
        public long? SubExperimentId { get; protected set; }
    }

    /// <summary>
    /// Message to check for existing project items if a sensor can be deleted
    /// </summary>
    public class MsgRequestProjectItemDelete
    {
        /// <summary>
        /// Gets or sets the type of the project item
        /// </summary>
        public ExperimentType ProjectItemType { get; set; }

        /// <summary>
        /// Gets or sets the identification number of the project item
        /// </summary>
        public long ProjectItemId { get; set; }

        /// <summary>
        /// Gets or sets the name of the project item for user information reasons
        /// </summary>
        public string ProjectItemName { get; set; }

        /// <summary>
        /// Gets or sets the id of the experiment
        /// </summary>
        public long ExperimentId { get; set; }
    }

    /// <summary>
    /// Request if the user wants to sense a sensor
    /// </summary>
    public class MsgRequestSensorsSelected
    {
    }

    /// <summary>
    /// Request to actiavte a pane by name
    /// </summary>
    public class MsgActivatePane
    {
        /// <summary>
        /// Gets the name of the pane
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Request to refresh all sensor calibration
    /// </summary>
    public class MsgCalibrationChanged
    {
    }

    /// <summary>
    /// Request to inform that the comments have been changed
    /// </summary>
    public class MsgCommentsChanged
    {
    }

    /// <summary>
    /// Message to open a modal window
    /// </summary>
    public class MsgOpenWindow
    {
        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public string Header { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public object Content { get; set; }
    }

    /// <summary>
    /// Message to open a specific pane
    /// </summary>
    public class MsgOpenPane
    {
        /// <summary>
        /// Gets the header
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Gets the name identifier
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the content
        /// </summary>
        public object Content { get; set; }

        /// <summary>
        /// Gets the id of the content in case it is stored in the database
        /// </summary>
        public long ContentId { get; set; }
    }

    /// <summary>
    /// Responded message of a message MsgRequestProjectItemDelete
    /// </summary>
    public class MsgRespondProjectItemDelete
    {
        /// <summary>
        /// Gets or sets the id of an experiment
        /// </summary>
        public long ExperimentId { get; set; }

        /// <summary>
        /// Gets or sets if the item can be deleted
        /// </summary>
        public bool CanDeleteProjectItem { get; set; }

        /// <summary>
        /// Gets or sets the type of the project item
        /// </summary>
        public ExperimentType ProjectItemType { get; set; }

        /// <summary>
        /// Gets or sets the identification number of the project item
        /// </summary>
        public long ProjectItemId { get; set; }

        /// <summary>
        /// Gets or sets the name of the project item for user information reasons
        /// </summary>
        public string ProjectItemName { get; set; }
    }

    public class MsgFirmwareVersionCheckReady
    {
        /// <summary>
        /// The parameter type resolves to System.Version through the using directive.
        /// </summary>
        public MsgFirmwareVersionCheckReady(Version LatestBriteZaFirmwareVersion)
        {
            BriteZaFirmwareVersion = LatestBriteZaFirmwareVersion;
        }

        public System.Version BriteZaFirmwareVersion { get; set; }
    }

    /// <summary>
    /// Notifys the selected Sensor's
    /// </summary>
    public class MsgSelectedBriteZaSensorSettingsChanged
    {
        /// <summary>
        /// Several overloads fill different subsets of the settings. Any property an overload does
        /// not assign keeps its type default (false, 0, 0.0 or null), so a receiver cannot tell
        /// "not sent" from "sent as zero or false".
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber, int polarisation, int preamp, bool analogOut, bool tempCompensation, float aNumber, int offset, bool updateToSensor)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;
            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            ANumber = aNumber;
            UpdateToSensor = updateToSensor;
            Offset = offset;
        }
        /// <summary>
        /// This overload takes offset before aNumber, the reverse of the other overloads, and it
        /// never sets UpdateToSensor, so that flag is always false here.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber, bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation, int offset, float aNumber)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;

            Stox = stox;
            StoxZeroOn = stoxZeroOn;
            StoxZeroOff = stoxZeroOff;

            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            ANumber = aNumber;
            Offset = offset;
        }

        /// <summary>
        /// Only the sensor and four settings are set; DeviceSerial stays null and ChannelNumber
        /// stays 0, so receivers must identify the channel through Sensor.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(Suite.Device.Interfaces.ISensor s, int polarisation, int preamp, bool analogOut, bool tempCompensation)
        {
            Sensor = s;

            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
        }

        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber, bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation, float aNumber, int offset, bool updateToSensor)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;

            Stox = stox;
            StoxZeroOn = stoxZeroOn;
            StoxZeroOff = stoxZeroOff;

            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            ANumber = aNumber;
            UpdateToSensor = updateToSensor;
            Offset = offset;
        }

        /// <summary>
        /// Unlike the shorter overloads, this one also carries the solubility compensation flag and
        /// the analog output calibration values.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber,
            bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation,
            float aNumber, int offset, bool updateToSensor, bool analogOutCalibrated,
            double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal,
            bool analogOutputPressureCal, bool _useTemperatureCompensationSolubility)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;
            Stox = stox;
            StoxZeroOn = stoxZeroOn;
            StoxZeroOff = stoxZeroOff;


            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            TempCompensationSolubility = _useTemperatureCompensationSolubility;
            ANumber = aNumber;
            UpdateToSensor = updateToSensor;
            Offset = offset;

            AnalogOutCalibrated = analogOutCalibrated;
            AnalogOutOffset = analogOutOffset;
            AnalogOutSlope = analogOutSlope;
            AnalogOutTemperatureCal = analogOutTemperatureCal;
            AnalogOutputPressureCal = analogOutputPressureCal;


        }

        /// <summary>
        /// Same as the previous overload, with the two analog input flags added; only this overload
        /// sets Analog_In_1 and Analog_In_2.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber,
            bool stox, int stoxZeroOn, int stoxZeroOff, int polarisation, int preamp, bool analogOut, bool tempCompensation,
            float aNumber, int offset, bool updateToSensor, bool analogOutCalibrated,
            double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal,
            bool analogOutputPressureCal, bool _useTemperatureCompensationSolubility,
            bool analog_In_1, bool analog_In_2)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;

            Stox = stox;
            StoxZeroOn = stoxZeroOn;
            StoxZeroOff = stoxZeroOff;

            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            TempCompensationSolubility = _useTemperatureCompensationSolubility;
            ANumber = aNumber;
            UpdateToSensor = updateToSensor;
            Offset = offset;

            AnalogOutCalibrated = analogOutCalibrated;
            AnalogOutOffset = analogOutOffset;
            AnalogOutSlope = analogOutSlope;
            AnalogOutTemperatureCal = analogOutTemperatureCal;
            AnalogOutputPressureCal = analogOutputPressureCal;

            Analog_In_1 = analog_In_1;
            Analog_In_2 = analog_In_2;
        }


        /// <summary>
        /// Same calibration fields as the overload with stox arguments, but without them, so Stox
        /// stays false and both zero times stay 0.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber, int polarisation, int preamp, bool analogOut, 
            bool tempCompensation, float aNumber, int offset, 
            bool updateToSensor, bool analogOutCalibrated,
            double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal,
            bool analogOutputPressureCal, bool _useTemperatureCompensationSolubility)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;
            Polarisation = polarisation;
            PreAmp = preamp;
            AnalogOut = analogOut;
            TempCompensation = tempCompensation;
            TempCompensationSolubility = _useTemperatureCompensationSolubility;
            ANumber = aNumber;
            UpdateToSensor = updateToSensor;
            Offset = offset;

            AnalogOutCalibrated = analogOutCalibrated;
            AnalogOutOffset = analogOutOffset;
            AnalogOutSlope = analogOutSlope;
            AnalogOutTemperatureCal = analogOutTemperatureCal;
            AnalogOutputPressureCal = analogOutputPressureCal;
        }

        /// <summary>
        /// Only the analog output settings are sent; Polarisation, PreAmp, ANumber, Offset and the
        /// compensation flags stay at their defaults.
        /// </summary>
        public MsgSelectedBriteZaSensorSettingsChanged(string deviceSerial, int channelNumber, bool analogOut, 
            bool updateToSensor, bool analogOutCalibrated, double analogOutOffset, double analogOutSlope, bool analogOutTemperatureCal, bool analogOutputPressureCal)
        {
            DeviceSerial = deviceSerial;
            ChannelNumber = channelNumber;

            AnalogOut = analogOut;
            UpdateToSensor = updateToSensor;
            AnalogOutCalibrated = analogOutCalibrated;
            AnalogOutOffset = analogOutOffset;
            AnalogOutSlope = analogOutSlope;
            AnalogOutTemperatureCal = analogOutTemperatureCal;
            AnalogOutputPressureCal = analogOutputPressureCal;
        }

        public ISensor Sensor { get; set; }

        public int Polarisation { get; set; }

        public bool UpdateToSensor { get; set; }

        public int PreAmp { get; set; }

        public bool AnalogOut { get; set; }

        public bool Analog_In_1 { get; set; }

        public bool Analog_In_2 { get; set; }

        public bool AnalogOutCalibrated { get; set; }

        public string DeviceSerial { get; set; }

        public int ChannelNumber { get; set; }
        public int StoxZeroOn { get; set; }

        public int StoxZeroOff { get; set; }

        public bool Stox { get; set; }

        public bool TempCompensation { get; set; }
        public bool TempCompensationSolubility { get; set; }

        public float ANumber { get; set; }

        /// <summary>
        /// No constructor sets this value; it is only filled when a sender assigns it after
        /// construction.
        /// </summary>
        public float ANumberFactory { get; set; }

        public int Offset { get; set; }

        public double AnalogOutOffset { get; set; }

        public double AnalogOutSlope { get; set; }

        public bool AnalogOutTemperatureCal { get; set; }

        public bool AnalogOutputPressureCal { get; set; }
    }

    /// <summary>
    /// Notifys the selected Sensor's
    /// </summary>
    public class MsgSelectedBriteZaSensorChanged
    {
        public MsgSelectedBriteZaSensorChanged(Suite.Device.Interfaces.ISensor s)
        {
            Sensor = s;
        }

        public Suite.Device.Interfaces.ISensor Sensor { get; set; }
    }

    /// <summary>
    /// Notifys the selected Sensor's
    /// </summary>
    public class MsgSelectedSensorChanged
    {
        public MsgSelectedSensorChanged(Suite.Device.Interfaces.ISensor s)
        {
            Sensor = s;
        }

        public Suite.Device.Interfaces.ISensor Sensor { get; set; }
    }

    /// <summary>
    /// Notifys the selected Sensor's
    /// </summary>
    public class MsgSensorsSelected
    {
        public IList<Suite.Device.Interfaces.ISensor> Sensors { get; set; }
    }

    /// <summary>
    /// Notifys to change the Scan Rate
    /// </summary>
    public class MsgChangeSamplingFrequency
    {
        /// <summary>
        /// The frequency is stored as given; this message does not check its range.
        /// </summary>
        public MsgChangeSamplingFrequency(double frequency)
        {
            Frequency = frequency;
        }
        public double Frequency { get; set; }
    }

    /// <summary>
    /// Sends a single selected Sensor
    /// </summary>
    public class MsgSingleSelectedSensor
    {
        public ISensor Sensor { get; set; }
    }

    /// <summary>
    /// Ids of the experiment, sensor and slope of the added item; any left unset are 0.
    /// </summary>
    public class MsgProjectItemAdded
    {
        public long ExperimentId { get; set; }
        public long SensorId { get; set; }
        public long SlopeId { get; set; }
    }

    public class MsgStartExperiment
    {
    }

    public class MsgSubExperimentIdChanged
    {
        /// <summary>
        /// A public field, so a sender can set it after construction.
        /// </summary>
        public long NewSubExperimentId;
    }
}
