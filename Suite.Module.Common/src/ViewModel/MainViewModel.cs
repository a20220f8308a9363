/*
 * Empty MVVM Light view model, registered by the locator and exposed as Main.
 */
using GalaSoft.MvvmLight;

namespace Suite.Module.Common.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        public MainViewModel()
        {
        }
    }
}
