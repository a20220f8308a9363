/*
 * Shows every dialog the main window needs and hands the user's answers for changes to the main
 * model it holds. Yes/no questions and reports are message boxes through CommonDialogs. Names and
 * values are edited in a ConfigWindow over ConfigNameValueBinding items, whose Value each flow
 * reads back after the dialog returns true. Target calls are wrapped so that a ConnectionException
 * becomes an error report rather than escaping, and edits the project refuses are shown with the
 * exception's message. Deployment checks the project, asks for a name until the user accepts a
 * replacement or cancels, and passes a duration estimated from the timing model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using MivetixClientEnv;
using MivetixNET;
using MivetixNET.Timing;
using SequenceTool.Models;
using SequenceTool.ViewModels;
using ConfigValidity = MivetixClientEnv.ConfigValidity;
using ConnectionException = MivetixClientEnv.ConnectionException;

namespace SequenceTool.Controls
{
    /// <summary>
    /// The main window's dialogs: confirmations and reports as message boxes, names and values
    /// (configuration, target address, sequence names, deployment, manual calls) in the
    /// name/value dialog, and the windows for deployed sequences, previews and bug reports. The
    /// dialogs that change the project do so through the main model.
    /// </summary>
    public class MainDialogService : IMainDialogService
    {
        /// <summary>
        /// Every flow reaches the project, its configuration and the target through this model.
        /// </summary>
        private readonly IMainModel mainModel;

        public MainDialogService(IMainModel mainModel)
        {
            this.mainModel = mainModel;
        }

        /// <summary>
        /// Edits the project's configuration; the operation goes on (next) once it is valid.
        /// </summary>
        public void ConfigureDeployment(NextAction next = null)
        {
            // A false result covers a cancelled dialog, a missing schema and a rejected
            // configuration, and the last two have already been reported, so the operation simply
            // stops.
            if (!EditConfiguration())
                return;
            // Acceptance by the model is not enough. next runs only when validation gives Valid,
            // and any other result is reported and next is dropped.
            if (mainModel.ValidateConfiguration() != ConfigValidity.Valid)
                ReportInvalidDeploymentConfiguration();
            else if (next != null)
                next();
        }

        public void TimeDeployment()
        {
            // EstimateDuration gives NaN when any timing node is invalid. "0.#" keeps at most one
            // decimal: 12.0 shows as "12" and 12.34 as "12.3".
            double duration = EstimateDuration();
            if (double.IsNaN(duration))
                CommonDialogs.ShowWarning("The duration of the sequence cannot be estimated.");
            else
                CommonDialogs.ShowInformation("The sequence takes about {0} seconds.", duration.ToString("0.#"));
        }

        /// <summary>
        /// Calls a method of the target's manual control on its own, with argument values the
        /// user gives.
        /// </summary>
        public void ControlTarget()
        {
            // Each choice is "Tool.Method" for a method whose tool set is available in the
            // manual-control tool set. The first choice is preselected, and the value is null when
            // there are none.
            List<string> methods = mainModel.Project.Tools
                .SelectMany(t => t.Methods.Where(m => ToolSetAvailability.IsAvailableIn(m.ToolSet, mainModel.ManualControlToolSet)).Select(m => t.Name + "." + m.Name))
                .ToList();
            ConfigNameValueBinding methodItem = new ConfigNameValueBinding("Method", methods.FirstOrDefault(), methods);
            // Cancelling, or a value that is not one of the listed names (null included, as when
            // no method is available), ends the call without a message.
            if (!ShowDialog("Manual control", methodItem) || !methods.Contains(methodItem.Value))
                return;
            // The split is at the first dot only, into at most two parts: "Tool.Method" gives
            // "Tool" and "Method".
            string[] names = methodItem.Value.Split(new[] { '.' }, 2);
            // The record is looked up again by its two name parts in the same tool list the
            // choices were built from.
            IMethodRecord method = mainModel.Project.Tools.First(t => t.Name == names[0]).Methods.First(m => m.Name == names[1]);
            // Each argument starts from its default written as an expression string, with its
            // description as help and no fixed choices.
            ConfigNameValueBinding[] arguments = method.Arguments
                .Select(a => new ConfigNameValueBinding(a.Name, TypeSystem.ValueToExpressionString(a.DefaultValue), null, a.Description))
                .ToArray();
            // A method without arguments is invoked at once with no second dialog. With arguments,
            // cancelling stops before any call.
            if (arguments.Length != 0 && !ShowDialog(methodItem.Value, arguments))
                return;
            try
            {
                // The edited strings are sent paired with their argument names, in the method's
                // declared order.
                mainModel.InvokeToolMethod(names[0], names[1], arguments.Select(a => new IToolCallStatement.ArgumentBinding { name = a.Name, value = a.Value }).ToList());
            }
            catch (ConnectionException e)
            {
                // Only connection failures are caught here; other exceptions from the invocation
                // propagate.
                ReportConnectionError(e);
            }
        }

        /// <summary>
        /// Deploys the checked project under a name the user gives, replacing a deployed sequence
        /// of that name only when the user agrees.
        /// </summary>
        public void DeploySequence()
        {
            // Check gives null when the project has errors, and then no name is asked for.
            Deployment? deployment = mainModel.Check();
            if (deployment == null)
            {
                ReportCheckSequenceErrors();
                return;
            }
            ConfigNameValueBinding name = new ConfigNameValueBinding("Name", mainModel.SuggestDeployedSequenceName());
            ConfigNameValueBinding setActive = new ConfigNameValueBinding("Set active", "Yes", new[] { "Yes", "No" });
            try
            {
                bool exists;
                // replace is three-way: true goes on (also when no sequence has the name), false
                // reopens the dialog, and null (Cancel in the replace prompt) abandons the
                // deployment.
                bool? replace;
                // Example: the user enters "A" and the target already has "A". Answering No
                // reopens the dialog with "A" still in it, while Yes leaves the loop with exists
                // true.
                do
                {
                    if (!ShowDialog("Deploy sequence", name, setActive))
                        return;
                    // -1 means no deployed sequence has that name.
                    exists = mainModel.FindDeployedSequenceIdByName(name.Value) != -1;
                    replace = exists ? ConfirmReplaceDeployedSequence(name.Value) : true;
                    if (replace == null)
                        return;
                }
                while (replace == false);
                // The duration is passed in whole seconds rounded up, so 12.1 becomes 13, and an
                // unknown (NaN) duration becomes 0.
                double duration = EstimateDuration();
                // exists is true exactly when the user agreed to replace a sequence of the same
                // name.
                if (mainModel.DeployToTarget(name.Value, deployment.Value, double.IsNaN(duration) ? 0 : (int)Math.Ceiling(duration), setActive.Value == "Yes", exists))
                    ReportDeploySequenceToTargetSuccess();
                else
                    ReportDeploySequenceToTargetError();
            }
            catch (ConnectionException e)
            {
                // This covers connection errors from the name lookup and from the deployment
                // alike.
                ReportConnectionError(e);
            }
        }

        /// <summary>
        /// The sequences deployed on the target: run, delete, make active, view or save as a
        /// project the selected one.
        /// </summary>
        public void ManageDeployedSequences()
        {
            // The window is built first so that the closures below can capture its controls.
            DeployedSequencesManagementWindow window = new DeployedSequencesManagementWindow { Owner = Application.Current.MainWindow };
            // refresh reloads the list and the active label from the target. A connection error is
            // reported instead of thrown, so the window stays open.
            Action refresh = () => OnTarget(() =>
            {
                window.sequences.ItemsSource = mainModel.GetDeployedSequences().ToList();
                // A null record (no active sequence) is shown as "none".
                ISequenceRecord active = mainModel.GetDeployedSequenceById(mainModel.GetActiveDeployedSequenceId());
                window.activeText.Text = "Active: " + (active != null ? active.Name : "none");
            });
            // Runs a button's action on the selected record, with connection errors reported. It
            // then always refreshes, even with nothing selected or after a failed action, so the
            // list shows the target's current state.
            Action<Action<ISequenceRecord>> onSelected = action =>
            {
                ISequenceRecord record = window.sequences.SelectedItem as ISequenceRecord;
                if (record != null)
                    OnTarget(() => action(record));
                refresh();
            };
            window.runButton.Click += (sender, e) => onSelected(r =>
            {
                // A problem is reported only when the user confirmed and the model returned false.
                // Declining does nothing.
                if (ConfirmRunDeployedSequenceOnTarget(r.Name) && !mainModel.RunDeployedSequenceOnTarget(r.Id))
                    ReportDeployedSequenceGoneOrLocked(r.Name);
            });
            window.deleteButton.Click += (sender, e) => onSelected(r =>
            {
                if (ConfirmDeleteDeployedSequence(r.Name))
                {
                    if (mainModel.DeleteSequence(r.Id))
                        ReportDeployedSequenceDeleted(r.Name);
                    else
                        ReportDeployedSequenceGoneOrLocked(r.Name);
                }
            });
            window.activeButton.Click += (sender, e) => onSelected(r =>
            {
                // Making a sequence active asks for no confirmation.
                if (!mainModel.SetActiveDeployedSequenceId(r.Id))
                    ReportDeployedSequenceGoneOrLocked(r.Name);
            });
            window.viewButton.Click += (sender, e) => onSelected(r =>
            {
                try
                {
                    // A null model means the target holds no project for this sequence. Version
                    // and data errors are reported separately by exception type.
                    IMainModel deployed = mainModel.CreateDeployedSequenceModel(r);
                    if (deployed != null)
                        PreviewProject(new ProjectPreviewViewModel(deployed));
                    else
                        ReportDeployedSequenceProjectMissing(r.Name);
                }
                catch (DataVersionException)
                {
                    ReportUnsupportedProjectVersion(r.Name);
                }
                catch (DataException)
                {
                    ReportInvalidProject(r.Name);
                }
            });
            window.saveButton.Click += (sender, e) => onSelected(r =>
            {
                // The suggested file name is the sequence name followed by
                // DefaultProjectFileExtension. A null path means the user cancelled, and nothing
                // is saved.
                string path = RequestProjectSavePath(r.Name + mainModel.DefaultProjectFileExtension);
                if (path != null && !mainModel.SaveDeployedProject(r, path))
                    ReportDeployedSequenceProjectMissing(r.Name);
            });
            // The list is filled before showing, and ShowDialog blocks until the window is closed.
            refresh();
            window.ShowDialog();
        }

        public void PreviewProject(ProjectPreviewViewModel viewModel)
        {
            new ProjectPreviewWindow { Owner = Application.Current.MainWindow, DataContext = viewModel }.ShowDialog();
        }

        public void AddProjectItem(ProjectItemType itemType)
        {
            // Only sequences are added through the name dialog here. Every other item type goes to
            // the edit flow with no name.
            if (itemType != ProjectItemType.Sequence)
            {
                EditProjectItem(itemType, null);
                return;
            }
            // The name starts empty. The project decides whether it is acceptable, and a refusal
            // is shown through OnProjectItem.
            ConfigNameValueBinding name = new ConfigNameValueBinding("Name", string.Empty);
            if (ShowDialog("Add sequence", name))
                OnProjectItem(() => mainModel.Project.AddSequence(name.Value));
        }

        /// <summary>
        /// Renames a sequence, edits the configuration, or sets the project's target address.
        /// </summary>
        public void EditProjectItem(ProjectItemType itemType, string name)
        {
            if (itemType == ProjectItemType.Configuration)
            {
                EditConfiguration();
            }
            else if (itemType == ProjectItemType.Sequence)
            {
                ConfigNameValueBinding newName = new ConfigNameValueBinding("Name", name);
                // Cancelling, or leaving the name unchanged, makes no call to the project.
                if (ShowDialog("Rename sequence", newName) && newName.Value != name)
                    OnProjectItem(() => mainModel.Project.RenameSequence(name, newName.Value));
            }
            else
            {
                // Any item type other than Configuration or Sequence is treated as the project
                // item that holds the target address.
                ConfigNameValueBinding address = new ConfigNameValueBinding("Target address", mainModel.Project.TargetAddress);
                if (!ShowDialog("Project", address))
                    return;
                // Validity is checked on the value as entered (null counts as empty), but the
                // value is stored trimmed. An invalid address is shown as the user entered it.
                if (MainModel.IsValidTargetAddress(address.Value ?? string.Empty))
                    mainModel.SetProjectTargetAddress(address.Value.Trim());
                else
                    ReportInvalidTargetAddress(address.Value);
            }
        }

        public bool ConfirmToolSetDiff()
        {
            return Confirm("The target's tool set differs from the project's. Take the target's tool set?");
        }

        public bool ConfirmOpenInvalidConfiguration()
        {
            return Confirm("The project's configuration is invalid. Open the project anyway?");
        }

        public bool ConfirmSaveIncompleteConfiguration()
        {
            return Confirm("The project's configuration is incomplete. Save the project anyway?");
        }

        public bool ConfirmRemoveItem(string name)
        {
            return Confirm("Remove {0} from the project?", name);
        }

        public bool ConfirmRunDeployedSequenceOnTarget(string name)
        {
            return Confirm("Run the deployed sequence {0} on the target?", name);
        }

        /// <summary>
        /// Cancel gives null, Yes gives true, and No or any other result gives false.
        /// </summary>
        public bool? ConfirmReplaceDeployedSequence(string name)
        {
            MessageBoxResult result = CommonDialogs.ShowConfirmation("The target has a sequence named {0}. Replace it?", MessageBoxButton.YesNoCancel, name);
            return result == MessageBoxResult.Cancel ? (bool?)null : result == MessageBoxResult.Yes;
        }

        public bool ConfirmDeleteDeployedSequence(string name)
        {
            return Confirm("Delete the deployed sequence {0} from the target?", name);
        }

        public void ReportServiceStartError(string title)
        {
            CommonDialogs.ShowError("The service {0} could not be started.", title);
        }

        public void ReportAncientService(string title)
        {
            CommonDialogs.ShowWarning("The target's {0} service is older than this tool supports.", title);
        }

        public void ReportFuturisticService(string title)
        {
            CommonDialogs.ShowWarning("The target's {0} service is newer than this tool supports.", title);
        }

        public void ReportUnsupportedServiceVersion(string title)
        {
            CommonDialogs.ShowError("The target's {0} service has a version this tool does not support.", title);
        }

        public void ReportDeploySequenceToTargetSuccess()
        {
            CommonDialogs.ShowInformation("The sequence was deployed to the target.");
        }

        public void ReportDeploySequenceToTargetError()
        {
            CommonDialogs.ShowError("The sequence could not be deployed to the target.");
        }

        /// <summary>
        /// Only the exception's message is shown.
        /// </summary>
        public void ReportConnectionError(Exception e)
        {
            CommonDialogs.ShowError("Target connection error: {0}", e.Message);
        }

        public void ReportInvalidTargetAddress(string targetAddress)
        {
            CommonDialogs.ShowError("'{0}' is not a valid target address.", targetAddress);
        }

        /// <summary>
        /// Shown until the connection attempt ends; closing it cancels the attempt.
        /// </summary>
        public void ReportConnecting(string targetAddress, ITask task)
        {
            ReportedTaskHandle handle = new ReportedTaskHandle("Connecting to " + targetAddress + "...");
            // Cancelling is wired only when the task supports it. Otherwise closing the window
            // leaves the attempt running.
            if (task.IsCancelSupported)
                handle.Cancelled += (sender, e) => task.Cancel();
            // HandleCompleted marks the handle completed before closing the window, so the close
            // is not taken as a cancel.
            task.Completion += (sender, e) => handle.HandleCompleted();
            // Show is modeless, so this returns while the attempt goes on.
            handle.Show();
        }

        public void ReportMissingConfigurationSchema()
        {
            CommonDialogs.ShowWarning("The project has no configuration schema. Connect to the target to get it.");
        }

        public void ReportCheckSequenceNoErrors()
        {
            CommonDialogs.ShowInformation("The project has no errors.");
        }

        public void ReportCheckSequenceErrors()
        {
            CommonDialogs.ShowError("The project has errors. See the error list.");
        }

        public void ReportInvalidDeploymentConfiguration()
        {
            CommonDialogs.ShowError("The project's configuration is not valid.");
        }

        public void ReportUnsupportedProjectVersion(string name)
        {
            CommonDialogs.ShowError("{0} was made by a version of this tool that is not supported.", name);
        }

        public void ReportInvalidProject(string name)
        {
            CommonDialogs.ShowError("{0} is not a valid project.", name);
        }

        public void ReportProjectLoadFailed(string projectPath)
        {
            CommonDialogs.ShowError("The project {0} could not be opened.", projectPath);
        }

        public void ReportProjectSaveSuccess(string projectPath)
        {
            CommonDialogs.ShowInformation("The project was saved to {0}.", projectPath);
        }

        public void ReportProjectSaveFailed(string projectPath)
        {
            CommonDialogs.ShowError("The project could not be saved to {0}.", projectPath);
        }

        public void ReportDeployedSequenceDeleted(string name)
        {
            CommonDialogs.ShowInformation("The deployed sequence {0} was deleted.", name);
        }

        public void ReportDeployedSequenceGoneOrLocked(string name)
        {
            CommonDialogs.ShowError("The deployed sequence {0} is gone or in use.", name);
        }

        public void ReportDeployedSequenceProjectMissing(string name)
        {
            CommonDialogs.ShowError("The target holds no project for the deployed sequence {0}.", name);
        }

        public void ReportFollowUnknownError()
        {
            CommonDialogs.ShowError("The target's run cannot be followed.");
        }

        public void ReportFollowConcurrencyError()
        {
            CommonDialogs.ShowError("Another sequence started on the target; its run is not followed.");
        }

        public void ReportFollowLocalProjectHasErrors()
        {
            CommonDialogs.ShowError("The project has errors and was not run. See the error list.");
        }

        public void ReportFollowRemoteProjectInvalid()
        {
            CommonDialogs.ShowError("The project the target holds for its run is not valid.");
        }

        public void ReportFollowRemoteProjectUnsupportedVersion()
        {
            CommonDialogs.ShowError("The project the target holds for its run was made by a version of this tool that is not supported.");
        }

        public void ReportFollowRemoteProjectMissing()
        {
            CommonDialogs.ShowError("The target holds no project for its run.");
        }

        public void ReportFollowRemoteSequenceDeleted()
        {
            CommonDialogs.ShowError("The sequence the target runs has been deleted.");
        }

        /// <summary>
        /// Shown until the pause request is answered; closing it abandons the request.
        /// </summary>
        public AReportedAsyncTaskHandle BeginReportPausing()
        {
            // The handle is returned unshown. The caller shows it and calls HandleCompleted when
            // the request is answered.
            return new ReportedTaskHandle("Pausing the target...");
        }

        public void ReportPausingFailed()
        {
            CommonDialogs.ShowError("The target could not be paused.");
        }

        public void ReportBugReportSuccess()
        {
            CommonDialogs.ShowInformation("The bug report was sent.");
        }

        public void ReportBugReportFailed()
        {
            CommonDialogs.ShowError("The bug report could not be sent.");
        }

        public bool? ConfirmSaveProject()
        {
            MessageBoxResult result = CommonDialogs.ShowConfirmation("The project has changed. Save it?", MessageBoxButton.YesNoCancel);
            // Cancel gives null, meaning the caller should abandon what it was about to do. Yes
            // gives true and No gives false.
            return result == MessageBoxResult.Cancel ? (bool?)null : result == MessageBoxResult.Yes;
        }

        public string RequestProjectLoadPath()
        {
            OpenFileDialog dialog = new OpenFileDialog { Filter = ProjectFilter() };
            // A cancelled dialog gives null.
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public string RequestProjectSavePath(string fileName = null)
        {
            // A null fileName leaves the name box empty. DefaultExt supplies the extension when
            // the user types none.
            SaveFileDialog dialog = new SaveFileDialog { Filter = ProjectFilter(), FileName = fileName ?? string.Empty, DefaultExt = mainModel.DefaultProjectFileExtension };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public void ShowBugReportDialog()
        {
            new BugReportWindow { Owner = Application.Current.MainWindow }.ShowDialog();
        }

        private string ProjectFilter()
        {
            // With an extension E the filter reads "Projects (*E)|*E|All files (*.*)|*.*", each
            // label followed by its pattern.
            return string.Format("Projects (*{0})|*{0}|All files (*.*)|*.*", mainModel.DefaultProjectFileExtension);
        }

        private static bool Confirm(string message, params string[] args)
        {
            // Only Yes counts. No, Cancel or closing the box give false.
            return CommonDialogs.ShowConfirmation(message, args) == MessageBoxResult.Yes;
        }

        private static bool ShowDialog(string title, params ConfigNameValueBinding[] items)
        {
            // Only an OK result (true) counts. Callers read each item's Value afterwards, as
            // edited in the window.
            return new ConfigWindow { Owner = Application.Current.MainWindow, DataContext = new DialogModel(title, items) }.ShowDialog() == true;
        }

        /// <summary>
        /// The project's configuration in the name/value dialog, a setting of an enumeration
        /// chosen among its members; false when the user cancels or gives an invalid one.
        /// </summary>
        private bool EditConfiguration()
        {
            IProjectModel project = mainModel.Project;
            // With no group there is nothing to edit, and the user is told to connect to get the
            // schema.
            if (project.ConfigSchema.Groups.Count == 0)
            {
                ReportMissingConfigurationSchema();
                return false;
            }
            // The group and setting pairs are kept in a list so that settings[i] and items[i] name
            // the same setting when the values are written back.
            List<Tuple<IConfigSettingGroup, IConfigSetting>> settings = project.ConfigSchema.Groups
                .SelectMany(g => g.Settings.Select(s => Tuple.Create(g, s))).ToList();
            // Each item starts from the stored value when the config has one, otherwise from the
            // setting's default. Enumeration settings get their members as choices; others are
            // free text.
            ConfigNameValueBinding[] items = settings.Select(s => new ConfigNameValueBinding(s.Item2.FriendlyName,
                project.Config.Contains(s.Item1.Name, s.Item2.Name) ? project.Config.Get(s.Item1.Name, s.Item2.Name) : s.Item2.DefaultValue,
                s.Item2 is IConfigEnumSetting ? ((IConfigEnumSetting)s.Item2).Members : null, s.Item2.Description)).ToArray();
            if (!ShowDialog("Configuration", items))
                return false;
            // The values go into the result of Clone, which is handed to the model whole. Every
            // setting is written, unchanged ones included.
            IConfig config = project.Config.Clone();
            for (int i = 0; i < settings.Count; i++)
                config.Set(settings[i].Item1.Name, settings[i].Item2.Name, items[i].Value);
            try
            {
                // The model signals a rejected configuration with ArgumentException, which is
                // reported and counts as failure.
                mainModel.SetProjectConfig(config);
                return true;
            }
            catch (ArgumentException)
            {
                ReportInvalidDeploymentConfiguration();
                return false;
            }
        }

        /// <summary>
        /// The duration of the checked project's script, NaN when it can't be known.
        /// </summary>
        private double EstimateDuration()
        {
            // Only the top-level children are summed: durations 2.5 and 4 give 6.5, no children
            // give 0, and one Invalid child makes the whole estimate NaN.
            INode[] nodes = mainModel.CreateTimingModel().Children;
            return nodes.Any(n => n.Validity == NodeValidity.Invalid) ? double.NaN : nodes.Sum(n => n.Duration);
        }

        /// <summary>
        /// A ConnectionException becomes an error report; other exceptions pass through.
        /// </summary>
        private void OnTarget(Action job)
        {
            try
            {
                job();
            }
            catch (ConnectionException e)
            {
                ReportConnectionError(e);
            }
        }

        /// <summary>
        /// A project item the project refuses (a name in use, a read-only project) is reported.
        /// </summary>
        private static void OnProjectItem(Action change)
        {
            // Only ArgumentException and InvalidOperationException become a message; any other
            // exception propagates.
            try
            {
                change();
            }
            catch (Exception e) when (e is ArgumentException || e is InvalidOperationException)
            {
                CommonDialogs.ShowError("{0}", e.Message);
            }
        }

        /// <summary>
        /// A small window that stands while a task goes on; closing it before the task ends
        /// abandons the task.
        /// </summary>
        private class ReportedTaskHandle : AReportedAsyncTaskHandle
        {
            /// <summary>
            /// The window is created once, in the constructor; Show and HandleCompleted both act on
            /// it.
            /// </summary>
            private readonly Window window;
            /// <summary>
            /// Tells the Closed handler whether the close came from HandleCompleted or from the
            /// user.
            /// </summary>
            private bool isCompleted;

            public ReportedTaskHandle(string message)
            {
                window = new Window
                {
                    Title = Strings.ResourceManager.GetString("Control_CommonDialogs_InformationTitle"),
                    Content = new TextBlock { Text = message, Margin = new Thickness(24) },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
                // Closed fires for both kinds of close, and only a close before HandleCompleted is
                // reported as a cancel.
                window.Closed += (sender, e) =>
                {
                    if (!isCompleted)
                        NotifyCancelled();
                };
            }

            public override void Show()
            {
                window.Show();
            }

            public override void HandleCompleted()
            {
                // Set before Close so that the Closed handler sees a completed task and does not
                // report a cancel.
                isCompleted = true;
                window.Close();
            }
        }
    }
}
