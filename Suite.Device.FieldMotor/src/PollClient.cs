using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using log4net;
using Suite.Device.Motor.Enums;

namespace Suite.Device.FieldMotor
{
    /// <summary>
    /// Class representation of a polling client to poll field motor status.
    /// </summary>
    public class PollClient
    {
        /// <summary>
        /// Milliseconds between status polls.
        /// </summary>
        private static int POLLFORSTATUS_POLLPERIOD = 500;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private bool _isActive;
        private Thread _pollThread;
        public delegate void StatusChangedDelegate(object sender, StatusChangedEventArgs eventArgs);
        private TelvaLio.Services.Motor.Client _client;
        private TelvaLio.Services.Motor.IMotorRecord _fieldMotor;

        /// <summary>
        /// Initializes a new instance of the <see cref="PollClient"/> class.
        /// </summary>
        /// <param name="fieldMotor"></param>
        /// <param name="client"></param>
        public PollClient(TelvaLio.Services.Motor.IMotorRecord fieldMotor, TelvaLio.Services.Motor.Client client)
        {
            _client = client;

            // The empty handler keeps the event non-null, so PollProc can raise it without a null
            // check.
            StatusChanged += delegate { };

            _fieldMotor = fieldMotor;
        }

        /// <summary>
        /// Start the polling client.
        /// </summary>
        public void Start()
        {
            // A second Start does nothing while a thread exists. After Stop, a new thread can be
            // started.
            if (_pollThread == null)
            {
                // _isActive is always read and written under the same lock, so the poll thread
                // sees the change made by Stop.
                lock (this)
                {
                    _isActive = true;
                }
                try
                {
                    _pollThread = new Thread(PollProc);
                    _pollThread.Start();
                }
                catch (Exception exception)
                {
                    lock (this)
                    {
                        _isActive = false;
                    }
                    Log.Warn("Failed to start", exception);
                }
            }
        }

        /// <summary>
        /// Stop the polling client.
        /// </summary>
        public void Stop()
        {
            try
            {
                if (_pollThread != null)
                {
                    // Joining the current thread would never return. A call from the poll thread,
                    // such as from a StatusChanged handler, therefore throws, is logged, and
                    // leaves polling running.
                    if (Thread.CurrentThread.ManagedThreadId == _pollThread.ManagedThreadId)
                    {
                        throw new Exception("Illegal operation");
                    }

                    lock (this)
                    {
                        _isActive = false;
                    }
                    // This waits for the current cycle to finish: up to one 500 ms sleep plus a
                    // status call.
                    _pollThread.Join();
                    _pollThread = null;
                }
            }
            catch (Exception exception)
            {
                Log.Warn("Failed to stop", exception);
            }
        }

        /// <summary>
        /// Event delegate for status change of the polling client.
        /// </summary>
        public event StatusChangedDelegate StatusChanged;

        /// <summary>
        /// Get status and position of the field motor.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="position"></param>
        public void GetStatus(out TelvaLio.Services.Motor.MotorStatus status, out double position)
        {
            try
            {
                status = _client.GetMotorStatus(_fieldMotor);
                position = status.Position;
            }
            catch (TelvaLio.Services.ServiceException exception)
            {
                position = 0;
                Log.Warn("Failed to get status and position", exception);
                status = null;
            }
        }

        private void PollProc()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;

            while (IsActive())
            {
                try
                {
                    TelvaLio.Services.Motor.MotorStatus status;
                    double position;
                    // A move command takes the same lock, so a status read before it is not
                    // handled after it.
                    lock (this)
                    {
                        GetStatus(out status, out position);
                        if (status != null)
                        {
                            // This is raised after every successful poll, not only when the status
                            // differs. A failed poll gives a null status, which is skipped, and
                            // polling continues.
                            StatusChanged(this, new StatusChangedEventArgs(status, position));
                        }
                    }
                }
                catch (Exception exception)
                {
                    // An exception from a handler, or an error other than a service error, is
                    // logged and ends only this poll; polling goes on after the period.
                    Log.Warn("Failed polling", exception);
                }
                Thread.Sleep(POLLFORSTATUS_POLLPERIOD);
            }
        }

        private bool IsActive()
        {
            lock (this)
            {
                return _isActive;
            }
        }
    }

    /// <summary>
    /// Class representation of event arguments for field motor status change.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StatusChangedEventArgs"/> class.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="position"></param>
        public StatusChangedEventArgs(TelvaLio.Services.Motor.MotorStatus status, double position)
        {
            CurrentStatus = status;
            // Convert.ToInt32 rounds to the nearest integer, so 1.2346 becomes 1235. A value
            // outside the int range throws OverflowException on the poll thread, which skips
            // that poll's update.
            CurrentPosition = Convert.ToInt32(position * 1000);
        }

        /// <summary>
        /// Gets current status of the motor.
        /// </summary>
        public TelvaLio.Services.Motor.MotorStatus CurrentStatus { get; private set; }

        /// <summary>
        /// Gets current position of the motor.
        /// </summary>
        public int CurrentPosition { get; private set; }
    }
}
