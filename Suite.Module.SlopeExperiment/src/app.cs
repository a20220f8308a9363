using System.Windows;

namespace Suite.Module.SlopeExperiment
{
    /// <summary>
    /// App startup entry-point, written as a partial class.
    /// </summary>
    public partial class App
    {
    }
}
