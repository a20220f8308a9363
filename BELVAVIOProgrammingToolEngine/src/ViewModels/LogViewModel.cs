using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using SequenceTool.Models;
using System.Linq;
using System;
using Suite.Utilities.ViewModel;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// ViewModel for SequenceTool.LogView
    /// </summary>
    class LogViewModel
    {
        /// <summary>
        /// The maximum number of entries kept in the log view window.
        /// We will keep entries with the latest timestamps, thus dropping older entries
        /// if necessary.
        /// </summary>
        private const int MAX_ENTRY_COUNT = 1000;

        /// <summary>
        /// Model on which the instance depends
        /// </summary>
        private IMainModel mainModel;

        /// <summary>
        /// Constructs an instance.
        /// </summary>
        /// <param name="mainModel">The associated main model instance.</param>
        public LogViewModel(IMainModel mainModel)
        {
            Entries = new ObservableCollection<LogEntryViewModel>();
            // The handler is never detached, so the main model keeps this instance alive for as
            // long as it lives.
            mainModel.LogEntriesReceived += OnLogEntriesReceived;
            // Commands take no parameter and are always executable.
            CopySelectedCommand = new RelayCommand(param => CopySelected());
            CopyAllCommand = new RelayCommand(param => CopyAll());
            ClearCommand = new RelayCommand(param => Clear());
            this.mainModel = mainModel;
        }

        /// <summary>
        /// Gets the log entries of this instance.
        /// </summary>
        public ObservableCollection<LogEntryViewModel> Entries { get; private set; } // cannot be internal due to XAML constraints

        /// <summary>
        /// Gets the command that copies the currently selected log entries to the clipboard.
        /// </summary>
        public ICommand CopySelectedCommand { get; private set; }

        /// <summary>
        /// Gets the command that copies all the current log entries to the clipboard.
        /// </summary>
        public ICommand CopyAllCommand { get; private set; }

        /// <summary>
        /// Gets the command that clears the log entries
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        private void CopySelected()
        {
            // Order follows Entries, which is newest first; the query runs lazily when the model
            // enumerates it.
            mainModel.CopyLogEntriesToClipboard(Entries.Where(e => 
            {
                return e.IsSelected;
            }).Select(e => 
            {
                return e.Model;
            }));
        }

        private void CopyAll()
        {
            mainModel.CopyLogEntriesToClipboard(Entries.Where(e =>
            {
                return true;
            }).Select(e =>
            {
                return e.Model;
            }));
        }

        private void Clear()
        {
            // Only clears the view; entries held by the main model are untouched.
            Entries.Clear();
        }

        private void OnLogEntriesReceived(IList<MivetixClientEnv.ILogEntry> entries, bool hasOverflow)
        {
            // Example: 900 shown plus 300 incoming gives 1200, so 200 of the oldest are purged
            // first.
            var size = Entries.Count + entries.Count;
            if(size > MAX_ENTRY_COUNT)
            {
                // exceeded capacity. Purge enough entries first
                var purgeCount = size - MAX_ENTRY_COUNT;
                // The oldest entries sit at the end because new ones are inserted at index 0.
                for(var i = 0; i < purgeCount && Entries.Count > 0; i++)
                {
                    // If the incoming batch alone exceeds the cap, this stops once the list is
                    // empty.
                    Entries.RemoveAt(Entries.Count - 1);
                }
            }

            // Insert new entries to view-model collection
            for (var i = Math.Max(0, entries.Count - MAX_ENTRY_COUNT); i < entries.Count; i++)
            {
                // Inserting each at index 0 in order puts the last item of the batch at the top;
                // only the last 1000 of an oversized batch are added, so the total never exceeds
                // the cap.
                Entries.Insert(0, new LogEntryViewModel(entries[i]));
            }
        }
    }
}
