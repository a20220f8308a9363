/*
 * Presents one experiment import task to the view. It holds a snapshot of the task's state that is
 * refreshed only when Update is called, by a polling owner. All status, progress and action
 * properties are computed from that snapshot. Issues arrive both as an initial batch, sorted by
 * Id, and through the task's IssueAdded event, and are kept in Id order without duplicates. A null
 * task is treated as a failed initialization: the view model is then complete, shows "Failed" and
 * a single error issue, and offers no action.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Diagnostics;
using System.Windows.Input;
using Suite.Utilities;
using Suite.Device.Interfaces;
using Suite.Utilities.ViewModel;

namespace Suite.Module.Common.ViewModels
{
    public class ExperimentImportTaskViewModel : INotifyPropertyChanged
    {
        private Dispatcher dispatcher_;
        private IDeviceImportExperiment experiment_;
        private string experimentFilePath_;
        private IImportTask task_;
        private ImportStateInfo stateInfo_;
        private ObservableCollection<ExperimentImportIssueViewModel> issues_;

        public ExperimentImportTaskViewModel(IDeviceImportExperiment experiment, string experimentFilePath, IImportTask task)
        {
            // Captured so that issue events can be marshalled back to the thread that created the
            // view model and its bound collection.
            dispatcher_ = Dispatcher.CurrentDispatcher;
            issues_ = new ObservableCollection<ExperimentImportIssueViewModel>();

            TaskActionCommand = new RelayCommand(param => ExecuteTaskAction(), param => CanExecuteTaskAction());

            experiment_ = experiment;
            experimentFilePath_ = experimentFilePath;

            // The state snapshot is taken and the event subscribed before existing issues are
            // copied, so an issue raised in between may arrive twice; OnIssueAdded skips repeated
            // Ids.
            if (task != null)
            {
                task_ = task;
                stateInfo_ = task_.StateInfo;
                task.IssueAdded += OnIssueAdded;

                var issues = task.GetIssues();
                if (issues != null)
                {
                    issues = issues.OrderBy(i => i.Id);
                    foreach (var issue in issues)
                    {
                        issues_.Add(new ExperimentImportIssueViewModel(issue));
                    }
                }
            }
            else
            {
                // Id 0 with Error severity; the message shows as "ERROR\tFailed to initialize.
                // Connection lost?".
                issues_.Add(new ExperimentImportIssueViewModel(new ImportIssue(0, ImportIssueSeverity.Error, "Failed to initialize. Connection lost?")));
            }
        }
        
        /// <summary>
        /// Once a snapshot shows Completed, later calls do nothing, so the final state stays fixed
        /// and no further change notifications are raised.
        /// </summary>
        public void Update()
        {
            if (task_ != null && stateInfo_.State != ImportState.Completed)
            {
                stateInfo_ = task_.StateInfo;

                NotifyPropertyChanged("IsCompleted");
                NotifyPropertyChanged("Status");
                NotifyPropertyChanged("Progress");
                NotifyPropertyChanged("IsProgressIndeterminate");

                NotifyPropertyChanged("IsTaskActionAvailable");
                NotifyPropertyChanged("TaskActionTitle");
            }
        }

        public void Cancel()
        {
            if (task_ != null)
            {
                task_.Cancel();
            }
        }

        public string Name
        {
            get
            {
                return experiment_.Name;
            }
        }

        /// <summary>
        /// True with no task, so a failed initialization never keeps the dialog waiting.
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                return
                    (task_ == null) ||
                    stateInfo_.State == ImportState.Completed;
            }
        }

        /// <summary>
        /// Maps the snapshot state to a label. When it is Completed, the label comes from the
        /// result instead, and NA at that point trips an assertion and yields an empty string.
        /// </summary>
        public string Status
        {
            get
            {
                var status = string.Empty;

                if (task_ != null)
                {
                    switch (stateInfo_.State)
                    {
                        case ImportState.Waiting:
                            status = "Waiting";
                            break;

                        case ImportState.Downloading:
                            status = "Downloading";
                            break;

                        case ImportState.Importing:
                            status = "Importing";
                            break;

                        case ImportState.Cancelling:
                            status = "Cancelling";
                            break;

                        case ImportState.Completed:
                            switch (stateInfo_.Result)
                            {
                                case ImportResult.NA:
                                    Trace.Assert(false);
                                    break;

                                case ImportResult.Success:
                                    status = "Success";
                                    break;

                                case ImportResult.Failure:
                                    status = "Failure";
                                    break;

                                case ImportResult.Cancelled:
                                    status = "Cancelled";
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    status = "Failed";
                }

                return status;
            }
        }

        public int Progress
        {
            get
            {
                var progress = 0;

                if (task_ != null)
                {
                    // A completed task always reports 100 whatever the snapshot's own progress
                    // value is.
                    progress =
                        stateInfo_.State != ImportState.Completed
                        ? stateInfo_.Progress
                        : 100;
                    // Clamped to 0..100, so a reported 150 shows as 100 and a negative value such
                    // as -1 shows as 0.
                    progress = Math.Min(100, Math.Max(0, progress));
                }
                else
                {
                    progress = 100;
                }

                return progress;
            }
        }

        /// <summary>
        /// A negative progress on an unfinished task means the amount is unknown; for example,
        /// Progress -1 while Downloading gives true.
        /// </summary>
        public bool IsProgressIndeterminate
        {
            get
            {
                if (task_ == null)
                {
                    return false;
                }

                return stateInfo_.State != ImportState.Completed && stateInfo_.Progress < 0;
            }
        }

        public IEnumerable<ExperimentImportIssueViewModel> Issues
        {
            get
            {
                return issues_;
            }
        }

        public bool IsTaskActionAvailable
        {
            get
            {
                return CanExecuteTaskAction();
            }
        }

        /// <summary>
        /// The same command serves both actions, so the caption follows the state that
        /// ExecuteTaskAction switches on.
        /// </summary>
        public string TaskActionTitle
        {
            get
            {
                return
                    (stateInfo_.State == ImportState.Completed)
                    ? "Show in folder"
                    : "Cancel";
            }
        }

        public ICommand TaskActionCommand { get; private set; }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        
        #endregion

        /// <summary>
        /// Inserts the new issue after the last one with a smaller Id. For example, with Ids
        /// [1,3,5] and a new Id 4, the scan passes 5, stops at 3, and inserts at index 2, giving
        /// [1,3,4,5]. If an equal Id is met first, nothing is inserted.
        /// </summary>
        private void OnIssueAdded(object sender, ImportIssueAddedEventArgs eventArgs)
        {
            dispatcher_.BeginInvoke(new Action(() =>
            {
                var found = false;
                // The scan runs from the end because new issues usually carry the highest Id, so
                // it normally stops at once.
                var index = issues_.Count;
                for (; index > 0; --index)
                {
                    if (issues_[index - 1].Model.Id < eventArgs.Issue.Id)
                    {
                        break;
                    }

                    if (issues_[index - 1].Model.Id == eventArgs.Issue.Id)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    issues_.Insert(index, new ExperimentImportIssueViewModel(eventArgs.Issue));
                }
            }));
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Assumes a task exists; the command's CanExecute ensures this when the command is invoked
        /// through bindings.
        /// </summary>
        public void ExecuteTaskAction()
        {
            Trace.Assert(task_ != null);

            if (stateInfo_.State == ImportState.Completed)
            {
                ShowInFolder();
            }
            else
            {
                Cancel();
            }
        }

        /// <summary>
        /// Enabled while the task is running, to cancel, or after a successful completion, to open
        /// the folder. After a failed or cancelled completion, or with no task, it is disabled.
        /// </summary>
        private bool CanExecuteTaskAction()
        {
            return 
                (task_ != null) &&
                (stateInfo_.State != ImportState.Completed || stateInfo_.Result == ImportResult.Success);
        }

        private void ShowInFolder()
        {
            FolderUtils.OpenFolderAndSelectItem(experimentFilePath_);
        }
    }
}
