/*
 * An empty MVVM Light view model with no state or behavior of its own.
 */
using GalaSoft.MvvmLight;

namespace Suite.Module.Comments.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
    
    }
}
