using System.Linq;
using System.Threading;
using Suite.Infrastructure;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Tests;
using Suite.Module.Instruments.ViewModels;
using Suite.ServiceAgent;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    [Collection("Serial")]
    public class InstrumentsTests : ExperimentFile
    {
        [Fact]
        public void ScannedInstrumentsAreSavedWithTheExperimentAndReadBack()
        {
            using (var logger = new SerialStandIn("MiniDataLogger/logger.py"))
            {
                App.AppMode = AppMode.New;
                // As the instruments view's locator makes it, when a new experiment is set up.
                var viewModel = (InstrumentsViewModel)ProgramAssemblies.Resolver.Get(typeof(InstrumentsViewModel));
                var scanned = new ManualResetEventSlim();
                viewModel.PropertyChanged += (sender, e) => scanned.Set();
                viewModel.ScanDAQDevicesCommand.Execute(null);
                Assert.True(scanned.Wait(120000));
                try
                {
                    var instruments = viewModel.Instruments;
                    Assert.Contains(instruments, instrument => instrument.Device.Name == "BELVAVIO-Mini 4711");
                    instruments.Last().IsConnected = false;

                    App.AppMode = AppMode.Started;
                    viewModel.Save();

                    var recorded = instruments.Where(instrument => instrument.IsConnected).ToList();
                    using (var db = new ExperimentDB(SuiteConnection.ConnectionString))
                    {
                        long experimentId = App.ExperimentSettings.ExperimentId;
                        var devices = db.ExperimentDevices.Where(link => link.ExperimentId == experimentId)
                            .Join(db.Devices, link => link.DeviceId, device => device.Id, (link, device) => device.Name).ToList();
                        var sensors = db.DeviceSensors.Where(link => link.ExperimentId == experimentId)
                            .Join(db.Sensors, link => link.SensorId, sensor => sensor.Id, (link, sensor) => sensor).ToList();
                        Assert.Equal(instruments.Select(instrument => instrument.Device.Name).Distinct(), devices);
                        Assert.Equal(recorded.Select(instrument => instrument.Sensor.Name), sensors.Select(sensor => sensor.Name));
                        Assert.Equal(recorded.Select(instrument => instrument.Sensor.Id), sensors.Select(sensor => sensor.Id));
                    }
                }
                finally
                {
                    App.DeviceManager.DisconnectDevices();
                }
            }
        }
    }
}
