/*
 * Lists experiments stored on connected devices and copies the selected ones into local database
 * files, showing the results in a modal task window. Setting ExperimentType or refreshing starts a
 * BackgroundWorker. It asks each device that is an IDAQImporter for an importer of that type,
 * collects the scanned experiments and refills ImportExperiments when it completes, with IsBusy
 * true in between. Downloading reads the selection from the bound RadGridView, asks for a file or
 * a folder, copies the default database to each target path and hands that path to a shallow copy
 * of the experiment's importer. The file also holds a chart range struct and a comment view model
 * that raises an event carrying text, time and type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using log4net;
using Suite.Device.Interfaces;
using Suite.Device.FieldMultimeter.Import;
using Suite.Foundation;
using Suite.Infrastructure.Enums;
using Suite.Infrastructure.Interfaces;
using Suite.Infrastructure.ViewModels;
using Suite.Device.FieldMultimeter;
using Suite.Module.Common.Events;
using Suite.Module.Common.Views;
using Suite.Utilities;
using Suite.Utilities.ViewModel;
using Telerik.Windows.Controls;
using WPFFolderBrowser;
using Path = System.IO.Path;
using ViewModelBase = Suite.Infrastructure.ViewModels.ViewModelBase;

    namespace Suite.Module.Common.ViewModels
{
    /// <summary>
    /// Download, delete and their can-execute checks all read Table.SelectedItems, so Table must be
    /// assigned from outside before those commands do anything; until then the checks return false.
    /// </summary>
    public class ExperimentImportViewModel : ViewModelBase
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IDeviceImportExperiment _selectedImportExperiment;
        /// <summary>
        /// A new worker is created for every scan, so this field holds only the most recent one.
        /// </summary>
        private BackgroundWorker _scanWorker;
        private ObservableCollection<IDeviceImportExperiment> _importExperiments;
        private bool _isBusy;
        private readonly IDeviceManager _deviceManager;
        /// <summary>
        /// Destination folder shared between methods: the click handlers set it from the chosen
        /// file or folder, and CreateImportedExperiments, CreateConvertImportedExperiments and
        /// OpenFolder read it.
        /// </summary>
        private string _suiteExperimentFolderPath;
        private ExperimentType _experimentType;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExperimentImportViewModel(IDeviceManager deviceManager)
        {
            _deviceManager = deviceManager;

            // Refresh and Close are given no can-execute delegate and ImportConvert's always
            // returns true; Download and Delete are enabled only through CanDownload and
            // CanDelete.
            RefreshCommand = new RelayCommand(param => RefreshClick ());
            DownloadCommand = new RelayCommand(param => DownloadClick(), param => CanDownload());
            ImportConvertCommand = new RelayCommand(param => ImportConvertClick(), param => true);
            DeleteCommand = new RelayCommand(param => DeleteClick(), param => CanDelete());
            CloseCommand = new RelayCommand(param => CloseClick());
            ImportExperiments = new ObservableCollection<IDeviceImportExperiment>();
        }

        /// <summary>
        /// Raised by CloseClick with null event args.
        /// </summary>
        public event EventHandler CloseWindow;

        public ICommand RefreshCommand { get; set; }
        public ICommand ManageLanModeDevicesCommand { get; set; }
        public ICommand DownloadCommand { get; set; }
        public ICommand ImportConvertCommand { get; set; }
        public ICommand DeleteCommand { get; private set; }
        public ICommand CloseCommand { get; set; }
        public ICommand RetrieveFromFileCommand { get; set; }

        /// <summary>
        /// The grid whose selection drives every download and delete action in this class.
        /// </summary>
        public RadGridView Table { get; set; }
        /// <summary>
        /// Setting the experiment type scans the devices for experiments of that type.
        /// </summary>
        public ExperimentType ExperimentType
        {
            get { return _experimentType; }
            set
            {
                // The setter rescans even when the new value equals the old one; the scan reads
                // this property on the worker thread to pick the importer type.
                _experimentType = value;
                ScanForImportExperiments();
            }
        }

        public ObservableCollection<IDeviceImportExperiment> ImportExperiments
        {
            get { return _importExperiments; }
            set
            {
                _importExperiments = value;
                OnPropertyChanged(() => ImportExperiments);
            }
        }

        public IDeviceImportExperiment SelectedImportExperiment
        {
            get { return _selectedImportExperiment; }
            set
            {
                _selectedImportExperiment = value;
                OnPropertyChanged(() => SelectedImportExperiment);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                _isBusy = value;
                OnPropertyChanged(() => IsBusy);
            }
        }

        
        /// <summary>
        /// Command Delegate
        /// </summary>
        private void RefreshClick()
        {
            ScanForImportExperiments();
        }

        private void DownloadClick()
        {
            // An empty selection only shows an alert; no dialog is opened.
            if (Table.SelectedItems.Count == 0)
            {
                RadWindow.Alert("Please select an experiment to download.");
                return;
            }

            bool result = false;
            string destinationFilePath = "";
            bool singleSelect = true;

            // A single experiment gets a save dialog, and its folder becomes the destination
            // folder. If the one selected item is not an IDeviceImportExperiment, neither branch
            // runs, result stays false and nothing happens.
            if (Table.SelectedItems.Count == 1 && Table.SelectedItems[0] is IDeviceImportExperiment)
            {
                var importExperiment = (IDeviceImportExperiment)Table.SelectedItems[0];

                var file = ExperimentHelper.SaveDatabaseFileDialog(ExperimentType.ToString(), importExperiment.Name, false);
                destinationFilePath = file.FileName;
                result = ExperimentHelper.SaveDatabaseResult;

                _suiteExperimentFolderPath = Path.GetDirectoryName(destinationFilePath);
            }
            else if (Table.SelectedItems.Count > 1)
            {
                // Several experiments go to a chosen folder, starting in the documents database
                // folder. destinationFilePath stays empty because each file name is built later
                // from the experiment name.
                var folderBrowser = new WPFFolderBrowserDialog("Choose folder to place experiments")
                {
                    InitialDirectory = ApplicationConstants.DocumentsDatabaseFolder
                };

                // ShowDialog returns a nullable bool, so a closed or cancelled dialog counts as
                // false.
                result = folderBrowser.ShowDialog() == true;

                singleSelect = false;

                if (result)
                {
                    _suiteExperimentFolderPath = folderBrowser.FileName;
                }
            }

            if (result)
            {
                CreateImportedExperiments(singleSelect, destinationFilePath);
            }
        }

        private bool CanDownload()
        {
            bool isSelected = false;

            // Guards against the grid not being bound yet, when the command manager first queries
            // can-execute.
            if (Table != null && Table.SelectedItems != null)
            {
                isSelected = Table.SelectedItems.Count != 0;
            }

            return isSelected;
        }

        private void ImportConvertClick()
        {
            bool result = false;
            string destinationFilePath = "";
            bool singleSelect = true;

            // Builds an experiment in code instead of taking one from the grid, with fixed device
            // and experiment names. The save dialog then proposes that name, and the result is
            // processed as a single selection.
            FieldMultimeterImportExperiment importExperiment = new FieldMultimeterImportExperiment();     
            importExperiment.DeviceName = "dslhksgsasldh";
            importExperiment.Name = "NAMEMEMEM";

            var file = ExperimentHelper.SaveDatabaseFileDialog(ExperimentType.ToString(), importExperiment.Name, false);
            destinationFilePath = file.FileName;
            result = ExperimentHelper.SaveDatabaseResult;

            _suiteExperimentFolderPath = Path.GetDirectoryName(destinationFilePath);

            if (result)
            {
                CreateConvertImportedExperiments(singleSelect, destinationFilePath);
            }
        }

        private void DeleteClick()
        {
            // Casting with as keeps this list the same length as the grid selection.
            var selectedExperiments = Table.SelectedItems.Select(i => i as IDeviceImportExperiment).ToList();
            var isListDirty = false;

            if (selectedExperiments.Count == 0)
            {
                RadWindow.Alert("Please select an experiment to delete.");
                return;
            }

            string message = null;

            if (selectedExperiments.Count == 1)
            {
                message = String.Format("Delete '{0}'?", selectedExperiments[0].Name);
            }
            else
            {
                message = "Delete the selected experiments?";
            }

            // The callback runs after the user answers; a null or false DialogResult means no
            // deletion. Deletion stops at the first failure, and earlier experiments stay deleted.
            // For example, if the second of three fails, the first is deleted, an alert appears,
            // the third is not tried, and the list is rescanned because one deletion succeeded.
            RadWindow.Confirm(message, (s, e) =>
                {
                    if (e.DialogResult != null && (bool)e.DialogResult)
                    {
                        foreach (var experiment in selectedExperiments)
                        {
                            if (experiment.Importer.Delete(experiment))
                            {
                                isListDirty = true;
                            }
                            else
                            {
                                RadWindow.Alert(String.Format("Unable to delete '{0}'", experiment.Name));
                                break;
                            }
                        }

                        if (isListDirty)
                        {
                            ScanForImportExperiments();
                        }
                    }
                });
        }

        private bool CanDelete()
        {
            var selected = false;

            if (Table != null && Table.SelectedItems != null)
            {
                var selectedExperiments = Table.SelectedItems.Select(i => i as IDeviceImportExperiment).ToList();

                if (selectedExperiments.Count != 0)
                {
                    // Only the first selected experiment's importer decides whether Delete is
                    // enabled for the whole selection.
                    selected = selectedExperiments[0].Importer.CanDelete;
                }
            }

            return selected;
        }

        private void CreateImportedExperiments(bool singleSelect, string filePath)
        {
            // The chosen destination may not exist yet, so it is created before any file is copied
            // into it.
            if (!Directory.Exists(_suiteExperimentFolderPath))
            {
                Directory.CreateDirectory(_suiteExperimentFolderPath);
            }

            var list = new List<ExperimentImportTaskViewModel>();

            // OfType skips grid items that are not experiments.
            foreach (var importExperiment in Table.SelectedItems.OfType<IDeviceImportExperiment>())
            {
                // With a single selection the path from the save dialog is used as is. With
                // several, a name is built from the experiment name: Profiling gets .upro and
                // Logger gets .ulog.
                if (!singleSelect)
                {
                    switch(ExperimentType)
                    {
                        case ExperimentType.Profiling:
                            filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + ".upro";
                            break;
                        case ExperimentType.Logger:
                            filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + ".ulog";
                            break;
                    }

                    // Existing files are never overwritten in the multi-select case; numbering
                    // starts at 2. For example, if "Run.ulog" exists, "Run (2).ulog" is tried,
                    // then "Run (3).ulog", until a free name is found.
                    if (File.Exists(filePath))
                    {
                        var fileNumber = 1;

                        do
                        {
                            fileNumber += 1;

                            if (ExperimentType == ExperimentType.Logger)
                            {
                                filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + " (" + fileNumber + ")" + ".ulog";
                            }else if (ExperimentType == ExperimentType.Profiling)
                            {
                                filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + " (" + fileNumber + ")" + ".upro";
                            }
                        } while (File.Exists(filePath));
                    }
                }

                // The import runs on a shallow copy of the importer attached during the scan, not
                // on that shared instance.
                var importer = importExperiment.Importer.CopyShallow();
                // The target file starts as a copy of the default database, replacing any file
                // already at that path, before Import is given the path.
                File.Copy(ApplicationConstants.DefaultDb, filePath, true);
                var import = importer.Import(importExperiment, filePath);
                // Each task pairs the experiment and its destination with the value Import
                // returned, for display in the tasks window.
                list.Add(new ExperimentImportTaskViewModel(importExperiment, filePath, import));
            }

            // All tasks from this download appear in one modal window, owned by the application
            // window that is currently active, if any.
            viewModel = new ExperimentImportTasksViewModel(list);
            view = new ExperimentImportTasksWindow(viewModel);
            if (viewModel != null)
            {
                view.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                view.ShowDialog();
            }
        }


        private void CreateConvertImportedExperiments(bool singleSelect, string filePath)
        {
            if (!Directory.Exists(_suiteExperimentFolderPath))
            {
                Directory.CreateDirectory(_suiteExperimentFolderPath);
            }

            var list = new List<ExperimentImportTaskViewModel>();

            // This path always uses a field multimeter device's "Logger" importer for a fixed
            // experiment, whatever ExperimentType is; only the file extension below depends on
            // ExperimentType.
            FieldMultimeterImportExperiment importExperiment = new FieldMultimeterImportExperiment() {DeviceName = "dslhksgsasldh", Name = "NAMEMEMEM"};
            var device = new FieldMultimeterDevice("DeviceDeskription");
            var importer = device.GetImporter("Logger");
            importExperiment.Importer = importer;


            // Unlike the download path, an existing file chosen in the save dialog is not reused.
            // It is renamed to a numbered variant in the same folder, built from the experiment
            // name, e.g. "NAME (2).ulog".
            if (File.Exists(filePath))
            {
                var fileNumber = 1;

                do
                {
                    fileNumber += 1;

                    if (ExperimentType == ExperimentType.Logger)
                    {
                        filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + " (" + fileNumber + ")" + ".ulog";
                    }
                    else if (ExperimentType == ExperimentType.Profiling)
                    {
                        filePath = _suiteExperimentFolderPath + "\\" + importExperiment.Name + " (" + fileNumber + ")" + ".upro";
                    }
                } while (File.Exists(filePath));
            }

            // As in CreateImportedExperiments, the default database is copied to the final path
            // and handed to a shallow copy of the importer.
            var importer1 = importExperiment.Importer.CopyShallow();
            File.Copy(ApplicationConstants.DefaultDb, filePath, true);
            var import = importer1.Import(importExperiment, filePath);
            list.Add(new ExperimentImportTaskViewModel(importExperiment, filePath, import));

            viewModel = new ExperimentImportTasksViewModel(list);
            view = new ExperimentImportTasksWindow(viewModel);
            if (viewModel != null)
            {
                view.Owner = Application.Current.Windows.OfType<Window>().SingleOrDefault(x => x.IsActive);
                view.ShowDialog();
            }
        }

        private ExperimentImportTasksWindow view { get; set; }

        private ExperimentImportTasksViewModel viewModel { get; set; }

        /// <summary>
        /// Opens the destination folder through the shell only when the closed window reports a
        /// true dialog result; a null argument or any other result does nothing.
        /// </summary>
        private void OpenFolder(object sender, WindowClosedEventArgs e)
        {
            if (e != null && e.DialogResult == true)
            {
                Process.Start(_suiteExperimentFolderPath);
            }
        }

        private void CloseClick()
        {
            // Raised only when something has subscribed.
            if(CloseWindow!=null)
                CloseWindow(this, null);
        }

        private void ScanForImportExperiments()
        {
            // IsBusy is set before the worker starts and cleared in ScanWorkerCompleted on both
            // the error path and the success path.
            IsBusy = true;
            _scanWorker = new BackgroundWorker();
            _scanWorker.DoWork += ScanWorkerDoWork;
            _scanWorker.RunWorkerCompleted += ScanWorkerCompleted;
            _scanWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on a thread-pool thread, so it only builds a local list and returns it through
        /// e.Result instead of touching the bound collection. Devices that are not IDAQImporter, or
        /// that have no importer for the current type, are skipped.
        /// </summary>
        private void ScanWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            List<IDeviceImportExperiment> experiments = new List<IDeviceImportExperiment>();

            var devices = _deviceManager.CurrentDevices;
            if (devices != null)
            {
                foreach (var device in devices)
                {
                    var importer = device as IDAQImporter;
                    if (importer != null)
                    {
                        var exprimentImporter = importer.GetImporter(ExperimentType.ToString());

                        if (exprimentImporter != null)
                        {
                            var scannedExperiments = exprimentImporter.ScanExperiments(device.Name).ToList();

                            foreach (var experiment in scannedExperiments)
                            {
                                // Each scanned experiment is given an importer from its own
                                // GetImporter call, which later delete and download steps use
                                // through experiment.Importer.
                                experiment.Importer = importer.GetImporter(ExperimentType.ToString());
                            }

                            experiments.AddRange(scannedExperiments);
                        }
                    }

                }
            }

            // An empty list is returned when there are no devices or none match, so the completed
            // handler then clears the grid.
            e.Result = experiments;
        }

        private void ScanWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On failure the error is only logged and the current list is left as it was.
            if (e.Error != null)
            {
                Log.Error("Scanning devices for experiments failed.", e.Error);
                IsBusy = false;
                return;
            }

            // Copy data
            List<IDeviceImportExperiment> deviceExperiments = (List<IDeviceImportExperiment>)e.Result;
            // Refilling the existing collection instead of replacing it keeps the same instance
            // bound to the view. BackgroundWorker raises this event on the thread that started it,
            // which here is the UI thread.
            ImportExperiments.Clear();
            foreach (var deviceExperiment in deviceExperiments)
            {
                ImportExperiments.Add(deviceExperiment);
            }

            IsBusy = false;
        }
    }

    /// <summary>
    /// Plain value holder for a chart's integer and real y limits together with a computed time.
    /// </summary>
    public struct ChartRange
    {
        public int MinY { get; set; }
        public int MaxY { get; set; }
        public double RealMinY { get; set; }
        public double RealMaxY { get; set; }
        public System.DateTime CalculatedTime { get; set; }
    }

    /// <summary>
    /// Collects a comment's text, type and optional manual time, and raises CommentAdded when the
    /// comment is added.
    /// </summary>
    public class CommentViewModel : ViewModelBase
    {
        /// <summary>
        /// _setCurrentTime and _dateTime are kept consistent: while _setCurrentTime is true,
        /// _dateTime is null and Add uses the clock at the moment of adding.
        /// </summary>
        private bool _setCurrentTime;
        private DateTime? _dateTime;
        private bool _isTimeManuel;
        private string _comment;

        /// <summary>
        /// Command Delegate
        /// </summary>
        public ICommand AddCommand { get; set; }

        public delegate void CommentAddedEventHandler(object sender, CommentAddedEventArgs eventArgs);

        public event CommentAddedEventHandler CommentAdded;

        public string Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                OnPropertyChanged(() => Comment);
            }
        }

        public CommentType Type { get; set; }

        public DateTime? DateTime
        {
            get { return _dateTime; }
            set
            {
                _dateTime = value;
                // Clearing the time switches back to current-time mode. Setting a time while in
                // that mode turns it off, and SetCurrentTime keeps the new value because it is not
                // null. For example, setting 10:00 leaves DateTime at 10:00 and IsTimeManuel true.
                if (value == null)
                {
                    SetCurrentTime = true;
                }
                else if (SetCurrentTime)
                {
                    SetCurrentTime = false; //turn off, but don't change the time
                }
                OnPropertyChanged(() => DateTime);
            }
        }

        public bool IsTimeManuel
        {
            get { return _isTimeManuel; }
            set
            {
                _isTimeManuel = value;
                OnPropertyChanged(() => IsTimeManuel);
            }
        }

        public bool SetCurrentTime
        {
            get { return _setCurrentTime; }
            set
            {
                _setCurrentTime = value;
                // IsTimeManuel is always the inverse of this flag.
                IsTimeManuel = !_setCurrentTime;
                if (_setCurrentTime)
                {
                    // These writes go to the field directly, so no DateTime change notification is
                    // raised from here and the DateTime setter's logic does not run again.
                    _dateTime = null;
                }
                else if (_dateTime == null)
                {
                    // Switching to manual time with no time set seeds it with the current clock
                    // value, so DateTime is never null in manual mode.
                    _dateTime = SteadyClock.Now;
                }
                OnPropertyChanged(() => SetCurrentTime);
            }
        }

        /// <summary>
        /// Constructor to set the delegates
        /// </summary>
        public CommentViewModel()
        {
            AddCommand = new RelayCommand(param => Add(), CanAdd);
            // Starts in current-time mode, so DateTime is null until the user picks a time.
            SetCurrentTime = true;
            Type = CommentType.General;
        }

        /// <summary>
        /// Check if buttons are able to be engaged
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool CanAdd(object obj)
        {
            // AddCommand stays disabled while the comment text is null or empty.
            if (!String.IsNullOrEmpty(Comment))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Command Delegates
        /// </summary>
        private void Add()
        {
            if (!String.IsNullOrEmpty(Comment))
            {
                // Without a manual time, the comment is stamped with the moment Add runs.
                DateTime triggerTime = SteadyClock.Now;
                if (DateTime != null)
                {
                    triggerTime = DateTime.Value;
                }

                if (CommentAdded != null)
                {
                    CommentAdded(this, new CommentAddedEventArgs
                    {
                        Comment = Comment,
                        Time = triggerTime,
                        Type = Type
                    });
                }

                // Only the text is cleared after the event is raised, which disables AddCommand
                // again; the time mode, time and type stay as they were for the next comment.
                Comment = "";
            }
        }
    }
}
