/*
 * Declares an empty MVVM Light view model that ViewModelLocator registers and serves.
 */
using GalaSoft.MvvmLight;
namespace Suite.Infrastructure.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
    }
}
