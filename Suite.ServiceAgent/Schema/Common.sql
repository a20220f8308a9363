-- The common database at the newest version (13): one table per entity of CommonDBEntities.
CREATE TABLE CommonCalibration (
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
CREATE TABLE CommonCalibrationData (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    CalibrationId integer NOT NULL DEFAULT 0,
    Time integer NOT NULL DEFAULT 0,
    Concentration real NOT NULL DEFAULT 0,
    Signal real NOT NULL DEFAULT 0
);
CREATE TABLE CommonComment (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Text nvarchar,
    ExperimentId integer NOT NULL DEFAULT 0,
    CommentType nvarchar,
    TimeUpdated integer NOT NULL DEFAULT 0,
    DescriptionLinkId integer
);
CREATE TABLE CommonDevice (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Name nvarchar,
    Type nvarchar,
    SerialNumber nvarchar
);
CREATE TABLE CommonSensorCalibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ExperimentId integer NOT NULL DEFAULT 0,
    SensorId integer NOT NULL DEFAULT 0,
    Calibrationid integer NOT NULL DEFAULT 0
);
CREATE TABLE ExperimentSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Parameter nvarchar,
    Value nvarchar
);
CREATE TABLE FieldDevice (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Ip nvarchar
);
CREATE TABLE Settings (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Parameter nvarchar,
    Value nvarchar
);
CREATE TABLE CommonSensor (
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
    SerialNumber nvarchar
);
CREATE TABLE CommonExpressionCalibration (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    SensorId integer NOT NULL DEFAULT 0,
    TimeCreated integer NOT NULL DEFAULT 0,
    Expression nvarchar,
    CommentId integer NOT NULL DEFAULT 0,
    Unit nvarchar
);
CREATE TABLE CommonFirestingCalibration (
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
CREATE TABLE CommonCameraAdapterSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Adapter real NOT NULL DEFAULT 0
);
CREATE TABLE CommonCameraSelectedSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    ZoomSettingId integer NOT NULL DEFAULT 0,
    AdapterSettingId integer NOT NULL DEFAULT 0,
    ImageExportName nvarchar,
    ImageExportDescription nvarchar,
    EyepieceSettingId integer NOT NULL DEFAULT 0
);
CREATE TABLE CommonCameraZoomSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Zoom real NOT NULL DEFAULT 0
);
CREATE TABLE CommonCameraEyepieceSetting (
    Id integer PRIMARY KEY AUTOINCREMENT NOT NULL,
    Eyepiece real NOT NULL DEFAULT 0
);
INSERT INTO Settings (Parameter, Value) VALUES ('Version', '13');
