namespace Suite.Device.FieldMultimeter.Plugins.Export
{
  /// <summary>
  /// An interaction logic for MainWindow.xaml
  /// </summary>
  public partial class MainWindow
  {
    #region Construction
    /// <summary>
    /// Markup-only window. Plugin.Activate supplies the ViewModel as DataContext.
    /// </summary>
    public MainWindow()
    {
      this.InitializeComponent();
    }
    #endregion
  }
}
