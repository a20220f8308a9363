/*
 * Downloads a list of data items one after another from a service operation, each into its local
 * file, and reports state, current item and progress through events. Start begins the first
 * WebClient download. Each completion callback records a failure if the download reported an
 * error, emits a final progress event, and then either starts the next queued item or moves to
 * Completed. State changes happen under stateMonitor, and callbacks that arrive after Cancel find
 * the state no longer Downloading and are dropped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Linq;

namespace TelvaLio.Services
{
	/// <summary>
	/// The implementation of the download process. Provides a thread safe interface and uses the System.Net.WebClient to download items.
	/// The download model handles multiple files as sequential downloads and just fires item-progress (following the underlying item)
	/// and overall-progress events.
	/// </summary>
	internal class HttpDownloadModel : IDownloadModel
	{
		public HttpDownloadModel(string host, int port, IServiceRecord serviceRecord,
		                         string operationName, IEnumerable<DataItem> items)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (serviceRecord == null)
			{
				throw new ArgumentNullException("serviceRecord");
			}
			if (operationName == null)
			{
				throw new ArgumentNullException("operationName");
			}
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			// The queue must not be empty, because Start calls BeginNextItem, which asserts and
			// peeks the first item.
			if (items.Count() == 0)
			{
				throw new ArgumentException("Argument downloads may not be an empty array");
			}
			
			this.host = host;
			this.port = port;
			this.serviceRecord = serviceRecord;
			this.operationName = operationName;
			this.stateMonitor = new object();
			this.items = items;
			this.queuedItems = new Queue<DataItem>(items);
			// Captured once here, so ItemCount stays the total even as the queue drains.
			this.fileCount = queuedItems.Count;
			this.state = DownloadModelState.Idle;
			this.failedItems = new List<DataItem>(items.Count());
		}
		
		public void Start()
		{
			lock (stateMonitor)
			{
				// Only an Idle model can start, so Completed or Canceled models cannot be
				// restarted.
				if (this.state != DownloadModelState.Idle)
				{
					throw new System.InvalidOperationException("Download already started");
				}
				
				BeginNextItem();
			}
		}
		
		public void Cancel()
		{
			lock (stateMonitor)
			{
				if (this.state != DownloadModelState.Downloading)
				{
					throw new System.InvalidOperationException("Nothing to cancel");
				}
				
				// State is switched before CancelAsync, so the completion callback raised by the
				// cancellation sees Canceled and neither records a failure nor starts the next
				// item.
				this.State = DownloadModelState.Canceled;
			}
			
			client.CancelAsync();
		}
		
		public DownloadModelState State
		{
			get
			{
				lock (stateMonitor)
				{
					return state;
				}
			}
			
			// Takes no lock itself because every caller already holds stateMonitor, which means
			// StateChanged subscribers run while it is held.
			private set
			{
				state = value;
				NotifyStateChanged();
			}
		}
		
		public string DownloadPath
		{
			get;
			private set;
		}
		
		public IEnumerable<DataItem> OverwritingItems
		{
			get
			{
				return items.Where(s => File.Exists(s.LocalFilename));
			}
		}
		
		public IEnumerable<DataItem> FailedItems
		{
			get
			{
				lock (stateMonitor)
				{
					// Stays null until every item has finished, so a caller never sees a partial
					// list.
					if (state != DownloadModelState.Completed)
					{
						return null;
					}
					else
					{
						return failedItems;
					}
				}
			}
		}
		
		public int ItemCount
		{
			get
			{
				return fileCount;
			}
		}
		
		public event EventHandler StateChanged;
		public event DataItemChangedHandler DataItemChanged;
		public event DownloadProgressChangedHandler ProgressChanged;
		
		// caller must hold stateMonitor
		private void BeginNextItem()
		{
			System.Diagnostics.Trace.Assert(queuedItems.Count > 0);
			
			DataItem item = queuedItems.Peek();
			// A new WebClient is made for each item, and the field always refers to the current
			// one, which is the client Cancel stops.
			client = new WebClient();
			client.DownloadFileCompleted += this.OnDownloadFileCompleted;
			client.DownloadProgressChanged += this.OnDownloadProgressChanged;
			// A null Proxy makes WebClient connect directly without a proxy.
			client.Proxy = null;
			// Monitor locks are reentrant, so taking stateMonitor again while the caller holds it
			// does not block.
			lock (stateMonitor)
			{
				client.DownloadFileAsync(HttpUtil.MakeOperationUri(host, port, serviceRecord, operationName, item.Parameters), item.LocalFilename);
				// Dequeued only after the download has been handed to WebClient; the completion
				// and progress callbacks attribute their results to currentItem.
				currentItem = queuedItems.Dequeue();
				State = DownloadModelState.Downloading;
			}
			NotifyDataItemChanged();
		}
		
		private void OnDownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			lock (stateMonitor)
			{
				// ignore notification if we may have switched to state canceled during download
				if (State == DownloadModelState.Downloading)
				{
					System.Diagnostics.Trace.Assert(currentItem != null);
					
					// An item counts as failed only when WebClient reports an error.
					if (e.Error != null)
					{
						failedItems.Add(currentItem);
					}
					
					if (queuedItems.Count > 0)
					{
						// Raised before BeginNextItem replaces currentItem, so the final progress
						// refers to the item that just finished.
						NotifyProgressChangedFinal();
						BeginNextItem();
					}
					else
					{
						NotifyProgressChangedFinal();
						State = DownloadModelState.Completed;
					}
				}
			}
		}
		
		private void OnDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			lock (stateMonitor)
			{
				// ignore notification if we may have switched to state canceled during download
				if (State == DownloadModelState.Downloading)
				{
					// Passes WebClient's figures through unchanged; for example, 512 of 2048 bytes
					// arrives as BytesReceived 512, Size 2048 and Progress 25.
					NotifyProgressChanged(new DownloadProgressChangedEventArgs(e.BytesReceived, e.TotalBytesToReceive, e.ProgressPercentage));
				}
			}
		}
		
		private void NotifyStateChanged()
		{
			var eventObj = this.StateChanged;
			if (eventObj != null)
			{
				eventObj(this, new EventArgs());
			}
		}
		
		private void NotifyProgressChanged(DownloadProgressChangedEventArgs eventArgs)
		{
			var eventObj = this.ProgressChanged;
			if (eventObj != null)
			{
				eventObj(this, eventArgs);
			}
		}
		
		private void NotifyDataItemChanged()
		{
			var eventObj = this.DataItemChanged;
			if (eventObj != null)
			{
				eventObj(this, new DataItemChangedEventArgs(currentItem));
			}
		}
		
		
		private void NotifyProgressChangedFinal()
		{
			FileInfo file = new FileInfo(currentItem.LocalFilename);
			
			// if the file exists assume it has been downloaded successfully, notify progress with final
			// size as received bytes size
			if (file.Exists)
			{
				// Received and total are both set to the file length with progress 100; if the
				// file is missing, no final event is raised.
				NotifyProgressChanged(new DownloadProgressChangedEventArgs(file.Length, file.Length, 100));
			}
		}
		
		private DownloadModelState state;
		private WebClient client;
		private string host;
		private int port;
		private IServiceRecord serviceRecord;
		private string operationName;
		private object stateMonitor;
		private int fileCount;
		private IEnumerable<DataItem> items;
		private Queue<DataItem> queuedItems;
		private IList<DataItem> failedItems;
		private DataItem currentItem;
	}
}
