/*
 * Tests BriteZa calibrations on two paths. One is a live electrochemical channel of the UniAmp
 * reached through BriteZaServiceFixture; the other is amplifier sensors built in memory and stored
 * in the experiment database. Each test gets a calibration view model from Model<T>, gives it
 * readings from the live channel or through Signal, adds points and saves. It then checks slope,
 * intercept, settings and points as read back through Reopened() or after the experiment's devices
 * are reloaded. Recalculated calls the model's non-public RecalculateNonBinaryData by reflection
 * to check that recorded data is recalibrated when the temperature series has gaps. The "Serial"
 * collection makes xUnit run these tests one at a time with the others in that collection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Suite.Application.Service;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Infrastructure;
using Suite.Module.Calibration.Models;
using Suite.Module.Calibration.ViewModels;
using Suite.Module.Instruments.Services;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// An electrochemical channel of the UniAmp stand-in, reached through the BriteZa service
    /// in-process as the BriteZa service tests reach it, and a nitrate sensor of an amplifier.
    /// </summary>
    [Collection("Serial")]
    public class BriteZaCalibrationTests : CalibrationDatabases, IClassFixture<BriteZaServiceFixture>
    {
        /// <summary>
        /// xUnit creates this fixture once for the class and hands the same instance to each test.
        /// </summary>
        private readonly BriteZaServiceFixture fixture;

        public BriteZaCalibrationTests(BriteZaServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void ACalibrationOfTheChannelsReadingsIsKeptWithItsSettingsAndPushedGoesToTheSensorsEeprom()
        {
            // Waits until channel 2 reports sensor 1202 and a nonzero reading, so the points
            // aren't taken from a channel that has no data yet.
            BriteZaAmplifierTests.WaitFor(() => fixture.Channel(2).SensorSerial == "1202" && fixture.Channel(2).GetLastValue(1, 1) != 0);
            var device = fixture.Device();
            var sensor = fixture.Channel(2);
            sensor.SampleFrequency = 1;
            AddDevice(device, sensor);
            var model = Model<SensorBriteZaCalibrationModel>(sensor);

            // The points at 0 and 100 are three seconds apart, several samples at a
            // SampleFrequency of 1.
            model.AddPoint(0);
            Thread.Sleep(3000);
            model.AddPoint(100);
            // SaveNewCalibration returns the new calibration's id, and AddCalibration takes that
            // id.
            model.AddCalibration(model.SaveNewCalibration());

            var calibration = model.SelectedBriteZaCalibration;
            // Reopened reads the calibration back from storage, not from the model in memory.
            var stored = (BriteZaCalibration)Reopened().GetSelectedCalibration(sensor);
            Assert.Equal(new[] { calibration.Slope, calibration.Intercept }, new[] { stored.Slope, stored.Intercept });
            // The channel's settings it was made with: polarisation 80 mV, pre-amplifier 1.
            Assert.Equal(new[] { 80, 1 }, new[] { stored.Polarisation, stored.Gain });
            Assert.Equal("1202", stored.SerialNumber);

            // As the view model pushes the selected calibration to the device.
            calibration.calibration_relative_humidity = 100;
            calibration.Channel = sensor.ChannelNumber;
            // Switches the fixture to the client that carries the push to the device.
            fixture.UseSendingClient();
            // After a field calibration the client is closed, which takes Mono's NetTcp a minute.
            Task.Run(() => device.UpdateChannelSettings(calibration));
            // The push counts as written once the field-settings CRC entry of the channel's EEPROM
            // reads 1.
            BriteZaAmplifierTests.WaitFor(() => fixture.Eeprom(2)[(int)SensorElectroChemicalEeprom.eeprom_crc_field_settings] == 1);
            // The slope and intercept reach the EEPROM in the encoding SlopeInterceptToEeprom
            // gives.
            Assert.Equal(calibration.SlopeInterceptToEeprom(), fixture.Eeprom(2)[(int)SensorElectroChemicalEeprom.eeprom_field_calibration_Slope_Intercept]);

            // The device list that follows gives the sensor's new field calibration.
            BriteZaAmplifierTests.WaitFor(() => ((BriteZaCalibration)fixture.Channel(2).FieldCalibration).Slope_Intercept_setup == calibration.SlopeInterceptToEeprom());
            var field = (BriteZaCalibration)fixture.Channel(2).FieldCalibration;
            Assert.Equal(new[] { 80, 1 }, new[] { field.Polarisation, field.Gain });
        }

        [Fact]
        public void ANitrateCalibrationIsReadBackWithTheExperimentAsTheBriteZaCalibrationItWasStoredAs()
        {
            // A fresh Guid serial keeps this device apart from devices stored by other tests.
            var device = new BriteZaMmm { SerialNumber = Guid.NewGuid().ToString("N"), DisplayName = "fx-6" };
            // PreAmp 2 comes back as the stored calibration's Gain of 2.
            var sensor = new SwBriteZaMmmSensor(BriteZaCommonSettingSensorType.NO3, 1) { DeviceSerial = device.SerialNumber, SensorSerial = "3001", Name = "NO3", SampleFrequency = 1, PreAmp = 2 };
            sensor.SetCalibrationType(SensorType.NO3);
            sensor.setSensorType(SensorType.NO3);
            sensor.NewLogCalibrationType = NitrateCalibrationType.LabCalibration;
            // A second sensor whose Salinity kind must still be there after the reload below.
            var salinity = new SwBriteZaMmmSensor(BriteZaCommonSettingSensorType.SALINITY, 2) { DeviceSerial = device.SerialNumber, SensorSerial = "3002", Name = "Salinity", SampleFrequency = 1 };
            salinity.setSensorType(SensorType.Salinity);
            device.Sensors = new List<ISensor> { sensor, salinity };
            // Stored as the instruments module stores an experiment's devices.
            var devices = new List<AppDaqDevice> { new AppDaqDevice { Device = device, Sensors = new List<ISensor> { sensor, salinity } } };
            // Stores the devices under the current experiment, which the reload further down reads
            // back.
            new InstrumentsService().SaveDevices(App.ExperimentSettings.ExperimentId, devices);
            App.DeviceManager.ExperimentDaqDevices = devices;
            var model = Model<SensorBriteZaNitrateCalibrationModel>(sensor);

            var nitrate = new[] { 0.1, 0.5, 2, 10 };
            foreach (var concentration in nitrate)
            {
                // Example: a concentration of 14.0067 makes the log term -3, so the signal is 250
                // + 165 = 415.
                Signal(sensor, 250 - 55 * Math.Log10(concentration / 14006.7));
                model.AddPoint(concentration);
            }
            model.AddCalibration(model.SaveNewCalibration());

            var calibration = model.SelectedBriteZaCalibration;
            var stored = Assert.IsType<BriteZaCalibration>(Reopened().GetSelectedCalibration(sensor));
            Assert.Equal(new[] { calibration.Slope, calibration.Intercept }, new[] { stored.Slope, stored.Intercept });
            // The stored points keep the concentrations in the order they were added.
            Assert.Equal(nitrate, stored.Points.Select(p => p.Concentration));
            Assert.Equal(SensorUnit.NitrogenmgPrl, stored.Unit);
            Assert.Equal(2, stored.Gain);
            Assert.Equal("3001", stored.SerialNumber);

            // The experiment opened again: its reloaded nitrate sensor gets the nitrate model, with the stored calibration and its points selected.
            App.DeviceManager.ExperimentDaqDevices = new ApplicationService().LoadDevices(App.ExperimentSettings.ExperimentId);
            var sensors = App.DeviceManager.ExperimentDaqDevices.Single().Sensors;
            Assert.Equal(BriteZaCommonSettingSensorType.SALINITY, ((SwBriteZaMmmSensor)sensors.Single(s => s.Name == "Salinity")).BriteZaCommonSensorType);
            // Asked for the base model type, the helper must still give the nitrate model for the
            // reloaded NO3 sensor.
            var reloaded = Assert.IsType<SensorBriteZaNitrateCalibrationModel>(Model<ASensorCalibrationModel>(sensors.Single(s => s.Name == "NO3")));
            Assert.Equal(new[] { stored.Id, stored.Id }, new[] { reloaded.SelectedCalibration.Id, reloaded.SelectedBriteZaCalibration.Id });
            Assert.Equal(new[] { stored.Slope, stored.Intercept }, new[] { reloaded.SelectedBriteZaCalibration.Slope, reloaded.SelectedBriteZaCalibration.Intercept });
            Assert.Equal(nitrate, reloaded.CalibrationPoints.Select(p => p.Concentration));
        }

        [Fact]
        public void ANewCalibrationOfPointsAtOneConcentrationIsNeitherSavedNorAdded()
        {
            var sensor = Amplifier(SensorType.H2S, BriteZaCommonSettingSensorType.electrochemical)[0];
            var model = Model<SensorBriteZaCalibrationModel>(sensor);
            // Two different signals at one concentration, 5, give no slope to fit.
            // SaveNewCalibration then returns 0, and the sensor gets no selected calibration.
            foreach (var signal in new[] { 10, 12 })
            {
                Signal(sensor, signal);
                model.AddPoint(5);
            }

            var id = model.SaveNewCalibration();
            model.AddCalibration(id);

            Assert.Equal(0, id);
            Assert.Null(App.CalibrationsHelper.GetSelectedCalibration(sensor));
        }

        /// <summary>
        /// The optode's temperatures that both calibrations take lack a value at the second
        /// reading and end before the sensor's readings do.
        /// </summary>
        [Fact]
        public void RecalculatingWithAGapInTheOptodeTemperaturesCalibratesEveryReading()
        {
            // Each amplifier has the calibrated sensor first and a temperature sensor second,
            // which serves as the optode temperature source.
            var briteZa = Amplifier(SensorType.H2S, BriteZaCommonSettingSensorType.electrochemical, BriteZaCommonSettingSensorType.temperature);
            var nitrate = Amplifier(SensorType.NO3, BriteZaCommonSettingSensorType.NO3, BriteZaCommonSettingSensorType.temperature);
            var briteZaModel = Model<SensorBriteZaCalibrationModel>(briteZa[0]);
            var nitrateModel = Model<SensorBriteZaNitrateCalibrationModel>(nitrate[0]);
            // With slope 2 and intercept 1, readings 3, 5 and 7 give (r - 1) / 2 = 1, 2 and 3, as
            // asserted below.
            briteZaModel.SelectedBriteZaCalibration = new BriteZaCalibration(App.ExperimentSettings.ExperimentId) { Slope = 2, Intercept = 1 };
            briteZaModel.OptodeSelectedTemperatureMode = new OptodeTemperatureViewModel { Sensor = briteZa[1] };
            nitrate[0].NewLogCalibrationType = NitrateCalibrationType.LabCalibration;
            var concentrations = new[] { 0.1, 0.5, 2 };
            foreach (var concentration in concentrations)
            {
                Signal(nitrate[0], 250 - 55 * Math.Log10(concentration / 14006.7));
                nitrateModel.AddPoint(concentration);
            }
            // The temperature source is set after the points are added, so it affects only the
            // recalculation.
            nitrateModel.OptodeSelectedTemperatureMode = new OptodeTemperatureViewModel { Sensor = nitrate[1] };

            Assert.Equal(new double?[] { 1, 2, 3 }, Recalculated(briteZaModel, briteZa, 3, 5, 7));
            var potentials = concentrations.Select(c => 250 - 55 * Math.Log10(c / 14006.7)).ToArray();
            // Recalculation inverts the signal formula above, so rounding to three decimals gives
            // back each concentration.
            Assert.Equal(concentrations, Recalculated(nitrateModel, nitrate, potentials).Select(v => Math.Round(v.Value, 3)));
        }

        /// <summary>
        /// Stores the readings of the first sensor and a value of the second at the first reading
        /// only, then recalculates the first sensor's recorded data as the model's progress window
        /// does, and gives the calibrated values stored then.
        /// </summary>
        private static List<double?> Recalculated(ASensorCalibrationModel model, SwBriteZaMmmSensor[] sensors, params double[] readings)
        {
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
            {
                // Each reading's time is its index, 0, 1, 2 and so on.
                for (var t = 0; t < readings.Length; t++)
                    db.LoggerDatas.Add(new LoggerData { SensorId = sensors[0].Id, SensorSignal = readings[t], Time = t });
                // The temperature has a value at time 0 only. Time 1 has a row without one, and
                // nothing comes after it, so the series ends before the readings do.
                db.LoggerDatas.Add(new LoggerData { SensorId = sensors[1].Id, CalibratedSensorSignal = 20, Time = 0 });
                db.LoggerDatas.Add(new LoggerData { SensorId = sensors[1].Id, Time = 1 });
                db.SaveChanges();
            }
            // The BackgroundWorker reports progress, as the model's progress window does.
            model.GetType().GetMethod("RecalculateNonBinaryData", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(model, new object[] { new BackgroundWorker { WorkerReportsProgress = true } });
            // The Id is copied into a local, so the query captures a plain value, not an element
            // of the array.
            var sensorId = sensors[0].Id;
            // Ordering by Id returns the calibrated values in the order the readings were
            // inserted.
            using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                return db.LoggerDatas.Where(d => d.SensorId == sensorId).OrderBy(d => d.Id).Select(d => d.CalibratedSensorSignal).ToList();
        }

        /// <summary>
        /// An amplifier with new sensors of the given kinds, stored in the experiment; the first is
        /// calibrated as a sensor of the given type.
        /// </summary>
        private SwBriteZaMmmSensor[] Amplifier(SensorType type, params BriteZaCommonSettingSensorType[] kinds)
        {
            var device = new BriteZaMmm { SerialNumber = Guid.NewGuid().ToString("N"), DisplayName = "fx-6" };
            // Sensors are numbered from channel 1, get serials from 4001 up, and are named after
            // their kind.
            var sensors = kinds.Select((kind, i) => new SwBriteZaMmmSensor(kind, i + 1) { DeviceSerial = device.SerialNumber, SensorSerial = (4001 + i).ToString(), Name = kind.ToString(), SampleFrequency = 1 }).ToArray();
            sensors[0].SetCalibrationType(type);
            sensors[0].setSensorType(type);
            device.Sensors = sensors.ToList<ISensor>();
            // Stores the device and its sensors in the experiment, so the sensors have the ids
            // that Recalculated writes under.
            AddDevice(device, sensors);
            return sensors;
        }
    }
}
