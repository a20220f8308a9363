/*
 * Mirrors the main model into bindable lists: sequences, followed sequences, documents, errors,
 * services and the project tree. Most of them are rebuilt wholesale in the main model's event
 * handlers and then announced through PropertyChanged. Commands call private methods that ask the
 * user through the dialog service before acting and report the outcome afterwards. Their
 * can-execute checks read project, connection and editing state straight from the main model. The
 * project's SequenceAdded and SequenceRemoved handlers keep the sequence view models, their
 * documents and the tree in step. The selection in the active sequence document drives
 * PropertyContext and PropertyEditor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Input;
using MivetixClientEnv;
using SequenceTool.Models;
using SequenceTool.Statements;
using SequenceTool.ViewModels.Properties;
using Suite.Utilities.ViewModel;
using TelvaLio.Services;
using ConnectionException = MivetixClientEnv.ConnectionException;

namespace SequenceTool.ViewModels
{
    /// <summary>
    /// The main window's view model: the open project (its tree, sequences and their documents,
    /// errors, toolbox, the selected statement's properties), the target's state and services,
    /// and the commands of the project, script and target jobs, each carried out by the main
    /// model, with what needs the user asked and reported through the main dialogs. While another
    /// project than the open one is followed, its sequences are the documents' context.
    /// </summary>
    public class MainViewModel : IMainViewModel
    {
        private readonly IMainModel mainModel;
        private readonly IMainDialogService dialogService;
        private readonly IServiceManager serviceManager;
        /// <summary>
        /// Open documents, which may belong to the open project or to a followed project; each
        /// document's Context tells them apart.
        /// </summary>
        private readonly ObservableCollection<DocumentViewModel> documents = new ObservableCollection<DocumentViewModel>();
        private readonly ObservableCollection<SequenceViewModel> sequences = new ObservableCollection<SequenceViewModel>();
        /// <summary>
        /// View models for the followed project's sequences, filled only while a project other than
        /// the open one is followed. FindSequenceViewModel searches them together with sequences.
        /// </summary>
        private readonly List<SequenceViewModel> followedSequences = new List<SequenceViewModel>();
        /// <summary>
        /// Replaced with a new list each time it changes, never edited in place, so each change is
        /// announced once through PropertyChanged.
        /// </summary>
        private IList<ErrorItemViewModel> errors = new List<ErrorItemViewModel>();
        private IList<ServiceViewModel> services = new List<ServiceViewModel>();
        private IList<ProjectTreeItemViewModel> projectTree = new List<ProjectTreeItemViewModel>();
        /// <summary>
        /// Null until first read with a project open. It is built then and kept until
        /// OnToolSetChanged clears it.
        /// </summary>
        private IList<IToolBoxStatementFactory> toolBox;
        private DocumentViewModel activeDocument;
        /// <summary>
        /// The open project, the followed project while one other than the open project is
        /// followed, or null when no project is open.
        /// </summary>
        private object documentContext;
        /// <summary>
        /// The one statement selected in the active document. It is null when no sequence document
        /// is active or when zero or several statements are selected.
        /// </summary>
        private StatementNode selectedStatement;
        private bool isSelectedStatementReadOnly;

        public MainViewModel(IMainModel mainModel, IMainDialogService dialogService, IServiceManager serviceManager)
        {
            this.mainModel = mainModel;
            this.dialogService = dialogService;
            this.serviceManager = serviceManager;

            NewProjectCommand = new RelayCommand(param => NewProject());
            OpenProjectCommand = new RelayCommand(param => OpenProject());
            // A parameter that is not a string disables the command, so the cast in Open always
            // succeeds.
            OpenRecentProjectCommand = new RelayCommand(param => Open((string)param), param => param is string);
            SaveProjectCommand = new RelayCommand(param => SaveProject(), param => mainModel.IsProjectOpen);
            SaveProjectAsCommand = new RelayCommand(param => SaveProjectAs(), param => mainModel.IsProjectOpen);
            CheckSequenceCommand = new RelayCommand(param => CheckSequence(), param => mainModel.IsProjectOpen);
            RunOnTargetCommand = new RelayCommand(param => WithValidConfiguration(RunOnTarget), param => IsConnected && IsEditing);
            StopTargetCommand = new RelayCommand(param => OnTarget(mainModel.StopTarget), param => IsConnected);
            DeployToTargetCommand = new RelayCommand(param => WithValidConfiguration(dialogService.DeploySequence), param => IsConnected && IsEditing);
            // Nothing in the tool says what blanking a target does.
            BlankTargetCommand = new RelayCommand(param => { }, param => false);
            // Connecting needs an open project and an idle connection, so it is disabled while a
            // connection is being made or is up.
            ConnectCommand = new RelayCommand(param => Connect(), param => mainModel.IsProjectOpen && mainModel.ConnectionState == ConnectionState.Idle);
            // Enabled in every state except Idle, so an attempt still in progress can be dropped
            // as well as an established connection.
            DisconnectCommand = new RelayCommand(param => mainModel.Disconnect(), param => mainModel.ConnectionState != ConnectionState.Idle);
            ActivateDeploymentTimingCommand = new RelayCommand(param => TimeDeployment(), param => mainModel.IsProjectOpen);
            ActivateManualControlCommand = new RelayCommand(param => dialogService.ControlTarget(), param => IsConnected);
            ManageDeployedSequencesCommand = new RelayCommand(param => dialogService.ManageDeployedSequences(), param => IsConnected);
            // Any ConnectionException is caught by OnTarget. Every other failure comes back as a
            // FollowResult and is reported.
            FollowSequenceCommand = new RelayCommand(param => OnTarget(() => ReportFollowResult(mainModel.FollowTarget())), param => IsConnected && IsEditing);
            // Enabled only while following a project that differs from the open one, since that
            // project has no other way to be saved.
            SaveFollowedProjectCommand = new RelayCommand(param => SaveFollowedProject(), param => IsFollowing && mainModel.FollowedProject != mainModel.Project);
            StartServiceCommand = new RelayCommand(param => StartService((ServiceViewModel)param), param => param is ServiceViewModel);

            mainModel.ProjectLoaded += (sender, e) => OnProjectLoaded();
            mainModel.ProjectUnloaded += (sender, e) => OnProjectUnloaded();
            mainModel.ProjectSaved += (sender, e) => UpdateProjectTree();
            mainModel.StateChanged += (sender, e) => OnStateChanged();
            mainModel.EditingStateChanged += (sender, e) => OnEditingStateChanged();
            mainModel.TargetSequencerStateChanged += (sender, e) => OnTargetSequencerStateChanged();
            mainModel.ErrorListChanged += (sender, e) => OnErrorListChanged();
            mainModel.ToolSetChanged += (sender, e) => OnToolSetChanged();
            mainModel.SequenceOpenRequested += (sender, e) => OpenSequence(e.Sequence);
            // The user's answer decides whether the main model takes the tool set difference.
            mainModel.ToolSetDiff += (sender, e) => e.Accept = dialogService.ConfirmToolSetDiff();
            // A step that carries no sequence leaves the documents as they are. Otherwise the
            // sequence's document is opened and activated.
            mainModel.FollowStepUpdated += (sender, e) =>
            {
                if (e.Sequence != null)
                    OpenSequence(e.Sequence);
            };

            // The event handlers above only cover later loads, so a project that is already open
            // is taken up here.
            if (mainModel.IsProjectOpen)
                OnProjectLoaded();
        }

        public IEnumerable<string> RecentProjectPaths
        {
            get { return mainModel.RecentProjectPaths; }
        }

        public DocumentViewModel ActiveDocument
        {
            get { return activeDocument; }
            set
            {
                // Returns early on an unchanged value, so re-setting the same document doesn't
                // reset the selection or raise the events.
                if (value == activeDocument)
                    return;
                activeDocument = value;
                SequenceDocumentViewModel sequenceDocument = value as SequenceDocumentViewModel;
                // Any other kind of document, or null, clears the selected statement. The
                // selection is updated before ActiveDocumentChanged is raised.
                UpdateSelectedStatement(sequenceDocument != null ? sequenceDocument.ViewModel : null);
                if (ActiveDocumentChanged != null)
                    ActiveDocumentChanged(this, EventArgs.Empty);
                OnPropertyChanged("ActiveDocument");
            }
        }

        public object DocumentContext
        {
            get { return documentContext; }
        }

        public IEnumerable<DocumentViewModel> Documents
        {
            get { return documents; }
        }

        public IEnumerable<SequenceViewModel> Sequences
        {
            get { return sequences; }
        }

        public IEnumerable<ErrorItemViewModel> Errors
        {
            get { return errors; }
        }

        public IEnumerable<ServiceViewModel> Services
        {
            get { return services; }
        }

        /// <summary>
        /// The project, with its configuration and sequences under it.
        /// </summary>
        public IEnumerable<ProjectTreeItemViewModel> ProjectTree
        {
            get { return projectTree; }
        }

        /// <summary>
        /// The statements that can be added: the plain statements, the core tool's methods, and
        /// the methods of the project's tools that deployed sequences may call.
        /// </summary>
        public IEnumerable<IToolBoxStatementFactory> ToolBox
        {
            get
            {
                if (toolBox == null && mainModel.IsProjectOpen)
                {
                    IProjectModel project = mainModel.Project;
                    List<StatementFactory> factories = new List<StatementFactory>
                    {
                        new Statements.Assignment.Factory(), new Statements.If.Factory(), new Statements.For.Factory(),
                        new Statements.DoWhile.Factory(), new Statements.DoUntil.Factory(), new Statements.Repeat.Factory(),
                        new Statements.Exit.Factory(), new Statements.Continue.Factory(), new Statements.EmbedSequence.Factory()
                    };
                    // One call factory per core tool method, named by the method.
                    factories.AddRange(project.CoreTool.Methods.Select(m => new Statements.CoreMethodCall.Factory(m.Name)));
                    // A tool method is offered only when its tool set is available in the
                    // deployment tool set, so the toolbox depends on the current tool set.
                    factories.AddRange(project.Tools.SelectMany(t => t.Methods
                        .Where(m => ToolSetAvailability.IsAvailableIn(m.ToolSet, mainModel.DeploymentToolSet))
                        .Select(m => new Statements.ToolCall.Factory(t.Name, m.Name))));
                    // Each factory is wrapped together with the project it adds statements to.
                    toolBox = factories.Select(f => (IToolBoxStatementFactory)new ToolBoxStatementFactory(f, project)).ToList();
                }
                // With no project open, the toolbox is empty and nothing is cached.
                return toolBox ?? Enumerable.Empty<IToolBoxStatementFactory>();
            }
        }

        /// <summary>
        /// The statement selected alone in the active document, whose properties are edited.
        /// </summary>
        public IPropertyContextViewModel PropertyContext
        {
            get { return selectedStatement != null ? selectedStatement.ViewModel : null; }
        }

        public IPropertyEditorViewModel PropertyEditor
        {
            get
            {
                // A new editor is made on each read, taking the statement's validity and the
                // read-only flag as they are at that moment.
                return selectedStatement != null
                    ? new PropertyEditorViewModel(selectedStatement.ViewModel.Properties, selectedStatement.Model.IsValid, isSelectedStatementReadOnly)
                    : null;
            }
        }

        public bool IsConnected
        {
            get { return mainModel.ConnectionState == ConnectionState.Connected; }
        }

        public bool IsEditing
        {
            get { return mainModel.EditingState == EditingState.Editing; }
        }

        public bool IsFollowing
        {
            get { return mainModel.EditingState == EditingState.Following; }
        }

        /// <summary>
        /// Running while not connected, as the main model resets it.
        /// </summary>
        public SequencerState TargetSequencerState
        {
            get { return IsConnected ? mainModel.TargetSequencerState : SequencerState.Running; }
        }

        public bool IsProjectModified
        {
            // False when no project is open.
            get { return mainModel.IsProjectOpen && mainModel.Project.IsModified; }
        }

        public string ProjectName
        {
            get { return mainModel.IsProjectOpen ? mainModel.Project.Name : string.Empty; }
        }

        public ICommand NewProjectCommand { get; private set; }
        public ICommand OpenProjectCommand { get; private set; }
        public ICommand OpenRecentProjectCommand { get; private set; }
        public ICommand SaveProjectCommand { get; private set; }
        public ICommand SaveProjectAsCommand { get; private set; }
        public ICommand CheckSequenceCommand { get; private set; }
        public ICommand RunOnTargetCommand { get; private set; }
        public ICommand StopTargetCommand { get; private set; }
        public ICommand DeployToTargetCommand { get; private set; }
        public ICommand BlankTargetCommand { get; private set; }
        public ICommand ConnectCommand { get; private set; }
        public ICommand DisconnectCommand { get; private set; }
        public ICommand ActivateDeploymentTimingCommand { get; private set; }
        public ICommand ActivateManualControlCommand { get; private set; }
        public ICommand ManageDeployedSequencesCommand { get; private set; }
        public ICommand FollowSequenceCommand { get; private set; }
        public ICommand SaveFollowedProjectCommand { get; private set; }
        public ICommand StartServiceCommand { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler ActiveDocumentChanged;
        public event EventHandler ProjectLoaded;
        public event EventHandler ProjectUnloaded;
        public event EventHandler DocumentContextChanged;
        public event DocumentAddedHandler DocumentAdded;
        public event DocumentRemovedHandler DocumentRemoved;

        public void RemoveDocument(DocumentViewModel document)
        {
            // DocumentRemoved is raised before any new active document is chosen.
            documents.Remove(document);
            if (DocumentRemoved != null)
                DocumentRemoved(this, new DocumentRemovedEventArgs(document));
            // When the active document is removed, the last remaining document in the current
            // context becomes active, or null when there is none.
            if (activeDocument == document)
                ActiveDocument = documents.LastOrDefault(d => d.Context == documentContext);
        }

        public SequenceViewModel FindSequence(string name)
        {
            // Searches only the open project's sequences, not the followed ones.
            return sequences.FirstOrDefault(s => s.Name == name);
        }

        public DocType FindDocumentOfType<DocType>(string name) where DocType : DocumentViewModel
        {
            return documents.OfType<DocType>().FirstOrDefault(d => d.Name == name);
        }

        public void RemoveSequence(SequenceViewModel sequence)
        {
            // Only the model is changed here. The view model and its documents go away in the
            // project's SequenceRemoved handler that OnProjectLoaded attaches.
            if (dialogService.ConfirmRemoveItem(sequence.Name))
                mainModel.Project.RemoveSequence(sequence.Model);
        }

        /// <summary>
        /// Asks to save a modified project first; false when the user cancels or the save fails.
        /// </summary>
        public bool CloseProject()
        {
            if (mainModel.IsProjectOpen && mainModel.Project.IsModified)
            {
                // A null answer cancels. Yes saves, and a failed save cancels too. No closes
                // without saving.
                bool? save = dialogService.ConfirmSaveProject();
                if (!save.HasValue || (save.Value && !SaveProject()))
                    return false;
            }
            // Also reached when no project is open or the project is unmodified, so there is
            // nothing to ask.
            mainModel.CloseProject();
            return true;
        }

        /// <summary>
        /// Shows the error: a statement's error selects the statement in its sequence's document.
        /// </summary>
        public void SelectErrorItem(ErrorItemViewModel errorItem)
        {
            SequenceErrorItem sequenceError = errorItem.Model as SequenceErrorItem;
            if (sequenceError != null)
            {
                OpenSequence(sequenceError.Sequence);
                // FindSequenceViewModel uses First, so the sequence must belong to the open or the
                // followed project. Errors of other kinds do nothing.
                FindSequenceViewModel(sequenceError.Sequence).RequestSelect(sequenceError.Statement);
            }
        }

        private void NewProject()
        {
            if (CloseProject())
                mainModel.NewProject();
        }

        private void OpenProject()
        {
            string path = dialogService.RequestProjectLoadPath();
            if (path != null)
                Open(path);
        }

        /// <summary>
        /// Opens the project file in place of the open project; a file that can't be opened is
        /// reported, and a new project is opened in its place.
        /// </summary>
        private void Open(string path)
        {
            // When the user refuses to close the open project, the new path is not opened and the
            // open project stays as it is.
            if (!CloseProject())
                return;
            try
            {
                mainModel.Load(path);
                // A configuration that is invalid and that the user declines to open is closed
                // again at once.
                if (mainModel.ValidateConfiguration() == MivetixClientEnv.ConfigValidity.Invalid && !dialogService.ConfirmOpenInvalidConfiguration())
                    mainModel.CloseProject();
            }
            catch (DataVersionException)
            {
                dialogService.ReportUnsupportedProjectVersion(path);
            }
            catch (DataException)
            {
                dialogService.ReportInvalidProject(path);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                // Exceptions other than these data and file errors reach the caller.
                dialogService.ReportProjectLoadFailed(path);
            }
            // After a failed load, or after a declined invalid configuration, a new project is
            // opened, so a project is always open when this returns.
            if (!mainModel.IsProjectOpen)
                mainModel.NewProject();
        }

        private bool SaveProject()
        {
            // A new project has no path yet, so saving it goes through Save As.
            return mainModel.Project.IsNew ? SaveProjectAs() : Save(null);
        }

        private bool SaveProjectAs()
        {
            string path = dialogService.RequestProjectSavePath(mainModel.Project.Name + mainModel.DefaultProjectFileExtension);
            // A cancelled save dialog returns null, which counts as an unsaved project.
            return path != null && Save(path);
        }

        /// <summary>
        /// Saves under the project's path (null) or another; an incomplete configuration is saved
        /// only when the user agrees, an invalid one not under the project's path.
        /// </summary>
        private bool Save(string path)
        {
            // An incomplete configuration needs the user's consent. Other results go on to the
            // save.
            if (mainModel.ValidateConfiguration() == MivetixClientEnv.ConfigValidity.Incomplete && !dialogService.ConfirmSaveIncompleteConfiguration())
                return false;
            try
            {
                if (path == null)
                    mainModel.Save();
                else
                    mainModel.Save(path);
            }
            catch (Exception e) when (e is DataException || e is InvalidOperationException)
            {
                // Only DataException and InvalidOperationException are reported as a failed save.
                // Other exceptions reach the caller. The report names the target path, or the
                // project's own path when none was given.
                dialogService.ReportProjectSaveFailed(path ?? mainModel.Project.Path);
                return false;
            }
            dialogService.ReportProjectSaveSuccess(mainModel.Project.Path);
            return true;
        }

        private void SaveFollowedProject()
        {
            string path = dialogService.RequestProjectSavePath();
            if (path == null)
                return;
            try
            {
                // Only DataException is reported as a failure. Any other exception reaches the
                // caller.
                mainModel.SaveFollowedProject(path);
                dialogService.ReportProjectSaveSuccess(path);
            }
            catch (DataException)
            {
                dialogService.ReportProjectSaveFailed(path);
            }
        }

        /// <summary>
        /// Checks the project; its errors are listed and shown.
        /// </summary>
        private void CheckSequence()
        {
            // A null result from Check reports errors and brings the error list forward. Any other
            // result reports that there are no errors.
            if (mainModel.Check() != null)
                dialogService.ReportCheckSequenceNoErrors();
            else
            {
                dialogService.ReportCheckSequenceErrors();
                ShowErrors();
            }
        }

        /// <summary>
        /// Deployment timing opens only for a non-null Check result. Otherwise the errors are
        /// reported and shown, as in CheckSequence.
        /// </summary>
        private void TimeDeployment()
        {
            if (mainModel.Check() != null)
                dialogService.TimeDeployment();
            else
            {
                dialogService.ReportCheckSequenceErrors();
                ShowErrors();
            }
        }

        private void ShowErrors()
        {
            // The main context service is resolved through the global dependency resolver, and the
            // errors pane is focused.
            GlobalsHost.Instance.DependencyResolver.Get<IMainContextService>().FocusContent(MainContext.Errors);
        }

        /// <summary>
        /// Goes on at once with a valid configuration, else once the user has configured it.
        /// </summary>
        private void WithValidConfiguration(NextAction next)
        {
            // An incomplete or invalid configuration hands next to the configuration dialog, which
            // decides whether to go on with it.
            if (mainModel.ValidateConfiguration() == MivetixClientEnv.ConfigValidity.Valid)
                next();
            else
                dialogService.ConfigureDeployment(next);
        }

        /// <summary>
        /// Runs the project on the target and follows the run.
        /// </summary>
        private void RunOnTarget()
        {
            OnTarget(() =>
            {
                FollowResult result = mainModel.RunOnTargetAndFollow();
                ReportFollowResult(result);
                // When the local project has errors, the error list is also brought forward after
                // the report.
                if (result == FollowResult.LocalProjectHasErrors)
                    ShowErrors();
            });
        }

        /// <summary>
        /// Does a target job; the target's failing it is reported.
        /// </summary>
        private void OnTarget(Action job)
        {
            try
            {
                // Only the target ConnectionException alias is caught and reported. Other
                // exceptions reach the caller.
                job();
            }
            catch (ConnectionException e)
            {
                dialogService.ReportConnectionError(e);
            }
        }

        private void ReportFollowResult(FollowResult result)
        {
            // Results that have no case here, success among them, report nothing.
            switch (result)
            {
                case FollowResult.UnknownError:
                    dialogService.ReportFollowUnknownError();
                    break;
                case FollowResult.ConcurrencyError:
                    dialogService.ReportFollowConcurrencyError();
                    break;
                case FollowResult.LocalProjectHasErrors:
                    dialogService.ReportFollowLocalProjectHasErrors();
                    break;
                case FollowResult.RemoteProjectMissing:
                    dialogService.ReportFollowRemoteProjectMissing();
                    break;
                case FollowResult.RemoteProjectInvalid:
                    dialogService.ReportFollowRemoteProjectInvalid();
                    break;
                case FollowResult.RemoteProjectUnsupportedVersion:
                    dialogService.ReportFollowRemoteProjectUnsupportedVersion();
                    break;
                case FollowResult.RemoteSequenceDeleted:
                    dialogService.ReportFollowRemoteSequenceDeleted();
                    break;
            }
        }

        /// <summary>
        /// Connects to the project's target address, reporting the attempt and its failure.
        /// </summary>
        private void Connect()
        {
            string address = mainModel.Project.TargetAddress;
            // An invalid address is reported and no connection is attempted.
            if (!MainModel.IsValidTargetAddress(address))
            {
                dialogService.ReportInvalidTargetAddress(address);
                return;
            }
            // Connect returns a task. ReportConnecting gets that task along with the address.
            ITask task = mainModel.Connect();
            dialogService.ReportConnecting(address, task);
            task.Completion += (sender, e) =>
            {
                // Only a failed completion is reported here. A success needs no message.
                if (e.Error != null)
                    dialogService.ReportConnectionError(e.Error);
            };
        }

        private void StartService(ServiceViewModel service)
        {
            try
            {
                serviceManager.StartService(service.Record);
            }
            catch (VersionException e)
            {
                // The version error's reason picks the report: a service too old, too new, or
                // otherwise unsupported.
                if (e.Reason == VersionExceptionReason.RemoteAncient)
                    dialogService.ReportAncientService(service.Title);
                else if (e.Reason == VersionExceptionReason.RemoteFuturistic)
                    dialogService.ReportFuturisticService(service.Title);
                else
                    dialogService.ReportUnsupportedServiceVersion(service.Title);
            }
            catch (ServiceException)
            {
                // Any other ServiceException from starting is reported as a general start failure.
                dialogService.ReportServiceStartError(service.Title);
            }
        }

        /// <summary>
        /// Shows the sequence's document, opening it first.
        /// </summary>
        private void OpenSequence(SequenceModel sequence)
        {
            SequenceViewModel viewModel = FindSequenceViewModel(sequence);
            // Reuses an open document of the sequence, so each sequence has at most one document.
            DocumentViewModel document = documents.OfType<SequenceDocumentViewModel>().FirstOrDefault(d => d.ViewModel == viewModel);
            if (document == null)
            {
                document = new SequenceDocumentViewModel(viewModel);
                documents.Add(document);
                // DocumentAdded is raised before the new document becomes active.
                if (DocumentAdded != null)
                    DocumentAdded(this, new DocumentAddedEventArgs(document));
            }
            ActiveDocument = document;
        }

        private SequenceViewModel FindSequenceViewModel(SequenceModel sequence)
        {
            // Searches the open and the followed sequences together. First throws when the model
            // is in neither list.
            return sequences.Concat(followedSequences).First(s => s.Model == sequence);
        }

        private SequenceViewModel CreateSequenceViewModel(SequenceModel sequence, IProjectModel project)
        {
            SequenceViewModel viewModel = new SequenceViewModel(sequence, project, mainModel);
            viewModel.OpenCommand = new RelayCommand(param => OpenSequence(sequence));
            // Editing is disabled for a read-only project, such as a followed one.
            viewModel.EditCommand = new RelayCommand(param => dialogService.EditProjectItem(ProjectItemType.Sequence, viewModel.Name), param => !project.IsReadOnly);
            // Removing is also disabled for the sequence named "Main", which OnProjectLoaded opens
            // first.
            viewModel.RemoveCommand = new RelayCommand(param => RemoveSequence(viewModel), param => !project.IsReadOnly && viewModel.Name != "Main");
            viewModel.SelectionChanged += (sender, e) =>
            {
                // Selection changes matter only for the sequence shown in the active document.
                // Changes in other documents are ignored.
                if (ActiveDocument is SequenceDocumentViewModel && ((SequenceDocumentViewModel)ActiveDocument).ViewModel == sender)
                    UpdateSelectedStatement((SequenceViewModel)sender);
            };
            return viewModel;
        }

        private void UpdateSelectedStatement(SequenceViewModel sequence)
        {
            // Only a single selected statement is edited. Selecting two statements gives null, and
            // no properties are shown.
            selectedStatement = sequence != null && sequence.SelectedStatements.Count() == 1 ? sequence.SelectedStatements.First() : null;
            // The editor is read-only when the sequence view model is read-only.
            isSelectedStatementReadOnly = sequence != null && sequence.IsReadOnly;
            OnPropertyChanged("PropertyContext");
            OnPropertyChanged("PropertyEditor");
        }

        private void OnProjectLoaded()
        {
            IProjectModel project = mainModel.Project;
            // These handlers are attached to each newly loaded project and report its changes to
            // the bindings.
            project.IsModifiedChanged += (sender, e) => OnPropertyChanged("IsProjectModified");
            project.SequenceAdded += (sender, e) =>
            {
                // A sequence added later gets its view model and a rebuilt tree, matching the ones
                // created at load.
                sequences.Add(CreateSequenceViewModel(e.Sequence, project));
                UpdateProjectTree();
            };
            project.SequenceRemoved += (sender, e) =>
            {
                SequenceViewModel viewModel = FindSequenceViewModel(e.Sequence);
                // Every document of the removed sequence is closed before its view model goes,
                // using a copied list since RemoveDocument changes documents.
                foreach (SequenceDocumentViewModel document in documents.OfType<SequenceDocumentViewModel>().Where(d => d.ViewModel == viewModel).ToList())
                    RemoveDocument(document);
                sequences.Remove(viewModel);
                UpdateProjectTree();
            };
            foreach (SequenceModel sequence in project.Sequences)
                sequences.Add(CreateSequenceViewModel(sequence, project));
            // The open project becomes the context before the Main document opens, so that
            // document belongs to the current context.
            documentContext = project;
            UpdateProjectTree();
            // The sequence named "Main" is opened when the project has one. Otherwise no document
            // is opened.
            SequenceModel main = project.Sequences.FirstOrDefault(s => s.Name == "Main");
            if (main != null)
                OpenSequence(main);
            OnPropertyChanged("IsProjectModified");
            if (ProjectLoaded != null)
                ProjectLoaded(this, EventArgs.Empty);
        }

        private void OnProjectUnloaded()
        {
            // A copy is iterated because RemoveDocument changes documents.
            foreach (DocumentViewModel document in documents.ToList())
                RemoveDocument(document);
            sequences.Clear();
            followedSequences.Clear();
            // A new empty list replaces the errors, announced below.
            errors = new List<ErrorItemViewModel>();
            documentContext = null;
            UpdateProjectTree();
            OnPropertyChanged("Errors");
            OnPropertyChanged("IsProjectModified");
            if (ProjectUnloaded != null)
                ProjectUnloaded(this, EventArgs.Empty);
        }

        private void UpdateProjectTree()
        {
            // The tree is rebuilt from scratch on each call. With no project open it stays empty.
            projectTree = new List<ProjectTreeItemViewModel>();
            if (mainModel.IsProjectOpen)
            {
                ProjectTreeItemViewModel configuration = new ProjectTreeItemViewModel("Configuration", ProjectItemType.Configuration)
                {
                    EditCommand = new RelayCommand(param => dialogService.EditProjectItem(ProjectItemType.Configuration, "Configuration"))
                };
                // A new project is shown as "Project" instead of by its name.
                projectTree.Add(new ProjectTreeItemViewModel(mainModel.Project.IsNew ? "Project" : ProjectName, ProjectItemType.Project)
                {
                    AddCommand = new RelayCommand(param => dialogService.AddProjectItem(ProjectItemType.Sequence), param => !mainModel.Project.IsReadOnly),
                    EditCommand = new RelayCommand(param => dialogService.EditProjectItem(ProjectItemType.Project, ProjectName), param => !IsConnected),
                    Children = new[] { configuration }.Concat(sequences).ToList()
                });
            }
            OnPropertyChanged("ProjectTree");
            OnPropertyChanged("ProjectName");
        }

        private void OnStateChanged()
        {
            // Services are re-read on each state change. ServiceManager gives an empty list while
            // not connected.
            services = serviceManager.Services.Select(s => new ServiceViewModel(s, serviceManager)).ToList();
            OnPropertyChanged("IsConnected");
            OnPropertyChanged("TargetSequencerState");
            OnPropertyChanged("Services");
        }

        /// <summary>
        /// Following another project than the open one makes its sequences the documents'
        /// context, until editing resumes.
        /// </summary>
        private void OnEditingStateChanged()
        {
            object context = mainModel.IsProjectOpen ? mainModel.Project : null;
            // Following the open project itself keeps its own sequences and adds no followed view
            // models.
            if (IsFollowing && mainModel.FollowedProject != mainModel.Project)
            {
                IProjectModel followed = mainModel.FollowedProject;
                // The followed project's view models are built against the followed project, so
                // their commands check its read-only state.
                followedSequences.AddRange(followed.Sequences.Select(s => CreateSequenceViewModel(s, followed)));
                context = followed;
            }
            else
            {
                // Leaving a follow of another project closes that project's documents and drops
                // their view models.
                foreach (SequenceDocumentViewModel document in documents.OfType<SequenceDocumentViewModel>().Where(d => followedSequences.Contains(d.ViewModel)).ToList())
                    RemoveDocument(document);
                followedSequences.Clear();
            }
            // DocumentContextChanged is raised only when the context really changes.
            if (context != documentContext)
            {
                documentContext = context;
                if (DocumentContextChanged != null)
                    DocumentContextChanged(this, EventArgs.Empty);
            }
            SequenceDocumentViewModel active = activeDocument as SequenceDocumentViewModel;
            // The selection is re-read because the editor's read-only state may have changed with
            // the editing state.
            UpdateSelectedStatement(active != null ? active.ViewModel : null);
            OnTargetSequencerStateChanged();
            OnPropertyChanged("IsEditing");
            OnPropertyChanged("IsFollowing");
        }

        private void OnTargetSequencerStateChanged()
        {
            // Every sequence view model, open and followed, is told to refresh its activity.
            foreach (SequenceViewModel sequence in sequences.Concat(followedSequences))
                sequence.NotifyActivityChanged();
            OnPropertyChanged("TargetSequencerState");
        }

        private void OnErrorListChanged()
        {
            // Each error is wrapped in a new view model, replacing the whole list.
            errors = mainModel.Errors.Select(e => new ErrorItemViewModel(e)).ToList();
            OnPropertyChanged("Errors");
        }

        private void OnToolSetChanged()
        {
            // The toolbox is rebuilt on its next read, against the new tool set.
            toolBox = null;
            OnPropertyChanged("ToolBox");
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
