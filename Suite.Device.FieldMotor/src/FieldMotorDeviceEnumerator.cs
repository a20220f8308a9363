/*
 * Builds field motor devices by querying every configured host in parallel over HTTP. For each
 * host it connects the motor and product-info services with the given timeout, reads the hardware
 * serial, and wraps each listed motor in a FieldMotorDevice that shares that host's motor client.
 * The first three motors of a host get axes X, Y and Z; any further motor keeps the Axis
 * property's default value. Failures are handled per host, so one failing host does not stop the
 * others: version and rejection errors become user-readable text in Exceptions, service errors are
 * only logged, and transport failures are skipped silently.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using log4net;
using Suite.Device.Interfaces;
using Suite.Utilities;
using System.Threading;
using System.Windows.Threading;
using TelvaLio.Services;
using TelvaLio.Services.Motor;

namespace Suite.Device.FieldMotor
{
    /// <summary>
    /// Enumerator of field motors.
    /// </summary>
    public class FieldMotorDeviceEnumerator : IDeviceEnumerator
    {
        /// <summary>
        /// Stored as a plain int and cast to TimeoutType at each connect; the cast does no range
        /// check.
        /// </summary>
        private int _timeout;
        private Dispatcher _mainDispatcher;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private List<string> _fieldHostList;

        /// <summary>
        /// Initializes a new instance of the <see cref="FieldMotorDeviceEnumerator"/> class.
        /// </summary>
        /// <param name="mainDispatcher"></param>
        /// <param name="fieldList"></param>
        /// <param name="timeout"></param>
        public FieldMotorDeviceEnumerator(Dispatcher mainDispatcher, IEnumerable<string> fieldList, int timeout)
        {
            _mainDispatcher = mainDispatcher;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            _fieldHostList = FieldDeviceSettings.FieldHostList;
            // Appends to the list returned by FieldDeviceSettings.FieldHostList and removes no
            // duplicates, so a host named in both lists is queried twice and its motors are
            // returned twice.
            _fieldHostList.AddRange(fieldList);

            Exceptions = new List<string>();
            _timeout = timeout;
        }

        /// <summary>
        /// Connects to all field motors and returns them as a list.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ICOMDevice> FindDevices()
        {
            var fieldMotors = new List<FieldMotorDevice>();

            // Hosts are handled concurrently, so the shared fieldMotors and Exceptions lists are
            // only changed under a lock. The order of devices in the result depends on which host
            // answers first, not on the order of the host list.
            Parallel.ForEach(_fieldHostList, (currentHost) =>
            {
                try
                {
                    var transport = TransportFactories.CreateForHttp(currentHost);

                    var motorService = new Client(transport);
                    motorService.Connect((TimeoutType)_timeout);

                    var productInfoService = new TelvaLio.Services.ProductInfo.Client(transport);
                    // Both clients share one transport, so the serial and the motor list come from
                    // the same host.
                    productInfoService.Connect((TimeoutType)_timeout);

                    var fieldSerial = productInfoService.GetHWInfo().Serial;
                    var motors = motorService.List().ToList();

                    for (var i = 0; i < motors.Count(); i++)
                    {
                        // Every device from this host gets the same motorService instance and the
                        // same serial. The constructor reads the motor's position right away and
                        // logs any failure itself instead of throwing.
                        var device = new FieldMotorDevice(_mainDispatcher, currentHost, motors[i], motorService, fieldSerial);
                        if (i == 0)
                        {
                            device.Axis = Enums.MotorAxis.X;
                        }
                        else if (i == 1)
                        {
                            device.Axis = Enums.MotorAxis.Y;
                        }
                        else if (i == 2)
                        {
                            device.Axis = Enums.MotorAxis.Z;
                        }
                        // List<T> is not safe for concurrent writes, and several host iterations
                        // can add devices at the same time.
                        lock (fieldMotors)
                        {
                            fieldMotors.Add(device);
                        }
                    }
                }
                catch (OperationLogicException operationLogicException)
                {
                    Log.Warn("Logic exception occurred during enumeration of the Field Motors(Field Device IP address: " + currentHost + ")", operationLogicException);
                    // Locks the list object that Exceptions holds when this line runs; replacing
                    // the list through the setter during enumeration would let two threads lock
                    // different objects.
                    lock (Exceptions)
                    {
                        Exceptions.Add("The Field Motors(Field Device IP address: " + currentHost + ") rejected a request.\n");
                    }
                }
                catch (VersionException versionException)
                {
                    lock (Exceptions)
                    {
                        // A version failure with any other reason adds no message.
                        if (versionException.Reason == VersionExceptionReason.RemoteAncient)
                        {
                            Exceptions.Add("The Field Motor(Field Device IP address: " + currentHost + ") software is too old.\nSolution: An update of the Field Device software is required.\n");
                        }
                        else if (versionException.Reason == VersionExceptionReason.RemoteFuturistic)
                        {
                            Exceptions.Add("SensorTrace Suite version is too old to communicate\nwith the Field Motors(Field Device IP address: " + currentHost + ") .\nSolution: An update of SensorTrace Suite is required.\n");
                        }
                        else if (versionException.Reason == VersionExceptionReason.RemoteUnsupported)
                        {
                            Exceptions.Add("The version of the Field Motors(Field Device IP address: " + currentHost + ") " + " is unsupported.\nSolution: An update of SensorTrace Suite and the Field Device software is required.\n");
                        }
                    }
                }
                catch (TransportException)
                {
                }
                catch (ServiceException serviceException)
                {
                    // A service error is logged but adds no entry to Exceptions, so the user sees
                    // nothing for that host.
                    Log.Warn("Service exception occurred during enumeration of the Field Motors(Field Device IP address: " + currentHost + ")", serviceException);
                }
            });

            // Parallel.ForEach returns only after every host has finished. An exception type not
            // caught above reaches the caller wrapped in an AggregateException, and no list is
            // returned.
            return fieldMotors;
        }

        /// <summary>
        /// Gets or sets a list of all exceptions that is thrown during the connection sequence.
        /// </summary>
        public List<string> Exceptions { get; set; }
    }

    /// <summary>
    /// Representation of a field motors returned from the field.
    /// </summary>
    public class FieldMotors
    {
        public FieldMotors()
        {
            // Motors starts as an empty list, so it is never null unless a caller sets it to null.
            Motors = new List<FieldMotor>();
        }

        public string Version { get; set; }
        public List<FieldMotor> Motors { get; set; }
    }

    /// <summary>
    /// Representation of a field motor returned from the field.
    /// </summary>
    public class FieldMotor
    {
        public int Id { get; set; }
        public string Label { get; set; }
        public double MinStepSize { get; set; }
        public Enums.MotorAxis Axis { get; set; }
    }
}
