using System.Windows;
using System.Windows.Controls;

namespace Suite.Module.SlopeExperiment.Views {
  /// <summary>
  /// Interaction logic for SlopeExperimentsView.xaml
  /// </summary>
  public partial class SlopeExperimentsView : UserControl {
    /// <summary>
    /// The view's behaviour comes from its XAML; this class only builds the component tree.
    /// </summary>
    public SlopeExperimentsView() {
      InitializeComponent();
    }
  }
}
