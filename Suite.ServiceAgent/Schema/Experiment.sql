-- The experiment file at the newest version (14): one table per entity of ExperimentDB, named as the code's SQL names them.
CREATE TABLE Calibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    Slope real NOT NULL DEFAULT 0,
    Intercept real NOT NULL DEFAULT 0,
    r2 real NOT NULL DEFAULT 0,
    CommentId integer,
    TimeCreated integer NOT NULL DEFAULT 0,
    Unit nvarchar,
    Polarisation integer NOT NULL DEFAULT 0,
    Gain integer NOT NULL DEFAULT 0,
    temp_comp_ANumber integer NOT NULL DEFAULT 0,
    temp_comp_as integer NOT NULL DEFAULT 0,
    temp_comp_bs integer NOT NULL DEFAULT 0,
    Calibration_temp integer NOT NULL DEFAULT 0,
    Calibration_pressure integer NOT NULL DEFAULT 0,
    Calibration_relative_humidity integer NOT NULL DEFAULT 0,
    Sensor_Serial nvarchar,
    Salinity integer NOT NULL DEFAULT 0
);
CREATE TABLE CalibrationData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    CalibrationId integer NOT NULL DEFAULT 0,
    Time integer NOT NULL DEFAULT 0,
    Concentration real NOT NULL DEFAULT 0,
    Signal real NOT NULL DEFAULT 0
);
CREATE TABLE CalibrationImport (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    ImportedCalibrationId integer NOT NULL DEFAULT 0
);
CREATE TABLE Comments (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Text nvarchar,
    ExperimentId integer NOT NULL DEFAULT 0,
    CommentType nvarchar,
    TimeUpdated integer NOT NULL DEFAULT 0,
    DescriptionLinkId integer
);
CREATE TABLE Device (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Name nvarchar,
    Type nvarchar,
    SerialNumber nvarchar
);
CREATE TABLE DeviceSensor (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    DeviceId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0
);
CREATE TABLE DSAndThetaSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ProfileAnalysisSettingsId integer NOT NULL DEFAULT 0,
    Start integer NOT NULL DEFAULT 0,
    End integer NOT NULL DEFAULT 0,
    Porosity real NOT NULL DEFAULT 0,
    DiffusionCoefficient real NOT NULL DEFAULT 0,
    Zones integer NOT NULL DEFAULT 0,
    Concentration real NOT NULL DEFAULT 0,
    Formular nvarchar
);
CREATE TABLE Experiment (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExpType nvarchar,
    Description nvarchar,
    TimeCreated integer NOT NULL DEFAULT 0
);
CREATE TABLE ExperimentDevice (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    DeviceId integer NOT NULL DEFAULT 0
);
CREATE TABLE ExperimentMotor (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    MotorId integer NOT NULL DEFAULT 0
);
CREATE TABLE FirestingCalibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SensorId integer NOT NULL DEFAULT 0,
    TimeCreated integer NOT NULL DEFAULT 0,
    TemperatureHigh integer NOT NULL DEFAULT 0,
    TemperatureLow integer NOT NULL DEFAULT 0,
    Pressure integer NOT NULL DEFAULT 0,
    Humidity integer NOT NULL DEFAULT 0,
    Salinity integer NOT NULL DEFAULT 0,
    Period integer NOT NULL DEFAULT 0,
    LedIntensity integer NOT NULL DEFAULT 0,
    PDAampLevel integer NOT NULL DEFAULT 0,
    TempPeriod integer NOT NULL DEFAULT 0,
    FiberType nvarchar,
    BkgComp integer NOT NULL DEFAULT 0,
    RefDuration integer NOT NULL DEFAULT 0,
    CommentId integer NOT NULL DEFAULT 0,
    DPHI0 integer NOT NULL DEFAULT 0,
    DPHI100 integer NOT NULL DEFAULT 0,
    Factor_f integer NOT NULL DEFAULT 0,
    Factor_m integer NOT NULL DEFAULT 0,
    comp_m_T integer NOT NULL DEFAULT 0,
    comp_tau0_T integer NOT NULL DEFAULT 0,
    comp_KSV_T integer NOT NULL DEFAULT 0
);
CREATE TABLE Logger (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    Name nvarchar,
    CreatedDate integer NOT NULL DEFAULT 0
);
CREATE TABLE LoggerData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    LoggerId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    CalibrationId integer,
    SensorSignal real,
    CalibratedSensorSignal real,
    Time integer NOT NULL DEFAULT 0,
    IsEmpty bit NOT NULL DEFAULT 0,
    MotorPositionZ integer NOT NULL DEFAULT 0
);
CREATE TABLE LoggerSensor (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    LoggerId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0
);
CREATE TABLE MotorPosition (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    MotorId integer NOT NULL DEFAULT 0,
    Position integer,
    LinkId integer NOT NULL DEFAULT 0
);
CREATE TABLE Motors (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Axis nvarchar,
    Velocity integer NOT NULL DEFAULT 0,
    Acceleration integer NOT NULL DEFAULT 0,
    Mode nvarchar
);
CREATE TABLE Profile (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ProfileExperimentId integer NOT NULL DEFAULT 0,
    Name nvarchar
);
CREATE TABLE ProfileAnalysisData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ProfileAnalysisSettingsId integer NOT NULL DEFAULT 0,
    DataCalibrated real NOT NULL DEFAULT 0,
    DataUncalibrated real NOT NULL DEFAULT 0,
    Depth integer NOT NULL DEFAULT 0,
    Standard_deviation real NOT NULL DEFAULT 0,
    Cycle integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    MotorXPosition integer NOT NULL DEFAULT 0,
    MotorYPosition integer NOT NULL DEFAULT 0,
    Timestamp integer
);
CREATE TABLE ProfileAnalysisSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ProfileId integer NOT NULL DEFAULT 0,
    StartDepth integer NOT NULL DEFAULT 0,
    EndDepth integer NOT NULL DEFAULT 0,
    MaxZones integer NOT NULL DEFAULT 0,
    MinWidthZone integer NOT NULL DEFAULT 0,
    BoundaryCondition nvarchar,
    BottomConcentration real NOT NULL DEFAULT 0,
    TopConcentration real NOT NULL DEFAULT 0,
    TopFlux real NOT NULL DEFAULT 0,
    BottomFlux real NOT NULL DEFAULT 0,
    Name nvarchar,
    Sensor nvarchar
);
CREATE TABLE ProfileExperiment (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    TimeCreated integer NOT NULL DEFAULT 0,
    Name nvarchar
);
CREATE TABLE ProfileMeasurementData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ProfileId integer NOT NULL DEFAULT 0,
    DataCalibrated real NOT NULL DEFAULT 0,
    DataUncalibrated real NOT NULL DEFAULT 0,
    Depth integer NOT NULL DEFAULT 0,
    Standard_deviation real NOT NULL DEFAULT 0,
    Cycle integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    MotorXPosition integer NOT NULL DEFAULT 0,
    MotorYPosition integer NOT NULL DEFAULT 0,
    Timestamp integer
);
CREATE TABLE RateChamber (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    ChamberNr real NOT NULL DEFAULT 0,
    Name nvarchar,
    Volume integer NOT NULL DEFAULT 0
);
CREATE TABLE RateMeasurement (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SensorId integer NOT NULL DEFAULT 0,
    ChamberId integer NOT NULL DEFAULT 0,
    MeasurementNr integer NOT NULL DEFAULT 0,
    StartTime integer NOT NULL DEFAULT 0,
    EndTime integer NOT NULL DEFAULT 0
);
CREATE TABLE Sensor (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    DeviceId integer NOT NULL DEFAULT 0,
    ChannelNr integer NOT NULL DEFAULT 0,
    SensorNr integer NOT NULL DEFAULT 0,
    Name nvarchar,
    Unit nvarchar,
    Type nvarchar,
    Range nvarchar,
    Comment nvarchar,
    DaqId integer NOT NULL DEFAULT 0,
    RawUnit nvarchar,
    TypeId nvarchar,
    CalibrationType integer,
    SerialNumber nvarchar
);
CREATE TABLE SensorCalibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    Calibrationid integer NOT NULL DEFAULT 0
);
CREATE TABLE SensorData (
    SensorId integer NOT NULL DEFAULT 0,
    LoggerId integer NOT NULL DEFAULT 0,
    TimeType integer NOT NULL DEFAULT 0,
    TimeBase integer,
    SampleRate integer,
    SampleType integer NOT NULL DEFAULT 0,
    DataVersion integer NOT NULL DEFAULT 0,
    DataRaw blob,
    DataCalibrated blob,
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL
);
CREATE TABLE Slope (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    MotorPositionId integer NOT NULL DEFAULT 0,
    TimeCreated integer,
    LightSensorId integer NOT NULL DEFAULT 0
);
CREATE TABLE SlopeCalculation (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SlopeId integer NOT NULL DEFAULT 0,
    Start real NOT NULL DEFAULT 0,
    End real NOT NULL DEFAULT 0,
    Slope real NOT NULL DEFAULT 0,
    SteadyState real NOT NULL DEFAULT 0,
    RSquare real NOT NULL DEFAULT 0,
    StDev real NOT NULL DEFAULT 0,
    Intercept real NOT NULL DEFAULT 0,
    IsReCalculation bit NOT NULL DEFAULT 0,
    Comment nvarchar,
    TimeCreated integer,
    TimeUpdated integer,
    SteadyStateStart real NOT NULL DEFAULT 0,
    SteadyStateEnd real NOT NULL DEFAULT 0,
    SteadyStateSlope real NOT NULL DEFAULT 0,
    SteadyStateStDev real NOT NULL DEFAULT 0,
    SteadyStateRSquare real NOT NULL DEFAULT 0
);
CREATE TABLE SlopeData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SlopeId integer NOT NULL DEFAULT 0,
    Time real NOT NULL DEFAULT 0,
    LightSignal real NOT NULL DEFAULT 0,
    SensorSignal real NOT NULL DEFAULT 0
);
CREATE TABLE Version (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    DatabaseVersion integer NOT NULL DEFAULT 0,
    SuiteVersion nvarchar
);
CREATE TABLE Daq (
    DeviceId integer NOT NULL DEFAULT 0,
    Id integer NOT NULL DEFAULT 0,
    Locator nvarchar,
    PRIMARY KEY (DeviceId, Id)
);
CREATE TABLE ExpressionCalibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SensorId integer NOT NULL DEFAULT 0,
    TimeCreated integer NOT NULL DEFAULT 0,
    Expression nvarchar,
    CommentId integer NOT NULL DEFAULT 0,
    Unit nvarchar
);
CREATE TABLE RateMeasurementData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    MeasurementId integer NOT NULL DEFAULT 0,
    Time integer NOT NULL DEFAULT 0,
    SensorValue real,
    IsEmpty bit NOT NULL DEFAULT 0,
    SensorValueCalibrated real,
    TemperatureSensorCalibrated real
);
CREATE TABLE Image (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Image_Raw blob,
    ExperimentId integer NOT NULL DEFAULT 0,
    SubExperimentId integer,
    Image_Name nvarchar,
    Image_Description nvarchar,
    Camera_AcquisitionTime integer NOT NULL DEFAULT 0,
    Camera_Adapter real NOT NULL DEFAULT 0,
    Camera_Zoom real NOT NULL DEFAULT 0,
    Image_ScalebarSizeum integer NOT NULL DEFAULT 0,
    Camera_PixelSize_um real NOT NULL DEFAULT 0,
    Camera_Eyepiece real NOT NULL DEFAULT 0
);
CREATE TABLE StoxAnalysisSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    StartPosition integer NOT NULL DEFAULT 0,
    EndPosition integer NOT NULL DEFAULT 0,
    StartZero integer NOT NULL DEFAULT 0,
    EndZero integer NOT NULL DEFAULT 0,
    StartMeasure integer NOT NULL DEFAULT 0,
    EndMeasure integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0
);
INSERT INTO Version (DatabaseVersion, SuiteVersion) VALUES (14, '');
