// Stand-in for the IDS peak camera SDK for .NET (peak.core): device descriptors, the opened
// device, its node map and its data stream. The stream fills queued buffers with gradient frames
// from the simulated camera while both the stream and the camera's acquisition are started.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using peak.core.nodes;

namespace peak.core
{
    public enum DeviceAccessType
    {
        Control
    }

    public enum AcquisitionStopMode
    {
        Default
    }

    public enum DataStreamFlushMode
    {
        DiscardAll
    }

    public class DeviceDescriptor
    {
        private readonly SimulatedCamera _camera;
        private bool _isOpen;

        internal DeviceDescriptor(SimulatedCamera camera)
        {
            _camera = camera;
        }

        public string ModelName()
        {
            return "Simulated camera";
        }

        public InterfaceDescriptor ParentInterface()
        {
            return new InterfaceDescriptor();
        }

        public bool IsOpenable()
        {
            return !_isOpen && Library.IsInitialized;
        }

        public Device OpenDevice(DeviceAccessType accessType)
        {
            if (!IsOpenable()) throw new InvalidOperationException("The device can't be opened.");
            _isOpen = true;
            return new Device(_camera);
        }
    }

    public class InterfaceDescriptor
    {
        public string DisplayName()
        {
            return "Simulated interface";
        }

        public SystemDescriptor ParentSystem()
        {
            return new SystemDescriptor();
        }
    }

    public class SystemDescriptor
    {
        public string DisplayName()
        {
            return "Simulated system";
        }

        public string Version()
        {
            return "1.0";
        }
    }

    public class Device
    {
        private readonly SimulatedCamera _camera;

        internal Device(SimulatedCamera camera)
        {
            _camera = camera;
        }

        public RemoteDevice RemoteDevice()
        {
            return new RemoteDevice(_camera.NodeMap);
        }

        public std.DataStreamDescriptorCollection DataStreams()
        {
            return new std.DataStreamDescriptorCollection { new DataStreamDescriptor(_camera) };
        }
    }

    public class RemoteDevice
    {
        private readonly NodeMap _nodeMap;

        internal RemoteDevice(NodeMap nodeMap)
        {
            _nodeMap = nodeMap;
        }

        public List<NodeMap> NodeMaps()
        {
            return new List<NodeMap> { _nodeMap };
        }
    }

    public class NodeMap
    {
        private readonly Dictionary<string, Node> _nodes;

        internal NodeMap(Dictionary<string, Node> nodes)
        {
            _nodes = nodes;
        }

        /// <summary>
        /// Throws when there is no node of that name and type.
        /// </summary>
        public T FindNode<T>(string name) where T : Node
        {
            return (T)_nodes[name];
        }
    }

    public class DataStreamDescriptor
    {
        private readonly SimulatedCamera _camera;

        internal DataStreamDescriptor(SimulatedCamera camera)
        {
            _camera = camera;
        }

        public DataStream OpenDataStream()
        {
            return new DataStream(_camera);
        }
    }

    public class DataStream
    {
        private readonly SimulatedCamera _camera;
        private readonly List<Buffer> _announced = new List<Buffer>();
        private readonly Queue<Buffer> _queued = new Queue<Buffer>();
        private bool _started;
        private bool _killed;

        internal DataStream(SimulatedCamera camera)
        {
            _camera = camera;
        }

        /// <summary>
        /// This stub always returns 3, whereas the SDK reports the minimum that the stream's
        /// producer requires.
        /// </summary>
        public uint NumBuffersAnnouncedMinRequired()
        {
            return 3;
        }

        /// <summary>
        /// This stub ignores userPtr, whereas the SDK keeps it with the buffer for the caller to
        /// read back.
        /// </summary>
        public Buffer AllocAndAnnounceBuffer(uint size, IntPtr userPtr)
        {
            var buffer = new Buffer(size);
            lock (_queued) _announced.Add(buffer);
            return buffer;
        }

        public void QueueBuffer(Buffer buffer)
        {
            lock (_queued) _queued.Enqueue(buffer);
        }

        public List<Buffer> AnnouncedBuffers()
        {
            lock (_queued) return new List<Buffer>(_announced);
        }

        public void RevokeBuffer(Buffer buffer)
        {
            lock (_queued) _announced.Remove(buffer);
        }

        public void StartAcquisition()
        {
            lock (_queued) _started = true;
        }

        public void StopAcquisition(AcquisitionStopMode stopMode)
        {
            lock (_queued) _started = false;
        }

        public void Flush(DataStreamFlushMode flushMode)
        {
            lock (_queued) _queued.Clear();
        }

        /// <summary>
        /// Makes the current or next WaitForFinishedBuffer throw.
        /// </summary>
        public void KillWait()
        {
            lock (_queued) _killed = true;
        }

        /// <summary>
        /// Returns the oldest queued buffer once a frame has been drawn into it, one frame per
        /// exposure time (at least 50 ms).
        /// </summary>
        public Buffer WaitForFinishedBuffer(uint timeoutMs)
        {
            var deadline = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            while (true)
            {
                Thread.Sleep(_camera.FramePeriodMs());
                lock (_queued)
                {
                    if (_killed)
                    {
                        _killed = false;
                        throw new OperationCanceledException("The wait was killed.");
                    }
                    if (_started && _camera.Acquiring && _queued.Count > 0)
                    {
                        var buffer = _queued.Dequeue();
                        _camera.Draw(buffer);
                        return buffer;
                    }
                }
                if (DateTime.UtcNow > deadline) throw new TimeoutException("No buffer was finished in time.");
            }
        }
    }

    /// <summary>
    /// A frame buffer: Width x Height pixels of 32-bit BGRA. Its memory lives as long as the buffer
    /// object, so a revoked buffer still being read stays valid.
    /// </summary>
    public class Buffer
    {
        private readonly IntPtr _basePtr;
        private readonly uint _size;

        internal Buffer(uint size)
        {
            _size = size;
            _basePtr = Marshal.AllocHGlobal((int)size);
        }

        ~Buffer()
        {
            Marshal.FreeHGlobal(_basePtr);
        }

        public IntPtr BasePtr()
        {
            return _basePtr;
        }

        public ulong Size()
        {
            return _size;
        }

        /// <summary>
        /// This stub always reports 640 by 480, even before a frame is drawn, whereas the SDK gives
        /// the size of the image delivered into the buffer.
        /// </summary>
        public ulong Width()
        {
            return SimulatedCamera.Width;
        }

        public ulong Height()
        {
            return SimulatedCamera.Height;
        }
    }
}
