/*
 * Factory contract whose Create method hands out a StreamHolder to work with.
 */
namespace Suite.Device.MiniDataLogger
{
    public interface IStreamFactory
    {
        StreamHolder Create();
    }
}
