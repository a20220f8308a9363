-- Run after Experiment.sql: the experiment file as it was at version 4, before what ExperimentUpdates 5 to 14 add.
DROP TABLE Daq;
ALTER TABLE Sensor DROP COLUMN DaqId;
ALTER TABLE Sensor DROP COLUMN RawUnit;
ALTER TABLE Sensor DROP COLUMN TypeId;
ALTER TABLE Sensor DROP COLUMN CalibrationType;
ALTER TABLE Sensor DROP COLUMN SerialNumber;
ALTER TABLE Calibration DROP COLUMN Unit;
UPDATE Version SET DatabaseVersion = 4;
