/*
 * Drives a data logger over a serial port. Each public command method wraps one text command in a
 * task and queues it for a single job thread. When the queue stays empty for up to a second, that
 * thread instead polls the device for the latest samples, its state, supply and storage. Callers
 * either block in Get or receive a completion handler, and every shared field and task sits behind
 * one monitor. Connect starts the worker and Disconnect stops it, fails leftover tasks and closes
 * the port; tasks can be queued only while connected and never from the job thread. Deployment
 * data is fetched in CRC-checked chunks with progress counters, and an optional history of command
 * exchanges can be attached.
 */
using log4net;
using Suite.Device.Enums;
using Suite.Device.Interfaces;
using Suite.Device.MiniDataLogger.Import;
using Suite.Device.MiniDataLogger.Plugins.ChannelSetting;
using Suite.Device.MiniDataLogger.Plugins.Clock;
using Suite.Device.MiniDataLogger.Plugins.DeviceSetting;
using Suite.Device.MiniDataLogger.Plugins.Info;
using Suite.Device.Plugins;
using ActivationContext = Suite.Device.Plugins.ActivationContext;
using Suite.Device.Sensors;
using SensorData = Suite.Device.Sensors.SensorData;
using Suite.ServiceAgent;
using Suite.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace Suite.Device.MiniDataLogger
{
  /// <summary>
  /// Implements the device interfaces over one serial port. Mutable shared state is guarded by
  /// monitor_, and every command sent through ExecuteCommand runs on the job thread that Connect
  /// starts.
  /// </summary>
  public class Device : IDAQDevice, IDevice, ICOMDevice, IDAQImporter
  {
    /// <summary>
    /// These three periods count passes of RunPeriodic, not seconds. The target clock is re-read
    /// when periodicIdx_ is a multiple of 10, supply info every 5 passes and storage info every 60.
    /// </summary>
    private const int TIME_RESYNC_PERIOD = 10;
    private const int SUPPLYINFO_UPDATE_PERIOD = 5;
    private const int STORAGEINFO_UPDATE_PERIOD = 60;
    /// <summary>
    /// Seconds that DequeueTask waits for a task before the worker falls back to a poll. It also
    /// bounds how long Disconnect waits for the worker to notice the abort.
    /// </summary>
    private const int PERIOD = 1;       // [s]
    /// <summary>
    /// Maximum number of entries kept in commEntries_; PushCommEntry drops the oldest beyond this.
    /// </summary>
    private const int COMMENTRY_HISTORY_DEPTH = 300;
    /// <summary>
    /// Width of the index window asked for in each READDEPLOYMENTINTERVALDATA call; stopIdx is
    /// always startIdx plus this.
    /// </summary>
    private const int DEPLOYMENTDATA_CHUNKSIZE = 9000;  // characters
    /// <summary>
    /// Number of consecutive failures of one kind, either no reply or a bad chunk, after which a
    /// DAQ download gives up.
    /// </summary>
    private const int DEPLOYMENTDATA_CHUNK_RETRIES = 5;
    private static readonly ILog Log =
      LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    /// <summary>
    /// Shared by TryParseTimestamp and Serialize(DateTime). It has fourteen digits and no
    /// separators, which lets GETTIME split its two timestamps on ':'.
    /// </summary>
    private static readonly String TIMESTAMP_FORMAT = "yyyyMMddHHmmss";
    private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    /// <summary>
    /// Separator between the fields of a GETLASTSAMPLE reply.
    /// </summary>
    private static readonly char[] FIELD_SEPS = new char[] { ':' };

    /// <summary>
    /// Single lock for the task queue, connection state, cached infos, comm history and every
    /// TaskImpl and ProgressInfo. It is also the condition variable that wakes the worker and any
    /// threads blocked in Get.
    /// </summary>
    private object monitor_ = new Object();
    private Queue<ITaskImpl> taskQueue_ = new Queue<ITaskImpl>();
    /// <summary>
    /// Count of RunPeriodic passes, used only by the worker; the modulo checks against the update
    /// periods read it.
    /// </summary>
    private int periodicIdx_ = 0;
    private SerialPort port_;
    private DeviceInfo deviceInfo_;
    private SampleStateInfo sampleStateInfo_;
    private DaqInfo daqInfo_;
    /// <summary>
    /// One-element array reused for every value handed to Sensor.AddToBuffer.
    /// </summary>
    private SensorData[] sensorDataBuf = new SensorData[1];
    private DeviceStateInfo lastDeviceStateInfo_;
    private SupplyInfo? currentSupplyInfo = null;
    private StorageInfo? currentStorageInfo = null;
    private bool isAborting_ = false;
    private Thread jobThread_ = null;
    /// <summary>
    /// clientTime and targetTime are captured together at each resync: the host time when
    /// GETSAMPLETIME answered, and the device tick in milliseconds. Sample times are clientTime
    /// plus the ticks elapsed since targetTime.
    /// </summary>
    private DateTime clientTime;
    private UInt32 targetTime;
    /// <summary>
    /// Set by AttachToCommStream and cleared by DisableCommDebugging; while it is true,
    /// commEntries_ is non-null and receives logged entries.
    /// </summary>
    private bool isDebuggingEnabled = false;
    private IList<CommEntry> commEntries_ = null;
    private Suite.Device.MiniDataLogger.Plugins.Clock.Plugin clockPlugin =
      new Suite.Device.MiniDataLogger.Plugins.Clock.Plugin();
    private Suite.Device.MiniDataLogger.Plugins.Info.Plugin infoPlugin =
      new Suite.Device.MiniDataLogger.Plugins.Info.Plugin();
    private Suite.Device.MiniDataLogger.Plugins.DeviceSetting.Plugin devicePlugin =
      new Suite.Device.MiniDataLogger.Plugins.DeviceSetting.Plugin();
    /// <summary>
    /// Ids filled in when Connect registers the plugins; reset to -1 after Disconnect unregisters
    /// them.
    /// </summary>
    private int clockPluginId = -1;
    private int infoPluginId = -1;
    private int devicePluginId = -1;
    private IList<Sensor> _sensors;

    /// <summary>
    /// Work a task performs on the job thread. It receives its own task so that long operations can
    /// poll IsCancelled.
    /// </summary>
    delegate T TypedRunHandler<T>(TaskImpl<T> task);
    delegate bool CommandResultHandler(IList<String> result);
    internal delegate void CommEntryPushHandler(CommEntry entry);
    internal delegate void CommEntryPopHandler();

    /// <summary>
    /// Queued unit of work with a three-way outcome. isSuccess_ null means pending, true means the
    /// run handler returned, and false means it threw, was failed or was cancelled. Whichever of
    /// Run, Fail or Cancel completes the task first invokes the completion handler; later calls do
    /// not.
    /// </summary>
    class TaskImpl<T> : Task<T>, ITaskImpl
    {
      private Device device_;
      private T result_;
      private TaskCompletionHandler<T> completionHandler_;
      private TypedRunHandler<T> runHandler_;
      private bool? isSuccess_ = null;
      private bool isCancelled_ = false;
      private Exception exception_;

      public TaskImpl(Device device, TaskCompletionHandler<T> completionHandler, TypedRunHandler<T> runHandler)
      {
        this.device_ = device;
        this.completionHandler_ = completionHandler;
        this.runHandler_ = runHandler;
      }
      /// <summary>
      /// Runs the handler outside the lock, so port I/O does not block callers of Get or
      /// IsCompleted. Any returned value, null included, counts as success. If Cancel or Fail
      /// already completed the task, it stays failed and the handler is not called again. The
      /// completion handler runs after the lock is released, on the job thread.
      /// </summary>
      public void Run()
      {
        bool doComplete = false;
        try
        {
          var result = runHandler_(this);
          lock (device_.monitor_)
          {
            this.result_ = result;
            var isCompleted = this.IsCompleted;
            this.isSuccess_ = !isCompleted;
            doComplete = !isCompleted;
            // Wakes threads blocked in Get().
            Monitor.PulseAll(device_.monitor_);
          }
        }
        catch (Exception X)
        {
          // An exception from the handler is kept in exception_ and becomes a failed completion,
          // instead of ending the worker loop.
          lock (device_.monitor_)
          {
            doComplete = !this.IsCompleted;
            this.isSuccess_ = false;
            exception_ = X;
            Monitor.PulseAll(device_.monitor_);
          }
        }
        if (doComplete)
        {
          HandleCompleted();
        }
      }
      /// <summary>
      /// Marks a still-pending task failed without running it. JobProc uses this when it aborts,
      /// and FailPendingTasks uses it when draining the queue.
      /// </summary>
      public void Fail()
      {
        var doComplete = false;
        lock (device_.monitor_)
        {
          doComplete = !this.IsCompleted;
          isSuccess_ = false;
          Monitor.PulseAll(device_.monitor_);
        }
        if (doComplete)
        {
          HandleCompleted();
        }
      }
      /// <summary>
      /// Blocks until the task completes, waking on each PulseAll on the shared monitor. After a
      /// failure or cancel it returns result_ as it stands, which is default(T) unless Run stored a
      /// value first.
      /// </summary>
      public new T Get()
      {
        lock (device_.monitor_)
        {
          while (!this.IsCompleted)
          {
            Monitor.Wait(device_.monitor_);
          }
          return result_;
        }
      }
      /// <summary>
      /// Affects only a pending task. A task that is already running is not interrupted; its
      /// handler can see IsCancelled, and when Run finishes it finds the task completed and keeps
      /// it failed.
      /// </summary>
      public void Cancel()
      {
        var doComplete = false;
        lock (device_.monitor_)
        {
          if (!this.IsCompleted)
          {
            isSuccess_ = false;
            doComplete = true;
            isCancelled_ = true;
            Monitor.PulseAll(device_.monitor_);
          }
        }
        if (doComplete)
        {
          HandleCompleted();
        }
      }

      public bool IsCancelled()
      {
        lock (device_.monitor_)
        {
          return isCancelled_;
        }
      }

      /// <summary>
      /// Hides the base property; true once any outcome has been recorded.
      /// </summary>
      public new bool IsCompleted
      {
        get
        {
          lock (device_.monitor_)
          {
            return isSuccess_ != null;
          }
        }
      }

      /// <summary>
      /// Always called outside the lock. A failed task reports default(T) even when Run stored a
      /// result.
      /// </summary>
      private void HandleCompleted()
      {
        if (completionHandler_ != null)
        {
          if (isSuccess_.Value == true)
          {
            completionHandler_(device_, new DeviceTaskCompletionEventArgs<T>(true, result_));
          }
          else
          {
            completionHandler_(device_, new DeviceTaskCompletionEventArgs<T>(false, default(T)));
          }
        }
      }
    }

    /// <summary>
    /// Counters shared between a download on the job thread and a caller polling progress; every
    /// read and write takes the device monitor. BytesTotal is replaced for each DAQ.
    /// BytesTransferred counts only within the current DAQ and keeps the previous DAQ's value until
    /// the next DAQ's first chunk arrives.
    /// </summary>
    class ProgressInfo : IProgressInfo
    {
      private Device device_;
      private UInt64 bytesTransferrred_;
      private UInt64 bytesTotal_;

      public ProgressInfo(Device device)
      {
        this.device_ = device;
      }

      public UInt64 BytesTransferred
      {
        get
        {
          lock (device_.monitor_)
          {
            return bytesTransferrred_;
          }
        }
      }

      public UInt64 BytesTotal
      {
        get
        {
          lock (device_.monitor_)
          {
            return bytesTotal_;
          }
        }
      }

      public void UpdateTransferred(UInt64 bytesTransferred)
      {
        lock (device_.monitor_)
        {
          bytesTransferrred_ = bytesTransferred;
        }
      }

      public void UpdateBytesTotal(UInt64 bytesTotal)
      {
        {
          lock (device_.monitor_)
          {
            bytesTotal_ = bytesTotal;
          }
        }
      }
    }

    /// <summary>
    /// Creates a placeholder in state Halted, with no port. Connect starts only from Idle, so it
    /// refuses this device, and EnqueueTask throws for it.
    /// </summary>
    public Device(string name)
    {
      Name = name;
      CurrentConnectionState = ConnectionState.Halted;
    }

    /// <summary>
    /// Builds a device from information already read over the port and leaves it in Idle so that
    /// Connect can start the worker. This object holds the port from here on, and Disconnect closes
    /// it.
    /// </summary>
    internal Device(SerialPort port,
        DeviceInfo deviceInfo, DeviceStateInfo deviceStateInfo,
        DaqInfo daqInfo, SampleStateInfo sampleStateInfo)
    {
      ConnectionPort = port.PortName;
      // The serial number is appended only when it is nonzero. Example: serial 42 gives "BELVAVIO-Mini
      // 42".
      Name = "BELVAVIO-Mini";
      if (deviceInfo.SerialNo != 0)
      {
        Name = string.Format("{0} {1}", Name, deviceInfo.SerialNo);
      }
      DeviceDescription = Name;
      DeviceType = DeviceType.MiniDataLogger;
      // SerialNumber stays empty; the serial number appears only in Name.
      SerialNumber = "";

      // One Sensor per reported channel, in the order of daqInfo.Channels. RunPeriodic relies on
      // that order when it maps reply fields to sensors by position.
      _sensors = daqInfo.Channels.Select(c => new Sensor(c.Idx) {
        Type = c.SensorType
      }).ToList();
      // Only Time and Humidity channels get a raw unit here; other types keep whatever Sensor
      // defaults to.
      foreach (var s in _sensors)
      {
        if (s.Type == SensorType.Time)
        {
          s.RawUnit = SensorUnit.Seconds;
        }
        else if (s.Type == SensorType.Humidity)
        {
          s.RawUnit = SensorUnit.AdcCount;
        }
      }
      // The channel editor plugin is registered once per device, at construction, and its id is
      // not kept. The other three plugins are registered by Connect and removed by Disconnect.
      var pluginId = 0;
      var channelSettingPlugin = new Suite.Device.MiniDataLogger.Plugins.ChannelSetting.Plugin();
      ManagerHolder.Instance.RegisterPlugin(
          new ActivationContext { Device = this, Type = PluginType.ChannelEditor }, channelSettingPlugin, out pluginId);

      this.port_ = port;
      this.deviceInfo_ = deviceInfo;
      this.sampleStateInfo_ = sampleStateInfo;
      this.lastDeviceStateInfo_ = deviceStateInfo;
      this.daqInfo_ = daqInfo;
      CurrentConnectionState = ConnectionState.Idle;
    }

    /// <summary>
    /// Every public command method follows this pattern: it queues a task and returns it at once,
    /// and the task sends one command on the job thread and maps the reply. Here an unparsable
    /// state yields null, the same as no reply.
    /// </summary>
    public Task<Tuple<SampleStateInfo>> GetSampleStateInfo(TaskCompletionHandler<Tuple<SampleStateInfo>> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Tuple<SampleStateInfo>> task)
      {
        Tuple<SampleStateInfo> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSAMPLESTATE");
        if (commandResult != null && commandResult.Count > 0)
        {
          SampleStateInfo.SampleState stateInfo;
          if (!DeviceUtils.ParseSampleState(commandResult[0], out stateInfo)) return null;

          result = Tuple.Create(new SampleStateInfo(stateInfo));
        }
        return result;
      });
    }

    public Task<bool> SetSampleStateInfo(SampleStateInfo state, TaskCompletionHandler<bool> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        // A non-null reply counts as success and its content is not examined, here and in the
        // other setters.
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETSAMPLESTATE", Serialize(state)) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<Tuple<bool, int>> GetPolVoltage(int channel, TaskCompletionHandler<Tuple<bool, int>> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Tuple<bool, int>> task)
      {
        Tuple<bool, int> result = null;
        // The leading 0 argument is sent as is. The enable flag is derived from the voltage: 0
        // reads as disabled, and any other value, negative included, reads as enabled.
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETPOLVOLTAGE", 0, channel);
        if (commandResult != null && commandResult.Count > 0)
        {
          int polVolt = 0;
          if (!int.TryParse(commandResult[0], out polVolt)) return null;

          var enable = false;
          if (polVolt != 0) enable = true;

          result = Tuple.Create(enable, polVolt);
        }
        return result;
      });
    }

    public Task<bool> SetPolVoltage(int channel, int voltage, TaskCompletionHandler<bool> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETPOLVOLTAGE", 0, channel, voltage) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<Tuple<bool>> GetSensorEnable(int channel, TaskCompletionHandler<Tuple<bool>> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Tuple<bool>> task)
      {
        Tuple<bool> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSENSORENABLE", 0, channel);
        if (commandResult != null && commandResult.Count > 0)
        {
          var sensEnable = 0u;
          // Only the value 1 means enabled; any other number reads as disabled.
          if (!uint.TryParse(commandResult[0], out sensEnable)) return null;

          bool enable = false;
          if (sensEnable == 1) enable = true;

          result = Tuple.Create(enable);
        }
        return result;
      });
    }

    public Task<bool> SetSensorEnable(int channel, bool enable, TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        int enab = 0;
        if (enable) enab = 1;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETSENSORENABLE", 0, channel, enab) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<Tuple<bool, int, int>> GetStox(int channel, TaskCompletionHandler<Tuple<bool, int, int>> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Tuple<bool, int, int>> task)
      {
        Tuple<bool, int, int> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSTOX", 0, channel);
        if (commandResult != null && commandResult.Count > 0)
        {
          var enableVal = 0u;
          var onTime = 0u;
          var offTime = 0u;

          // Expects enable, on time and off time separated by spaces. A reply that does not split
          // into exactly three parts is not rejected; the task then returns (false, 0, 0).
          var values = commandResult[0].Split(new Char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          if (3 == values.Length)
          {
            if (!uint.TryParse(values[0], out enableVal)) return null;
            if (!uint.TryParse(values[1], out onTime)) return null;
            if (!uint.TryParse(values[2], out offTime)) return null;
          }
          var enable = false;
          if (enableVal == 1) enable = true;

          result = Tuple.Create(enable, (int)onTime, (int)offTime);
        }
        return result;
      });
    }

    public Task<bool> SetStox(int channel, bool enable, int ontime, int offtime, TaskCompletionHandler<bool> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        int enab = 0;
        if (enable) enab = 1;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETSTOX", 0, channel, enab, ontime, offtime) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<Tuple<DateTime, DateTime>> GetTime(TaskCompletionHandler<Tuple<DateTime, DateTime>> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Tuple<DateTime, DateTime>> task)
      {
        Tuple<DateTime, DateTime> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETTIME");
        if (commandResult != null && commandResult.Count > 0)
        {
          // The reply holds two timestamps separated by ':', and the first is returned as the
          // pulse time. Any other number of parts yields null.
          var values = commandResult[0].Split(new Char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
          if (values.Length == 2)
          {
            string pulseTimeString = values[0];
            DateTime pulseTime;
            if (!TryParseTimestamp(pulseTimeString, out pulseTime)) return null;

            String timeString = values[1];
            DateTime aTime;
            if (!TryParseTimestamp(timeString, out aTime)) return null;

            result = Tuple.Create(pulseTime, aTime);
          }
        }
        return result;
      });
    }

    public Task<bool> SetTime(DateTime aValue, TaskCompletionHandler<bool> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        // The device receives the DateTime's own digits in TIMESTAMP_FORMAT; its Kind is not
        // converted.
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETTIME", Serialize(aValue)) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<IList<String>> GetProps(TaskCompletionHandler<IList<String>> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<IList<String>> task)
      {
        IList<String> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETPROPS");
        if (commandResult != null && commandResult.Count > 0)
        {
          // Empty items between commas are dropped.
          result = SplitStrings(commandResult[0]);
        }
        return result;
      });
    }

    public Task<int?> GetProp(string name, TaskCompletionHandler<int?> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<int?> task)
      {
        // Starts at 0 rather than null, so a missing or unparsable reply gives 0 and never null.
        // GetSensorType and GetDeploymentDataSize behave the same.
        int? result = 0;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETPROP", name);
        if (commandResult != null && commandResult.Count > 0)
        {
          var propertyVal = 0;
          if (int.TryParse(commandResult[0], out propertyVal))
          {
            result = propertyVal;
          }
        }
        return result;
      });
    }

    public Task<int?> GetSensorType(string name, TaskCompletionHandler<int?> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<int?> task)
      {
        int? result = 0;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSENSORTYPE", name);
        if (commandResult != null && commandResult.Count > 0)
        {
          var propertyVal = 0;
          if (int.TryParse(commandResult[0], out propertyVal))
          {
            result = propertyVal;
          }
        }
        return result;
      });
    }

    public Task<bool> SetProp(String name, int aValue, TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "SETPROP", name, aValue) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<DeploymentMeta> ReadDeploymentMeta(int id, TaskCompletionHandler<DeploymentMeta> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<DeploymentMeta> task)
      {
        DeploymentMeta result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "READDEPLOYMENTMETADATA", id);
        if (commandResult != null && commandResult.Count > 0)
        {
          // A failed parse leaves result null, the same as a missing reply.
          TryParseDeploymentMeta(commandResult[0], out result);
        }
        return result;
      });
    }

    public Task<UInt32?> GetDeploymentDataSize(int id, int daqId, TaskCompletionHandler<UInt32?> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<UInt32?> task)
      {
        UInt32? result = 0;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETDEPLOYMENTDATASIZE", id, daqId);
        UInt32 size;
        if (commandResult != null && commandResult.Count > 0 && UInt32.TryParse(commandResult[0], out size))
        {
          result = size;
        }
        return result;
      });
    }
    
    /// <summary>
    /// Downloads each DAQ's data for the deployment in turn. progressInfo is handed out before the
    /// task is queued so the caller can poll it at once. The overall result is the success of the
    /// last DAQ, and false if any earlier DAQ failed. A DAQ whose size cannot be read is skipped
    /// without changing success.
    /// </summary>
    public Task<bool> ReadDeploymentData(int id, int daqCount, Stream outStream, out IProgressInfo progressInfo, TaskCompletionHandler<bool> completionHandler)
    {
      var progressInfoImpl = new ProgressInfo(this);
      progressInfo = progressInfoImpl;

      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var success = false;
        var failed = false;

        // DAQs are downloaded one after another into the same stream, with no separator between
        // them.
        for (var daqIdx = 0; daqIdx < daqCount; ++daqIdx)
        {
          var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETDEPLOYMENTDATASIZE", id, daqIdx);

          UInt64 bytesTotal;
          if (commandResult == null || commandResult.Count <= 0 ||
              !UInt64.TryParse(commandResult[0], out bytesTotal))
          {
            continue;
          }
          progressInfoImpl.UpdateBytesTotal(bytesTotal);

          // startIdx and stopIdx are positions in decoded bytes: each accepted chunk moves the
          // window on by the number of bytes it decodes to. When bytesTotal is 0 the loop body
          // never runs, and the DAQ counts as complete.
          int startIdx = 0;
          int stopIdx = DEPLOYMENTDATA_CHUNKSIZE;
          UInt64 bytesTransferred = 0;
          while (bytesTransferred < bytesTotal)
          {
            byte[] chunk = null;
            int expectedBytes = 0;
            int chunkRetries = 0;
            int invalidChunkRetries = 0;
            // Retries the same window until a valid chunk arrives, the task is cancelled, or one
            // failure kind repeats five times in a row. After a cancel, this DAQ and every later
            // one stop right after their size query, so the result is false.
            while (chunk == null && !task.IsCancelled())
            {
              // Uses a fixed timeout of 5 instead of DeviceUtils.COMMAND_TIMEOUT, and accepts only
              // a single-line reply.
              var commandResponse = ExecuteCommand(5,
                                       "READDEPLOYMENTINTERVALDATA", id, daqIdx, startIdx, stopIdx);
              if (commandResponse != null && commandResponse.Count == 1)
              {
                var chunkEncodedStr = commandResponse.First();
                chunk = GetDeploymentDataFromChunk(chunkEncodedStr);
                // GetDeploymentDataFromChunk returns null when the CRC trailer is missing,
                // malformed or wrong. The length check then requires whole groups of four encoded
                // characters.
                if (chunk != null && chunk.Length % 4 == 0)
                {
                  // We decode the whole chunk and up to two characters at the end, which are padding.
                  expectedBytes = chunk.Length / 4 * 3;
                  // Example: 12 characters give 9 bytes, or 7 when they end in '=='.
                  // chunkEncodedStr still carries the trailer, but the payload is its prefix, so
                  // index chunk.Length - 1 is the payload's last character.
                  int i = 0;
                  while (chunkEncodedStr[chunk.Length - 1 - i] == '=')
                  {
                    ++i;
                    --expectedBytes;
                  }
                }
                else
                {
                  ++invalidChunkRetries;
                  Log.Warn(String.Format("Invalid deployment data chunk with deployment id = {0}, " +
                                         "start idx = {1}, stop idx = {2}. Chunk error count: {3}", 
                                         id, startIdx, stopIdx, invalidChunkRetries));
                  if (invalidChunkRetries == DEPLOYMENTDATA_CHUNK_RETRIES)
                  {
                    Log.Error(String.Format("Bailing out after receiving {0} consecutive invalid chunks",
                                            DEPLOYMENTDATA_CHUNK_RETRIES));
                    chunk = null;
                    break;
                  }
                  chunk = null;
                }
                // Any reply resets the no-reply count, and a missing reply resets the bad-chunk
                // count further down. Each limit therefore needs an unbroken run of one failure
                // kind.
                chunkRetries = 0;
              }
              else
              {
                ++chunkRetries;
                Log.Warn(String.Format("No deployment data command response with deployment id = {0}, " +
                                       "start idx = {1}, stop idx = {2}. Chunk error count: {3}",
                                       id, startIdx, stopIdx, chunkRetries));
                if (chunkRetries == DEPLOYMENTDATA_CHUNK_RETRIES)
                {
                  Log.Error(String.Format("Bailing out after {0} consecutive incidents of missing command response",
                                          DEPLOYMENTDATA_CHUNK_RETRIES));
                  break;
                }
                invalidChunkRetries = 0;
              }
            }

            // Reached after five failures of one kind or after a cancel. This DAQ is marked failed
            // below, and the outer loop moves on to the next DAQ.
            if (chunk == null)
            {
              // Just stop
              success = false;
              break;
            }

            // Writes the chunk as received, the ASCII bytes of its encoded text, while the
            // counters advance by expectedBytes, the decoded size.
            outStream.Write(chunk, 0, chunk.Length);
            bytesTransferred += (UInt64)expectedBytes;
            startIdx += expectedBytes;
            stopIdx = startIdx + DEPLOYMENTDATA_CHUNKSIZE;

            progressInfoImpl.UpdateTransferred(bytesTransferred);
          }

          // A short DAQ sets failed for the rest of the download; success on its own reflects only
          // the last DAQ.
          if (bytesTransferred >= bytesTotal)
          {
            success = true;
          }
          else
          {
            success = false;
            failed = true;
          }
        }

        return success && !failed;
      });
    }

    /// <summary>
    /// Returns the payload's ASCII bytes when their CRC-16 matches the trailer, otherwise null.
    /// chunk is passed by value here, so stripping the trailer does not change the caller's string.
    /// </summary>
    private byte[] GetDeploymentDataFromChunk(string chunk)
    {
      byte[] result = null;

      var chunkCrc = ExtractDeploymentDataCrc(ref chunk);
      if (chunkCrc != null)
      {
        // Unlike the download protocol, we are not skipping ahead in the chunk
        var bytes = Encoding.ASCII.GetBytes(chunk);
        if (Crc16CCcittCalculator.CalculateChecksum(bytes) == chunkCrc.Value)
        {
          result = bytes;
        }
      }
      return result;
    }

    /// <summary>
    /// Splits a trailer of the form '|0x&lt;hex&gt;|' off the end and returns its value; on any
    /// mismatch it returns null and leaves chunk untouched. Example: for "DATA|0x1A2B|" (length
    /// 12), at i = 6 the character at index 4 is '|', so crcField is "0x1A2B". It parses to 0x1A2B,
    /// and chunk becomes its first 12 - (4 + 4) = 4 characters, "DATA". The 4 covers both bars and
    /// the prefix.
    /// </summary>
    private int? ExtractDeploymentDataCrc(ref string chunk)
    {
      int? result = null;

      if (chunk.EndsWith("|"))
      {
        // Find CRC field which start at most 6 characters to the left and is started by a '|'
        string crcField = null;
        // i runs to at most 6 and the field is i characters long, so it holds at most '0x' plus
        // four hex digits.
        for (int i = 0; i < chunk.Length - 1 && i <= 6; ++i)
        {
          if (chunk[chunk.Length - i - 2] == '|')
          {
            crcField = chunk.Substring(chunk.Length - i - 1, chunk.Length - (chunk.Length - i));
            break;
          }
        }

        // Convert CRC in HEX format to Integer
        if (crcField != null && crcField.StartsWith("0x"))
        {
          crcField = crcField.Substring(2);
          try
          {
            // If the hex text does not parse, the FormatException is swallowed: result stays null
            // and chunk keeps its trailer.
            result = Int32.Parse(crcField, NumberStyles.HexNumber);
            chunk = chunk.Substring(0, chunk.Length - (crcField.Length + 4));
          }
          catch (FormatException) { }
        }
      }
      return result;
    }

    public Task<IList<Int32>> GetDeployments(TaskCompletionHandler<IList<Int32>> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<IList<Int32>> task)
      {
        IList<Int32> result = null;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETDEPLOYMENTS");
        if (commandResult != null && commandResult.Count > 0)
        {
          // Pieces that are not integers are skipped.
          result = SplitIntegers(commandResult[0]);
        }
        return result;
      });
    }

    public Task<bool> DeleteDeployment(int id, TaskCompletionHandler<bool> completionHandler = null)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "DELETEDEPLOYMENT", id) != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<Int32> StartNow(TaskCompletionHandler<Int32> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<Int32> task)
      {
        // -1 signals failure, including a reply with more than one line or one that is not a
        // number; otherwise the result is the device's new deployment id.
        var result = -1;
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "STARTNOW");
        int deploymentId;
        if (commandResult != null && commandResult.Count == 1
            && Int32.TryParse(commandResult[0], out deploymentId))
        {
          result = deploymentId;
        }
        return result;
      });
    }

    public Task<bool> Stop(TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "STOP") != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<bool> EnterPit(TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "ENTERPIT SENNA") != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<bool> LeavePit(TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "LEAVEPIT") != null)
        {
          result = true;
        }
        return result;
      });
    }

    public Task<bool> RequestReboot(TaskCompletionHandler<bool> completionHandler)
    {
      return EnqueueTask(completionHandler, delegate (TaskImpl<bool> task)
      {
        var result = false;
        if (ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "REQUESTREBOOT") != null)
        {
          result = true;
        }
        return result;
      });
    }

    /// <summary>
    /// experimentType is ignored; each call returns a new importer bound to this device.
    /// </summary>
    public IExperimentImporter GetImporter(string experimentType)
    {
      return new LoggerExperimentImporter(this);
    }

    //
    // Inherited from IDevice
    //

    public delegate void StateInfoChangedHandler(DeviceStateInfo stateInfo);
    /// <summary>
    /// Raised on the job thread from RunPeriodic, after lastDeviceStateInfo_ has been updated.
    /// </summary>
    public event StateInfoChangedHandler StateInfoChanged;
    public delegate void TaskCompletionHandler<T>(object sender, DeviceTaskCompletionEventArgs<T> eventArgs);
    public enum ConnectionState { Halted, Idle, Connected, Disconnected };
    /// <summary>
    /// Halted for the placeholder, Idle when built with a port, Connected while the worker runs,
    /// Disconnected after Disconnect. No shown path returns to Idle, so Connect returns false after
    /// a disconnect.
    /// </summary>
    public ConnectionState CurrentConnectionState { get; private set; }
    public DeviceInfo Info
    {
      get
      {
        // Getters take the lock because the job thread replaces these fields while other threads
        // read them.
        lock (monitor_)
        {
          return deviceInfo_;
        }
      }
    }
    public SampleStateInfo SampleInfo
    {
      get
      {
        lock (monitor_)
        {
          return this.sampleStateInfo_;
        }
      }
    }

    /// <summary>
    /// Starts as the state passed to the constructor and is replaced by each poll that publishes.
    /// </summary>
    public DeviceStateInfo LastStateInfo
    {
      get
      {
        lock (monitor_)
        {
          return lastDeviceStateInfo_;
        }
      }
    }

    public bool CanPushCalibrations { get; set; }

    public string ConnectionPort { get; private set; }

    public string DeviceDescription { get; private set; }

    public DeviceType DeviceType { get; set; }

    public long Id { get; set; }

    public bool IsAlive
    {
      // Always true; it does not reflect the connection state.
      get { return true; }
    }

    public String Name { get; set; }

    public IEnumerable<ISensor> Sensors
    {
      get
      {
        return _sensors;
      }
      set
      {
        // Copies into a new list and casts each item to Sensor, so an ISensor of another type
        // throws InvalidCastException here. RunPeriodic's fields-per-sample count follows the new
        // list's size.
        _sensors = value.Select(s => (Sensor)s).ToList();
      }
    }

    public string SerialNumber { get; set; }

    /// <summary>
    /// Subscribes the handlers and returns a snapshot to show before live updates arrive. The first
    /// attach turns recording on with an empty history; later attaches copy what has been recorded
    /// so far. The handlers are invoked while monitor_ is held.
    /// </summary>
    internal IList<CommEntry> AttachToCommStream(
        CommEntryPushHandler pushHandler, CommEntryPopHandler popHandler)
    {
      IList<CommEntry> commEntries = null;

      lock (monitor_)
      {
        CommEntryPushed += pushHandler;
        CommEntryPopped += popHandler;
        if (!isDebuggingEnabled)
        {
          isDebuggingEnabled = true;
          commEntries_ = new List<CommEntry>();
          commEntries = new List<CommEntry>();
        }
        else
        {
          System.Diagnostics.Trace.Assert(commEntries_ != null);
          commEntries = new List<CommEntry>(commEntries_);
        }
        isDebuggingEnabled = true;
      }
      return commEntries;
    }

    /// <summary>
    /// Removes only the handlers; recording goes on until DisableCommDebugging.
    /// </summary>
    internal void DetachFromCommStream(CommEntryPushHandler pushHandler, CommEntryPopHandler popHandler)
    {
      lock (monitor_)
      {
        CommEntryPushed -= pushHandler;
        CommEntryPopped -= popHandler;
      }
    }

    /// <summary>
    /// Its parameters are not used: it drops the whole history and stops recording, but leaves
    /// subscribed handlers attached.
    /// </summary>
    internal void DisableCommDebugging(CommEntryPushHandler pushHandler, CommEntryPopHandler popHandler)
    {
      lock (monitor_)
      {
        commEntries_ = null;
        isDebuggingEnabled = false;
      }
    }

    public void ALoadQueue(IList<ISensor> channelSettings)
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Starts the worker only when the device is Idle, and returns whether it did. The plugins are
    /// registered even when the state check fails.
    /// </summary>
    public bool Connect()
    {
      var result = false;
      lock (monitor_)
      {
        if (CurrentConnectionState == ConnectionState.Idle)
        {
          // The thread starts while the lock is held, so the worker's first DequeueTask waits
          // until Connect releases it.
          jobThread_ = new Thread(JobProc);
          jobThread_.Start();
          CurrentConnectionState = ConnectionState.Connected;
          result = true;
        }
      }

      // Registration happens outside the lock; the returned ids are kept for Disconnect.
      ManagerHolder.Instance.RegisterPlugin(new ActivationContext { Device = this }, devicePlugin, out devicePluginId);
      ManagerHolder.Instance.RegisterPlugin(new ActivationContext { Device = this }, clockPlugin, out clockPluginId);
      ManagerHolder.Instance.RegisterPlugin(new ActivationContext { Device = this }, infoPlugin, out infoPluginId);

      return result;
    }

    /// <summary>
    /// Plugins are unregistered first, whatever the state. Only a Connected device is stopped: the
    /// abort flag is set under the lock, then the worker is joined outside it so the worker can
    /// still take the lock, then queued tasks are failed and the port is closed. In any other state
    /// it returns false.
    /// </summary>
    public bool Disconnect()
    {
      var result = false;
      var join = false;
      clockPlugin.HandleDisconnect();
      ManagerHolder.Instance.UnregisterPlugin(devicePluginId);
      ManagerHolder.Instance.UnregisterPlugin(infoPluginId);
      ManagerHolder.Instance.UnregisterPlugin(clockPluginId);
      infoPluginId = -1;
      clockPluginId = -1;
      devicePluginId = -1;
      lock (monitor_)
      {
        if (CurrentConnectionState == ConnectionState.Connected)
        {
          // A second Disconnect that arrives during the join throws instead of joining again.
          if (isAborting_) throw new InvalidOperationException("Already aborting or aborted");
          join = isAborting_ = true;
        }
      }
      if (join)
      {
        // The worker sees the flag after its current task or poll, or within PERIOD seconds while
        // waiting, since nothing pulses the monitor here.
        jobThread_.Join();
        lock (monitor_)
        {
          CurrentConnectionState = ConnectionState.Disconnected;
          jobThread_ = null;
          isAborting_ = false;
        }
        // Runs without the lock. No task can be added now, because EnqueueTask throws unless the
        // state is Connected; each failed task's handler runs on this thread.
        FailPendingTasks();
        port_.Close();
        result = true;
      }
      return result;
    }

    public int GetBatteryStatus()
    {
      // Fixed values, not read from the device; the polled supply info reaches listeners through
      // StateInfoChanged instead.
      return 100;
    }

    public string GetExtPowerStatus()
    {
      return "External";
    }

    public int GetNumberOfChannels()
    {
      return _sensors.Count;
    }

    public ISensor GetSensor(int channelNr)
    {
      // channelNr is a list index; a value out of range throws ArgumentOutOfRangeException.
      return _sensors[channelNr];
    }

    public int InWord(int portNum)
    {
      throw new NotSupportedException();
    }

    public void OutWord(int portNum, int portVal)
    {
      throw new NotSupportedException();
    }

    public bool SendInitCommand()
    {
      return true;
    }

    public bool StartIOBackground()
    {
      return true;
    }

    public bool StopIOBackground()
    {
      return true;
    }

    public void UpdateChannelSettings(int channel)
    {
    }

    //
    // Private implementation
    //
    private static IList<Int32> SplitIntegers(string aValue)
    {
      var result = new List<Int32>();
      // Example: "1,2,x,4" gives [1, 2, 4]; unparsable pieces, empty ones included, are dropped.
      var splitted = aValue.Split(new Char[] { ',' });
      foreach (var str in splitted)
      {
        int val;
        if (Int32.TryParse(str, out val)) result.Add(val);
      }
      return result;
    }

    private static IList<String> SplitStrings(string aValue)
    {
      var splitted = aValue.Split(new Char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
      return new List<string>(splitted);
    }

    /// <summary>
    /// Reads a 16.16 fixed-point tick: the upper 16 bits are whole seconds and the lower 16 bits
    /// are 1/65536 s, converted to milliseconds. Example: 229376 (0x38000) gives 3 s plus 32768 *
    /// 1000 / 65536 = 500 ms, so 3500. Results lie in 0..65,535,999, so the clock wraps after
    /// 65,536,000 ms. Returns null when the text is not a UInt32.
    /// </summary>
    private static UInt32? ToSteadyTime(string timeS)
    {
      UInt32? result = null;

      UInt32 time;
      if (UInt32.TryParse(timeS, out time))
      {
        UInt16 seconds = (UInt16)(time >> 16);
        UInt32 milliseconds = ((time & 0xFFFF) * (UInt32)1000 / 65536);
        result = seconds * (UInt32)1000 + milliseconds;
      }
      return result;
    }

    /// <summary>
    /// Milliseconds from the last resync tick to value, allowing for one wrap of the 65,536,000 ms
    /// range. Example: targetTime 65,535,000 and value 1,000 give 65,536,000 - 65,535,000 + 1,000 =
    /// 2,000.
    /// </summary>
    private UInt32 ElapsedTargetTime(UInt32 value)
    {
      UInt32 result;
      if (value > targetTime)
      {
        result = value - targetTime;
      }
      else
      {
        result = 65536 * 1000 - targetTime + value;
      }
      return result;
    }

    private bool TryParseDeploymentMeta(string aValue, out DeploymentMeta meta)
    {
      // Only the Created field is read; a missing field or a bad timestamp gives false and null
      // meta.
      meta = null;

      var createdField = ExtractField("Created", aValue);
      if (createdField == null) return false;

      DateTime created;
      if (!TryParseTimestamp(createdField, out created)) return false;

      meta = new DeploymentMeta(created);
      return true;
    }

    private bool TryParseTimestamp(string aValue, out DateTime result)
    {
      var success = false;

      // Exact match with the invariant culture, so the text must be exactly fourteen digits in
      // year-to-second order.
      if (DateTime.TryParseExact(aValue, TIMESTAMP_FORMAT,
            CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
      {
        success = true;
      }

      return success;
    }

    private String Serialize(DateTime aValue)
    {
      return aValue.ToString(TIMESTAMP_FORMAT);
    }

    private String Serialize(SampleStateInfo aValue)
    {
      // Maps each state to the token the device expects; any state not listed yields null.
      String result = null;

      switch (aValue.State)
      {
        case SampleStateInfo.SampleState.VeryHigh:
          result = "VERYHIGH";
          break;
        case SampleStateInfo.SampleState.High:
          result = "HIGH";
          break;
        case SampleStateInfo.SampleState.Middel:
          result = "MIDDEL";
          break;
        case SampleStateInfo.SampleState.Low:
          result = "LOW";
          break;
        case SampleStateInfo.SampleState.VeryLow:
          result = "VERYLOW";
          break;
      }

      return result;
    }

    private String ExtractField(String name, String hayStack)
    {
      // Returns the trimmed text between 'name:' and the next comma; for example, "Id: 3, Created:
      // X ," gives "X" for Created. A field with no comma after it, such as the last one, gives
      // null.
      String result = null;

      String needle = name + ":";
      var start = hayStack.IndexOf(needle);
      if (start != -1)
      {
        var end = hayStack.IndexOf(',', start);
        if (end != -1)
        {
          result = hayStack.Substring(start + needle.Length, end - start - needle.Length).Trim();
        }
      }
      return result;
    }

    private bool IsAborting()
    {
      lock (monitor_) // Note: We are in the job thread context!
      {
        return isAborting_;
      }
    }

    /// <summary>
    /// Takes a task if there is one, otherwise runs a periodic poll. Abort is checked before
    /// running the task, so a task taken during shutdown is never run; it is failed instead.
    /// </summary>
    private void JobProc()
    {
      do
      {
        var itask = DequeueTask();
        if (IsAborting())
        {
          // A task dequeued just as the abort was set is failed here, so its caller is not left
          // waiting in Get.
          if (itask != null) itask.Fail();
          break;
        }
        if (itask != null)
        {
          itask.Run();
        }
        else
        {
          RunPeriodic();
        }
      } while (!IsAborting());
    }

    /// <summary>
    /// One poll pass on the job thread: resync the clock when due, push the latest samples into the
    /// sensors, then read state, supply and storage. A DeviceStateInfo is published only when
    /// state, supply and storage all succeed; a missing or malformed sample reply does not block
    /// it. Failures only skip publishing, and the next pass tries again.
    /// </summary>
    private void RunPeriodic()
    {
      var success = true;

      if (periodicIdx_ % TIME_RESYNC_PERIOD == 0)
      {
        // Periodically synchronize time to avoid divergence
        var commandResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSAMPLETIME");
        if (commandResult != null && commandResult.Count > 0)
        {
          var tim = SteadyClock.Now;
          var tick = ToSteadyTime(commandResult[0]);
          if (tick == null)
          {
            Log.Warn("Unable to get current target time");
            // Returns before periodicIdx_ is incremented, so the next pass retries the resync
            // instead of waiting ten more passes.
            return;
          }
          clientTime = tim;
          targetTime = tick.Value;
        }
      }

      var lastSampleResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETLASTSAMPLE");
      if (lastSampleResult != null && lastSampleResult.Count > 0)
      {
        var fields = lastSampleResult[0].Split(FIELD_SEPS, StringSplitOptions.RemoveEmptyEntries);
        // Each sample is one value per sensor followed by its tick. Example with two sensors:
        // "1.5:2.0:196608:1.6:2.1:229376" is 6 fields at 3 per sample, so 2 samples at 3000 and
        // 3500 ms of device time.
        var fieldsPerSample = _sensors.Count + 1;
        if (fields.Length % fieldsPerSample == 0)
        {
          var numSamples = fields.Length / fieldsPerSample;
          for (int i = 0; i < numSamples; ++i)
          {
            var timeStr = fields[i * fieldsPerSample + _sensors.Count];
            var millis = 0u;
            // A tick that is not a UInt32 skips the whole sample.
            if (!uint.TryParse(timeStr, out millis))
            {
              Log.Debug($"Received invalid signal value: {timeStr}. Ignoring sample");
              continue;
            }
            var time = ToSteadyTime(timeStr);
            if (time == null)
            {
              Log.Debug($"Invalid sample time received: {timeStr}");
              continue;
            }
            var elapsed = ElapsedTargetTime(time.Value);
            // Turns device ticks into host time relative to the last resync.
            var sampleTime = clientTime.AddMilliseconds(elapsed);

            for (int ch = 0; ch < _sensors.Count; ++ch)
            {
              var sensor = _sensors[ch];
              var sensorData = new SensorData();
              sensorData.Time = sampleTime;
              sensorData.ChannelNumber = ch;
              var valStr = fields[i * fieldsPerSample + ch];
              double val = 0;
              // A bad value ends the channel loop for this sample; channels before it have already
              // been buffered.
              if (!double.TryParse(valStr, NumberStyles.Float | NumberStyles.AllowThousands,
                                   CultureInfo.InvariantCulture, out val))
              {
                Log.Debug($"Received invalid signal value: {valStr} for channel {ch}. Ignoring sample");
                break;
              }
              sensorData.Value = val;
              // The shared one-element buffer is overwritten for every value.
              sensorDataBuf[0] = sensorData;
              sensor.AddToBuffer(sensorDataBuf);
            }
          }
        }
        else
        {
          Log.Debug("GETLASTSAMPLE yielded unexpected number of fields");
        }
      }

      // Idle is only a default: a known reply replaces it, and anything else turns success false.
      var stateInfo = DeviceStateInfo.State.Idle;
      if (success)
      {
        var deviceStateResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSTATE");
        if (deviceStateResult != null && deviceStateResult.Count > 0)
        {
          var deviceStateStr = deviceStateResult[0];
          // Any other string counts as a failure and suppresses this pass's notification.
          if (deviceStateStr == "IDLE") { stateInfo = DeviceStateInfo.State.Idle; }
          else if (deviceStateStr == "NOTREADY") { stateInfo = DeviceStateInfo.State.NotReady; }
          else if (deviceStateStr == "STARTED") { stateInfo = DeviceStateInfo.State.Started; }
          else { success = false; }
        }
        else
        {
          success = false;
        }
      }

      SupplyInfo? supplyInfo = null;
      if (success)
      {
        // Refreshed every fifth pass or when nothing is cached; otherwise the cached value is
        // reused without sending a command.
        if ((periodicIdx_ % SUPPLYINFO_UPDATE_PERIOD == 0) || currentSupplyInfo == null)
        {
          var supplyInfoResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSUPPLYINFO");
          if (supplyInfoResult != null && supplyInfoResult.Count > 0)
          {
            // Stays false until fully parsed. The reply must be 'TYPE:STATE:level'; an unknown
            // type skips the state lookup, and an unknown token or a non-integer level leaves
            // success false.
            success = false;
            var supplyInfoFields = supplyInfoResult[0].Split(new char[] { ':' });
            if (supplyInfoFields.Length == 3)
            {
              SupplyType? supplyType = null;
              switch (supplyInfoFields[0])
              {
                case "NA":
                  supplyType = SupplyType.NA;
                  break;
                case "BAT":
                  supplyType = SupplyType.Battery;
                  break;
                case "DC":
                  supplyType = SupplyType.DC;
                  break;
                default:
                  Log.Warn(string.Format("Unrecognized supply type received: {0}", supplyInfoFields[0]));
                  break;
              }
              BatteryState? batteryState = null;
              if (supplyType != null)
              {
                switch (supplyInfoFields[1])
                {
                  case "NA":
                    batteryState = BatteryState.NA;
                    break;
                  case "OK":
                    batteryState = BatteryState.OK;
                    break;
                  case "CRIT":
                    batteryState = BatteryState.Critical;
                    break;
                  case "CHAR":
                    batteryState = BatteryState.Charging;
                    break;
                  case "CHARCOMP":
                    batteryState = BatteryState.ChargingComplete;
                    break;
                  case "LOW":
                    batteryState = BatteryState.Low;
                    break;
                  default:
                    Log.Warn(string.Format("Unrecognized battery state received: {0}", supplyInfoFields[1]));
                    break;
                }
              }
              if (supplyType != null && batteryState != null)
              {
                try
                {
                  var batteryStatusRaw = Int32.Parse(supplyInfoFields[2]);
                  supplyInfo = currentSupplyInfo =
                    new SupplyInfo(supplyType.Value, batteryState.Value, batteryStatusRaw);
                  success = true;
                }
                catch (FormatException)
                {
                  Log.Error(string.Format("Invalid battery level received: {0}", supplyInfoFields[2]));
                }
              }
            }
          }
          else
          {
            success = false;
          }
        }
        else
        {
          System.Diagnostics.Trace.Assert(currentSupplyInfo != null);
          supplyInfo = currentSupplyInfo;
        }
      }

      StorageInfo? storageInfo = null;
      if (success)
      {
        // Refreshed every sixtieth pass or when nothing is cached. The reply must be
        // 'usage:partition' as two integers, or success stays false.
        if ((periodicIdx_ % STORAGEINFO_UPDATE_PERIOD == 0) || currentStorageInfo == null)
        {
          var storageInfoResult = ExecuteCommand(DeviceUtils.COMMAND_TIMEOUT, "GETSTORAGEINFO");
          if (storageInfoResult != null && storageInfoResult.Count > 0)
          {
            success = false;
            var storageInfoFields = storageInfoResult[0].Split(new char[] { ':' });
            if (storageInfoFields.Length == 2)
            {
              try
              {
                var memoryUsage = Int32.Parse(storageInfoFields[0]);
                var memoryPartition = Int32.Parse(storageInfoFields[1]);
                storageInfo = currentStorageInfo = new StorageInfo(memoryUsage, memoryPartition);
                success = true;
              }
              catch (FormatException)
              {
                Log.Error(string.Format("Invalid storage info received: {0}", storageInfoResult[0]));
              }
            }
          }
          else
          {
            success = false;
          }
        }
        else
        {
          System.Diagnostics.Trace.Assert(currentStorageInfo != null);
          storageInfo = currentStorageInfo;
        }
      }

      if (success)
      {
        // When success is still true, supplyInfo and storageInfo were each set by a parse or from
        // a non-null cache, so .Value has a value.
        var info = new DeviceStateInfo(stateInfo, supplyInfo.Value, storageInfo.Value);
        NotifyDeviceInfoChanged(info);
      }

      // Incremented on every pass that reaches the end, failed ones included.
      ++periodicIdx_;
    }

    /// <summary>
    /// Rejects any EnqueueTask call made on the job thread, including calls from completion
    /// handlers that Run invokes there.
    /// </summary>
    private void CheckContext()
    {
      if (jobThread_ != null && Thread.CurrentThread.ManagedThreadId == jobThread_.ManagedThreadId)
      {
        throw new InvalidOperationException("Illegal call from callback context");
      }
    }

    /// <summary>
    /// Waits only when the queue is empty or shutdown is under way, for at most PERIOD seconds;
    /// EnqueueTask's PulseAll ends the wait early. Returns null, meaning run a poll, when the queue
    /// is still empty or an abort is set.
    /// </summary>
    private ITaskImpl DequeueTask()
    {
      ITaskImpl result = null;

      lock (monitor_)
      {
        if (taskQueue_.Count == 0 || IsAborting())
        {
          Monitor.Wait(monitor_, 1000 * PERIOD);
        }
        if (!IsAborting() && taskQueue_.Count != 0)
        {
          result = taskQueue_.Dequeue();
        }
      }

      return result;
    }

    /// <summary>
    /// The task is built before the lock but queued only while Connected; otherwise
    /// InvalidOperationException is thrown and nothing is queued. PulseAll wakes the worker waiting
    /// in DequeueTask.
    /// </summary>
    private Task<T> EnqueueTask<T>(TaskCompletionHandler<T> completionHandler, TypedRunHandler<T> runHandler)
    {
      this.CheckContext();
      var itask = new TaskImpl<T>(this, completionHandler, runHandler);
      lock (monitor_)
      {
        if (CurrentConnectionState != ConnectionState.Connected) throw new InvalidOperationException("Not connected");

        taskQueue_.Enqueue(itask);
        Monitor.PulseAll(monitor_);
      }
      return itask;
    }

    /// <summary>
    /// Fails queued tasks in queue order; their completion handlers run on the calling thread.
    /// </summary>
    private void FailPendingTasks()
    {
      while (taskQueue_.Count != 0)
      {
        taskQueue_.Dequeue().Fail();
      }
    }

    /// <summary>
    /// Variant in which a handler judges the reply and the exchange is recorded in the comm history
    /// as accepted, rejected, or timed out when the reply is null. A null handler throws
    /// ArgumentException.
    /// </summary>
    private bool ExecuteCommand(int timeout, String command, CommandResultHandler commandResultHandler,
        params Object[] args)
    {
      if (commandResultHandler == null)
        throw new ArgumentException("commandResultHandler may not be null");

      var result = false;

      var response = DeviceUtils.ExecuteCommand(port_, timeout, null, command, args);
      if (response != null)
      {
        result = commandResultHandler(response);
        if (result)
        {
          LogAcceptedCommEntry(command, args, response);
        }
        else
        {
          LogRejectedCommEntry(command, args, response);
        }
      }
      else
      {
        LogTimeoutCommEntry(command, args);
      }
      return result;
    }

    /// <summary>
    /// Plain pass-through that records nothing in the comm history; callers treat a null result as
    /// no reply.
    /// </summary>
    private IList<String> ExecuteCommand(int timeout, String command, params Object[] args)
    {
      return DeviceUtils.ExecuteCommand(port_, timeout, null, command, args);
    }

    /// <summary>
    /// The task goes to DeviceUtils as its cancellation token.
    /// </summary>
    private bool ExecuteCommandDumpResponse(ITaskImpl task, Stream outStream, DeviceUtils.ProgressHandler progressHandler,
        UInt64 bytesTotal, int timeout, String command, params Object[] args)
    {
      var result = false;

      result = DeviceUtils.ExecuteCommandDumpResponse(port_, outStream, progressHandler, bytesTotal,
          task, command, args);

      return result;
    }

    private event CommEntryPushHandler CommEntryPushed;
    private event CommEntryPopHandler CommEntryPopped;

    private void LogAcceptedCommEntry(String command, Object[] args, IList<String> response)
    {
      lock (monitor_)
      {
        if (isDebuggingEnabled)
        {
          PushCommEntry(new CommEntry(SteadyClock.Now, command, CommEntryResponseStatus.ResponseAccepted,
              response));
        }
      }
    }

    /// <summary>
    /// Recorded with status RequestAccepted and no response text, unlike the accepted case.
    /// </summary>
    private void LogRejectedCommEntry(String command, Object[] args, IList<String> response)
    {
      lock (monitor_)
      {
        if (isDebuggingEnabled)
        {
          PushCommEntry(new CommEntry(SteadyClock.Now, command, CommEntryResponseStatus.RequestAccepted,
              null));
        }
      }
    }

    private void LogTimeoutCommEntry(String command, Object[] args)
    {
      lock (monitor_)
      {
        if (isDebuggingEnabled)
        {
          PushCommEntry(new CommEntry(SteadyClock.Now, command, CommEntryResponseStatus.Timeout, null));
        }
      }
    }

    /// <summary>
    /// Must be called with monitor_ held and recording on. At 300 entries Popped fires before the
    /// oldest entry is removed, so listeners can keep their copy in step; handlers run under the
    /// lock.
    /// </summary>
    private void PushCommEntry(CommEntry entry)
    {
      System.Diagnostics.Trace.Assert(Monitor.IsEntered(monitor_));
      System.Diagnostics.Trace.Assert(isDebuggingEnabled);
      System.Diagnostics.Trace.Assert(commEntries_ != null);

      if (commEntries_.Count == COMMENTRY_HISTORY_DEPTH)
      {
        CommEntryPopped?.Invoke();
        commEntries_.RemoveAt(0);
      }
      commEntries_.Add(entry);
      CommEntryPushed?.Invoke(entry);
    }

    /// <summary>
    /// The lock covers only the store; the event is raised after it is released.
    /// </summary>
    private void NotifyDeviceInfoChanged(DeviceStateInfo info)
    {
      lock (monitor_)
      {
        lastDeviceStateInfo_ = info;
      }
      StateInfoChanged?.Invoke(info);
    }

    /// <summary>
    /// What the worker needs from a queued task whatever its result type; the cancellation token
    /// part is what DeviceUtils receives during dumps.
    /// </summary>
    interface ITaskImpl : DeviceUtils.ICancellationToken
    {
      void Run();
      void Fail();
    }
  }
}
