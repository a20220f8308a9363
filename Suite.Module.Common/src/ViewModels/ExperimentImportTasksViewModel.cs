/*
 * Drives the import progress dialog for a set of ExperimentImportTaskViewModel items. A one-second
 * DispatcherTimer calls Update on every task; once all report complete, HandleCompletion stops the
 * timer. Closing while tasks are still running asks for confirmation. On confirmation every task
 * is cancelled and a close-on-completion flag is set, so the dialog closes only after the timer
 * sees all tasks finish. The close request is signalled by setting DialogResult to true and
 * raising its property change. Messages of the current task can be saved to a text file.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Input;
using Microsoft.Win32;
using System.IO;
using log4net;
using Telerik.Windows.Controls;
using Suite.Utilities;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Common.ViewModels
{
    public class ExperimentImportTasksViewModel : INotifyPropertyChanged
    {
        private DispatcherTimer updateTimer_;
        private bool isCloseOnCompletionRequested_;
        private IEnumerable<ExperimentImportTaskViewModel> tasks_;

        public bool? DialogResult { get; private set; }

        public IEnumerable<ExperimentImportTaskViewModel> Tasks
        {
            get
            {
                return tasks_;
            }
        }

        public ExperimentImportTasksViewModel(IEnumerable<ExperimentImportTaskViewModel> tasks)
        {
            CloseCommand = new RelayCommand(param => Close(), param => CanClose());
            ClosingCommand = new RelayCommand(param => HandleClosing(param));
            SaveMessagesCommand = new RelayCommand(param => SaveMessages());

            // The input is copied once, so later enumeration always sees the same tasks;
            // CurrentTask is the first one or null when the list is empty.
            var tasksList = new List<ExperimentImportTaskViewModel>(tasks);
            CurrentTask = tasksList.FirstOrDefault();

            // Timer ticks run on the current dispatcher, so they cannot fire before this
            // constructor has returned and tasks_ has been set.
            updateTimer_ = new DispatcherTimer();
            updateTimer_.Tick += (o, e) =>
            {
                bool allComplete = true;

                // Every task is updated on each tick; the loop does not stop at the first
                // incomplete one, so all snapshots stay fresh.
                foreach (var task in tasks_)
                {
                    task.Update();
                    if (!task.IsCompleted)
                    {
                        allComplete = false;
                    }
                }
                
                // With an empty task list this is true on the first tick, which stops the timer
                // straight away.
                if (allComplete)
                {
                    HandleCompletion();
                }
            };
            updateTimer_.Interval = new TimeSpan(0, 0, 1);
            updateTimer_.Start();
            tasks_ = tasksList;
        }
        
        private ExperimentImportTaskViewModel currentTask;
        public ExperimentImportTaskViewModel CurrentTask
        {
            get
            {
                return currentTask;
            }
            set
            {
                currentTask = value;
                NotifyPropertyChanged("CurrentTask");
            }
        }

        /// <summary>
        /// Reads the snapshots left by the last tick without refreshing them, and is true for an
        /// empty list.
        /// </summary>
        public bool IsAllComplete
        {
            get
            {
                bool allComplete = true;

                foreach (var task in tasks_)
                {
                    if (!task.IsCompleted)
                    {
                        allComplete = false;
                        break;
                    }
                }

                return allComplete;
            }
        }

        /// <summary>
        /// "Cancelling" after a confirmed cancel; before that, "Close" when all tasks are complete
        /// and "Cancel and close" otherwise.
        /// </summary>
        public string CloseCaption
        {
            get
            {
                return
                    !isCloseOnCompletionRequested_
                    ? (IsAllComplete ? "Close" : "Cancel and close")
                    : "Cancelling";
            }
        }

        public ICommand CloseCommand { get; private set; }

        public ICommand ClosingCommand { get; private set; }

        public ICommand SaveMessagesCommand { get; private set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Closes at once only if everything is complete; otherwise it goes through the same
        /// confirmation as a window close attempt.
        /// </summary>
        private void Close()
        {
            if (IsAllComplete)
            {
                RequestCloseDialog();
            }
            else
            {
                CancelAndClose();
            }
        }

        /// <summary>
        /// Disabled after a confirmed cancel, so the user cannot confirm again while tasks wind
        /// down.
        /// </summary>
        private bool CanClose()
        {
            return !isCloseOnCompletionRequested_;
        }

        /// <summary>
        /// Shows a non-blocking confirmation owned by the active window; the choice is handled in
        /// OnClosed.
        /// </summary>
        private void CancelAndClose()
        {
            var window = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
            RadWindow.Confirm(new DialogParameters()
            {
                Owner = window,
                Content = "Cancel all import tasks?",
                Header = "Please confirm.",
                Closed = OnClosed,
                DialogStartupLocation = WindowStartupLocation.CenterOwner
            });
        }
        /// <summary>
        /// Only an explicit confirmation counts; dismissing the dialog gives a null or false result
        /// and changes nothing.
        /// </summary>
        private void OnClosed(object sender, WindowClosedEventArgs e)
        {
            if (e.DialogResult != null && e.DialogResult.Value)
            {
                foreach (var task in tasks_)
                {
                    task.Cancel();
                }

                RequestCloseOnCompletion();
                // If the timer has already stopped, no tick will come to call HandleCompletion, so
                // it is called here to finish the close.
                if (!updateTimer_.IsEnabled)
                {
                    HandleCompletion();
                }
            }
        }

        /// <summary>
        /// The caption is refreshed here because IsAllComplete has changed and nothing else raises
        /// a change for it.
        /// </summary>
        private void HandleCompletion()
        {
            if (isCloseOnCompletionRequested_)
            {
                RequestCloseDialog();
            }
            NotifyPropertyChanged("CloseCaption");
            updateTimer_.Stop();
        }

        /// <summary>
        /// Any parameter that is not a ClosingCommandParameter is ignored and the close goes ahead
        /// unaffected.
        /// </summary>
        private void HandleClosing(object parameter)
        {
            var closingParameter = parameter as WindowClosingBehavior.ClosingCommandParameter;

            if (closingParameter != null)
            {
                if (!IsAllComplete)
                {
                    CancelAndClose();

                    // The window close is blocked while tasks run; the dialog is closed later
                    // through DialogResult once they finish after a confirmed cancel.
                    closingParameter.Cancel = true;
                }
                else
                {
                    closingParameter.Cancel = false;
                }
            }
        }

        /// <summary>
        /// Writes each issue message of the current task on its own line. The default file name
        /// uses the task name, for example "Exp1_messages.txt" in the user's Documents folder.
        /// </summary>
        private void SaveMessages()
        {
            var saveFileDialog = new SaveFileDialog()
            {
                FileName = string.Format("{0}_messages.txt", currentTask.Name),
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                Title = "Save messages"
            };

            var result = saveFileDialog.ShowDialog();
            // A null or false dialog result means the user cancelled, and nothing is written.
            if (result ?? false)
            {
                try
                {
                    using (var stream = new StreamWriter(saveFileDialog.FileName))
                    {
                        foreach (var issue in currentTask.Issues)
                        {
                            stream.WriteLine(issue.Message);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error("Unable to save save messages", e);
                    RadWindow.Alert("Unable to save messages");
                }
            }
        }

        /// <summary>
        /// Requery is forced so CloseCommand picks up the new CanClose value without waiting for
        /// another input event.
        /// </summary>
        private void RequestCloseOnCompletion()
        {
            isCloseOnCompletionRequested_ = true;
            NotifyPropertyChanged("CloseCaption");

            CommandManager.InvalidateRequerySuggested();
        }

        private void RequestCloseDialog()
        {
            DialogResult = true;

            NotifyPropertyChanged("DialogResult");
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
