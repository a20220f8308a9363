// Stand-in for the IDS peak camera SDK for .NET: the library and its device manager, which finds
// one simulated camera. Closing the library releases every device it opened.
using System;
using System.Collections.Generic;
using peak.core;

namespace peak
{
    public static class Library
    {
        internal static bool IsInitialized { get; private set; }

        public static void Initialize()
        {
            IsInitialized = true;
        }

        public static void Close()
        {
            IsInitialized = false;
            DeviceManager.Instance().Release();
        }
    }

    public class DeviceManager
    {
        private static readonly DeviceManager TheInstance = new DeviceManager();
        private readonly List<DeviceDescriptor> _devices = new List<DeviceDescriptor>();

        public static DeviceManager Instance()
        {
            return TheInstance;
        }

        /// <summary>
        /// Looks for devices; needs the library initialized.
        /// </summary>
        public void Update()
        {
            if (!Library.IsInitialized) throw new InvalidOperationException("The peak library is not initialized.");
            lock (_devices)
            {
                if (_devices.Count == 0) _devices.Add(new DeviceDescriptor(new SimulatedCamera()));
            }
        }

        /// <summary>
        /// The devices found by the last Update since the library was initialized.
        /// </summary>
        public List<DeviceDescriptor> Devices()
        {
            lock (_devices) return new List<DeviceDescriptor>(_devices);
        }

        internal void Release()
        {
            lock (_devices) _devices.Clear();
        }
    }
}

namespace std
{
    public class DataStreamDescriptorCollection : List<DataStreamDescriptor>
    {
    }
}
