using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using MultimeterBoard;

namespace Suite.Device.Multimeter.Wrapper
{
    public class MDevice : IDisposable
    {
        private int _numberOfChannels;
        private unsafe short* _gainArray;
        private unsafe short* _chanArray;
        private int _serialNumber;
        private int _boardNumber;
        // Sensors per MultiMeter are 6 so, array size should be of maximum 6. 
        int MaxSensorCount = 6; //this is intentionally kept as int variable instead of const to provide compiler choice of optimization.
        // Gains per MultiMeter are 6 so, array size should be of maximum 6.
        int NumberOfGains = 6;//this is intentionally kept as int variable instead of const to provide compiler choice of optimization.
        IList<MultimeterChannelSettings> _channelSettings;
        public unsafe MDevice(int NumberOfChannels, int SerialNumber, int boardNumber)
        {
            _numberOfChannels = NumberOfChannels;
            _serialNumber = SerialNumber;
            _channelSettings = new List<MultimeterChannelSettings>();
            _boardNumber = boardNumber;

            // Each gain code is a two-byte short, so 4 channels request 8 bytes; a negative count
            // requests uint.MaxValue instead.
            this._gainArray = (short*)Module1.AllocateMemory(_numberOfChannels >= 0 ? (uint)_numberOfChannels * 2u : uint.MaxValue);//this array is per channel so, its length is same as " _numberOfChannels "
            this._chanArray = (short*)Module1.AllocateMemory(MaxSensorCount >= 0 ? (uint)MaxSensorCount * 2u : uint.MaxValue);//this array is per sensor so, its length is same as " MaxSensorCount"

            //Initialize _chanArray with sequential channel indices.
            for (int j = 0; (j < (MaxSensorCount)); j = (j + 1))
            {
                // Channel indices run 0 to 5, one per sensor slot.
                _chanArray[j] = checked((short)(j));
            }
            // Keeps this object reachable until the native allocations above are complete.
            GC.KeepAlive(this);
        }
        private unsafe void DeleteMembers()
        {
            if (_gainArray != null)
            {
                Module1.delete(_gainArray);
                _gainArray = null;
            }
            if (_chanArray != null)
            {
                Module1.delete(_chanArray);
                _chanArray = null;
            }
            GC.KeepAlive(this);
        }
        public int GetNumberOfChannels()
        {
            return _numberOfChannels;
        }
        public int GetSerialNumber()
        {
            return _serialNumber;
        }
        public MultimeterChannelSettings GetChannelSettings(int channelNumber)
        {
            // Throws if channelNumber is out of range; the list is empty until SetChannelSettings
            // is called.
            return _channelSettings[channelNumber];
        }
        public void SetChannelSettings(IList<MultimeterChannelSettings> channelSettings)
        {
            // Stores the caller's list itself, so later changes to it show through here.
            _channelSettings = channelSettings;
        }
        public int GetBoardNumber()
        {
            return this._boardNumber;
        }

        //-------------------------------------------------------------------------
        unsafe public void SetAdcGain(IList<int> gainArray)
        {
            // gainArray needs at least _numberOfChannels entries. Ranges other than 1000, 2000,
            // 5000 or 10000 leave that channel's previous gain code unchanged.
            for (int j = 0; j < (_numberOfChannels); j = (j + 1))
            {
                if (gainArray[j] == 1000)
                {
                    _gainArray[j] = 4;
                }
                else if (gainArray[j] == 2000)
                {
                    _gainArray[j] = 14;
                }
                else if (gainArray[j] == 5000)
                {
                    _gainArray[j] = 0;
                }
                else if (gainArray[j] == 10000)
                {
                    _gainArray[j] = 1;
                }
            }
        }
        /// <summary>
        /// Points into native memory that Dispose frees; do not use it after disposal.
        /// </summary>
        public unsafe short* GetAdcGain()
        {
            return _gainArray;
        }
        public unsafe short* GetChannelArray()
        {
            return _chanArray;
        }
        protected virtual void Dispose( Boolean disposing)//requirement FxCop message (VS 2012)
        {
            if (disposing)
            {
                // Native buffers are freed only on this path, so they are released only by an
                // explicit Dispose.
                DeleteMembers();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

    }

    public  class MultimeterWrapper : IDisposable
    {
        private IList<MDevice> _devices;
        private unsafe MultimeterWrapperAttributes* _impl;
        private bool _isConnected;
        private static bool isLowerLevelInitialized_ = false;//maintain only one instance of initLower during complete life cycle of this process.
        private const int ScanRate = 1000;

        public unsafe MultimeterWrapper()
        {
            _devices = new List<MDevice>();
            _impl = (MultimeterWrapperAttributes*)Module1.AllocateMemory((uint)sizeof(MultimeterWrapperAttributes));
            _impl->_chanSettings = (ScanSettings*)Module1.AllocateMemory((uint)sizeof(ScanSettings));
            if (!isLowerLevelInitialized_)
            {
                BoardLibrary.Initialize();
                isLowerLevelInitialized_ = true;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// One MDevice per board the library finds, with the sensor and pre-amplifier each channel
        /// reports.
        /// </summary>
        public IEnumerable<MDevice> FindDevices()
        {
            _devices = new List<MDevice>();
            for (int board = 0; board < BoardLibrary.GetBoardCount(); board++)
            {
                var device = new MDevice(BoardLibrary.GetChannelCount(board), BoardLibrary.GetSerialNumber(board), board);
                var settings = new List<MultimeterChannelSettings>();
                for (int channel = 0; channel < device.GetNumberOfChannels(); channel++)
                {
                    BoardLibrary.GetChannelId(board, channel, out int sensor, out int preAmp);
                    settings.Add(new MultimeterChannelSettings { Sensor = sensor, PreAmp = preAmp, ChannelNumber = channel });
                }
                device.SetChannelSettings(settings);
                _devices.Add(device);
            }
            return _devices;
        }

        /// <summary>
        /// Loads the device's channels with their gain codes and starts the board's continuous scan;
        /// 0 when it runs, else the library's error code (-1 for an unknown serial number).
        /// </summary>
        public unsafe int StartStreaming(int serial)
        {
            MDevice device = _devices.FirstOrDefault(d => d.GetSerialNumber() == serial);
            if (device == null)
            {
                return -1;
            }
            int board = device.GetBoardNumber();
            int result = BoardLibrary.ALoadQueue(board, device.GetChannelArray(), device.GetAdcGain(), device.GetNumberOfChannels());
            if (result == BoardLibrary.NoError)
            {
                _impl->_chanSettings->FirstChannel = 0;
                _impl->_chanSettings->Rate = ScanRate;
                result = BoardLibrary.StartScan(board, ScanRate);
            }
            _isConnected = result == BoardLibrary.NoError;
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Mean of the channel's newest samples over averagePeriod seconds (at most maxPeriod), in mV
        /// of the bipolar range; NaN while the board does not stream.
        /// </summary>
        public unsafe double GetLastValue(double maxPeriod, double averagePeriod, int channel, int board, int rangeMilliVolts)
        {
            if (BoardLibrary.GetStatus(board, out long scanCount) != BoardLibrary.NoError || scanCount == 0)
            {
                return double.NaN;
            }
            long scans = Math.Max(1, Math.Min(scanCount, (long)Math.Round(Math.Min(averagePeriod, maxPeriod) * _impl->_chanSettings->Rate)));
            double sum = 0;
            for (long scan = scanCount - scans; scan < scanCount; scan++)
            {
                sum += BoardLibrary.ReadSample(board, scan, channel - _impl->_chanSettings->FirstChannel);
            }
            GC.KeepAlive(this);
            return (sum / scans / 32768.0 - 1.0) * rangeMilliVolts;
        }

        private unsafe void DeleteMembers()
        {
            // The channel settings are reached through _impl, so they must be freed before _impl
            // itself is deleted.
            var m = _impl;
            if ((m != null))
            {
                Module1.delete(m->_chanSettings, 8u);
                Module1.DestroyAttributes(m);
                Module1.delete(m, 52u);
                _impl = null;
            }
            GC.KeepAlive(this);
        }

        public void  StopStreaming()
        {
            _isConnected = false;
            Module1.disconnectDevices();

            GC.KeepAlive(this);
        }
        protected virtual void Dispose( Boolean disposing)//requirement FxCop message (VS 2012)
        {
            if (disposing)
            {
                DeleteMembers();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
