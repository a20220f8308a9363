// Stand-in for the IDS peak camera SDK for .NET: the simulated camera behind the device, with the
// GenICam nodes the code uses (exposure in microseconds, per-channel gain, user set, acquisition
// start/stop, payload size, parameter lock, the six-digit user id an AxioCam carries) and the frames
// it draws from them.
using System;
using System.Collections.Generic;
using CameraSimulation;
using peak.core.nodes;

namespace peak.core
{
    internal class SimulatedCamera
    {
        internal const int Width = 640;
        internal const int Height = 480;
        private const double DefaultExposureUs = 10000;
        private readonly Dictionary<string, double> _gains = new Dictionary<string, double>();
        private double _exposureUs = DefaultExposureUs;
        private long _parametersLocked;

        internal SimulatedCamera()
        {
            var gainSelector = new EnumerationNode("DigitalRed", "DigitalGreen", "DigitalBlue");
            LoadDefaults();
            NodeMap = new NodeMap(new Dictionary<string, Node>
            {
                ["ExposureTime"] = new FloatNode(20, 2000000, 1, () => _exposureUs, value => _exposureUs = value),
                ["GainSelector"] = gainSelector,
                ["Gain"] = new FloatNode(1, 8, 0.01, () => _gains[gainSelector.Current], value => _gains[gainSelector.Current] = value),
                ["UserSetSelector"] = new EnumerationNode("Default"),
                ["UserSetLoad"] = new CommandNode(LoadDefaults),
                ["AcquisitionStart"] = new CommandNode(() => Acquiring = true),
                ["AcquisitionStop"] = new CommandNode(() => Acquiring = false),
                ["PayloadSize"] = new IntegerNode(() => Width * Height * 4, null),
                ["TLParamsLocked"] = new IntegerNode(() => _parametersLocked, value => _parametersLocked = value),
                ["DeviceUserID"] = new StringNode("105001")
            });
        }

        internal NodeMap NodeMap { get; }
        internal bool Acquiring { get; private set; }

        internal int FramePeriodMs()
        {
            return (int)Math.Max(50, _exposureUs / 1000);
        }

        internal void Draw(Buffer buffer)
        {
            if (buffer.Size() < Width * Height * 4) throw new InvalidOperationException("The buffer is smaller than the payload.");
            GradientImage.Render(buffer.BasePtr(), Width, Height, _exposureUs / DefaultExposureUs, _gains["DigitalRed"], _gains["DigitalGreen"], _gains["DigitalBlue"]);
        }

        /// <summary>
        /// The Default user set: 10 ms exposure and unit gains.
        /// </summary>
        private void LoadDefaults()
        {
            _exposureUs = DefaultExposureUs;
            _gains["DigitalRed"] = _gains["DigitalGreen"] = _gains["DigitalBlue"] = 1;
        }
    }
}
