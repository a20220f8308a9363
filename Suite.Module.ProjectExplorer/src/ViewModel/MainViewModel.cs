using GalaSoft.MvvmLight;

namespace Suite.Module.ProjectExplorer.ViewModel
{
    /// <summary>
    /// Empty view model that ViewModelLocator registers with SimpleIoc.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
    }
}
