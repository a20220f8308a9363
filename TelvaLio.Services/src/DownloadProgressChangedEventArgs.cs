using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Event argument for ProgessChanged event
	/// </summary>
	public class DownloadProgressChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Values are passed through from WebClient or from the file size on disk.
		/// </summary>
		public DownloadProgressChangedEventArgs(long bytesReceived, long size, int progress)
		{
			this.BytesReceived = bytesReceived;
			this.Size = size;
			this.Progress = progress;
		}
		
		/// <summary>
		/// Gets the number of bytes that is being downloaded for the current item.
		/// </summary>
		public long BytesReceived { get; private set; }
		
		/// <summary>
		/// Gets the approximated total size in bytes of the file being downloaded.
		/// </summary>
		public long Size { get; private set; }
		
		/// <summary>
		/// Gets the progress between 0 and 100 of the current item.
		/// </summary>
		public int Progress { get; private set; }
	}
}
