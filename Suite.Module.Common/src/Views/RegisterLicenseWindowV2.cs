namespace Suite.Module.Common.Views
{
    /// <summary>
    /// The licence window the application shows when the experiment type it starts is not licensed;
    /// its owner follows the per-product confirmations of the RegisterLicenseViewModel.
    /// </summary>
    public class RegisterLicenseWindowV2 : RegisterLicenseWindow
    {
    }
}
