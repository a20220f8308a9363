namespace Suite.Application.ViewModels
{
    using System;
    using System.IO;
    using System.Windows.Input;
    using Suite.Foundation;
    using Suite.Infrastructure.ViewModels;
    using Suite.Utilities.ViewModel;

    /// <summary>
    /// CloseApplication starts true and is cleared only by OK, so closing the dialog any other way
    /// leaves it true.
    /// </summary>
    public class DatabaseSplitInfoViewModel : ViewModelBase
    {
        private string _pathToSaveFolder;

        public DatabaseSplitInfoViewModel()
        {
            OkCommand = new RelayCommand(OnOkClick);
            CloseCommand = new RelayCommand(OnCloseClick);
            PathToSaveFolder = ApplicationConstants.DocumentsDatabaseFolder;
            CloseApplication = true;

        }

        private void OnOkClick(object param)
        {
            OkClick();
        }

        private void OnCloseClick(object param)
        {
            CloseClick();
        }

        private void OkClick()
        {
            try
            {
                // Cleared before the folder is created, so it stays false even when creation
                // throws.
                CloseApplication = false;
                if (!Directory.Exists(PathToSaveFolder))
                {
                    Directory.CreateDirectory(PathToSaveFolder);
                }

                // Raised only after the folder exists. A path that cannot be made (invalid
                // characters, access denied) is reported below.
                OnOk?.Invoke(this, null);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException || ex is NotSupportedException)
            {
                Telerik.Windows.Controls.RadWindow.Alert("The folder path not valid. Please correct it." + ex);
            }
        }

        public event EventHandler OnOk;

        public event EventHandler OnCloseWindow;

        private void CloseClick()
        {
            OnCloseWindow?.Invoke(this, null);
        }

        public string PathToSaveFolder
        {
            get => _pathToSaveFolder;
            set
            {
                _pathToSaveFolder = value;
                OnPropertyChanged(() => PathToSaveFolder);
            }
        }

        public ICommand OkCommand { get; set; }
        public ICommand BrowseFolderCommand { get; set; }
        public ICommand CloseCommand { get; set; }

        public bool CloseApplication { get; set; }
    }
}
