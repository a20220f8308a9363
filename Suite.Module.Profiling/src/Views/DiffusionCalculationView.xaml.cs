/*
 * Code-behind for the diffusion calculation view; it only loads its XAML.
 */
using System.Windows.Controls;

namespace Suite.Module.Profiling.Views
{
    public partial class DiffusionCalculationView
    {
        public DiffusionCalculationView()
        {
            InitializeComponent();
        }
    }
}
