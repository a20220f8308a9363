using GalaSoft.MvvmLight;

namespace Suite.Application.ViewModel
{
    /// <summary>
    /// Inherits MVVM Light's ViewModelBase, not the Infrastructure one used in ViewModels.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {
        
        public MainViewModel()
        {

        }
 
    }
}
