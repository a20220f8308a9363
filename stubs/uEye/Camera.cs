// Stand-in for the uEye camera SDK for .NET: uEye.Camera drives one simulated camera. Once it is
// opened (Init) and has image memory (Memory.Allocate, Memory.Sequence.Add), Acquisition.Capture
// draws a gradient frame into the next unlocked memory at the frame rate the exposure allows and
// raises EventFrame. Its 64 bytes of persistent memory start blank, as on an unwritten camera.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using CameraSimulation;
using uEye.Types;

namespace uEye
{
    public class Camera
    {
        internal const int SimulatedDeviceId = 1;
        private const int Width = 640;
        private const int Height = 480;
        private static readonly object DeviceLock = new object();
        private static readonly byte[] StoredMemory = new byte[64];
        private static Camera _owner;

        public Camera()
        {
            PersistentMemory = new PersistentMemoryAccess();
            Acquisition = new AcquisitionControl(this);
            Timing = new TimingFeatures();
            Color = new ColorFeatures();
            AutoFeatures = new AutoFeatureControl();
            Display = new DisplayFeatures();
            Memory = new MemoryControl(this);
        }

        public event EventHandler EventFrame;
        /// <summary>
        /// This stub only ever raises EventFrame; its plug, unplug, reconnect, remove and
        /// auto-feature events never fire, whereas the SDK raises them when the driver reports such
        /// a change.
        /// </summary>
        public event EventHandler EventDevicePluggedIn;
        public event EventHandler EventDeviceUnPlugged;
        public event EventHandler EventDeviceReconnect;
        public event EventHandler EventDeviceRemove;
        public event EventHandler EventAutoBrightnessFinished;
        public event EventHandler EventAutoFocusFinished;

        public bool IsOpened { get; private set; }
        public PersistentMemoryAccess PersistentMemory { get; }
        public AcquisitionControl Acquisition { get; }
        public TimingFeatures Timing { get; }
        public ColorFeatures Color { get; }
        public AutoFeatureControl AutoFeatures { get; }
        public DisplayFeatures Display { get; }
        public MemoryControl Memory { get; }

        /// <summary>
        /// Opens the simulated camera, by device id when the UseDeviceId flag is set; 0 takes the
        /// first camera. Fails while another Camera holds it open.
        /// </summary>
        public Defines.Status Init(int cameraId)
        {
            var id = cameraId & ~(int)Defines.DeviceEnumeration.UseDeviceId;
            lock (DeviceLock)
            {
                if (_owner != null || (id != 0 && id != SimulatedDeviceId)) return Defines.Status.NoSuccess;
                _owner = this;
            }
            IsOpened = true;
            return Defines.Status.Success;
        }

        public Defines.Status Exit()
        {
            if (!IsOpened) return Defines.Status.NoSuccess;
            Acquisition.Stop();
            Memory.FreeAll();
            IsOpened = false;
            lock (DeviceLock) _owner = null;
            return Defines.Status.Success;
        }

        public class PersistentMemoryAccess
        {
            public Defines.Status Read(out byte[] data, int offset)
            {
                data = new byte[StoredMemory.Length - offset];
                Array.Copy(StoredMemory, offset, data, 0, data.Length);
                return Defines.Status.Success;
            }
        }

        public class AcquisitionControl
        {
            private readonly Camera _camera;
            private volatile bool _running;

            internal AcquisitionControl(Camera camera)
            {
                _camera = camera;
            }

            public Defines.Status Capture()
            {
                if (!_camera.IsOpened || _running) return Defines.Status.NoSuccess;
                _running = true;
                new Thread(() =>
                {
                    while (_running)
                    {
                        _camera.Timing.Exposure.Get(out var exposure);
                        Thread.Sleep((int)Math.Max(50, exposure));
                        if (_running && _camera.Memory.DrawFrame()) _camera.EventFrame?.Invoke(_camera, EventArgs.Empty);
                    }
                }) { IsBackground = true }.Start();
                return Defines.Status.Success;
            }

            public Defines.Status Stop()
            {
                _running = false;
                return Defines.Status.Success;
            }
        }

        public class TimingFeatures
        {
            /// <summary>Exposure in milliseconds.</summary>
            public Setting<double> Exposure { get; } = new Setting<double>(10, 0.1, 1000, 0.1);
        }

        public class ColorFeatures
        {
            /// <summary>Colour temperature in kelvin.</summary>
            public Setting<uint> Temperature { get; } = new Setting<uint>(5000, 2500, 10000, 100);
        }

        public class Setting<T> where T : IComparable<T>
        {
            private readonly Range<T> _range;
            private T _value;

            internal Setting(T value, T minimum, T maximum, T increment)
            {
                _value = value;
                _range = new Range<T>(minimum, maximum, increment);
            }

            /// <summary>
            /// Values outside the range are set to the nearest limit.
            /// </summary>
            public Defines.Status Set(T value)
            {
                _value = value.CompareTo(_range.Minimum) < 0 ? _range.Minimum : value.CompareTo(_range.Maximum) > 0 ? _range.Maximum : value;
                return Defines.Status.Success;
            }

            public Defines.Status Get(out T value)
            {
                value = _value;
                return Defines.Status.Success;
            }

            public Defines.Status GetRange(out T minimum, out T maximum, out T increment)
            {
                minimum = _range.Minimum;
                maximum = _range.Maximum;
                increment = _range.Increment;
                return Defines.Status.Success;
            }

            public Defines.Status GetRange(out Range<T> range)
            {
                range = _range;
                return Defines.Status.Success;
            }
        }

        public class AutoFeatureControl
        {
            public SoftwareAutoFeatures Software { get; } = new SoftwareAutoFeatures();
        }

        public class SoftwareAutoFeatures
        {
            public WhiteBalanceControl WhiteBalance { get; } = new WhiteBalanceControl();
        }

        public class WhiteBalanceControl
        {
            private Defines.Whitebalance.Type _type;

            public Defines.Status SetType(Defines.Whitebalance.Type type)
            {
                _type = type;
                return Defines.Status.Success;
            }
        }

        public class DisplayFeatures
        {
            public DisplayModeControl Mode { get; } = new DisplayModeControl();
        }

        public class DisplayModeControl
        {
            private Defines.DisplayMode _mode = Defines.DisplayMode.DiB;

            /// <summary>
            /// This stub always reports DiB, since nothing can change the mode, whereas the SDK
            /// reports the display mode currently set on the camera.
            /// </summary>
            public Defines.Status Get(out Defines.DisplayMode mode)
            {
                mode = _mode;
                return Defines.Status.Success;
            }
        }

        public class MemoryControl
        {
            private readonly Camera _camera;
            private readonly Dictionary<int, Bitmap> _images = new Dictionary<int, Bitmap>();
            private readonly HashSet<int> _locked = new HashSet<int>();
            private int _nextId = 1;
            private int _activeId;
            private int _lastId;

            internal MemoryControl(Camera camera)
            {
                _camera = camera;
                Sequence = new SequenceControl(this);
            }

            public SequenceControl Sequence { get; }

            public Defines.Status Allocate(out int memoryId, bool setAsActive)
            {
                lock (_images)
                {
                    memoryId = _nextId++;
                    _images[memoryId] = new Bitmap(Width, Height, PixelFormat.Format32bppRgb);
                    if (setAsActive) _activeId = memoryId;
                }
                return Defines.Status.Success;
            }

            public Defines.Status GetLast(out int memoryId)
            {
                memoryId = _lastId;
                return memoryId != 0 ? Defines.Status.Success : Defines.Status.NoSuccess;
            }

            /// <summary>
            /// Hands out a copy, so the memory can take the next frame.
            /// </summary>
            public Defines.Status ToBitmap(int memoryId, out Bitmap bitmap)
            {
                lock (_images)
                {
                    bitmap = _images.TryGetValue(memoryId, out var image) ? new Bitmap(image) : null;
                }
                return bitmap != null ? Defines.Status.Success : Defines.Status.NoSuccess;
            }

            public Defines.Status Lock(int memoryId)
            {
                lock (_images) return _images.ContainsKey(memoryId) && _locked.Add(memoryId) ? Defines.Status.Success : Defines.Status.NoSuccess;
            }

            public Defines.Status Unlock(int memoryId)
            {
                lock (_images) return _locked.Remove(memoryId) ? Defines.Status.Success : Defines.Status.NoSuccess;
            }

            internal bool Contains(int memoryId)
            {
                lock (_images) return _images.ContainsKey(memoryId);
            }

            internal void FreeAll()
            {
                lock (_images)
                {
                    foreach (var image in _images.Values) image.Dispose();
                    _images.Clear();
                    _locked.Clear();
                    Sequence.Ids.Clear();
                    _activeId = _lastId = 0;
                }
            }

            /// <summary>
            /// Draws a frame into the sequence memory after the last one, or into the active
            /// memory when there is no sequence; locked memories are skipped. False when no memory
            /// can take it.
            /// </summary>
            internal bool DrawFrame()
            {
                _camera.Timing.Exposure.Get(out var exposure);
                _camera.Color.Temperature.Get(out var temperature);
                lock (_images)
                {
                    var ids = Sequence.Ids.Count > 0 ? Sequence.Ids : new List<int> { _activeId };
                    var start = ids.IndexOf(_lastId);
                    for (var i = 1; i <= ids.Count; i++)
                    {
                        var id = ids[(start + i + ids.Count) % ids.Count];
                        if (_locked.Contains(id) || !_images.TryGetValue(id, out var image)) continue;
                        var data = image.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
                        GradientImage.Render(data.Scan0, Width, Height, exposure / 10, temperature / 6500.0, 1, 6500.0 / temperature);
                        image.UnlockBits(data);
                        _lastId = id;
                        return true;
                    }
                    return false;
                }
            }
        }

        public class SequenceControl
        {
            private readonly MemoryControl _memory;
            internal readonly List<int> Ids = new List<int>();

            internal SequenceControl(MemoryControl memory)
            {
                _memory = memory;
            }

            public Defines.Status Add(int memoryId)
            {
                if (!_memory.Contains(memoryId)) return Defines.Status.NoSuccess;
                Ids.Add(memoryId);
                return Defines.Status.Success;
            }
        }
    }
}
