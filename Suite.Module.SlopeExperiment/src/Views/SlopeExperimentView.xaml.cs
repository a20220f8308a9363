/*
 * Code-behind for the slope experiment view. The constructor only loads the XAML-defined layout
 * through InitializeComponent.
 */
using Suite.Module.SlopeExperiment.ViewModels;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.Navigation;

namespace Suite.Module.SlopeExperiment.Views {
  /// <summary>
  /// Interaction logic for SlopeExperimentView.xaml
  /// </summary>
  public partial class SlopeExperimentView : UserControl {
    public SlopeExperimentView() {
      InitializeComponent();
    }
  }
}
