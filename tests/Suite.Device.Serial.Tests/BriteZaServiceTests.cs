/*
 * Runs the BriteZa duplex service in-process against a SerialStandIn amplifier and checks it from
 * both ends. The fixture opens a ServiceHost on a loopback NetTcp address. It builds a client on
 * the enumerator's own callback object and swaps that client into the enumerator's private _proxy
 * by reflection, so the enumerator's device list and value stream come from this host. Tests read
 * devices and values through the enumerator or through separate clients. Settings and calibrations
 * go out through a second private field, _client, which UseSendingClient must fill before each
 * send. The fixture is shared by the whole class, so state such as a polarisation set by one test
 * stays on the amplifier for the others.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Suite.Device.BriteZa.BriteZaDevice;
using Suite.Device.BriteZa.BriteZaDuplexServiceInterface;
using Suite.Device.BriteZa.BriteZaDuplexServiceLibrary;
using Suite.Device.BriteZa.BriteZaServiceClient;
using Suite.Device.BriteZa.Multimeter;
using Suite.Device.BriteZa.WindowsService;
using Xunit;

namespace Suite.Device.Serial.Tests
{
    /// <summary>
    /// The BriteZa service in-process: Suite.Device.BriteZa's service over Suite.Device.BriteZa.DeviceManager's DeviceManager with the UniAmp
    /// stand-in, hosted on loopback over NetTcp because Mono has no WSDualHttpBinding, and Suite.Device.BriteZa.BriteZaDevice's
    /// enumerator with its callback and client channels pointed at that host.
    /// </summary>
    public sealed class BriteZaServiceFixture : IDisposable
    {
        /// <summary>
        /// Clients and the fixture's host both use this address; the Windows service test opens its
        /// host on another port so the two never compete for it.
        /// </summary>
        public const string Address = "net.tcp://127.0.0.15:9001/BriteZaService/BriteZaDuplexService";
        public readonly SerialStandIn Amplifier = new SerialStandIn("UniAmp/uniamp.py");
        public readonly BriteZaDuplexService Service = new BriteZaDuplexService();
        public readonly ServiceHost Host;
        /// <summary>
        /// Field initializers run before the constructor body, so the enumerator already exists
        /// when its private fields are read and replaced below.
        /// </summary>
        public readonly BriteZaDeviceEnumerator Enumerator = new BriteZaDeviceEnumerator(true);

        public BriteZaServiceFixture()
        {
            // The host must be open before any client is built, because Client opens its channel
            // against Address at once.
            Host = Serve(Service, Address);
            // The client is built on the enumerator's own callback object, so whatever the service
            // sends back reaches the enumerator and not some other callback.
            var proxy = Client((BriteZaDuplexCallback)Field(Enumerator, "briteZaListDuplexCallback").GetValue(Enumerator));
            // Replaces the proxy the enumerator made for itself; Dispose later aborts whatever
            // this field holds.
            Field(Enumerator, "_proxy").SetValue(Enumerator, proxy);
            // Connect is called on the swapped-in client, so the session that opens is the one
            // whose callback belongs to the enumerator.
            proxy.Connect();
        }

        public static ServiceHost Serve(BriteZaDuplexService service, string address)
        {
            var host = new ServiceHost(service);
            // The host and every client use the same custom binding; an endpoint whose binding
            // differs from the client's would not accept its channel.
            host.AddServiceEndpoint(typeof(IBriteZaDuplexService), Binding(), address);
            host.Open();
            return host;
        }

        /// <summary>
        /// Mono's NetTcp service now and then resets a connection that opens while another client's session
        /// ends, so a reset open is tried once more.
        /// </summary>
        public static BriteZaServiceClient Client(BriteZaDuplexCallback callback, bool retry = true)
        {
            // The InstanceContext wraps the callback so the duplex channel has an object to
            // deliver the service's calls to.
            var client = new BriteZaServiceClient(new InstanceContext(callback), Binding(), new EndpointAddress(Address));
            try
            {
                client.Open();
            }
            catch (System.IO.IOException) when (retry)
            {
                // A channel that failed in Open is faulted and can only be aborted. The retry
                // passes false, so a second IOException is not caught and reaches the caller.
                client.Abort();
                return Client(callback, false);
            }
            return client;
        }

        /// <summary>
        /// NetTcp's transport and encoding without its transaction-flow element, whose channel factory under
        /// Mono leaves a completed TransactionScope on the thread that opened it (SQLite then fails there).
        /// </summary>
        private static System.ServiceModel.Channels.Binding Binding()
        {
            return new System.ServiceModel.Channels.CustomBinding(
                new System.ServiceModel.Channels.BinaryMessageEncodingBindingElement(),
                new System.ServiceModel.Channels.TcpTransportBindingElement());
        }

        public static FieldInfo Field(BriteZaDeviceEnumerator enumerator, string name)
        {
            // Looks up an instance non-public field on the declared type. GetField returns null
            // for an unknown name, and the SetValue or GetValue that follows then throws.
            return typeof(BriteZaDeviceEnumerator).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
        }

        /// <summary>
        /// Gives the enumerator a client to send settings and calibrations through.
        /// </summary>
        public void UseSendingClient()
        {
            // Every call makes a new client with its own callback, because after a field
            // calibration the earlier client is still in its slow close.
            Field(Enumerator, "_client").SetValue(Enumerator, Client(new BriteZaDuplexCallback()));
        }

        public BriteZaMmm Device()
        {
            // Polls until the host has delivered a device list; Single then requires exactly one
            // device and throws otherwise.
            BriteZaAmplifierTests.WaitFor(() => Enumerator.FindDevices().Any());
            return (BriteZaMmm)Enumerator.FindDevices().Single();
        }

        public SwBriteZaMmmSensor Channel(int channel)
        {
            // Calls Device again, so each lookup waits for a device. First throws if no sensor
            // carries that channel number.
            return (SwBriteZaMmmSensor)Device().Sensors.First(s => s.ChannelNumber == channel);
        }

        /// <summary>
        /// The 32 words of the channel's sensor EEPROM in the stand-in.
        /// </summary>
        public long[] Eeprom(int channel)
        {
            // Ask returns a space-separated reply, and each word is parsed as a long; a
            // non-numeric word throws FormatException.
            return Amplifier.Ask("eeprom " + channel).Split(' ').Select(long.Parse).ToArray();
        }

        /// <summary>
        /// A client channel of Mono's NetTcp takes a minute to close, so the enumerator's is aborted.
        /// </summary>
        public void Dispose()
        {
            ((BriteZaServiceClient)Field(Enumerator, "_proxy").GetValue(Enumerator)).Abort();
            // Abort rather than Close, so the host does not wait for its open sessions to end
            // before the service shuts down.
            Host.Abort();
            Service.Shutdown();
            Amplifier.Dispose();
        }
    }

    [Collection("Serial")]
    public class BriteZaServiceTests : IClassFixture<BriteZaServiceFixture>
    {
        private readonly BriteZaServiceFixture fixture;

        public BriteZaServiceTests(BriteZaServiceFixture fixture)
        {
            this.fixture = fixture;
        }

        private SwBriteZaMmmSensor Channel(int channel)
        {
            return fixture.Channel(channel);
        }

        [Fact]
        public void TheDeviceListAndStreamBecomeDevicesWhoseSensorsGetTheValues()
        {
            var device = fixture.Device();
            Assert.Equal("004217", device.SerialNumber);
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 7, 8, 9 }, device.Sensors.Select(s => s.ChannelNumber));
            // The sensor serial arrives after the device list itself, so its presence is awaited
            // separately.
            BriteZaAmplifierTests.WaitFor(() => Channel(1).SensorSerial == "1201");
            Assert.Equal("1201", Channel(1).SensorSerial);
            Assert.Equal(Suite.Device.Enums.BriteZaCommonSettingSensorType.optode, Channel(5).BriteZaCommonSensorType);

            // Only channel 7's value is awaited; the channel 1 range check that follows relies on
            // its value having arrived by then too.
            BriteZaAmplifierTests.WaitFor(() => Channel(7).GetLastValue(1, 1) > 0);
            Assert.InRange(Channel(1).GetLastValue(1, 1), 110, 190);
            Assert.InRange(Channel(7).GetLastValue(1, 1), 1012, 1014);
        }

        [Fact]
        public void GetDevicesAndGetLatestValueAnswerForAKnownAndAnUnknownSerial()
        {
            // A client of its own, separate from the enumerator's, asks the service directly what
            // it holds.
            var client = BriteZaServiceFixture.Client(new BriteZaDuplexCallback());
            // Waits until the enumerator shows sensor serial 1201 before querying the service for
            // it.
            BriteZaAmplifierTests.WaitFor(() => fixture.Device().Sensors.Any(s => ((SwBriteZaMmmSensor)s).SensorSerial == "1201"));

            var device = client.GetDevices().Devices.Single();
            Assert.Equal("004217", device.serial);
            Assert.Contains(device.sensors, s => s.sensorChannelNumber == 1 && s.sensorSerial == "1201");
            Assert.InRange(client.GetLatestValue(1, 1, "004217", "1201"), 110, 190);
            // For an unknown device serial the service answers 0 instead of failing.
            Assert.Equal(0, client.GetLatestValue(1, 1, "999999", "1201"));
            // Aborted rather than closed, for the minute-long close of Mono's NetTcp.
            client.Abort();
        }

        [Fact]
        public void APolarisationSetFromTheBriteZaDeviceReachesTheAmplifierAndComesBackInTheNextDeviceList()
        {
            var sensor = Channel(1);
            // The value is set on the sensor object first; UpdateChannelSettings sends what the
            // sensor holds at that moment.
            sensor.Polarisation = -650;
            // UpdateChannelSettings sends through _client, so the field must hold a client before
            // the call.
            fixture.UseSendingClient();
            sensor.UpdateChannelSettings("setuniampconfiguration");

            // The send and the amplifier's change happen apart from this thread, so the amplifier
            // is polled until it reports the value.
            BriteZaAmplifierTests.WaitFor(() => fixture.Amplifier.Ask("polarisation 1") == "-650");
            Assert.Equal("-650", fixture.Amplifier.Ask("polarisation 1"));
            // A fresh client's device list shows the value has made the full round trip from the
            // amplifier back through the service.
            var listed = BriteZaServiceFixture.Client(new BriteZaDuplexCallback()).GetDevices().Devices.Single().sensors.Single(s => s.sensorChannelNumber == 1);
            Assert.Equal(-650, listed.Polarisation);
        }

        [Fact]
        public void CalibrationsSentFromTheBriteZaDeviceLandInTheSensorsEeprom()
        {
            var device = fixture.Device();
            var calibration = new BriteZaCalibration { Channel = 2, Slope = 2.5, Intercept = -1.25, Polarisation = 80, Gain = 1, ANumber = 0.5f, TimeCreated = DateTime.Now };
            fixture.UseSendingClient();
            // After a field calibration the client is closed, which takes Mono's NetTcp a minute.
            Task.Run(() => device.UpdateChannelSettings(calibration));
            // The background task is not awaited. Instead the test polls until the word at
            // eeprom_crc_field_settings in channel 2's EEPROM reads 1.
            BriteZaAmplifierTests.WaitFor(() => Eeprom(2)[(int)SensorElectroChemicalEeprom.eeprom_crc_field_settings] == 1);
            // A new sending client, since the one used for the field calibration may still be
            // closing.
            fixture.UseSendingClient();
            device.UpdateChannelSettings(new TwoPointCalibration { Dphi0 = 53, Dphi100 = 21, TemperatureLow = 20, TemperatureHigh = 20, Pressure = 1013, Humidity = 100, TimeCreated = DateTime.Now }, 5);

            var electrochemical = Eeprom(2);
            // Expected words come from the calibration's own conversion methods, so this checks
            // that they reach the EEPROM rather than how they are encoded.
            Assert.Equal(calibration.SlopeInterceptToEeprom(), electrochemical[(int)SensorElectroChemicalEeprom.eeprom_field_calibration_Slope_Intercept]);
            Assert.Equal(calibration.ANumberToDB(), electrochemical[(int)SensorElectroChemicalEeprom.eeprom_field_temp_comp_aNumber1]);
            var optical = Eeprom(5);
            // Dphi0 of 53 is expected as 53000 and Dphi100 of 21 as 21000, a factor of 1000 in
            // both.
            Assert.Equal(53000, optical[(int)SensorOpticalEeprom.reg5_field_calibration_phi0]);
            Assert.Equal(21000, optical[(int)SensorOpticalEeprom.reg5_field_calibration_phi100]);
        }

        private long[] Eeprom(int channel)
        {
            return fixture.Eeprom(channel);
        }

        /// <summary>
        /// The proxy the enumerator made over WSDualHttpBinding can be neither closed nor aborted
        /// under Mono, so it is dropped before the disconnect.
        /// </summary>
        [Fact]
        public void DisconnectStopsTheReconnectingWatchdog()
        {
            // A plain enumerator, not wired to the fixture's host.
            var enumerator = new BriteZaDeviceEnumerator();
            BriteZaServiceFixture.Field(enumerator, "_proxy").SetValue(enumerator, null);
            enumerator.Disconnect();

            // Gives any watchdog time to act; the assertion holds only if nothing has set _proxy
            // again in these six seconds.
            Thread.Sleep(6000);
            Assert.Null(BriteZaServiceFixture.Field(enumerator, "_proxy").GetValue(enumerator));
        }
    }

    [Collection("Serial")]
    public class BriteZaWindowsServiceTests
    {
        /// <summary>
        /// Makes the protected OnStop callable from the test.
        /// </summary>
        private sealed class StoppableService : BriteZaWindowsService
        {
            public StoppableService() : base(new string[0])
            {
            }

            public void StopService()
            {
                OnStop();
            }
        }

        [Fact]
        public void StoppingTheServiceClosesItsHost()
        {
            var windowsService = new StoppableService();
            var host = BriteZaServiceFixture.Serve(new BriteZaDuplexService(), "net.tcp://127.0.0.15:9002/BriteZaService/BriteZaDuplexService");
            // The host is assigned directly, so OnStop acts on this host and not on one the
            // service would open itself.
            windowsService.serviceHost = host;

            windowsService.StopService();
            // Closed, not Faulted, shows the host was shut down in an orderly way.
            Assert.Equal(CommunicationState.Closed, host.State);
        }
    }
}
