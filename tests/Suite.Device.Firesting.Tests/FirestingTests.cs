/*
 * Checks the Firesting oxygen meters that the client library simulates: enumeration of the
 * first-generation meter and of the Opto-F (V2) meters, streaming of measurements into sensors,
 * and two-point calibration. The tests steer the simulated sample through static Simulation
 * properties, above all AirSaturation. Each test that changes AirSaturation sets it back to 100 in
 * a finally block, so the next test starts from an air-saturated sample. The calibration tests
 * take points at 0 % and 100 % air saturation at a calibration temperature of 20000, then expect
 * 40 % back from a sample at 40 %, within 0.006.
 */
using System;
using System.Linq;
using System.Threading;
using FirestingClientLib;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Xunit;

namespace Suite.Device.Firesting.Tests
{
    /// <summary>
    /// The meters of the client library's stand-in share one simulated sample, so these tests run
    /// one after the other.
    /// </summary>
    public class FirestingTests
    {
        [Fact]
        public void OptoFChannelsComeOrderedByChannelWithTheirMetersNamesAndTheMastersPressure()
        {
            var devices = new FirestingDeviceV2Enumerator().FindDevices().Cast<FirestingDeviceV2>().ToList();

            // Channels sort by channel number. The single-channel Opto-F1's channel 1 comes after
            // the four-channel meter's channel 1 and before that meter's channel 2.
            Assert.Equal(new[] { 1, 1, 2, 3, 4 }, devices.Select(d => d.DeviceChannelNumber).ToArray());
            // The Opto-F1's only channel shows an empty display number.
            Assert.Equal(new[] { "1", "", "2", "3", "4" }, devices.Select(d => d.DisplayChannelNumber).ToArray());
            Assert.Equal(new[] { "Opto-F4 BriteZa (001234)", "Opto-F1 BriteZa (005678)", "Opto-F4 BriteZa (001234)", "Opto-F4 BriteZa (001234)", "Opto-F4 BriteZa (001234)" },
                devices.Select(d => d.Name).ToArray());
            // Channel 1 of each meter is its master channel.
            Assert.Equal(new[] { true, true, false, false, false }, devices.Select(d => d.IsMasterChannel).ToArray());

            // Acquisition runs on the master channel only; the test then reads the pressure a
            // slave channel sees.
            devices[0].ChangeSampling(0.2);
            devices[0].StartIOBackground();
            try
            {
                Thread.Sleep(700);
                // A slave channel reports the master's pressure, which is Simulation.AirPressure
                // scaled by 1000.
                Assert.Equal(Simulation.AirPressure * 1000, devices[3].SlavePressure);
            }
            finally
            {
                // Stopping in finally keeps acquisition from running on into the next test, which
                // shares the simulated sample.
                devices[0].StopIOBackground();
            }
        }

        [Fact]
        public void FirstGenerationMeasurementsReachTheSensorBuffers()
        {
            var device = (FirestingDevice)new FirestingDeviceEnumerator().FindDevices().Single();
            device.StartIOBackground();
            try
            {
                // A tick every 900 ms starts a measurement; the next one hands it to the sensors.
                Thread.Sleep(2200);
                for (int channel = 1; channel <= 4; channel++)
                {
                    // Each of the four optode channels must hold the simulated phase to three
                    // decimals.
                    Assert.Equal(Simulation.Phase, device.GetSensor(channel).GetLastValue(1, 1), 3);
                }
                // The temperature sensor is the last one in the list.
                Assert.Equal(SensorType.Temperature, device.Sensors.Last().Type);
                Assert.Equal(Simulation.Temperature, device.Sensors.Last().GetLastValue(1, 1));
            }
            finally
            {
                device.StopIOBackground();
            }
        }

        [Fact]
        public void TwoPointCalibrationThenAMeasurementGivesTheSamplesOxygen()
        {
            FirestingDeviceV2 device = new FirestingDeviceV2Enumerator().FindDevices().Cast<FirestingDeviceV2>()
                .Single(d => d.Name.StartsWith("Opto-F1"));
            // The Opto-F1's single channel.
            var sensor = (SwFirestingSensorV2)device.GetSensor(1);
            var facet = (ITwoPointCalibrationFacet)sensor.CreateCalibrationFacet();
            device.ChangeSampling(0.2);
            device.StartIOBackground(true, true);
            try
            {
                // Low point at 0 % air saturation, then high point at 100 % with 100 % humidity,
                // both at 20000.
                Simulation.AirSaturation = 0;
                facet.CalibrationTemperatureLo = 20000;
                facet.CalibrateLo();
                Simulation.AirSaturation = 100;
                facet.CalibrationTemperatureHi = 20000;
                facet.Humidity = 100;
                facet.CalibrateHi();

                Simulation.AirSaturation = 40;
                // Waits for a measurement of the 40 % sample.
                Thread.Sleep(700);
                facet.Temperature = 20;
                // The meter gives phases in thousandths of a degree, so the two calibration
                // phases (53° and 21°) and the measured one (31.8°) are each off by up to 0.0005°.
                // At 40 % air saturation the result moves by less than 4 % per degree of any of
                // the three, which bounds its error by 0.006 %, at 2.84 µmol/L per % 0.017 µmol/L.
                sensor.Unit = SensorUnit.Airsaturation;
                Assert.Equal(40.0, sensor.GetLastCalibratedValue(), 0.006);
                sensor.Unit = SensorUnit.umolL;
                Assert.Equal(Simulation.OxygenMicroMolar, sensor.GetLastCalibratedValue(), 0.017);
            }
            finally
            {
                device.StopIOBackground();
                // Restores the air-saturated sample whether or not the asserts passed.
                Simulation.AirSaturation = 100;
            }
        }

        [Fact]
        public void ACalibrationMadeAfterAStoredOneWasAppliedGivesTheSamplesOxygen()
        {
            var first = (FirestingSensor)((FirestingDevice)new FirestingDeviceEnumerator().FindDevices().Single()).GetSensor(1);
            var optoF = (FirestingSensorV2)new FirestingDeviceV2Enumerator().FindDevices().Cast<FirestingDeviceV2>()
                .Single(d => d.Name.StartsWith("Opto-F1")).GetSensor(1);
            // Both generations must come out at 40 %, so the new two-point calibration has to take
            // over from the registers applied just before it.
            Assert.Equal(40.0, AirSaturationAfterRecalibrating(first, first.SWcalibratedValue), 0.006);
            Assert.Equal(40.0, AirSaturationAfterRecalibrating(optoF, optoF.SWcalibratedValue), 0.006);
        }

        [Fact]
        public void ACalibrationOnAReplacedFacetGivesTheSamplesOxygen()
        {
            var sensor = (SwFirestingSensorV2)new FirestingDeviceV2Enumerator().FindDevices().Cast<FirestingDeviceV2>()
                .Single(d => d.Name.StartsWith("Opto-F1")).GetSensor(1);
            // Replaces the facet first; the facet created afterwards is the one that gets
            // calibrated.
            sensor.UpdateCalibrationFacet();
            var facet = (ITwoPointCalibrationFacet)sensor.CreateCalibrationFacet();
            // Sets humidity 100 here, because the helper doesn't set it.
            facet.Humidity = 100;
            Assert.Equal(40.0, AirSaturationAfterCalibrating(sensor, facet, sensor.SWcalibratedValue), 0.006);
        }

        /// <summary>
        /// Applies another optode's stored calibration, then calibrates the sensor as below.
        /// </summary>
        private static double AirSaturationAfterRecalibrating(ISensor sensor, Func<double, double, double> calibratedValue)
        {
            var facet = (ITwoPointCalibrationFacet)sensor.CreateCalibrationFacet();
            // Register values of a different optode. Once applied, they must not skew the
            // calibration that follows.
            facet.ApplyCalibrationRegisters(new TwoPointCalibration
            {
                Dphi0 = 60000, Dphi100 = 30000, TemperatureLow = 20000, TemperatureHigh = 20000, Pressure = 1013, Humidity = 100,
                Factor_f = 817, Factor_m = 106, comp_m_T = -301, comp_KSV_T = 953, comp_tau0_T = -70
            });
            return AirSaturationAfterCalibrating(sensor, facet, calibratedValue);
        }

        /// <summary>
        /// Calibrates the sensor at 0 % and 100 % air saturation and gives its value in a sample at 40 %.
        /// </summary>
        private static double AirSaturationAfterCalibrating(ISensor sensor, ITwoPointCalibrationFacet facet, Func<double, double, double> calibratedValue)
        {
            // Both points are taken at the same calibration temperature.
            facet.CalibrationTemperatureLo = facet.CalibrationTemperatureHi = 20000;
            try
            {
                Simulation.AirSaturation = 0;
                facet.CalibrateLo();
                Simulation.AirSaturation = 100;
                facet.CalibrateHi();
                Simulation.AirSaturation = 40;
                sensor.Unit = SensorUnit.Airsaturation;
                // Feeds the simulated phase and temperature straight through the sensor's formula,
                // so no streamed measurement needs to be waited for.
                return calibratedValue(Simulation.Phase, Simulation.Temperature);
            }
            finally
            {
                Simulation.AirSaturation = 100;
            }
        }
    }
}
