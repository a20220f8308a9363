using System.Windows;
using Suite.Module.Camera.ViewModel;
using GalaSoft.MvvmLight.Ioc;

namespace Suite.Module.Camera
{
    /// <summary>
    /// Empty application class; startup and resources come from its XAML part.
    /// </summary>
    public partial class App : Application
    {
    }
}
