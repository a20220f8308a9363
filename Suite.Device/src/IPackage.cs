namespace Suite.Device
{
    /// <summary>
    /// Marks the command and reply packages that the device drivers serialise to and from JSON.
    /// </summary>
    public interface IPackage
    {
    }
}
