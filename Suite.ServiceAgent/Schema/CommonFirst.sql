-- Run after Common.sql: the first common database, before what UpdatePackages 5 to 13 add; it has no Version setting yet.
ALTER TABLE CommonSensor DROP COLUMN DaqId;
ALTER TABLE CommonSensor DROP COLUMN SerialNumber;
ALTER TABLE CommonCalibration DROP COLUMN Unit;
DELETE FROM Settings;
