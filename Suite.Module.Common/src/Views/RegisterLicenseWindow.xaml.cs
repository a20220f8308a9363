/*
 * Code-behind for the license registration window; it only loads its XAML.
 */
namespace Suite.Module.Common.Views
{
  public partial class RegisterLicenseWindow
  {
    public RegisterLicenseWindow()
    {
      InitializeComponent();
    }
  }
}
