/*
 * Creates streams backed by fresh temporary files that remove themselves. Path.GetTempFileName
 * reserves a unique empty file, FileMode.Create opens it for writing, and the returned holder
 * deletes the file once its stream is disposed.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Suite.Device.MiniDataLogger
{
    internal class TempFileStreamFactory : IStreamFactory
    {
        public StreamHolder Create()
        {
            StreamHolder holder = null;
            string filepath = null;

            // Open a file
            try
            {
                filepath = Path.GetTempFileName();
                holder = new FileStreamHolder(new FileStream(filepath, FileMode.Create), filepath);
            }
            catch (Exception)
            {
                // If opening fails, the reserved file is removed before the exception is rethrown
                // to the caller.
                Trace.Assert(filepath != null);
                File.Delete(filepath);
                throw;
            }

            return holder;
        }

        class FileStreamHolder : StreamHolder
        {
            private string filename_;

            public FileStreamHolder(Stream stream, string filename)
                : base(stream)
            {
                filename_ = filename;
            }

            protected override void HandleDisposed()
            {
                try
                {
                    // This runs after the stream has been disposed, so the file is closed and can
                    // be deleted; a failed delete is ignored and leaves the file behind.
                    File.Delete(filename_);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
