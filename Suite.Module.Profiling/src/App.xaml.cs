using System.Windows;

namespace Suite.Module.Profiling
{
    public partial class App : Application
    {
    }
}
