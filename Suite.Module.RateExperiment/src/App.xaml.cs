using System.Windows;

namespace Suite.Module.RateExperiment
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
