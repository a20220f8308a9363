/*
 * A download of many DataItem entries, started and canceled explicitly. It exposes its State, its
 * item counts and the failed or overwriting items, and raises events on changes.
 */
using System;
using System.Collections.Generic;

namespace TelvaLio.Services
{
    public interface IDownloadModel
    {
        void Start();
        void Cancel();
        DownloadModelState State { get; }
        IEnumerable<DataItem> OverwritingItems { get; }
        IEnumerable<DataItem> FailedItems { get; }
        int ItemCount { get; }
        event EventHandler StateChanged;
        event DataItemChangedHandler DataItemChanged;
        event DownloadProgressChangedHandler ProgressChanged;
    }
}
