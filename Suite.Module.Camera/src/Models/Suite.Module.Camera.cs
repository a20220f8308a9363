/*
 * Gives the camera module one surface, IUniCam, over two kinds of camera: AxioCam105R2 drives a
 * GenICam device through the peak library, and uEyeUniCam wraps a uEye camera. For AxioCam105R2,
 * the constructor runs Initialize, which creates the acquisition worker and its thread and then
 * calls OpenDevice; OpenDevice opens the first openable device, allocates stream buffers and hands
 * the stream to the worker. After StartCapture starts that thread, worker frames reach
 * acquisitionWorker_ImageReceived, which converts them into LatestFrame and raises EventFrame. For
 * uEyeUniCam, the camera's own frame event drives UpdateLatestFrame, which pulls the newest image
 * memory. Callers use UseWhiteBalanceRGB to choose between per-channel gains and a color
 * temperature; the remaining interfaces, connection info classes and enums describe detection,
 * storage and settings around these cameras.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Suite.Module.Camera.Models.Interfaces;

namespace Suite.Module.Camera.Models
{
    /// <summary>
    /// Opens one camera through the peak library in its constructor and exposes exposure, RGB gain
    /// and frame access. The gain and exposure members read and write GenICam nodes on the remote
    /// device's first node map, so they need a successful OpenDevice first.
    /// </summary>
    public class AxioCam105R2 : Interfaces.IUniCam
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Set by OpenDevice to the first openable device; every gain and exposure method
        /// dereferences it, so calling those methods before a successful open throws.
        /// </summary>
        private peak.core.Device device;
        /// <summary>
        /// First data stream of the device. OpenDevice announces and queues its buffers and passes
        /// it to the worker; CloseDevice stops it and revokes them.
        /// </summary>
        private peak.core.DataStream dataStream;
        /// <summary>
        /// Node map cached by OpenDevice and used by CloseDevice to write TLParamsLocked; the other
        /// methods fetch the node map afresh from device.
        /// </summary>
        private peak.core.NodeMap nodeMapRemoteDevice;
        /// <summary>
        /// Replaced with a new instance on every Initialize, which also subscribes
        /// acquisitionWorker_ImageReceived to it.
        /// </summary>
        private AcquisitionWorker acquisitionWorker;
        /// <summary>
        /// Runs the worker's Start method. StartCapture starts it, after building a fresh one
        /// through Initialize when the previous one has stopped.
        /// </summary>
        private Thread acquisitionThread;
        /// <summary>
        /// Cleared by Exit and StopCapture and returned by IsActive().
        /// </summary>
        private bool isActive;
        /// <summary>
        /// Records whether OpenDevice succeeded. StartCapture reruns Initialize while it is false,
        /// and CloseDevice clears it once TLParamsLocked is written.
        /// </summary>
        private bool isOpen;
        /// <summary>
        /// Used only as the target of the device event accessors below.
        /// </summary>
        private uEye.Camera _uEyeCamera = new uEye.Camera();
        /// <summary>
        /// _red, _green and _blue cache the channel gains as last read back from the camera's Gain
        /// node; the Red, Green and Blue setters, SetWhitebalance and GetWhitebalanceRange
        /// overwrite them.
        /// </summary>
        private double _red;
        private double _green;
        private double _blue;
        /// <summary>
        /// Scratch stream shared by all frame conversions and created anew by StartCapture. A frame
        /// that arrives while it is still null fails inside the handler's try and is logged.
        /// </summary>
        private MemoryStream memory;
        /// <summary>
        /// Backing field for LatestFrame, replaced by each successfully converted frame.
        /// </summary>
        private Bitmap latestFrame;

        public event ImageReceivedEventHandler ImageReceived;
        public delegate void ImageReceivedEventHandler(
            object sender, Bitmap image);

        /// <summary>
        /// Stores the serial number, then opens the camera. Any exception that escapes Initialize
        /// is turned into an alert instead of being rethrown, so the object is still constructed,
        /// with isOpen left false. The alert's owner is the single active WPF window, or null when
        /// none is active.
        /// </summary>
        public AxioCam105R2(Suite.Module.Camera.Models.Interfaces.IDetectedCamera detectedCamera)
        {
            this.SerialNumber = detectedCamera.SerialNumber;

            try
            {
                this.Initialize();
            }
            catch
            {
                Telerik.Windows.Controls.RadWindow.Alert(new Telerik.Windows.Controls.DialogParameters
                {
                    Content = "SensorTrace Suite was unable to initialize any connected cameras. \n\nIf the application was newly installed you may need to restart the computer to ensure the camera drivers are loaded correctly.",
                    Header = "SensorTrace Suite error",
                    Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>().SingleOrDefault(x => x.IsActive)
                });
            }
        }

        /// <summary>
        /// This queries the device manager after peak.Library.Initialize is called. Any exception
        /// from that query goes to the caller; in the constructor, to its catch block, which shows
        /// the driver alert.
        /// </summary>
        private void Initialize()
        {
            // Errors from creating the worker or from peak.Library.Initialize are only logged, so
            // the device query below still runs.
            try
            {
                this.acquisitionWorker = new AcquisitionWorker();
                // The thread is created but not started; StartCapture starts it.
                this.acquisitionThread = new Thread(acquisitionWorker.Start);

                // Frames produced by the worker reach acquisitionWorker_ImageReceived through this
                // subscription.
                this.acquisitionWorker.ImageReceived += acquisitionWorker_ImageReceived;

                peak.Library.Initialize();

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            peak.DeviceManager.Instance().Devices();

            // isOpen mirrors OpenDevice's result. OpenDevice logs its own failures and returns
            // false rather than throwing.
            if (this.OpenDevice() == true)
            {
                this.isOpen = true;
            }
            else
            {
                this.isOpen = false;
            }
        }

        /// <summary>
        /// Does the same worker and thread setup as the start of Initialize, without initializing
        /// the library or opening the device.
        /// </summary>
        private void InitializeAquisitionWorker()
        {
            this.acquisitionWorker = new AcquisitionWorker();
            this.acquisitionThread = new Thread(acquisitionWorker.Start);

            this.acquisitionWorker.ImageReceived += acquisitionWorker_ImageReceived;
        }

        /// <summary>
        /// Stops the worker, then closes the device and then the library. This order tears down the
        /// stream and buffers while the library is still initialized. Unlike StopCapture, it leaves
        /// IsCapturing unchanged.
        /// </summary>
        public void Exit()
        {
            this.isActive = false;
            this.acquisitionWorker.Stop();

            this.CloseDevice();


            peak.Library.Close();
        }

        /// <summary>
        /// Written by acquisitionWorker_ImageReceived with a bitmap copy that no longer depends on
        /// any stream.
        /// </summary>
        public System.Drawing.Bitmap LatestFrame
        {
            get
            {
                return latestFrame;
            }

            set
            {
                latestFrame = value;
            }
        }

        /// <summary>
        /// Set true by StartCapture and false by StopCapture.
        /// </summary>
        public bool IsCapturing
        {
            get; private set;
        }

        public string SerialNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// Constant, independent of the opened device.
        /// </summary>
        public double PixelSizeum
        {
            get { return 2.2; }
        }

        /// <summary>
        /// Stamped with local DateTime.Now when a frame finishes conversion, not when the camera
        /// exposed it.
        /// </summary>
        public DateTime LatestFrameAcquisitionTime { get; private set; }

        public double LatestFrameExposureTimems { get; private set; }

        public uint LatestFrameWhitebalance { get; private set; }

        /// <summary>
        /// acquisitionWorker_ImageReceived raises _eventFrame after each frame, so EventFrame
        /// subscribers read LatestFrame from there.
        /// </summary>
        private event System.EventHandler _eventFrame;
        public event System.EventHandler EventFrame
        {
            add { this._eventFrame += value; }
            remove { this._eventFrame -= value; }
        }

        /// <summary>
        /// These device events go to the uEye camera object this class holds, which is never
        /// opened, so they are accepted and never raised.
        /// </summary>
        public event System.EventHandler EventDevicePluggedIn
        {
            add { this._uEyeCamera.EventDevicePluggedIn += value; }
            remove { this._uEyeCamera.EventDevicePluggedIn -= value; }
        }

        public event System.EventHandler EventDeviceReconnect
        {
            add { this._uEyeCamera.EventDeviceReconnect += value; }
            remove { this._uEyeCamera.EventDeviceReconnect -= value; }
        }

        public event System.EventHandler EventDeviceRemove
        {
            add { this._uEyeCamera.EventDeviceRemove += value; }
            remove { this._uEyeCamera.EventDeviceRemove -= value; }
        }

        public event System.EventHandler EventDeviceUnPlugged
        {
            add { this._uEyeCamera.EventDeviceUnPlugged += value; }
            remove { this._uEyeCamera.EventDeviceUnPlugged -= value; }
        }

        public event System.EventHandler EventAutoBrightnessFinished
        {
            add { this._uEyeCamera.EventAutoBrightnessFinished += value; }
            remove { this._uEyeCamera.EventAutoBrightnessFinished -= value; }
        }

        public event System.EventHandler EventAutoFocusFinished
        {
            add { this._uEyeCamera.EventAutoFocusFinished += value; }
            remove { this._uEyeCamera.EventAutoFocusFinished -= value; }
        }

        /// <summary>
        /// Tears down in three independent stages, each in its own try so that a failure is logged
        /// and the later stages still run: stop acquisition on the camera, stop and empty the data
        /// stream, then write TLParamsLocked. It can be called when OpenDevice never ran, because
        /// the first two stages check their fields for null.
        /// </summary>
        public void CloseDevice()
        {
            if (this.device != null)
            {
                try
                {
                    // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
                    peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

                    // Stop Acquisition in the camera
                    nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("AcquisitionStop").Execute();
                    // WaitUntilDone blocks until the camera reports the command finished, so the
                    // host-side stream is stopped only after the camera has stopped sending.
                    nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("AcquisitionStop").WaitUntilDone();

                }
                catch (Exception ex)
                {
                    AxioCam105R2.Log.Error(ex);
                }
            }

            // Stop the DataStream
            if (this.dataStream != null)
            {
                try
                {
                    // we need to reject all pending buffer because there is one waiting in the wait method
                    this.dataStream.KillWait();

                    // Stop the acquisition of the DataStream
                    this.dataStream.StopAcquisition(peak.core.AcquisitionStopMode.Default);

                    // Flush Queue and prepare all buffers for revoking
                    this.dataStream.Flush(peak.core.DataStreamFlushMode.DiscardAll);

                    // Clear all old buffers
                    foreach (peak.core.Buffer buffer in this.dataStream.AnnouncedBuffers())
                    {
                        // Every buffer OpenDevice announced is revoked, including ones still in
                        // use before the flush.
                        this.dataStream.RevokeBuffer(buffer);
                    }
                }
                catch (Exception ex)
                {
                    AxioCam105R2.Log.Error(ex);
                }
            }

            // Unlock TLParamsLocked in order to save the current Configuration
            try
            {
                // Uses the node map cached by OpenDevice. If OpenDevice never got that far, the
                // field is null, the call throws, and the exception is logged.
                this.nodeMapRemoteDevice.FindNode<peak.core.nodes.IntegerNode>("TLParamsLocked").SetValue(0);

                // isOpen is cleared only when the write above succeeds.
                this.isOpen = false;
            }
            catch (Exception ex)
            {
                AxioCam105R2.Log.Error(ex);
            }
        }

        public string GetWhiteBalanceToolTip()
        {
            return "";
        }

        /// <summary>
        /// Applies _green to the DigitalGreen channel in four steps: select the channel through
        /// GainSelector, clamp the cached value into the Gain node's range, write it, and then read
        /// back the value the camera kept into _green. Example: if the node reports 1.0 to 8.0, a
        /// requested 10 becomes 8 before writing. There is no try here, so node errors reach the
        /// caller of the Green setter.
        /// </summary>
        private void SetGreenGain()
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            double min = 0;
            double max = 0;

            // Gain acts on whichever channel GainSelector names, so the selector must be set
            // before the range is read or the value written. It stays on DigitalGreen afterwards.
            nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalGreen");

            //get min value
            min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
            //gets max value
            max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

            if (this.Green > max)
            {
                this._green = max;
            }
            if (this.Green < min)
            {
                this._green = min;
            }

            //set Gain
            nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Green);

            // Whitch value is current?
            this._green = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();
        }

        /// <summary>
        /// Same sequence as SetGreenGain for the DigitalRed channel, driven by the Red setter.
        /// </summary>
        private void SetRedGain()
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            double min = 0;
            double max = 0;

            nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalRed");

            //get min value
            min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
            //gets max value
            max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

            // Both checks test the cached value, so a value inside the range passes through
            // unchanged and only one of them can fire.
            if (this.Red > max)
            {
                this._red = max;
            }
            if (this.Red < min)
            {
                this._red = min;
            }

            //set Gain
            nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Red);

            // Whitch value is current?
            this._red = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();
        }


        /// <summary>
        /// Same sequence as SetGreenGain for the DigitalBlue channel, driven by the Blue setter.
        /// </summary>
        private void SetBlueGain()
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            double min = 0;
            double max = 0;

            nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalBlue");


            //get min value
            min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
            //gets max value
            max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

            if (this.Blue > max)
            {
                this._blue = max;
            }
            if (this.Blue < min)
            {
                this._blue = min;
            }

            //set Gain
            nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Blue);

            // Whitch value is current?
            this._blue = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();
        }

        /// <summary>
        /// Rewrites all three cached gains to the camera, in the order red, green, blue, with the
        /// same select, clamp, write and read-back steps as the per-channel setters. Each channel's
        /// range is read after selecting that channel, since the Gain node reports limits for the
        /// selected entry. A node error is logged and stops the remaining channels: a failure on
        /// green leaves red applied and blue untouched.
        /// </summary>
        public void SetWhitebalance(uint whiteBalance)
        {
            try
            {
                double red_min = 0;
                double red_max = 0;
                double green_min = 0;
                double green_max = 0;
                double blue_min = 0;
                double blue_max = 0;


                // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
                peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

                // From here on, every Gain access refers to the red channel until the selector
                // changes.
                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalRed");


                //get min value
                red_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                red_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();


                if (this.Red > red_max)
                {
                    this._red = red_max;
                }
                if (this.Red < red_min)
                {
                    this._red = red_min;
                }


                //set Gain
                nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Red);

                // Whitch value is current?
                this._red = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();


                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalGreen");


                //get min value
                green_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                green_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

                if (this.Green > green_max)
                {
                    this._green = green_max;
                }
                if (this.Green < green_min)
                {
                    this._green = green_min;
                }


                nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Green);

                // Whitch value is current?
                this._green = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();


                // After this block, GainSelector is left on DigitalBlue.
                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalBlue");


                //get min value
                blue_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                blue_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();


                if (this.Blue > blue_max)
                {
                    this._blue = blue_max;
                }
                if (this.Blue < blue_min)
                {
                    this._blue = blue_min;
                }


                nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").SetValue(this.Blue);

                // Whitch value is current?
                this._blue = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();
            }
            catch (Exception ex)
            {
                AxioCam105R2.Log.Error(ex);
            }

        }

        /// <summary>
        /// Takes milliseconds and writes ExposureTime, which GenICam defines in microseconds, hence
        /// the factor of 1000. Out-of-range requests are ignored rather than clamped. With a
        /// reported range of 0.02 to 500 ms, 10 ms becomes 10000 and is written, while 600 ms is
        /// dropped silently. There is no try here, so node errors reach the caller.
        /// </summary>
        public void SetExposure(double ms)
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            double min;
            double max;

            GetExposureRange(out min, out max);

            double exposureChangedms = ms * 1000;

            // GetExposureRange returns milliseconds, so both bounds are scaled back by 1000 to
            // compare in the node's units.
            if (exposureChangedms <= max * 1000 && exposureChangedms >= min * 1000)
            {
                nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").SetValue(exposureChangedms);
            }
        }


        /// <summary>
        /// Reports the ExposureTime node's limits in milliseconds by dividing by 1000; node limits
        /// of 20 and 500000 give 0.02 and 500.
        /// </summary>
        public void GetExposureRange(out double min, out double max)
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            // Get the minimum and maximum exposure time
            double minExposureTime = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").Minimum();
            double maxExposureTime = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").Maximum();

            if (nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").HasConstantIncrement() == true)
            {
                double increment = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").Increment();
            }

            min = minExposureTime / 1000;
            max = maxExposureTime / 1000;
        }

        /// <summary>
        /// Reads the current ExposureTime and returns it in milliseconds, the same unit SetExposure
        /// accepts.
        /// </summary>
        public void GetExposureValue(out double valuExposure)
        {
            // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
            peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

            double exposureTime = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("ExposureTime").Value();

            valuExposure = exposureTime / 1000;
        }

        /// <summary>
        /// True tells callers to set white balance through per-channel gains and the double
        /// overload of GetWhitebalanceRange, rather than through a color temperature.
        /// </summary>
        public bool UseWhiteBalanceRGB()
        {
            return true;
        }


        /// <summary>
        /// Each setter stores the request first, then lets the matching Set…Gain method clamp it,
        /// send it and replace it with the value read back. Reading Red right after setting it can
        /// therefore return a different number, and a device error propagates out of the setter.
        /// </summary>
        public double Red
        {
            get
            {
                return _red;
            }
            set
            {
                _red = value;
                SetRedGain();
            }
        }

        public double Green
        {
            get
            {
                return _green;
            }
            set
            {
                _green = value;
                SetGreenGain();
            }
        }

        public double Blue
        {
            get
            {
                return _blue;
            }
            set
            {
                _blue = value;
                SetBlueGain();
            }
        }

        public void GetWhitebalanceRange(out uint min, out uint max)
        {
            min = 0;
            max = 0;
        }

        /// <summary>
        /// The reported min, max and inc are the DigitalRed channel's. As a side effect, the cached
        /// gains are refreshed from the camera for all three channels without going through the
        /// setters, so nothing is written to the device. inc stays 0 when the red Gain node has no
        /// constant increment.
        /// </summary>
        public void GetWhitebalanceRange(out double min, out double max, out double inc)
        {
            // The outputs start at 0 so they hold defined values if a node call throws and the
            // catch ends the method.
            min = 0;
            max = 0;
            inc = 0;

            try
            {
                double red_min = 0;
                double red_max = 0;
                double red_inc = 0;

                double blue_min = 0;
                double blue_max = 0;
                double blue_inc = 0;

                double green_min = 0;
                double green_max = 0;
                double green_inc = 0;
                
                

                // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
                peak.core.NodeMap nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalRed");


                //get min value
                red_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                red_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

                min = red_min;
                max = red_max;

                if (nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").HasConstantIncrement() == true)
                {
                    red_inc = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Increment();
                }

                inc = red_inc;

                // Whitch value is current?
                double red_value = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();


                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalGreen");


                //get min value
                green_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                green_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

                if (nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").HasConstantIncrement() == true)
                {
                    green_inc = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Increment();
                }

                // Whitch value is current?
                double green_value = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();


                nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("GainSelector").SetCurrentEntry("DigitalBlue");


                //get min value
                blue_min = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Minimum();
                //gets max value
                blue_max = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Maximum();

                if (nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").HasConstantIncrement() == true)
                {
                    blue_inc = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Increment();
                }

                // Whitch value is current?
                double blue_value = nodeMapRemoteDevice.FindNode<peak.core.nodes.FloatNode>("Gain").Value();
                
                
                
                

                // The cached gains change together only after all three reads succeed; an
                // exception earlier leaves them as they were.
                _red = red_value;
                _green = green_value;
                _blue = blue_value;
            }

            catch (Exception ex)
            {
                AxioCam105R2.Log.Error(ex);
            }
        }


        /// <summary>
        /// Makes sure the device is open and a startable worker thread exists, then starts it.
        /// After StopCapture, isOpen is false, so the first Initialize builds a new, unstarted
        /// thread, and the else branch below starts it.
        /// </summary>
        public void StartCapture()
        {
            if (this.isOpen == false)
            {
                Initialize();
            }

            // A new stream per capture session, which acquisitionWorker_ImageReceived reuses
            // across frames.
            this.memory = new MemoryStream();

            // A Thread that has run cannot be started again, so a finished thread is replaced
            // through Initialize before starting.
            if (acquisitionThread.ThreadState == ThreadState.Stopped)
            {
                Initialize();
                this.acquisitionThread.Start();
            }
            else
            {
                this.acquisitionThread.Start();
            }

            this.IsCapturing = true;
        }

        /// <summary>
        /// Same teardown as Exit, plus clearing IsCapturing. Because the library is closed and
        /// isOpen is cleared, the next StartCapture goes through Initialize again.
        /// </summary>
        public void StopCapture()
        {
            this.isActive = false;
            this.acquisitionWorker.Stop();

            this.CloseDevice();

            this.IsCapturing = false;
            peak.Library.Close();
        }

        /// <summary>
        /// Refreshes the device list, opens the first openable device and its first data stream,
        /// and resets the camera to its Default user set. It then allocates and queues the minimum
        /// number of buffers and hands the stream and node map to the worker. Each failure is
        /// logged and returns false; only a complete run returns true.
        /// </summary>
        public bool OpenDevice()
        {
            Log.Debug("--- Open device");
            // Get the device descriptions of all available devices
            try
            {

                peak.DeviceManager deviceManager = peak.DeviceManager.Instance();

                // Update the DeviceManager
                deviceManager.Update();

                // An empty device list ends here, before the loop below could index into it.
                if (deviceManager.Devices().Any() == false)
                {
                    Log.Error("Error: No device found");
                    return false;
                }


                // Open the first openable device in the device descriptions list
                int deviceCount = deviceManager.Devices().Count();
                // Picks the first device reporting IsOpenable; reaching the last index without one
                // logs and returns false. Example: with three devices where only the second is
                // openable, i = 0 falls through, i = 1 opens it and breaks.
                for (int i = 0; i < deviceCount; i++)
                {
                    if (deviceManager.Devices()[i].IsOpenable() == true)
                    {
                        this.device = deviceManager.Devices()[i].OpenDevice(peak.core.DeviceAccessType.Control);
                        break;
                    }
                    else if (i == deviceCount - 1)
                    {
                        Log.Error("Error: Device could not be openend");
                        return false;
                    }
                }

                if (this.device != null)
                {
                    // Get the opened device's data stream descriptor list
                    std.DataStreamDescriptorCollection dataStreamDescriptorList = this.device.DataStreams();
                    if (dataStreamDescriptorList.Any() == false)
                    {
                        Log.Error("Error: Device has no DataStream");
                        return false;
                    }

                    // Open the first data stream descriptor in the list

                    try
                    {
                        this.dataStream = dataStreamDescriptorList[0].OpenDataStream();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        return false;
                    }

                    // Get the NodeMap of the RemoteDevice for all accesses to the GenICam NodeMap tree
                    this.nodeMapRemoteDevice = this.device.RemoteDevice().NodeMaps()[0];

                    try
                    {
                        // Loads the Default user set before PayloadSize is read, so buffers are
                        // sized for that configuration. Any failure here is swallowed, and the
                        // camera keeps its current settings.
                        this.nodeMapRemoteDevice.FindNode<peak.core.nodes.EnumerationNode>("UserSetSelector").SetCurrentEntry("Default");
                        // Feature name: UserSetLoad
                        // Execute load
                        this.nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("UserSetLoad").Execute();
                        this.nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("UserSetLoad").WaitUntilDone();
                    }
                    catch
                    {

                    }


                    // Get the payload size for correct buffer allocation
                    uint payloadSize = Convert.ToUInt32((this.nodeMapRemoteDevice.FindNode<peak.core.nodes.IntegerNode>("PayloadSize").Value()));

                    // Get the minimum number of buffers that must be announced
                    uint numBuffersMinRequired = this.dataStream.NumBuffersAnnouncedMinRequired();

                    //  Alloc buffers
                    for (int count = 0; count < numBuffersMinRequired; count++)
                    {
                        // Each buffer is allocated by the library at PayloadSize bytes and queued
                        // at once, so the stream has every announced buffer ready to fill.
                        peak.core.Buffer buffer = this.dataStream.AllocAndAnnounceBuffer(payloadSize, IntPtr.Zero);

                        this.dataStream.QueueBuffer(buffer);
                    }

                    // The worker gets the stream and node map only here, so the worker created by
                    // Initialize must exist before OpenDevice runs.
                    this.acquisitionWorker.SetDataStream(this.dataStream);
                    this.acquisitionWorker.SetNodemapRemoteDevice(this.nodeMapRemoteDevice);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return false;
            }
            return true;
        }

        private void UpdateLatestFrame(object sender, System.EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Converts each worker frame into a GDI+ Bitmap that no longer depends on any stream. The
        /// frame is saved as BMP into the shared memory stream and decoded by WPF. The decoded
        /// image is then frozen, re-encoded as BMP into a temporary stream, loaded back into a
        /// Bitmap and copied into LatestFrame.
        /// </summary>
        private void acquisitionWorker_ImageReceived(object sender, System.Drawing.Bitmap bitmap)
        {
            try
            {
                Bitmap bmp_new = bitmap;
                // The shared stream is emptied before each frame, as decoding leaves its position
                // at the end, so each frame's data is written from position 0.
                memory.SetLength(0);
                bmp_new.Save(memory, System.Drawing.Imaging.ImageFormat.Bmp);
                // Save leaves the position at the end of the data, so it is rewound for the
                // decoder to read from the start.
                memory.Position = 0;

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memory;
                // OnLoad makes the decoder read all pixels during EndInit, so the shared stream is
                // no longer needed afterwards and can be cleared for the next frame.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, which lets it be used from threads other
                // than the one that created it.
                bitmapImage.Freeze();

                using (MemoryStream outStream = new MemoryStream())
                {
                    System.Windows.Media.Imaging.BitmapEncoder enc = new System.Windows.Media.Imaging.BmpBitmapEncoder();
                    enc.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmapImage));
                    enc.Save(outStream);
                    System.Drawing.Bitmap bitmap1 = new System.Drawing.Bitmap(outStream);
                    // A GDI+ Bitmap built from a stream needs that stream for its whole lifetime.
                    // Copying it detaches LatestFrame from outStream, which the using block
                    // disposes.
                    this.LatestFrame = new System.Drawing.Bitmap(bitmap1);
                    LatestFrameAcquisitionTime = DateTime.Now;
                    // The intermediate bitmap is released as soon as the copy exists.
                    bitmap1.Dispose();
                }

                GC.Collect();
            }
            catch (Exception ex)
            {
                AxioCam105R2.Log.Error(ex);
            }

            // This is raised even when conversion failed, so subscribers can see a frame
            // notification with LatestFrame unchanged.
            _eventFrame?.Invoke(this, new System.EventArgs());
        }

        public bool IsActive()
        {
            return isActive;
        }
    }
}



namespace Suite.Module.Camera.Models
{
    /// <summary>
    /// Wraps one uEye camera opened by device ID. Frames arrive through the uEye frame event, which
    /// calls UpdateLatestFrame, and white balance is handled as a color temperature. Exposure and
    /// temperature calls go straight to the uEye API.
    /// </summary>
    public class uEyeUniCam : Interfaces.IUniCam
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Number of image memories allocated for the capture sequence.
        /// </summary>
        private const int m_cnNumberOfSeqBuffers = 1;
        private uEye.Camera _uEyeCamera;

        /// <summary>
        /// The detected camera's ConnectionInfo must be a uEyeCameraConnectionInfo: any other type
        /// gives null from the as-cast, and reading DeviceId then throws.
        /// </summary>
        public uEyeUniCam(Interfaces.IDetectedCamera detectedCamera)
        {
            _uEyeCamera = new uEye.Camera();

            uEye.Types.CameraInformation[] camList;
            uEye.Info.Camera.GetCameraList(out camList);

            var connInfo = detectedCamera.ConnectionInfo as Interfaces.uEyeCameraConnectionInfo;

            // OR-ing UseDeviceId marks the number passed to Init as a device ID.
            var status = _uEyeCamera.Init(connInfo.DeviceId | (int)uEye.Defines.DeviceEnumeration.UseDeviceId);

            this.SerialNumber = detectedCamera.SerialNumber;

            // On success, image memory is allocated and sequenced, UpdateLatestFrame is
            // subscribed, and white balance switches to color-temperature mode. On failure, the
            // status name is logged and an exception is thrown, so no instance is returned.
            if (status == uEye.Defines.Status.Success)
            {
                status = Helpers.uEyeMemoryHelper.AllocImageMems(_uEyeCamera, m_cnNumberOfSeqBuffers);
                status = Helpers.uEyeMemoryHelper.InitSequence(_uEyeCamera);

                // Goes through the EventFrame accessor below, so the handler is registered
                // directly on the uEye camera.
                this.EventFrame += this.UpdateLatestFrame;

                _uEyeCamera.AutoFeatures.Software.WhiteBalance.SetType(uEye.Defines.Whitebalance.Type.ColorTemperature);

            }

            else
            {
                Log.Error("Failed to connect to camera with serial number " + detectedCamera.SerialNumber + " Status return code: " + Enum.GetName(typeof(uEye.Defines.Status), status));
                throw new Exception("Failed to connect to camera with serial number " + detectedCamera.SerialNumber);
            }
        }

        public void Exit()
        {
            this._uEyeCamera.Exit();
        }

        /// <summary>
        /// Every event here, EventFrame included, forwards subscriptions straight to the wrapped
        /// uEye camera.
        /// </summary>
        public event System.EventHandler EventFrame
        {
            add { this._uEyeCamera.EventFrame += value; }
            remove { this._uEyeCamera.EventFrame -= value; }
        }

        public event System.EventHandler EventDevicePluggedIn
        {
            add { this._uEyeCamera.EventDevicePluggedIn += value; }
            remove { this._uEyeCamera.EventDevicePluggedIn -= value; }
        }

        public event System.EventHandler EventDeviceReconnect
        {
            add { this._uEyeCamera.EventDeviceReconnect += value; }
            remove { this._uEyeCamera.EventDeviceReconnect -= value; }
        }

        public event System.EventHandler EventDeviceRemove
        {
            add { this._uEyeCamera.EventDeviceRemove += value; }
            remove { this._uEyeCamera.EventDeviceRemove -= value; }
        }

        public event System.EventHandler EventDeviceUnPlugged
        {
            add { this._uEyeCamera.EventDeviceUnPlugged += value; }
            remove { this._uEyeCamera.EventDeviceUnPlugged -= value; }
        }

        public event System.EventHandler EventAutoBrightnessFinished
        {
            add { this._uEyeCamera.EventAutoBrightnessFinished += value; }
            remove { this._uEyeCamera.EventAutoBrightnessFinished -= value; }
        }

        public event System.EventHandler EventAutoFocusFinished
        {
            add { this._uEyeCamera.EventAutoFocusFinished += value; }
            remove { this._uEyeCamera.EventAutoFocusFinished -= value; }
        }

        /// <summary>
        /// Replaced by UpdateLatestFrame on each frame received in bitmap display mode.
        /// </summary>
        public System.Drawing.Bitmap LatestFrame
        {
            get; set;
        }

        public bool IsCapturing
        {
            get; private set;
        }

        public string SerialNumber
        {
            get;
            private set;
        }

        public double PixelSizeum
        {
            get { return 2.2; }
        }

        public DateTime LatestFrameAcquisitionTime { get; private set; }

        public double LatestFrameExposureTimems { get; private set; }

        public uint LatestFrameWhitebalance { get; private set; }

        /// <summary>
        /// The argument is passed to the camera as a color temperature, matching the
        /// ColorTemperature white balance type set in the constructor.
        /// </summary>
        public void SetWhitebalance(uint whiteBalance)
        {
            this._uEyeCamera.Color.Temperature.Set(whiteBalance);

            uint min;
            uint max;
            uint inc;
            this._uEyeCamera.Color.Temperature.GetRange(out min, out max, out inc);

            uEye.Types.Range<uint> range;
            this._uEyeCamera.Color.Temperature.GetRange(out range);
        }

        /// <summary>
        /// False tells callers to use a color temperature through SetWhitebalance and the uint
        /// range instead of RGB gains.
        /// </summary>
        public bool UseWhiteBalanceRGB() {

            return false;

        }

        public string GetWhiteBalanceToolTip()
        {
            return "";
        }

        /// <summary>
        /// The value goes to the uEye exposure setting unchanged, with no range check in this
        /// method.
        /// </summary>
        public void SetExposure(double ms)
        {
            this._uEyeCamera.Timing.Exposure.Set(ms);

            uEye.Types.Range<double> range;
            this._uEyeCamera.Timing.Exposure.GetRange(out range);
        }


        public void GetExposureRange(out double min, out double max)
        {
            double inc;
            this._uEyeCamera.Timing.Exposure.GetRange(out min, out max, out inc);
        }
        public void GetWhitebalanceRange(out uint min, out uint max)
        {
            uint inc;
            this._uEyeCamera.Color.Temperature.GetRange(out min, out max, out inc);
        }

        /// <summary>
        /// Same temperature range as the uint overload, widened to double, except that the
        /// increment is always reported as 1 whatever the camera returns.
        /// </summary>
        public void GetWhitebalanceRange(out double _min, out double _max, out double _inc)
        {
            uint _minTemp;
            uint _maxTemp;
            uint _incTemp;
            this._uEyeCamera.Color.Temperature.GetRange(out _minTemp, out _maxTemp, out _incTemp);

            _min = _minTemp;
            _max = _maxTemp;
            _inc = 1;
        }

        /// <summary>
        /// Starts uEye acquisition; from then on, captured frames raise EventFrame and so run
        /// UpdateLatestFrame.
        /// </summary>
        public void StartCapture()
        {
            this._uEyeCamera.Acquisition.Capture();
            this.IsCapturing = true;
        }

        public void StopCapture()
        {
            this._uEyeCamera.Acquisition.Stop();
            this.IsCapturing = false;
        }

        /// <summary>
        /// Runs on every frame event and does nothing unless the camera is open and in bitmap (DiB)
        /// display mode. In that mode, it converts the most recent image memory into LatestFrame
        /// and records the current exposure, color temperature and local time alongside it.
        /// </summary>
        private void UpdateLatestFrame(object sender, System.EventArgs eventArgs)
        {
            if (_uEyeCamera.IsOpened)
            {
                //Determine the display mode (Direct3D, bitmap mode or inactive)
                uEye.Defines.DisplayMode mode;
                this._uEyeCamera.Display.Mode.Get(out mode);

                //Only attempt to get image in Bitmap mode
                if (mode == uEye.Defines.DisplayMode.DiB)
                {
                    int lastMemoryId;
                    uEye.Defines.Status statusRet = _uEyeCamera.Memory.GetLast(out lastMemoryId);

                    System.Drawing.Bitmap frame;
                    this._uEyeCamera.Memory.ToBitmap(lastMemoryId, out frame);
                    this.LatestFrame = frame;

                    double exposureValue;
                    this._uEyeCamera.Timing.Exposure.Get(out exposureValue);
                    this.LatestFrameExposureTimems = exposureValue;

                    uint temperatureValue;
                    this._uEyeCamera.Color.Temperature.Get(out temperatureValue);
                    this.LatestFrameWhitebalance = temperatureValue;

                    LatestFrameAcquisitionTime = DateTime.Now;

                    // The lock and unlock pair runs only for a successful GetLast with a positive
                    // memory ID; a failed lock skips the unlock.
                    if ((uEye.Defines.Status.Success == statusRet) && (0 < lastMemoryId))
                    {
                        //-> it is important to unlock the image as soon as it is no longer used!
                        if (uEye.Defines.Status.Success == this._uEyeCamera.Memory.Lock(lastMemoryId))
                        {
                            this._uEyeCamera.Memory.Unlock(lastMemoryId);
                        }
                    }
                }
            }
        }
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// Base type for per-driver connection data carried by IDetectedCamera.ConnectionInfo;
    /// uEyeUniCam casts it to uEyeCameraConnectionInfo.
    /// </summary>
    public abstract class CameraConnectionInfo { }

    public class uEyeCameraConnectionInfo : CameraConnectionInfo
    {
        public int DeviceId { get; set; }
    }

    /// <summary>
    /// Carries a DeviceId in the same way as uEyeCameraConnectionInfo.
    /// </summary>
    public class AxioCamConnectionInfo : CameraConnectionInfo
    {
        public int DeviceId { get; set; }

        public AxioCamConnectionInfo()
        {

        }
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// Returns the cameras found as IDetectedCamera; their CameraType and ConnectionInfo describe
    /// how each one can be opened.
    /// </summary>
    public interface ICameraScanner
    {
        IEnumerable<IDetectedCamera> Scan();
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// ICameraSettingsService passes and returns these for the adapter, eyepiece and zoom settings.
    /// </summary>
    public interface IMagnificationCalculationField
    {
        long Id { get; }
        string DisplayValue { get; }
        double Value { get; set; }
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// Both camera classes implement this. UseWhiteBalanceRGB decides which white balance members
    /// are meaningful: true means per-channel gains, as AxioCam105R2 uses, with the double range
    /// overload; false means a color temperature through SetWhitebalance, as uEyeUniCam uses.
    /// </summary>
    public interface IUniCam
    {
        event EventHandler EventFrame;
        event EventHandler EventDevicePluggedIn;
        event EventHandler EventDeviceUnPlugged;
        event EventHandler EventDeviceReconnect;
        event EventHandler EventDeviceRemove;
        event EventHandler EventAutoBrightnessFinished;
        event EventHandler EventAutoFocusFinished;
        string SerialNumber { get; }
        Bitmap LatestFrame { get; }
        double LatestFrameExposureTimems { get; }
        uint LatestFrameWhitebalance { get; }
        DateTime LatestFrameAcquisitionTime { get; }
        bool IsCapturing { get; }
        double PixelSizeum { get; }
        void StartCapture();
        void StopCapture();
        void Exit();
        /// <summary>
        /// Both implementations take milliseconds; AxioCam105R2 converts to the node's microseconds
        /// itself.
        /// </summary>
        void SetExposure(
            double ms);
        void GetExposureRange(out double min, out double max);
        void SetWhitebalance(uint colorTemperatureKelvin);
        void GetWhitebalanceRange(out uint min, out uint max);
        void GetWhitebalanceRange(out double min, out double max, out double inc);
        bool UseWhiteBalanceRGB();
        string GetWhiteBalanceToolTip();
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// ConnectionInfo holds driver-specific data; uEyeUniCam requires the uEye subclass.
    /// </summary>
    public interface IDetectedCamera
    {
        string SerialNumber { get; }
        string CameraModel { get; }
        bool IsAvailable { get; }
        IsUniCamLogic IsUniCam { get; }
        CameraType CameraType { get; }
        CameraConnectionInfo ConnectionInfo { get; }
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    public enum CameraType
    {
        uEyeCamera,
        DinoLiteCamera,
        AxioCam105R2,
        Unknown
    }
}


namespace Suite.Module.Camera.Models.Interfaces
{
    /// <summary>
    /// Three states, so that a camera whose status is undetermined is kept apart from a definite
    /// No.
    /// </summary>
    public enum IsUniCamLogic
    {
        Yes, No, Unknown
    }
}


namespace Suite.Module.Camera.Services
{
    public interface ICameraImageService
    {
        bool DeleteImagesAttachedToSubExperiment(long experimentId, long? subExperimentId);
        bool DeleteImage(long id);
        /// <summary>
        /// Receives the raw frame together with its acquisition time, scale bar length, the
        /// camera's pixel size and the eyepiece, zoom and adapter factors.
        /// </summary>
        string SaveImageToDb(
            Bitmap rawimage,
            DateTime acquisitionTime,
            int scaleBarSizeum,
            double pixelSizeum,
            double eyepiece,
            double zoom,
            double adapter,
            string name,
            string description);

        bool CanSaveToDb();
        byte[] GetImageFromDb(long id);
        IEnumerable<ImageInfo> GetAllImageInfos();
    }
}


namespace Suite.Module.Camera.Services
{
    public interface ICameraSettingsService
    {
        double GetSavedTotalMagnification();
        /// <summary>
        /// The getter returns adapter, eyepiece, zoom in that order, but the setter takes eyepiece,
        /// zoom, adapter, so arguments must be matched by name, not position.
        /// </summary>
        void GetSavedMagnificationSettings(out IMagnificationCalculationField adapter, out IMagnificationCalculationField eyepiece, out IMagnificationCalculationField zoom);
        void SetSavedMagnificationSettings(IMagnificationCalculationField eyepiece, IMagnificationCalculationField zoom, IMagnificationCalculationField adapter);
        void GetMagnificationSettingsList(out IEnumerable<IMagnificationCalculationField> adapterList, out IEnumerable<IMagnificationCalculationField> eyepieceList, out IEnumerable<IMagnificationCalculationField> zoomList);

        Regex GetImageNameRegex();
        string GetImageExportName();
        string GetImageExportDescription();
        bool SetImageExportName(string name);
        void SetImageExportNameToDefault();
        bool SetImageExportDescription(string description);
    }
}


namespace Suite.Module.Camera.Services
{
    public interface IGeneralDatabaseService
    {
        void ShrinkDatabase();
        SuiteData GetSuiteData(DateTime timestamp);
    }
}


namespace Suite.Module.Camera.ViewModels
{
    public enum CameraImageExportInitializationMode
    {
        NoImages,
        AllImages
    }
}


namespace Suite.Module.Camera.ViewModels
{
    /// <summary>
    /// Each member's numeric value is the bar length in micrometres that its Display name shows,
    /// with None as 0.
    /// </summary>
    public enum ScaleBarSize
    {
        [Display(Name = "None")]
        None = 0,
        [Display(Name = "10 μm")]
        um1 = 10,
        [Display(Name = "50 μm")]
        um50 = 50,
        [Display(Name = "200 μm")]
        um200 = 200,
        [Display(Name = "500 μm")]
        um500 = 500,
        [Display(Name = "1000 μm")]
        um1000 = 1000
    }
}
