using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace Suite.Module.Camera.Models
{
    /// <summary>
    /// Runs on the acquisition thread of an AxioCam: starts the camera's acquisition and hands out
    /// each finished buffer as a bitmap until it is stopped.
    /// </summary>
    public class AcquisitionWorker
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private peak.core.DataStream dataStream;
        private peak.core.NodeMap nodeMapRemoteDevice;
        private volatile bool running;

        public delegate void ImageReceivedEventHandler(object sender, Bitmap image);

        public event ImageReceivedEventHandler ImageReceived;

        public void SetDataStream(peak.core.DataStream dataStream)
        {
            this.dataStream = dataStream;
        }

        public void SetNodemapRemoteDevice(peak.core.NodeMap nodeMap)
        {
            this.nodeMapRemoteDevice = nodeMap;
        }

        /// <summary>
        /// The thread body. Transport-layer parameters stay locked while the camera streams; the
        /// loop ends when Stop is called or a wait fails (CloseDevice kills the pending wait).
        /// </summary>
        public void Start()
        {
            try
            {
                this.nodeMapRemoteDevice.FindNode<peak.core.nodes.IntegerNode>("TLParamsLocked").SetValue(1);
                this.dataStream.StartAcquisition();
                this.nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("AcquisitionStart").Execute();
                this.nodeMapRemoteDevice.FindNode<peak.core.nodes.CommandNode>("AcquisitionStart").WaitUntilDone();
                this.running = true;

                while (this.running)
                {
                    peak.core.Buffer buffer = this.dataStream.WaitForFinishedBuffer(5000);

                    Bitmap image;
                    using (var frame = new Bitmap((int)buffer.Width(), (int)buffer.Height(), (int)buffer.Width() * 4, PixelFormat.Format32bppRgb, buffer.BasePtr()))
                    {
                        image = new Bitmap(frame);
                    }
                    this.dataStream.QueueBuffer(buffer);

                    ImageReceived?.Invoke(this, image);
                }
            }
            catch (Exception ex)
            {
                if (this.running)
                {
                    Log.Error(ex);
                }
            }
            this.running = false;
        }

        public void Stop()
        {
            this.running = false;
        }
    }
}
