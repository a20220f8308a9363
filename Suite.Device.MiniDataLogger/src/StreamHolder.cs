/*
 * Owns a Stream, disposes it once, and then calls HandleDisposed so subclasses can clean up
 * whatever stands behind the stream.
 */
using System;
using System.IO;

namespace Suite.Device.MiniDataLogger
{
    public class StreamHolder : IDisposable
    {
        private Stream stream_;

        public StreamHolder(Stream stream)
        {
            stream_ = stream;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public Stream Value
        {
            get { return stream_; }
        }

        /// <summary>
        /// Setting stream_ to null makes later Dispose calls do nothing and makes Value return
        /// null.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (stream_ != null)
                {
                    stream_.Dispose();
                    HandleDisposed();
                    stream_ = null;
                }
            }
        }

        protected virtual void HandleDisposed()
        {
        }
    }
}
