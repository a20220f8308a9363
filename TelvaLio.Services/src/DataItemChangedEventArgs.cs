using System;

namespace TelvaLio.Services
{
	/// <summary>
	/// Event argument for DataItemChanged events indicating
	/// the new item to download.
	/// </summary>
	public class DataItemChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Raised once per item, right after its download has been started.
		/// </summary>
		public DataItemChangedEventArgs(DataItem dataItem)
		{
			this.DataItem = dataItem;
		}
		
		public DataItem DataItem { get; private set; }
	}
}
